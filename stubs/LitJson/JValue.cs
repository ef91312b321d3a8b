// Stand-in for the JSON tree's value node: a number, bool or string, and the base of JObject and JArray.
// JSON text is read and written through the LitJson package (JsonReader, JsonWriter).
namespace LitJson
{
	public class JValue
	{
		/// <summary>int, long, double, bool or string; null for objects and arrays.</summary>
		internal readonly object _value;

		protected JValue()
		{
		}

		internal JValue(object value)
		{
			_value = value;
		}

		public static implicit operator JValue(int value)
		{
			return new JValue(value);
		}

		public static implicit operator JValue(bool value)
		{
			return new JValue(value);
		}

		public static implicit operator JValue(string value)
		{
			return JString.String(value);
		}

		/// <summary>Parses JSON text; empty text or a JSON null gives null, as do null members and elements.</summary>
		public static JValue Parse(string json)
		{
			if (json == null || json.Trim() == "null")
			{
				return null;
			}
			JsonReader reader = new JsonReader(json);
			return reader.Read() ? Read(reader) : null;
		}

		/// <summary>Writes a tree (null gives "null") as JSON text.</summary>
		public static string ToJson(JValue value)
		{
			if (value == null)
			{
				return "null";
			}
			JsonWriter writer = new JsonWriter();
			Write(writer, value);
			return writer.ToString();
		}

		static JValue Read(JsonReader reader)
		{
			switch (reader.Token)
			{
				case JsonToken.ObjectStart:
					JObject o = new JObject();
					while (reader.Read() && reader.Token == JsonToken.PropertyName)
					{
						string key = (string)reader.Value;
						reader.Read();
						o[key] = Read(reader);
					}
					return o;
				case JsonToken.ArrayStart:
					JArray a = new JArray();
					while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
					{
						a.Add(Read(reader));
					}
					return a;
				case JsonToken.Null:
					return null;
				case JsonToken.String:
					return JString.String((string)reader.Value);
				default:
					return new JValue(reader.Value);
			}
		}

		internal static void Write(JsonWriter writer, JValue value)
		{
			if (value == null)
			{
				writer.Write((string)null);
			}
			else
			{
				value.WriteTo(writer);
			}
		}

		internal virtual void WriteTo(JsonWriter writer)
		{
			switch (_value)
			{
				case int i: writer.Write(i); break;
				case long l: writer.Write(l); break;
				case double d: writer.Write(d); break;
				case bool b: writer.Write(b); break;
				default: writer.Write((string)_value); break;
			}
		}
	}

	public class JString : JValue
	{
		JString(string value) : base(value)
		{
		}

		public static JString String(string value)
		{
			return value == null ? null : new JString(value);
		}
	}
}
