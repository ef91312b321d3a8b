namespace Braveland.GameData
{
	/// <summary>
	/// A point of the extra army factor curve, see DifficultyInfo.GetArmyExtraFactorForLeadership.
	/// </summary>
	public struct DifficultyExtraInfo
	{
		public int leadership;

		public float extra;
	}
}
