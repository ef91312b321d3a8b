namespace Braveland.GameData
{
	/// <summary>
	/// Values index Tables.Attributes, so the order is fixed.
	/// </summary>
	public enum PlayerAttribute
	{
		Leadership = 0,
		Attack = 1,
		Endurance = 2,
		Spirit = 3,
		Knowledge = 4
	}
}
