// The host's part: what these scenes and prefabs hold.
public static class MapScenes
{
	public static void Register()
	{
	}
}
