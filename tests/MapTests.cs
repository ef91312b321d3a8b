/*
 * Tests of the world map, its shop, the hero's items popup, level-up popups, the items walkthrough
 * and the comics scenes, each driven through taps and frames the way a player would. Each test
 * starts from a new game with tutorials off. LoadMap can place the hero in the map record before
 * the scene loads, then runs 60 frames. Checks then read either what is on screen or the save
 * record: Data reaches into the current save's map record, and Reload writes the save and reads it
 * back so the record is checked as persisted rather than as held in memory.
 */
using Braveland.GameData;
using LitJson;
using UnityEngine;
using Xunit;

public class MapTests : HostTest
{
	/// <summary>
	/// The save is reloaded from the test's fresh data folder before a new game starts, so no
	/// earlier test's state reaches this one; the walkthrough test turns tutorials back on itself.
	/// </summary>
	public MapTests()
	{
		ArenaSession.Clear();
		Save.Reload();
		Program.Register();
		Save.Current.Player.NewGame();
		Save.Current.Progress.disableTutorial = true;
	}

	private static JObject Data
	{
		get { return Save.Current.WorldMap.data; }
	}

	/// <summary>
	/// With no arguments the map starts from whatever the record already holds, which lets a test
	/// reopen the map where an earlier step left it.
	/// </summary>
	private static void LoadMap(string heroNode = null, string from = null)
	{
		if (heroNode != null)
		{
			// The hero's node and the node it came from are both written, and node "3" enabled, so
			// the map opens partway along the route instead of at node "1".
			Data["hero"] = heroNode;
			Data["from"] = from;
			Save.Current.WorldMap.SetEnabled("3", true);
		}

		Application.LoadLevel("b1_worldmap");
		Host.Frames(60);
	}

	private static string HeroNode()
	{
		// The hero object is parented to the node it stands on, so the parent's name is the node's
		// id.
		return global::WorldMap.current.hero.transform.parent.name;
	}

	private static float NewMark(string row)
	{
		// Opacity 1 means the row's item still shows its new mark and 0 means it is hidden, as the
		// items test checks before and after the popup is first seen.
		return Build.Find("itemsPopupPrototype(Clone)/" + row + "/itemPrototype(Clone)/newMark").GetComponent<PPOpacityController>().opacity;
	}

	/// <summary>Writes the queued save and reads it back from the data folder.</summary>
	private static void Reload()
	{
		// Without this frame the queued write has not happened, and Reload would read back an
		// older save.
		Host.Frame();
		Save.Reload();
	}

	[Fact]
	public void HeroWalksToALinkedNodeWhoseMessageUnlocksTheNextNodeOnceDismissed()
	{
		LoadMap();
		Assert.Equal("1", HeroNode());
		// Node 3 is not linked from node 1, so its button does not take the tap; node 4's button
		// does take it, but the hero does not leave node 1.
		Assert.False(Build.Tap("Map/3/button"));
		Tap("Map/4/button", 20);
		Assert.Equal("1", HeroNode());

		Tap("Map/2/button", 40);
		Assert.Equal("2", HeroNode());
		Assert.Equal("Map.Message.1", Text("AlertPopup(Clone)/textMesh"));
		// While the message is still open, the node it unlocks stays disabled.
		Assert.False(Build.Find("Map/3/button").GetComponent<PPButtonBase>().IsEnabled);

		Tap("AlertPopup(Clone)/okButton", 40);
		Assert.Null(Build.Find("AlertPopup(Clone)"));
		Assert.True(Build.Find("Map/3/button").GetComponent<PPButtonBase>().IsEnabled);
		// Dismissing the message pays its reward: gold goes from 0 to 100 and a bow is added
		// flagged as new.
		Assert.Equal(100, Save.Current.Player.Gold);
		Assert.True(Save.Current.Player.Items.Exists(x => x.Item.className == "WeaponBow" && x.IsNew));

		Reload();
		Assert.Equal("2", Data.String("hero"));
		Assert.Equal("1", Data.String("from"));
		Assert.True(Data.Object("nodes").Object("3").Bool("enabled"));
		// The default of true means a missing flag would count as still enabled, so only an
		// explicit false in the record passes.
		Assert.False(Data.Object("nodes").Object("2").Object("events").Object("Message").Bool("enabled", true));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ForkWaitsForOneOfItsNodesDisablesTheOtherAndSendsTheHeroOn()
	{
		// The hero starts at the fork, node 3, having come from 2. Taps on 7 and 2 are taken but
		// leave the hero where it is until one of the fork's own nodes, 4, is chosen.
		LoadMap("3", "2");
		Tap("Map/7/button", 40);
		Tap("Map/2/button", 40);
		Assert.Equal("3", HeroNode());

		Tap("Map/4/button", 40);
		Assert.Equal("4", HeroNode());
		// Choosing 4 disables 5, the fork's other branch, and arriving at 4 opens its shop at
		// once.
		Assert.False(Build.Find("Map/5/button").GetComponent<PPButtonBase>().IsEnabled);
		Assert.NotNull(Build.Find("shopPopupPrototype(Clone)"));

		Reload();
		Assert.False(Data.Object("nodes").Object("5").Bool("enabled", true));
		Assert.False(Data.Object("nodes").Object("3").Object("events").Object("Fork").Bool("enabled", true));
		Assert.Equal("4", Data.String("hero"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ShopSellsForGoldWhileStockIsLeftAndKeepsTheStockInItsRecord()
	{
		// A new game starts with no gold, so the shop shows exactly the 100 added here.
		Save.Current.Player.AddGold(100);
		LoadMap("4", "3");
		Assert.NotNull(Build.Find("shopPopupPrototype(Clone)"));
		Assert.Equal("100", Text("shopPopupPrototype(Clone)/goldText"));
		Assert.False(Build.Tap("shopPopupPrototype(Clone)/Speed/buyButton"));

		// An archer costs 40 here: gold goes 100 to 60, and the stock of 5 drops to 4, both on
		// screen and in the shop's record.
		Tap("shopPopupPrototype(Clone)/Archer/buyButton", 40);
		Assert.Equal(60, Save.Current.Player.Gold);
		Assert.Equal("4", Text("shopPopupPrototype(Clone)/Archer/amountText"));
		Assert.Contains(Save.Current.Player.AvailableArmy, a => a.Creature.className == "Archer" && a.Count == 1);
		Assert.Equal(4, Data.Object("nodes").Object("4").Object("events").Object("Shop").Object("items").Object("Archer").Int("amount"));

		Tap("shopPopupPrototype(Clone)/Archer/hintButton", 40);
		Assert.NotNull(Build.Find("unitInfoShortPopupPrototype(Clone)"));
		Tap("unitInfoShortPopupPrototype(Clone)/_okButton", 40);
		Tap("shopPopupPrototype(Clone)/Speed/hintButton", 40);
		Assert.Equal("Spells.Speed.Title", Build.Find("infoPopupPrototype(Clone)").GetComponent<InfoPopup>().title);
		Tap("infoPopupPrototype(Clone)/okButton", 40);
		Tap("shopPopupPrototype(Clone)/closeButton", 40);
		Assert.Null(Build.Find("shopPopupPrototype(Clone)"));
		// After the shop closes, its node accent stays fully lit and its button keeps moving, so
		// two readings 10 frames apart differ.
		Assert.Equal(1, Build.Find("Map/4/Shop/accent").GetComponent<PPOpacityController>().opacity);
		Transform pulse = Build.Find("Map/4/Shop/button").transform;
		float y = pulse.position.y;
		Host.Frames(10);
		Assert.NotEqual(y, pulse.position.y);

		Tap("Map/4/Shop/button", 40);
		Assert.Equal("4", Text("shopPopupPrototype(Clone)/Archer/amountText"));
		Reload();
		// Reopening the map with the hero still at 4 opens the shop again, and it still shows 4,
		// so the stock is read back from the record and not reset.
		LoadMap();
		Assert.Equal("4", Text("shopPopupPrototype(Clone)/Archer/amountText"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void StrongerBattleAsksFirstThenStartsTheMissionReportingToItsNodeAndEvent()
	{
		LoadMap("4", "3");
		Tap("shopPopupPrototype(Clone)/closeButton", 40);
		// A message event added to node 7 at run time shows whether events after the battle fire
		// when the prompt is declined; none does.
		Build.Add<MessageEvent>("After", Build.Find("Map/7").transform).text = "after";

		Tap("Map/7/button", 40);
		Assert.Equal("7", HeroNode());
		// Declining the prompt sends the hero back to 4.
		Tap("PromptPopup(Clone)/noButton", 40);
		Assert.Equal("4", HeroNode());
		Assert.Null(Build.Find("AlertPopup(Clone)"));

		Tap("Map/7/button", 40);
		// Three frames are enough for the yes answer to record which node and event the mission
		// reports to, and to store the hero at 7.
		Tap("PromptPopup(Clone)/yesButton", 3);
		Assert.Equal("7", BattleScene.missionNode);
		Assert.Equal("Battle", BattleScene.missionEvent);
		Assert.Equal("7", Data.String("hero"));
	}

	[Theory]
	[InlineData(true, "7")]
	[InlineData(false, "4")]
	public void BattleResultIsProcessedAtMapStart(bool win, string heroNode)
	{
		// The battle outcome is queued on the event before the map loads, as a finished mission
		// would leave it. The dungeon wait flag is set so the test can see whether it gets
		// cleared.
		Save.Current.WorldMap.NotifyEvent("7", "Battle", new JObject { { "win", win } });
		Save.Current.Variables.Data["dungeonEventsWait"] = true;
		LoadMap("7", "4");
		Assert.Equal(heroNode, HeroNode());
		// A win hides the battle icon and keeps the hero at 7; a loss leaves the icon showing and
		// sends the hero back to 4.
		Assert.Equal(win ? 0 : 1, Build.Find("Map/7/Battle/visuals/_battleIcon").GetComponent<PPSprite>().opacityController.totalOpacity);
		Reload();
		// Either way the queued outcome is used up. Only a win disables the event and clears the
		// wait flag, and slot 0 holds the same result as the current save.
		Assert.Null(Data.Object("nodes").Object("7").Object("events").Object("Battle").Value("notifications"));
		Assert.Equal(!win, Save.PeekSaveAtSlot(0).WorldMap.data.Object("nodes").Object("7").Object("events").Object("Battle").Bool("enabled", true));
		Assert.Equal(!win, Save.Current.Variables.Data.Bool("dungeonEventsWait"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void HeroPopupEquipsUnequipsRefusesHighLevelItemsAndMarksThemSeen()
	{
		Save.Current.Player.Items.Add(new PlayerItem { Item = Item.Find("WeaponDagger"), IsNew = true });
		Save.Current.Player.Items.Add(new PlayerItem { Item = Item.Find("WeaponBow"), IsNew = true });
		// The straw hat is not a weapon, so the weapon list shows only two rows, the dagger and
		// the bow.
		Save.Current.Player.Items.Add(new PlayerItem { Item = Item.Find("HelmStrawHat") });
		LoadMap();
		Tap("Map/heroMenuButton", 40);
		Tap("heroPopupPrototype(Clone)/Weapon", 40);
		Assert.NotNull(Build.Find("itemsPopupPrototype(Clone)/item2/itemPrototype(Clone)"));
		Assert.Null(Build.Find("itemsPopupPrototype(Clone)/item3/itemPrototype(Clone)"));
		Assert.Equal(1, NewMark("item2"));
		// Opening the list clears every item's new flag in the save, while the bow's mark stays
		// visible until the list is opened again.
		Assert.DoesNotContain(Save.Current.Player.Items, x => x.IsNew);

		Tap("itemsPopupPrototype(Clone)/item1/itemPrototype(Clone)/itemButton", 40);
		Assert.Equal("WeaponDagger", Save.Current.Player.GetEquippedItem(PlayerItemSlot.Weapon).className);
		// The bow needs level 2, so the tap raises an alert and the dagger stays equipped.
		Tap("itemsPopupPrototype(Clone)/item2/itemPrototype(Clone)/itemButton", 40);
		Assert.Equal("Hero.MinLevelAlert 2", Text("AlertPopup(Clone)/textMesh"));
		Assert.Equal("WeaponDagger", Save.Current.Player.GetEquippedItem(PlayerItemSlot.Weapon).className);
		Tap("AlertPopup(Clone)/okButton", 40);
		// Tapping the equipped item again unequips it, and a further tap equips it once more.
		Tap("itemsPopupPrototype(Clone)/item1/itemPrototype(Clone)/itemButton", 40);
		Assert.Null(Save.Current.Player.GetEquippedItem(PlayerItemSlot.Weapon));

		Tap("itemsPopupPrototype(Clone)/item1/itemPrototype(Clone)/itemButton", 40);
		Tap("itemsPopupPrototype(Clone)/okButton", 40);
		Assert.Equal("WeaponDagger", Build.Find("heroPopupPrototype(Clone)/Weapon/icon").GetComponent<PPSprite>().spriteName);
		Tap("heroPopupPrototype(Clone)/Weapon", 40);
		Assert.Equal(0, NewMark("item2"));
		Tap("itemsPopupPrototype(Clone)/okButton", 40);
		Tap("heroPopupPrototype(Clone)/okButton", 40);
		Reload();
		Assert.Equal("WeaponDagger", Save.Current.Player.GetEquippedItem(PlayerItemSlot.Weapon).className);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void SellingTheEquippedItemAsksEmptiesTheSlotAndPaysItsSellPrice()
	{
		Item dagger = Item.Find("WeaponDagger");
		Save.Current.Player.Items.Add(new PlayerItem { Item = dagger });
		Save.Current.Player.SetEquippedItem(PlayerItemSlot.Weapon, dagger);
		LoadMap();
		Tap("Map/heroMenuButton", 40);
		Tap("heroPopupPrototype(Clone)/Weapon", 40);

		// With no gold to start with, the 50 gold afterwards is the dagger's sell price; selling
		// also empties the slot the dagger filled.
		Tap("itemsPopupPrototype(Clone)/item1/itemPrototype(Clone)/sellButton", 40);
		Assert.Equal("Hero.SellPrompt", Text("PromptPopup(Clone)/textMesh"));
		Tap("PromptPopup(Clone)/yesButton", 40);
		Assert.Empty(Save.Current.Player.Items);
		Assert.Null(Save.Current.Player.GetEquippedItem(PlayerItemSlot.Weapon));
		Assert.Equal(50, Save.Current.Player.Gold);
		Assert.Null(Build.Find("itemsPopupPrototype(Clone)/item1/itemPrototype(Clone)"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ItemsPopupScrollsTheSlotsItemsThroughItsRows()
	{
		// Five weapons, two of them duplicates, are more than the rows show, so the list has to
		// scroll.
		foreach (string weapon in new[] { "WeaponDagger", "WeaponBow", "WeaponSandSword", "WeaponDagger", "WeaponBow" })
		{
			Save.Current.Player.Items.Add(new PlayerItem { Item = Item.Find(weapon) });
		}

		LoadMap();
		Tap("Map/heroMenuButton", 40);
		Tap("heroPopupPrototype(Clone)/Weapon", 40);
		Assert.False(Build.Tap("itemsPopupPrototype(Clone)/upButton"));
		Tap("itemsPopupPrototype(Clone)/downButton", 40);
		Assert.Equal("WeaponBow", Build.Find("itemsPopupPrototype(Clone)/item1/itemPrototype(Clone)/itemImage").GetComponent<PPSprite>().spriteName);
		// One step down puts the second item, the bow, in the first row and already reaches the
		// end, so a further step is refused.
		Assert.False(Build.Tap("itemsPopupPrototype(Clone)/downButton"));
		Tap("itemsPopupPrototype(Clone)/upButton", 40);
		Assert.Equal("WeaponDagger", Build.Find("itemsPopupPrototype(Clone)/item1/itemPrototype(Clone)/itemImage").GetComponent<PPSprite>().spriteName);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void LevelUpPopupsComeOnTheMapOneForEachLevelWithItsControlsOff()
	{
		Braveland.GameData.Player player = Save.Current.Player;
		// The XP added is enough for two levels, so one popup comes up for each level and the loop
		// expects level 2 and then level 3.
		player.AddXP(player.LevelTable[player.Level + 1].XP);
		LoadMap();
		for (int level = 2; level <= 3; level++)
		{
			// While a level-up popup is open the hero menu does not take taps.
			Assert.False(Build.Tap("Map/heroMenuButton"));
			Tap("levelUpPopup(Clone)/ability1", 40);
			// Choosing an ability saves the new level to slot 0 right away, before the next popup.
			Assert.Equal(level, Save.PeekSaveAtSlot(0).Player.Level);
		}

		Assert.Null(Build.Find("levelUpPopup(Clone)"));
		Tap("Map/2/button", 40);
		Assert.Equal("2", HeroNode());
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ItemsWalkthroughPointsAtTheHeroButtonTheSlotAndTheNewItemOnce()
	{
		// The walkthrough needs tutorials on and a new weapon to point at.
		Save.Current.Progress.disableTutorial = false;
		Save.Current.Player.Items.Add(new PlayerItem { Item = Item.Find("WeaponDagger"), IsNew = true });
		LoadMap();
		Assert.Equal("Tutorial.Items.1", Text("TutorialArrow(Clone)/textMesh"));
		// At each step only the control the arrow points at takes taps: node 2, the helmet slot
		// and the list's ok button are all refused.
		Assert.False(Build.Tap("Map/2/button"));

		Tap("Map/heroMenuButton", 40);
		Assert.Equal("Tutorial.Items.2", Text("TutorialArrow(Clone)/textMesh"));
		Assert.False(Build.Tap("heroPopupPrototype(Clone)/Helmet"));

		Tap("heroPopupPrototype(Clone)/Weapon", 40);
		Assert.Equal("Tutorial.Items.3", Text("TutorialArrow(Clone)/textMesh"));
		Assert.False(Build.Tap("itemsPopupPrototype(Clone)/okButton"));

		Tap("itemsPopupPrototype(Clone)/item1/itemPrototype(Clone)/itemButton", 40);
		// Equipping the new item ends the walkthrough and records it as completed.
		Assert.Null(Build.Find("TutorialArrow(Clone)"));
		Assert.Contains("items", Save.Current.Progress.completedTutorials);
		Tap("itemsPopupPrototype(Clone)/okButton", 40);
		Tap("heroPopupPrototype(Clone)/okButton", 40);
		Tap("Map/2/button", 40);
		Assert.Equal("2", HeroNode());

		// Another new item on a later map load brings no arrow, because the walkthrough is already
		// completed.
		Save.Current.Player.Items.Add(new PlayerItem { Item = Item.Find("WeaponBow"), IsNew = true });
		LoadMap();
		Assert.Null(Build.Find("TutorialArrow(Clone)"));
		Assert.Empty(Host.errors);
	}

	[Theory]
	[InlineData("b1_comics", "Comics.Start.1 frame1 Music/Theme,Comics.Start.2 frame2 Music/Battle,Comics.Start.3 frame3 Music/Battle", "b1_worldmap")]
	[InlineData("b1_comics_end", "Comics.End.1 frame1 Music/Theme,Comics.End.2 frame1 Music/Theme,Comics.End.3 frame1 Music/Theme,Comics.End.4 frame1 Music/Theme,Comics.End.5 frame2 Music/Theme", "b1_mainmenu")]
	public void ComicsShowEachLineOnItsFrameWithItsMusicThenLeave(string scene, string lines, string next)
	{
		Application.LoadLevel(scene);
		Host.Frames(40);
		foreach (string line in lines.Split(','))
		{
			// Each comma-separated entry holds the expected text key, frame object and music
			// track, split on spaces.
			string[] parts = line.Split(' ');
			ChatBase chat = (ChatBase)Object.FindObjectOfType(typeof(ChatBase));
			Assert.Equal(parts[0], chat.textMesh.text);
			Assert.NotNull(Build.Find("ComicsScreen/" + parts[1]));
			Assert.Equal(parts[2], GlobalSingleton<PPSoundManager>.current.music);
			// Press returns whether the button acted, and the test needs it to act on every line.
			Assert.True(chat.nextButton.Press());
			Host.Frames(40);
		}

		// After the last line the scene moves on by itself; only the main menu shows the book ad.
		Host.Frames(60);
		Assert.Equal(next, Application.loadedLevelName);
		Assert.Equal(next == "b1_mainmenu", Build.Find("MainMenu/BookAd") != null);
		Assert.Empty(Host.errors);
	}
}
