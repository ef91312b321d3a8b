using System.Collections;
using Braveland.GameData;
using LitJson;
using UnityEngine;

/// <summary>
/// An event on a map node, below the node's object. Its record in the save's map data is
/// nodes/node name/events/event name.
/// </summary>
public class NodeEvent : MonoBehaviour
{
	public PPOpacityController visuals;

	public Node node { get; private set; }

	/// <summary>
	/// Set when the event aborts, so the node's remaining events do not run.
	/// </summary>
	public bool stopExecution { get; set; }

	/// <summary>
	/// The stored record; null while nothing was written.
	/// </summary>
	public JObject config
	{
		get { return Save.Current.WorldMap.data.Object("nodes").Object(node.name).Object("events").Object(name); }
	}

	/// <summary>
	/// The stored record, created on demand.
	/// </summary>
	public JObject configW
	{
		get { return Save.Current.WorldMap.data.EnsureObject("nodes").EnsureObject(node.name).EnsureObject("events").EnsureObject(name); }
	}

	/// <summary>
	/// A missing flag reads as enabled.
	/// </summary>
	public bool isEnabled
	{
		get { return config.Bool("enabled", true); }
		set { configW["enabled"] = value; }
	}

	public virtual bool isAutoActivated
	{
		get { return false; }
	}

	/// <summary>
	/// Called once at map start, after Awake, with the stored record (null when there is none).
	/// </summary>
	public virtual void Configure(JObject config)
	{}

	/// <summary>
	/// Shows or hides the event's visuals.
	/// </summary>
	public virtual void SetActive(bool active)
	{
		if (visuals)
		{
			visuals.opacity = active ? 1 : 0;
		}
	}

	public virtual void SetHasHero(bool hasHero)
	{}

	public virtual string GetSpotSprite()
	{
		return "spot_common";
	}

	public virtual IEnumerator Fire()
	{
		return null;
	}

	public virtual IEnumerator ProcessNotification(JValue notification)
	{
		return null;
	}

	protected virtual void Awake()
	{
		for (Transform t = transform; t != null && node == null; t = t.parent)
		{
			node = t.GetComponent<Node>();
		}
	}
}
