using System;
using System.Collections;
using Braveland.GameData;
using LitJson;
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

	private Braveland.GameData.Player _player;

	/// <summary>
	/// Whether a won battle reopens the dungeons closed by DungeonEventsWaitKey.
	/// </summary>
	protected virtual bool shouldResetEvents
	{
		get { return true; }
	}

	/// <summary>
	/// Starts the battle; written by a later issue.
	/// </summary>
	public override IEnumerator Fire()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Takes the battle result; written by a later issue.
	/// </summary>
	public override IEnumerator ProcessNotification(JValue notification)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Power of the enemy army, compared with the hero's army for the danger icon.
	/// </summary>
	protected virtual float GetBattlePower()
	{
		throw new NotImplementedException();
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
