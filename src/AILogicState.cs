using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Plays the current computer-controlled stack: it attacks the nearest user stack it can reach,
/// else walks toward the nearest one.
/// </summary>
public class AILogicState : BattleStateBase
{
	public static AILogicState instance = new AILogicState();

	readonly List<FieldTile> _reach = new List<FieldTile>();
	readonly List<CreatureStack> _targets = new List<CreatureStack>();

	public override IEnumerator Logic()
	{
		CreatureStack stack = scene.currentStack;
		scene.playerAction = BattleScenePlayerAction.None;
		scene.skipPhase = false;
		while (scene.tutorial != null && scene.tutorial.ProcessPhase(scene, BattleTutorialPhase.SelectStart))
		{
			yield return null;
		}
		if (scene.playerAction == BattleScenePlayerAction.Move)
		{
			yield return MoveToTileState.instance.Logic();
			yield break;
		}
		if (scene.playerAction == BattleScenePlayerAction.EndTurn || scene.skipPhase)
		{
			yield break;
		}
		scene.FindReach(stack, _reach);
		scene.FindTargets(_reach, _targets);
		CreatureStack target = _targets.OrderBy(t => BattleScene.GetDistance(stack.tile, t.tile)).FirstOrDefault();
		if (target != null)
		{
			yield return scene.AttackLogic(target, _reach);
			yield break;
		}
		CreatureStack nearest = scene.aliveCreatures.Where(t => t.player != stack.player).OrderBy(t => BattleScene.GetDistance(stack.tile, t.tile)).FirstOrDefault();
		if (nearest == null || _reach.Count == 0)
		{
			yield break;
		}
		scene.targetTile = _reach.OrderBy(t => BattleScene.GetDistance(t, nearest.tile)).First();
		if (BattleScene.GetDistance(scene.targetTile, nearest.tile) < BattleScene.GetDistance(stack.tile, nearest.tile))
		{
			yield return MoveToTileState.instance.Logic();
		}
	}

	/// <summary>
	/// A walk stopped short on a stopping tile. The rest of the plan is the attack, which
	/// BattleScene.AttackLogic already drops when the walk did not end next to the target.
	/// </summary>
	public void NewCreature()
	{
	}
}
