// Stand-in for the JSON tree's object node: named members kept by reference, in insertion order.
using System.Collections;
using System.Collections.Generic;

namespace LitJson
{
	public class JObject : JValue, IEnumerable<KeyValuePair<string, JValue>>
	{
		readonly Dictionary<string, JValue> _members;

		public JObject()
		{
			_members = new Dictionary<string, JValue>();
		}

		public JObject(int capacity)
		{
			_members = new Dictionary<string, JValue>(capacity);
		}

		/// <summary>A missing key reads as null.</summary>
		public JValue this[string key]
		{
			get
			{
				JValue value;
				_members.TryGetValue(key, out value);
				return value;
			}
			set { _members[key] = value; }
		}

		public void Add(string key, JValue value)
		{
			_members.Add(key, value);
		}

		public void Remove(string key)
		{
			_members.Remove(key);
		}

		public IEnumerator<KeyValuePair<string, JValue>> GetEnumerator()
		{
			return _members.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		internal override void WriteTo(JsonWriter writer)
		{
			writer.WriteObjectStart();
			foreach (KeyValuePair<string, JValue> member in _members)
			{
				writer.WritePropertyName(member.Key);
				Write(writer, member.Value);
			}
			writer.WriteObjectEnd();
		}
	}
}
