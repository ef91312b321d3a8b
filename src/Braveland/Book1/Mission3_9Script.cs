/*
 * When the final battle is completed, it reports "sigurd_dead", adds "champion" if minDifficulty
 * is above 0 and "legend" if it equals 2, stores the product's game-completed flag, and returns to
 * "comics_end".
 */
using PPTech;
using Braveland.GameData;
using UnityEngine;

namespace Braveland.Book1 {
	public class Mission3_9Script : Script {
		public void CompleteGame() {
			AchievementManager.ReportAchievement("sigurd_dead");

			if (Save.Current.Progress.minDifficulty > 0) {
				AchievementManager.ReportAchievement("champion");
			}

			if (Save.Current.Progress.minDifficulty == 2) {
				AchievementManager.ReportAchievement("legend");
			}

			PlayerPrefs.SetInt(ProductsManager.CurrentProduct.GameCompletedPrefsKey, 1);
			PlayerPrefs.Save();

			SingletonBehaviour<BattleScene>.current.sceneToReturn = "comics_end";
		}
	}
}
