using Braveland;
using Braveland.GameData;

/// <summary>
/// Turns game facts into achievement reports.
/// </summary>
public static class AchievementHelper
{
	/// <summary>
	/// Known spells count towards skill_1 (one spell), skill_2 (three) and skill_3 (every slot).
	/// </summary>
	public static void LearnSpell(Spell spell)
	{
		PlayerSpell[] spells = Save.Current.Player.Spells;
		int known = 0;
		foreach (PlayerSpell s in spells)
		{
			if (s != null && s.Spell)
			{
				known++;
			}
		}

		AchievementManager.ReportAchievement("skill_1", known >= 1 ? 1f : 0f);
		AchievementManager.ReportAchievement("skill_2", known >= 3 ? 1f : known / 3f);
		AchievementManager.ReportAchievement("skill_3", (float)known / spells.Length);
	}

	/// <summary>
	/// Chests picked count towards chest (one) and chest_3 (three).
	/// </summary>
	public static void PickChest()
	{
		Progress progress = Save.Current.Progress;
		progress.chestsPicked++;
		Save.Current.Store();
		AchievementManager.ReportAchievement("chest", 1f);
		AchievementManager.ReportAchievement("chest_3", progress.chestsPicked >= 3 ? 1f : progress.chestsPicked / 3f);
	}

	/// <summary>
	/// No book lists a dungeon achievement, so there is nothing to report.
	/// </summary>
	public static void EnterDungeon(int dungeonIndex)
	{}
}
