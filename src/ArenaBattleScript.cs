/*
 * Handles the end of an arena battle and exit from one. On a loss or an exit, an advanced session
 * records a final score and moves to the finish scene; any other session returns to the main menu
 * with no reward. On a win, each equipped slot is cut down to its surviving creatures and gold is
 * paid. The session then decides whether the whole run is won, which picks the finish scene or the
 * next arena round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braveland.GameData;
using UnityEngine;

public class ArenaBattleScript : Script
{	
	private void OnConfigureBattleResult()
	{
		var battle = BattleScene.current;
		var session = ArenaSession.Current;
		var player = Save.Current.Player;
		
		battle.hideHealing = true;
		BattleResult.isConfigured = true;
		BattleResult.goldMinus = 0;
		if(!BattleResult.win)
		{
			BattleResult.goldPlus = 0;
			BattleResult.xp = 0;
			// An advanced session ends with a final score and moves to the finish screen. Any
			// other session goes back to the main menu.
			if(session.IsAdvanced)
			{
				var score = CalculateScore();
				session.Lose(score);
				BattleScene.current.sceneToReturn = "arena_finish";
			}
			else
			{
				BattleScene.current.sceneToReturn = "mainmenu";
			}
			return;
		}
		
		var army = battle.userPlayer.totalArmy;
		// A slot is matched to non-summoned stacks by original slot index and creature class. left
		// keeps the last live match, capped at the equipped count.
		for(var i = 0; i < player.SlotCount; i++)
		{
			var slotArmy = player.GetEquippedArmy(i);
			if(slotArmy == null)
			{
				continue;
			}
			
			var left = 0;
			for(int j = 0, n = army.Count; j < n; j++)
			{
				var stack = army[j];
				if(!stack.isSummoned && stack.originalIndex == i && stack.creature.metadata.className == slotArmy.Creature.className)
				{
					if(!stack.isDead && stack.count > 0)
					{
						left = Mathf.Min(slotArmy.Count, stack.count);
					}
				}
			}
			
			// A slot with no survivors is emptied, and its army is dropped from the available
			// pool.
			if(left <= 0)
			{
				player.SetEquippedArmy(i, null);
				player.AvailableArmy.Remove(slotArmy);
			}
			else
			{
				slotArmy.Count = left;
			}
		}
		
		// Gold is the enemy side's kill cost scaled by the session gold factor, plus the battle's
		// own reward gold.
		BattleResult.goldPlus = battle.CalculateKillCost(battle.cpuPlayer, session.GoldFactor, 10, 0);
		BattleResult.goldPlus += battle.GetRewardGold();
		if(session.Win(CalculateScore()))
		{
			BattleResult.xp = 0;
			BattleScene.current.sceneToReturn = "arena_finish";
		}
		else
		{
			var xp = player.XP;
			var nextLevelXP = player.LevelTable[player.Level].XP;
			// Example: XP 120 with the next level at 200 gives 80. XP already past that level
			// gives 0.
			BattleResult.xp = Mathf.Max(0, nextLevelXP - xp);
			BattleScene.current.sceneToReturn = "arena";
		}
	}

	private void OnWin()
	{
		var session = ArenaSession.Current;
		StatisticsManager.current.LogSurvivalWave(session.Wave, session.Score);
	}

	private void OnExit()
	{
		var session = ArenaSession.Current;
		if(session.IsAdvanced)
		{
			session.Lose(CalculateScore());
			BattleScene.current.sceneToReturn = "arena_finish";
		}
		else
		{
			BattleScene.current.sceneToReturn = "mainmenu";
		}
	}

	private Int32 CalculateScore()
	{
		var battle = BattleScene.current;
		
		var cpu = battle.CalculateKillCost(battle.cpuPlayer, 0.42f, 1, 0);
		var user = battle.CalculateKillCost(battle.userPlayer, 0.27f, 1, 0);
		
		// Example: an enemy cost of 500 and a user cost of 200 give 300. A negative difference
		// clamps to 0.
		var result = cpu - user;
		result = Mathf.Max(0, result);
		
		return result;
	}
}
