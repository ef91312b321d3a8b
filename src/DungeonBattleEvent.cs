/*
 * Runs a dungeon battle from a world-map node. It asks the player to enter, turns them back when
 * the dungeon is exhausted, and otherwise picks a random enemy set for the player's level into the
 * shared DungeonSession. After a win it records the set used and the entry count in the event's
 * config. Exhaustion comes from the player's dungeon table in two forms: a once-per-battle flag
 * checked against a save variable, and an entry limit compared with the stored count. Fire and
 * RefreshIcon each recompute that test, and ProcessNotification updates the values it reads. The
 * icon fades out while the dungeon is exhausted and is refreshed when the player's level changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PPTech;
using LitJson;
using Braveland.GameData;
using Braveland;

public class DungeonBattleEvent : BattleEvent
{
	private const string EnterCountKey = "enterCount";

	public int dungeonIndex = 0;
	public string welcomePrompt;

	private PPOpacityController _battleIconOpacity;

	public DungeonBattleEvent()
	{
		// Turns off the inherited difficulty prompt; Fire shows its own entry prompt instead.
		_promptIfDifficult = false;
	}

	protected override bool shouldResetEvents
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Chooses the level entry that matches the player's level and a random unit set within it,
	/// avoiding the set from the last win when there is more than one set. It writes the set index,
	/// the resolved army and the leadership bounds into DungeonSession.
	/// </summary>
	public static void ConfigureDungeonBattle(int dungeonIndex, JValue config)
	{
		DungeonInfo[] dungeonTable = Save.Current.Player.DungeonTable;
		int levelIndex = dungeonTable[dungeonIndex].GetDungeonForLevel(Save.Current.Player.Level);
		string[][] sets = dungeonTable[dungeonIndex].Levels[levelIndex].Units;
		
		DungeonSession.dungeonIndex = dungeonIndex;

		int max = sets.Length;
		int skip = config.Int("lastSetIndex", -1);

		// Example: with 4 sets and lastSetIndex 2, Range(0, 3) yields 0 to 2, and a 2 is shifted
		// to 3, so the picks are 0, 1 or 3. With one set, no stored index (-1) or an out-of-range
		// index, any set may come up.
		if (max > 1 && skip >= 0 && skip < max)
		{
			DungeonSession.setIndex = UnityEngine.Random.Range(0, max - 1);

			if (DungeonSession.setIndex >= skip)
			{
				DungeonSession.setIndex++;
			}
		}
		else
		{
			DungeonSession.setIndex = UnityEngine.Random.Range(0, max);
		}

		// Each unit name in the chosen set is resolved through CreatureMetadata.Find, keeping the
		// set's order.
		DungeonSession.enemyArmy = Array.ConvertAll(sets[DungeonSession.setIndex], x => CreatureMetadata.Find(x));
		DungeonSession.minLeadership = dungeonTable[dungeonIndex].Levels[levelIndex].MinLeadership;
		DungeonSession.maxLeadership = dungeonTable[dungeonIndex].Levels[levelIndex].MaxLeadership;
	}

	protected override void Awake()
	{
		base.Awake();

		if (Save.Current.Player.DungeonTable[dungeonIndex].OncePerBattle
			|| Save.Current.Player.DungeonTable[dungeonIndex].EnterLimit > 0)
		{
			// The opacity controller exists only for dungeons that can run out; RefreshIcon uses
			// _battleIconOpacity under the same condition.
			_battleIconOpacity = _battleIcon.gameObject.AddComponent<WorldMapOpacityController>();
			_battleIcon.opacityController = _battleIconOpacity;
			
			// When visuals is present, the new controller is chained to it.
			if (visuals)
				_battleIconOpacity.opacityController = visuals;
		}
	}

	public override IEnumerator Fire()
	{
		var popup = PromptPopup.Create(20, Localization.GetMessage(welcomePrompt.IfWhiteSpace("Popups.DungeonPrompt")));

		yield return popup.WaitForResult();

		// Any answer but Yes cancels the event chain and steps the hero back off the node.
		if (popup.result != PromptPopupResult.Yes)
		{
			stopExecution = true;
			node.map.StepBack();
			yield break;
		}

		// Exhaustion has two cases. "Cleaned" means enterCount has reached EnterLimit (for
		// example, limit 3 and count 3); it disables the event for good. The once-per-battle case
		// only shows the "empty" alert and leaves the event enabled.
		bool empty = Save.Current.Player.DungeonTable[dungeonIndex].OncePerBattle && Save.Current.Variables.Data.Bool(DungeonEventsWaitKey);
		bool cleaned = Save.Current.Player.DungeonTable[dungeonIndex].EnterLimit > 0 && config.Int(EnterCountKey) >= Save.Current.Player.DungeonTable[dungeonIndex].EnterLimit;
		empty |= cleaned;

		if (empty)
		{
			var alert = AlertPopup.Create(20, Localization.GetMessage(cleaned ? "Popups.DungeonCleaned" : "Popups.DungeonEmpty"));

			// Waits until the alert object has been destroyed.
			while (alert)
				yield return null;

			if (cleaned)
				isEnabled = false;

			stopExecution = true;
			node.map.StepBack();
			yield break;
		}

		// Forwards the base coroutine's yields so the normal battle flow runs inside this one.
		var e = base.Fire();

		if (e != null)
			while (e.MoveNext())
				yield return e.Current;
	}

	public override IEnumerator ProcessNotification(JValue notification)
	{
		var disable = false;

		// Only a win updates config. It stores lastSetIndex, which ConfigureDungeonBattle reads to
		// avoid a repeat, sets the wait variable and bumps the count. Example: limit 2, stored
		// count 1, newCount 2, so the event is disabled.
		if (notification.Bool("win"))
		{
			configW["lastSetIndex"] = DungeonSession.setIndex;

			if (Save.Current.Player.DungeonTable[dungeonIndex].OncePerBattle)
				Save.Current.Variables.Data[DungeonEventsWaitKey] = true;

			if (Save.Current.Player.DungeonTable[dungeonIndex].EnterLimit > 0)
			{
				var newCount = this.config.Int(EnterCountKey) + 1;
				configW[EnterCountKey] = newCount;
				disable = newCount >= Save.Current.Player.DungeonTable[dungeonIndex].EnterLimit;
			}
		}

		if (disable)
		{
			isEnabled = false;
			var alert = AlertPopup.Create(20, Localization.GetMessage("Popups.DungeonCleaned"));

			while (alert)
				yield return null;
		}

		var e = base.ProcessNotification(notification);

		if (e != null)
			while (e.MoveNext())
				yield return e.Current;

		// If the hero is still standing on this node after the battle, it is stepped back.
		if (this.node.map.hero.node == this.node)
		{
			this.node.map.StepBack();
		}
	}

	protected override float GetBattlePower()
	{
		DungeonInfo[] dungeonTable = Save.Current.Player.DungeonTable;
		// Uses the same level lookup as ConfigureDungeonBattle, so the power shown matches the
		// sets that can be drawn.
		int levelIndex = dungeonTable[dungeonIndex].GetDungeonForLevel(Save.Current.Player.Level);

		return dungeonTable[dungeonIndex].Levels[levelIndex].CalculateAveragePower();
	}

	protected override void ConfigureBattle()
	{
		// Fills DungeonSession first, then records the entry for achievements and statistics.
		ConfigureDungeonBattle(dungeonIndex, config);
		AchievementHelper.EnterDungeon(dungeonIndex);
		StatisticsManager.current.LogDungeonEnter(Save.Current.Progress.difficulty, dungeonIndex);
	}

	protected override bool ShouldSkipBattle()
	{
		return false;
	}

	protected override void RefreshIcon()
	{
		base.RefreshIcon();

		if (Save.Current.Player.DungeonTable[dungeonIndex].OncePerBattle
			|| Save.Current.Player.DungeonTable[dungeonIndex].EnterLimit > 0)
		{
			// Same exhaustion test as in Fire; an exhausted dungeon gets opacity 0.
			var empty = Save.Current.Player.DungeonTable[dungeonIndex].OncePerBattle && Save.Current.Variables.Data.Bool(DungeonEventsWaitKey)
				|| Save.Current.Player.DungeonTable[dungeonIndex].EnterLimit > 0 && config.Int(EnterCountKey) >= Save.Current.Player.DungeonTable[dungeonIndex].EnterLimit;

			_battleIconOpacity.opacity = empty ? 0 : 1;
		}
	}

	protected override void BindPlayerEvents(Player player)
	{
		base.BindPlayerEvents(player);
		// The player's level chooses the dungeon level entry, so the icon is refreshed whenever
		// the level changes.
		player.LevelChanged += OnPlayerLevelChanged;
	}

	protected override void UnbindPlayerEvents(Player player)
	{
		// Unsubscribes before calling base, the reverse of the order used when binding.
		player.LevelChanged -= OnPlayerLevelChanged;
		base.UnbindPlayerEvents(player);
	}

	private void OnPlayerLevelChanged(object sender, EventArgs e)
	{
		RefreshIcon();
	}
}
