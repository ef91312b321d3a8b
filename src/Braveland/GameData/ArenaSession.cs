/*
 * Runs one arena (survival) run of ten waves. The run lives in a static current session created by
 * StartNew or Continue. Its wave, score, end state, rolled shop offers and rolled enemies are kept
 * in Save.Variables.Data, so a continued run rebuilds the same shop and enemies instead of rolling
 * new ones. For each wave, FillShopItems and GenerateEnemyArmy either restore or roll their
 * content, then StartBattle runs, and Win or Lose record the result; Store writes the run out.
 * PlayerPrefs keep the best record, the unlock flag and a one-off starting gold bonus across runs.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Braveland.GameData
{
	/// <summary>
	/// Instances come only from StartNew and Continue, because the constructor is private, and both
	/// also set the static current.
	/// </summary>
	public sealed class ArenaSession
	{
		/// <summary>
		/// Enemy generation limits for one wave; a zero MaxStars turns off the star cap, and zero
		/// for both minima turns off the shooter/melee balancing.
		/// </summary>
		private struct WaveInfo
		{
			/// <summary>
			/// Number of enemy stacks rolled, picked with repetition from the creature pool.
			/// </summary>
			public int Count;

			public int MaxLevel;

			/// <summary>
			/// Upper bound on the sum of all enemy creature levels, enforced by CapStars.
			/// </summary>
			public int MaxStars;

			public int MinShooters;

			/// <summary>
			/// Keeps melee stacks by capping shooters at Count minus MinMelee, never below
			/// MinShooters.
			/// </summary>
			public int MinMelee;

			/// <summary>
			/// Each stack rolls its own leadership in MinLeadership..MaxLeadership inclusive, and
			/// its count is that leadership divided by the creature's leadership.
			/// </summary>
			public int MinLeadership;

			public int MaxLeadership;

			public float GoldFactor;
		}

		/// <summary>
		/// Offer counts for the shop shown before a wave, indexed by Wave; only waves after the
		/// first read it.
		/// </summary>
		private struct ShopInfo
		{
			public int Units;

			/// <summary>
			/// Level cap for offers of creatures not yet refilled; zero removes the cap.
			/// </summary>
			public int MaxLevel;

			public int Abilities;

			public int Spells;

			/// <summary>
			/// Only the first SpellsSelection entries of the spells array can be offered.
			/// </summary>
			public int SpellsSelection;
		}

		/// <summary>
		/// Sizes both tables; Win ends the run when the last index, 9, is won.
		/// </summary>
		public const int WaveCount = 10;

		public const int GoldBonusPerRank = 50;

		private const int SlotCount = 5;

		private const int MaxStars = 25;

		private const int StartGold = 1500;

		private const string GoldBonusKey = "Arena.GoldBonus";

		private const string RecordKey = "Arena.Record";

		private const string IsAvailableKey = "Arena.IsAvailable";

		private const string SaveName = "Arena";

		private const float MasterGoldFactor = 1f;

		/// <summary>
		/// StartBattle picks one of these uniformly for every battle.
		/// </summary>
		private static readonly string[] Arenas = new string[6] { "arena_battle_1", "arena_battle_2", "arena_battle_3", "arena_battle_4", "arena_battle_5", "arena_battle_6" };

		private static readonly WaveInfo[] Waves = new WaveInfo[WaveCount]
		{
			new WaveInfo
			{
				// First wave: two low-level stacks, no star cap and no shooter/melee balancing,
				// since MaxStars and both minima stay zero.
				Count = 2,
				MaxLevel = 2,
				GoldFactor = 2f,
				MinLeadership = 150,
				MaxLeadership = 170
			},
			new WaveInfo
			{
				Count = 3,
				MaxLevel = 2,
				MinShooters = 1,
				MinMelee = 1,
				GoldFactor = 2f,
				MinLeadership = 150,
				MaxLeadership = 170
			},
			new WaveInfo
			{
				Count = 3,
				MaxLevel = 3,
				MinShooters = 1,
				MinMelee = 1,
				GoldFactor = 2f,
				MinLeadership = 220,
				MaxLeadership = 250
			},
			new WaveInfo
			{
				Count = 4,
				MaxLevel = 3,
				MaxStars = 10,
				MinShooters = 2,
				MinMelee = 2,
				GoldFactor = 2f,
				MinLeadership = 220,
				MaxLeadership = 250
			},
			new WaveInfo
			{
				Count = 4,
				MaxLevel = 4,
				MaxStars = 12,
				MinShooters = 2,
				MinMelee = 2,
				GoldFactor = 2f,
				MinLeadership = 250,
				MaxLeadership = 300
			},
			new WaveInfo
			{
				Count = 4,
				MaxLevel = 4,
				MaxStars = 14,
				MinShooters = 2,
				MinMelee = 2,
				GoldFactor = 1.9f,
				MinLeadership = 330,
				MaxLeadership = 400
			},
			new WaveInfo
			{
				Count = 5,
				MaxLevel = 5,
				MaxStars = 16,
				MinShooters = 2,
				MinMelee = 3,
				GoldFactor = 1.8f,
				MinLeadership = 330,
				MaxLeadership = 400
			},
			new WaveInfo
			{
				Count = 5,
				MaxLevel = 5,
				MaxStars = 17,
				MinShooters = 2,
				MinMelee = 3,
				GoldFactor = 1.6f,
				MinLeadership = 450,
				MaxLeadership = 550
			},
			new WaveInfo
			{
				Count = 5,
				MaxLevel = 5,
				MaxStars = 18,
				MinShooters = 3,
				MinMelee = 3,
				GoldFactor = 1.4f,
				MinLeadership = 700,
				MaxLeadership = 770
			},
			new WaveInfo
			{
				Count = 5,
				MaxLevel = 5,
				MaxStars = 20,
				MinShooters = 3,
				MinMelee = 3,
				GoldFactor = 1.4f,
				MinLeadership = 1000,
				MaxLeadership = 1100
			}
		};

		/// <summary>
		/// Entry zero is all zeros; the first wave's shop takes a separate path in FillShopItems
		/// and never reads it.
		/// </summary>
		private static readonly ShopInfo[] Shops = new ShopInfo[WaveCount]
		{
			default(ShopInfo),
			new ShopInfo
			{
				Units = 2,
				MaxLevel = 2,
				Abilities = 1
			},
			new ShopInfo
			{
				Units = 2,
				MaxLevel = 3,
				Spells = 1,
				SpellsSelection = 2
			},
			new ShopInfo
			{
				Units = 2,
				MaxLevel = 4,
				Abilities = 1
			},
			new ShopInfo
			{
				Units = 2,
				MaxLevel = 5,
				Spells = 1,
				SpellsSelection = 3
			},
			new ShopInfo
			{
				Units = 2,
				MaxLevel = 5,
				Abilities = 1
			},
			new ShopInfo
			{
				Units = 2,
				MaxLevel = 5,
				Spells = 1,
				SpellsSelection = 4
			},
			new ShopInfo
			{
				Units = 2,
				MaxLevel = 5,
				Abilities = 1
			},
			new ShopInfo
			{
				Units = 2,
				MaxLevel = 5,
				Spells = 1,
				SpellsSelection = 5
			},
			new ShopInfo
			{
				Units = 3,
				MaxLevel = 5
			}
		};

		private static ArenaSession current;

		/// <summary>
		/// Candidate pool for enemies; GenerateEnemyArmy fills it and CapStars and CapMinimums read
		/// it, so they must run after it is filled.
		/// </summary>
		private List<CreatureMetadata> availableCreatures;

		/// <summary>
		/// Scratch lists shared by CapStars and CapMinimums; each use clears them first.
		/// </summary>
		private List<CreatureMetadata> helperCreatures;

		private List<PlayerArmy> helperArmy;

		/// <summary>
		/// -1 means not read yet; after that it caches 0 or 1 so PlayerPrefs and save slots are
		/// scanned once.
		/// </summary>
		private static int arenaEnabled = -1;

		/// <summary>
		/// Pool of creature offers; FillCreatures clears it without a null check and relies on
		/// FillShopItems allocating it first.
		/// </summary>
		private List<CreatureShopItem> availableCreatureItems;

		/// <summary>
		/// Creatures already offered in this fill, so the second phase of FillCreatures does not
		/// offer them twice.
		/// </summary>
		private List<CreatureShopItem> helperCreatureItems;

		private List<CreatureAbilityShopItem> availableAbilityItems;

		private List<SpellShopItem> availableSpellItems;

		public static ArenaSession Current => current;

		/// <summary>
		/// Clamped to zero or more both on read and on write.
		/// </summary>
		public static int Record
		{
			get
			{
				return Mathf.Max(PlayerPrefs.GetInt(RecordKey, 0), 0);
			}
			set
			{
				PlayerPrefs.SetInt(RecordKey, Mathf.Max(value, 0));
				PlayerPrefs.Save();
			}
		}

		public static bool IsAvailable
		{
			get
			{
				bool notify;
				return CheckAvailable(out notify);
			}
			set
			{
				// Writes the cache together with the stored value, so later CheckAvailable calls
				// return this value without scanning slots.
				arenaEnabled = (value ? 1 : 0);
				PlayerPrefs.SetInt(IsAvailableKey, arenaEnabled);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Stored as an int in the save variables, so it persists only when Store runs.
		/// </summary>
		public ArenaSessionState State
		{
			get
			{
				return (ArenaSessionState)Save.Variables.Data.Int("state");
			}
			private set
			{
				Save.Variables.Data["state"] = (int)value;
			}
		}

		public Save Save { get; private set; }

		public List<PlayerArmy> EnemyArmy { get; private set; }

		/// <summary>
		/// Zero-based index into Waves and Shops.
		/// </summary>
		public int Wave
		{
			get
			{
				return Save.Variables.Data.Int("wave");
			}
			private set
			{
				Save.Variables.Data["wave"] = value;
			}
		}

		public int Score
		{
			get
			{
				return Save.Variables.Data.Int("score");
			}
			private set
			{
				Save.Variables.Data["score"] = value;
			}
		}

		/// <summary>
		/// Example: at wave 5 this is 1.9 * 1 = 1.9.
		/// </summary>
		public float GoldFactor => Waves[Wave].GoldFactor * MasterGoldFactor;

		/// <summary>
		/// True once at least one wave has been won, or when the run ended won; Stop keeps the
		/// arena data of a run for which this is false.
		/// </summary>
		public bool IsAdvanced
		{
			get
			{
				if (State != ArenaSessionState.Won)
				{
					return Wave > 0;
				}
				return true;
			}
		}

		/// <summary>
		/// Continue builds with newRun false and then loads stored data over these defaults, so the
		/// gold bonus stays unused.
		/// </summary>
		private ArenaSession(bool newRun)
		{
			Save = new Save(true, SlotCount, MaxStars);
			Save.FromElementary(null);
			// A pending gold bonus is added to a new run's starting 1500 once and then deleted, so
			// it applies to this run only; a continued run leaves it for the next new one.
			int gold = StartGold;
			if (newRun)
			{
				gold += Mathf.Max(0, PlayerPrefs.GetInt(GoldBonusKey, 0));
				PlayerPrefs.DeleteKey(GoldBonusKey);
			}
			Save.Player.SetGold(gold);
			Wave = 0;
			// Capacity seven covers the largest wave, five stacks.
			EnemyArmy = new List<PlayerArmy>(7);
		}

		/// <summary>
		/// Returns the cached value when there is one. Otherwise it reads the stored flag, and only
		/// when that is not set, checks save slots 0 to 2 for a world map node 7 whose Battle event
		/// has enabled false, treating a missing flag as true. notify is true only when nothing was
		/// stored before and a slot unlocks the arena. Example: first launch, stored -1, slot 1
		/// with the battle disabled gives 1, notify true, and 1 written back.
		/// </summary>
		public static bool CheckAvailable(out bool notify)
		{
			notify = false;
			if (arenaEnabled >= 0)
			{
				return arenaEnabled > 0;
			}
			int stored = PlayerPrefs.GetInt(IsAvailableKey, -1);
			// Caches before scanning, so a stored positive value ends the check at once.
			arenaEnabled = (stored > 0) ? 1 : 0;
			if (stored > 0)
			{
				return true;
			}
			for (int i = 0; i < 3; i++)
			{
				Save save = Save.PeekSaveAtSlot(i);
				if (save != null && !save.WorldMap.data.Object("nodes").Object("7").Object("events")
					.Object("Battle")
					.Bool("enabled", true))
				{
					arenaEnabled = 1;
					notify = stored < 0;
					break;
				}
			}
			// Writes back when no value was stored or it differs from the result, such as a stored
			// 2 that is cached as 1.
			if (stored < 0 || arenaEnabled != stored)
			{
				PlayerPrefs.SetInt(IsAvailableKey, arenaEnabled);
				PlayerPrefs.Save();
			}
			return arenaEnabled > 0;
		}

		/// <summary>
		/// Passes null as the arena save data right after creating the run, so no earlier run is
		/// stored under the arena name until Store runs; a failing write is ignored and the session
		/// is still returned.
		/// </summary>
		public static ArenaSession StartNew()
		{
			current = new ArenaSession(true);
			try
			{
				SaveManager.current.Save(SaveName, null);
				return current;
			}
			catch
			{
				return current;
			}
		}

		/// <summary>
		/// Returns null when nothing is stored or anything throws. current is assigned before
		/// loading, so a throw during FromElementary leaves current set to a fresh session while
		/// null is returned.
		/// </summary>
		public static ArenaSession Continue()
		{
			try
			{
				JValue stored = SaveManager.current.Load(SaveName);
				if (stored == null)
				{
					return null;
				}
				current = new ArenaSession(false);
				current.Save.FromElementary(stored);
				return current;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Always clears current. Passes null as the arena save data only when deleteSave is set
		/// and either no session was active or it had advanced; for example, Stop(true) during an
		/// unwon first wave keeps the stored data.
		/// </summary>
		public static void Stop(bool deleteSave)
		{
			ArenaSession arenaSession = current;
			current = null;
			if (!deleteSave || (arenaSession != null && !arenaSession.IsAdvanced))
			{
				return;
			}
			try
			{
				SaveManager.current.Save(SaveName, null);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Unlike Stop, always drops current and passes null for the arena save data, whatever the
		/// run's progress.
		/// </summary>
		public static void Clear()
		{
			current = null;
			try
			{
				SaveManager.current.Save(SaveName, null);
			}
			catch
			{
			}
		}

		/// <summary>
		/// A non-positive amount removes the key; the next new run's constructor adds a positive
		/// one once and then deletes it.
		/// </summary>
		public static void SetGoldBonus(int gold)
		{
			if (gold <= 0)
			{
				PlayerPrefs.DeleteKey(GoldBonusKey);
			}
			else
			{
				PlayerPrefs.SetInt(GoldBonusKey, Mathf.Max(0, gold));
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// The only method here that writes the run's data; changes made by Win, Lose and the fill
		/// methods stay in memory until it runs.
		/// </summary>
		public void Store()
		{
			SaveManager.current.Save(SaveName, Save.ToElementary());
		}

		/// <summary>
		/// Only the first ending counts; after a loss or win, later calls add no score.
		/// </summary>
		public void Lose(int score)
		{
			if (State == ArenaSessionState.NotEnded)
			{
				Score += score;
				State = ArenaSessionState.Lost;
			}
		}

		/// <summary>
		/// Returns true when the run is over. Example: winning at Wave 9 sets Won and returns true;
		/// winning at Wave 4 moves to 5 and returns false; when the run already ended, it returns
		/// true and adds nothing.
		/// </summary>
		public bool Win(int score)
		{
			if (State != ArenaSessionState.NotEnded)
			{
				return true;
			}
			Score += score;
			if (Wave >= 9)
			{
				State = ArenaSessionState.Won;
				return true;
			}
			Wave++;
			// Removing the stored shop and enemies makes CheckStoredShopItems and
			// CheckStoredEnemies return false, so the next wave rolls fresh ones.
			Save.Variables.Data.Remove("shop");
			Save.Variables.Data.Remove("enemies");
			return false;
		}

		public void StartBattle()
		{
			// The mission, event and checkpoint fields of BattleScene are cleared before the arena
			// battle starts.
			BattleScene.missionNode = null;
			BattleScene.missionEvent = null;
			BattleScene.checkpoint = null;
			if (Wave == 0)
			{
				// Logged only for the first wave, so a run logs its start once.
				GlobalSingletonBehaviour<StatisticsManager>.current.LogSurvivalStart();
			}
			string battleName = Arenas[Random.Range(0, Arenas.Length)];
			BattleScene.StartBattle(battleName);
		}

		/// <summary>
		/// The creature budget is the full Leadership for the first wave and 70% of it later,
		/// rounded; for example, 300 gives 210. A stored shop is rebuilt as is; otherwise the new
		/// JArray is placed in the save first, so every offer added below is recorded in it.
		/// </summary>
		public void FillShopItems(List<ShopItem> shopItems, CreatureShopItem[] creatures, CreatureAbilityShopItem[] abilities, SpellShopItem[] spells)
		{
			int leadership = (Wave == 0) ? Save.Player.GetAttributeValue(PlayerAttribute.Leadership) : Mathf.RoundToInt((float)Save.Player.GetAttributeValue(PlayerAttribute.Leadership) * 0.7f);
			if (!CheckStoredShopItems(shopItems, creatures, abilities, spells, leadership))
			{
				JArray shopData = new JArray();
				Save.Variables.Data["shop"] = shopData;
				if (availableCreatureItems == null)
				{
					availableCreatureItems = new List<CreatureShopItem>(Save.Player.SlotCount);
				}
				if (Wave == 0)
				{
					bool promoGuaranteed = false;
					// The first time on this device, the last entry of creatures is a guaranteed
					// extra offer; after that it only joins the random pool.
					if (PlayerPrefs.GetInt("Arena.ElementalistPromoAdded", 0) == 0)
					{
						promoGuaranteed = true;
						PlayerPrefs.SetInt("Arena.ElementalistPromoAdded", 1);
						PlayerPrefs.Save();
					}
					availableCreatureItems.Clear();
					for (int i = 0; i < Mathf.Min(creatures.Length, 5); i++)
					{
						availableCreatureItems.Add(creatures[i]);
					}
					if (!promoGuaranteed)
					{
						availableCreatureItems.Add(creatures[creatures.Length - 1]);
					}
					// Example with eight creatures: on the promo run the pool is creatures[0..4],
					// two random picks are made, then creatures[7] is added; later runs add
					// creatures[7] to the pool and make three picks out of six. AddCreature can
					// skip offers the budget cannot afford.
					for (int randomOffers = Mathf.Min(availableCreatureItems.Count, promoGuaranteed ? 2 : 3); randomOffers > 0; randomOffers--)
					{
						int index = Random.Range(0, availableCreatureItems.Count);
						AddCreature(shopItems, shopData, availableCreatureItems[index], leadership);
						availableCreatureItems.RemoveAt(index);
					}
					if (promoGuaranteed)
					{
						AddCreature(shopItems, shopData, creatures[creatures.Length - 1], leadership);
					}
				}
				else
				{
					FillCreatures(shopItems, shopData, creatures, leadership);
					FillAbilities(shopItems, shopData, abilities);
					FillSpells(shopItems, shopData, spells);
				}
			}
		}

		/// <summary>
		/// Rebuilds stored enemies when present. Otherwise it pools creatures up to the wave's
		/// MaxLevel, picks Count of them with repetition, caps stars, balances shooters, sizes each
		/// stack from rolled leadership and records names and counts. An empty pool leaves the army
		/// empty, but the enemies key is already set to an empty array, so a later call restores
		/// that empty army.
		/// </summary>
		public void GenerateEnemyArmy(CreatureMetadata[] creatures)
		{
			EnemyArmy.Clear();
			if (CheckStoredEnemies(creatures))
			{
				return;
			}
			JArray enemyData = new JArray();
			Save.Variables.Data["enemies"] = enemyData;
			WaveInfo waveInfo = Waves[Wave];
			if (availableCreatures == null)
			{
				availableCreatures = new List<CreatureMetadata>(creatures.Length);
			}
			availableCreatures.Clear();
			for (int i = 0; i < creatures.Length; i++)
			{
				CreatureMetadata creatureMetadata = creatures[i];
				if (creatureMetadata != null && creatureMetadata.level <= waveInfo.MaxLevel)
				{
					availableCreatures.Add(creatureMetadata);
				}
			}
			if (availableCreatures.Count == 0)
			{
				return;
			}
			for (int j = 0; j < waveInfo.Count; j++)
			{
				EnemyArmy.Add(new PlayerArmy
				{
					Creature = availableCreatures[Random.Range(0, availableCreatures.Count)]
				});
			}
			CapStars();
			CapMinimums();
			// Runs backwards because stacks whose count comes out zero are removed in place.
			for (int armyIndex = EnemyArmy.Count - 1; armyIndex >= 0; armyIndex--)
			{
				int leadership = 0;
				if (Waves[Wave].MinLeadership > 0)
				{
					// Max plus one because integer Random.Range excludes its upper bound. Example:
					// wave 0 rolls 150..170; a roll of 163 with creature leadership 40 gives a
					// count of 4.
					leadership = (Waves[Wave].MaxLeadership >= Waves[Wave].MinLeadership) ? Random.Range(Waves[Wave].MinLeadership, Waves[Wave].MaxLeadership + 1) : Waves[Wave].MinLeadership;
				}
				// Falls back to the player's own Leadership when the wave sets no range.
				if (leadership <= 0)
				{
					leadership = Save.Player.GetAttributeValue(PlayerAttribute.Leadership);
				}
				PlayerArmy playerArmy = EnemyArmy[armyIndex];
				playerArmy.Count = leadership / playerArmy.Creature.leadership;
				if (playerArmy.Count == 0)
				{
					EnemyArmy.RemoveAt(armyIndex);
				}
			}
			for (int k = 0; k < EnemyArmy.Count; k++)
			{
				enemyData.Add(new JObject(2)
				{
					{
						"name",
						EnemyArmy[k].Creature.className
					},
					{ "count", EnemyArmy[k].Count }
				});
			}
		}

		/// <summary>
		/// Returns false only when no shop is stored; an empty stored array still counts and yields
		/// no offers. Entry type 1 is a creature, 2 an ability and 3 a spell. Creatures are priced
		/// again with the current budget and dropped when unaffordable. Creature lookup stops at
		/// the first match, while ability and spell lookups add every matching entry.
		/// </summary>
		private bool CheckStoredShopItems(List<ShopItem> shopItems, CreatureShopItem[] creatures, CreatureAbilityShopItem[] abilities, SpellShopItem[] spells, int leadership)
		{
			JArray shopData = Save.Variables.Data.Array("shop");
			if (shopData == null)
			{
				return false;
			}
			for (int i = 0; i < shopData.Count; i++)
			{
				JObject entry = shopData.Object(i);
				string itemName = entry.String("name");
				if (string.IsNullOrEmpty(itemName))
				{
					continue;
				}
				if (entry.Int("type") == 1)
				{
					for (int j = 0; j < creatures.Length; j++)
					{
						if (creatures[j].creature.className == itemName)
						{
							if (leadership >= creatures[j].creature.leadership)
							{
								creatures[j].startAmount = leadership / creatures[j].creature.leadership;
								shopItems.Add(creatures[j]);
							}
							break;
						}
					}
					continue;
				}
				if (entry.Int("type") == 2)
				{
					for (int k = 0; k < abilities.Length; k++)
					{
						if (abilities[k].flagName == itemName)
						{
							shopItems.Add(abilities[k]);
						}
					}
					continue;
				}
				if (entry.Int("type") != 3)
				{
					continue;
				}
				for (int l = 0; l < spells.Length; l++)
				{
					if (spells[l].spell.className == itemName)
					{
						shopItems.Add(spells[l]);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns false only when no enemies are stored. Names that do not match any creature and
		/// non-positive counts are skipped, so the restored army can be smaller than the stored
		/// list.
		/// </summary>
		private bool CheckStoredEnemies(CreatureMetadata[] creatures)
		{
			JArray enemyData = Save.Variables.Data.Array("enemies");
			if (enemyData == null)
			{
				return false;
			}
			for (int i = 0; i < enemyData.Count; i++)
			{
				JObject entry = enemyData.Object(i);
				string creatureName = entry.String("name");
				if (string.IsNullOrEmpty(creatureName))
				{
					continue;
				}
				for (int j = 0; j < creatures.Length; j++)
				{
					if (creatures[j].className == creatureName)
					{
						int count = entry.Int("count");
						if (count > 0)
						{
							EnemyArmy.Add(new PlayerArmy
							{
								Creature = creatures[j],
								Count = count
							});
						}
						break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Holds back one offer for a new creature when a slot is free and spends the rest
		/// refilling stacks below maxCreatures. Example: Units 2, five slots, three stacks gives
		/// one free-slot offer and refillOffers = min(1, 3) = 1. A full army gives two refill
		/// offers. Refill offers not spent for lack of candidates pass to the second phase, and
		/// units drops even when AddCreature skips an unaffordable item.
		/// </summary>
		private void FillCreatures(List<ShopItem> shopItems, JArray data, CreatureShopItem[] creatures, int leadership)
		{
			if (Shops[Wave].Units <= 0)
			{
				return;
			}
			Player player = Save.Player;
			if (helperCreatureItems == null)
			{
				helperCreatureItems = new List<CreatureShopItem>(3);
			}
			helperCreatureItems.Clear();
			int units = Shops[Wave].Units;
			int freeSlots = Mathf.Max(0, player.SlotCount - player.AvailableArmy.Count);
			int newCreatureOffers = Mathf.Min(1, freeSlots);
			int refillOffers = Mathf.Min(units - newCreatureOffers, player.AvailableArmy.Count);
			if (refillOffers > 0)
			{
				availableCreatureItems.Clear();
				for (int i = 0; i < player.AvailableArmy.Count; i++)
				{
					PlayerArmy playerArmy = player.AvailableArmy[i];
					if (playerArmy.Count >= playerArmy.Creature.maxCreatures)
					{
						continue;
					}
					for (int j = 0; j < creatures.Length; j++)
					{
						if (creatures[j].creature.className == playerArmy.Creature.className)
						{
							availableCreatureItems.Add(creatures[j]);
							break;
						}
					}
				}
				while (refillOffers > 0 && availableCreatureItems.Count > 0)
				{
					int index = Random.Range(0, availableCreatureItems.Count);
					CreatureShopItem creatureShopItem = availableCreatureItems[index];
					availableCreatureItems.RemoveAt(index);
					helperCreatureItems.Add(creatureShopItem);
					AddCreature(shopItems, data, creatureShopItem, leadership);
					refillOffers--;
					units--;
				}
			}
			if (units <= 0)
			{
				return;
			}
			// Second phase: any creature within the wave's level cap, not offered yet, and not
			// already a full stack; creatures in the army with room can appear here too.
			availableCreatureItems.Clear();
			for (int k = 0; k < creatures.Length; k++)
			{
				if (Shops[Wave].MaxLevel > 0 && creatures[k].creature.level > Shops[Wave].MaxLevel)
				{
					continue;
				}
				if (helperCreatureItems.Contains(creatures[k]))
				{
					continue;
				}
				bool stackNotFull = true;
				for (int l = 0; l < player.AvailableArmy.Count; l++)
				{
					PlayerArmy playerArmy = player.AvailableArmy[l];
					if (playerArmy.Creature.className == creatures[k].creature.className && playerArmy.Count >= playerArmy.Creature.maxCreatures)
					{
						stackNotFull = false;
						break;
					}
				}
				if (stackNotFull)
				{
					availableCreatureItems.Add(creatures[k]);
				}
			}
			for (; units > 0 && availableCreatureItems.Count > 0; units--)
			{
				int index = Random.Range(0, availableCreatureItems.Count);
				CreatureShopItem creatureShopItem = availableCreatureItems[index];
				availableCreatureItems.RemoveAt(index);
				helperCreatureItems.Add(creatureShopItem);
				AddCreature(shopItems, data, creatureShopItem, leadership);
			}
		}

		/// <summary>
		/// Candidates are abilities whose save variable flag differs from the item's flagValue and
		/// whose creature is in the player's army. Each offer is recorded as type 2 with its flag
		/// name.
		/// </summary>
		private void FillAbilities(List<ShopItem> shopItems, JArray data, CreatureAbilityShopItem[] abilities)
		{
			int offers = Shops[Wave].Abilities;
			if (offers <= 0)
			{
				return;
			}
			if (availableAbilityItems == null)
			{
				availableAbilityItems = new List<CreatureAbilityShopItem>(1);
			}
			availableAbilityItems.Clear();
			for (int i = 0; i < abilities.Length; i++)
			{
				CreatureAbilityShopItem creatureAbilityShopItem = abilities[i];
				bool currentValue = Save.Variables.Data.Bool(creatureAbilityShopItem.flagName);
				if (currentValue == creatureAbilityShopItem.flagValue)
				{
					continue;
				}
				bool inArmy = false;
				Player player = Save.Player;
				for (int j = 0; j < player.AvailableArmy.Count; j++)
				{
					if (creatureAbilityShopItem.creature.metadata.className == player.AvailableArmy[j].Creature.className)
					{
						inArmy = true;
						break;
					}
				}
				if (inArmy)
				{
					availableAbilityItems.Add(creatureAbilityShopItem);
				}
			}
			for (; offers > 0 && availableAbilityItems.Count > 0; offers--)
			{
				int index = Random.Range(0, availableAbilityItems.Count);
				shopItems.Add(availableAbilityItems[index]);
				data.Add(new JObject(2)
				{
					{ "type", 2 },
					{
						"name",
						availableAbilityItems[index].flagName
					}
				});
				availableAbilityItems.RemoveAt(index);
			}
		}

		/// <summary>
		/// Candidates are the first SpellsSelection entries that the player does not already have,
		/// with null spell slots ignored. Example: wave 4 reads spells[0..2], drops known ones and
		/// offers one. Offers are recorded as type 3.
		/// </summary>
		private void FillSpells(List<ShopItem> shopItems, JArray data, SpellShopItem[] spells)
		{
			int offers = Shops[Wave].Spells;
			if (offers <= 0)
			{
				return;
			}
			if (availableSpellItems == null)
			{
				availableSpellItems = new List<SpellShopItem>(Save.Player.Spells.Length);
			}
			availableSpellItems.Clear();
			for (int i = 0; i < spells.Length && i < Shops[Wave].SpellsSelection; i++)
			{
				SpellShopItem spellShopItem = spells[i];
				bool isNew = true;
				Player player = Save.Player;
				for (int j = 0; j < player.Spells.Length; j++)
				{
					if (player.Spells[j] != null && player.Spells[j].Spell.className == spellShopItem.spell.className)
					{
						isNew = false;
						break;
					}
				}
				if (isNew)
				{
					availableSpellItems.Add(spellShopItem);
				}
			}
			for (; offers > 0 && availableSpellItems.Count > 0; offers--)
			{
				int index = Random.Range(0, availableSpellItems.Count);
				shopItems.Add(availableSpellItems[index]);
				data.Add(new JObject(2)
				{
					{ "type", 3 },
					{
						"name",
						availableSpellItems[index].spell.className
					}
				});
				availableSpellItems.RemoveAt(index);
			}
		}

		/// <summary>
		/// While the level sum is above MaxStars, one random stack above level 1 is swapped for a
		/// random lower-level creature from the pool, and the sum changes by the difference. It
		/// stops when no stack can be lowered, so the cap can stay exceeded. Example: wave 3, cap
		/// 10, levels 3,3,3,2 give 11; one level-3 stack drops to 1 or 2, giving 9 or 10.
		/// </summary>
		private void CapStars()
		{
			if (Waves[Wave].MaxStars <= 0)
			{
				return;
			}
			int stars = 0;
			for (int i = 0; i < EnemyArmy.Count; i++)
			{
				stars += EnemyArmy[i].Creature.level;
			}
			if (stars <= Waves[Wave].MaxStars)
			{
				return;
			}
			if (helperCreatures == null)
			{
				helperCreatures = new List<CreatureMetadata>(availableCreatures.Capacity);
			}
			if (helperArmy == null)
			{
				helperArmy = new List<PlayerArmy>(EnemyArmy.Capacity);
			}
			while (stars > Waves[Wave].MaxStars)
			{
				bool downgraded = false;
				helperArmy.Clear();
				for (int j = 0; j < EnemyArmy.Count; j++)
				{
					if (EnemyArmy[j].Creature.level > 1)
					{
						helperArmy.Add(EnemyArmy[j]);
					}
				}
				while (helperArmy.Count > 0)
				{
					int index = Random.Range(0, helperArmy.Count);
					PlayerArmy playerArmy = helperArmy[index];
					helperArmy.RemoveAt(index);
					helperCreatures.Clear();
					for (int k = 0; k < availableCreatures.Count; k++)
					{
						if (availableCreatures[k].level < playerArmy.Creature.level)
						{
							helperCreatures.Add(availableCreatures[k]);
						}
					}
					if (helperCreatures.Count <= 0)
					{
						continue;
					}
					int level = playerArmy.Creature.level;
					playerArmy.Creature = helperCreatures[Random.Range(0, helperCreatures.Count)];
					stars += playerArmy.Creature.level - level;
					downgraded = true;
					break;
				}
				if (!downgraded)
				{
					break;
				}
			}
		}

		/// <summary>
		/// The allowed shooter count is MinShooters..max(stacks minus MinMelee, MinShooters).
		/// Outside that range, a target is rolled inside it and random stacks of the surplus type
		/// are converted. Example: wave 1 with three stacks allows 1..2; with no shooters, the
		/// target is 1 or 2 and melee stacks become shooters. Conversions may fall short when no
		/// opposite-type creature fits.
		/// </summary>
		private void CapMinimums()
		{
			if (Waves[Wave].MinMelee <= 0 && Waves[Wave].MinShooters <= 0)
			{
				return;
			}
			int minShooters = Waves[Wave].MinShooters;
			int maxShooters = Mathf.Max(EnemyArmy.Count - Waves[Wave].MinMelee, minShooters);
			int shooters = 0;
			for (int i = 0; i < EnemyArmy.Count; i++)
			{
				if (EnemyArmy[i].Creature.creature.isShooter)
				{
					shooters++;
				}
			}
			if (shooters >= minShooters && shooters <= maxShooters)
			{
				return;
			}
			int targetShooters = Random.Range(minShooters, maxShooters + 1);
			bool fromShooters;
			int conversions;
			if (shooters > targetShooters)
			{
				fromShooters = true;
				conversions = shooters - targetShooters;
			}
			else
			{
				fromShooters = false;
				conversions = targetShooters - shooters;
			}
			if (helperCreatures == null)
			{
				helperCreatures = new List<CreatureMetadata>(availableCreatures.Capacity);
			}
			if (helperArmy == null)
			{
				helperArmy = new List<PlayerArmy>(EnemyArmy.Capacity);
			}
			int stars = 0;
			for (int j = 0; j < EnemyArmy.Count; j++)
			{
				stars += EnemyArmy[j].Creature.level;
			}
			helperArmy.Clear();
			for (int k = 0; k < EnemyArmy.Count; k++)
			{
				if (EnemyArmy[k].Creature.creature.isShooter == fromShooters)
				{
					helperArmy.Add(EnemyArmy[k]);
				}
			}
			while (conversions > 0 && helperArmy.Count > 0)
			{
				int index = Random.Range(0, helperArmy.Count);
				PlayerArmy playerArmy = helperArmy[index];
				helperArmy.RemoveAt(index);
				// A replacement may take the level freed by this stack plus the unused star
				// budget, at least 1. Example: MaxStars 12, current sum 12, this stack level 3
				// gives 3. Without a cap, MaxLevel is the limit.
				int starBudget = (Waves[Wave].MaxStars <= 0) ? Waves[Wave].MaxLevel : Mathf.Max(Waves[Wave].MaxStars - stars + playerArmy.Creature.level, 1);
				int bestLevel = 0;
				helperCreatures.Clear();
				for (int l = 0; l < availableCreatures.Count; l++)
				{
					CreatureMetadata creatureMetadata = availableCreatures[l];
					if (creatureMetadata.creature.isShooter != fromShooters && creatureMetadata.level <= starBudget)
					{
						// Keeps only the candidates with the highest level that fits, so
						// conversions use as much of the budget as they can.
						if (creatureMetadata.level > bestLevel)
						{
							bestLevel = creatureMetadata.level;
							helperCreatures.Clear();
						}
						helperCreatures.Add(creatureMetadata);
					}
				}
				if (helperCreatures.Count != 0)
				{
					stars -= playerArmy.Creature.level;
					playerArmy.Creature = helperCreatures[Random.Range(0, helperCreatures.Count)];
					stars += playerArmy.Creature.level;
					conversions--;
				}
			}
		}

		/// <summary>
		/// Offers the item only when one creature fits the budget, sets startAmount to how many fit
		/// (210 / 50 = 4) and records it as type 1. startAmount is written on the shared item
		/// passed in.
		/// </summary>
		private void AddCreature(List<ShopItem> items, JArray data, CreatureShopItem item, int maxLeadership)
		{
			if (item.creature.leadership <= maxLeadership)
			{
				item.startAmount = maxLeadership / item.creature.leadership;
				items.Add(item);
				data.Add(new JObject(2)
				{
					{ "type", 1 },
					{
						"name",
						item.creature.className
					}
				});
			}
		}

		/// <summary>
		/// Creates a GameObject with the given name, adds a T component to it and links that
		/// component to the given shop container.
		/// </summary>
		private static T CreateShopItem<T>(string name, IShopItemsContainer shop) where T : ShopItem
		{
			T result = new GameObject(name).AddComponent<T>();
			result.shop = shop;
			return result;
		}
	}
}
