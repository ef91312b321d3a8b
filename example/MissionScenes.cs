// The host's part: what these scenes and prefabs hold.
public static class MissionScenes
{
	public static void Register()
	{
	}
}
