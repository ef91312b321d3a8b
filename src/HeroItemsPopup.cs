/*
 * Provides two popups that list the player's items for one equipment slot and let the player
 * equip, unequip or sell them. HeroItemsPopup puts at most one item in each fixed container, and
 * after a sale re-packs the remaining views by height. ExtendedItemsPopup builds a view for every
 * matching item and scrolls a window of containers over them with up and down buttons. Both track
 * _acceptedItem, the single highlighted equipped view. A sale asks for confirmation, removes the
 * player item, pays the sell price and clears the equipped item if it was the one sold.
 * Configuring clears the new flag on the listed items.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PPTech;
using Braveland.GameData;

public class ExtendedItemsPopup : HeroItemsPopup
{
	public Transform itemsParent;

	public PPButtonBase upButton;

	public PPButtonBase downButton;

	/// <summary>
	/// Index of the item shown in container 0; OrganizeItems clamps it.
	/// </summary>
	protected int _startIndex;

	protected override void OnConfigure()
	{
		var player = Save.Current.Player;
		var equippedItem = player.GetEquippedItem(slot);
		_items = new List<HeroItemsPopupItem>(player.Items.Count);

		for (int itemIndex = 0; itemIndex < player.Items.Count; itemIndex++)
		{
			PlayerItem pi = player.Items[itemIndex];

			if ((pi == null) || (pi.Item == null) || (pi.Item.slot != slot))
				continue;

			// Starts under itemsParent until OrganizeItems moves it into a container.
			var item = Instantiate(itemPrototype);
			item.transform.parent = itemsParent;
			item.opacityController.opacityController = opacityController;
			item.Configure(pi.Item, pi.IsNew);

			// Only one view stays highlighted; a previous one is un-highlighted first.
			if (pi.Item == equippedItem)
			{
				if (_acceptedItem != null)
					_acceptedItem.Accept(false);
				
				_acceptedItem = item;
				_acceptedItem.Accept(true);
			}

			item.itemButton.Tap = OnItemTap;
			item.sellButton.Tap = OnItemSell;
			item.gameObject.SetActive(true);

			this._items.Add(item);
			// The new flag is cleared only after Configure has received it.
			pi.IsNew = false;
		}

		OrganizeItems();

	}

	protected void OrganizeItems()
	{
		// Example: 7 items and 4 containers give a range of 3, so _startIndex is clamped to 0 to
		// 3. At 2, items 2 to 5 fill containers 0 to 3, and the rest go to itemsParent at opacity
		// 0. Up is enabled above 0 and down below 3.
		var scrollableRange = Mathf.Max(0, this._items.Count - this.itemContainers.Length);
		this._startIndex = Mathf.Clamp(this._startIndex, 0, scrollableRange);

		this.upButton.IsEnabled = this._startIndex > 0;
		this.downButton.IsEnabled = this._startIndex < scrollableRange;

		for (int i = 0; i < this._items.Count; ++i)
		{
			var item = this._items[i];
			int containerIdx = i - this._startIndex;

			if (containerIdx >= 0 && containerIdx < this.itemContainers.Length)
			{
				item.transform.parent = this.itemContainers[containerIdx];
				item.transform.localPosition = Vector3.zero;
				item.opacityController.opacity = 1.0f;
			}
			else
			{
				item.transform.parent = this.itemsParent;
				item.opacityController.opacity = 0.0f;
			}
		}
	}

	protected override void OnOpen()
	{
		this.okButton.Tap = this.Close;

		this.upButton.Tap = OnScrollTap;
		this.downButton.Tap = OnScrollTap;
	}

	private void OnScrollTap(PPButtonBase button)
	{
		// Each button's Index is added as the scroll step; OrganizeItems clamps the result.
		this._startIndex += button.Index;
		OrganizeItems();
	}

	private void OnItemTap(PPButtonBase button)
	{
		var item = (HeroItemsPopupItem)button.ComponentReference;

		// Tapping the equipped item again unequips it.
		if (_acceptedItem == item)
		{
			_acceptedItem.Accept(false);
			_acceptedItem = null;
			Save.Current.Player.SetEquippedItem(slot, null);
			return;
		}

		// Below the item's minimum level, only an alert is shown and nothing changes.
		if (Save.Current.Player.Level < item.item.minLevel)
		{
			AlertPopup.Create(transform.position.z - 5, Localization.GetMessageFormat("Hero.MinLevelAlert", item.item.minLevel.ToString()));
			return;
		}

		if (_acceptedItem != null)
			_acceptedItem.Accept(false);
		
		_acceptedItem = item;
		_acceptedItem.Accept(true);
		Save.Current.Player.SetEquippedItem(slot, item.item);
	}

	private void OnItemSell(PPButtonBase button)
	{
		var item = (HeroItemsPopupItem)button.ComponentReference;

		base.StartCoroutine("SellItem", item);
	}

	private IEnumerator SellItem(HeroItemsPopupItem item)
	{
		var popup = PromptPopup.Create(transform.position.z - 5, Localization.GetMessage("Hero.SellPrompt"));
		bool yes = false;

		// Leaves the loop on the answer; only "yes" sells.
		while (true)
		{
			if (popup.currentEvent == "yes")
			{
				yes = true;
				break;
			}
			if (popup.currentEvent == "no")
				break;

			yield return null;
		}

		if (!yes)
			yield break;

		var player = Save.Current.Player;
		var sold = false;

		// Searches from the end and removes only the first match found. If no player item matches,
		// nothing is sold and no gold is paid.
		for (int i = player.Items.Count - 1; i >= 0; --i)
			if (player.Items[i].Item == item.item)
			{
				player.Items.RemoveAt(i);
				sold = true;
				break;
			}

		if (!sold)
			yield break;

		if (_acceptedItem == item)
		{
			_acceptedItem = null;
			Save.Current.Player.SetEquippedItem(slot, null);
		}

		Save.Current.Player.AddGold(item.sellPrice);

		// The sold view is removed and the layout redone, which shifts later items up.
		this._items.Remove(item);
		Destroy(item.gameObject);
		OrganizeItems();
	}
}

public class HeroItemsPopup : Popup
{
	public HeroItemsPopupItem itemPrototype;
	public Transform[] itemContainers;
	public PPButtonBase okButton;

	[NonSerialized]
	public PlayerItemSlot slot = PlayerItemSlot.Weapon;

	protected HeroItemsPopupItem _acceptedItem;
	protected List<HeroItemsPopupItem> _items;

	protected override void OnConfigure()
	{
		var player = Save.Current.Player;
		var equippedItem = player.GetEquippedItem(slot);
		_items = new List<HeroItemsPopupItem>(Mathf.Min(player.Items.Count, itemContainers.Length));

		// containerIndex advances only for matching items, and the loop stops once the containers
		// are full. Example: 3 containers and 5 matching items show the first 3.
		for (int itemIndex = 0, containerIndex = 0; containerIndex < itemContainers.Length && itemIndex < player.Items.Count; ++itemIndex)
		{
			PlayerItem pi = player.Items[itemIndex];

			if ((pi == null) || (pi.Item == null) || (pi.Item.slot != slot))
				continue;

			var item = Instantiate(itemPrototype, itemContainers[containerIndex].position, Quaternion.identity);
			item.transform.parent = itemContainers[containerIndex];
			item.opacityController.opacityController = opacityController;
			item.Configure(pi.Item, pi.IsNew);

			if (pi.Item == equippedItem)
			{
				if (_acceptedItem != null)
					_acceptedItem.Accept(false);
				
				_acceptedItem = item;
				_acceptedItem.Accept(true);
			}

			item.itemButton.Tap = OnItemTap;
			item.sellButton.Tap = OnItemSell;
			item.gameObject.SetActive(true);

			this._items.Add(item);
			pi.IsNew = false;
			containerIndex++;
		}
	}

	protected override void OnOpen()
	{
		this.okButton.Tap = this.Close;
	}

	private void OnItemTap(PPButtonBase button)
	{
		var item = (HeroItemsPopupItem)button.ComponentReference;

		if (_acceptedItem == item)
		{
			_acceptedItem.Accept(false);
			_acceptedItem = null;
			Save.Current.Player.SetEquippedItem(slot, null);
			return;
		}

		if (Save.Current.Player.Level < item.item.minLevel)
		{
			AlertPopup.Create(transform.position.z - 5, Localization.GetMessageFormat("Hero.MinLevelAlert", item.item.minLevel.ToString()));
			return;
		}

		if (_acceptedItem != null)
			_acceptedItem.Accept(false);
		
		_acceptedItem = item;
		_acceptedItem.Accept(true);
		Save.Current.Player.SetEquippedItem(slot, item.item);
	}

	private void OnItemSell(PPButtonBase button)
	{
		var item = (HeroItemsPopupItem)button.ComponentReference;

		base.StartCoroutine("SellItem", item);
	}

	private IEnumerator SellItem(HeroItemsPopupItem item)
	{
		var popup = PromptPopup.Create(transform.position.z - 5, Localization.GetMessage("Hero.SellPrompt"));
		bool yes = false;

		while (true)
		{
			if (popup.currentEvent == "yes")
			{
				yes = true;
				break;
			}
			if (popup.currentEvent == "no")
				break;

			yield return null;
		}

		if (!yes)
			yield break;

		var player = Save.Current.Player;
		var sold = false;

		for (int i = player.Items.Count - 1; i >= 0; --i)
			if (player.Items[i].Item == item.item)
			{
				player.Items.RemoveAt(i);
				sold = true;
				break;
			}

		if (!sold)
			yield break;

		if (_acceptedItem == item)
		{
			_acceptedItem = null;
			Save.Current.Player.SetEquippedItem(this.slot, null);
		}

		Save.Current.Player.AddGold(item.sellPrice);

		// Collects the views still in containers, leaving out the sold one.
		var items = new List<HeroItemsPopupItem>(itemContainers.Length);

		for (int i = 0; i < this.itemContainers.Length; ++i)
		{
			var it = itemContainers[i].GetComponentInChildren<HeroItemsPopupItem>();

			if ((it != null) && (it != item))
				items.Add(it);
		}

		// Sorts by descending world y, so the highest view comes first and fills container 0,
		// closing the gap left by the sale.
		items.Sort(delegate(HeroItemsPopupItem a, HeroItemsPopupItem b) {
			var ay = a.transform.position.y;
			var by = b.transform.position.y;
			if (by > ay)
				return 1;

			if (ay > by)
				return -1;

			return 0;
		});

		var containerIndex = 0;

		for (int i = 0; i < items.Count; ++i)
		{
			var it = items[i];
			var t = it.transform;
			t.parent = itemContainers[containerIndex];
			t.localPosition = Vector3.zero;
			containerIndex++;
		}

		// The sold view is destroyed after its container has been skipped.
		Destroy(item.gameObject);
	}
}
