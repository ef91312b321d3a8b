// The host's part: the rage popup, the Book 1 mission scenes with the four battle tutorials and the closing
// scripts, and the demo's end scene.
using Braveland.Book1;
using PPTech;
using UnityEngine;

public static class MissionScenes
{
	public static void Register()
	{
		Host.RegisterPrefab("Book 1/Prefabs/RagePopup", () =>
		{
			RagePopup popup = Build.Add<RagePopup>("RagePopup");
			popup.slots = new PPSpriteButton[5];
			for (int i = 0; i < popup.slots.Length; i++)
			{
				popup.slots[i] = Build.Add<PPSpriteButton>("Slot" + i, popup);
			}
			Build.Object("touchLayer", popup).AddComponent<PPTouchLayer>();
			return popup.gameObject;
		});
		Prefabs.Creature("Wolf", 1, 15, 30, 1f, 12, 4, 2, 3, false, null);
		Prefabs.Creature("Bandit", 1, 20, 30, 1f, 14, 3, 2, 4, false, null);
		Prefabs.Creature("Peon", 1, 10, 40, 1f, 10, 2, 1, 2, false, null);
		Host.RegisterScene("b1_mission_1_1", () =>
		{
			BattleScene scene = Mission();
			BattleTutorial1 tutorial = Build.Object("Tutorial").AddComponent<BattleTutorial1>();
			tutorial.peasantType = CreatureMetadata.Find("Peasant");
			tutorial.wolf = BattleScenes.Enemy(scene, "Wolf", 3, new IntVector2(10, 3)).creature;
			tutorial.wolfTarget = Tile(7, 3);
			tutorial.peasantTarget = Tile(4, 3);
		});
		Host.RegisterScene("b1_mission_1_3", () =>
		{
			BattleScene scene = Mission();
			BattleTutorial2 tutorial = Build.Object("Tutorial").AddComponent<BattleTutorial2>();
			tutorial.archerType = CreatureMetadata.Find("Archer");
			tutorial.wolf = BattleScenes.Enemy(scene, "Wolf", 3, new IntVector2(10, 3)).creature;
			tutorial.bandit = BattleScenes.Enemy(scene, "Bandit", 4, new IntVector2(9, 1)).creature;
			tutorial.wolfTarget = Tile(7, 3);
		});
		Host.RegisterScene("b1_mission_1_4", () =>
		{
			BattleScene scene = Mission();
			BattleTutorial3 tutorial = Build.Object("Tutorial").AddComponent<BattleTutorial3>();
			tutorial.archerType = CreatureMetadata.Find("Archer");
			tutorial.peon = BattleScenes.Enemy(scene, "Peon", 5, new IntVector2(9, 3)).creature;
		});
		Host.RegisterScene("b1_mission_1_5", () =>
		{
			BattleScene scene = Mission();
			Build.Object("Tutorial").AddComponent<BattleTutorial4>().spell = Spell.Find("Speed");
			BattleScenes.Enemy(scene, "Peon", 1, new IntVector2(4, 3));
			BattleScenes.Enemy(scene, "Peon", 1, new IntVector2(4, 4));
		});
		Host.RegisterScene("b1_mission_3_9", () =>
		{
			BattleScene scene = Mission();
			scene.onWin = "CompleteGame";
			Build.Object("Script").AddComponent<Mission3_9Script>();
			BattleScenes.Enemy(scene, "Peon", 1, new IntVector2(9, 3));
		});
		Host.RegisterScene("b1_mission_5", () =>
		{
			BattleScene scene = Mission();
			scene.onWin = "CompleteGame";
			Build.Object("Script").AddComponent<Mission5DemoScript>();
			BattleScenes.Enemy(scene, "Peon", 1, new IntVector2(9, 3));
		});
		Host.RegisterScene("demo_end", () => Build.Object("DemoEnd"));
	}

	/// <summary>The tile at a field index, found by its name while the scene is being built.</summary>
	private static FieldTile Tile(int x, int y)
	{
		return Build.Find("Field/Tile(" + y + ", " + x + ")").GetComponent<FieldTile>();
	}

	/// <summary>A battle of the user's army from the save, back to the world map.</summary>
	private static BattleScene Mission()
	{
		BattleScene scene = BattleScenes.Battle("worldmap");
		for (int slot = 0; slot < 7; slot++)
		{
			BattleScenes.PlayerSlot(scene.field, slot);
		}
		return scene;
	}
}
