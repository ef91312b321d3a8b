using System;
using UnityEngine;

/// <summary>
/// One item row of the hero's items popup; its buttons refer back to it.
/// </summary>
public class HeroItemsPopupItem : MonoBehaviour
{
	public PPOpacityController opacityController;

	public PPButtonBase itemButton;

	public PPButtonBase sellButton;

	public PPButtonBase iconButton;

	public PPSprite itemImage;

	/// <summary>
	/// Shown while the item is equipped.
	/// </summary>
	public PPOpacityController acceptedMark;

	public Item item { get; private set; }

	/// <summary>
	/// Whether the item was new when the row was configured.
	/// </summary>
	public bool isNew { get; private set; }

	/// <summary>
	/// Needs the item's price, which items do not have yet; written by a later issue.
	/// </summary>
	public int sellPrice
	{
		get { throw new NotImplementedException(); }
	}

	public void Configure(Item item, bool isNew)
	{
		this.item = item;
		this.isNew = isNew;
		itemButton.ComponentReference = this;
		sellButton.ComponentReference = this;
	}

	public void Accept(bool accepted)
	{
		acceptedMark.opacity = accepted ? 1 : 0;
	}
}
