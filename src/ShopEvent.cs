/*
 * Runs a shop node that collects its ShopItem children at Awake, indexes them by name and, when
 * fired, opens a shop popup listing the enabled, available items. It also serves the items as
 * their container: it runs their scripts, refreshes the map and gives each item its own config
 * object under "items". The shop counts as auto-activated and shows an accent and the active spot
 * sprite while any item is available and not sold out. It is visible only while both active and
 * holding the hero; while visible, its button is enabled and pulseTransform bobs up and down.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using LitJson;
using PPTech;
using Braveland;
using Braveland.GameData;

public class ShopEvent : NodeEvent, IShopItemsContainer
{
	public float pulsePeriod = 2f;

	public PPButtonBase button;
	public Transform pulseTransform;
	public float pulseDistance = 0f;
	public PPOpacityController accent;

	/// <summary>
	/// Built in Awake; if two items share a name, the later one wins.
	/// </summary>
	public Dictionary<string, ShopItem> items { get; private set; }

	public override bool isAutoActivated
	{
		get
		{
			// Before Awake fills _items, the shop does not auto-activate.
			if (this._items == null)
				return false;

			for (int i = 0; i < this._items.Length; ++i)
				if (this._items[i].isAvailable && !this._items[i].isSoldOut)
					return true;

			return false;
		}
	}

	private ShopItem[] _items = null;
	private bool _active = false;
	private bool _hasHero = false;
	private bool _visible = false;
	private bool _accentVisible = false;
	private Vector3 _position;

	public ShopItem FindItem(string name)
	{
		ShopItem item;

		// Returns null for an unknown name; requires Awake to have built items.
		if (!items.TryGetValue(name, out item))
			return null;

		return item;
	}

	public override IEnumerator Fire()
	{
		// Each listed item is activated before it is added to the popup.
		var shopPopup = Instantiate(node.map.shopPopupPrototype, new Vector3(0, 0, 20), Quaternion.identity);

		foreach (var item in this._items)
		{
			if (!item.isEnabled)
				continue;

			if (!item.isAvailable)
				continue;

			item.Activate();
			shopPopup.items.Add(item);
		}

		shopPopup.gameObject.SetActive(true);

		// Waits until the popup object has been destroyed.
		while (shopPopup)
			yield return null;
	}
		
	public override void Configure(JObject config)
	{
		base.Configure(config);
		var itemConfigs = config.Object("items");

		foreach (var item in this._items)
		{
			// Each item reads its own sub-object, keyed by the item's name.
			var itemConfig = itemConfigs.Object(item.name);
			item.Configure(itemConfig);
		}
	}

	public override void SetActive(bool active)
	{
		_active = active;
		SetVisible(_hasHero && _active);
	}

	public override void SetHasHero(bool hasHero)
	{
		_hasHero = hasHero;
		SetVisible(_hasHero && _active);
	}

	public override string GetSpotSprite()
	{
		bool active = false;

		for (int i = 0; i < this._items.Length; ++i)
			if (this._items[i].isAvailable && !this._items[i].isSoldOut)
			{
				active = true;
				break;
			}

		return active ? "spot_active" : "spot_common";
	}

	protected override void Awake()
	{
		base.Awake();

		if (button != null)
		{
			button.Tap = OnTap;
			button.IsEnabled = _visible;
		}

		// GetComponentsInChildren without arguments skips components on inactive objects.
		_items = GetComponentsInChildren<ShopItem>();
		items = new Dictionary<string, ShopItem>(_items.Length);

		foreach (var item in _items)
		{
			item.shop = this;
			items[item.name] = item;
		}

		if (pulseTransform != null)
		{
			// Rest position: Pulse offsets from it, and SetVisible restores it when the pulse
			// stops.
			_position = pulseTransform.position;
		}

		accent.opacity = 0;
	}

	private void SetVisible(bool visible)
	{
		base.SetActive(visible);
		
		// The accent shows only while the shop is visible and at least one item can be bought;
		// opacity is written only when that changes.
		bool active = visible;

		if (active)
		{
			active = false;

			for (int i = 0; i < this._items.Length; ++i)
				if (this._items[i].isAvailable && !this._items[i].isSoldOut)
				{
					active = true;
					break;
				}
		}

		if (this._accentVisible != active)
		{
			this._accentVisible = active;
			this.accent.opacity = this._accentVisible ? 1 : 0;
		}

		// Everything below runs only on a visibility change, so Pulse is never started twice.
		if (_visible == visible)
			return;

		_visible = visible;

		if (button != null)
		{
			button.IsEnabled = visible;
		}

		if (pulseTransform != null)
		{
			if (visible)
			{
				StartCoroutine("Pulse");
			}
			else
			{
				StopCoroutine("Pulse");
				pulseTransform.position = _position;
			}
		}
	}

	private IEnumerator Pulse()
	{
		float phase = 0.0f;
		Vector3 pos = _position;

		while (true)
		{
			yield return null;

			phase += Time.deltaTime;
			// PingPong makes t rise from 0 to 1 and fall back over 2 * pulsePeriod seconds.
			// Example: period 2 and phase 3 give PingPong 1, so t is 0.5. The y offset below rest
			// is eased up to pulseDistance.
			pos.y = _position.y - Easings.easeInQuad(0, pulseDistance, Mathf.PingPong(phase, pulsePeriod) / pulsePeriod);
			pulseTransform.position = pos;
		}
	}

	private void OnTap(PPButtonBase button)
	{
		// Tapping the button acts as a tap on this node.
		node.map.TapNode(node);
	}

	public YieldInstruction RunScript(string name, ShopItem item)
	{
		return node.map.script.StartCoroutine(name, item);
	}

	public void Refresh()
	{
		this.node.map.Refresh();
	}

	public JObject ResolveConfig(ShopItem item)
	{
		// Returns the writable config object at items/name, the same path Configure reads from.
		return this.configW.EnsureObject("items").EnsureObject(item.name);
	}

	public Popup MakeUnitInfoPopup(CreatureMetadata creatureMetadata)
	{
		return WorldMap.current.MakeUnitShortInfo(creatureMetadata);
	}

	public Popup MakeInfo(string title, string description, string comment, PPSpriteBundle iconSpriteBundle, string iconSprite)
	{
		var popup = WorldMap.current.MakeInfo(title, description, iconSpriteBundle, iconSprite);
		// The comment is set after creation because MakeInfo does not take one.
		popup.comment = comment;
		return popup;
	}
}
