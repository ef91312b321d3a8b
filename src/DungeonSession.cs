/// <summary>
/// Hands the chosen dungeon battle over from the world map to the battle scene.
/// </summary>
public static class DungeonSession
{
	public static int dungeonIndex;
	public static int setIndex;
	public static CreatureMetadata[] enemyArmy;
	public static int minLeadership;
	public static int maxLeadership;
}
