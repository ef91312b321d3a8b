namespace Braveland.GameData
{
	/// <summary>
	/// Stored as an int; a fresh session has no value and reads 0, the running state, which callers
	/// spell both NotEnded and Progress.
	/// </summary>
	public enum ArenaSessionState
	{
		NotEnded = 0,
		Progress = NotEnded,
		Lost,
		Won
	}
}
