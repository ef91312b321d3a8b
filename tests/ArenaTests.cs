/*
 * Drives the arena mode end to end: the ArenaSession rules (gold bonus, waves, score, storing and
 * stopping), the generation of shop offers and enemy armies, and the arena, battle and finish
 * scenes, which are worked through taps and host frames. Each test starts from a reloaded save, a
 * cleared session, seed 1 and the arenaEnabled field set back to -1. Dispose moves to an empty
 * scene before clearing the session again. Scene tests load a level and then pump frames, so their
 * assertions hold only after enough Host.Frames calls have run the scene's startup and
 * transitions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Braveland;
using Braveland.Book1.UI;
using Braveland.GameData;
using GooglePlayGames;
using LitJson;
using UnityEngine;
using Xunit;

public class ArenaTests : HostTest
{
	public ArenaTests()
	{
		// Seeding first makes offers and enemy armies repeat from run to run, and Clear drops any
		// run an earlier test stored.
		Host.Seed(1);
		Save.Reload();
		ArenaSession.Clear();
		// The unlock test performs the same reset before CheckAvailable can give a different
		// answer.
		typeof(ArenaSession).GetField("arenaEnabled", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1);
		Program.Register();
		// Dispose loads this empty scene to leave the arena scenes behind.
		Host.RegisterScene("empty", () => { });
	}

	/// <summary>Leaves the arena scenes while the save manager lives: their OnDestroy stops the session through it.</summary>
	public override void Dispose()
	{
		Application.LoadLevel("empty");
		// One frame carries out the scene switch, so the arena scenes are torn down while the save
		// manager still exists, before Clear and base disposal.
		Host.Frame();
		ArenaSession.Clear();
		base.Dispose();
	}

	/// <summary>
	/// Builds bare creature metadata with leadership of ten per level, so level 3 gives 30, and a
	/// stack cap of 50. The Creature component carries only the shooter flag, which the army checks
	/// count on.
	/// </summary>
	private static CreatureMetadata Creature(string name, int level, bool shooter)
	{
		CreatureMetadata m = new GameObject(name).AddComponent<CreatureMetadata>();
		m.className = name;
		m.level = level;
		m.leadership = 10 * level;
		m.maxCreatures = 50;
		m.gameObject.AddComponent<Creature>().isShooter = shooter;
		return m;
	}

	private static Spell Spell(string name)
	{
		Spell spell = new GameObject(name).AddComponent<Spell>();
		spell.className = name;
		return spell;
	}

	private static T Item<T>(string name) where T : ShopItem
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>
	/// Loads the arena and runs 100 frames so the session, offers and popups are in place before
	/// the screen is returned.
	/// </summary>
	private static ArenaScreen Arena()
	{
		Application.LoadLevel("arena");
		Host.Frames(100);
		return (ArenaScreen)Object.FindObjectOfType(typeof(ArenaScreen));
	}

	/// <summary>Stores the run and forgets it, as leaving the program does.</summary>
	private static void Leave(ArenaSession session)
	{
		session.Store();
		// Stop(false) forgets the current session. The stored copy is what Continue and the arena
		// scene pick up next.
		ArenaSession.Stop(false);
	}

	/// <summary>
	/// Pumps frames until the loaded level name changes or the frame budget runs out, then returns
	/// whatever level is loaded. If no switch happens, the starting level comes back, which lets a
	/// case expect "arena" to stay.
	/// </summary>
	private static string LevelAfter(int frames)
	{
		string level = Application.loadedLevelName;
		for (int i = 0; i < frames && Application.loadedLevelName == level; i++)
		{
			Host.Frame();
		}
		return Application.loadedLevelName;
	}

	private static string Sprite(GameObject root, string name)
	{
		// First throws when no child sprite has the name, so a missing sprite fails the test
		// rather than yielding null.
		return root.GetComponentsInChildren<PPSprite>().First(s => s.name == name).spriteName;
	}

	// a new run with the pending bonus, the screen set up, the offers generated, stored and shown.
	[Fact]
	public void ArenaStartsANewRunWithThePendingBonusAndShowsItsShop()
	{
		// A pending bonus of 100 on top of the 1500 starting gold gives the 1600 checked below.
		// Starting the run spends the bonus, which leaves the preference at 0.
		ArenaSession.SetGoldBonus(100);
		PlayGamesPlatform platform = new PlayGamesPlatform();
		// Installing a Play Games platform gives the social button something to sign in to.
		Social.Active = platform;
		ArenaScreen screen = Arena();

		ArenaSession session = ArenaSession.Current;
		Assert.Equal(1600, session.Save.Player.Gold);
		Assert.Equal(0, PlayerPrefs.GetInt("Arena.GoldBonus", 0));
		Assert.Equal("Music/Theme", GlobalSingleton<PPSoundManager>.current.music);
		// The title reads the battle number, then the wave count.
		Assert.Equal("Arena.BattleTitle 1 10", screen.battleTitle.text);
		Assert.False(screen.panel.startButton.IsEnabled);
		Assert.Equal(3, screen.shop.slots.Length);
		Assert.Contains(screen.shop.items, i => ((CreatureShopItem)i).creature.className == "Elementalist");
		Assert.All(screen.shop.slots, s => Assert.Equal(Vector3.one, s.cover.transform.localScale));
		// The outer slots mirror each other around x = 0, to three decimals.
		Assert.Equal(screen.shop.slots[0].transform.position.x, -screen.shop.slots[2].transform.position.x, 3);
		Assert.NotEmpty(session.EnemyArmy);
		// The three offers are also written into the stored "Arena" save, so a reload can reuse
		// them.
		Assert.Equal(3, SaveManager.current.Load("Arena").Object("variables").Array("shop").Count);

		Assert.True(screen.socialButton.IsEnabled);
		// Once signed in, the platform reports authenticated and the button turns off.
		Tap("ArenaScreen/socialButton", 0);
		Assert.True(platform.authenticated);
		Assert.False(screen.socialButton.IsEnabled);
		Assert.Empty(Host.errors);
	}

	[Theory]
	[InlineData(false, "arena")]
	[InlineData(true, "arena_finish")]
	public void ArenaContinuesTheStoredRunAndSendsAnEndedOneToTheFinish(bool lost, string level)
	{
		// One Win moves the wave to 1. The later Lose ends the run, so only the lost case goes to
		// arena_finish. The unended run stays in arena on battle "2 10", with start enabled by the
		// Peasants it holds.
		ArenaSession session = ArenaSession.StartNew();
		session.Save.Player.AddCreatures(CreatureMetadata.Find("Peasant"), 5);
		session.Win(100);
		if (lost)
		{
			session.Lose(50);
		}
		Leave(session);

		Application.LoadLevel("arena");
		// This first frame performs the load, and LevelAfter then waits for any redirect.
		Host.Frame();
		Assert.Equal(level, LevelAfter(100));
		Assert.Equal(1, ArenaSession.Current.Wave);
		if (!lost)
		{
			ArenaScreen screen = (ArenaScreen)Object.FindObjectOfType(typeof(ArenaScreen));
			Assert.Equal("Arena.BattleTitle 2 10", screen.battleTitle.text);
			Assert.True(screen.panel.startButton.IsEnabled);
		}
	}

	[Fact]
	public void LevelUpPopupsComeOneAfterAnotherBeforeTheShop()
	{
		ArenaSession session = ArenaSession.StartNew();
		Braveland.GameData.Player player = session.Save.Player;
		int start = player.Level;
		// Adding the XP of the table entry after the current level yields the two level-ups that
		// the loop answers one popup at a time.
		player.AddXP(player.LevelTable[start + 1].XP);
		Leave(session);
		ArenaScreen screen = Arena();

		for (int level = 1; level <= 2; level++)
		{
			// The shop has no slots while a level-up popup is open. They appear only after the
			// last one closes.
			Assert.Null(screen.shop.slots);
			LevelUpPopup popup = (LevelUpPopup)Object.FindObjectOfType(typeof(LevelUpPopup));
			// Pressing ability1 picks the reward, and 30 frames close the popup and apply the
			// level.
			Assert.True(popup.ability1.GetComponent<PPButtonBase>().Press());
			Host.Frames(30);
			Assert.Equal(start + level, ArenaSession.Current.Save.Player.Level);
		}
		Assert.Null(Object.FindObjectOfType(typeof(LevelUpPopup)));
		Assert.Equal(3, screen.shop.slots.Length);
		// The new level also reaches the stored save.
		Assert.Equal(start + 2, SaveManager.current.Load("Arena").Object("player").Int("level"));
	}

	// buying spends the shown price, lowers the stock, adds the unit and lets the wave start.
	[Fact]
	public void BuyingACreatureSpendsGoldAddsTheUnitAndEnablesStart()
	{
		ArenaScreen screen = Arena();
		Braveland.GameData.Player player = Save.Current.Player;
		ArenaShopItemSlot slot = screen.shop.slots[0];
		CreatureShopItem item = (CreatureShopItem)slot.item;
		// amount is the stock before any purchase, and every check below counts from it.
		int amount = item.amount;
		Assert.Equal(item.GetCost().ToString(), slot.priceText.text);
		Assert.Equal(PPTech.PPExtensions.IfWhiteSpace(item.creature.title, item.creature.className), slot.unitText.text);

		Tap("ArenaScreen/shop/slotPrototype(Clone)/buyButton");
		// A new run without a bonus starts at 1500 gold.
		Assert.Equal(1500 - item.GetCost(), player.Gold);
		Assert.Equal((amount - 1).ToString(), slot.amountText.text);
		Assert.Equal(1, player.AvailableArmy.Single(a => a.Creature == item.creature).Count);
		Assert.True(screen.panel.startButton.IsEnabled);

		// With gold one short of the price, Refresh turns the button off, so the tap reports false
		// and neither gold nor stock changes.
		player.SetGold(item.GetCost() - 1);
		screen.shop.Refresh();
		Assert.False(Build.Tap("ArenaScreen/shop/slotPrototype(Clone)/buyButton"));
		Assert.Equal(item.GetCost() - 1, player.Gold);
		Assert.Equal(amount - 1, item.amount);

		player.SetGold(100000);
		screen.shop.Refresh();
		// Press returns false once the button refuses, here when the stock reaches 0. One frame
		// per press lets each purchase finish.
		while (slot.buyButton.Press())
		{
			Host.Frame();
		}
		Assert.Equal(0, item.amount);
		Assert.Equal(1, slot.doneSprite.opacity);
		// The first purchase plus the amount - 1 bought in the loop add up to the whole starting
		// stock.
		Assert.Equal(amount, player.AvailableArmy.Single(a => a.Creature == item.creature).Count);
	}

	[Fact]
	public void AbilityAndSpellOffersSetTheFlagAndTeachTheSpell()
	{
		ArenaSession session = ArenaSession.StartNew();
		session.Save.Player.AddCreatures(CreatureMetadata.Find("Archer"), 5);
		// Win(0) advances to wave 1 without score. Holding Archers makes the ArcherSpecial ability
		// one of the next offers.
		session.Win(0);
		Leave(session);
		ArenaScreen screen = Arena();
		ArenaShopItemSlot ability = screen.shop.slots.Single(s => s.item is CreatureAbilityShopItem);
		Assert.Equal(Flags.ArcherSpecial, ((CreatureAbilityShopItem)ability.item).flagName);

		Assert.True(ability.buyButton.Press());
		Host.Frame();
		// Buying an ability sets its flag in the run's variables and disables its button. The hint
		// and the unit popup then show that ability's title and text.
		Assert.True(ArenaSession.Current.Save.Variables.Data.Bool(Flags.ArcherSpecial));
		Assert.False(ability.buyButton.IsEnabled);
		Assert.True(ability.hintButton.Press());
		Host.Frames(20);
		Assert.Equal("Actions.ArcherSpecial.Title", Text("InfoPopup(Clone)/titleText"));
		Tap("InfoPopup(Clone)/okButton", 0);
		((IShopItemsContainer)screen).MakeUnitInfoPopup(CreatureMetadata.Find("Archer"));
		Host.Frames(20);
		Tap("unitInfoShortPopup(Clone)/_abilityButton", 20);
		Assert.Equal("Actions.ArcherSpecial.Text", Text("_infoPopupPrototype(Clone)/descriptionText"));

		// Another win and a fresh arena load bring a spell offer, whose icon is "spell_" plus the
		// spell's class name.
		ArenaSession.Current.Win(0);
		screen = Arena();
		ArenaShopItemSlot spell = screen.shop.slots.Single(s => s.item is SpellShopItem);
		string name = ((SpellShopItem)spell.item).spell.className;
		Assert.Equal("spell_" + name, spell.image.spriteName);
		Assert.True(spell.buyButton.Press());
		Host.Frame();
		// The bought spell becomes the player's first spell.
		Assert.Equal(name, Save.Current.Player.Spells[0].Spell.className);
		Assert.False(spell.buyButton.IsEnabled);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void HintShowsTheUnitsShortInfoAndLocksTheShopUntilClosed()
	{
		ArenaScreen screen = Arena();
		// A creature with special actions is picked so that the short popup's ability button has
		// something to show.
		ArenaShopItemSlot slot = screen.shop.slots.First(s => s.item is CreatureShopItem c && c.creature.GetComponent<Creature>().specialActions.Length > 0);
		CreatureMetadata creature = ((CreatureShopItem)slot.item).creature;

		Assert.True(slot.hintButton.Press());
		Host.Frames(20);
		GameObject popup = Build.Find("unitInfoShortPopup(Clone)");
		Assert.Equal(creature.iconSprite, Sprite(popup, "_creatureIcon"));
		// The popup shows one "star" sprite per creature level.
		Assert.Equal(creature.level, popup.GetComponentsInChildren<PPSprite>().Count(s => s.spriteName == "star"));
		Assert.True(screen.shop.locked);
		// The shop is locked while the popup is open, so this press spends nothing and gold stays
		// at 1500.
		slot.buyButton.Press();
		Assert.Equal(1500, Save.Current.Player.Gold);

		Tap("unitInfoShortPopup(Clone)/_abilityButton", 20);
		// The ability was never bought, so its button shows the locked notice.
		Assert.Equal("Popups.AbilityLocked.Title", Text("_infoPopupPrototype(Clone)/titleText"));
		Tap("_infoPopupPrototype(Clone)/okButton", 20);
		Tap("unitInfoShortPopup(Clone)/_okButton", 20);
		Assert.Null(Build.Find("unitInfoShortPopup(Clone)"));
		// Closing the short popup unlocks the shop.
		Assert.False(screen.shop.locked);
		Assert.Empty(Host.errors);
	}

	// start needs an army and goes to a random arena battle; exit after wave 1 loses with no score.
	[Theory]
	[InlineData(0, "b1_mainmenu")]
	[InlineData(1, "arena_finish")]
	public void ExitLeavesForTheMenuOrLosesAnAdvancedRun(int wave, string level)
	{
		// At wave 0 the run has not advanced, so exit goes to the main menu and the state stays
		// NotEnded. After one Win(200), exit loses the run and shows the finish screen, with the
		// score still 200 per won wave.
		ArenaSession session = ArenaSession.StartNew();
		for (int i = 0; i < wave; i++)
		{
			session.Win(200);
		}
		Arena();

		Tap("ArenaScreen/panel/exitButton", 0);
		Assert.Equal(level, LevelAfter(60));
		Assert.Equal(wave > 0 ? ArenaSessionState.Lost : ArenaSessionState.NotEnded, session.State);
		Assert.Equal(200 * wave, session.Score);
	}

	[Fact]
	public void StartGoesToAnArenaBattleOnlyWithAnArmyAndSettingsOpenTheVolumePopup()
	{
		ArenaScreen screen = Arena();
		// Build.Tap returns false because start stays disabled while the player holds no army.
		Assert.False(Build.Tap("ArenaScreen/panel/startButton"));

		Tap("ArenaScreen/settingsButton", 20);
		Assert.NotNull(Build.Find("SettingsVolumePopup(Clone)"));
		Tap("SettingsVolumePopup(Clone)/_closeButton", 20);
		Assert.Null(Build.Find("SettingsVolumePopup(Clone)"));

		// Buying the first offer gives the player an army, which enables start.
		Assert.True(screen.shop.slots[0].buyButton.Press());
		Host.Frame();
		Tap("ArenaScreen/panel/startButton", 0);
		Assert.StartsWith("arena_battle_", LevelAfter(60));
	}

	[Fact]
	public void AWonWaveComesBackToTheArenaWithALevelUpAndAnExitedOneEndsTheRun()
	{
		ArenaSession session = ArenaSession.StartNew();
		// Forty Archers against one Peasant, written into the stored "enemies" list that the arena
		// reuses, keep the wave short and fixed.
		session.Save.Player.AddCreatures(CreatureMetadata.Find("Archer"), 40);
		session.Save.Variables.Data["enemies"] = new JArray { new JObject { { "name", "Peasant" }, { "count", 1 } } };
		Leave(session);
		Arena();
		session = ArenaSession.Current;
		Tap("ArenaScreen/panel/startButton", 0);
		Assert.StartsWith("arena_battle_", LevelAfter(60));
		// Each frame taps the tile of every live enemy so the user attacks on its turn. The loop
		// ends when the won battle returns to arena, or after 300 frames.
		for (int i = 0; i < 300 && Application.loadedLevelName != "arena"; i++)
		{
			if (BattleScene.current != null && BattleScene.current.cpuPlayer != null)
			{
				foreach (CreatureStack enemy in BattleScene.current.cpuPlayer.aliveArmy)
				{
					Build.Tap("Field/" + enemy.tile.name);
				}
			}
			Host.Frame();
		}
		Assert.Equal("arena", Application.loadedLevelName);
		Host.Frames(100);
		Assert.Equal(1, ArenaSession.Current.Wave);
		LevelUpPopup popup;
		// A won wave may bring level-ups, and each popup is answered before start is tapped.
		while ((popup = (LevelUpPopup)Object.FindObjectOfType(typeof(LevelUpPopup))) != null)
		{
			Assert.True(popup.ability1.GetComponent<PPButtonBase>().Press());
			Host.Frames(30);
		}
		Tap("ArenaScreen/panel/startButton", 0);
		Assert.StartsWith("arena_battle_", LevelAfter(60));
		Host.Frames(5);
		// Exiting an arena battle after a won wave loses the run and goes to the finish screen.
		Tap("Battle/ExitButton", 0);
		Assert.Equal("arena_finish", LevelAfter(60));
		Assert.Equal(ArenaSessionState.Lost, session.State);
		Assert.Empty(Host.errors);
	}

	// the finish screen ranks the run, keeps the bonus, places the records, reports and shares.
	[Theory]
	[InlineData(false, 3)]
	[InlineData(true, 10)]
	public void FinishScreenRanksTheRunKeepsTheBonusAndSharesIt(bool won, int rank)
	{
		// The stored record of 1200 sits between the two scores. Three wins of 300 plus the final
		// Lose(100) give 1000. Ten wins give 3000 and end the run as won, so the Lose after them
		// adds nothing.
		ArenaSession.Record = 1200;
		PlayGamesPlatform platform = new PlayGamesPlatform();
		Social.Active = platform;
		// Signing in before the finish screen lets the final score reach the platform's "arena"
		// board.
		AchievementManager.Authenticate(false);
		ArenaSession session = ArenaSession.StartNew();
		for (int i = 0; i < rank; i++)
		{
			session.Win(300);
		}
		session.Lose(100);
		session.Store();
		int score = session.Score;

		Application.LoadLevel("arena_finish");
		// 150 frames let the finish screen rank the run, report it, grant the bonus and end the
		// session.
		Host.Frames(150);
		ArenaFinishScreen screen = (ArenaFinishScreen)Object.FindObjectOfType(typeof(ArenaFinishScreen));
		Assert.Equal(won ? 3000 : 1000, score);
		Assert.Equal(won, session.State == ArenaSessionState.Won);
		Assert.Equal("Arena.FinishTitle " + rank + " 10", screen.rankTitle.text);
		Assert.Equal("rank_" + rank, screen.rankImage.spriteName);
		Assert.Equal("Arena.Score " + score, screen.scoreText.text);
		// The next run's bonus is 50 gold per rank: 150 for rank 3 and 500 for rank 10.
		Assert.Equal(50 * rank, PlayerPrefs.GetInt("Arena.GoldBonus", 0));
		Assert.Equal(score, platform.scores["arena"]);
		// Finishing ends the session and deletes the stored "Arena" save.
		Assert.Null(ArenaSession.Current);
		Assert.Null(SaveManager.current.Load("Arena"));

		string[] rows = screen.record.GetComponentsInChildren<ArenaRecordLine>().Select(l => l.title.text + " " + l.score.text).ToArray();
		// A run that beats the old record lists the old 1200 line as third and the new 3000 line
		// as second. A lower run keeps 1200 third, behind the fixed 3000 entry. Record changes
		// only when beaten.
		Assert.Equal(won
			? new[] { "1. Creatures.GuardianSnowSigurd.Title 4500", "3. Arena.YourRecord 1200", "2. Arena.YourRecord 3000" }
			: new[] { "1. Creatures.GuardianSnowSigurd.Title 4500", "2. Creatures.MageArakin.Title 3000", "3. Arena.YourRecord 1200" }, rows);
		Assert.Equal(won ? 3000 : 1200, ArenaSession.Record);

		// Sharing writes screenshot.png into the persistent data path.
		Tap("ArenaFinishScreen/shareButton", 3);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "screenshot.png")));
		Tap("ArenaFinishScreen/exit2Button", 0);
		Assert.Equal("b1_mainmenu", LevelAfter(60));
		Assert.Empty(Host.errors);
	}

	// the session rules.
	[Fact]
	public void GoldBonusIsUsedByTheNextRunOnly()
	{
		// The first StartNew spends the bonus (1500 + 250 = 1750), and the next run is back to
		// 1500.
		ArenaSession.SetGoldBonus(250);
		Assert.Equal(1750, ArenaSession.StartNew().Save.Player.Gold);
		Assert.Equal(1500, ArenaSession.StartNew().Save.Player.Gold);
		// A later SetGoldBonus replaces the earlier one, so 100 followed by 0 leaves no bonus.
		ArenaSession.SetGoldBonus(100);
		ArenaSession.SetGoldBonus(0);
		Assert.Equal(1500, ArenaSession.StartNew().Save.Player.Gold);

		ArenaSession.Current.Store();
		ArenaSession.SetGoldBonus(100);
		// Continue reloads the stored run without taking the pending 100, and only the following
		// new run gets 1600.
		Assert.Equal(1500, ArenaSession.Continue().Save.Player.Gold);
		Assert.Equal(1600, ArenaSession.StartNew().Save.Player.Gold);
	}

	[Fact]
	public void WinAdvancesTheWaveUntilTheTenthAndAnEndedRunTakesNoMoreScore()
	{
		ArenaSession session = ArenaSession.StartNew();
		Assert.False(session.IsAdvanced);
		// Each of the first WaveCount - 1 wins returns false and moves the wave up by one. The
		// last win returns true and sets Won.
		for (int i = 1; i < ArenaSession.WaveCount; i++)
		{
			Assert.False(session.Win(10));
			Assert.Equal(i, session.Wave);
		}
		Assert.True(session.Win(10));
		Assert.Equal(ArenaSessionState.Won, session.State);
		// Win on an ended run still returns true, but it adds no score, and Lose changes nothing,
		// so ten wins of 10 total 100.
		Assert.True(session.Win(10));
		session.Lose(10);
		Assert.Equal(ArenaSessionState.Won, session.State);
		Assert.Equal(100, session.Score);

		session = ArenaSession.StartNew();
		// Only the first Lose counts (30), and a run with no win is not advanced.
		session.Lose(30);
		session.Lose(30);
		Assert.Equal(ArenaSessionState.Lost, session.State);
		Assert.Equal(30, session.Score);
		Assert.False(session.IsAdvanced);
	}

	[Fact]
	public void StopKeepsAnUnadvancedRunAndClearDeletesIt()
	{
		ArenaSession session = ArenaSession.StartNew();
		session.Store();
		// Stop(true) keeps a stored run that has not advanced, so Continue brings it back. Once a
		// Win has advanced it, Stop(true) removes it and Continue returns null.
		ArenaSession.Stop(true);
		Assert.Null(ArenaSession.Current);
		session = ArenaSession.Continue();
		Assert.NotNull(session);
		session.Win(0);
		session.Store();
		ArenaSession.Stop(true);
		Assert.Null(ArenaSession.Continue());

		ArenaSession.StartNew().Store();
		// Clear forgets both the current session and the stored one.
		ArenaSession.Clear();
		Assert.Null(ArenaSession.Current);
		Assert.Null(ArenaSession.Continue());
	}

	[Fact]
	public void ArenaUnlocksOnceAStorySaveHasTheNode7BattleDisabled()
	{
		bool notify;
		// With no story save holding the condition, the arena stays locked.
		Assert.False(ArenaSession.CheckAvailable(out notify));
		// The field and the "Arena.IsAvailable" preference are both reset before the second check,
		// so the earlier false answer is not reused.
		typeof(ArenaSession).GetField("arenaEnabled", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1);
		PlayerPrefs.DeleteKey("Arena.IsAvailable");
		JObject events = new JObject { { "Battle", new JObject { { "enabled", false } } } };
		JObject map = new JObject { { "nodes", new JObject { { "7", new JObject { { "events", events } } } } } };
		// Slot 2 of the current save id gets a world map whose node 7 has its Battle event
		// disabled.
		SaveManager.current.Save(SaveManager.MakeSlotName(Save.Id, 2), new JObject { { "worldMap", map } });

		// Unlocking reports notify, sets IsAvailable and stores 1 in the preference.
		Assert.True(ArenaSession.CheckAvailable(out notify));
		Assert.True(notify);
		Assert.True(ArenaSession.IsAvailable);
		Assert.Equal(1, PlayerPrefs.GetInt("Arena.IsAvailable", -1));
	}

	[Fact]
	public void StoredOffersAndEnemiesAreReusedAfterAReloadUntilAWin()
	{
		// Five melee creatures of levels 1 to 5 serve as both the shop pool and the enemy pool.
		CreatureMetadata[] pool = Enumerable.Range(1, 5).Select(l => Creature("M" + l, l, false)).ToArray();
		CreatureShopItem[] creatures = pool.Select(c => { CreatureShopItem i = Item<CreatureShopItem>(c.className); i.creature = c; return i; }).ToArray();
		ArenaSession session = ArenaSession.StartNew();
		List<ShopItem> offers = new List<ShopItem>();
		session.FillShopItems(offers, creatures, new CreatureAbilityShopItem[0], new SpellShopItem[0]);
		session.GenerateEnemyArmy(pool);
		string enemies = string.Join(",", session.EnemyArmy.Select(a => a.Creature.className + a.Count));
		Leave(session);

		// Reseeding before each Continue shows that the offers and enemies come from the stored
		// run, not from the random generator.
		for (int seed = 2; seed < 6; seed++)
		{
			Host.Seed(seed);
			session = ArenaSession.Continue();
			List<ShopItem> again = new List<ShopItem>();
			session.FillShopItems(again, creatures, new CreatureAbilityShopItem[0], new SpellShopItem[0]);
			session.GenerateEnemyArmy(pool);
			Assert.Equal(offers, again);
			Assert.Equal(enemies, string.Join(",", session.EnemyArmy.Select(a => a.Creature.className + a.Count)));
		}
		// A win clears both stored lists, so the next wave generates new ones.
		session.Win(0);
		Assert.Null(session.Save.Variables.Data.Array("shop"));
		Assert.Null(session.Save.Variables.Data.Array("enemies"));
	}

	[Fact]
	public void FirstWaveOffersTwoCreaturesAndThePromotedOneOnlyOnTheFirstRun()
	{
		// Levels come from 1 + l / 3 with integer division: l = 1..7 gives 1, 1, 2, 2, 2, 3, 3, so
		// creatures[5] and creatures[6] are the two level 3 creatures.
		CreatureShopItem[] creatures = Enumerable.Range(1, 7).Select(l => { CreatureShopItem i = Item<CreatureShopItem>("C" + l); i.creature = Creature("C" + l, 1 + l / 3, false); return i; }).ToArray();
		// The player's leadership is read once from a throwaway new run and used for every stock
		// check below.
		int leadership = ArenaSession.StartNew().Save.Player.GetAttributeValue(PlayerAttribute.Leadership);
		int promoted = 0;
		for (int run = 0; run < 6; run++)
		{
			Host.Seed(run);
			List<ShopItem> offers = new List<ShopItem>();
			// Every new run gets three distinct offers and never creatures[5]. On the first run,
			// creatures[6] is the third offer. On later runs it appears only by chance, between
			// one and four times over five runs.
			ArenaSession.StartNew().FillShopItems(offers, creatures, new CreatureAbilityShopItem[0], new SpellShopItem[0]);
			Assert.Equal(3, offers.Distinct().Count());
			Assert.DoesNotContain(creatures[5], offers);
			if (run == 0)
			{
				Assert.Equal(creatures[6], offers[2]);
			}
			else if (offers.Contains(creatures[6]))
			{
				promoted++;
			}
			// Each starting stock is the player's leadership divided by the creature's leadership,
			// using integer division, so any remainder is dropped.
			Assert.All(offers.Cast<CreatureShopItem>(), i => Assert.Equal(leadership / i.creature.leadership, i.startAmount));
		}
		Assert.InRange(promoted, 1, 4);
	}

	[Fact]
	public void LaterWavesRefillHeldCreaturesAddNewOnesAndOfferAbilitiesAndUnknownSpells()
	{
		// M1 and M2 are melee, S1 and S3 are shooters, each of the level in its name.
		CreatureMetadata[] pool = { Creature("M1", 1, false), Creature("S1", 1, true), Creature("M2", 2, false), Creature("S3", 3, true) };
		CreatureShopItem[] creatures = pool.Select(c => { CreatureShopItem i = Item<CreatureShopItem>(c.className); i.creature = c; return i; }).ToArray();
		CreatureAbilityShopItem[] abilities = pool.Select(c => { CreatureAbilityShopItem i = Item<CreatureAbilityShopItem>(c.className); i.creature = c.creature; i.flagName = c.className + "Flag"; return i; }).ToArray();
		SpellShopItem[] spells = new[] { "A", "B", "C" }.Select(n => { SpellShopItem i = Item<SpellShopItem>(n); i.spell = Spell(n); return i; }).ToArray();
		ArenaSession session = ArenaSession.StartNew();
		Braveland.GameData.Player player = session.Save.Player;
		// The player holds one M1, a full stack of 50 S1 (the cap Creature sets), and one S3 whose
		// ability flag is already set. The player also already knows spell A.
		player.AddCreatures(pool[0], 1);
		player.AddCreatures(pool[1], 50);
		player.AddCreatures(pool[3], 1);
		session.Save.Variables.Data["S3Flag"] = true;
		player.AddSpell(spells[0].spell);
		session.Win(0);

		List<ShopItem> offers = new List<ShopItem>();
		session.FillShopItems(offers, creatures, abilities, spells);
		Assert.Equal(3, offers.Count);
		// The first offer is M1 or S3, the second is M1 or the unheld M2 and differs from the
		// first, and the third is M1's ability.
		Assert.Contains(offers[0], new[] { creatures[0], creatures[3] });
		Assert.Contains(offers[1], new ShopItem[] { creatures[0], creatures[2] });
		Assert.NotEqual(offers[0], offers[1]);
		Assert.Equal(abilities[0], offers[2]);
		// The refill stock is 70 percent of leadership, rounded, divided by M1's leadership of 10.
		int budget = Mathf.RoundToInt(0.7f * player.GetAttributeValue(PlayerAttribute.Leadership));
		Assert.Equal(budget / 10, creatures[0].startAmount);

		session.Win(0);
		offers.Clear();
		session.FillShopItems(offers, creatures, abilities, spells);
		// On the next wave, the last offer is spell B, the first spell the player does not know,
		// and spell A is marked unavailable.
		Assert.Equal(spells[1], offers.Last());
		Assert.False(spells[0].isAvailable);
	}

	[Theory]
	[InlineData(1, 3, 2, 0, 1, 1, 150, 170)]
	[InlineData(3, 4, 3, 10, 2, 2, 220, 250)]
	// Five units leave room for two melee beside three shooters.
	[InlineData(9, 5, 5, 20, 3, 2, 1000, 1100)]
	public void EnemyArmyKeepsTheLevelsStarCapShooterAndMeleeMinimumsAndStacksFromLeadership(int wave, int count, int maxLevel, int maxStars, int minShooters, int minMelee, int minLeadership, int maxLeadership)
	{
		// The pool has one melee and one shooter at each level from 1 to 5, with leadership of 10
		// per level.
		CreatureMetadata[] pool = Enumerable.Range(1, 5).SelectMany(l => new[] { Creature("M" + l, l, false), Creature("S" + l, l, true) }).ToArray();
		ArenaSession session = ArenaSession.StartNew();
		for (int i = 0; i < wave; i++)
		{
			session.Win(0);
		}
		for (int seed = 0; seed < 40; seed++)
		{
			Host.Seed(seed);
			// Removing the stored "enemies" list for each of the forty seeds forces a fresh army
			// instead of reusing the stored one.
			session.Save.Variables.Data.Remove("enemies");
			session.GenerateEnemyArmy(pool);
			List<PlayerArmy> army = session.EnemyArmy;
			Assert.Equal(count, army.Count);
			Assert.All(army, a => Assert.InRange(a.Creature.level, 1, maxLevel));
			if (maxStars > 0)
			{
				// When a cap is given, the levels summed as stars must lie between count, since
				// each creature has at least one, and maxStars.
				Assert.InRange(army.Sum(a => a.Creature.level), count, maxStars);
			}
			Assert.True(army.Count(a => a.Creature.creature.isShooter) >= minShooters);
			Assert.True(army.Count(a => !a.Creature.creature.isShooter) >= minMelee);
			// Each stack may not exceed the maximum, but one more unit must pass the minimum. In
			// wave 1, a level 2 creature (leadership 20) can have 7 or 8: 8 × 20 = 160 ≤ 170 and 8
			// × 20 > 150, while 9 would make 180.
			Assert.All(army, a => Assert.True(a.Count * a.Creature.leadership <= maxLeadership && (a.Count + 1) * a.Creature.leadership > minLeadership));
		}
	}
}
