using System;
using System.IO;
using Braveland.GameData;
using UnityEngine;
using Xunit;
using Book1Player = Braveland.Book1.GameData.Player;
using RagePlayer = Braveland.Book1.BattlePlayer;

public class RageTests
{
	public RageTests()
	{
		Host.Reset();
		Host.dataPath = Directory.CreateTempSubdirectory().FullName;
		Host.Seed(1);
		ArenaSession.Clear();
		Save.Reload();
		Program.Register();
		Host.RegisterScene("b1_worldmap", () => Build.Object("Map"));
	}

	static BattleScene Load(string name)
	{
		Application.LoadLevel(name);
		Host.Frames(2);
		return BattleScene.current;
	}

	/// <summary>Runs frames until the condition holds, at most n.</summary>
	static void RunUntil(Func<bool> condition, int n = 600)
	{
		for (int i = 0; i < n && !condition(); i++)
		{
			Host.Frame();
		}
		Assert.True(condition());
	}

	static void Tap(string path)
	{
		Assert.True(Build.Tap(path), path);
		Host.Frame();
	}

	static bool Shows(string line)
	{
		return Build.Show().Contains(line + "\n");
	}

	static string Tile(FieldTile tile)
	{
		return "Field/" + tile.name;
	}

	[Fact]
	public void Tutorial1ForcesTheWolfAndGuidesThePeasantsMoveAndAttack()
	{
		Save.Current.Player.AddCreatures(CreatureMetadata.Find("Peasant"), 12);
		BattleScene scene = Load("b1_mission_1_1");
		Braveland.Book1.BattleTutorial1 tutorial = (Braveland.Book1.BattleTutorial1)UnityEngine.Object.FindObjectOfType(typeof(Braveland.Book1.BattleTutorial1));
		CreatureStack peasant = scene.userPlayer.aliveArmy[0];
		RunUntil(() => Build.Find("TutorialMessageWait(Clone)") != null);
		Assert.Same(tutorial.wolfTarget, tutorial.wolf.stack.tile);
		Assert.Same(peasant, scene.currentStack);
		for (int i = 0; i < 3; i++)
		{
			Tap("TutorialMessageWait(Clone)/button");
			RunUntil(() => Build.Find(i < 2 ? "TutorialMessageWait(Clone)" : "TutorialMessageArrow(Clone)") != null);
		}
		Tap(Tile(scene.field.GetTileAtIndex(3, 3)));
		Host.Frames(5);
		Assert.NotSame(scene.field.GetTileAtIndex(3, 3), peasant.tile);
		Tap(Tile(tutorial.peasantTarget));
		RunUntil(() => peasant.tile == tutorial.peasantTarget && Build.Find("TutorialMessageWait(Clone)") != null);
		Tap("TutorialMessageWait(Clone)/button");
		RunUntil(() => Build.Find("TutorialMessageArrow(Clone)") != null);
		CreatureStack wolf = tutorial.wolf.stack;
		int health = wolf.count * 100 + wolf.hitPoints;
		Tap(Tile(tutorial.wolfTarget));
		RunUntil(() => wolf.count * 100 + wolf.hitPoints < health);
		foreach (string key in new[] { "Tutorial.Mission1Alt.7", "Tutorial.Mission1Alt.8" })
		{
			RunUntil(() => Shows("TutorialMessageWait(Clone)/textMesh \"" + key + "\""));
			Tap("TutorialMessageWait(Clone)/button");
			Host.Frame();
		}
		Host.Frames(5);
		Assert.Null(Build.Find("TutorialMessageWait(Clone)"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void RageButtonOpensThePopupAndTheChosenSpellIsCastOnTheTappedStackAndPaid()
	{
		Save.Current.Player.AddCreatures(CreatureMetadata.Find("Peasant"), 12);
		((Book1Player)Save.Current.Player).AttributeLevels[PlayerAttribute.Spirit] = 3;
		Save.Current.Player.AddSpell(Spell.Find("Armor"));
		BattleScene scene = Load("b1_mission_1_2");
		RagePlayer player = (RagePlayer)scene.userPlayer;
		CreatureStack peasant = player.aliveArmy[0];
		RunUntil(() => scene.currentStack == peasant);
		Assert.True(Shows("Battle/RageButton/counterText \"3\""));

		Tap("Battle/RageButton");
		Host.Frame();
		Assert.True(Shows("RagePopup(Clone)/rageText \"3/16\""));
		Assert.True(Shows("RagePopup(Clone)/Slot0 (button)"));
		Tap("RagePopup(Clone)/closeButton");
		Host.Frame();
		Assert.Null(Build.Find("RagePopup(Clone)"));

		Tap("Battle/RageButton");
		Host.Frame();
		Tap("RagePopup(Clone)/Slot0");
		Host.Frame();
		Assert.Null(Build.Find("RagePopup(Clone)"));
		int defense = peasant.GetEffectiveAttributes().physicalDefense;
		Tap(Tile(peasant.tile));
		Assert.Equal(defense + 3, peasant.GetEffectiveAttributes().physicalDefense);
		Assert.Equal(0, player.rage);
		Assert.Equal(1, Save.Current.Progress.armorUsed);
		Assert.True(Shows("Battle/RageButton/counterText \"0\""));
		Assert.True(Shows("Battle/RageButton/waiter"));
		Assert.False(Build.Tap("Battle/RageButton"));
		Assert.Same(peasant, scene.currentStack);

		Tap(Tile(scene.field.GetTileAtIndex(3, 3)));
		RunUntil(() => player.rage > 0 && scene.currentStack == peasant);
		Assert.True(Shows("Battle/RageButton/counterText \"" + player.rage + "\""));
		Assert.Empty(Host.errors);
	}

	static RagePlayer CreatePlayer(int spiritLevel, out int spirit)
	{
		Book1Player save = new Book1Player(0, 0);
		save.AttributeLevels[PlayerAttribute.Spirit] = spiritLevel;
		spirit = save.GetAttributeValue(PlayerAttribute.Spirit);
		RagePlayer player = (RagePlayer)save.CreateBattlePlayer(new GameObject("Player"));
		player.side = BattlePlayerSide.Right;
		player.Initialize(Build.Add<RageButton>("RageButton"));
		return player;
	}

	[Theory]
	[InlineData(0)]
	[InlineData(2)]
	public void RageStartsAtSpiritAndGrowsByOnePerHitTakenFromOthersUpToTheCap(int spiritLevel)
	{
		int spirit;
		RagePlayer player = CreatePlayer(spiritLevel, out spirit);
		Assert.Equal(spirit, player.rage);
		Assert.Equal(10 + 2 * spirit, player.maxRage);
		ActionBase own = new GameObject("Own").AddComponent<ActionBase>();
		own.player = player;
		player.OnCreatureDamageTaken(null, own, null, false, null);
		Assert.Equal(spirit, player.rage);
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
		Assert.False(player.CheckSpellAvailable(spell));
		Assert.False(player.isSpecialButtonAvailable);
		Assert.Null(player.StartNewTurn());
		Assert.True(player.CheckSpellAvailable(spell));
		player.rage = spell.rageCost - 1;
		Assert.False(player.CheckSpellAvailable(spell));
	}
}
