/*
 * Writes each reported survival or dungeon event as one Debug.Log line: "Statistics:", then the
 * event name, then its numbers as name=value pairs; nothing is stored between calls, so they may
 * come in any order.
 */
using UnityEngine;

/// <summary>
/// Analytics stand-in: each event is written as one log line with its values.
/// </summary>
public class StatisticsManager : GlobalSingletonBehaviour<StatisticsManager>
{
	public void LogSurvivalOpen()
	{
		Debug.Log("Statistics: SurvivalOpen");
	}

	public void LogSurvivalStart()
	{
		Debug.Log("Statistics: SurvivalStart");
	}

	public void LogSurvivalWave(int wave, int score)
	{
		// Wave 3 with score 1200 logs "Statistics: SurvivalWave wave=3 score=1200".
		Debug.Log("Statistics: SurvivalWave wave=" + wave + " score=" + score);
	}

	public void LogSurvivalFinish(int rank, int score)
	{
		Debug.Log("Statistics: SurvivalFinish rank=" + rank + " score=" + score);
	}

	public void LogDungeonEnter(int difficulty, int dungeonIndex)
	{
		Debug.Log("Statistics: DungeonEnter difficulty=" + difficulty + " dungeon=" + dungeonIndex);
	}

	public void LogDungeonWin(int difficulty, int dungeonIndex)
	{
		Debug.Log("Statistics: DungeonWin difficulty=" + difficulty + " dungeon=" + dungeonIndex);
	}
}
