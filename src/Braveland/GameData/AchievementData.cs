namespace Braveland.GameData
{
	/// <summary>
	/// Local progress of one achievement, 0..1; 1 means completed.
	/// </summary>
	public class AchievementData
	{
		public string id;

		public float progress;
	}
}
