/// <summary>
/// Outcome of the last battle; scripts fill it before the scene applies and shows it.
/// </summary>
public static class BattleResult
{
	public static bool isConfigured;
	public static bool win;
	public static int xp;
	public static int goldPlus;
	public static int goldMinus;
}
