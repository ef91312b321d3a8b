// The host's part: what these scenes and prefabs hold.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Braveland.GameData;
using UnityEngine;

public static class MapScenes
{
	public static void Register()
	{
		Host.RegisterScene("b1_worldmap", WorldMap);
		Host.RegisterScene("b1_comics", () => Comics(Build.Object("ComicsScreen").AddComponent<Braveland.Book1.ComicsScreen1>()));
		Host.RegisterScene("b1_comics_end", () => Comics(Build.Object("ComicsScreen").AddComponent<Braveland.Book1.ComicsScreen2>()));
	}

	/// <summary>The map's script: the coroutines that events name.</summary>
	public class MapScript : MonoBehaviour
	{
		/// <summary>A message's onComplete: the hero finds a bow and some gold, and peasants join him.</summary>
		private IEnumerator FindBow(MessageEvent e)
		{
			Save.Current.Player.Items.Add(new PlayerItem { Item = Item.Find("WeaponBow"), IsNew = true });
			Save.Current.Player.AddGold(100);
			Save.Current.Player.AddCreatures(CreatureMetadata.Find("Peasant"), 10);
			yield break;
		}
	}

	/// <summary>Nodes 1 (the start) - 2 (a message) - 3 (a fork to 4 or 5) - 4 (a shop) - 7 (the battle of mission_1_2);
	/// 5 holds the battle of mission_1_1. Node 3 opens once the message is read.</summary>
	private static void WorldMap()
	{
		Braveland.Book1.WorldMap map = Build.Object("Map").AddComponent<Braveland.Book1.WorldMap>();
		Node n1 = Node("1", map, 0), n2 = Node("2", map, 100), n3 = Node("3", map, 200), n4 = Node("4", map, 300), n5 = Node("5", map, 300), n7 = Node("7", map, 400);
		n1.links = new[] { n2 };
		n2.links = new[] { n3 };
		n3.links = new[] { n4, n5 };
		n4.links = new[] { n7 };

		MessageEvent message = Build.Add<MessageEvent>("Message", n2);
		message.text = "Map.Message.1";
		message.onComplete = "FindBow";
		message.enableNodes = new[] { n3 };
		Build.Set(n3, "_enabled", false);

		ForkEvent fork = Build.Add<ForkEvent>("Fork", n3);
		fork.nodes = new[] { new ForkEventNode { node = n4 }, new ForkEventNode { node = n5 } };

		ShopEvent shop = Build.Add<ShopEvent>("Shop", n4);
		shop.pulseTransform = shop.button.transform;
		shop.pulseDistance = 10;
		CreatureShopItem archers = Build.Object("Archer", shop).AddComponent<CreatureShopItem>();
		archers.creature = CreatureMetadata.Find("Archer");
		archers.cost = 40;
		archers.startAmount = 5;
		CreatureAbilityShopItem archery = Build.Object("ArcherSpecial", shop).AddComponent<CreatureAbilityShopItem>();
		archery.creature = CreatureMetadata.Find("Archer").creature;
		archery.flagName = Flags.ArcherSpecial;
		archery.cost = 60;
		SpellShopItem speed = Build.Object("Speed", shop).AddComponent<SpellShopItem>();
		speed.spell = Spell.Find("Speed");
		speed.cost = 150;
		speed.iconSprite = "icon_spell_speed";

		Battle(n5, "mission_1_1", 100);
		Battle(n7, "mission_1_2", 300);

		map.hero = Build.Object("hero", map).AddComponent<global::WorldMap.Hero>();
		map.hero.node = n1;
		map.script = Build.Object("script", map).AddComponent<MapScript>();
		map.heroPopupPrototype = HeroPopup(map);
		map.tutorialMessageArrowPrototype = Host.Prefab(() => Build.Add<BattleTutorialMessageArrow>("TutorialArrow").gameObject).GetComponent<BattleTutorialMessageArrow>();
		Build.Fill(map);
		ArenaScenes.UnitInfo(map.unitInfoShortPopupPrototype);
		ArenaScenes.LevelUp(map.levelUpPopup);
		foreach (Popup popup in new Popup[] { map.heroPopupPrototype, map.shopPopupPrototype, map.unitInfoShortPopupPrototype, map.infoPopupPrototype })
		{
			popup.gameObject.SetActive(false);
		}

		map.shopPopupPrototype.itemPrototype.gameObject.SetActive(false);
	}

	private static Node Node(string name, Component map, float x)
	{
		Node node = Build.Add<Node>(name, map);
		node.transform.position = new Vector3(x, 0, 0);
		return node;
	}

	private static void Battle(Node node, string mission, float power)
	{
		BattleEvent battle = Build.Add<BattleEvent>("Battle", node);
		battle.battle = mission;
		battle.power = power;
		PPSprite icon = Build.Get<PPSprite>(battle, "_battleIcon");
		Object.DestroyImmediate(icon.opacityController.gameObject);
		icon.transform.parent = battle.visuals.transform;
		icon.opacityController = battle.visuals;
	}

	/// <summary>The hero popup with a button per Book 1 item slot, and its items popup with four item rows scrolled by its up and down buttons.</summary>
	private static HeroPopup HeroPopup(Component map)
	{
		HeroPopup popup = Build.Object("heroPopupPrototype", map).AddComponent<Braveland.Book1.UI.HeroPopup>();
		List<HeroPopup.SlotButton> slots = new List<HeroPopup.SlotButton>();
		foreach (PlayerItemSlot slot in new[] { PlayerItemSlot.Helmet, PlayerItemSlot.Weapon, PlayerItemSlot.Belt, PlayerItemSlot.Armor })
		{
			PPButtonBase button = Build.Add<PPButtonBase>(slot.ToString(), popup);
			slots.Add(new HeroPopup.SlotButton { button = button, slot = slot, icon = Build.Add<PPSprite>("icon", button) });
		}

		Build.Set(popup, "_slots", slots);
		ExtendedItemsPopup items = Build.Object("itemsPopupPrototype", popup).AddComponent<Braveland.Book1.UI.HeroItemsPopup>();
		popup.itemsPopupPrototype = items;
		items.itemContainers = new Transform[4];
		for (int i = 0; i < items.itemContainers.Length; i++)
		{
			items.itemContainers[i] = Build.Object("item" + (i + 1), items).transform;
			items.itemContainers[i].position = new Vector3(0, -100 * i, 0);
		}

		items.itemsParent = Build.Object("itemsParent", items).transform;
		items.itemPrototype = Build.Add<HeroItemsPopupItem>("itemPrototype", items);
		items.itemPrototype.attributes = new[] { Build.Add<HeroItemsPopupAttribute>("attribute", items.itemPrototype) };
		items.itemPrototype.acceptedMark.opacity = 0;
		items.itemPrototype.gameObject.SetActive(false);
		Build.Fill(items).gameObject.SetActive(false);
		items.upButton.Index = -1;
		items.downButton.Index = 1;
		return Build.Fill(popup);
	}

	/// <summary>A comics screen with three blank frames (inactive until shown) and its chat prototypes.</summary>
	private static void Comics<T>(T screen) where T : ComicsScreen
	{
		Build.Fill(screen);
		foreach (FieldInfo f in typeof(T).GetFields())
		{
			if (f.GetValue(screen) is PPTextureBundle frame)
			{
				frame.gameObject.AddComponent<PPOpacityController>();
				frame.gameObject.SetActive(false);
			}
			else if (f.GetValue(screen) is ChatBase chat)
			{
				chat.gameObject.SetActive(false);
			}
		}
	}
}
