/*
 * Holds five integer player attributes indexed by PlayerAttribute, sets IsDirty on every change,
 * and converts them to and from a JSON object keyed by each enum name in lowercase.
 */
using LitJson;
using System;

namespace Braveland.GameData
{
	public class PlayerAttributes
	{
		public bool IsDirty = true;

		private int[] attrs = new int[5];

		public PlayerAttributes(Player owner) {}
	
		public int this[PlayerAttribute attr]
		{
			get { return attrs[(int)attr]; }
			set { attrs[(int)attr] = value; IsDirty = true; }
		}

		/// <summary>
		/// Out-of-range indices read as 0 and writes to them are ignored, unlike the enum indexer,
		/// which indexes the array directly.
		/// </summary>
		public int this[int i]
		{
			get { 
				if (i < 0 || i >= attrs.Length) {
					return 0;
				}
				return attrs[i];
			}
			set { 
				if (i < 0 || i >= attrs.Length) {
					return;
				}
				attrs[i] = value; 
				IsDirty = true;
			}
		}

		public JValue ToElementary()
		{
			var data = new JObject();
			foreach (PlayerAttribute attr in Enum.GetValues(typeof(PlayerAttribute))) {
				data[attr.ToString().ToLowerInvariant()] = attrs[(int)attr];
			}
			return data;
		}

		public void FromElementary(JValue data)
		{
			foreach (PlayerAttribute attr in Enum.GetValues(typeof(PlayerAttribute))) {
				attrs[(int)attr] = data.Int(attr.ToString().ToLowerInvariant());
			}
			IsDirty = true;
		}

		public void Clear()
		{
			foreach (PlayerAttribute attr in Enum.GetValues(typeof(PlayerAttribute))) {
				attrs[(int)attr] = 0;
			}
			IsDirty = true;
		}
	}
}
