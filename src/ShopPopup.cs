using System.Collections;
using System.Collections.Generic;
using Braveland.GameData;
using UnityEngine;

/// <summary>
/// The map shop dialog; ShopEvent adds the items to offer before activating it. Each item gets a
/// row, one below the other; while an item's purchase or hint runs, the other taps are ignored.
/// </summary>
public class ShopPopup : Popup
{
	public ShopPopupItem itemPrototype;

	public PPButtonBase closeButton;

	public PPTextMesh goldText;

	public float itemSpacing = 100;

	private readonly List<ShopPopupItem> _rows = new List<ShopPopupItem>();

	private bool _locked;

	public ShopPopup()
	{
		items = new List<ShopItem>();
	}

	public List<ShopItem> items { get; private set; }

	protected override void OnConfigure()
	{
		for (int i = 0; i < items.Count; i++)
		{
			ShopItem item = items[i];
			ShopPopupItem row = Instantiate(itemPrototype, itemPrototype.transform.position + new Vector3(0, -i * itemSpacing, 0), Quaternion.identity);
			row.transform.parent = transform;
			row.name = item.name;
			row.item = item;
			row.opacityController.opacityController = opacityController;
			row.buyButton.ComponentReference = row;
			row.hintButton.ComponentReference = row;
			ShopItemIconInfo icon = item.GetIcon();
			row.image.ChangeBundle(icon.bundle);
			row.image.Play(icon.sprite);
			row.costText.text = item.GetCost().ToString();
			row.commentText.text = item.GetComment();
			row.hintButton.IsEnabled = item.HasHint();
			row.gameObject.SetActive(true);
			_rows.Add(row);
		}

		RefreshItems();
	}

	protected override void OnOpen()
	{
		closeButton.Tap = Close;
		foreach (ShopPopupItem row in _rows)
		{
			row.buyButton.Tap = OnBuyTap;
			row.hintButton.Tap = OnHintTap;
		}
	}

	/// <summary>
	/// An item can be bought while it is offered, in stock and affordable.
	/// </summary>
	private void RefreshItems()
	{
		int gold = Save.Current.Player.Gold;
		goldText.text = gold.ToString();
		foreach (ShopPopupItem row in _rows)
		{
			row.amountText.text = row.item.hasAmountLabel ? row.item.amount.ToString() : null;
			row.buyButton.IsEnabled = row.item.CanBeBought() && !row.item.isSoldOut && gold >= row.item.GetCost();
		}
	}

	private void OnBuyTap(PPButtonBase button)
	{
		ShopItem item = ((ShopPopupItem)button.ComponentReference).item;
		if (_locked || !Save.Current.Player.SpendGold(item.GetCost()))
		{
			return;
		}

		if (item.amount > 0)
		{
			item.DecreaseAmount(1);
		}

		StartCoroutine(RunItem(item.Buy()));
	}

	private void OnHintTap(PPButtonBase button)
	{
		if (!_locked)
		{
			StartCoroutine(RunItem(((ShopPopupItem)button.ComponentReference).item.ShowHint()));
		}
	}

	private IEnumerator RunItem(IEnumerator routine)
	{
		_locked = true;
		if (routine != null)
		{
			yield return StartCoroutine(routine);
		}

		RefreshItems();
		_locked = false;
	}
}
