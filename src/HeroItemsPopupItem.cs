using Braveland.GameData;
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

	/// <summary>
	/// Shown while the item is new.
	/// </summary>
	public PPOpacityController newMark;

	/// <summary>
	/// Rows for the item's attribute bonuses; rows beyond them are hidden.
	/// </summary>
	public HeroItemsPopupAttribute[] attributes = new HeroItemsPopupAttribute[0];

	public Item item { get; private set; }

	/// <summary>
	/// Whether the item was new when the row was configured.
	/// </summary>
	public bool isNew { get; private set; }

	public int sellPrice
	{
		get { return (int)(item.price * Save.Current.Player.ItemsSellFactor); }
	}

	public void Configure(Item item, bool isNew)
	{
		this.item = item;
		this.isNew = isNew;
		itemButton.ComponentReference = this;
		sellButton.ComponentReference = this;
		itemImage.Play(item.className);
		newMark.opacity = isNew ? 1 : 0;
		for (int i = 0; i < attributes.Length; i++)
		{
			bool shown = item.attributeBonuses != null && i < item.attributeBonuses.Length;
			attributes[i].gameObject.SetActive(shown);
			if (shown)
			{
				ItemAttributeBonus bonus = item.attributeBonuses[i];
				attributes[i].Configure(Tables.Attributes[(int)bonus.attribute].Icon, "+" + bonus.value);
			}
		}
	}

	public void Accept(bool accepted)
	{
		acceptedMark.opacity = accepted ? 1 : 0;
	}
}
