// The host's part: the arena battle scenes and a Book 1 mission battle, each a field of tiles, the stacks'
// places, the battle buttons and the scripts.
using System.Linq;
using PPTech;
using UnityEngine;

public static class BattleScenes
{
	private static readonly string[] Attributes = { "Damage", "HitPoints", "PhysicalDefense", "MagicalDefense", "Speed", "Initiative" };

	private static readonly string[] HelpIcons = { "AbilityHelp", "WaitHelp", "DefenseHelp", "RageHelp", "ManaHelp", "RageButtonHelp" };

	public static void Register()
	{
		for (int i = 1; i <= 6; i++)
		{
			int n = i;
			Host.RegisterScene("arena_battle_" + n, () => Arena(n));
		}
		Host.RegisterScene("b1_mission_1_2", Mission);
	}

	/// <summary>Seven places a side down the field's edges; scene n has n - 1 rocks in the middle.</summary>
	private static void Arena(int n)
	{
		BattleScene scene = Battle("arena");
		scene.rewardGold = 50;
		for (int slot = 0; slot < 7; slot++)
		{
			PlayerSlot(scene.field, slot);
			CreatureStackArenaEnemySlot enemy = Build.Add<CreatureStackArenaEnemySlot>("EnemySlot" + slot);
			enemy.slotNumber = slot;
			Place(scene.field, enemy, Edge(slot, true));
		}
		for (int i = 1; i < n; i++)
		{
			Place(scene.field, Build.Add<Obstacle>("Rock" + i, scene.field), new IntVector2(3 + i / 2 + (i % 2) * 2, 1 + (i * 2) % 5));
		}
		Build.Add<ArenaBattleScript>("Script");
	}

	/// <summary>The user's army from the save against two hand-placed stacks, with a chest of a defence or speed bonus on
	/// the way.</summary>
	private static void Mission()
	{
		BattleScene scene = Battle("worldmap");
		scene.rewardGold = 100;
		for (int slot = 0; slot < 7; slot++)
		{
			PlayerSlot(scene.field, slot);
		}
		Enemy(scene, "Scout", 6, new IntVector2(10, 3));
		Enemy(scene, "Footman", 4, new IntVector2(9, 1));
		Place(scene.field, Build.Add<Obstacle>("Rock", scene.field), new IntVector2(5, 3));
		LootRandomEffect loot = Build.Add<LootRandomEffect>("Chest", scene.field);
		LootBonusEffect defense = loot.gameObject.AddComponent<LootBonusEffect>();
		defense.successPercent = 60;
		defense.bonus.physicalDefense = 5;
		LootBonusEffect speed = loot.gameObject.AddComponent<LootBonusEffect>();
		speed.successPercent = 40;
		speed.bonus.speed = 1;
		loot.effects = new LootEffect[] { defense, speed };
		Place(scene.field, loot, new IntVector2(4, 4));
	}

	internal static CreatureStack Enemy(BattleScene scene, string className, int count, IntVector2 index)
	{
		GameObject prefab = Resources.Load("Book 1/Creatures/" + className) as GameObject;
		if (prefab == null)
		{
			return null;
		}
		CreatureStack stack = Object.Instantiate(scene.stackPrototype);
		stack.name = className + "Stack";
		stack.count = count;
		stack.creature = Object.Instantiate(prefab).GetComponent<Creature>();
		stack.creature.name = className;
		stack.creature.transform.parent = stack.transform;
		Place(scene.field, stack, index);
		return stack;
	}

	/// <summary>The scene object with its field of tiles pregenerated the editor's way (named by row and index),
	/// buttons, prototypes and help icons.</summary>
	internal static BattleScene Battle(string sceneToReturn)
	{
		BattleScene scene = Build.Object("Battle").AddComponent<BattleScene>();
		scene.sceneToReturn = sceneToReturn;
		scene.field = Build.Object("Field").AddComponent<Field>();
		scene.field.tileWidth = 80;
		scene.field.tileHeight = 60;
		scene.field.tileThickness = 20;
		scene.field.rows = 7;
		scene.field.columns = 11;
		scene.field.newFlyoutDistance = 20;
		scene.field.newFlyoutHeight = 40;
		scene.field.indicatorYStep = 15;
		scene.field.pregenerated = true;
		scene.field.tilePrototype = Host.Prefab(() =>
		{
			FieldTile tile = Build.Object("Tile").AddComponent<FieldTile>();
			tile.borderSprite = Build.Object("Border", tile).AddComponent<PPSprite>();
			tile.indicatorSprite = Build.Object("Indicator", tile).AddComponent<PPSprite>();
			tile.selected = Build.Object("Selected", tile).AddComponent<ParticleReference>();
			tile.gameObject.AddComponent<PPSprite>().startSprite = "tile";
			tile.gameObject.AddComponent<PPButtonBase>();
			return tile.gameObject;
		});
		scene.field.Init(true);
		scene.field.GenerateTilesForEditor(prefab => Object.Instantiate(prefab), (prototype, tile, row, x) =>
		{
			((FieldTile)tile).tileY = row;
			((FieldTile)tile).tileX = x;
		});
		scene.stackPrototype = Host.Prefab(() =>
		{
			CreatureStack stack = Build.Object("Stack").AddComponent<CreatureStack>();
			stack.indication = Build.Add<CreatureStackIndication>("Indication", stack);
			stack.indication.order.gameObject.SetActive(false);
			stack.indication.helpVisual.opacity = 0f;
			stack.indication.helpButton.IsEnabled = false;
			return stack.gameObject;
		}).GetComponent<CreatureStack>();
		scene.flyOutPrototype = Host.Prefab(() => Build.Add<FlyOut>("FlyOut").gameObject).GetComponent<FlyOut>();
		scene.flyOutPrototype.speed = 60;
		scene.flyOutPrototype.distance = 60;
		scene.unitInfoFullPopupPrototype = Host.Prefab(() =>
		{
			UnitInfoFullPopup popup = Build.Object("UnitInfoFullPopup").AddComponent<UnitInfoFullPopup>();
			Build.Set(popup, "_effectsPrototype", Host.Prefab(() =>
			{
				UnitInfoFullPopupEffect effect = Build.Add<UnitInfoFullPopupEffect>("Effect");
				effect.button.ComponentReference = effect;
				return effect.gameObject;
			}).GetComponent<UnitInfoFullPopupEffect>());
			Build.Fill(popup);
			ArenaScenes.UnitInfo(popup);
			Build.Set(popup, "_effectsContainer", Build.Object("Effects", popup).transform);
			Build.Set(popup, "_attributeButtons", Attributes.Select(a => Attribute(popup, a)).ToArray());
			Build.Get<Component>(popup, "_tooltipPrototype").gameObject.SetActive(false);
			return popup.gameObject;
		}).GetComponent<UnitInfoFullPopup>();
		scene.infoPopupPrototype = Host.Prefab(() => Build.Add<InfoPopup>("InfoPopup").gameObject).GetComponent<InfoPopup>();
		scene.helpIconButtons = new PPButtonBase[HelpIcons.Length];
		for (int i = 0; i < HelpIcons.Length; i++)
		{
			PPButtonBase icon = Build.Add<PPSpriteButton>(HelpIcons[i], scene);
			icon.Index = i;
			icon.IsEnabled = false;
			icon.gameObject.AddComponent<PPOpacityController>().opacity = 0f;
			scene.helpIconButtons[i] = icon;
		}
		scene.helpButton = Build.Add<HelpButton>("HelpButton", scene);
		scene.rageButton = Build.Add<RageButton>("RageButton", scene);
		scene.rageButton.generateRageAnimation = Host.Prefab(() => Build.Add<Braveland.Book1.RageCounterAnimation>("RageCounter").gameObject).GetComponent<AnimationBase>();
		scene.rageButton.counterText.gameObject.AddComponent<PPTextMesh>();
		scene.rageButton.counterText.text = "0";
		scene.specialButton = Build.Add<SpecialActionButton>("SpecialButton", scene);
		scene.exitButton = Build.Add<PPSpriteButton>("ExitButton", scene);
		scene.uiSpriteBundle = Build.Add<PPSpriteBundle>("UI", scene);
		scene.abilitiesSpriteBundle = Build.Add<PPSpriteBundle>("Abilities", scene);
		scene.tutorialMessagePrototype = Host.Prefab(() => Build.Add<BattleTutorialMessage>("TutorialMessage").gameObject).GetComponent<BattleTutorialMessage>();
		scene.tutorialMessageWaitPrototype = Host.Prefab(() => Build.Add<BattleTutorialMessageCorner>("TutorialMessageWait").gameObject).GetComponent<BattleTutorialMessageCorner>();
		scene.tutorialMessageArrowPrototype = Host.Prefab(() => Build.Add<BattleTutorialMessageArrow>("TutorialMessageArrow").gameObject).GetComponent<BattleTutorialMessageArrow>();
		return scene;
	}

	private static PPButtonBase Attribute(Component popup, string attribute)
	{
		PPButtonBase button = Build.Add<PPButtonBase>(attribute + "Button", popup);
		button.Tag = "Attributes." + attribute;
		return button;
	}

	/// <summary>A place on the left or right edge, slots 5 3 1 0 2 4 6 from the top row down.</summary>
	internal static IntVector2 Edge(int slot, bool right)
	{
		int row = slot == 0 ? 3 : slot % 2 == 1 ? 3 + (slot + 1) / 2 : 3 - slot / 2;
		return new IntVector2(row / 2 + (right ? (row % 2 == 0 ? 9 : 10) : 0), row);
	}

	/// <summary>The place of the save's army slot on the field's left edge.</summary>
	internal static void PlayerSlot(Field field, int slot)
	{
		Place(field, Build.Add<CreatureStackPlayerSlot>("PlayerSlot" + slot), Edge(slot, false)).slotNumber = slot;
	}

	internal static T Place<T>(Field field, T c, IntVector2 index) where T : Component
	{
		c.transform.position = field.GetPositionAtIndex(index.x, index.y);
		return c;
	}
}
