using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum BattlePlayerSide
{
	Left,
	Right
}

/// <summary>
/// The user plays the left side.
/// </summary>
public static class Side
{
	public const BattlePlayerSide User = BattlePlayerSide.Left;
}

/// <summary>
/// One side of a battle and its stacks; the base has no special button and nothing to wait on.
/// </summary>
public class BattlePlayer : MonoBehaviour
{
	public BattlePlayerSide side;

	/// <summary>
	/// Every stack of this side, including dead and summoned ones.
	/// </summary>
	public readonly List<CreatureStack> totalArmy = new List<CreatureStack>();

	public readonly List<CreatureStack> aliveArmy = new List<CreatureStack>();

	public virtual bool hasSpecialButton
	{
		get { return false; }
	}

	public virtual bool isSpecialButtonAvailable
	{
		get { return false; }
	}

	public virtual void Initialize(RageButton specialButton)
	{
	}

	public virtual void RefreshSpecialButton()
	{
	}

	public virtual IEnumerator ProcessSpecialButton(WaitingForPlayerActionState state)
	{
		return null;
	}

	public virtual void OnCreatureDamageTaken(CreatureStack target, ActionBase action, CreatureStack attacker, bool critical, AnimationSequence animationSequence)
	{
	}

	public virtual bool CheckSpellAvailable(Spell spell)
	{
		return false;
	}

	public virtual void ConsumeSpell(Spell spell)
	{
	}

	/// <summary>
	/// May return null when there is nothing to wait on.
	/// </summary>
	public virtual IEnumerator StartNewTurn()
	{
		return null;
	}
}
