using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum BattleTutorialPhase
{
	SelectStart,
	SelectEnd,
	SpecialPopupStart,
	SpecialPopupEnd
}

public enum BattleTutorialCommand
{
	Move,
	Action,
	SelectSpecial,
	EndTurn
}

/// <summary>
/// Runs a BattleTutorialLogic's states: pumped every frame and asked at every battle phase.
/// </summary>
public class BattleTutorial
{
	readonly IEnumerator<BattleTutorialState> _logic;
	BattleTutorialState _state;
	bool _finished;

	/// <summary>
	/// Pumps itself once a frame on the logic's object; the logic's scene must be set.
	/// </summary>
	public BattleTutorial(BattleTutorialLogic logic)
	{
		_logic = logic.Logic();
		logic.StartCoroutine(Pump());
	}

	IEnumerator Pump()
	{
		while (!_finished)
		{
			if (_state == null || _state.Update())
			{
				Advance();
			}
			yield return null;
		}
	}

	void Advance()
	{
		_finished = !_logic.MoveNext();
		_state = _finished ? null : _logic.Current;
	}

	/// <summary>
	/// True while the battle has to keep waiting in this phase.
	/// </summary>
	public bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase)
	{
		bool done;
		while (_state != null)
		{
			bool wait = _state.ProcessPhase(scene, phase, out done);
			if (!done)
			{
				return wait;
			}
			// The next state sees the same phase, so a step can follow at once.
			Advance();
		}
		return false;
	}

	/// <summary>
	/// Done when the stack is current at the phase; other stacks' turns are skipped until then.
	/// </summary>
	public static BattleTutorialState SkipUntil(CreatureStack stack, BattleTutorialPhase phase = BattleTutorialPhase.SelectStart)
	{
		return new UntilState() { stack = stack, phase = phase, skip = true };
	}

	/// <summary>
	/// Done when the stack is current at the phase.
	/// </summary>
	public static BattleTutorialState WaitUntil(CreatureStack stack, BattleTutorialPhase phase)
	{
		return new UntilState() { stack = stack, phase = phase };
	}

	/// <summary>
	/// Makes the current stack do the command, on the tile when one is given; nothing when its turn
	/// is over before the command applies.
	/// </summary>
	public static BattleTutorialState Command(BattleTutorialCommand command, FieldTile tile = null)
	{
		return new CommandState() { command = command, tile = tile, stack = BattleScene.current.currentStack };
	}

	/// <summary>
	/// Done when the user does the command; with exclusive, other choices are rejected meanwhile.
	/// </summary>
	public static BattleTutorialState WaitForUser(BattleTutorialCommand command, FieldTile tile = null, bool exclusive = false)
	{
		return new WaitForUserState() { command = command, tile = tile, exclusive = exclusive };
	}

	public static BattleTutorialState Wait(float seconds)
	{
		return new WaitState(seconds);
	}

	/// <summary>
	/// The battle's action for a tutorial command.
	/// </summary>
	static BattleScenePlayerAction GetAction(BattleTutorialCommand command)
	{
		switch (command)
		{
			case BattleTutorialCommand.Move:
				return BattleScenePlayerAction.Move;
			case BattleTutorialCommand.Action:
				return BattleScenePlayerAction.Attack;
			case BattleTutorialCommand.SelectSpecial:
				return BattleScenePlayerAction.Special;
			default:
				return BattleScenePlayerAction.EndTurn;
		}
	}

	class UntilState : BattleTutorialState
	{
		public CreatureStack stack;
		public BattleTutorialPhase phase;
		public bool skip;

		public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
		{
			done = scene.currentStack == stack && phase == this.phase;
			if (!done && skip && phase == BattleTutorialPhase.SelectStart && scene.currentStack != stack)
			{
				scene.skipPhase = true;
			}
			return false;
		}
	}

	/// <summary>
	/// Sets the action at the stack's selection start; the next step starts a frame or a phase later,
	/// or at once when another stack's turn has come.
	/// </summary>
	class CommandState : BattleTutorialState
	{
		public BattleTutorialCommand command;
		public FieldTile tile;
		public CreatureStack stack;
		bool _applied;

		public override bool Update()
		{
			return _applied;
		}

		public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
		{
			done = _applied || scene.currentStack != stack;
			if (!done && phase == BattleTutorialPhase.SelectStart)
			{
				scene.playerAction = GetAction(command);
				scene.targetTile = tile;
				_applied = true;
			}
			return false;
		}
	}

	class WaitForUserState : BattleTutorialState
	{
		public BattleTutorialCommand command;
		public FieldTile tile;
		public bool exclusive;

		public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
		{
			done = false;
			if (phase == BattleTutorialPhase.SelectEnd)
			{
				done = scene.playerAction == GetAction(command) && (tile == null || scene.targetTile == tile);
				if (!done && exclusive)
				{
					scene.playerAction = BattleScenePlayerAction.None;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Holds the battle in its phase until the time is up.
	/// </summary>
	public class WaitState : BattleTutorialState
	{
		readonly float _end;

		public WaitState(float seconds)
		{
			_end = Time.time + seconds;
		}

		public override bool Update()
		{
			return Time.time >= _end;
		}

		public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
		{
			done = Update();
			return !done;
		}
	}
}
