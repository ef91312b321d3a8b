public enum BattleSceneActorType
{
	Creature,
	InstantCreature
}

/// <summary>
/// An entry of the battle's turn queue.
/// </summary>
public interface IBattleSceneActor
{
	int initiative { get; }
	float order { get; }
	int extraOrder { get; }
	bool isWaitingOrder { get; }
	BattleSceneActorType type { get; }
	bool expired { get; }
	void StartTurn();
	void FinishTurn();
}
