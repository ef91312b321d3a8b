/// <summary>
/// Turn-order actor that gives a creature stack an extra, immediate turn. It copies initiative,
/// order, extraOrder and the waiting flag from a donor actor, or leaves them zero or false without
/// one, and expires once the stack dies. StartTurn saves the stack's spent action points and zeroes
/// them so the extra turn starts fresh; FinishTurn restores the saved count, so the two must be
/// called as a pair.
/// </summary>
public class InstantCreatureActor : IBattleSceneActor
{
	public readonly CreatureStack stack;
	public int initiative;
	public float order;
	public int extraOrder;
	public bool isWaitingOrder;

	public InstantCreatureActor(CreatureStack creature, IBattleSceneActor initiativeDonor)
	{
		stack = creature;
		if (initiativeDonor != null)
		{
			initiative = initiativeDonor.initiative;
			order = initiativeDonor.order;
			extraOrder = initiativeDonor.extraOrder;
			isWaitingOrder = initiativeDonor.isWaitingOrder;
		}
	}

	int IBattleSceneActor.initiative
	{
		get
		{
			return initiative;
		}
	}

	float IBattleSceneActor.order
	{
		get
		{
			return order;
		}
	}

	int IBattleSceneActor.extraOrder
	{
		get
		{
			return extraOrder;
		}
	}

	bool IBattleSceneActor.isWaitingOrder
	{
		get
		{
			return isWaitingOrder;
		}
	}

	BattleSceneActorType IBattleSceneActor.type
	{
		get
		{
			return BattleSceneActorType.InstantCreature;
		}
	}

	bool IBattleSceneActor.expired
	{
		get
		{
			return stack.isDead;
		}
	}

	int _actionPointsSpent;

	void IBattleSceneActor.StartTurn()
	{
		_actionPointsSpent = stack.actionPointsSpent;
		stack.actionPointsSpent = 0;
	}

	void IBattleSceneActor.FinishTurn()
	{
		stack.actionPointsSpent = _actionPointsSpent;
	}
}
