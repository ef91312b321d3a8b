using System.Collections;
using Braveland.GameData;
using PPTech;

/// <summary>
/// Sells units of a creature; the arena sets startAmount to the units that fit the budget.
/// </summary>
public class CreatureShopItem : ShopItem
{
	public CreatureMetadata creature;

	public override bool hasAmountLabel
	{
		get { return true; }
	}

	public override string GetComment()
	{
		return creature.title.IfWhiteSpace(creature.className);
	}

	public override ShopItemIconInfo GetIcon()
	{
		return new ShopItemIconInfo(creature.iconSpriteBundle, creature.iconSprite);
	}

	public override IEnumerator Buy()
	{
		Save.Current.Player.AddCreatures(creature, 1);
		shop.Refresh();
		return null;
	}

	public override IEnumerator ShowHint()
	{
		return WaitFor(shop.MakeUnitInfoPopup(creature));
	}
}
