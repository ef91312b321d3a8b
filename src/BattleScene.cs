using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Braveland.GameData;
using LitJson;
using PPTech;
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
	public PPButtonBase exitButton;
	public CreatureStack stackPrototype;
	public FlyOut flyOutPrototype;
	public int rewardGold;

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

	/// <summary>
	/// Names a method of the scene's scripts run on a win, as map events name theirs; empty for none.
	/// </summary>
	public string onWin;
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
	public IBattleSceneActor currentActor { get; private set; }

	/// <summary>
	/// Set by the exit button; the battle is left without a result after the current action.
	/// </summary>
	public bool isExiting { get; private set; }

	/// <summary>
	/// Leaving, or one side with no stacks left, ends the battle.
	/// </summary>
	public bool isOver
	{
		get { return isExiting || userPlayer.aliveArmy.Count == 0 || cpuPlayer.aliveArmy.Count == 0; }
	}

	/// <summary>
	/// Sorted by priority, highest first.
	/// </summary>
	public readonly List<BattleSceneScript> scripts = new List<BattleSceneScript>();

	public readonly List<CreatureStack> aliveCreatures = new List<CreatureStack>();

	readonly Stack<UtilityMap> _utilityMaps = new Stack<UtilityMap>();
	readonly List<IBattleSceneActor> _queue = new List<IBattleSceneActor>();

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
		Loader loader = Loader.FinishLoading();
		SetUp();
		yield return loader.Hide();
		while (!isOver)
		{
			if (_queue.Count == 0)
			{
				StartRound();
				yield return StartNewTurn(userPlayer);
				yield return StartNewTurn(cpuPlayer);
			}
			currentActor = _queue[0];
			_queue.RemoveAt(0);
			if (currentActor.expired)
			{
				continue;
			}
			currentStack = currentActor.type == BattleSceneActorType.InstantCreature ? ((InstantCreatureActor)currentActor).stack : (CreatureStack)currentActor;
			currentPlayer = currentStack.player;
			currentActor.StartTurn();
			currentPlayer.RefreshSpecialButton();
			rageButton.UpdatePlayer(currentPlayer);
			if (currentPlayer == userPlayer)
			{
				yield return WaitingForPlayerActionState.instance.Logic();
			}
			else
			{
				yield return AILogicState.instance.Logic();
			}
			currentActor.FinishTurn();
		}
		yield return Finish();
	}

	/// <summary>
	/// The player slots build the user's stacks, the other builders and the stacks placed in the
	/// scene by hand are the computer's.
	/// </summary>
	void SetUp()
	{
		userPlayer = Save.Current.Player.CreateBattlePlayer(gameObject);
		cpuPlayer = gameObject.AddComponent<BattlePlayer>();
		cpuPlayer.side = BattlePlayerSide.Right;
		foreach (CreatureStackBuilderBase builder in FindObjectsOfType(typeof(CreatureStackBuilderBase)))
		{
			if (!builder.Configure())
			{
				continue;
			}
			CreatureStack stack = Instantiate(stackPrototype, builder.transform.position, Quaternion.identity);
			stack.gameObject.SetActive(true);
			stack.player = builder is CreatureStackPlayerSlot ? userPlayer : cpuPlayer;
			stack.creature = builder.ConfigureStack(stack);
			stack.name = stack.creature.name + "Stack";
			stack.creature.transform.parent = stack.transform;
			stack.creature.transform.localPosition = Vector3.zero;
		}
		foreach (CreatureStack stack in FindObjectsOfType(typeof(CreatureStack)))
		{
			if (stack.player == null && stack.creature)
			{
				stack.player = cpuPlayer;
			}
		}
		field.AssignStacks();
		field.AssignPlaceables(field.transform);
		foreach (CreatureStack stack in FindObjectsOfType(typeof(CreatureStack)))
		{
			if (stack.tile == null || stack.player == null)
			{
				continue;
			}
			stack.creature.stack = stack;
			stack.startCount = stack.count;
			stack.hitPoints = stack.GetEffectiveAttributes().maxHitPoints;
			stack.order = aliveCreatures.Count;
			foreach (ActionBase action in stack.creature.GetComponentsInChildren<ActionBase>())
			{
				action.player = stack.player;
			}
			foreach (UnlockCreatureSpecialAction unlock in stack.creature.GetComponents<UnlockCreatureSpecialAction>())
			{
				unlock.action.isLocked = unlock.GetIsLocked();
			}
			stack.player.totalArmy.Add(stack);
			stack.player.aliveArmy.Add(stack);
			aliveCreatures.Add(stack);
			stack.indication.SetRightSide(stack.player.side != Side.User);
			stack.RefreshIndication();
		}
		scripts.AddRange(FindObjectsOfType(typeof(BattleSceneScript)).Cast<BattleSceneScript>().OrderByDescending(s => s.priority));
		userPlayer.Initialize(rageButton);
		cpuPlayer.Initialize(rageButton);
		rageButton.Disable();
		if (userPlayer.hasSpecialButton)
		{
			rageButton.Show();
		}
		else
		{
			rageButton.Hide();
		}
		BattleTutorialLogic logic = (BattleTutorialLogic)FindObjectOfType(typeof(BattleTutorialLogic));
		if (logic && !Save.Current.Progress.disableTutorial)
		{
			logic.scene = this;
			tutorial = new BattleTutorial(logic);
		}
		exitButton.Tap = b => isExiting = true;
	}

	IEnumerator StartNewTurn(BattlePlayer player)
	{
		return player.StartNewTurn() ?? Enumerable.Empty<object>().GetEnumerator();
	}

	/// <summary>
	/// Queues every living stack: waiting ones last, higher initiative first, then the lower order.
	/// </summary>
	void StartRound()
	{
		_queue.AddRange(aliveCreatures.Cast<IBattleSceneActor>().OrderBy(a => a.isWaitingOrder).ThenByDescending(a => a.initiative).ThenByDescending(a => a.extraOrder).ThenBy(a => a.order));
	}

	/// <summary>
	/// The stack acts once more right after the current turn, with the current actor's order.
	/// </summary>
	public void AddInstantTurn(CreatureStack stack)
	{
		_queue.Insert(0, new InstantCreatureActor(stack, currentActor));
	}

	IEnumerator Finish()
	{
		BattleResult.win = userPlayer.aliveArmy.Count > 0 && !isExiting;
		BattleResult.isConfigured = false;
		BattleResult.xp = 0;
		BattleResult.goldPlus = 0;
		BattleResult.goldMinus = 0;
		if (isExiting)
		{
			SendToScripts("OnExit");
		}
		else
		{
			var runner = new ScriptRunner2<bool>(scripts, (s, a) => s.ConfigureBattleResult(), true);
			while (runner.MoveNext())
			{
				yield return runner.Current;
			}
			SendToScripts("OnConfigureBattleResult");
			if (!BattleResult.isConfigured)
			{
				ConfigureBattleResultDefault();
			}
			if (BattleResult.win)
			{
				runner = new ScriptRunner2<bool>(scripts, (s, a) => s.Win(), true);
				while (runner.MoveNext())
				{
					yield return runner.Current;
				}
				SendToScripts("OnWin");
				if (!string.IsNullOrEmpty(onWin))
				{
					SendToScripts(onWin);
				}
			}
			Player player = Save.Current.Player;
			player.AddXP(BattleResult.xp);
			player.AddGold(BattleResult.goldPlus);
			player.SpendGold(Mathf.Min(player.Gold, BattleResult.goldMinus));
			if (missionNode != null)
			{
				JObject notification = new JObject();
				notification.Add("win", BattleResult.win);
				Save.Current.WorldMap.NotifyEvent(missionNode, missionEvent, notification);
			}
			Save.Current.Store();
		}
		missionNode = null;
		missionEvent = null;
		Loader.LoadLevel(sceneToReturn);
	}

	void SendToScripts(string hook)
	{
		foreach (Script script in FindObjectsOfType(typeof(Script)))
		{
			script.SendMessage(hook, SendMessageOptions.DontRequireReceiver);
		}
	}

	// FIELD

	/// <summary>
	/// Steps between two tiles over the hex grid's diagonal indices.
	/// </summary>
	public static int GetDistance(FieldTile a, FieldTile b)
	{
		int dx = b.tileX - a.tileX;
		int dy = b.tileY - a.tileY;
		return (Mathf.Abs(dx) + Mathf.Abs(dy) + Mathf.Abs(dx - dy)) / 2;
	}

	/// <summary>
	/// Fills the tiles the stack can walk to this turn, nearest first, around stacks and impassable
	/// placeables.
	/// </summary>
	public void FindReach(CreatureStack stack, List<FieldTile> reach)
	{
		reach.Clear();
		int points = stack.GetEffectiveAttributes().speed - stack.actionPointsSpent;
		UtilityMap map = AcquireUtilityMap();
		IntVector2 from = stack.tile.index;
		map.map[from.x, from.y].marked = true;
		map.queue.Clear();
		map.queue.Enqueue(from);
		while (map.queue.Count > 0)
		{
			IntVector2 index = map.queue.Dequeue();
			int value = map.map[index.x, index.y].value + 1;
			if (value > points)
			{
				continue;
			}
			foreach (IntVector2 dir in PPTech.Utilities.Directions)
			{
				IntVector2 pos = index + dir;
				FieldTile tile = field.GetTileAtIndex(pos);
				if (tile == null || map.map[pos.x, pos.y].marked || !tile.isPassableThrough)
				{
					continue;
				}
				map.map[pos.x, pos.y].marked = true;
				map.map[pos.x, pos.y].value = value;
				reach.Add(tile);
				map.queue.Enqueue(pos);
			}
		}
		ReleaseUtilityMap(map);
	}

	/// <summary>
	/// The stacks the current stack can attack from where it stands or from a tile in reach; a shooter
	/// reaches every enemy.
	/// </summary>
	public void FindTargets(List<FieldTile> reach, List<CreatureStack> targets)
	{
		targets.Clear();
		foreach (CreatureStack enemy in aliveCreatures)
		{
			if (enemy.player != currentPlayer && (currentStack.creature.isShooter || GetAttackTile(enemy, reach) != null))
			{
				targets.Add(enemy);
			}
		}
	}

	/// <summary>
	/// The tile next to the target a melee stack attacks from: its own tile, else the nearest in reach.
	/// </summary>
	public FieldTile GetAttackTile(CreatureStack target, List<FieldTile> reach)
	{
		if (GetDistance(currentStack.tile, target.tile) == 1)
		{
			return currentStack.tile;
		}
		return reach.FirstOrDefault(t => GetDistance(t, target.tile) == 1);
	}

	/// <summary>
	/// The tile whose button was tapped this frame, or null.
	/// </summary>
	public FieldTile GetTappedTile()
	{
		foreach (FieldTile tile in field.tiles)
		{
			PPButtonBase button = tile ? tile.GetComponent<PPButtonBase>() : null;
			if (button && button.fireAction)
			{
				return tile;
			}
		}
		return null;
	}

	public void ClearAccents()
	{
		foreach (FieldTile tile in field.tiles)
		{
			if (tile)
			{
				tile.accent = FieldTileAccent.None;
				tile.border = FieldTileBorder.None;
			}
		}
	}

	/// <summary>
	/// The current stack moves next to the target when it is no shooter, then strikes it if it still
	/// can, with the chosen action or else its default one; the turn ends either way.
	/// </summary>
	public IEnumerator AttackLogic(CreatureStack target, List<FieldTile> reach, CreatureAction action = null)
	{
		if (!currentStack.creature.isShooter)
		{
			targetTile = GetAttackTile(target, reach);
			if (targetTile != currentStack.tile)
			{
				yield return MoveToTileState.instance.Logic();
			}
			if (GetDistance(currentStack.tile, target.tile) != 1)
			{
				yield break;
			}
		}
		currentStack.creature.Look(target.transform.position.x < currentStack.transform.position.x);
		AnimationSequence animationSequence = AnimationSequence.Acquire();
		Attack(currentStack, target, action != null ? action : currentStack.creature.defaultAction, animationSequence);
		while (!animationSequence.CheckFinished())
		{
			yield return null;
		}
		animationSequence.Release();
	}

	// DAMAGE

	/// <summary>
	/// The attacker's per-unit damage range, changed by its effects and damage factor, rolled, times
	/// its count, less the target's defence in percent, then changed again by its effects.
	/// </summary>
	public int CalculateDamage(CreatureStack attacker, CreatureStack target, ActionBase action, ActionDamage damage)
	{
		CreatureAttributes attributes = attacker.GetEffectiveAttributes();
		DamageInput input = damage.CreateDamageInput(attributes.damageFactor);
		foreach (CreatureStackEffect effect in attacker.effects)
		{
			effect.AffectDealtDamage(action, target, ref input);
		}
		float perUnit = input.damageFactor * UnityEngine.Random.Range(input.minValue, input.maxValue + 1);
		CreatureAttributes defense = target.GetEffectiveAttributes();
		int percent = Mathf.Clamp(Mathf.FloorToInt(defense.physicalDefense * defense.defenseFactor), 0, 100);
		int value = Mathf.Max(1, Mathf.FloorToInt(perUnit * attacker.count * (100 - percent) / 100f));
		foreach (CreatureStackEffect effect in attacker.effects)
		{
			effect.AffectDealtDamageValue(action, target, false, ref value);
		}
		return value;
	}

	public void Attack(CreatureStack attacker, CreatureStack target, CreatureAction action, AnimationSequence animationSequence)
	{
		DealDamage(target, CalculateDamage(attacker, target, action, action.GetDamageDisplayInfo()), action, attacker, animationSequence);
	}

	/// <summary>
	/// Takes the damage off the target, flies the number out over its tile and kills it when no unit
	/// is left.
	/// </summary>
	public void DealDamage(CreatureStack target, int damage, ActionBase action, CreatureStack attacker, AnimationSequence animationSequence)
	{
		target.TakeDamage(damage);
		FlyOut flyOut = Instantiate(flyOutPrototype);
		flyOut.text.text = "-" + damage;
		flyOut.gameObject.SetActive(true);
		target.tile.AddFlyOut(flyOut);
		target.player.OnCreatureDamageTaken(target, action, attacker, false, animationSequence);
		if (target.isDead)
		{
			Kill(target);
		}
	}

	/// <summary>
	/// The dead stack leaves the turn order and frees its tile; its body stays there.
	/// </summary>
	public void Kill(CreatureStack stack)
	{
		aliveCreatures.Remove(stack);
		stack.player.aliveArmy.Remove(stack);
		stack.tile.creature = null;
		stack.tile.AddDeadCreature(stack);
		stack.creature.SetDead();
		stack.indication.gameObject.SetActive(false);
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

	/// <summary>
	/// Shows each living stack's turn order mark.
	/// </summary>
	public void ShowIndication()
	{
		foreach (CreatureStack stack in aliveCreatures)
		{
			stack.indication.order.gameObject.SetActive(true);
		}
	}

	public void HideIndication()
	{
		foreach (CreatureStack stack in aliveCreatures)
		{
			stack.indication.order.gameObject.SetActive(false);
		}
	}

	public UnitInfoFullPopup ShowUnitInfoFull(CreatureMetadata creature)
	{
		UnitInfoFullPopup popup = Instantiate(unitInfoFullPopupPrototype, new Vector3(0f, 0f, 10f), Quaternion.identity);
		popup.creature = creature;
		popup.gameObject.SetActive(true);
		return popup;
	}

	public InfoPopup ShowInfo(string title, string text, PPSpriteBundle bundle, string sprite)
	{
		return InfoPopup.Show(infoPopupPrototype, title, text, bundle, sprite);
	}

	/// <summary>
	/// Value of the player's losses times factor, rounded down to a multiple of step and at least min.
	/// </summary>
	public int CalculateKillCost(BattlePlayer player, float factor, int step, int min)
	{
		float cost = 0f;
		foreach (CreatureStack stack in player.totalArmy)
		{
			CreatureMetadata metadata = stack.creature.metadata;
			cost += (stack.startCount - stack.count) * metadata.leadership * metadata.coolness;
		}
		return Mathf.Max(min, Mathf.FloorToInt(cost * factor / step) * step);
	}

	public int GetRewardGold()
	{
		return rewardGold;
	}

	/// <summary>
	/// Fills BattleResult with the result of a battle that no script configured: a win pays the
	/// reward and xp for the enemy's losses, and the user's losses are healed for gold.
	/// </summary>
	public void ConfigureBattleResultDefault()
	{
		BattleResult.isConfigured = true;
		if (BattleResult.win)
		{
			BattleResult.xp = CalculateKillCost(cpuPlayer, 0.1f, 1, 1);
			BattleResult.goldPlus = GetRewardGold();
			BattleResult.goldMinus = CalculateKillCost(userPlayer, 0.5f, 10, 0);
		}
	}

	public BattleTutorialMessage ShowTutorialMessage(BattleTutorialMessage prototype, Vector3 position, string text)
	{
		BattleTutorialMessage message = Instantiate(prototype, position, Quaternion.identity);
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
