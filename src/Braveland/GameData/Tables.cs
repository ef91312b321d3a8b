/*
 * Static balance data: structs for difficulty and dungeon settings, global constants, unit
 * placement patterns, battle danger tiers and the attribute list. DifficultyInfo interpolates an
 * extra army factor from a leadership table. DungeonInfo maps a hero level to a dungeon index.
 * DungeonLevelInfo estimates a dungeon's power from CreatureMetadata. Tables also derives the
 * minimum battle gold from the player level.
 */
using PPTech;
using UnityEngine;

namespace Braveland.GameData
{
	public struct DifficultyInfo
	{
		public float armyFactor;

		public int armyExtraMinLeadership;

		public int armyExtraMaxLeadership;

		public float armyExtraMinFactor;

		public float armyExtraMaxFactor;
		
		public DifficultyExtraInfo[] leadershipExtra;

		public float goldIncomeFactor;

		public float compensationFactor;
		
		public float healingCostFactor;
		
		public float dungeonGoldFactor;
		
		public float dungeonXPFactor;

		/// <summary>
		/// Expects leadershipExtra sorted by ascending leadership. With entries (10, 0.1) and (20,
		/// 0.3): leadership 5 returns 0.1, leadership 25 returns 0.3, and leadership 15 returns
		/// Lerp(0.1, 0.3, 0.5) = 0.2. An empty or null table returns 0.
		/// </summary>
		public float GetArmyExtraFactorForLeadership(int leadership)
		{
			if (leadershipExtra == null || leadershipExtra.Length == 0)
			{
				return 0f;
			}

			if (leadership <= leadershipExtra[0].leadership)
			{
				return leadershipExtra[0].extra;
			}

			if (leadership >= leadershipExtra[leadershipExtra.Length - 1].leadership)
			{
				return leadershipExtra[leadershipExtra.Length - 1].extra;
			}

			// The two ends are handled above, so the scan starts at the second-to-last entry. It
			// finds the highest entry at or below leadership and interpolates toward the next one.
			for (int i = leadershipExtra.Length - 2; i >= 0; i--)
			{
				if (leadership >= leadershipExtra[i].leadership)
				{
					return Mathf.Lerp(
						leadershipExtra[i].extra,
						leadershipExtra[i + 1].extra,
						(float)(leadership - leadershipExtra[i].leadership) / (leadershipExtra[i + 1].leadership - leadershipExtra[i].leadership));
				}
			}

			return 0f;
		}
	}

	public struct DungeonInfo
	{
		public int BaseLevel;

		public DungeonLevelInfo[] Levels;

		public bool OncePerBattle;

		public int EnterLimit;

		public int GetDungeonForLevel(int level)
		{
			// With BaseLevel 3 and five levels, level 1 gives index 0, level 5 gives 2 and level
			// 20 gives 4.
			return Mathf.Clamp(level - BaseLevel, 0, Levels.Length - 1);
		}
	}

	public struct DungeonLevelInfo
	{
		public string[][] Units;

		public int MinLeadership;

		public int MaxLeadership;

		public float CalculateAveragePower()
		{
			float averagePower = 0;
			for (int unitRow = 0; unitRow < Units.Length; unitRow++)
			{
				for (int unitIndex = 0; unitIndex < Units[unitRow].Length; unitIndex++)
				{
					CreatureMetadata creature = CreatureMetadata.Find(Units[unitRow][unitIndex]);
					// Each unit adds half the sum of its min and max leadership ratios, times its
					// leadership and coolness. The total is divided by the number of rows, not the
					// number of units.
					averagePower += 0.5f * (MinLeadership / creature.leadership + MaxLeadership / creature.leadership) *
					                creature.leadership * creature.coolness;
				}
			}

			return averagePower / Units.Length;
		}
	}

	public static class Tables
	{
		public const int StoryPlayerSlotCount = 5;

		public const int StoryMaxStars = 15;

		public const int DifficultiesCount = 3;

		public const int MinBattleGoldPerLevel = 11;

		public const int MinRetreatRounds = 1;

		/// <summary>
		/// The inner array at index n-1 has n entries for n units. For three units it holds 3, 0,
		/// 4; the first entry is a single 0.
		/// </summary>
		public static readonly int[][] UnitPlacement =
		{
			new int[1],
			new[]
			{
				1, 2,
			},
			new[]
			{
				3, 0, 4,
			},
			new[]
			{
				3, 1, 2, 4,
			},
			new[]
			{
				3, 1, 0, 2, 4,
			},
			new[]
			{
				5, 3, 1, 2, 4, 6,
			},
			new[]
			{
				5, 3, 1, 0, 2, 4, 6,
			},
		};

		/// <summary>
		/// Factors rise from 0.6 to 1.3. The last tier sets no factor, so it holds the default 0.
		/// </summary>
		public static readonly BattleDangerInfo[] BattleDanger =
		{
			new BattleDangerInfo
			{
				icon = "icon_battle_1",
				factor = 0.6f
			}
			,
			new BattleDangerInfo
			{
				icon = "icon_battle_2",
				factor = 0.85f
			}
			,
			new BattleDangerInfo
			{
				icon = "icon_battle_3",
				factor = 1.05f
			}
			,
			new BattleDangerInfo
			{
				icon = "icon_battle_4",
				factor = 1.3f
			}
			,
			new BattleDangerInfo
			{
				icon = "icon_battle_5"
			}
		};
		
		/// <summary>
		/// Each Id also builds localization keys such as "Attributes.Attack.Title".
		/// </summary>
		public static readonly AttributeInfo[] Attributes =
		{
			new AttributeInfo
			{ 
				Id = "Leadership",
				Icon = "icon_leadership"
			},
			new AttributeInfo
			{ 
				Id = "Attack",
				Icon = "icon_attack"
			},
			new AttributeInfo
			{ 
				Id = "Endurance",
				Icon = "icon_endurance"
			},
			new AttributeInfo
			{ 
				Id = "Spirit",
				Icon = "icon_spirit"
			},
			new AttributeInfo
			{ 
				Id = "Knowledge",
				Icon = "icon_knowledge"
			},
			new AttributeInfo
			{ 
				Id = "Wisdom",
				Icon = "icon_wisdom"
			},
		};

		public static int GetMinBattleGold(Player player)
		{
			// A level 4 player gets at least 4 * 11 = 44 gold.
			return player.Level * MinBattleGoldPerLevel;
		}

		public struct AttributeInfo
		{
			public string Id;
			
			public string Icon;
			
			public string GetLocalizedTitle()
			{
				return Localization.GetMessage("Attributes." + Id + ".Title");
			}

			public string GetLocalizedDescription()
			{
				return Localization.GetMessage("Attributes." + Id + ".Description");
			}
		}

		public struct BattleDangerInfo
		{
			public string icon;

			public float factor;
		}
	}
}
