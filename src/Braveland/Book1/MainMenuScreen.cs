/*
 * Book1 main menu. ConfigureSpecial marks Book1 as the current product, stops any arena session,
 * fits the background to the camera and wires the settings button. StartSpecial shows an
 * arena-available alert when notified, and a one-time elementalist reward popup while the arena is
 * available. The arena button checks availability, logs the open, and loads the "arena" level.
 */
using Braveland.GameData;
using PPTech;
using System.Collections;
using UnityEngine;

namespace Braveland.Book1 {
	public class MainMenuScreen : global::MainMenuScreen {
		public PPSpriteBundle elementalistBundle;
		[PPSpriteProperty("@elementalistBundle")]
		public string elementalistSprite;
		public MainMenuSettingsPopup settingsPopup;

		protected override void ConfigureSpecial() {
			ProductsManager.CurrentProductId = ProductsManager.Book1;
			ArenaSession.Stop(false);

			Camera camera = PPGraphicsCore.current.camera;
			// Shows a horizontally centered slice of the background; at aspect 1.5 visibleWidth is about
			// 0.84, and wide screens show it all.
			float visibleWidth = Mathf.Min(camera.aspect * 768 / 1364, 1);
			background.uvArea = new Rect(0.5f * (1 - visibleWidth), 0, visibleWidth, 1);
			// The size matches the camera's view: height is twice orthographicSize, and width is
			// that height times aspect.
			background.backgroundSize = new Vector2(2 * camera.orthographicSize * camera.aspect, 2 * camera.orthographicSize);
			background.enabled = true;

			settingsButton.Tap = OnSettingsTap;
		}
		
		protected override IEnumerator StartSpecial() {
			bool notify;
			// Both popups appear only when the arena is available, and each one is awaited until
			// isFinished before moving on.
			if (ArenaSession.CheckAvailable(out notify)) {
				if (notify) {
					AlertPopup popup = AlertPopup.Create(20, Localization.GetMessage("Arena.AvailableMessage"));
					while (!popup.isFinished) yield return null;
				}

				// GetInt returns 0 for a missing key, so the promo shows once. The flag is saved
				// before the popup, so it does not repeat even if the popup is cut short.
				if (PlayerPrefs.GetInt("Arena.ElementalistPromoShown") == 0) {
					PlayerPrefs.SetInt("Arena.ElementalistPromoShown", 1);
					PlayerPrefs.Save();

					RewardPopup popup = RewardPopup.Create(15, Localization.GetMessage("Arena.ElementalistAvailableMessage"), elementalistBundle, elementalistSprite);
					while (!popup.isFinished) yield return null;
				}
			}
		}

		protected override void EnablePanelSpecial(MainMenuPanel panel) {
			if (panel.arenaButton) {
				panel.arenaButton.Tap = OnArenaTap;

				// Under the Russian locale, the arena button's label is shrunk to 90%.
				if (Localization.currentLocale == SystemLanguage.Russian) {
					TextMesh textMesh = panel.arenaButton.GetComponentInChildren<TextMesh>();
					if (textMesh) {
						textMesh.characterSize *= 0.9f;
					}
				}
			}
		}

		void OnArenaTap(PPButtonBase button) {
			if (!ArenaSession.IsAvailable) {
				AlertPopup.Create(10, Localization.GetMessage("MainMenu.ArenaNotAvailable"));
				return;
			}

			GlobalSingletonBehaviour<StatisticsManager>.current.LogSurvivalOpen();
			Loader.LoadLevel("arena");
		}

		void OnSettingsTap(PPButtonBase button) {
			Instantiate(settingsPopup, new Vector3(0, 0, 10), Quaternion.identity);
		}
	}
}
