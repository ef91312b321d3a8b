using System.Collections;
using System.Collections.Generic;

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
		yield return ProcessPhase(BattleTutorialPhase.SelectStart);
		while (true)
		{
			yield return null;
			if (scene.isExiting)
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
				IEnumerator special = scene.currentPlayer.ProcessSpecialButton(this);
				if (special != null)
				{
					yield return special;
				}
				continue;
			}
			FieldTile tile = scene.GetTappedTile();
			if (tile == null)
			{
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
		scene.targetTile.border = FieldTileBorder.Hover;
		if (scene.playerAction == BattleScenePlayerAction.Move)
		{
			yield return MoveToTileState.instance.Logic();
		}
		else if (scene.playerAction == BattleScenePlayerAction.Attack)
		{
			yield return scene.AttackLogic(_target, _reach);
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

	public void OnPlayerSpellSelect(Spell spell)
	{
		scene.playerAction = BattleScenePlayerAction.Special;
	}

	public void OnPlayerSpecialClose()
	{
		scene.playerAction = BattleScenePlayerAction.None;
	}
}
