/*
 * Keeps world map node state as one nested JObject: nodes, then a node, then its enabled flag, its
 * scripts and its event notifications. The mutators create each missing level with EnsureObject.
 * They work on _data directly, so the data property or FromElementary must run before them to
 * create it.
 */
using LitJson;
using PPTech;
using UnityEngine;

namespace Braveland.GameData
{
	public class WorldMap
	{
		private JObject _data;

		public JObject data
		{
			get { return _data ?? (_data = new JObject()); }
		}

		/// <summary>
		/// An empty node or event is only logged and the append still runs. Data is added to the
		/// "notifications" array under nodes, the node, events and the event.
		/// </summary>
		public void NotifyEvent(string node, string nodeEvent, JValue data)
		{
			if (string.IsNullOrEmpty(node))
			{
				Debug.Log("Finish battle: node is empty");
			}

			if (string.IsNullOrEmpty(nodeEvent))
			{
				Debug.Log("Finish battle: node event is empty");
			}

			_data.EnsureObject("nodes").EnsureObject(node).EnsureObject("events").EnsureObject(nodeEvent).EnsureArray("notifications").Add(data);
		}

		public void SetEnabled(string node, bool value)
		{
			if (string.IsNullOrEmpty(node))
			{
				return;
			}

			_data.EnsureObject("nodes").EnsureObject(node)["enabled"] = (JValue)value;
		}

		public void SetScriptEnabled(string node, string script, bool value)
		{
			if (string.IsNullOrEmpty(node))
			{
				return;
			}
			
			_data.EnsureObject("nodes").EnsureObject(node).EnsureObject("scripts").EnsureObject(script)["enabled"] = (JValue)value;
		}

		public JValue ToElementary()
		{
			return _data;
		}

		public void FromElementary(JValue data)
		{
			_data = data.Object() ?? new JObject();
		}
	}
}
