using System;
using System.Collections;
using Braveland.GameData;
using LitJson;
using PPTech;
using UnityEngine;

/// <summary>
/// A battle on a map node. Its icon shows the danger of the battle against the hero's army.
/// </summary>
public class BattleEvent : NodeEvent
{
	/// <summary>
	/// Variables flag that keeps once-per-battle dungeons empty until another battle is won.
	/// </summary>
	protected const string DungeonEventsWaitKey = "dungeonEventsWait";

	/// <summary>
	/// Asks before a dangerous battle; set in constructors, so it is not serialized.
	/// </summary>
	[NonSerialized]
	protected bool _promptIfDifficult = true;

	[SerializeField]
	protected PPSprite _battleIcon;

	/// <summary>
	/// The mission scene, such as "mission_1_2".
	/// </summary>
	public string battle;

	/// <summary>
	/// Power of the enemy army, as Player.ArmyPower counts it.
	/// </summary>
	public float power;

	private Braveland.GameData.Player _player;

	/// <summary>
	/// Whether a won battle reopens the dungeons closed by DungeonEventsWaitKey.
	/// </summary>
	protected virtual bool shouldResetEvents
	{
		get { return true; }
	}

	/// <summary>
	/// Asks first when the enemy looks stronger than the army; a "no" steps the hero back. The
	/// battle reports its result to this node and event.
	/// </summary>
	public override IEnumerator Fire()
	{
		if (ShouldSkipBattle())
		{
			yield break;
		}

		if (_promptIfDifficult && GetBattlePower() > Save.Current.Player.ArmyPower)
		{
			var popup = PromptPopup.Create(20, Localization.GetMessage("Popups.BattlePrompt"));
			yield return popup.WaitForResult();
			if (popup.result != PromptPopupResult.Yes)
			{
				stopExecution = true;
				node.map.StepBack();
				yield break;
			}
		}

		ConfigureBattle();
		BattleScene.missionNode = node.name;
		BattleScene.missionEvent = name;
		BattleScene.checkpoint = null;
		Save.Current.Store();
		BattleScene.StartBattle(battle);

		// The map stays until the battle scene replaces it.
		while (true)
		{
			yield return null;
		}
	}

	/// <summary>
	/// A won battle is done for good and reopens the once-per-battle dungeons, unless this event
	/// keeps them (dungeons); a lost one steps the hero back off the node.
	/// </summary>
	public override IEnumerator ProcessNotification(JValue notification)
	{
		if (!notification.Bool("win"))
		{
			if (node.map.hero.node == node)
			{
				node.map.StepBack();
			}
		}
		else if (shouldResetEvents)
		{
			isEnabled = false;
			Save.Current.Variables.Data.Remove(DungeonEventsWaitKey);
		}

		return null;
	}

	/// <summary>
	/// Power of the enemy army, compared with the hero's army for the danger icon.
	/// </summary>
	protected virtual float GetBattlePower()
	{
		return power;
	}

	/// <summary>
	/// Called only when the battle really starts.
	/// </summary>
	protected virtual void ConfigureBattle()
	{}

	protected virtual bool ShouldSkipBattle()
	{
		return false;
	}

	/// <summary>
	/// Picks the first danger tier whose factor the power ratio does not exceed; the last tier has
	/// no factor and takes the rest.
	/// </summary>
	protected virtual void RefreshIcon()
	{
		float ratio = GetBattlePower() / Mathf.Max(1f, Save.Current.Player.ArmyPower);
		int i = 0;
		while (i < Tables.BattleDanger.Length - 1 && ratio > Tables.BattleDanger[i].factor)
		{
			i++;
		}

		_battleIcon.Play(Tables.BattleDanger[i].icon);
	}

	protected virtual void BindPlayerEvents(Braveland.GameData.Player player)
	{
		player.EquippedArmyChanged += OnPlayerArmyChanged;
	}

	protected virtual void UnbindPlayerEvents(Braveland.GameData.Player player)
	{
		player.EquippedArmyChanged -= OnPlayerArmyChanged;
	}

	private void Start()
	{
		_player = Save.Current.Player;
		BindPlayerEvents(_player);
		RefreshIcon();
	}

	private void OnDestroy()
	{
		if (_player != null)
		{
			UnbindPlayerEvents(_player);
		}
	}

	private void OnPlayerArmyChanged(object sender, EventArgs e)
	{
		RefreshIcon();
	}
}
