using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Waits for the user's choice for the current stack: a move, an action, help or the special
/// button.
/// </summary>
public class WaitingForPlayerActionState : BattleStateBase
{
	public static readonly WaitingForPlayerActionState instance = new WaitingForPlayerActionState();

	readonly List<FieldTile> _reach = new List<FieldTile>();
	readonly List<CreatureStack> _targets = new List<CreatureStack>();
	CreatureStack _target;
	CreatureAction _action;

	/// <summary>
	/// A spell chosen in the rage popup that waits for the user to tap its target; null for none.
	/// </summary>
	public Spell pendingSpell { get; private set; }

	/// <summary>
	/// Marks the stack's tile, the tiles it can reach and its targets, then waits until a tapped
	/// tile gives a move or an attack, which it runs.
	/// </summary>
	public override IEnumerator Logic()
	{
		CreatureStack stack = scene.currentStack;
		scene.FindReach(stack, _reach);
		scene.FindTargets(_reach, _targets);
		scene.specialButton.action = stack.creature.specialActions != null && stack.creature.specialActions.Length > 0 ? stack.creature.specialActions[0] : null;
		ShowAccents(stack);
		scene.playerAction = BattleScenePlayerAction.None;
		pendingSpell = null;
		_action = null;
		yield return ProcessPhase(BattleTutorialPhase.SelectStart);
		// A tutorial skips the turn of a stack it does not wait for, or ends it.
		if (scene.skipPhase || scene.playerAction == BattleScenePlayerAction.EndTurn)
		{
			scene.ClearAccents();
			yield break;
		}
		scene.rageButton.Enable();
		while (true)
		{
			yield return null;
			// Leaving, or a spell's last kill, ends the battle at once.
			if (scene.isOver)
			{
				scene.ClearAccents();
				yield break;
			}
			if (scene.helpButton.fireAction)
			{
				scene.helpButton.isSelected = true;
				yield return HelpState.instance.Logic();
				continue;
			}
			if (scene.rageButton.fireAction && scene.currentPlayer.hasSpecialButton)
			{
				scene.rageButton.Select();
				IEnumerator special = scene.currentPlayer.ProcessSpecialButton(this);
				if (special != null)
				{
					yield return special;
				}
				continue;
			}
			// Choosing the stack's special action is a selection a tutorial may wait for.
			if (scene.specialButton.fireAction && scene.specialButton.action != null && !scene.specialButton.action.isLocked)
			{
				scene.playerAction = BattleScenePlayerAction.Special;
				_action = scene.specialButton.action;
				yield return ProcessPhase(BattleTutorialPhase.SelectEnd);
				continue;
			}
			FieldTile tile = scene.GetTappedTile();
			if (tile == null)
			{
				continue;
			}
			if (pendingSpell != null)
			{
				if (tile.creature != null && (tile.creature.player != scene.currentPlayer) == (pendingSpell.damage > 0))
				{
					CastSpell(tile.creature);
				}
				continue;
			}
			scene.targetTile = tile;
			_target = tile.creature;
			if (_reach.Contains(tile))
			{
				scene.playerAction = BattleScenePlayerAction.Move;
			}
			else if (_targets.Contains(_target))
			{
				scene.playerAction = BattleScenePlayerAction.Attack;
			}
			else
			{
				continue;
			}
			yield return ProcessPhase(BattleTutorialPhase.SelectEnd);
			if (scene.playerAction != BattleScenePlayerAction.None)
			{
				break;
			}
		}
		scene.rageButton.Unselect();
		scene.rageButton.Disable();
		scene.targetTile.border = FieldTileBorder.Hover;
		if (scene.playerAction == BattleScenePlayerAction.Move)
		{
			yield return MoveToTileState.instance.Logic();
		}
		else if (scene.playerAction == BattleScenePlayerAction.Attack)
		{
			yield return scene.AttackLogic(_target, _reach, _action);
		}
		scene.ClearAccents();
	}

	IEnumerator ProcessPhase(BattleTutorialPhase phase)
	{
		scene.skipPhase = false;
		while (scene.tutorial != null && scene.tutorial.ProcessPhase(scene, phase))
		{
			yield return null;
		}
	}

	void ShowAccents(CreatureStack stack)
	{
		scene.ClearAccents();
		stack.tile.accent = FieldTileAccent.Selected;
		foreach (FieldTile tile in _reach)
		{
			tile.accent = FieldTileAccent.Move;
		}
		foreach (CreatureStack target in _targets)
		{
			target.tile.accent = FieldTileAccent.MovePossibleTarget;
		}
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

	/// <summary>
	/// Closing the popup also drops a spell chosen before it.
	/// </summary>
	public void OnPlayerSpecialClose()
	{
		if (ProcessPopupEnd())
		{
			ClosePopup();
			pendingSpell = null;
			scene.rageButton.Unselect();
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
		// A bonus such as speed changes what the acting stack can reach.
		scene.FindReach(scene.currentStack, _reach);
		scene.FindTargets(_reach, _targets);
		ShowAccents(scene.currentStack);
		player.RefreshSpecialButton();
		scene.rageButton.Unselect();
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
