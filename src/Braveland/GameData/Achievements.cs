using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

namespace Braveland.GameData
{
	/// <summary>
	/// Local achievement progress, shared by all save slots and stored as id: progress text.
	/// </summary>
	public class Achievements : IPersistentData
	{
		private static Achievements _current;

		public AchievementData[] data = new AchievementData[0];

		public static Achievements Current
		{
			get
			{
				if (_current == null)
				{
					_current = new Achievements();
					SaveManager.current.Load(_current);
				}

				return _current;
			}
		}

		public string DataId
		{
			get { return "Achievements"; }
		}

		public bool HasSlot
		{
			get { return false; }
		}

		public bool IsLocal
		{
			get { return false; }
		}

		/// <summary>
		/// Progress only grows: returns false, and changes nothing, when the id already has at least
		/// this much.
		/// </summary>
		public bool AddAchievement(string id, float progress)
		{
			AchievementData a = Array.Find(data, x => x.id == id);
			if (a == null)
			{
				a = new AchievementData { id = id, progress = float.MinValue };
				Array.Resize(ref data, data.Length + 1);
				data[data.Length - 1] = a;
			}

			if (progress <= a.progress)
			{
				return false;
			}

			a.progress = progress;
			return true;
		}

		/// <summary>
		/// Queues the write; SaveManager flushes it at the end of the frame.
		/// </summary>
		public void Save()
		{
			SaveManager.current.Save(this);
		}

		public JValue ToElementary()
		{
			JObject o = new JObject(data.Length);
			foreach (AchievementData a in data)
			{
				o[a.id] = a.progress.ToString("R", CultureInfo.InvariantCulture);
			}

			return o;
		}

		public void FromElementary(JValue value)
		{
			List<AchievementData> list = new List<AchievementData>();
			JObject o = value.Object();
			if (o != null)
			{
				foreach (KeyValuePair<string, JValue> p in o)
				{
					float progress;
					if (float.TryParse(p.Value.String(), NumberStyles.Float, CultureInfo.InvariantCulture, out progress))
					{
						list.Add(new AchievementData { id = p.Key, progress = progress });
					}
				}
			}

			data = list.ToArray();
		}
	}
}
