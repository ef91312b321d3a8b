namespace Braveland.GameData
{
	/// <summary>
	/// Saves key equipped items by the lower-cased names, so the names are fixed.
	/// </summary>
	public enum PlayerItemSlot
	{
		Helmet,
		Weapon,
		Belt,
		Armor
	}
}
