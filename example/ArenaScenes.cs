// The host's part: what these scenes and prefabs hold.
public static class ArenaScenes
{
	public static void Register()
	{
	}
}
