/*
 * Shows a text message on the map, then disables itself unless stayEnabled is set. It enables the
 * listed nodes and events, skipping null entries, and finally waits for the optional onComplete
 * script.
 */
using UnityEngine;
using System.Collections;
using PPTech;

public class MessageEvent : NodeEvent
{
	public string text;
	[WorldMapEvent(typeof(MessageEvent))]
	public string onComplete = null;

	public bool stayEnabled;
	public Node[] enableNodes;
	public NodeEvent[] enableEvents;

	public override IEnumerator Fire()
	{
		yield return node.map.ShowMessage(text);

		if (!this.stayEnabled)
			this.isEnabled = false;

		if (this.enableNodes != null)
			foreach (var n in this.enableNodes)
			{
				if (n == null)
					continue;

				n.isEnabled = true;
			}

		if (this.enableEvents != null)
			foreach (var e in this.enableEvents)
			{
				if (e == null)
					continue;

				e.isEnabled = true;
			}

		if (!string.IsNullOrEmpty(this.onComplete))
			yield return WorldMap.current.script.StartCoroutine(this.onComplete, this);
	}
}
