using System;
using System.Collections;

/// <summary>
/// Waits for the user's choice for the current stack: a move, an action, help or the special
/// button.
/// </summary>
public class WaitingForPlayerActionState : BattleStateBase
{
	public override IEnumerator Logic()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Keeps waiting for player input after the special button was handled.
	/// </summary>
	public void Wait()
	{
		throw new NotImplementedException();
	}

	public void OnPlayerSpellSelect(Spell spell)
	{
		throw new NotImplementedException();
	}

	public void OnPlayerSpecialClose()
	{
		throw new NotImplementedException();
	}
}
