/*
 * Keeps one player's progress: counters, the sets of encountered creatures and completed
 * tutorials, and the difficulty level. It converts all of this to and from LitJson values. Every
 * write path clamps difficulty into 0..Tables.DifficultiesCount-1: the setter,
 * InitializeDifficulty and FromElementary. minDifficulty records the lowest difficulty reached,
 * and it mirrors the current difficulty until one is recorded. ToElementary leaves out an unset
 * minimum and empty sets, and FromElementary resets them before reading, so a round trip keeps the
 * unset state.
 */
using System.Collections.Generic;
using LitJson;
using PPTech;
using UnityEngine;

namespace Braveland.GameData
{
	public class Progress
	{
		public const string Id = "Progress";

		private int _difficulty;

		/// <summary>
		/// Null means no minimum has been recorded yet; while it is null the minDifficulty getter
		/// returns _difficulty.
		/// </summary>
		private int? _minDifficulty;

		public Progress()
		{
			encounteredCreatures = new HashSet<string>();
			completedTutorials = new HashSet<string>();
		}

		public bool disableTutorial { get; set; }

		public HashSet<string> completedTutorials { get; private set; }

		public HashSet<string> encounteredCreatures { get; private set; }

		public int consecutiveLosses { get; set; }

		public int difficultyFallbackSkipped { get; set; }

		public int chestsPicked { get; set; }

		public int speedUsed { get; set; }

		public int armorUsed { get; set; }

		public int unitsInspired { get; set; }

		public int fireArrowDamageDealt { get; set; }

		public int difficulty
		{
			get { return _difficulty; }
			// With DifficultiesCount 3, setting 5 stores 2 and setting -1 stores 0. This setter
			// leaves _minDifficulty alone, so UpdateMinDifficulty must be called to record a lower
			// level.
			set { _difficulty = Mathf.Clamp(value, 0, Tables.DifficultiesCount - 1); }
		}

		public int minDifficulty
		{
			get { return _minDifficulty.HasValue ? _minDifficulty.Value : _difficulty; }
		}

		public string DataId
		{
			get { return Id; }
		}

		/// <summary>
		/// Sets the current and the minimum difficulty together, so a new game starts with
		/// minDifficulty equal to the chosen level.
		/// </summary>
		public void InitializeDifficulty(int difficulty)
		{
			difficulty = Mathf.Clamp(difficulty, 0, Tables.DifficultiesCount - 1);
			_difficulty = difficulty;
			_minDifficulty = difficulty;
		}

		/// <summary>
		/// Returns true only when it records a new lowest value. With min 2, setting difficulty to
		/// 1 and calling this stores 1 and returns true. Raising difficulty back to 2 then returns
		/// false and the minimum stays 1.
		/// </summary>
		public bool UpdateMinDifficulty()
		{
			if (!_minDifficulty.HasValue || _difficulty < _minDifficulty.Value)
			{
				_minDifficulty = _difficulty;
				return true;
			}

			return false;
		}

		public virtual JValue ToElementary()
		{
			JObject data = new JObject
			{
				{ "disableTutorial", disableTutorial },
				{ "consecutiveLosses", consecutiveLosses },
				{ "difficulty", _difficulty },
				{ "difficultyFallbackSkipped", difficultyFallbackSkipped },
				{ "chestsPicked", chestsPicked },
				{ "speedUsed", speedUsed },
				{ "armorUsed", armorUsed },
				{ "unitsInspired", unitsInspired },
				{ "fireArrowDamageDealt", fireArrowDamageDealt }
			};

			// Written only when set, so reading it back restores null rather than a number.
			if (_minDifficulty.HasValue)
			{
				data.Add("minDifficulty", _minDifficulty.Value);
			}

			if (encounteredCreatures.Count > 0)
			{
				JArray names = new JArray(encounteredCreatures.Count);
				foreach (string name in encounteredCreatures)
				{
					// Null or whitespace names are dropped. The key is written only if at least
					// one name is left.
					if (!PPText.IsNullOrWhiteSpace(name))
					{
						names.Add(name);
					}
				}

				if (names.Count > 0)
				{
					data["encounteredCreatures"] = names;
				}
			}

			if (completedTutorials.Count > 0)
			{
				JArray names = new JArray(completedTutorials.Count);
				foreach (string name in completedTutorials)
				{
					if (!PPText.IsNullOrWhiteSpace(name))
					{
						names.Add(name);
					}
				}

				if (names.Count > 0)
				{
					data["completedTutorials"] = names;
				}
			}

			return data;
		}

		public virtual void FromElementary(JValue data)
		{
			disableTutorial = data.Bool("disableTutorial");
			consecutiveLosses = data.Int("consecutiveLosses");
			// A save without "difficulty" defaults to 1, the middle of the 0..2 range.
			_difficulty = Mathf.Clamp(data.Int("difficulty", 1), 0, Tables.DifficultiesCount - 1);
			// Reset before reading, so a minimum from an earlier load cannot carry over when the
			// data has none.
			_minDifficulty = null;
			if (!data.IsNull("minDifficulty"))
			{
				_minDifficulty = Mathf.Clamp(data.Int("minDifficulty"), 0, Tables.DifficultiesCount - 1);
			}

			difficultyFallbackSkipped = data.Int("difficultyFallbackSkipped");
			chestsPicked = data.Int("chestsPicked");
			speedUsed = data.Int("speedUsed");
			armorUsed = data.Int("armorUsed");
			unitsInspired = data.Int("unitsInspired");
			fireArrowDamageDealt = data.Int("fireArrowDamageDealt");
			// Cleared first, so loading replaces the set instead of merging into it.
			encounteredCreatures.Clear();
			JArray names = data.Array("encounteredCreatures");
			if (names != null)
			{
				foreach (JValue value in names)
				{
					string name = value.String();
					if (!PPText.IsNullOrWhiteSpace(name))
					{
						encounteredCreatures.Add(name);
					}
				}
			}

			completedTutorials.Clear();
			names = data.Array("completedTutorials");
			if (names != null)
			{
				foreach (JValue value in names)
				{
					string name = value.String();
					if (!PPText.IsNullOrWhiteSpace(name))
					{
						completedTutorials.Add(name);
					}
				}
			}
		}
	}
}
