// The host's part: what these scenes and prefabs hold.
public static class MenuScenes
{
	public static void Register()
	{
	}
}
