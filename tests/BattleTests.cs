using System.Collections.Generic;
using System.IO;
using System.Linq;
using Braveland.GameData;
using UnityEngine;
using Xunit;

public class BattleTests
{
	public BattleTests()
	{
		Host.Reset();
		Host.dataPath = Directory.CreateTempSubdirectory().FullName;
		Host.Seed(1);
		ArenaSession.Clear();
		Save.Reload();
		Program.Register();
		if (Resources.Load("Book 1/Prefabs/Loader") == null)
		{
			Host.RegisterPrefab("Book 1/Prefabs/Loader", () => Build.Add<Loader>("Loader").gameObject);
		}
		Host.RegisterScene("b1_worldmap", () => Build.Object("Map"));
		Host.RegisterScene("arena", () => Build.Object("Arena"));
	}

	static CreatureMetadata Creature(string className, int hitPoints, int damage, int speed, int initiative, bool shooter = false)
	{
		Host.RegisterPrefab("Book 1/Creatures/" + className, () =>
		{
			CreatureMetadata metadata = Build.Add<CreatureMetadata>(className);
			metadata.className = className;
			metadata.leadership = 10;
			metadata.coolness = 1f;
			metadata.maxCreatures = 50;
			metadata.level = 1;
			Creature creature = Build.Fill(metadata.gameObject.AddComponent<Creature>());
			creature.attributes = new CreatureAttributes { maxHitPoints = hitPoints, speed = speed, initiative = initiative };
			creature.defaultAction.damage = new ActionDamage { minValue = damage, maxValue = damage };
			creature.isShooter = shooter;
			creature.moveSpeed = 2000f;
			return metadata.gameObject;
		});
		return CreatureMetadata.Find(className);
	}

	static BattleScene Load(string name)
	{
		Application.LoadLevel(name);
		Host.Frames(2);
		return BattleScene.current;
	}

	[Fact]
	public void MissionBattleSetsUpBothSidesOnTheField()
	{
		Save.Current.Player.AddCreatures(Creature("Peasant", 10, 2, 3, 5), 12);
		Creature("Scout", 8, 2, 4, 6);
		Creature("Footman", 12, 3, 3, 4);
		BattleScene scene = Load("b1_mission_1_2");
		Assert.Empty(Host.errors);
		Assert.Single(scene.userPlayer.aliveArmy);
		Assert.Equal(2, scene.cpuPlayer.aliveArmy.Count);
		CreatureStack peasants = scene.userPlayer.aliveArmy[0];
		Assert.Equal(12, peasants.count);
		Assert.Same(peasants, peasants.tile.creature);
		Assert.Same(peasants, peasants.creature.transform.parent.GetComponent<CreatureStack>());
		Assert.Equal("12", peasants.indication.creatureCountText.text);
		Assert.IsType<Braveland.Book1.BattlePlayer>(scene.userPlayer);
	}
}
