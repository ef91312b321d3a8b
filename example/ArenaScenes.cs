// The host's part: the arena screen with its shop offers and enemy list, and the arena finish screen.
using System.Collections.Generic;
using Braveland.Book1.UI;
using Braveland.GameData;
using UnityEngine;

public static class ArenaScenes
{
	/// <summary>Creatures on sale with the price of a unit: the first five and the last, promoted one make the first
	/// wave's pool; enemies are drawn from all of them.</summary>
	public static readonly (string name, int cost)[] Creatures =
	{
		("Peasant", 15), ("Archer", 30), ("Scout", 35), ("Footman", 50), ("Healer", 60),
		("Arbalester", 90), ("Knight", 130), ("Monk", 170), ("Mage", 200), ("Elementalist", 280)
	};

	/// <summary>The first two are the first spells on sale, the first three those of the next spell wave, and so on.</summary>
	public static readonly string[] Spells = { "FireArrow", "Speed", "Armor", "Inspiration", "FireRain" };

	public static void Register()
	{
		Host.RegisterScene(ArenaScreen.sceneName, BuildArena);
		Host.RegisterScene(ArenaFinishScreen.sceneName, BuildFinish);
	}

	private static void BuildArena()
	{
		Build.Object("Camera").AddComponent<Camera>().orthographicSize = 384;
		ArenaScreen screen = Build.Object("ArenaScreen").AddComponent<ArenaScreen>();
		screen.volumePopup = Prefab<SettingsVolumePopup>("SettingsVolumePopup");
		screen.infoPopup = Prefab<InfoPopup>("InfoPopup");
		Build.Fill(screen).panel.gameObject.SetActive(false);
		Object.DestroyImmediate(screen.panel.arenaButton.gameObject);
		screen.panel.transform.position = new Vector3(0, -330, 0);
		screen.battleTitle.transform.position = new Vector3(0, 330, 0);
		screen.shopAnchor.size = new Vector2(1024, 200);
		screen.shopAnchor.transform.position = new Vector3(0, -240, 0);
		screen.shop.slotsContainer = screen.shop.transform;
		screen.shop.slotsSpacing = 220;
		Slot(screen.shop.slotPrototype);
		UnitInfo(screen.unitInfoShortPopup);
		LevelUp(screen.levelUpPopup);

		screen.availableCreatures = new CreatureShopItem[Creatures.Length];
		screen.availableEnemies = new CreatureMetadata[Creatures.Length];
		List<CreatureAbilityShopItem> abilities = new List<CreatureAbilityShopItem>();
		GameObject holder = Build.Object("Creatures", screen);
		GameObject abilityHolder = Build.Object("Abilities", screen);
		for (int i = 0; i < Creatures.Length; i++)
		{
			CreatureMetadata creature = screen.availableEnemies[i] = CreatureMetadata.Find(Creatures[i].name);
			CreatureShopItem item = screen.availableCreatures[i] = Build.Object(Creatures[i].name, holder.transform).AddComponent<CreatureShopItem>();
			item.creature = creature;
			item.cost = Creatures[i].cost;
			UnlockCreatureSpecialAction unlock = creature.GetComponent<UnlockCreatureSpecialAction>();
			if (unlock != null)
			{
				CreatureAbilityShopItem ability = Build.Object(unlock.flagName, abilityHolder.transform).AddComponent<CreatureAbilityShopItem>();
				ability.creature = creature.creature;
				ability.flagName = unlock.flagName;
				ability.cost = 100 + 2 * item.cost;
				abilities.Add(ability);
			}
		}
		screen.availableAbilities = abilities.ToArray();

		screen.availableSpells = new SpellShopItem[Spells.Length];
		holder = Build.Object("Spells", screen);
		PPSpriteBundle icons = holder.AddComponent<PPSpriteBundle>();
		for (int i = 0; i < Spells.Length; i++)
		{
			SpellShopItem item = Build.Object(Spells[i], holder.transform).AddComponent<SpellShopItem>();
			item.spell = Spell.Find(Spells[i]);
			item.iconBundle = icons;
			item.iconSprite = "spell_" + Spells[i];
			item.cost = 300 + 50 * i;
			screen.availableSpells[i] = item;
		}
	}

	private static void BuildFinish()
	{
		Build.Object("Camera").AddComponent<Camera>().orthographicSize = 384;
		ArenaFinishScreen screen = Build.Object("ArenaFinishScreen").AddComponent<ArenaFinishScreen>();
		screen.volumePopup = Prefab<SettingsVolumePopup>("SettingsVolumePopup");
		Build.Fill(screen);
		screen.exitButton.transform.position = new Vector3(-200, -330, 0);
		screen.shareButton.transform.position = new Vector3(200, -330, 0);
		screen.exit2Button.transform.position = new Vector3(400, -330, 0);
		screen.ranks = new CreatureMetadata[ArenaSession.WaveCount + 1];
		GameObject holder = Build.Object("ranks", screen);
		holder.SetActive(false);
		for (int i = 0; i < screen.ranks.Length; i++)
		{
			screen.ranks[i] = Build.Object("Rank" + i, holder.transform).AddComponent<CreatureMetadata>();
			screen.ranks[i].title = "Creatures." + Creatures[Mathf.Max(i - 1, 0)].name + ".Title";
			screen.ranks[i].iconSprite = "rank_" + i;
		}
		screen.nextGoldCoin = Build.Object("nextGoldCoin", screen.nextGoldText).transform;
		screen.record = Build.Object("record", screen).transform;
		screen.record.position = new Vector3(0, 150, 0);
		screen.recordOffset = 40;
		screen.recordLine.gameObject.SetActive(false);
		screen.yourRecordLine.gameObject.SetActive(false);
		screen.screenshotTransform = Build.Object("screenshot", screen).transform;
		screen.screenshotShowOpacity.opacity = 0;
		screen.screenshotRect = new Rect(-400, -300, 800, 600);
		screen.preloadSpriteBundles = new PPSpriteBundle[0];
	}

	private static void Slot(ArenaShopItemSlot slot)
	{
		slot.gameObject.SetActive(false);
		slot.coverSprite = "slot_back";
		slot.cover.startSprite = "slot";
		slot.doneSprite.startSprite = "done";
		slot.coinSprite.startSprite = "coin";
		slot.hintSprite.startSprite = "hint";
		slot.opacityController.opacity = 0;
	}

	private static T Prefab<T>(string name) where T : Component
	{
		return ((GameObject)Resources.Load("Book 1/Prefabs/" + name)).GetComponent<T>();
	}

	/// <summary>A unit info popup's stars, ability parts and hidden prototypes (the battle's and the map's popups too).</summary>
	internal static void UnitInfo(UnitInfoShortPopup popup)
	{
		popup.gameObject.SetActive(false);
		Build.Set(popup, "_stars", Build.Object("_stars", popup).transform);
		Build.Set(popup, "_starsSpacing", 30f);
		Build.Set(popup, "_unlockedAbilityBackground", "ability_unlocked");
		GameObject star = Build.Get<GameObject>(popup, "_starPrototype");
		star.AddComponent<PPSprite>().startSprite = "star";
		star.SetActive(false);
		Build.Get<PPOpacityController>(popup, "_ablilityOpacity").opacity = 0;
		Build.Get<PPButtonBase>(popup, "_abilityButton").IsEnabled = false;
		Build.Get<PPSprite>(popup, "_abilityBackground").startSprite = "ability_locked";
		Build.Get<InfoPopup>(popup, "_infoPopupPrototype").gameObject.SetActive(false);
	}

	public static void LevelUp(LevelUpPopup popup)
	{
		popup.gameObject.SetActive(false);
		popup.ability1.gameObject.AddComponent<PPButtonBase>();
		popup.ability2.gameObject.AddComponent<PPButtonBase>();
	}
}
