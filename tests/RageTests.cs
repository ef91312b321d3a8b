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
		Assert.Equal(tutorial.wolfTarget.name + " " + peasant.tile.name, tutorial.wolf.stack.tile.name + " " + Host.errors.Count);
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
		int wolves = tutorial.wolf.stack.count;
		Tap(Tile(tutorial.wolfTarget));
		RunUntil(() => tutorial.wolf.stack.count < wolves);
		Assert.Empty(Host.errors);
	}
}
