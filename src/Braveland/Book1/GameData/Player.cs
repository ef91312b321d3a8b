/*
 * Holds the book-specific hero model. The constructor configures the base player with this book's
 * tables and sizes a cache of attribute values. GetAttributesToLevelUp offers fixed attribute
 * pairs at levels 1–10 and random distinct picks after that, while LevelUp applies a raise between
 * BeginLevelUp and EndLevelUp. GetAttributeValue rebuilds the whole cache from levels, bonuses and
 * equipped items whenever a dirty flag is set. CreateBattlePlayer derives rage from Spirit and
 * copies the spells, and serialization adds attributeLevels to the base data.
 */
using System;
using PPTech;
using LitJson;

namespace Braveland.Book1.GameData {
	public class Player : Braveland.GameData.Player {
		/// <summary>
		/// Passed to the base constructor and also used to size availableSpells in
		/// CreateBattlePlayer.
		/// </summary>
		public const int SpellCount = 5;
		
		/// <summary>
		/// The explicit cast throws InvalidCastException if the save holds a player of another
		/// type.
		/// </summary>
		public static Player Current {
			get { return (Player)Braveland.GameData.Save.Current.Player; }
		}

		public Braveland.GameData.PlayerAttributes AttributeLevels { get; private set; }

		/// <summary>
		/// Cache of final attribute values, indexed like Attributes, and refreshed only when a
		/// dirty flag is set.
		/// </summary>
		private int[] attrValues;

		/// <summary>
		/// A slot count or star count of zero or less falls back to StoryPlayerSlotCount and StoryMaxStars.
		/// </summary>
		public Player(int slotCount, int maxStars) : base(slotCount > 0 ? slotCount : Braveland.GameData.Tables.StoryPlayerSlotCount, maxStars > 0 ? maxStars : Braveland.GameData.Tables.StoryMaxStars, SpellCount) {
			// attrValues is sized from Attributes after Configure runs, so each cached slot lines
			// up with an Attributes entry by index.
			Configure(Tables.AvailableAttributes, Tables.Levels, Tables.Difficulties, Tables.ItemSlots, null);
			attrValues = new int[Attributes.Length];
			AttributeLevels = new Braveland.GameData.PlayerAttributes(this);
		}

		/// <summary>
		/// Returns how many valid picks were written (0, 1 or 2) and always assigns both outputs,
		/// using Leadership as filler for unused slots.
		/// </summary>
		public int GetAttributesToLevelUp(int level, out Braveland.GameData.PlayerAttribute attr1, out Braveland.GameData.PlayerAttribute attr2) {
			switch (level) {
				case 1:
					attr1 = Braveland.GameData.PlayerAttribute.Attack;
					attr2 = Braveland.GameData.PlayerAttribute.Endurance;
					return 2;
				case 2:
					attr1 = Braveland.GameData.PlayerAttribute.Endurance;
					attr2 = Braveland.GameData.PlayerAttribute.Knowledge;
					return 2;
				case 3:
					attr1 = Braveland.GameData.PlayerAttribute.Knowledge;
					attr2 = Braveland.GameData.PlayerAttribute.Attack;
					return 2;
				case 4:
					attr1 = Braveland.GameData.PlayerAttribute.Endurance;
					attr2 = Braveland.GameData.PlayerAttribute.Knowledge;
					return 2;
				case 5:
					attr1 = Braveland.GameData.PlayerAttribute.Attack;
					attr2 = Braveland.GameData.PlayerAttribute.Spirit;
					return 2;
				case 6:
					attr1 = Braveland.GameData.PlayerAttribute.Spirit;
					attr2 = Braveland.GameData.PlayerAttribute.Endurance;
					return 2;
				case 7:
					attr1 = Braveland.GameData.PlayerAttribute.Endurance;
					attr2 = Braveland.GameData.PlayerAttribute.Knowledge;
					return 2;
				case 8:
					attr1 = Braveland.GameData.PlayerAttribute.Knowledge;
					attr2 = Braveland.GameData.PlayerAttribute.Spirit;
					return 2;
				case 9:
					attr1 = Braveland.GameData.PlayerAttribute.Spirit;
					attr2 = Braveland.GameData.PlayerAttribute.Attack;
					return 2;
				case 10:
					attr1 = Braveland.GameData.PlayerAttribute.Knowledge;
					attr2 = Braveland.GameData.PlayerAttribute.Spirit;
					return 2;
				default: {
					// Levels outside 1–10, including 0 and negatives, take this random path.
					// Enum.GetValues returns a fresh array, so swapping entries in place changes
					// no shared data.
					Braveland.GameData.PlayerAttribute[] availAttributes = (Braveland.GameData.PlayerAttribute[])Enum.GetValues(typeof(Braveland.GameData.PlayerAttribute));
					int availAttrsCount = availAttributes.Length;
					// Walks backwards so each dropped entry is replaced by the last kept one
					// without skipping anything; Leadership and maxed attributes are removed.
					for (int i = availAttrsCount - 1; i >= 0; i--) {
							// An attribute counts as maxed once its level reaches
							// MaxAttributeLevel (7). For example, with 5 entries and only index 1
							// dropped, the count becomes 4 and the value at index 4 moves into
							// index 1.
							if (availAttributes[i] == Braveland.GameData.PlayerAttribute.Leadership || AttributeLevels[availAttributes[i]] >= Tables.MaxAttributeLevel) {
								availAttrsCount--;
								if (i != availAttrsCount) {
									availAttributes[i] = availAttributes[availAttrsCount];
								}
							}
						}

					// With every attribute maxed, no pick is possible and 0 is returned.
					if (availAttrsCount == 0) {
						attr1 = Braveland.GameData.PlayerAttribute.Leadership;
						attr2 = Braveland.GameData.PlayerAttribute.Leadership;
						return 0;
					}

					// Unity's integer Random.Range excludes its upper bound, so the index falls in
					// 0..availAttrsCount-1.
					int randAttrIndex = UnityEngine.Random.Range(0, availAttrsCount);
					attr1 = availAttributes[randAttrIndex];

					if (availAttrsCount == 1) {
						attr2 = Braveland.GameData.PlayerAttribute.Leadership;
						return 1;
					} else {
						// The first pick is removed by swapping in the last kept entry, so the
						// second pick always differs from the first. For example, with 3 entries
						// and index 0 picked, index 2 moves to 0 and the second pick draws from
						// 0..1.
						availAttrsCount--;
						if (randAttrIndex != availAttrsCount) {
							availAttributes[randAttrIndex] = availAttributes[availAttrsCount];
						}

						attr2 = availAttributes[UnityEngine.Random.Range(0, availAttrsCount)];
						return 2;
					}
				}
			}
		}

		/// <summary>
		/// Returns false and changes nothing when BeginLevelUp refuses. The increase is added
		/// without clamping to MaxAttributeLevel.
		/// </summary>
		public bool LevelUp(Braveland.GameData.PlayerAttribute attr, int increase) {
			if (!BeginLevelUp())
				return false;

			AttributeLevels[attr] += increase;
			EndLevelUp();
			return true;
		}

		/// <summary>
		/// Rage follows Spirit: Spirit 3 gives maxRage 16 and a starting rage of 3. Spells are
		/// instantiated as copies parented under gameObject, and empty slots stay null.
		/// </summary>
		public override BattlePlayer CreateBattlePlayer(UnityEngine.GameObject gameObject) {
			BattlePlayer player = gameObject.AddComponent<BattlePlayer>();
			int attrSpirit = GetAttributeValue(Braveland.GameData.PlayerAttribute.Spirit);

			player.maxRage = 10 + 2 * attrSpirit;
			player.rage = attrSpirit;

			player.availableSpells = new Spell[SpellCount];

			UnityEngine.Transform spellsParent = gameObject.transform;
			for (int i = 0; i < SpellCount; i++) {
				// The cast to UnityEngine.Object makes the null test use Unity's equality, so
				// destroyed spell objects are skipped too.
				if (Spells[i] != null && (UnityEngine.Object)Spells[i].Spell != null) {
					player.availableSpells[i] = UnityEngine.Object.Instantiate(Spells[i].Spell);
					player.availableSpells[i].transform.parent = spellsParent;
				}
			}

			return player;
		}

		/// <summary>
		/// Returns 0 for attributes absent from Attributes. Otherwise the whole cache is rebuilt
		/// when any of the three dirty flags is set, and the flags are cleared before the rebuild.
		/// </summary>
		public override int GetAttributeValue(Braveland.GameData.PlayerAttribute attr) {
			int attrIdx = Array.IndexOf<Braveland.GameData.PlayerAttribute>(Attributes, attr);
			if (attrIdx < 0) {
				return 0;
			}

			if (AttributeLevels.IsDirty || AttributeBonuses.IsDirty || equippedItemsDirty) {
				AttributeLevels.IsDirty = false;
				AttributeBonuses.IsDirty = false;
				equippedItemsDirty = false;
				for (int i = 0; i < Attributes.Length; i++) {
					int attrValue = AttributeBonuses[Attributes[i]];

					// The value is the bonus plus the sum of row i from the current level down to
					// 0. For example, row 0 at level 2 gives 0+20+30 = 50 plus the bonus. Levels
					// must stay within 0..7 because each row has 8 entries.
					for (int curLevel = AttributeLevels[Attributes[i]]; curLevel >= 0; curLevel--) {
						attrValue += Tables.AttributeLevels[i][curLevel];
					}

					attrValues[i] = attrValue;
				}

				// Item bonuses are added after the level sums, and bonuses for attributes not in
				// Attributes are ignored.
				for (int i = 0; i < ItemSlots.Length; i++) {
					Item item = GetEquippedItem(ItemSlots[i]);
					if (item == null || item.attributeBonuses == null) {
						continue;
					}

					foreach (ItemAttributeBonus attrBonus in item.attributeBonuses) {
						int idx = Array.IndexOf<Braveland.GameData.PlayerAttribute>(Attributes, attrBonus.attribute);
						if (idx >= 0) {
							attrValues[idx] += attrBonus.value;
						}
					}
				}
			}

			int resultValue = attrValues[attrIdx];
			// Leadership also gains the level table's Leadership, with Level clamped to 1..11. For
			// example, Level 0 uses Levels[1], which adds 200.
			if (attr == Braveland.GameData.PlayerAttribute.Leadership) {
				int levelIndex = UnityEngine.Mathf.Clamp(Level, 1, Tables.MaxLevel);
				resultValue += Tables.Levels[levelIndex].Leadership;
			}

			return resultValue;
		}

		public override void NewGame() {
			base.NewGame();
			// Attribute levels are cleared after the base reset runs.
			AttributeLevels.Clear();
		}

		protected override JObject DoToElementary() {
			JObject data = base.DoToElementary();
			// The "attributeLevels" key must match the one read in DoFromElementary.
			data["attributeLevels"] = AttributeLevels.ToElementary();
			return data;
		}

		protected override void DoFromElementary(JObject data) {
			base.DoFromElementary(data);
			AttributeLevels.FromElementary(data.Object("attributeLevels"));
		}
	}

	/// <summary>
	/// Static data for this book: caps, difficulty factors, attributes, item slots, level
	/// thresholds and per-level attribute gains.
	/// </summary>
	public static class Tables {
		/// <summary>
		/// Localization keys are built as "Attributes.&lt;Id&gt;.Title" and
		/// "Attributes.&lt;Id&gt;.Description".
		/// </summary>
		public struct AttributeInfo {
			public string Id;
			public string Icon;
			public int[] Bonuses;

			public string GetLocalizedTitle() {
				return Localization.GetMessage("Attributes." + Id + ".Title");
			}

			public string GetLocalizedDescription() {
				return Localization.GetMessage("Attributes." + Id + ".Description");
			}
		}

		/// <summary>
		/// 11 is the last valid index of Levels, which has 12 entries.
		/// </summary>
		public const int MaxLevel = 11;
		/// <summary>
		/// 7 is the last valid index of each AttributeLevels row.
		/// </summary>
		public const int MaxAttributeLevel = 7;
		public const int BaseSpirit = 10;

		/// <summary>
		/// Three difficulty entries; only the third sets the armyExtra fields.
		/// </summary>
		public static readonly Braveland.GameData.DifficultyInfo[] Difficulties = new Braveland.GameData.DifficultyInfo[] {
			new Braveland.GameData.DifficultyInfo {
				armyFactor = 0.8f,
				goldIncomeFactor = 0.53f,
				healingCostFactor = 0.27f,
				compensationFactor = 0.15f,
				dungeonGoldFactor = 1,
				dungeonXPFactor = 0.5f
			},
			new Braveland.GameData.DifficultyInfo {
				armyFactor = 1,
				goldIncomeFactor = 0.42f,
				healingCostFactor = 0.27f,
				compensationFactor = 0.1f,
				dungeonGoldFactor = 1,
				dungeonXPFactor = 0.5f
			},
			new Braveland.GameData.DifficultyInfo {
				armyFactor = 1.15f,
				armyExtraMinLeadership = 200,
				armyExtraMinFactor = 0.2f,
				armyExtraMaxLeadership = 500,
				goldIncomeFactor = 0.33f,
				healingCostFactor = 0.27f,
				compensationFactor = 0.05f,
				dungeonGoldFactor = 0.4f,
				dungeonXPFactor = 0.1f
			}
		};

		/// <summary>
		/// Passed to Configure as the player's attribute list, with Leadership first.
		/// </summary>
		public static Braveland.GameData.PlayerAttribute[] AvailableAttributes = new Braveland.GameData.PlayerAttribute[] {
			Braveland.GameData.PlayerAttribute.Leadership,
			Braveland.GameData.PlayerAttribute.Attack,
			Braveland.GameData.PlayerAttribute.Endurance,
			Braveland.GameData.PlayerAttribute.Spirit,
			Braveland.GameData.PlayerAttribute.Knowledge
		};

		public static Braveland.GameData.PlayerItemSlot[] ItemSlots = new Braveland.GameData.PlayerItemSlot[] {
			Braveland.GameData.PlayerItemSlot.Helmet,
			Braveland.GameData.PlayerItemSlot.Weapon,
			Braveland.GameData.PlayerItemSlot.Belt,
			Braveland.GameData.PlayerItemSlot.Armor
		};

		/// <summary>
		/// Index 0 is an empty entry; from index 1 the XP thresholds and Leadership rise with each
		/// level.
		/// </summary>
		public static readonly Braveland.GameData.LevelInfo[] Levels = new Braveland.GameData.LevelInfo[] {
			new Braveland.GameData.LevelInfo(),
			new Braveland.GameData.LevelInfo {
				XP = 400,
				Leadership = 200
			},
			new Braveland.GameData.LevelInfo {
				XP = 1000,
				Leadership = 220,
				MonsterPower = 100
			},
			new Braveland.GameData.LevelInfo {
				XP = 2700,
				Leadership = 260,
				MonsterPower = 200
			},
			new Braveland.GameData.LevelInfo {
				XP = 4800,
				Leadership = 320,
				MonsterPower = 260
			},
			new Braveland.GameData.LevelInfo {
				XP = 8000,
				Leadership = 400,
				MonsterPower = 350
			},
			new Braveland.GameData.LevelInfo {
				XP = 12500,
				Leadership = 500,
				MonsterPower = 480
			},
			new Braveland.GameData.LevelInfo {
				XP = 20000,
				Leadership = 620,
				MonsterPower = 600
			},
			new Braveland.GameData.LevelInfo {
				XP = 32000,
				Leadership = 760,
				MonsterPower = 780
			},
			new Braveland.GameData.LevelInfo {
				XP = 60000,
				Leadership = 920,
				MonsterPower = 1000
			},
			new Braveland.GameData.LevelInfo {
				XP = 100000,
				Leadership = 1100,
				MonsterPower = 1150
			},
			new Braveland.GameData.LevelInfo {
				XP = 200000,
				Leadership = 1300,
				MonsterPower = 1280
			},
		};

		/// <summary>
		/// One row per attribute, summed cumulatively by GetAttributeValue; the first row grows in
		/// larger steps than the others.
		/// </summary>
		public static readonly int[][] AttributeLevels = new int[][] {
			new int[] { 0, 20, 30, 40, 50, 60, 70, 80 },
			new int[] { 0,  1,  1,  1,  1,  1,  1,  1 },
			new int[] { 0,  1,  1,  1,  1,  1,  1,  1 },
			new int[] { 0,  1,  1,  1,  1,  1,  1,  1 },
			new int[] { 0,  1,  1,  1,  1,  1,  1,  1 }
		};
	}
}
