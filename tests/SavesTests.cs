/*
 * Exercises the story save and the hero it holds. The constructor rebuilds a new game before each
 * test. Each test then changes the current Player or Save and checks the result, either directly
 * or after Restart reloads it from disk. Stored data is not readable from the save manager until a
 * frame has passed, so checks of persisted state go through Host.Frame or Restart. Further tests
 * cover level-up choices, gold, army slots, items, spells, achievement progress, and sending
 * achievements to the signed-in platform through AchievementManager.
 */
using System;
using System.Reflection;
using Braveland;
using Braveland.Book1.UI;
using Braveland.GameData;
using GooglePlayGames;
using LitJson;
using UnityEngine;
using Xunit;
using Attr = Braveland.GameData.PlayerAttribute;
using Object = UnityEngine.Object;
using Player = Braveland.Book1.GameData.Player;

public class SavesTests : HostTest
{
	/// <summary>
	/// Resets the shared statics so no test sees another's changes. It ends any arena session,
	/// which makes Save.Current the story save again, reloads that save, resets achievements from
	/// null data and starts a new game. The assembly attribute in SaveManagerTests turns off
	/// parallel runs, which this sharing depends on.
	/// </summary>
	public SavesTests()
	{
		Prefabs.Register();
		ArenaSession.Stop(false);
		Save.Reload();
		Achievements.Current.FromElementary(null);
		player.NewGame();
	}

	/// <summary>
	/// Read on each use rather than cached, so code after Restart sees the reloaded hero.
	/// </summary>
	private static Player player
	{
		get { return Player.Current; }
	}

	/// <summary>Drops the manager, as a new run of the program would, so what follows reads from disk.</summary>
	private static void Restart()
	{
		// The first frame lets a queued Store reach the manager before it is destroyed. The second
		// lets the destruction take effect, so SaveManager.current builds a new manager.
		Host.Frame();
		Object.Destroy(SaveManager.current.gameObject);
		Host.Frame();
		Save.Reload();
	}

	/// <summary>
	/// Returns -1 when no record exists for the id, so an unreported achievement can be told apart
	/// from zero progress.
	/// </summary>
	private static float Progress(string id)
	{
		AchievementData a = Array.Find(Achievements.Current.data, x => x.id == id);
		return a == null ? -1 : a.progress;
	}

	[Fact]
	public void StoredSaveIsWrittenAtTheEndOfTheFrameAndReadBackWhole()
	{
		player.AddGold(120);
		player.AddXP(450);
		player.LevelUp(Attr.Attack, 2);
		player.AdvancePlayTime(65.5f);
		player.GhostMode = true;
		player.NotifyHero = true;
		player.AddCreatures(CreatureMetadata.Find("Archer"), 7);
		player.AddCreatures(CreatureMetadata.Find("Knight"), 2);
		player.AddCreatures(CreatureMetadata.Find("Peasant"), 9);
		// After reload the slots must read empty, Knight, empty, empty, Peasant, so both a cleared
		// slot and an explicitly set slot must survive the round trip.
		player.SetEquippedArmy(0, null);
		player.SetEquippedArmy(4, player.AvailableArmy[2]);
		player.AddSpell(Spell.Find("Speed"));
		player.AddSpell(Spell.Find("FireRain"));
		// Clears slot 0 directly, so the reload must keep FireRain in slot 1 with an empty slot
		// before it.
		player.Spells[0] = null;
		player.Items.Add(new PlayerItem { Item = Item.Find("WeaponBow"), IsNew = true });
		player.Items.Add(new PlayerItem { Item = Item.Find("BeltMonk") });
		player.SetEquippedItem(PlayerItemSlot.Belt, Item.Find("BeltMonk"));
		player.AttributeBonuses[Attr.Spirit] = 3;
		Progress progress = Save.Current.Progress;
		// The reload must give difficulty 0 with minDifficulty 2, so a difficulty set below the
		// minimum is stored as it is.
		progress.InitializeDifficulty(7);
		progress.difficulty = 0;
		progress.chestsPicked = 2;
		progress.encounteredCreatures.Add("Knight");
		progress.completedTutorials.Add("tutorial_1");
		Save.Current.Variables.Data["flag"] = true;
		Save.Current.WorldMap.SetEnabled("node_1", false);
		Save.Current.Store();
		// Store only queues the write, so the slot record is still absent until the next frame.
		Assert.Null(SaveManager.current.Load("0-Save"));

		Restart();
		Player p = player;
		// PlayTime keeps whole seconds, so 65.5 reads back as 65.
		Assert.Equal(new object[] { 120, 450, 2, 65, true, true }, new object[] { p.Gold, p.XP, p.Level, (int)p.PlayTime.TotalSeconds, p.GhostMode, p.NotifyHero });
		// DateSaved is set when storing, so it must lie within the last two minutes.
		Assert.True((DateTime.Now - p.DateSaved).TotalMinutes < 2);
		Assert.Equal(new[] { "Archer:7", "Knight:2", "Peasant:9" }, p.AvailableArmy.ConvertAll(a => a.Creature.className + ":" + a.Count));
		Assert.Equal(new[] { null, p.AvailableArmy[1], null, null, p.AvailableArmy[2] }, new[] { p.GetEquippedArmy(0), p.GetEquippedArmy(1), p.GetEquippedArmy(2), p.GetEquippedArmy(3), p.GetEquippedArmy(4) });
		Assert.Equal(new[] { null, "FireRain", null, null, null }, Array.ConvertAll(p.Spells, s => s == null ? null : s.Spell.className));
		Assert.Equal(new[] { "WeaponBow:True", "BeltMonk:False" }, p.Items.ConvertAll(i => i.Item.className + ":" + i.IsNew));
		Assert.Equal("BeltMonk", p.GetEquippedItem(PlayerItemSlot.Belt).className);
		Assert.Null(p.GetEquippedItem(PlayerItemSlot.Weapon));
		Assert.Equal(new[] { 3, 2 }, new[] { p.AttributeBonuses[Attr.Spirit], p.AttributeLevels[Attr.Attack] });
		progress = Save.Current.Progress;
		Assert.Equal(new[] { 0, 2, 2 }, new[] { progress.difficulty, progress.minDifficulty, progress.chestsPicked });
		Assert.Contains("Knight", progress.encounteredCreatures);
		Assert.Contains("tutorial_1", progress.completedTutorials);
		Assert.True(Save.Current.Variables.Data.Bool("flag"));
		// Read from the raw world map JSON. The default of true makes a missing flag fail the
		// check.
		Assert.False(Save.Current.WorldMap.data.Object("nodes").Object("node_1").Bool("enabled", true));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void SlotsArePeekedSwitchedAndReplacedByTheArenaSave()
	{
		player.SetGold(10);
		Save.Current.Store();
		Host.Frame();
		// Switching to slot 1 and reloading gives a hero with no gold, while slot 0 keeps the 10
		// stored above.
		SaveManager.current.currentSlot = 1;
		SaveManager.current.ReloadSlotData();
		Assert.Equal(0, player.Gold);
		player.SetGold(20);
		Save.Current.Store();
		Host.Frame();
		// PeekSaveAtSlot reads another slot without switching to it. Slot 0 still holds 10, the
		// empty slot 2 gives null, and the current slot stays 1.
		Assert.Equal(10, Save.PeekSaveAtSlot(0).Player.Gold);
		Assert.Null(Save.PeekSaveAtSlot(2));
		Assert.Equal(1, SaveManager.current.currentSlot);

		SaveManager.current.currentSlot = 0;
		SaveManager.current.ReloadSlotData();
		Assert.Equal(10, player.Gold);
		Save story = Save.Current;
		// Starting an arena session swaps in the session's save. Stopping it restores the same
		// story object, and only Save.Reload replaces it with a new one whose DataId is Save.
		ArenaSession session = ArenaSession.StartNew();
		Assert.Same(session.Save, Save.Current);
		ArenaSession.Stop(false);
		Assert.Same(story, Save.Current);
		Save.Reload();
		Assert.NotSame(story, Save.Current);
		Assert.Equal("Save", Save.Current.DataId);
	}

	[Fact]
	public void SystemUnlockFlagIsWrittenAtOnce()
	{
		SystemData.Current.IsUnlocked = true;
		// Unlike Save.Store, Write makes the record loadable at once, with no frame in between.
		SystemData.Current.Write();
		SystemData read = new SystemData();
		Assert.True(SaveManager.current.Load(read));
		Assert.True(read.IsUnlocked);
	}

	[Fact]
	public void LevelUpPopupOffersTwoAttributesAndTheTapAppliesOneAndStores()
	{
		// 500 XP is worth exactly one level, since 400 is the first threshold (see
		// ShouldLevelUpCountsTheThresholdsPassed).
		player.AddXP(500);
		Assert.Equal(1, player.ShouldLevelUp());
		LevelUpPopup popup = Build.Add<LevelUpPopup>("LevelUpPopup");
		// The ability entries get PPButtonBase components so the taps below can press them.
		popup.ability1.gameObject.AddComponent<PPButtonBase>();
		popup.ability2.gameObject.AddComponent<PPButtonBase>();
		Host.Frames(30);
		// At level 1 the fixed pair is Attack and Endurance. The popup also shows the new level,
		// 2, and its Leadership gain of 20.
		Assert.Equal(new[] { "2", "Attributes.Leadership.Title +20" }, new[] { popup.level.text, popup.leadership.text });
		Assert.Equal(new[] { "Attributes.Attack.Title", "+1", "icon_attack" }, new[] { popup.ability1.title.text, popup.ability1.value.text, popup.ability1.icon.spriteName });
		Assert.Equal("Attributes.Endurance.Title", popup.ability2.title.text);
		Assert.Equal("Attributes.Endurance.Description", popup.ability2.description.text.Replace("\n", ""));

		// The first tap, on Endurance, is the one applied. The second tap on Attack, made at once,
		// leaves Attack at 0 after the reload.
		Tap("LevelUpPopup/ability2", 0);
		Build.Tap("LevelUpPopup/ability1");
		Host.Frames(30);
		// The popup removes itself, and the level and the chosen attribute survive Restart, so the
		// tap also stored the save.
		Assert.False(popup);
		Restart();
		Assert.Equal(new[] { 2, 1, 0 }, new[] { player.Level, player.AttributeLevels[Attr.Endurance], player.AttributeLevels[Attr.Attack] });
		Assert.Equal(0, player.ShouldLevelUp());
		Assert.Empty(Host.errors);
	}

	/// <summary>
	/// An attribute far behind the other is offered at +2. A gap of 4 gives Attack +2 and a gap of
	/// 4 the other way gives Endurance +2, while a gap of 3 gives both +1.
	/// </summary>
	[Theory]
	[InlineData(0, 4, 2, 1)]
	[InlineData(3, 0, 1, 1)]
	[InlineData(5, 1, 1, 2)]
	public void AttributeFarBehindTheOtherOffersTwoLevels(int attack, int endurance, int attackIncrement, int enduranceIncrement)
	{
		player.AttributeLevels[Attr.Attack] = attack;
		player.AttributeLevels[Attr.Endurance] = endurance;
		LevelUpPopup popup = Build.Add<LevelUpPopup>("LevelUpPopup");
		Host.Frame();
		Assert.Equal(new[] { attackIncrement, enduranceIncrement }, new[] { popup.ability1.increment, popup.ability2.increment });
		Assert.Equal("+" + attackIncrement, popup.ability1.value.text);
	}

	/// <summary>
	/// Level 1 offers Attack and Endurance and level 10 offers Knowledge and Spirit, each as
	/// exactly two choices.
	/// </summary>
	[Theory]
	[InlineData(1, Attr.Attack, Attr.Endurance)]
	[InlineData(10, Attr.Knowledge, Attr.Spirit)]
	public void LevelsOneToTenOfferFixedPairs(int level, Attr first, Attr second)
	{
		Attr a, b;
		Assert.Equal(2, player.GetAttributesToLevelUp(level, out a, out b));
		Assert.Equal(new[] { first, second }, new[] { a, b });
	}

	/// <summary>
	/// From level 11, attributes at MaxAttributeLevel are left out. With 0, 3 or 4 of the four
	/// maxed, two, one or none are offered. Twenty seeds vary the random pick, and every pick must
	/// come from the rest and the two must differ.
	/// </summary>
	[Theory]
	[InlineData(0, 2)]
	[InlineData(3, 1)]
	[InlineData(4, 0)]
	public void LaterLevelsOfferRandomAttributesNotAtTheMaximum(int maxed, int offered)
	{
		Attr[] candidates = { Attr.Knowledge, Attr.Spirit, Attr.Endurance, Attr.Attack };
		for (int i = 0; i < maxed; i++)
		{
			player.AttributeLevels[candidates[i]] = Braveland.Book1.GameData.Tables.MaxAttributeLevel;
		}
		for (int seed = 0; seed < 20; seed++)
		{
			Host.Seed(seed);
			Attr a, b;
			Assert.Equal(offered, player.GetAttributesToLevelUp(11, out a, out b));
			if (offered > 0)
			{
				Assert.Contains(a, candidates[maxed..]);
			}
			if (offered > 1)
			{
				Assert.Contains(b, candidates[maxed..]);
				Assert.NotEqual(a, b);
			}
		}
	}

	/// <summary>
	/// 399 XP passes no threshold, 400 passes one, and a million passes ten.
	/// </summary>
	[Theory]
	[InlineData(399, 0)]
	[InlineData(400, 1)]
	[InlineData(1000000, 10)]
	public void ShouldLevelUpCountsTheThresholdsPassed(int xp, int levels)
	{
		player.AddXP(xp);
		Assert.Equal(levels, player.ShouldLevelUp());
	}

	/// <summary>
	/// Trace: AddGold gives 50 and one event, spending 60 is refused, and spending 20 leaves 30
	/// with a second event. Spending 0, setting the same 30 and setting -5 leave 30. The count of 2
	/// matches the two calls that change the amount.
	/// </summary>
	[Fact]
	public void GoldChangesRaiseTheEventAndSpendingRefusesWhatCannotBePaid()
	{
		int events = 0;
		player.GoldChanged += (s, e) => events++;
		player.AddGold(50);
		Assert.False(player.SpendGold(60));
		Assert.True(player.SpendGold(20));
		Assert.True(player.SpendGold(0));
		player.SetGold(30);
		player.SetGold(-5);
		Assert.Equal(new[] { 30, 2 }, new[] { player.Gold, events });
	}

	/// <summary>
	/// The expected 255 is written as its three parts. Equipping the straw hat adds an item bonus
	/// of 10, giving 265. Spirit's level of 3 does not affect Leadership, and Spirit with no bonus
	/// is worth 3.
	/// </summary>
	[Fact]
	public void AttributeValueSumsLevelsBonusesItemsAndTheLevelsLeadership()
	{
		player.AttributeLevels[Attr.Leadership] = 2;
		player.AttributeBonuses[Attr.Leadership] = 5;
		Assert.Equal(200 + 50 + 5, player.GetAttributeValue(Attr.Leadership));
		player.Items.Add(new PlayerItem { Item = Item.Find("HelmStrawHat") });
		player.SetEquippedItem(PlayerItemSlot.Helmet, Item.Find("HelmStrawHat"));
		player.AttributeLevels[Attr.Spirit] = 3;
		Assert.Equal(265, player.GetAttributeValue(Attr.Leadership));
		Assert.Equal(10, player.GetAttributeItemBonus(Attr.Leadership));
		Assert.Equal(3, player.GetAttributeValue(Attr.Spirit));
	}

	[Fact]
	public void ArmyIsMergedEquippedInTheFirstFreeSlotWithinTheStarLimitAndPowered()
	{
		Player p = new Player(3, 3);
		Assert.True(p.AddCreatures(CreatureMetadata.Find("Archer"), 30));
		// A second batch of the same creature merges into its stack: 30 + 5 = 35.
		Assert.True(p.AddCreatures(CreatureMetadata.Find("Archer"), 5));
		Assert.Single(p.AvailableArmy);
		Assert.Equal(35, p.AvailableArmy[0].Count);
		// 200 / 20 is integer division giving 10, then 10 * 1.2 * 20 = 240.
		Assert.Equal(200 / 20 * 1.2f * 20, p.ArmyPower);
		Assert.False(p.AddCreatures(CreatureMetadata.Find("Knight"), 0));
		Assert.True(p.AddCreatures(CreatureMetadata.Find("Peasant"), 3));
		// Four stacks exist although two adds returned false, so the result tells whether the
		// stack was equipped. Knight with 0 and Footman stay unequipped, and Footman stays out
		// even though slot 2 is free.
		Assert.False(p.AddCreatures(CreatureMetadata.Find("Footman"), 3));
		Assert.Equal(4, p.AvailableArmy.Count);
		Assert.False(p.IsArmyEquipped(p.AvailableArmy[3]));

		int changes = 0;
		p.EquippedArmyChanged += (s, e) => changes++;
		// Moving Archer from slot 0 to slot 2 empties slot 0. Repeating the same assignment raises
		// no second EquippedArmyChanged.
		p.SetEquippedArmy(2, p.AvailableArmy[0]);
		p.SetEquippedArmy(2, p.AvailableArmy[0]);
		Assert.Equal(new[] { null, p.AvailableArmy[2], p.AvailableArmy[0] }, new[] { p.GetEquippedArmy(0), p.GetEquippedArmy(1), p.GetEquippedArmy(2) });
		Assert.Equal(1, changes);
		// The new Scout stack is equipped into the first free slot, 0.
		Assert.True(p.AddCreatures(CreatureMetadata.Find("Scout"), 1));
		Assert.Same(p.AvailableArmy[4], p.GetEquippedArmy(0));
		float power = p.ArmyPower;
		p.LevelUp(Attr.Leadership, 1);
		Assert.True(p.ArmyPower > power);
	}

	[Fact]
	public void OldSlotsSaveEquipsOnlyTheCreaturesStillFound()
	{
		// An older save format that lists slots with creature names. The unknown Gone leaves slot
		// 0 empty, while Peasant fills slot 1 and counts toward ArmyPower.
		player.FromElementary(JValue.Parse("{\"slots\":[{\"creature\":\"Gone\",\"count\":3},{\"creature\":\"Peasant\",\"count\":2}]}"));
		Assert.Null(player.GetEquippedArmy(0));
		Assert.Equal("Peasant", player.GetEquippedArmy(1).Creature.className);
		Assert.True(player.ArmyPower > 0);
	}

	[Fact]
	public void SlotPositionsFillFromTheMiddleOutwards()
	{
		// Position i maps to slot indices[i]. For example, position 0 is slot 3 and position 2 is
		// slot 0.
		int[] indices = { 3, 1, 0, 2, 4 };
		Player p = new Player(indices.Length, 15);
		for (int i = 0; i < indices.Length; i++)
		{
			Assert.Equal(indices[i], p.GetSlotIndexAtPosition(i));
		}
	}

	[Fact]
	public void EquippingReportsTheEquippedAchievementsAndSetsTheStateTags()
	{
		player.SetEquippedItem(PlayerItemSlot.Helmet, Item.Find("HelmStrawHat"));
		// One equipped item completes equipped_1 and gives equipped_2 a quarter. equipped_3 has no
		// record yet, hence -1. Four items complete equipped_2 and bring equipped_3 to a half.
		Assert.Equal(new[] { 1f, 0.25f, -1f }, new[] { Progress("equipped_1"), Progress("equipped_2"), Progress("equipped_3") });
		player.SetEquippedItem(PlayerItemSlot.Weapon, Item.Find("WeaponSandSword"));
		player.SetEquippedItem(PlayerItemSlot.Belt, Item.Find("BeltMonk"));
		player.SetEquippedItem(PlayerItemSlot.Armor, Item.Find("ArmorLeather"));
		Assert.Equal(new[] { 1f, 0.5f }, new[] { Progress("equipped_2"), Progress("equipped_3") });

		// An item made on the spot with a stateTag adds that tag to player.State when equipped.
		Item tagged = Build.Add<Item>("Tagged");
		tagged.stateTag = "cursed";
		Assert.Empty(player.State);
		player.SetEquippedItem(PlayerItemSlot.Armor, tagged);
		Assert.True(player.State.ContainsKey("cursed"));
	}

	[Fact]
	public void SpellsTakeFreeSlotsOnceAndCountForTheSkillAchievements()
	{
		string[] names = { "Speed", "Armor", "FireArrow", "Inspiration", "FireRain" };
		for (int i = 0; i < 3; i++)
		{
			Assert.True(player.AddSpell(Spell.Find(names[i])));
			// skill_2 rises by a third with each new spell and is complete at three, so the
			// assertion compares to three decimal places.
			Assert.Equal(i < 2 ? (i + 1) / 3f : 1f, Progress("skill_2"), 3);
		}
		// Adding a spell already held still returns true but takes no fourth slot.
		Assert.True(player.AddSpell(Spell.Find("Speed")));
		Assert.Null(player.Spells[3]);
		// With three distinct spells skill_1 is complete and skill_3 is at 0.6, that is 3 of 5.
		Assert.Equal(new[] { 1f, 0.6f }, new[] { Progress("skill_1"), Progress("skill_3") });
		player.AddSpell(Spell.Find(names[3]));
		player.AddSpell(Spell.Find(names[4]));
		// The five spells now fill all five slots. A spell built on the spot is unavailable in a
		// shop offer, AddSpell refuses it, and skill_3 stays at 1.
		SpellShopItem offer = Build.Add<SpellShopItem>("Offer");
		offer.spell = Build.Add<Spell>("Other");
		offer.spell.className = "Other";
		Assert.False(offer.isAvailable);
		Assert.False(player.AddSpell(offer.spell));
		Assert.Equal(1f, Progress("skill_3"));
	}

	[Fact]
	public void NewGameClearsTheHero()
	{
		player.AddGold(5);
		player.AddXP(500);
		player.LevelUp(Attr.Spirit, 1);
		player.AddCreatures(CreatureMetadata.Find("Peasant"), 4);
		player.AddSpell(Spell.Find("Speed"));
		Item tagged = Build.Add<Item>("Tagged");
		tagged.stateTag = "cursed";
		player.SetEquippedItem(PlayerItemSlot.Weapon, tagged);
		Assert.NotEmpty(player.State);
		// Along with the stats, NewGame also clears the state tags set by equipping.
		player.NewGame();
		Assert.Empty(player.State);
		Assert.Equal(new[] { 0, 0, 1, 0 }, new[] { player.Gold, player.XP, player.Level, player.AttributeLevels[Attr.Spirit] });
		Assert.Empty(player.AvailableArmy);
		Assert.Null(player.GetEquippedArmy(0));
		Assert.All(player.Spells, Assert.Null);
		Assert.Null(player.GetEquippedItem(PlayerItemSlot.Weapon));
	}

	[Theory]
	[InlineData(new[] { 2.5f }, 2)]
	[InlineData(new[] { 0.75f, 0.75f }, 1)]
	public void PlayTimeCarriesWholeSeconds(float[] deltas, int seconds)
	{
		// PlayTime shows whole seconds but keeps the fraction between calls. 2.5 reads as 2, and
		// 0.75 + 0.75 = 1.5 reads as 1 rather than 0.
		foreach (float delta in deltas)
		{
			player.AdvancePlayTime(delta);
		}
		Assert.Equal(TimeSpan.FromSeconds(seconds), player.PlayTime);
	}

	[Fact]
	public void HeroIconPlaysWhileTheHeroHasNews()
	{
		player.NotifyHero = true;
		HeroIcon icon = Build.Add<HeroIcon>("HeroIcon");
		Host.Frame();
		Assert.True(icon.particle.isPlaying);
		// The particle follows NotifyHero while the icon lives. After the icon is destroyed,
		// changing the flag must log no errors.
		player.NotifyHero = false;
		Assert.False(icon.particle.isPlaying);
		Object.Destroy(icon.gameObject);
		Host.Frame();
		player.NotifyHero = true;
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void AchievementsOfTheProductAreStoredWhenTheyRiseAndOthersIgnored()
	{
		// Only ids of the current product are stored: arena is dropped and chest_3 is kept at 0.5.
		AchievementManager.ReportAchievement("chest_3", 0.5f);
		AchievementManager.ReportAchievement("arena");
		Restart();
		Achievements stored = new Achievements();
		SaveManager.current.Load(stored);
		Assert.Equal(new[] { "chest_3" }, Array.ConvertAll(stored.data, a => a.id));
		Assert.Equal(0.5f, stored.data[0].progress);
		// AddAchievement returns true only when the progress rises above the stored 0.5.
		Assert.False(stored.AddAchievement("chest_3", 0.25f));
		Assert.False(stored.AddAchievement("chest_3", 0.5f));
		Assert.True(stored.AddAchievement("chest_3", 1f));
	}

	[Theory]
	[InlineData("Armor", "defense")]
	[InlineData("Speed", "speed")]
	public void SpellUsesCountTowardsTheirAchievement(string spell, string achievement)
	{
		GameObject copy = Object.Instantiate(Spell.Find(spell).gameObject);
		// Each OnSpellConsume adds a tenth to the achievement, up to 1 after ten uses. The
		// Progress counter also stops at 10 over twelve uses.
		for (int i = 1; i <= 12; i++)
		{
			copy.SendMessage("OnSpellConsume", SendMessageOptions.RequireReceiver);
			Assert.Equal(Math.Min(i, 10) / 10f, Progress(achievement), 3);
		}
		Assert.Equal(10, spell == "Armor" ? Save.Current.Progress.armorUsed : Save.Current.Progress.speedUsed);
	}

	[Fact]
	public void SignedInPlatformGetsCompletedAchievementsScoresAndTheMissingLocalProgress()
	{
		foreach (string name in new[] { "initialized", "initializedCalled" })
		{
			// Clears AchievementManager's private static flags by reflection so Initialize runs
			// again.
			typeof(AchievementManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}
		// Reported before any sign-in, so it exists only locally until Authenticate sends it
		// below.
		AchievementManager.ReportAchievement("flawless");
		PlayGamesPlatform platform = new PlayGamesPlatform();
		ProductsManager.CurrentProduct.MapSocialIds(platform);
		Social.Active = platform;
		bool? signedIn = null;
		Action<bool> onSignIn = x => signedIn = x;
		AchievementManager.Authenticated += onSignIn;
		AchievementManager.Initialize();
		// Initialize reports a failed sign-in first. ShowSettings then signs in and raises
		// Authenticated with true.
		Assert.False(signedIn);
		AchievementManager.ShowSettings();
		AchievementManager.Authenticated -= onSignIn;
		Assert.True(signedIn);
		Assert.True(AchievementManager.IsAuthenticated);
		AchievementManager.ShowSettings();

		// Once signed in, the completed first_follower reaches the platform at 100, while chest at
		// 0.5 is not sent. A later score of 0 leaves 40.
		AchievementManager.ReportAchievement("chest", 0.5f);
		AchievementManager.ReportAchievement("first_follower");
		AchievementManager.ReportScore("arena_record", 40);
		AchievementManager.ReportScore("arena_record", 0);
		Assert.Equal(100d, platform.achievements["ACHIEVEMENT_ID_FIRST_FOLLOWER"]);
		Assert.False(platform.achievements.ContainsKey("ACHIEVEMENT_ID_CHEST"));
		Assert.Equal(40, platform.scores["arena_record"]);

		// Resetting initializedCalled lets Authenticate(true) run again and send the local-only
		// flawless achievement.
		typeof(AchievementManager).GetField("initializedCalled", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		AchievementManager.Authenticate(true);
		Assert.Equal(100d, platform.achievements["ACHIEVEMENT_ID_FLAWLESS"]);
	}
}
