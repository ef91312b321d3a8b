// The host's part: registers what the scenes and prefabs hold, starts build index 0 and reads commands.
public static class Program
{
	public static void Main(string[] args)
	{
	}
}
