using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Waits for the user's choice for the current stack: a move, an action, help or the special
/// button.
/// </summary>
public class WaitingForPlayerActionState : BattleStateBase
{
	/// <summary>
	/// A spell chosen in the rage popup that waits for the user to tap its target; null for none.
	/// </summary>
	public Spell pendingSpell { get; private set; }

	public override IEnumerator Logic()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Keeps waiting for player input after the special button was handled.
	/// </summary>
	public void Wait()
	{
		scene.playerAction = BattleScenePlayerAction.None;
	}

	/// <summary>
	/// A spell the player cannot pay keeps the popup open; one that needs no target is cast at once.
	/// </summary>
	public void OnPlayerSpellSelect(Spell spell)
	{
		if (ProcessPopupEnd() && spell && scene.currentPlayer.CheckSpellAvailable(spell))
		{
			ClosePopup();
			pendingSpell = spell;
			if (!spell.needsTarget)
			{
				CastSpell(null);
			}
		}
	}

	public void OnPlayerSpecialClose()
	{
		if (ProcessPopupEnd())
		{
			ClosePopup();
		}
	}

	/// <summary>
	/// Casts the pending spell on the target and pays for it.
	/// </summary>
	public void CastSpell(CreatureStack target)
	{
		Spell spell = pendingSpell;
		BattlePlayer player = scene.currentPlayer;
		pendingSpell = null;
		player.ConsumeSpell(spell);
		spell.Cast(target);
		spell.SendMessage("OnSpellConsume", SendMessageOptions.DontRequireReceiver);
		player.RefreshSpecialButton();
		scene.rageButton.UpdatePlayer(player);
		Wait();
	}

	/// <summary>
	/// False when the tutorial rejects what the popup reported; the popup then stays open.
	/// </summary>
	bool ProcessPopupEnd()
	{
		scene.skipPhase = false;
		if (scene.tutorial != null)
		{
			scene.tutorial.ProcessPhase(scene, BattleTutorialPhase.SpecialPopupEnd);
		}
		return !scene.skipPhase;
	}

	void ClosePopup()
	{
		UnityEngine.Object.Destroy(((Braveland.Book1.BattlePlayer)scene.currentPlayer).currentRagePopup.gameObject);
		Wait();
	}
}
