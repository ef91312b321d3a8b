using System.Collections;
using Braveland.GameData;
using LitJson;
using PPTech;
using UnityEngine;

/// <summary>
/// The scene's world map: its nodes, the hero walking between them and the events on the nodes.
/// The hero's node and the one he came from are kept in the save's map data as "hero" and "from".
/// </summary>
public class WorldMap : MonoBehaviour
{
	/// <summary>
	/// The hero on the map.
	/// </summary>
	public class Hero : MonoBehaviour
	{
		public Node node;
	}

	/// <summary>
	/// Runs the coroutines that events name (onSelect, onComplete, item scripts), passing the event.
	/// </summary>
	public MonoBehaviour script;

	public Hero hero;

	public PPButtonBase heroMenuButton;

	public HeroPopup heroPopupPrototype;

	public ShopPopup shopPopupPrototype;

	public UnitInfoShortPopup unitInfoShortPopupPrototype;

	public InfoPopup infoPopupPrototype;

	public static WorldMap current { get; private set; }

	/// <summary>
	/// Resumes once the player has tapped a node, with tappedNode set.
	/// </summary>
	public static YieldInstruction WaitForNodeTap
	{
		get { return current.StartCoroutine(current.WaitTap()); }
	}

	public Node tappedNode { get; private set; }

	/// <summary>
	/// Where the hero goes once the running event has finished.
	/// </summary>
	public Node gotoNode { get; set; }

	private const float WalkTime = 0.5f;

	private Node[] _nodes;

	private bool _controlsEnabled = true;

	private bool _busy;

	private bool _waitingTap;

	/// <summary>
	/// Shows each node's state: its button on while enabled, its spot sprite from its first active
	/// event; and each event whether it is active and whether the hero stands on its node.
	/// </summary>
	public void Refresh()
	{
		foreach (Node n in _nodes)
		{
			string sprite = null;
			foreach (NodeEvent ev in n.GetComponentsInChildren<NodeEvent>())
			{
				bool active = n.isEnabled && ev.isEnabled;
				ev.SetActive(active);
				ev.SetHasHero(hero.node == n);
				if (active && sprite == null)
				{
					sprite = ev.GetSpotSprite();
				}
			}

			n.button.IsEnabled = n.isEnabled;
			n.spot.Play(sprite ?? "spot_common");
		}
	}

	/// <summary>
	/// Moves the hero back to the node he came from.
	/// </summary>
	public void StepBack()
	{
		Node from = FindNode(Save.Current.WorldMap.data.String("from"));
		if (from != null)
		{
			PlaceHero(from, hero.node);
		}
	}

	/// <summary>
	/// Same as the player tapping the node.
	/// </summary>
	public void TapNode(Node node)
	{
		if (_waitingTap)
		{
			tappedNode = node;
			_waitingTap = false;
		}
		else if (_controlsEnabled && !_busy && (node == hero.node || node.isEnabled && IsLinked(node)))
		{
			StartCoroutine(Visit(node));
		}
	}

	/// <summary>
	/// Completes once the player has dismissed the message.
	/// </summary>
	public YieldInstruction ShowMessage(string text)
	{
		return StartCoroutine(WaitForPopup(AlertPopup.Create(20, Localization.GetMessage(text))));
	}

	public Popup MakeUnitShortInfo(CreatureMetadata creature)
	{
		UnitInfoShortPopup popup = Instantiate(unitInfoShortPopupPrototype, new Vector3(0, 0, 10), Quaternion.identity);
		popup.creature = creature;
		popup.gameObject.SetActive(true);
		return popup;
	}

	public InfoPopup MakeInfo(string title, string description, PPSpriteBundle iconSpriteBundle, string iconSprite)
	{
		return InfoPopup.Show(infoPopupPrototype, title, description, iconSpriteBundle, iconSprite);
	}

	/// <summary>
	/// Turns node taps, camera moves and the hero menu on or off.
	/// </summary>
	protected void EnableMapControls(bool enabled)
	{
		_controlsEnabled = enabled;
		heroMenuButton.ShouldReceiveInput = enabled;
		foreach (Node n in _nodes)
		{
			n.button.ShouldReceiveInput = enabled;
		}
	}

	/// <summary>
	/// Runs after each event has fired; the map waits for it.
	/// </summary>
	protected virtual IEnumerator OnAfterFireEvent(NodeEvent nodeEvent)
	{
		yield break;
	}

	/// <summary>
	/// Runs after the stored notifications were processed at map start; the map waits for it.
	/// </summary>
	protected virtual IEnumerator OnAfterNotifyEvents()
	{
		yield break;
	}

	private void Awake()
	{
		current = this;
		_nodes = GetComponentsInChildren<Node>();
		foreach (Node n in _nodes)
		{
			n.button.Tap = b => TapNode(n);
		}

		heroMenuButton.Tap = OnHeroMenuTap;
	}

	/// <summary>
	/// Gives every event its stored record, processes the battle results noted for the events, and
	/// lets an auto-activated event on the hero's node take up again.
	/// </summary>
	private IEnumerator Start()
	{
		_busy = true;
		Loader loader = Loader.FinishLoading();
		JObject data = Save.Current.WorldMap.data;
		PlaceHero(FindNode(data.String("hero")) ?? hero.node, FindNode(data.String("from")));
		NodeEvent[] events = GetComponentsInChildren<NodeEvent>();
		foreach (NodeEvent ev in events)
		{
			ev.Configure(ev.config);
		}

		Refresh();
		yield return loader.Hide();
		foreach (NodeEvent ev in events)
		{
			JArray notifications = ev.config.Array("notifications");
			if (notifications != null)
			{
				ev.configW.Remove("notifications");
				foreach (JValue notification in notifications)
				{
					yield return Run(ev.ProcessNotification(notification));
				}
			}
		}

		yield return Run(OnAfterNotifyEvents());
		Refresh();
		Save.Current.Store();
		yield return StartCoroutine(FireEvents(hero.node, true));
		yield return StartCoroutine(Visit(gotoNode));
	}

	private Node FindNode(string nodeName)
	{
		return System.Array.Find(_nodes, n => n.name == nodeName);
	}

	private bool IsLinked(Node node)
	{
		return System.Array.IndexOf(node.links, hero.node) >= 0 || System.Array.IndexOf(hero.node.links, node) >= 0;
	}

	private void PlaceHero(Node node, Node from)
	{
		hero.node = node;
		hero.transform.parent = node.transform;
		hero.transform.position = node.transform.position;
		Save.Current.WorldMap.data["hero"] = node.name;
		Save.Current.WorldMap.data["from"] = from != null ? from.name : null;
	}

	/// <summary>
	/// Walks the hero to the node unless he stands there, runs its events, then goes on to gotoNode.
	/// </summary>
	private IEnumerator Visit(Node node)
	{
		while (node != null)
		{
			_busy = true;
			Vector3 start = hero.transform.position;
			for (float time = 0; node != hero.node && time < WalkTime; time += Time.deltaTime)
			{
				hero.transform.position = start + time / WalkTime * (node.transform.position - start);
				yield return null;
			}

			if (node != hero.node)
			{
				PlaceHero(node, hero.node);
			}

			Refresh();
			Save.Current.Store();
			gotoNode = null;
			yield return StartCoroutine(FireEvents(node, false));
			node = gotoNode;
			gotoNode = null;
		}

		_busy = false;
	}

	/// <summary>
	/// Fires the node's enabled events in order (only the auto-activated ones when asked); an event
	/// that sets stopExecution ends the rest.
	/// </summary>
	private IEnumerator FireEvents(Node node, bool autoOnly)
	{
		foreach (NodeEvent ev in node.GetComponentsInChildren<NodeEvent>())
		{
			if (!ev.isEnabled || autoOnly && !ev.isAutoActivated)
			{
				continue;
			}

			ev.stopExecution = false;
			yield return Run(ev.Fire());
			yield return Run(OnAfterFireEvent(ev));
			Refresh();
			Save.Current.Store();
			if (ev.stopExecution)
			{
				break;
			}
		}
	}

	private IEnumerator WaitTap()
	{
		tappedNode = null;
		_waitingTap = true;
		while (_waitingTap)
		{
			yield return null;
		}
	}

	private IEnumerator WaitForPopup(Popup popup)
	{
		while (popup)
		{
			yield return null;
		}
	}

	private YieldInstruction Run(IEnumerator routine)
	{
		return routine != null ? StartCoroutine(routine) : null;
	}

	private void OnHeroMenuTap(PPButtonBase button)
	{
		if (_controlsEnabled && !_busy)
		{
			HeroPopup popup = Instantiate(heroPopupPrototype, new Vector3(0.0f, 0.0f, 20.0f), Quaternion.identity);
			popup.gameObject.SetActive(true);
		}
	}

	private void OnDestroy()
	{
		if (current == this)
		{
			current = null;
		}
	}
}
