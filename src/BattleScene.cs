using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum BattleScenePlayerAction
{
	None,
	Move,
	Attack,
	Special,
	EndTurn
}

/// <summary>
/// Runs a battle: builds both sides' stacks, takes turns until one side is left, then settles the
/// result through the scene's scripts and leaves for sceneToReturn.
/// </summary>
public class BattleScene : SingletonBehaviour<BattleScene>
{
	/// <summary>
	/// The world map node and event a story battle reports its result to; null for none.
	/// </summary>
	public static string missionNode;
	public static string missionEvent;
	public static string checkpoint;

	public Field field;
	public HelpButton helpButton;
	public RageButton rageButton;
	public SpecialActionButton specialButton;

	/// <summary>
	/// By Index: ability, wait, defense, rage, mana, rage button.
	/// </summary>
	public PPButtonBase[] helpIconButtons;
	public PPSpriteBundle uiSpriteBundle;
	public PPSpriteBundle abilitiesSpriteBundle;
	public UnitInfoFullPopup unitInfoFullPopupPrototype;
	public InfoPopup infoPopupPrototype;
	public BattleTutorialMessage tutorialMessagePrototype;
	public BattleTutorialMessageCorner tutorialMessageWaitPrototype;
	public BattleTutorialMessageArrow tutorialMessageArrowPrototype;

	public string sceneToReturn;
	public bool hideHealing;
	public FieldTile targetTile;
	public BattleScenePlayerAction playerAction;

	/// <summary>
	/// Set by a tutorial state to reject what the battle is doing in the current phase.
	/// </summary>
	public bool skipPhase;

	public BattlePlayer userPlayer { get; private set; }
	public BattlePlayer cpuPlayer { get; private set; }
	public BattlePlayer currentPlayer { get; private set; }
	public CreatureStack currentStack { get; private set; }
	public BattleTutorial tutorial { get; private set; }

	/// <summary>
	/// Sorted by priority, highest first.
	/// </summary>
	public readonly List<BattleSceneScript> scripts = new List<BattleSceneScript>();

	public readonly List<CreatureStack> aliveCreatures = new List<CreatureStack>();

	readonly Stack<UtilityMap> _utilityMaps = new Stack<UtilityMap>();

	public static void StartBattle(string battleSceneName)
	{
		Loader.LoadLevel(battleSceneName);
	}

	void Start()
	{
		StartCoroutine(Run());
	}

	IEnumerator Run()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// A map covering the field with every cell cleared; give it back with ReleaseUtilityMap.
	/// </summary>
	public UtilityMap AcquireUtilityMap()
	{
		if (_utilityMaps.Count == 0)
		{
			return new UtilityMap(field.tilesWidth, field.tilesHeight);
		}
		UtilityMap map = _utilityMaps.Pop();
		Array.Clear(map.map, 0, map.map.Length);
		return map;
	}

	public void ReleaseUtilityMap(UtilityMap map)
	{
		_utilityMaps.Push(map);
	}

	/// <summary>
	/// Activates what lies on the stack's tile, adding its animations to the sequence.
	/// </summary>
	public void AnimateTileActions(CreatureStack stack, AnimationSequence animationSequence)
	{
		Activatable activatable = stack.tile.GetActivatable();
		if (activatable != null)
		{
			activatable.Activate(animationSequence, stack);
		}
	}

	public void ShowIndication()
	{
		throw new NotImplementedException();
	}

	public void HideIndication()
	{
		throw new NotImplementedException();
	}

	public UnitInfoFullPopup ShowUnitInfoFull(CreatureMetadata creature)
	{
		UnitInfoFullPopup popup = (UnitInfoFullPopup)Instantiate(unitInfoFullPopupPrototype, new Vector3(0f, 0f, 10f), Quaternion.identity);
		popup.creature = creature;
		popup.gameObject.SetActive(true);
		return popup;
	}

	public InfoPopup ShowInfo(string title, string text, PPSpriteBundle bundle, string sprite)
	{
		InfoPopup popup = (InfoPopup)Instantiate(infoPopupPrototype, new Vector3(0f, 0f, 10f), Quaternion.identity);
		popup.title = title;
		popup.description = text;
		popup.iconSpriteBundle = bundle;
		popup.iconSprite = sprite;
		popup.gameObject.SetActive(true);
		return popup;
	}

	/// <summary>
	/// Value of the player's losses times factor.
	/// </summary>
	public int CalculateKillCost(BattlePlayer player, float factor, int step, int min)
	{
		throw new NotImplementedException();
	}

	public int GetRewardGold()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Fills BattleResult with the result of a battle that no script configured.
	/// </summary>
	public void ConfigureBattleResultDefault()
	{
		throw new NotImplementedException();
	}

	public BattleTutorialMessage ShowTutorialMessage(BattleTutorialMessage prototype, Vector3 position, string text)
	{
		BattleTutorialMessage message = (BattleTutorialMessage)Instantiate(prototype, position, Quaternion.identity);
		message.text = text;
		message.gameObject.SetActive(true);
		return message;
	}

	public BattleTutorialMessageCorner ShowTutorialMessageWait(FieldTile tile, string text, bool right)
	{
		return ShowCornerMessage(tutorialMessageWaitPrototype, tile, text, right);
	}

	public BattleTutorialMessageCorner ShowTutorialMessageArrow(FieldTile tile, string text, bool right)
	{
		return ShowCornerMessage(tutorialMessageArrowPrototype, tile, text, right);
	}

	BattleTutorialMessageCorner ShowCornerMessage(BattleTutorialMessageCorner prototype, FieldTile tile, string text, bool right)
	{
		BattleTutorialMessageCorner message = (BattleTutorialMessageCorner)ShowTutorialMessage(prototype, tile.transform.position, text);
		message.right = right;
		return message;
	}

	/// <summary>
	/// Steps through call(script, arg) for each script in order, yielding what each returned
	/// enumerator yields; a null result is skipped.
	/// </summary>
	public class ScriptRunner2<T>
	{
		readonly List<BattleSceneScript> _scripts;
		readonly Func<BattleSceneScript, T, IEnumerator> _call;
		readonly T _arg;
		int _index;
		IEnumerator _current;

		public ScriptRunner2(List<BattleSceneScript> scripts, Func<BattleSceneScript, T, IEnumerator> call, T arg)
		{
			_scripts = scripts;
			_call = call;
			_arg = arg;
		}

		public object Current
		{
			get { return _current.Current; }
		}

		public bool MoveNext()
		{
			while (_current == null || !_current.MoveNext())
			{
				if (_index >= _scripts.Count)
				{
					return false;
				}
				_current = _call(_scripts[_index++], _arg);
			}
			return true;
		}
	}
}
