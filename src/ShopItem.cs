using System;
using System.Collections;
using LitJson;
using UnityEngine;

/// <summary>
/// Something a shop sells, one unit per purchase at GetCost() gold. amount is the stock left; it
/// starts at startAmount and, on the map, is kept in the item's record.
/// </summary>
public abstract class ShopItem : MonoBehaviour
{
	public int cost;

	public int startAmount = 1;

	public bool isEnabled = true;

	public PPSpriteBundle iconBundle;

	public string iconSprite;

	[NonSerialized]
	public IShopItemsContainer shop;

	private bool _amountSet;

	private int _amount;

	public int amount
	{
		get { return _amountSet ? _amount : startAmount; }
	}

	public virtual bool hasAmountLabel
	{
		get { return false; }
	}

	public virtual bool isAvailable
	{
		get { return true; }
	}

	public bool isSoldOut
	{
		get { return amount == 0; }
	}

	/// <summary>
	/// Restores the stock from the item's record; a missing record keeps startAmount.
	/// </summary>
	public void Configure(JObject config)
	{
		_amount = config.Int("amount", startAmount);
		_amountSet = true;
	}

	/// <summary>
	/// Called just before a map shop shows the item; nothing needs preparing.
	/// </summary>
	public void Activate()
	{}

	public bool HasHint()
	{
		return true;
	}

	public virtual string GetComment()
	{
		return null;
	}

	public int GetCost()
	{
		return cost;
	}

	public bool CanBeBought()
	{
		return isAvailable;
	}

	public virtual ShopItemIconInfo GetIcon()
	{
		return new ShopItemIconInfo(iconBundle, iconSprite);
	}

	public void DecreaseAmount(int count)
	{
		_amount = amount - count;
		_amountSet = true;
		shop.ResolveConfig(this)["amount"] = _amount;
	}

	/// <summary>
	/// Gives the bought unit to the player, then lets the shop refresh.
	/// </summary>
	public abstract IEnumerator Buy();

	/// <summary>
	/// Shows the item's info and waits until it is closed.
	/// </summary>
	public abstract IEnumerator ShowHint();

	protected IEnumerator WaitFor(Popup popup)
	{
		while (popup)
		{
			yield return null;
		}
	}
}
