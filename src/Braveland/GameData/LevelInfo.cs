namespace Braveland.GameData
{
	/// <summary>
	/// One row of the level table: the total XP that ends the level and the leadership it gives.
	/// </summary>
	public struct LevelInfo
	{
		public int XP;

		public int Leadership;

		public int MonsterPower;
	}
}
