// The host's part: what these scenes and prefabs hold.
public static class Prefabs
{
	public static void Register()
	{
	}
}
