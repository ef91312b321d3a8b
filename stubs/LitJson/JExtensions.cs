// Stand-in for the JSON tree's accessors: extension methods so a null receiver, a missing key or a
// value of another kind gives the default instead of throwing.
using System;
using System.Collections.Generic;

namespace LitJson
{
	public static class JExtensions
	{
		public static JValue Value(this JValue value, string key)
		{
			JObject o = value as JObject;
			return o == null ? null : o[key];
		}

		public static JObject Object(this JValue value)
		{
			return value as JObject;
		}

		public static JObject Object(this JValue value, string key)
		{
			return value.Value(key) as JObject;
		}

		public static JObject Object(this JArray array, int index)
		{
			return array[index] as JObject;
		}

		public static JArray Array(this JValue value, string key)
		{
			return value.Value(key) as JArray;
		}

		public static bool Bool(this JValue value, string key)
		{
			return value.Bool(key, false);
		}

		public static bool Bool(this JValue value, string key, bool defaultValue)
		{
			JValue v = value.Value(key);
			return v != null && v._value is bool ? (bool)v._value : defaultValue;
		}

		public static int Int(this JValue value, string key)
		{
			return ToInt(value.Value(key), 0);
		}

		public static int Int(this JValue value, string key, int defaultValue)
		{
			return ToInt(value.Value(key), defaultValue);
		}

		public static int Int(this JArray array, int index)
		{
			return ToInt(array[index], 0);
		}

		/// <summary>The text of a string value; null for anything else.</summary>
		public static string String(this JValue value)
		{
			return value == null ? null : value._value as string;
		}

		public static string String(this JValue value, string key)
		{
			return value.Value(key).String();
		}

		/// <summary>True for a null receiver, a missing key or a JSON null.</summary>
		public static bool IsNull(this JValue value, string key)
		{
			return value.Value(key) == null;
		}

		public static int Count(this JArray array)
		{
			return array == null ? 0 : array.Count;
		}

		public static JObject EnsureObject(this JObject o, string key)
		{
			JObject result = o[key] as JObject;
			if (result == null)
			{
				o[key] = result = new JObject();
			}
			return result;
		}

		public static JArray EnsureArray(this JObject o, string key)
		{
			JArray result = o[key] as JArray;
			if (result == null)
			{
				o[key] = result = new JArray();
			}
			return result;
		}

		/// <summary>Adds selector(item) for every item, null results included.</summary>
		public static JArray AddArray<T>(this JArray array, IEnumerable<T> items, Func<T, JValue> selector)
		{
			foreach (T item in items)
			{
				array.Add(selector(item));
			}
			return array;
		}

		static int ToInt(JValue v, int defaultValue)
		{
			object x = v == null ? null : v._value;
			return x is int ? (int)x : x is long ? (int)(long)x : x is double ? (int)(double)x : defaultValue;
		}
	}
}
