using System;
using System.Collections;

/// <summary>
/// Plays the current computer-controlled stack.
/// </summary>
public class AILogicState : BattleStateBase
{
	public static AILogicState instance = new AILogicState();

	bool _newCreature;

	public override IEnumerator Logic()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Drops the rest of the plan for the current creature.
	/// </summary>
	public void NewCreature()
	{
		_newCreature = true;
	}
}
