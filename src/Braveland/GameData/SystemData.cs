/*
 * Global, unslotted record of unlock state, stored under the key "System". Current loads it lazily
 * through SaveManager.Load the first time it is accessed. Write stores it at once through the
 * direct SaveManager.Save overload instead of the per-frame queue. Only IsUnlocked is serialized;
 * IsTemporaryUnlocked exists only in memory.
 */
using LitJson;

namespace Braveland.GameData
{
	public class SystemData : IPersistentData
	{
		public bool IsUnlocked;
		
		public bool IsTemporaryUnlocked;
		
		private static SystemData _current;

		public static SystemData Current
		{
			get { return _current ?? (_current = Load()); }
		}

		public string DataId
		{
			get { return "System"; }
		}

		public bool HasSlot
		{
			get { return false; }
		}

		public bool IsLocal
		{
			get { return false; }
		}

		public JValue ToElementary()
		{
			JObject data = new JObject
			{
				{ "unlocked", IsUnlocked }
			};

			return data;
		}

		public void FromElementary(JValue data)
		{
			IsUnlocked = data.Bool("unlocked");
		}

		public void Write()
		{
			SaveManager.current.Save(DataId, ToElementary());
		}

		private static SystemData Load()
		{
			SystemData systemData = new SystemData();
			SaveManager.current.Load(systemData);
			return systemData;
		}
	}
}
