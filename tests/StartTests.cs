/*
 * Drives the game from boot through the main menu and its popups by loading scenes, stepping host
 * frames and tapping objects found by path. The constructor registers the program. It sets blank
 * objects as the arena, comics and world map scenes, so that loading them can be checked by name
 * alone. It also resets the arena and the save, turns the book ad off and sends console output to
 * a log that Dispose undoes. Helpers run coroutines on a throwaway object and open the menu with a
 * fixed frame wait.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Braveland;
using Braveland.GameData;
using GooglePlayGames;
using LitJson;
using PPTech;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class StartTests : HostTest
{
	/// <summary>
	/// Collects console output during a test. The arena button test looks for a statistics line in
	/// it.
	/// </summary>
	private readonly StringWriter _log = new StringWriter();

	/// <summary>
	/// The console writer in place before the test, which Dispose puts back.
	/// </summary>
	private readonly TextWriter _console = Console.Out;

	public StartTests()
	{
		Program.Register();
		foreach (string scene in new[] { "arena", "b1_comics", "b1_worldmap" })
		{
			Host.RegisterScene(scene, () => Build.Object("Blank"));
		}
		ArenaSession.Stop(false);
		Save.Reload();
		// Keeps the book ad out of menu tests unless a test asks for it.
		MainMenuBookAd.show = false;
		Console.SetOut(_log);
	}

	public override void Dispose()
	{
		// Restores the console before base cleanup so later tests write to the real output.
		Console.SetOut(_console);
		base.Dispose();
	}

	[Fact]
	public void BootPicksTheProductLocalesAndSignInThenTheMainLoaderOpensTheMenu()
	{
		// Level 0 boots into book loader. That loader picks product 0, loads English and Russian
		// locales and makes Play Games the social platform, which receives achievements once
		// signed in.
		Application.LoadLevel(0);
		Host.Frames(4);
		Assert.Equal("book loader", Application.loadedLevelName);
		Assert.Equal(0, ProductsManager.CurrentProductId);
		Assert.Equal(2, Localization.locales.Count);
		Assert.True(Localization.locales.ContainsKey(SystemLanguage.English) && Localization.locales.ContainsKey(SystemLanguage.Russian));
		PlayGamesPlatform platform = Assert.IsType<PlayGamesPlatform>(Social.Active);
		AchievementManager.Authenticate(false);
		AchievementManager.ReportAchievement("speed");
		Assert.Contains("ACHIEVEMENT_ID_SPEED", platform.achievements.Keys);
		Host.Frame();
		Assert.NotNull(Build.Find("LoaderMain(Clone)"));

		// The LoaderMain carries over into b1_mainmenu, the product's menu music starts, and
		// twenty frames later the loader is gone.
		Host.Frames(20);
		Assert.Equal("b1_mainmenu", Application.loadedLevelName);
		Assert.NotNull(Build.Find("LoaderMain(Clone)"));
		Assert.NotNull(Build.Find("MainMenu/panel/arenaButton"));
		Assert.Equal(ProductsManager.CurrentProduct.MusicMenu, GlobalSingleton<PPSoundManager>.current.music);
		Host.Frames(20);
		Assert.Null(Build.Find("LoaderMain(Clone)"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void LoaderFadesInLoadsTheResolvedSceneOutlivesItAndHidesAway()
	{
		// mainmenu resolves to b1_mainmenu. After five frames the loader is partly faded. It keeps
		// the same opacity controller across the scene load, and twenty frames later it is gone
		// with opacity 0 and the controller destroyed.
		Loader.LoadLevel("mainmenu");
		Host.Frames(5);
		PPOpacityController fade = Build.Find("Loader(Clone)/opacityController").GetComponent<PPOpacityController>();
		Assert.InRange(fade.opacity, 0.01f, 0.99f);
		Host.Frames(10);
		Assert.Equal("b1_mainmenu", Application.loadedLevelName);
		Assert.Same(fade, Build.Find("Loader(Clone)/opacityController").GetComponent<PPOpacityController>());
		Host.Frames(20);
		Assert.Null(Build.Find("Loader(Clone)"));
		Assert.True(fade.opacity == 0 && !fade);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void FinishLoadingReusesTheShowingLoaderOrMakesAnOpaqueOneThatHides()
	{
		// While a LoaderMain is showing, both FinishLoading calls return it.
		LoaderMain main = Loader.LoadMain("book loader");
		Assert.Same(main, Loader.FinishLoading());
		Assert.Same(main, Loader.FinishLoadingMain());
		Object.DestroyImmediate(main.gameObject);

		// With no loader showing, FinishLoading makes a plain Loader at full opacity. Its Hide
		// instruction finishes once the loader is destroyed.
		Loader plain = Loader.FinishLoading();
		Assert.IsNotType<LoaderMain>(plain);
		Host.Frame();
		Assert.Equal(1, plain.opacityController.opacity);
		Waiter().StartCoroutine(Wait(plain.Hide()));
		Host.Frames(20);
		Assert.False(plain);
		Assert.True(_waited);
	}

	/// <summary>
	/// Set by Wait once the awaited instruction completes. Each test gets a new instance from
	/// xUnit, so it starts false.
	/// </summary>
	private bool _waited;

	/// <summary>
	/// Gives the test a MonoBehaviour on a fresh object to run coroutines on.
	/// </summary>
	private static MonoBehaviour Waiter()
	{
		return Build.Object("Waiter").AddComponent<PPSpriteBundle>();
	}

	private IEnumerator Wait(YieldInstruction instruction)
	{
		yield return instruction;
		_waited = true;
	}

	[Fact]
	public void ArenaFoundTheFirstTimeAlertsThenPromotesTheElementalistOnceEver()
	{
		// Resets the cached arena flag by reflection so availability is worked out again from the
		// save.
		typeof(ArenaSession).GetField("arenaEnabled", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
		JObject battle = new JObject { { "enabled", false } };
		JObject node = new JObject { { "events", new JObject { { "Battle", battle } } } };
		// A story save in slot 1 whose world map node 7 holds a disabled Battle event, written on
		// the next frame.
		SaveManager.current.Save(SaveManager.MakeSlotName(Save.Id, 1), new JObject { { "worldMap", new JObject { { "nodes", new JObject { { "7", node } } } } } });
		Host.Frame();

		OpenMenu();
		Assert.Equal("Arena.AvailableMessage", Text("AlertPopup(Clone)/textMesh"));
		Assert.Null(Build.Find("RewardPopup(Clone)"));
		Tap("AlertPopup(Clone)/okButton", 20);
		Assert.Null(Build.Find("AlertPopup(Clone)"));
		Assert.Equal("Arena.ElementalistAvailableMessage", Text("RewardPopup(Clone)/textMesh"));
		Assert.Equal("elementalist", Build.Find("RewardPopup(Clone)/image").GetComponent<PPSprite>().spriteName);
		// The promotion is remembered in PlayerPrefs, so the second menu visit opens no popups.
		Assert.Equal(1, PlayerPrefs.GetInt("Arena.ElementalistPromoShown"));
		Tap("RewardPopup(Clone)/okButton", 20);
		Assert.Equal(0, Popup.popupsCount);

		OpenMenu();
		Assert.Equal(0, Popup.popupsCount);
		Assert.Empty(Host.errors);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ArenaButtonAlertsWhileLockedElseLogsAndLoadsTheArena(bool available)
	{
		ArenaSession.IsAvailable = available;
		// The promo flag is set so no promotion popup gets in the way. While locked, the tap shows
		// the not-available alert and stays in the menu. When available, it logs SurvivalOpen and
		// loads arena.
		PlayerPrefs.SetInt("Arena.ElementalistPromoShown", 1);
		OpenMenu();
		Tap("MainMenu/panel/arenaButton", 20);
		Assert.Equal(available ? "arena" : "b1_mainmenu", Application.loadedLevelName);
		Assert.Equal(available, _log.ToString().Contains("Statistics: SurvivalOpen"));
		Assert.Equal(available ? null : "MainMenu.ArenaNotAvailable", Text("AlertPopup(Clone)/textMesh"));
		Assert.Empty(Host.errors);
	}

	[Theory]
	[InlineData(false, "b1_comics")]
	[InlineData(true, "b1_worldmap")]
	public void StartButtonPlaysTheSlotsStoryOrOpensWithTheComics(bool stored, string scene)
	{
		ArenaSession.IsAvailable = false;
		// Without a stored save the start button loads the comics. With one it goes to the world
		// map.
		if (stored)
		{
			Save.Current.Store();
		}
		OpenMenu();
		Tap("MainMenu/panel/startButton", 20);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	[Fact]
	public void ExitButtonQuits()
	{
		ArenaSession.IsAvailable = false;
		OpenMenu();
		Tap("MainMenu/panel/exitButton", 0);
		Assert.True(Host.quitRequested);
	}

	[Fact]
	public void SettingsButtonOpensThePopupItsButtonCloses()
	{
		ArenaSession.IsAvailable = false;
		OpenMenu();
		Tap("MainMenu/settingsButton", 12);
		Assert.Equal(1, Popup.popupsCount);
		Assert.Equal(AchievementManager.GetSettingsTitle(), Text("MainMenuSettingsPopup(Clone)/socialTitle"));
		PlayGamesPlatform platform = new PlayGamesPlatform();
		Social.Active = platform;
		// The social button signs in the newly set platform, and the close button removes the
		// popup and brings the popup count back to 0.
		AchievementManager.Initialize();
		Tap("MainMenuSettingsPopup(Clone)/socialButton", 0);
		Assert.True(platform.authenticated);
		Tap("MainMenuSettingsPopup(Clone)/_closeButton", 12);
		Assert.Null(Build.Find("MainMenuSettingsPopup(Clone)"));
		Assert.Equal(0, Popup.popupsCount);
	}

	[Fact]
	public void BookAdShowsOnceAfterItWasAsked()
	{
		ArenaSession.IsAvailable = false;
		MainMenuBookAd.show = true;
		OpenMenu();
		Assert.Equal("book_ad", Build.Find("MainMenu/BookAd").GetComponent<PPSprite>().spriteName);
		// The flag is cleared when the ad shows, so the second menu opening has no ad.
		Assert.False(MainMenuBookAd.show);
		OpenMenu();
		Assert.Null(Build.Find("MainMenu/BookAd"));
	}

	[Theory]
	[InlineData(0.5f, 0.3f, 5, 3)]
	[InlineData(0.8f, 0.1f, 8, 1)]
	public void VolumeControlsShowTheStoredVolumesAndStepsSetThemWithExactEnds(float music, float sound, int musicSteps, int soundSteps)
	{
		PPSoundManager sounds = GlobalSingleton<PPSoundManager>.current;
		sounds.musicVolumePersistent = music;
		sounds.soundVolume = sound;
		Object.Instantiate(Resources.Load("Book 1/Prefabs/SettingsVolumePopup"));
		Host.Frame();
		// Volumes show as steps out of ten: 0.5 gives 5 and 0.3 gives 3. This first tap comes
		// before the popup is ready and leaves the value unchanged.
		Build.Tap("SettingsVolumePopup(Clone)/_musicControl/lessButton");
		Host.Frames(11);
		SettingsVolumeControl musicControl = Build.Find("SettingsVolumePopup(Clone)/_musicControl").GetComponent<SettingsVolumeControl>();
		Assert.Equal(musicSteps, musicControl.value);
		Assert.Equal(soundSteps, Build.Find("SettingsVolumePopup(Clone)/_soundControl").GetComponent<SettingsVolumeControl>().value);
		// Steps below the value are opaque and the step at the value is clear.
		Assert.Equal(0, musicControl.steps[musicSteps].opacity);
		Assert.Equal(1, musicControl.steps[musicSteps - 1].opacity);

		Build.Tap("SettingsVolumePopup(Clone)/_musicControl/lessButton");
		Assert.Equal((musicSteps - 1) / 10f, sounds.musicVolumePersistent);
		// Ten taps pass the ends, yet music lands on exactly 1 and sound on exactly 0, which is
		// stored in PlayerPrefs as 0.
		for (int i = 0; i < 10; i++)
		{
			Build.Tap("SettingsVolumePopup(Clone)/_musicControl/moreButton");
			Build.Tap("SettingsVolumePopup(Clone)/_soundControl/lessButton");
		}
		Assert.Equal(1f, sounds.musicVolumePersistent);
		Assert.Equal(0f, sounds.soundVolume);
		Assert.Equal(0, PlayerPrefs.GetInt("PPSoundManager.soundVolume", 100));
		Tap("SettingsVolumePopup(Clone)/_closeButton", 12);
		Assert.Null(Build.Find("SettingsVolumePopup(Clone)"));
	}

	[Fact]
	public void AlertCountsFromCreationOpensAfterFadingInAndFinishesWhenDismissed()
	{
		// The count rises on Create. A tap before the ten-frame fade-in neither readies nor
		// finishes the alert. Close finishes it at once, and the count drops once it is destroyed.
		AlertPopup alert = AlertPopup.Create(20, "text");
		Assert.Equal(1, Popup.popupsCount);
		Assert.Equal(20, alert.transform.position.z);
		Host.Frame();
		Assert.False(alert.isReady);
		Build.Tap("AlertPopup(Clone)/okButton");
		Assert.False(alert.isFinished);
		Host.Frames(10);
		Assert.True(alert.isReady);
		Tap("AlertPopup(Clone)/okButton", 0);
		alert.Close(null);
		Assert.True(alert.isFinished);
		Assert.False(alert.isReady);
		Host.Frames(10);
		Assert.False(alert);
		Assert.True(alert.isFinished);
		Assert.Equal(0, Popup.popupsCount);
	}

	[Theory]
	[InlineData("yesButton", PromptPopupResult.Yes, "yes")]
	[InlineData("noButton", PromptPopupResult.No, "no")]
	public void PromptWaitsForTheAnswerAndKeepsItAfterClosing(string button, PromptPopupResult result, string name)
	{
		PromptPopup prompt = PromptPopup.Create(10, "question");
		Assert.Equal("question", Text("PromptPopup(Clone)/textMesh"));
		// WaitForResult stays pending until a button is tapped. The result and event name stay
		// readable after the popup is destroyed.
		Waiter().StartCoroutine(Wait(prompt.WaitForResult()));
		Host.Frames(15);
		Assert.False(_waited);
		Assert.Equal(PromptPopupResult.None, prompt.result);
		Tap("PromptPopup(Clone)/" + button);
		Assert.True(_waited);
		Host.Frames(15);
		Assert.False(prompt);
		Assert.Equal(result, prompt.result);
		Assert.Equal(name, prompt.currentEvent);
	}

	[Fact]
	public void InfoShowsFieldsSetRightAfterActivation()
	{
		InfoPopup info = Object.Instantiate(((GameObject)Resources.Load("Book 1/Prefabs/InfoPopup")).GetComponent<InfoPopup>());
		// Fields set right after Instantiate, before any frame, still show once the popup opens.
		info.title = "title";
		info.description = "description";
		info.iconSprite = "icon";
		info.comment = "comment";
		Host.Frames(12);
		Assert.Equal("title", Text("InfoPopup(Clone)/titleText"));
		Assert.Equal("description", Text("InfoPopup(Clone)/descriptionText"));
		Assert.Equal("comment", Text("InfoPopup(Clone)/commentText"));
		Assert.Equal("icon", Build.Find("InfoPopup(Clone)/icon").GetComponent<PPSprite>().spriteName);
		Tap("InfoPopup(Clone)/okButton", 12);
		Assert.False(info);
	}

	[Fact]
	public void TrialChangesFireOnlyOnChangeAndPurchaseTapsAreRaised()
	{
		int changes = 0, purchases = 0;
		Action changed = () => changes++, clicked = () => purchases++;
		Game.TrialChanged += changed;
		Game.PurchaseClicked += clicked;
		// Setting true twice raises TrialChanged once, so true, true, false gives 2. OnPurchaseTap
		// raises PurchaseClicked once.
		Game.SetTrial(true);
		Game.SetTrial(true);
		Assert.True(Game.IsTrial);
		Game.SetTrial(false);
		Game.OnPurchaseTap(null);
		Game.TrialChanged -= changed;
		Game.PurchaseClicked -= clicked;
		Assert.Equal(2, changes);
		Assert.Equal(1, purchases);
		Assert.False(Game.IsTrial);
		Assert.True(Game.IsStoryMode);
	}

	[Theory]
	[InlineData(768, new string[0])]
	[InlineData(801, new[] { "world-retina" })]
	public void GraphicsTagsAddWorldRetinaAbove800Pixels(int height, string[] tags)
	{
		// Height 768 adds no tag and 801 adds world-retina. CountPlatformTags must match the
		// filled list.
		Host.SetScreen(1024, height);
		GraphicsConfiguration configuration = new GraphicsConfiguration();
		System.Collections.Generic.List<string> filled = new System.Collections.Generic.List<string>();
		configuration.FillPlatformTags(filled);
		Assert.Equal(tags, filled);
		Assert.Equal(tags.Length, configuration.CountPlatformTags());
	}

	[Theory]
	[InlineData("mission_1_2", "2", "b2_mission_1_2")]
	[InlineData("mainmenu", "1", "b1_mainmenu")]
	[InlineData("arena", "1", "arena")]
	public void EditorSceneNamesTakeTheGivenBookNumber(string name, string book, string scene)
	{
		// Book scenes take a b prefix with the given book number, so mission_1_2 with book 2 gives
		// b2_mission_1_2. arena keeps its name.
		Assert.Equal(scene, ProductsManager.ResolveSceneNameEditor(name, book));
	}

	/// <summary>
	/// Loads the menu scene directly and steps forty frames before the menu tests tap or read
	/// popups.
	/// </summary>
	private static void OpenMenu()
	{
		Application.LoadLevel("b1_mainmenu");
		Host.Frames(40);
	}

}
