using System.Collections;
using Braveland.GameData;
using LitJson;

/// <summary>
/// Unlocks a creature's special ability: sets the save flag flagName to flagValue. An ability whose
/// flag already holds that value counts as bought.
/// </summary>
public class CreatureAbilityShopItem : ShopItem
{
	[Flag]
	public string flagName;

	public bool flagValue = true;

	public Creature creature;

	public override bool isAvailable
	{
		get { return Save.Current.Variables.Data.Bool(flagName) != flagValue; }
	}

	public override ShopItemIconInfo GetIcon()
	{
		CreatureAction action = creature.specialActions[0];
		return new ShopItemIconInfo(action.iconSpriteBundle, action.iconSprite);
	}

	public override IEnumerator Buy()
	{
		Save.Current.Variables.Data[flagName] = flagValue;
		shop.Refresh();
		return null;
	}

	public override IEnumerator ShowHint()
	{
		CreatureAction action = creature.specialActions[0];
		string path = "Actions." + action.className;
		return WaitFor(shop.MakeInfo(PPTech.Localization.GetMessage(path + ".Title"), PPTech.Localization.GetMessage(path + ".Text"), null, action.iconSpriteBundle, action.iconSprite));
	}
}
