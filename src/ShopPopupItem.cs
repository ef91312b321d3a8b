using UnityEngine;

/// <summary>
/// One item row of the map shop dialog; its buttons refer back to it.
/// </summary>
public class ShopPopupItem : MonoBehaviour
{
	public PPOpacityController opacityController;

	public PPSprite image;

	public PPTextMesh costText;

	public PPTextMesh amountText;

	public PPTextMesh commentText;

	public PPButtonBase buyButton;

	public PPButtonBase hintButton;

	[System.NonSerialized]
	public ShopItem item;
}
