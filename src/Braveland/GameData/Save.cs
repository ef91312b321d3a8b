/*
 * Bundles Player, Progress, Variables and WorldMap into one slotted record keyed per product.
 * Current lazily loads this record through SaveManager unless an arena session supplies its own
 * Save. Store only queues the object; SaveManager writes it later. Serialization nests the four
 * parts under fixed keys in one JObject. Local instances, such as those from PeekSaveAtSlot, are
 * ignored by SaveManager's queued Save and by Load.
 */
using System;
using Braveland.Book1.GameData;
using LitJson;
using PPTech;

namespace Braveland.GameData
{
	public class Save : IPersistentData
	{
		public const string BaseId = "Save";

		public const int SlotCount = 3;

		/// <summary>
		/// Caches Id for the product in _currentProductId and rebuilds it when the current product
		/// changes.
		/// </summary>
		private static string _currentId;

		private static int _currentProductId;

		private static Save _current;

		private int _productId;

		private bool _isLocal;

		private Player _player;

		private Progress _progress;

		private Variables _variables = new Variables();

		private WorldMap _worldMap = new WorldMap();

		/// <summary>
		/// Both branches build the same Book1 Player. The second covers any product other than
		/// Book1, so _player and _progress are always set after construction.
		/// </summary>
		public Save(bool local, int slotCount, int maxStars)
		{
			_productId = ProductsManager.CurrentProductId;
			_isLocal = local;
			if (_productId == ProductsManager.Book1)
			{
				_player = new Braveland.Book1.GameData.Player(slotCount, maxStars);
				_progress = new Progress();
			}

			if (_player == null)
			{
				_player = new Braveland.Book1.GameData.Player(slotCount, maxStars);
				_progress = new Progress();
			}
		}

		/// <summary>
		/// Product 2 gives "Save2"; product 0 gives plain "Save".
		/// </summary>
		public static string Id
		{
			get
			{
				if (_currentId == null || _currentProductId != ProductsManager.CurrentProductId)
				{
					_currentProductId = ProductsManager.CurrentProductId;
					if (_currentProductId != 0)
					{
						_currentId = BaseId + _currentProductId;
					}
					else
					{
						_currentId = BaseId;
					}
				}

				return _currentId;
			}
		}

		public static Save Current
		{
			// An active arena session takes precedence. Otherwise the loaded Save is cached until
			// Reload clears it.
			get { return ArenaSession.Current != null ? ArenaSession.Current.Save : _current ?? (_current = Load()); }
		}

		public bool IsLocal
		{
			get { return _isLocal; }
		}

		public string DataId
		{
			get
			{
				if (_productId != 0)
				{
					return BaseId + _productId;
				}

				return BaseId;
			}
		}

		public bool HasSlot
		{
			get { return true; }
		}

		public Player Player
		{
			get { return _player; }
		}

		public Progress Progress
		{
			get { return _progress; }
		}

		public Variables Variables
		{
			get { return _variables; }
		}

		public WorldMap WorldMap
		{
			get { return _worldMap; }
		}

		/// <summary>
		/// Only drops the cache; the next access to Current reads storage again.
		/// </summary>
		public static void Reload()
		{
			_current = null;
		}

		/// <summary>
		/// Reads the slot key directly, for example "1-Save2" for slot 1 of product 2. The Save is
		/// built as local, so Store on it is never queued.
		/// </summary>
		public static Save PeekSaveAtSlot(int slot)
		{
			JValue data = SaveManager.current.Load(SaveManager.MakeSlotName(Id, slot));
			if (data == null)
			{
				return null;
			}

			Save save = new Save(true, 0, 0);
			save.FromElementary(data);
			return save;
		}

		public JValue ToElementary()
		{
			// AddElementary skips null parts. Variables and WorldMap return null until they are
			// touched or loaded, so their keys can be absent.
			JObject data = null;

			AddElementary(ref data, "player", _player.ToElementary());
			AddElementary(ref data, "progress", _progress.ToElementary());
			AddElementary(ref data, "variables", _variables.ToElementary());
			AddElementary(ref data, "worldMap", _worldMap.ToElementary());

			return data;
		}

		public void FromElementary(JValue data)
		{
			_player.FromElementary(data.Value("player"));
			_progress.FromElementary(data.Value("progress"));
			_variables.FromElementary(data.Value("variables"));
			_worldMap.FromElementary(data.Value("worldMap"));
		}

		/// <summary>
		/// Queues only; SaveManager writes queued data in its next LateUpdate.
		/// </summary>
		public void Store()
		{
			SaveManager.current.Save(this);
		}

		private void AddElementary(ref JObject data, string key, JValue value)
		{
			if (value == null)
			{
				return;
			}

			if (data == null)
			{
				data = new JObject(4);
			}

			data[key] = value;
		}

		/// <summary>
		/// Registers the Save as a slot so that ReloadSlotData can refresh it, then loads it from
		/// the key for currentSlot.
		/// </summary>
		private static Save Load()
		{
			Save save = new Save(false, 0, 0);
			SaveManager.current.AddSlot(save);
			SaveManager.current.Load(save);
			return save;
		}
	}
}
