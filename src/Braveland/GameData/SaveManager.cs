/*
 * Unity singleton that owns the SaveStorage and routes all persistence through it. Save queues
 * objects, and LateUpdate writes each queued object at most once per frame, only while
 * storeEnabled is true. Slotted data gets a currentSlot prefix on its key through MakeSlotName;
 * unslotted data uses its DataId as the key. Registered slots can all be reread after currentSlot
 * changes.
 */
using System;
using System.Collections.Generic;
using LitJson;
using PPTech;

namespace Braveland.GameData
{
	public class SaveManager : GlobalSingletonBehaviour<SaveManager>
	{
		private bool _saveDisabled;

		private SaveStorage _storage;

		private List<IPersistentData> _pendingSave = new List<IPersistentData>(2);

		private HashSet<IPersistentData> _loadedSlots = new HashSet<IPersistentData>();

		public int currentSlot { get; set; }

		public bool storeEnabled
		{
			get { return !_saveDisabled; }
			set { _saveDisabled = !value; }
		}

		public static string MakeSlotName(string name, int slot)
		{
			// Slot 2 with "Save1" gives "2-Save1".
			return slot + "-" + name;
		}

		protected override void DoAwake()
		{
			_storage = new DefaultStorage(PlatformUtilities.saveDataDirectory);
			_storage.Initialize();
		}

		protected override void DoDestroy()
		{
			_storage.Dispose();
		}

		public void AddSlot(IPersistentData slot)
		{
			if (slot == null)
			{
				return;
			}

			if (!slot.HasSlot)
			{
				throw new InvalidOperationException("Provided data is not slotted");
			}

			_loadedSlots.Add(slot);
		}

		public void Save(IPersistentData data)
		{
			// Ignoring duplicates means several Store calls in one frame produce a single write.
			// Local data is never queued.
			if (data == null || data.IsLocal || _pendingSave.Contains(data))
			{
				return;
			}

			_pendingSave.Add(data);
		}

		public bool Load(IPersistentData data)
		{
			if (data == null || data.IsLocal)
			{
				return false;
			}

			string key = data.HasSlot ? MakeSlotName(data.DataId, currentSlot) : data.DataId;
			JValue stored = _storage.Read(key);
			// FromElementary is called even when nothing is stored. The return value only reports
			// whether the key existed.
			data.FromElementary(stored);
			return stored != null;
		}

		public void ClearPending()
		{
			_pendingSave.Clear();
		}

		// ReSharper disable once UnusedMember.Local
		private void LateUpdate()
		{
			// While saving is disabled the queue is kept, so pending data is written in the first
			// frame after it is re-enabled.
			if (_saveDisabled || _pendingSave.Count == 0)
			{
				return;
			}

			for (int i = 0; i < _pendingSave.Count; i++)
			{
				IPersistentData data = _pendingSave[i];
				string key = data.HasSlot ? MakeSlotName(data.DataId, currentSlot) : data.DataId;
				_storage.Write(key, data.ToElementary());
			}

			_pendingSave.Clear();
		}

		/// <summary>
		/// Writes immediately under the exact name, bypassing the queue, the slot prefix and
		/// storeEnabled.
		/// </summary>
		public void Save(string name, JValue data)
		{
			_storage.Write(name, data);
		}

		public JValue Load(string name)
		{
			return _storage.Read(name);
		}

		public void ReloadSlotData()
		{
			// Always uses the slot key, because AddSlot accepts only data whose HasSlot is true.
			foreach (IPersistentData slot in _loadedSlots)
			{
				slot.FromElementary(_storage.Read(MakeSlotName(slot.DataId, currentSlot)));
			}
		}
	}
}
