/*
 * Each OnSpellConsume call raises the save's armorUsed counter, capped at Usages and stored only
 * when it grows, then reports "defense" progress as armorUsed/Usages; four uses report 0.4.
 */
using UnityEngine;

/// <summary>
/// Reports an achievement for using spell actions.
/// </summary>
public class AchievementArmorSpell : MonoBehaviour
{
	private const int Usages = 10;

	public void OnSpellConsume()
	{
		if(Braveland.GameData.Save.Current.Progress.armorUsed < Usages)
		{
			Braveland.GameData.Save.Current.Progress.armorUsed++;
			Braveland.GameData.Save.Current.Store();
		}

		Braveland.AchievementManager.ReportAchievement
		(
			"defense", 
			Braveland.GameData.Save.Current.Progress.armorUsed >= Usages ? 1f : Braveland.GameData.Save.Current.Progress.armorUsed / (float)Usages
		);
	}
}
