using LitJson;
using UnityEngine;

/// <summary>
/// What a shop item needs from the shop that holds it: the map shop event or the arena screen.
/// </summary>
public interface IShopItemsContainer
{
	YieldInstruction RunScript(string name, ShopItem item);

	/// <summary>
	/// Called by items after a purchase.
	/// </summary>
	void Refresh();

	/// <summary>
	/// Writable record that keeps the item's state.
	/// </summary>
	JObject ResolveConfig(ShopItem item);

	Popup MakeUnitInfoPopup(CreatureMetadata creatureMetadata);

	Popup MakeInfo(string title, string description, string comment, PPSpriteBundle iconSpriteBundle, string iconSprite);
}
