// The host's part: what these scenes and prefabs hold.
public static class BattleScenes
{
	public static void Register()
	{
	}
}
