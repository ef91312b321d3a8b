// Stand-in for the JSON tree's array node: elements kept by reference; null elements stay null.
using System.Collections;
using System.Collections.Generic;

namespace LitJson
{
	public class JArray : JValue, IEnumerable<JValue>
	{
		readonly List<JValue> _items;

		public JArray()
		{
			_items = new List<JValue>();
		}

		public JArray(int capacity)
		{
			_items = new List<JValue>(capacity);
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public JValue this[int index]
		{
			get { return _items[index]; }
			set { _items[index] = value; }
		}

		public void Add(JValue item)
		{
			_items.Add(item);
		}

		public IEnumerator<JValue> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		internal override void WriteTo(JsonWriter writer)
		{
			writer.WriteArrayStart();
			foreach (JValue item in _items)
			{
				Write(writer, item);
			}
			writer.WriteArrayEnd();
		}
	}
}
