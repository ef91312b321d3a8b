using System;
using Braveland.GameData;
using UnityEngine;

[Serializable]
public struct ItemAttributeBonus
{
	public PlayerAttribute attribute;
	public int value;
}

/// <summary>
/// An equipment prefab; prefabs are registered as resources under the product's path, e.g.
/// "Book 1/Items/WeaponBow". Its ItemEffect components adjust the stacks it affects.
/// </summary>
public class Item : MonoBehaviour
{
	public string className;
	public PlayerItemSlot slot;
	public bool isTopClass;
	public int minLevel;

	/// <summary>
	/// Gold the item is worth; selling it pays a share of this.
	/// </summary>
	public int price;

	/// <summary>
	/// Save-state key set while the item is equipped; blank for none.
	/// </summary>
	public string stateTag;

	public ItemAttributeBonus[] attributeBonuses;

	public static Item Find(string className)
	{
		GameObject prefab = Resources.Load(ProductsManager.CurrentProduct.Path + "Items/" + className) as GameObject;
		return prefab ? prefab.GetComponent<Item>() : null;
	}
}
