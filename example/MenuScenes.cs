// The host's part: the boot and book loader scenes, the main menu, and the loader and popup prefabs.
using UnityEngine;

public static class MenuScenes
{
	public static void Register()
	{
		Host.RegisterScene("boot", () => Build.Add<InitGraphicsScreen>("InitGraphicsScreen"));
		Host.RegisterScene("book loader", () => Build.Add<Braveland.Book1.LoaderBookScreen>("LoaderBookScreen").allowedLanguages = new[] { SystemLanguage.English, SystemLanguage.Russian });
		Host.RegisterScene("b1_mainmenu", MainMenu);
		Host.RegisterPrefab("Book 1/Prefabs/Loader", () => Loader<Loader>("Loader"));
		Host.RegisterPrefab("Book 1/Prefabs/LoaderMain", () => Loader<LoaderMain>("LoaderMain"));
		Host.RegisterPrefab("Book 1/Prefabs/AlertPopup", () => Build.Add<AlertPopup>("AlertPopup").gameObject);
		Host.RegisterPrefab("Book 1/Prefabs/PromptPopup", () => Build.Add<PromptPopup>("PromptPopup").gameObject);
		Host.RegisterPrefab("Book 1/Prefabs/RewardPopup", () => Build.Add<RewardPopup>("RewardPopup").gameObject);
		Host.RegisterPrefab("Book 1/Prefabs/InfoPopup", () => Build.Add<InfoPopup>("InfoPopup").gameObject);
		Host.RegisterPrefab("Book 1/Prefabs/SettingsVolumePopup", () => VolumePopup<SettingsVolumePopup>("SettingsVolumePopup"));
		Host.RegisterPrefab("Book 1/Prefabs/MainMenuSettingsPopup", () => VolumePopup<MainMenuSettingsPopup>("MainMenuSettingsPopup"));
	}

	private static void MainMenu()
	{
		Build.Object("Camera").AddComponent<Camera>().orthographicSize = 384;
		Braveland.Book1.MainMenuScreen screen = Build.Object("MainMenu").AddComponent<Braveland.Book1.MainMenuScreen>();
		screen.settingsPopup = ((GameObject)Resources.Load("Book 1/Prefabs/MainMenuSettingsPopup")).GetComponent<MainMenuSettingsPopup>();
		screen.elementalistSprite = "elementalist";
		Build.Fill(screen).panel.gameObject.SetActive(false);
		PPSprite ad = Build.Add<PPSprite>("BookAd", screen);
		ad.startSprite = "book_ad";
		ad.gameObject.AddComponent<MainMenuBookAd>();
	}

	private static GameObject Loader<T>(string name) where T : Loader
	{
		T loader = Build.Add<T>(name);
		loader.camera.orthographicSize = 384;
		return loader.gameObject;
	}

	private static GameObject VolumePopup<T>(string name) where T : SettingsVolumePopup
	{
		T popup = Build.Add<T>(name);
		foreach (SettingsVolumeControl control in popup.GetComponentsInChildren<SettingsVolumeControl>())
		{
			control.steps = new PPOpacityController[control.maxValue];
			for (int i = 0; i < control.steps.Length; i++)
			{
				control.steps[i] = Build.Add<PPOpacityController>("step" + (i + 1), control);
			}
		}
		return popup.gameObject;
	}
}
