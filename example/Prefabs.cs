// The host's part: the creature, spell and item prefabs that CreatureMetadata.Find, Spell.Find and Item.Find load.
using Braveland.Book1;
using Braveland.GameData;
using UnityEngine;

public static class Prefabs
{
	/// <summary>
	/// Prefix of every registered key. With a subfolder and the class name it forms keys such as
	/// "Book 1/Creatures/Archer".
	/// </summary>
	public const string Path = "Book 1/";

	/// <summary>
	/// Each helper call hands Host.RegisterPrefab a factory lambda, and the objects are built
	/// inside that lambda whenever Host invokes it. The arguments are captured per call.
	/// </summary>
	public static void Register()
	{
		// The arguments after the name are level, leadership, maxCreatures, coolness, hitPoints,
		// speed, minimum damage, maximum damage, shooter and special flag. A null flag gives the
		// creature no special action.
		Creature("Peasant", 1, 10, 50, 1f, 10, 3, 1, 3, false, null);
		Creature("Archer", 1, 20, 40, 1.2f, 12, 3, 2, 4, true, Flags.ArcherSpecial);
		Creature("Scout", 1, 25, 40, 1.3f, 15, 5, 3, 5, false, Flags.ScoutSpecial);
		Creature("Footman", 2, 35, 30, 1.5f, 25, 3, 4, 6, false, Flags.FootmanSpecial);
		Creature("Healer", 2, 40, 25, 1.4f, 20, 3, 2, 4, true, Flags.HealerSpecial_Arena);
		Creature("Arbalester", 3, 60, 20, 1.8f, 30, 3, 6, 9, true, Flags.ArbalesterSpecial_Arena);
		Creature("Knight", 3, 90, 15, 2f, 50, 6, 8, 12, false, Flags.KnightSpecial);
		Creature("Monk", 4, 100, 12, 2.2f, 45, 4, 7, 11, false, Flags.MonkSpecial);
		Creature("Mage", 4, 140, 10, 2.5f, 35, 3, 10, 14, true, Flags.MageSpecial);
		Creature("Elementalist", 5, 150, 8, 3f, 60, 4, 12, 18, true, Flags.ElementalistSpecial);
		// The delegate adds an achievement-counting component to the built spell. Null adds
		// nothing.
		Spell("Speed", 3, go => go.AddComponent<AchievementSpeedSpell>());
		Spell("Armor", 3, go => go.AddComponent<AchievementArmorSpell>());
		Spell("FireArrow", 4, null);
		Spell("Inspiration", 5, null);
		Spell("FireRain", 7, null);
		// The effect lambda adds the item's effect component and sets its value. Here the effect
		// value is 2, beside a Leadership bonus of 10.
		Item("HelmStrawHat", PlayerItemSlot.Helmet, 1, 100, false, go => go.AddComponent<HelmStrawHatEffect>().value = 2, PlayerAttribute.Leadership, 10);
		Item("WeaponDagger", PlayerItemSlot.Weapon, 1, 100, false, go => go.AddComponent<WeaponDaggerEffect>().value = 10, PlayerAttribute.Attack, 1);
		Item("WeaponBow", PlayerItemSlot.Weapon, 2, 300, false, go => go.AddComponent<WeaponBowEffect>().value = 15, PlayerAttribute.Attack, 1);
		Item("WeaponSandSword", PlayerItemSlot.Weapon, 4, 800, true, go => go.AddComponent<WeaponSandSwordEffect>().value = 20, PlayerAttribute.Attack, 2);
		Item("BeltBandit", PlayerItemSlot.Belt, 2, 250, false, go => go.AddComponent<BeltBanditEffect>().value = 2, PlayerAttribute.Endurance, 1);
		Item("BeltMonk", PlayerItemSlot.Belt, 3, 600, true, go => go.AddComponent<BeltMonkEffect>().value = 2, PlayerAttribute.Spirit, 1);
		// With a null effect, this prefab carries only the Item component and its Endurance bonus.
		Item("ArmorLeather", PlayerItemSlot.Armor, 2, 350, false, null, PlayerAttribute.Endurance, 1);
	}

	/// <summary>A creature kind: metadata with made-up stats, its creature with a default action and, when a flag
	/// unlocks one, a special action.</summary>
	public static void Creature(string className, int level, int leadership, int maxCreatures, float coolness, int hitPoints, int speed, int minDamage, int maxDamage, bool shooter, string specialFlag)
	{
		// For the Archer call, the key becomes "Book 1/Creatures/Archer".
		Host.RegisterPrefab(Path + "Creatures/" + className, () =>
		{
			GameObject go = Build.Object(className);
			CreatureMetadata metadata = go.AddComponent<CreatureMetadata>();
			metadata.className = className;
			// The icon name is lowercased: "Elementalist" gives "icon_elementalist".
			metadata.iconSprite = "icon_" + className.ToLowerInvariant();
			metadata.level = level;
			metadata.leadership = leadership;
			metadata.maxCreatures = maxCreatures;
			metadata.coolness = coolness;
			Creature creature = go.AddComponent<Creature>();
			creature.sprite = Build.Add<PPSprite>("sprite", creature);
			// Speed also serves as initiative, and both defenses equal the level. Knight gets
			// speed and initiative 6 and defenses of 3.
			creature.attributes = new CreatureAttributes { maxHitPoints = hitPoints, speed = speed, initiative = speed, physicalDefense = level, magicalDefense = level };
			creature.isShooter = shooter;
			creature.moveSpeed = 400f;
			creature.defaultAction = Action(className + "Attack", minDamage, maxDamage, creature);
			// The special action deals from maxDamage to twice maxDamage, so Knight's deals 12 to
			// 24. Without a flag the array is empty rather than null.
			creature.specialActions = specialFlag == null ? new CreatureAction[0] : new[] { Action(className + "Special", maxDamage, maxDamage * 2, creature) };
			if (specialFlag != null)
			{
				UnlockCreatureSpecialAction unlock = go.AddComponent<UnlockCreatureSpecialAction>();
				// Index 0 exists because the same null check above built a one-element array.
				unlock.action = creature.specialActions[0];
				unlock.flagName = specialFlag;
			}
			return go;
		});
	}

	private static CreatureAction Action(string className, int minDamage, int maxDamage, Component parent)
	{
		// The action gets its own object created under parent, named after the action, such as
		// "ArcherAttack".
		CreatureAction action = Build.Object(className, parent).AddComponent<CreatureAction>();
		action.className = className;
		// The naming matches the creature icons: "ArcherAttack" gives "icon_archerattack".
		action.iconSprite = "icon_" + className.ToLowerInvariant();
		action.damage = new ActionDamage { minValue = minDamage, maxValue = maxDamage };
		return action;
	}

	/// <summary>A spell with its rage cost, made-up effects and, for the armor and speed spells, the part counting uses for achievements.</summary>
	public static void Spell(string className, int rageCost, System.Action<GameObject> achievement)
	{
		Host.RegisterPrefab(Path + "Spells/" + className, () =>
		{
			GameObject go = Build.Object(className);
			Spell spell = go.AddComponent<Spell>();
			spell.className = className;
			spell.rageCost = rageCost;
			// Only Inspiration and FireRain are cast without picking a target.
			spell.needsTarget = className != "Inspiration" && className != "FireRain";
			// Spells whose names start with "Fire" deal 5 per rage point, so FireArrow deals 20
			// and FireRain deals 35. All other spells deal 0.
			spell.damage = className.StartsWith("Fire") ? 5 * rageCost : 0;
			// Speed adds 2 speed, Armor adds 3 physical defense, and Inspiration sets the damage
			// factor to 1.2. Every other spell keeps a factor of 1.
			spell.bonus = new CreatureAttributes { speed = className == "Speed" ? 2 : 0, physicalDefense = className == "Armor" ? 3 : 0, damageFactor = className == "Inspiration" ? 1.2f : 1f };
			if (achievement != null)
			{
				// The delegate runs after the Spell component is filled, so it receives the
				// finished object.
				achievement(go);
			}
			return go;
		});
	}

	/// <summary>An item for a slot from a minimum level, with its price, its Book 1 effect and one attribute bonus.</summary>
	public static void Item(string className, PlayerItemSlot slot, int minLevel, int price, bool isTopClass, System.Action<GameObject> effect, PlayerAttribute attribute, int bonus)
	{
		Host.RegisterPrefab(Path + "Items/" + className, () =>
		{
			GameObject go = Build.Object(className);
			Item item = go.AddComponent<Item>();
			item.className = className;
			item.slot = slot;
			item.minLevel = minLevel;
			item.price = price;
			item.isTopClass = isTopClass;
			// Each item holds exactly one attribute bonus, built from the attribute and bonus
			// arguments.
			item.attributeBonuses = new[] { new ItemAttributeBonus { attribute = attribute, value = bonus } };
			if (effect != null)
			{
				// The effect runs last, after the Item fields are set.
				effect(go);
			}
			return go;
		});
	}
}
