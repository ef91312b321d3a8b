/*
 * Each OnSpellConsume call raises the save's speedUsed counter, capped at Usages and stored only
 * when it grows, then reports "speed" progress as speedUsed/Usages; ten or more report 1.
 */
using UnityEngine;

/// <summary>
/// Reports an achievement for speed spell actions.
/// </summary>
public class AchievementSpeedSpell : MonoBehaviour
{
	private const int Usages = 10;

	public void OnSpellConsume()
	{
		if(Braveland.GameData.Save.Current.Progress.speedUsed < Usages)
		{
			Braveland.GameData.Save.Current.Progress.speedUsed++;
			Braveland.GameData.Save.Current.Store();
		}

		Braveland.AchievementManager.ReportAchievement
		(
			"speed", 
			Braveland.GameData.Save.Current.Progress.speedUsed >= Usages ? 1f : Braveland.GameData.Save.Current.Progress.speedUsed / (float)Usages
		);
	}
}
