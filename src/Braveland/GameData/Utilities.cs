namespace Braveland.GameData
{
	public static class Utilities
	{
		/// <summary>
		/// Placeholder value for keys whose presence is all that matters.
		/// </summary>
		public static readonly object DummyValue = new object();
	}
}
