/*
 * Tests of battles driven through the engine host: the guided tutorials in the first missions, the
 * rage meter that pays for the hero's spells through the rage popup, and what winning certain
 * missions does to achievements, the demo and dungeon rewards. Each test seeds randomness, reloads
 * the save and registers plain objects for the map and end-comics scenes so a battle that ends has
 * a scene to load. Win, RunUntil, Shows and Health are shared helpers: Win wipes out the enemy and
 * waits for the mission scene to leave, RunUntil advances frames up to a limit, and Shows matches
 * whole lines of the scene dump. The last two tests build a rage player directly, outside any
 * scene.
 */
using System;
using System.IO;
using System.Linq;
using Braveland.GameData;
using UnityEngine;
using Xunit;
using Book1Player = Braveland.Book1.GameData.Player;
using RagePlayer = Braveland.Book1.BattlePlayer;

public class RageTests : HostTest
{
	public RageTests()
	{
		// A fixed seed gives every run the same random choices, so moves, damage and turn order
		// repeat between runs.
		Host.Seed(1);
		ArenaSession.Clear();
		Save.Reload();
		Achievements.Current.FromElementary(null);
		Program.Register();
		// The map and end-comics scenes are registered as bare objects; tests only check that the
		// level name changed to them.
		Host.RegisterScene("b1_worldmap", () => Build.Object("Map"));
		Host.RegisterScene("b1_comics_end", () => Build.Object("ComicsEnd"));
	}

	/// <summary>Loads the mission with peasants against enemies that die at once, and ends the user's turn.</summary>
	static void Win(string mission, Action<BattleScene> beforeStart = null)
	{
		Save.Current.Player.AddCreatures(CreatureMetadata.Find("Peasant"), 12);
		Application.LoadLevel(mission);
		// One frame creates the battle scene, so beforeStart can add objects to it before the
		// second frame starts the fight.
		Host.Frame();
		BattleScene scene = BattleScene.current;
		if (beforeStart != null)
		{
			beforeStart(scene);
		}
		Host.Frame();
		// A copy is iterated, so the loop does not depend on aliveArmy staying unchanged while
		// stacks die.
		foreach (CreatureStack enemy in scene.cpuPlayer.aliveArmy.ToArray())
		{
			scene.DealDamage(enemy, 999, null, null, AnimationSequence.Acquire());
		}
		// Tile (2,3) is a move the peasants accept, and taking it ends the user's turn so the
		// empty enemy side can lose.
		Tap(scene.field.GetTileAtIndex(2, 3));
		RunUntil(() => Application.loadedLevelName != mission);
	}

	/// <summary>Runs frames until the condition holds, at most n.</summary>
	static void RunUntil(Func<bool> condition, int n = 600)
	{
		for (int i = 0; i < n && !condition(); i++)
		{
			Host.Frame();
		}
		// The condition is checked once more after the loop, so reaching the limit without it
		// fails the test instead of passing silently.
		Assert.True(condition());
	}

	static bool Shows(string line)
	{
		// The trailing newline pins the match to a whole line, so "Battle/RageButton" does not
		// also match "Battle/RageButton (button, disabled)".
		return Build.Show().Contains(line + "\n");
	}

	/// <summary>Hit points of the whole stack.</summary>
	static int Health(CreatureStack stack)
	{
		// For example, a count of 4 with 10 max hit points and 7 hit points gives 47; tests
		// compare this value before and after a hit.
		return stack.count * stack.GetEffectiveAttributes().maxHitPoints + stack.hitPoints;
	}

	[Fact]
	public void Tutorial1ForcesTheWolfAndGuidesThePeasantsMoveAndAttack()
	{
		Save.Current.Player.AddCreatures(CreatureMetadata.Find("Peasant"), 12);
		BattleScene scene = LoadBattle("b1_mission_1_1");
		Braveland.Book1.BattleTutorial1 tutorial = (Braveland.Book1.BattleTutorial1)UnityEngine.Object.FindObjectOfType(typeof(Braveland.Book1.BattleTutorial1));
		CreatureStack peasant = scene.userPlayer.aliveArmy[0];
		// Before the first message appears, the tutorial has already moved the wolf onto its
		// target tile with 3 action points spent and handed the turn to the peasants.
		RunUntil(() => Build.Find("TutorialMessageWait(Clone)") != null);
		Assert.Same(tutorial.wolfTarget, tutorial.wolf.stack.tile);
		Assert.Same(peasant, scene.currentStack);
		Assert.Equal(3, tutorial.wolf.stack.actionPointsSpent);
		for (int i = 1; i <= 3; i++)
		{
			Dismiss("Tutorial.Mission1Alt." + i);
		}
		Arrow("Tutorial.Mission1Alt.4");
		// Tile (3,3) takes the tap, but the peasants stay put; only the tutorial's target tile
		// moves them.
		Tap(scene.field.GetTileAtIndex(3, 3));
		Host.Frames(5);
		Assert.NotSame(scene.field.GetTileAtIndex(3, 3), peasant.tile);
		Tap(tutorial.peasantTarget);
		RunUntil(() => peasant.tile == tutorial.peasantTarget);
		Dismiss("Tutorial.Mission1Alt.5");
		Arrow("Tutorial.Mission1Alt.6");
		CreatureStack wolf = tutorial.wolf.stack;
		int health = Health(wolf);
		Tap(tutorial.wolfTarget);
		// The attack counts once the wolf's total health drops, after the two closing messages end
		// the tutorial.
		RunUntil(() => Health(wolf) < health);
		Dismiss("Tutorial.Mission1Alt.7");
		Dismiss("Tutorial.Mission1Alt.8");
		Host.Frames(5);
		Assert.Null(Build.Find("TutorialMessageWait(Clone)"));
		Assert.Empty(Host.errors);
	}

	/// <summary>The mission battle at the peasants' first turn, the hero knowing the spell at that Spirit level.</summary>
	static BattleScene SpellBattle(string className, int spiritLevel)
	{
		// The Spirit level is set on the Book1 save player, whose Spirit value becomes the
		// battle's starting rage.
		Save.Current.Player.AddCreatures(CreatureMetadata.Find("Peasant"), 12);
		((Book1Player)Save.Current.Player).AttributeLevels[PlayerAttribute.Spirit] = spiritLevel;
		Save.Current.Player.AddSpell(Spell.Find(className));
		BattleScene scene = LoadBattle("b1_mission_1_2");
		// The scene may start with other stacks acting, so frames run until the first peasant
		// stack has the turn.
		RunUntil(() => scene.currentStack == scene.userPlayer.aliveArmy[0]);
		return scene;
	}

	[Fact]
	public void RageButtonOpensThePopupAndTheChosenSpellIsCastOnTheTappedStackAndPaid()
	{
		// Spirit level 3 starts rage at 3, and the cap is 10 + 2 * 3 = 16, as the popup's "3/16"
		// shows.
		BattleScene scene = SpellBattle("Armor", 3);
		RagePlayer player = (RagePlayer)scene.userPlayer;
		CreatureStack peasant = player.aliveArmy[0];
		Assert.True(Shows("Battle/RageButton/counterText \"3\""));

		Tap("Battle/RageButton");
		Host.Frame();
		Tap("RagePopup(Clone)/Slot0");
		Tap("Battle/RageButton");
		Host.Frame();
		Assert.True(Shows("RagePopup(Clone)/rageText \"3/16\""));
		Assert.True(Shows("RagePopup(Clone)/Slot0 (button)"));
		Assert.True(Shows("Battle/RageButton/frame [frame_big_choose]"));
		// While the popup is open the field does not take taps.
		Assert.False(Build.Tap("Field/" + scene.field.GetTileAtIndex(2, 3).name));
		Tap("RagePopup(Clone)/closeButton");
		Host.Frame();
		Assert.Null(Build.Find("RagePopup(Clone)"));
		Assert.True(Shows("Battle/RageButton/frame [frame_big]"));
		// After the popup is closed, tapping the peasant casts nothing and rage stays at 3.
		Tap(peasant.tile);
		Assert.Equal(3, player.rage);

		Tap("Battle/RageButton");
		Host.Frame();
		Tap("RagePopup(Clone)/Slot0");
		Host.Frame();
		Assert.Null(Build.Find("RagePopup(Clone)"));
		int defense = peasant.GetEffectiveAttributes().physicalDefense;
		Tap(peasant.tile);
		// Armor adds 3 physical defense and costs all 3 rage, and the save counts its use.
		Assert.Equal(defense + 3, peasant.GetEffectiveAttributes().physicalDefense);
		Assert.Equal(0, player.rage);
		Assert.Equal(1, Save.Current.Progress.armorUsed);
		Assert.True(Shows("Battle/RageButton/counterText \"0\""));
		Assert.True(Shows("Battle/RageButton/waiter"));
		// After one cast the button shows its waiter and refuses taps, yet the peasant keeps the
		// turn, so casting does not end it.
		Assert.False(Build.Tap("Battle/RageButton"));
		Assert.Same(peasant, scene.currentStack);

		// Moving ends the turn; the enemy's hits then raise rage, and during the enemy's turn the
		// button stays disabled while its counter follows the new rage.
		Tap(scene.field.GetTileAtIndex(3, 3));
		RunUntil(() => player.rage > 0);
		Assert.Same(scene.cpuPlayer, scene.currentPlayer);
		Assert.True(Shows("Battle/RageButton (button, disabled)"));
		Assert.True(Shows("Battle/RageButton/counterText \"" + player.rage + "\""));
		Assert.Empty(Host.errors);
	}

	/// <summary>Taps the waiting message away once it shows the text.</summary>
	static void Dismiss(string key)
	{
		RunUntil(() => Shows("TutorialMessageWait(Clone)/textMesh \"" + key + "\""));
		Tap("TutorialMessageWait(Clone)/button");
		// One frame lets the tapped message go before the next one is waited for.
		Host.Frame();
	}

	static void Arrow(string key)
	{
		// Only waits for the arrow message; the test then taps whatever it points at.
		RunUntil(() => Shows("TutorialMessageArrow(Clone)/textMesh \"" + key + "\""));
	}

	[Fact]
	public void Tutorial2PointsOutTheEnemiesAndAcceptsOnlyTheShotAtTheWolf()
	{
		Save.Current.Player.AddCreatures(CreatureMetadata.Find("Archer"), 10);
		BattleScene scene = LoadBattle("b1_mission_1_3");
		Braveland.Book1.BattleTutorial2 tutorial = (Braveland.Book1.BattleTutorial2)UnityEngine.Object.FindObjectOfType(typeof(Braveland.Book1.BattleTutorial2));
		CreatureStack wolf = tutorial.wolf.stack;
		CreatureStack bandit = tutorial.bandit.stack;
		for (int i = 1; i <= 4; i++)
		{
			Dismiss("Tutorial.Mission2Alt." + i);
		}
		Arrow("Tutorial.Mission2Alt.5");
		Assert.Same(tutorial.wolfTarget, wolf.tile);
		int banditHealth = Health(bandit);
		// The tutorial refuses the shot at the bandit, whose health is unchanged 30 frames later;
		// only the shot at the wolf counts.
		Tap(bandit.tile);
		Host.Frames(30);
		Assert.Equal(banditHealth, Health(bandit));
		int wolfHealth = Health(wolf);
		Tap(wolf.tile);
		RunUntil(() => Health(wolf) < wolfHealth);
		Host.Frames(5);
		Assert.Null(Build.Find("TutorialMessageArrow(Clone)"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void Tutorial3TeachesTheArchersUnlockedSpecialActionThenTheShot()
	{
		Save.Current.Player.AddCreatures(CreatureMetadata.Find("Archer"), 10);
		// The variable unlocks the archers' special action, without which this tutorial skips
		// itself.
		Save.Current.Variables.Data["ArcherSpecialEnabled"] = true;
		BattleScene scene = LoadBattle("b1_mission_1_4");
		Braveland.Book1.BattleTutorial3 tutorial = (Braveland.Book1.BattleTutorial3)UnityEngine.Object.FindObjectOfType(typeof(Braveland.Book1.BattleTutorial3));
		Dismiss("Tutorial.Mission3Alt.1");
		Arrow("Tutorial.Mission3Alt.2");
		Tap("Battle/SpecialButton");
		Arrow("Tutorial.Mission3Alt.3");
		CreatureStack peon = tutorial.peon.stack;
		int health = Health(peon);
		Tap(peon.tile);
		RunUntil(() => Health(peon) < health);
		Dismiss("Tutorial.Mission3Alt.4");
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void Tutorial4WaitsForRageThenForTheRagePopupAndTheTaughtSpell()
	{
		Save.Current.Player.AddCreatures(CreatureMetadata.Find("Peasant"), 12);
		((Book1Player)Save.Current.Player).AttributeLevels[PlayerAttribute.Spirit] = 3;
		Save.Current.Player.AddSpell(Spell.Find("Armor"));
		Save.Current.Player.AddSpell(Spell.Find("Speed"));
		BattleScene scene = LoadBattle("b1_mission_1_5");
		CreatureStack peasant = scene.userPlayer.aliveArmy[0];
		// The first message goes away without a tap within 120 frames.
		RunUntil(() => Shows("TutorialMessage(Clone)/textMesh \"Tutorial.Mission4.1\""));
		RunUntil(() => Build.Find("TutorialMessage(Clone)") == null, 120);
		Tap(scene.field.GetTileAtIndex(2, 3));
		Arrow("Tutorial.Mission4.2");
		FieldTile tile = peasant.tile;
		// The tutorial refuses a move one tile to the right, so the peasant is still on its tile
		// after 30 frames.
		Tap(scene.field.GetTileAtIndex(tile.tileX + 1, tile.tileY));
		Host.Frames(30);
		Assert.Same(tile, peasant.tile);
		Tap("Battle/RageButton");
		Arrow("Tutorial.Mission4.3");
		// The close button and Slot0 take the tap but change nothing: the popup and the arrow both
		// stay until Slot1, the spell the tutorial teaches, is chosen.
		Tap("RagePopup(Clone)/closeButton");
		Tap("RagePopup(Clone)/Slot0");
		Host.Frame();
		Assert.NotNull(Build.Find("RagePopup(Clone)"));
		Assert.NotNull(Build.Find("TutorialMessageArrow(Clone)"));
		Tap("RagePopup(Clone)/Slot1");
		Host.Frame();
		Assert.Null(Build.Find("RagePopup(Clone)"));
		Assert.Null(Build.Find("TutorialMessageArrow(Clone)"));
		Assert.Empty(Host.errors);
	}

	[Theory]
	[InlineData("b1_mission_1_1", "Archer", false)]
	[InlineData("b1_mission_1_3", "Peasant", false)]
	[InlineData("b1_mission_1_4", "Archer", false)]
	[InlineData("b1_mission_1_5", "Peasant", false)]
	[InlineData("b1_mission_1_5", "Peasant", true)]
	public void TutorialsSkipThemselvesWithoutTheirCreatureUnlockedActionOrSpell(string mission, string creature, bool tutorialsDisabled)
	{
		// Each row lacks something the matching tutorial test sets up: the wrong creature, no
		// unlocked special action, only Armor with no Spirit level, or tutorials turned off.
		Save.Current.Player.AddCreatures(CreatureMetadata.Find(creature), 10);
		Save.Current.Player.AddSpell(Spell.Find(tutorialsDisabled ? "Speed" : "Armor"));
		Save.Current.Progress.disableTutorial = tutorialsDisabled;
		BattleScene scene = LoadBattle(mission);
		RunUntil(() => scene.currentPlayer == scene.userPlayer);
		Host.Frames(150);
		// 150 frames into the user's turn, no tutorial message appears anywhere in the scene dump.
		Assert.DoesNotContain("TutorialMessage", Build.Show());
		Assert.Empty(Host.errors);
	}

	[Theory]
	[InlineData(0, "sigurd_dead")]
	[InlineData(1, "sigurd_dead champion")]
	[InlineData(2, "sigurd_dead champion legend")]
	public void WinningMission3_9CompletesTheGameByTheLowestDifficultyPlayed(int minDifficulty, string achievements)
	{
		Save.Current.Progress.InitializeDifficulty(minDifficulty);
		// The current difficulty is always 2, so the achievements earned follow the lowest
		// difficulty played: 0 gives only sigurd_dead, 1 adds champion and 2 adds legend.
		Save.Current.Progress.difficulty = 2;
		Win("b1_mission_3_9");
		Assert.Equal(achievements, string.Join(" ", Achievements.Current.data.Select(a => a.id)));
		Assert.Equal(1, PlayerPrefs.GetInt("HasCompletedGame"));
		Assert.Equal("b1_comics_end", Application.loadedLevelName);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void WinningTheDemosMission5EndsTheDemo()
	{
		Win("b1_mission_5");
		Assert.Equal("demo_end", Application.loadedLevelName);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void DungeonScriptScalesTheDefaultResultByTheDifficultyAndLogsTheWin()
	{
		// The first win, without the dungeon script, measures the plain XP and gold reward; gold
		// is read again before the second win.
		Save.Current.Progress.difficulty = 2;
		DungeonSession.dungeonIndex = 4;
		int gold = Save.Current.Player.Gold;
		Win("b1_mission_1_2");
		int xp = BattleResult.xp;
		int reward = Save.Current.Player.Gold - gold;
		gold = Save.Current.Player.Gold;
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			// The script object is added before the fight starts; at difficulty 2 the results
			// become 10% of the XP and 40% of the gold, so an XP of 50 gives 5 and a reward of 120
			// adds 48.
			Win("b1_mission_1_2", scene => Build.Object("Dungeon").AddComponent<DungeonBattleScript>());
		}
		finally
		{
			// The console is restored in finally, so a failing win does not leave later output
			// going into the log writer.
			Console.SetOut(console);
		}
		Assert.Equal((int)(0.1f * xp), BattleResult.xp);
		Assert.Equal(gold + (int)(0.4f * reward), Save.Current.Player.Gold);
		Assert.Contains("DungeonWin difficulty=2 dungeon=4", log.ToString());
	}

	[Theory]
	[InlineData("FireArrow", true)]
	[InlineData("Inspiration", false)]
	[InlineData("FireRain", true)]
	public void SpellsHitTheTappedStackOrAWholeSideWithDamageOrABonus(string className, bool onEnemies)
	{
		Spell spell = Spell.Find(className);
		BattleScene scene = SpellBattle(className, 7);
		// Damage spells are checked on the enemy side and bonus spells on the user's own side.
		CreatureStack[] targets = (onEnemies ? scene.cpuPlayer : scene.userPlayer).aliveArmy.ToArray();
		int[] health = targets.Select(Health).ToArray();
		Tap("Battle/RageButton");
		Host.Frame();
		Tap("RagePopup(Clone)/Slot0");
		if (spell.needsTarget)
		{
			Tap(targets[0].tile);
		}
		// Spirit level 7 makes starting rage 7, and the cast takes exactly the spell's rage cost.
		Assert.Equal(7 - spell.rageCost, ((RagePlayer)scene.userPlayer).rage);
		// A targeted spell is checked only on the stack tapped; a whole-side spell on every stack
		// of that side.
		for (int i = 0; i < (spell.needsTarget ? 1 : targets.Length); i++)
		{
			CreatureAttributes a = targets[i].GetEffectiveAttributes();
			int change = Health(targets[i]) - health[i];
			Assert.Equal(onEnemies ? -spell.damage : 0, change);
			// Defense is the creature's base value plus the spell's bonus, so a spell with no
			// defense bonus leaves the base value.
			Assert.Equal(spell.bonus.physicalDefense + targets[i].creature.attributes.physicalDefense, a.physicalDefense);
			Assert.Equal(spell.bonus.damageFactor, a.damageFactor);
		}
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void SpellsLastKillEndsTheBattle()
	{
		BattleScene scene = SpellBattle("FireRain", 7);
		// With one creature per enemy stack, the fire rain kills them all, and its last kill alone
		// must end the battle in a win.
		foreach (CreatureStack enemy in scene.cpuPlayer.aliveArmy)
		{
			enemy.count = 1;
		}
		Tap("Battle/RageButton");
		Host.Frame();
		Tap("RagePopup(Clone)/Slot0");
		RunUntil(() => Application.loadedLevelName != "b1_mission_1_2");
		Assert.True(BattleResult.win);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void TargetedSpellTakesOnlyItsSideAndSpeedWidensTheReach()
	{
		BattleScene scene = SpellBattle("Speed", 7);
		CreatureStack peasant = scene.userPlayer.aliveArmy[0];
		// Reach is the number of tiles marked as move targets for the peasant at its turn start.
		int reach = scene.field.tiles.Cast<FieldTile>().Count(t => t != null && t.accent == FieldTileAccent.Move);
		Tap("Battle/RageButton");
		Host.Frame();
		Tap("RagePopup(Clone)/Slot0");
		// Speed only targets its own side, so tapping an enemy casts nothing and rage stays at 7.
		Tap(scene.cpuPlayer.aliveArmy[0].tile);
		Assert.Equal(7, ((RagePlayer)scene.userPlayer).rage);
		Tap(peasant.tile);
		Assert.Equal(7 - Spell.Find("Speed").rageCost, ((RagePlayer)scene.userPlayer).rage);
		Assert.True(scene.field.tiles.Cast<FieldTile>().Count(t => t != null && t.accent == FieldTileAccent.Move) > reach);
		// The full unit info lists Speed among the effects, and its tooltip joins the spell's
		// title and text.
		scene.ShowUnitInfoFull(peasant.creature.metadata);
		Host.Frames(30);
		Tap("UnitInfoFullPopup(Clone)/Effects/Effect(Clone)/button");
		Assert.True(Shows("UnitInfoFullPopup(Clone)/Effects/Effect(Clone)/icon [Speed]"));
		Assert.True(Shows("_tooltipPrototype(Clone)/textMesh \"Spells.Speed.Title.\\nSpells.Speed.Text\""));
		Assert.Empty(Host.errors);
	}

	static RagePlayer CreatePlayer(int spiritLevel, out int spirit)
	{
		// A save player built on its own, outside any mission, gives a battle player whose rage
		// comes from the Spirit level set here.
		Book1Player save = new Book1Player(0, 0);
		save.AttributeLevels[PlayerAttribute.Spirit] = spiritLevel;
		spirit = save.GetAttributeValue(PlayerAttribute.Spirit);
		RagePlayer player = (RagePlayer)save.CreateBattlePlayer(new GameObject("Player"));
		player.side = BattlePlayerSide.Right;
		// The right side and a rage button are set up as the battle would set them before any rage
		// checks.
		player.Initialize(Build.Add<RageButton>("RageButton"));
		return player;
	}

	[Fact]
	public void RageStartsAtSpiritAndGrowsByOnePerHitTakenFromOthersUpToTheCap()
	{
		int spirit;
		RagePlayer player = CreatePlayer(2, out spirit);
		Assert.Equal(spirit, player.rage);
		Assert.Equal(10 + 2 * spirit, player.maxRage);
		// Damage from an action owned by this same player does not add rage.
		ActionBase own = new GameObject("Own").AddComponent<ActionBase>();
		own.player = player;
		player.OnCreatureDamageTaken(null, own, null, false, null);
		Assert.Equal(spirit, player.rage);
		// Each hit from another source adds one; 40 hits are more than the room between spirit and
		// the cap whenever 10 + spirit is below 40, so rage ends at the cap.
		for (int i = 0; i < 40; i++)
		{
			player.OnCreatureDamageTaken(null, null, null, false, null);
		}
		Assert.Equal(player.maxRage, player.rage);
	}

	[Fact]
	public void OneSpellATurnAndOnlyWithEnoughRage()
	{
		int spirit;
		RagePlayer player = CreatePlayer(0, out spirit);
		Spell spell = Spell.Find("Armor");
		player.rage = 5;
		Assert.True(player.CheckSpellAvailable(spell));
		player.ConsumeSpell(spell);
		Assert.Equal(5 - spell.rageCost, player.rage);
		player.rage = 5;
		// Even with enough rage again, a second spell in the same turn is refused, and the special
		// button is unavailable too.
		Assert.False(player.CheckSpellAvailable(spell));
		Assert.False(player.isSpecialButtonAvailable);
		// Starting a new turn returns null and allows a spell again.
		Assert.Null(player.StartNewTurn());
		Assert.True(player.CheckSpellAvailable(spell));
		// One rage short of the cost is refused.
		player.rage = spell.rageCost - 1;
		Assert.False(player.CheckSpellAvailable(spell));
	}
}
