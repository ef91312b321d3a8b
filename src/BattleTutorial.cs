using System;
using System.Collections.Generic;

public enum BattleTutorialPhase
{
	SelectStart,
	SelectEnd,
	SpecialPopupStart,
	SpecialPopupEnd
}

public enum BattleTutorialCommand
{
	Move,
	Action,
	SelectSpecial,
	EndTurn
}

/// <summary>
/// Runs a BattleTutorialLogic's states: pumped every frame and asked at every battle phase.
/// </summary>
public class BattleTutorial
{
	readonly IEnumerator<BattleTutorialState> _logic;

	public BattleTutorial(BattleTutorialLogic logic)
	{
		_logic = logic.Logic();
	}

	/// <summary>
	/// True while the battle has to keep waiting in this phase.
	/// </summary>
	public bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Done when the stack is current at the phase; other stacks' turns are skipped until then.
	/// </summary>
	public static BattleTutorialState SkipUntil(CreatureStack stack, BattleTutorialPhase phase = BattleTutorialPhase.SelectStart)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Done when the stack is current at the phase.
	/// </summary>
	public static BattleTutorialState WaitUntil(CreatureStack stack, BattleTutorialPhase phase)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Makes the current stack do the command, on the tile when one is given.
	/// </summary>
	public static BattleTutorialState Command(BattleTutorialCommand command, FieldTile tile = null)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Done when the user does the command; with exclusive, other choices are rejected meanwhile.
	/// </summary>
	public static BattleTutorialState WaitForUser(BattleTutorialCommand command, FieldTile tile = null, bool exclusive = false)
	{
		throw new NotImplementedException();
	}

	public static BattleTutorialState Wait(float seconds)
	{
		throw new NotImplementedException();
	}
}
