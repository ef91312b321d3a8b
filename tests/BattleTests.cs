/*
 * Runs battle scenes with creatures built on the fly: a helper registers each creature's prefab
 * under its resource path and then looks it up. Arena battles take their enemies from the new
 * session's EnemyArmy and the user's army from the current save. Tests then tap tiles and buttons
 * and pump Host frames, checking placement, movement cost, turn order, damage, rewards and the
 * scene each result leads to. The constructor seeds the host and clears arena, save and
 * achievement state. It also registers placeholder world map, arena and main menu scenes so the
 * battle's exits have somewhere to land.
 */
using System.Linq;
using Braveland.GameData;
using LitJson;
using UnityEngine;
using Xunit;

public class BattleTests : HostTest
{
	public BattleTests()
	{
		Host.Seed(1);
		ArenaSession.Clear();
		Save.Reload();
		Achievements.Current.FromElementary(null);
		Program.Register();
		// The Loader prefab is registered only when Resources has none, so an existing one is left
		// in place.
		if (Resources.Load("Book 1/Prefabs/Loader") == null)
		{
			Host.RegisterPrefab("Book 1/Prefabs/Loader", () => Build.Add<Loader>("Loader").gameObject);
		}
		Host.RegisterScene("b1_worldmap", () => Build.Object("Map"));
		Host.RegisterScene("arena", () => Build.Object("Arena"));
		Host.RegisterScene("b1_mainmenu", () => Build.Object("Menu"));
	}

	/// <summary>
	/// Registers a prefab factory under "Book 1/Creatures/" before Find, so the creature can be
	/// loaded both by the scene and by the test. Every such creature has leadership 10, level 1 and
	/// coolness 1, which keeps losses and stack sizes easy to count. The default action deals
	/// exactly the given damage per unit.
	/// </summary>
	static CreatureMetadata Creature(string className, int hitPoints, int damage, int speed, int initiative, bool shooter = false, int special = 0)
	{
		Host.RegisterPrefab("Book 1/Creatures/" + className, () =>
		{
			CreatureMetadata metadata = Build.Add<CreatureMetadata>(className);
			metadata.className = className;
			metadata.leadership = 10;
			metadata.coolness = 1f;
			metadata.maxCreatures = 50;
			metadata.level = 1;
			Creature creature = Build.Fill(metadata.gameObject.AddComponent<Creature>());
			creature.attributes = new CreatureAttributes { maxHitPoints = hitPoints, speed = speed, initiative = initiative };
			creature.defaultAction.damage = new ActionDamage { minValue = damage, maxValue = damage };
			creature.isShooter = shooter;
			creature.moveSpeed = 2000f;
			// A special action is added only when special damage is given, and its damage is fixed
			// like the default action's.
			if (special > 0)
			{
				creature.specialActions = new[] { Build.Add<CreatureAction>("Special", creature) };
				creature.specialActions[0].damage = new ActionDamage { minValue = special, maxValue = special };
			}
			return metadata.gameObject;
		});
		return CreatureMetadata.Find(className);
	}

	/// <summary>An arena wave: the user's stacks against the enemy's, in arena_battle_n.</summary>
	static BattleScene Arena(int n, CreatureMetadata user, int userCount, CreatureMetadata enemy, int enemyCount)
	{
		// StartNew gives a fresh session, and its enemy list receives the single enemy stack
		// before the battle scene loads.
		ArenaSession session = ArenaSession.StartNew();
		session.EnemyArmy.Add(new PlayerArmy { Creature = enemy, Count = enemyCount });
		Save.Current.Player.AddCreatures(user, userCount);
		return LoadBattle("arena_battle_" + n);
	}

	/// <summary>Arena scene n with five knights against five wolves that wait their turn.</summary>
	static BattleScene KnightsAgainstWolves(int n = 1)
	{
		// The knights (speed 3, initiative 9) act before the wolves (speed 1, initiative 1).
		return Arena(n, Creature("Knight", 10, 1, 3, 9), 5, Creature("Wolf", 10, 1, 1, 1), 5);
	}

	[Fact]
	public void MissionBattleSetsUpBothSidesAndTheComputerWalksTowardTheUser()
	{
		Save.Current.Player.AddCreatures(Creature("Peasant", 10, 2, 3, 5), 12);
		Creature("Scout", 8, 2, 4, 6);
		Creature("Footman", 12, 3, 3, 4);
		BattleScene scene = LoadBattle("b1_mission_1_2");
		Host.Frames(10);
		Assert.Empty(Host.errors);
		// The mission's user side is the Book1 BattlePlayer.
		Assert.IsType<Braveland.Book1.BattlePlayer>(scene.userPlayer);
		CreatureStack peasants = scene.userPlayer.aliveArmy.Single();
		// Scout and Footman were registered above so the mission's own enemy stacks can load.
		Assert.Equal(new[] { "ScoutStack", "FootmanStack" }, scene.cpuPlayer.aliveArmy.Select(s => s.name));
		Assert.Same(peasants, peasants.tile.creature);
		Assert.Same(peasants, peasants.creature.transform.parent.GetComponent<CreatureStack>());
		Assert.Equal("12", peasants.indication.creatureCountText.text);
		Assert.Equal("fight_units_red", scene.cpuPlayer.aliveArmy[0].indication.background.spriteName);
		CreatureStack scouts = scene.cpuPlayer.aliveArmy[0];
		Assert.Equal(4, BattleScene.GetDistance(scene.field.GetTileAtIndex(10, 3), scouts.tile));
		Assert.Same(peasants, scene.currentStack);
		Assert.Equal(FieldTileAccent.Selected, peasants.tile.accent);
		// The peasants' reachable tile (4,3) is marked Move, while (5,3) stays unmarked.
		Assert.Equal(FieldTileAccent.Move, scene.field.GetTileAtIndex(4, 3).accent);
		Assert.Equal(FieldTileAccent.None, scene.field.GetTileAtIndex(5, 3).accent);
	}

	[Fact]
	public void UserMovesAroundTheRockSpendingAPointATile()
	{
		BattleScene scene = Arena(2, Creature("Knight", 10, 2, 10, 9), 5, Creature("Goblin", 10, 1, 1, 1), 5);
		Assert.Empty(Host.errors);
		CreatureStack knights = scene.currentStack;
		Assert.Equal((1, 3), (knights.tile.tileX, knights.tile.tileY));
		// Tapping the stack's own tile keeps the turn, and the tap on (6,3) then starts the walk.
		Tap(scene.field.GetTileAtIndex(1, 3), 30);
		Assert.Same(knights, scene.currentStack);
		Tap(scene.field.GetTileAtIndex(6, 3), 0);
		while (scene.currentStack == knights)
		{
			Host.Frame();
		}
		Assert.Equal((6, 3), (knights.tile.tileX, knights.tile.tileY));
		Assert.Same(knights, scene.field.GetTileAtIndex(6, 3).creature);
		Assert.Null(scene.field.GetTileAtIndex(1, 3).creature);
		// Going straight from column 1 to column 6 would cost 5. The rock on arena_battle_2 forces
		// a six-tile detour at one point per tile.
		Assert.Equal(6, knights.actionPointsSpent);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ArenaWaveIsWonByShootingAndLeadsBackToTheArena()
	{
		BattleScene scene = Arena(1, Creature("Archer", 10, 10, 3, 9, true), 10, Creature("Goblin", 10, 1, 1, 1), 3);
		CreatureStack goblins = scene.cpuPlayer.aliveArmy.Single();
		int gold = Save.Current.Player.Gold;
		// Ten archers at 10 damage deal 100 against three goblins of 10 hit points each. The stack
		// dies with a "-100" fly-out, and its body stays on the tile.
		Tap(goblins.tile, 3);
		Assert.True(goblins.isDead);
		Assert.Same(goblins, goblins.tile.GetTopDeadCreature());
		Assert.Null(goblins.tile.creature);
		Assert.Equal("-100", goblins.tile.GetComponentsInChildren<FlyOut>().Single().text.text);
		// Forty frames let the win resolve and load the arena, with the wave advanced to 1 and all
		// ten archers kept.
		Host.Frames(40);
		Assert.Empty(Host.errors);
		Assert.True(BattleResult.win);
		Assert.Equal("arena", Application.loadedLevelName);
		Assert.Equal(1, ArenaSession.Current.Wave);
		Assert.Equal(gold + 60 + 50, Save.Current.Player.Gold);
		Assert.Equal(10, Save.Current.Player.GetEquippedArmy(0).Count);
	}

	[Fact]
	public void ChosenSpecialActionStrikesInsteadOfTheDefaultOne()
	{
		// Special damage 20 × 10 archers is 200 of the goblins' 300 hit points, leaving 10 alive.
		// The default 10 damage would have left 20.
		BattleScene scene = Arena(1, Creature("Archer", 10, 10, 3, 9, true, 20), 10, Creature("Goblin", 10, 1, 1, 1), 30);
		CreatureStack goblins = scene.cpuPlayer.aliveArmy.Single();
		Tap("Battle/SpecialButton");
		Tap(goblins.tile, 3);
		Assert.Equal(10, goblins.count);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ArenaKeepsTheSurvivorsOfTheSlotAndAddsTheScore()
	{
		// The wolves (initiative 9) move first and reach the knights. Two wolves at 10 damage kill
		// two of the five 10-hit-point knights, leaving 3.
		BattleScene scene = Arena(1, Creature("Knight", 10, 10, 10, 5), 5, Creature("Wolf", 10, 10, 10, 9), 2);
		CreatureStack knights = scene.userPlayer.aliveArmy.Single();
		CreatureStack wolves = scene.cpuPlayer.aliveArmy.Single();
		Host.Frames(30);
		Assert.Equal(1, BattleScene.GetDistance(knights.tile, wolves.tile));
		Assert.Equal(3, knights.count);
		Assert.Same(knights, scene.currentStack);
		Tap(wolves.tile, 30);
		Host.Frames(20);
		Assert.Empty(Host.errors);
		Assert.Equal("arena", Application.loadedLevelName);
		// The three survivors stay in the first slot of the equipped army.
		Assert.Equal(3, Save.Current.Player.GetEquippedArmy(0).Count);
		Assert.Equal(8 - 5, ArenaSession.Current.Score);
	}

	[Fact]
	public void ComputerKillsTheUsersLastStackAndTheBattleIsLost()
	{
		// The orcs (initiative 9, speed 20) strike first, and five of them at 20 damage far exceed
		// the peasants' 2 × 5 hit points.
		Arena(1, Creature("Peasant", 5, 1, 1, 1), 2, Creature("Orc", 50, 20, 20, 9), 5);
		Host.Frames(40);
		Assert.Empty(Host.errors);
		Assert.False(BattleResult.win);
		// A lost arena battle lands on the main menu scene.
		Assert.Equal("b1_mainmenu", Application.loadedLevelName);
	}

	[Fact]
	public void ComputerAttacksTheNearestUserStack()
	{
		ArenaSession.StartNew().EnemyArmy.Add(new PlayerArmy { Creature = Creature("Orc", 50, 20, 20, 5), Count = 1 });
		Save.Current.Player.AddCreatures(Creature("Knight", 10, 1, 10, 9), 5);
		Save.Current.Player.AddCreatures(Creature("Peasant", 10, 1, 1, 1), 5);
		BattleScene scene = LoadBattle("arena_battle_1");
		CreatureStack knights = scene.currentStack, peasants = scene.userPlayer.aliveArmy.Single(s => s != knights);
		// Moving the knights to (9,3) makes them the orc's nearest target. Its 20 damage kills two
		// of the 10-hit-point knights and leaves the peasants untouched.
		Tap(scene.field.GetTileAtIndex(9, 3), 30);
		Host.Frames(30);
		Assert.Equal((3, 5), (knights.count, peasants.count));
		Assert.Empty(Host.errors);
	}

	[Theory]
	[InlineData(24, 0, 1, 6)]
	[InlineData(12, 50, 3, 4)]
	[InlineData(200, 0, 0, 0)]
	public void DamageKillsWholeUnitsAfterDefence(int damage, int defense, int count, int hitPoints)
	{
		// Each of the twelve peasants deals damage / 12 against three walls of 10 hit points (30
		// in total). For 24, the total is 24, killing two and leaving one at 6. For 12, 50 defence
		// halves the 12 to 6, leaving three with the top one at 4. For 200, the total is 16 × 12 =
		// 192, which kills all and removes the stack from aliveCreatures.
		BattleScene scene = Arena(1, Creature("Peasant", 10, damage / 12, 1, 9), 12, Creature("Wall", 10, 1, 1, 1), 3);
		CreatureStack wall = scene.cpuPlayer.aliveArmy.Single();
		wall.creature.attributes.physicalDefense = defense;
		// Attack is called directly, outside the turn flow, with a freshly acquired animation
		// sequence.
		scene.Attack(scene.currentStack, wall, scene.currentStack.creature.defaultAction, AnimationSequence.Acquire());
		Assert.Equal(count, wall.count);
		Assert.Equal(hitPoints, wall.hitPoints);
		Assert.Equal(count == 0, !scene.aliveCreatures.Contains(wall));
	}

	[Theory]
	[InlineData(0.42f, 1, 0, 16)]
	[InlineData(0.42f, 10, 0, 10)]
	[InlineData(0.01f, 10, 5, 5)]
	public void KillCostIsTheValueOfLossesTimesFactorInSteps(float factor, int step, int min, int cost)
	{
		BattleScene scene = Arena(1, Creature("Peasant", 10, 1, 1, 9), 12, Creature("Wall", 10, 1, 1, 1), 5);
		CreatureStack wall = scene.cpuPlayer.aliveArmy.Single();
		// Forty damage kills four of the five 10-hit-point walls. Factor 0.42 is expected to give
		// 16, a step of 10 brings that to 10, and with factor 0.01 the minimum of 5 applies.
		wall.TakeDamage(40);
		Assert.Equal(cost, scene.CalculateKillCost(scene.cpuPlayer, factor, step, min));
	}

	[Fact]
	public void TurnsGoByInitiativeAndAnInstantTurnKeepsTheActionPoints()
	{
		// The wolves at initiative 7 go before the knights at 5 and spend their one point of
		// speed.
		BattleScene scene = Arena(1, Creature("Knight", 10, 1, 10, 5), 5, Creature("Wolf", 10, 1, 1, 7), 5);
		CreatureStack wolves = scene.cpuPlayer.aliveArmy.Single();
		CreatureStack knights = scene.userPlayer.aliveArmy.Single();
		Host.Frames(10);
		Assert.Equal(1, wolves.actionPointsSpent);
		Assert.Same(knights, scene.currentStack);
		// The instant turn runs as its own actor. After its move the knights still hold the turn
		// with 0 points spent. The loop waits for that actor to finish before checking the regular
		// turn's cost and that the wolves act next.
		scene.AddInstantTurn(knights);
		Tap(scene.field.GetTileAtIndex(3, 3), 30);
		Assert.Same(knights, scene.currentStack);
		Assert.Equal(BattleSceneActorType.InstantCreature, scene.currentActor.type);
		Assert.Equal(0, knights.actionPointsSpent);
		Tap(scene.field.GetTileAtIndex(4, 3), 0);
		while (scene.currentActor.type == BattleSceneActorType.InstantCreature)
		{
			Host.Frame();
		}
		Assert.Equal(2, knights.actionPointsSpent);
		Assert.Same(wolves, scene.currentStack);
	}

	[Fact]
	public void HelpModeOpensTheInfoOfATappedStackOrIconAndEndsWhenItCloses()
	{
		BattleScene scene = Arena(1, Creature("Knight", 10, 1, 10, 5), 5, Creature("Wolf", 10, 1, 1, 1), 5);
		CreatureStack wolves = scene.cpuPlayer.aliveArmy.Single();
		// Help mode enables the help buttons on stacks and on the first icon but not the fourth.
		// Pressing the wolves' button opens the full info for their metadata.
		Tap("Battle/HelpButton", 2);
		Assert.True(scene.helpButton.isSelected);
		Assert.True(wolves.indication.helpButton.IsEnabled);
		Assert.True(scene.helpIconButtons[0].IsEnabled);
		Assert.False(scene.helpIconButtons[3].IsEnabled);
		Assert.True(wolves.indication.helpButton.Press());
		Host.Frames(20);
		UnitInfoFullPopup popup = Object.FindObjectOfType(typeof(UnitInfoFullPopup)) as UnitInfoFullPopup;
		Assert.Same(wolves.creature.metadata, popup.creature);
		popup.Close(null);
		Host.Frames(20);
		// Closing the popup also ends help mode.
		Assert.False(scene.helpButton.isSelected);
		Assert.False(wolves.indication.helpButton.IsEnabled);
		Tap("Battle/HelpButton", 2);
		// With no ability, the ability help shows the NoAbility popup with the "ability_none"
		// icon.
		Tap("Battle/AbilityHelp", 20);
		InfoPopup info = Object.FindObjectOfType(typeof(InfoPopup)) as InfoPopup;
		Assert.Equal("Popups.NoAbility.Title", info.titleText.text);
		Assert.Equal("ability_none", info.icon.spriteName);
		info.Close(null);
		Host.Frames(20);
		Assert.False(scene.helpButton.isSelected);
		Assert.False(scene.helpIconButtons[0].IsEnabled);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void WonMissionPaysTheRewardAndXpRecordsTheOutcomeOnTheMapAndReturns()
	{
		Save.Current.Player.AddCreatures(Creature("Peasant", 10, 2, 3, 9), 12);
		Creature("Scout", 8, 2, 4, 6);
		Creature("Footman", 12, 3, 3, 4);
		// missionNode and missionEvent name where the outcome is recorded on the map, and the win
		// clears missionNode.
		BattleScene.missionNode = "village";
		BattleScene.missionEvent = "bandits";
		int gold = Save.Current.Player.Gold;
		BattleScene scene = LoadBattle("b1_mission_1_2");
		foreach (CreatureStack enemy in scene.cpuPlayer.aliveArmy.ToArray())
		{
			// Every enemy is killed with 999 damage first, so the battle resolves as won after the
			// user's move to (2,3).
			scene.DealDamage(enemy, 999, null, null, AnimationSequence.Acquire());
		}
		Tap(scene.field.GetTileAtIndex(2, 3), 30);
		Host.Frames(20);
		Assert.Empty(Host.errors);
		Assert.True(BattleResult.win);
		Assert.Equal(gold + 100, Save.Current.Player.Gold);
		Assert.Equal(10, BattleResult.xp);
		// The win is logged in the first notification of the bandits event on the village node.
		Assert.True(Save.Current.WorldMap.data.Object("nodes").Object("village").Object("events").Object("bandits").Array("notifications").Object(0).Bool("win"));
		Assert.Null(BattleScene.missionNode);
		Assert.Equal("b1_worldmap", Application.loadedLevelName);
	}

	[Fact]
	public void ExitButtonLeavesTheArenaThroughTheScriptsOnExit()
	{
		KnightsAgainstWolves();
		Tap("Battle/ExitButton", 30);
		Assert.Empty(Host.errors);
		Assert.Equal("b1_mainmenu", Application.loadedLevelName);
	}

	[Fact]
	public void EquippedBeltRaisesOnlyTheUsersScoutsDefence()
	{
		Host.RegisterPrefab("Book 1/Items/BanditBelt", () =>
		{
			Item belt = Build.Add<Item>("BanditBelt");
			belt.className = "BanditBelt";
			belt.slot = PlayerItemSlot.Belt;
			belt.gameObject.AddComponent<Braveland.Book1.BeltBanditEffect>().value = 20;
			return belt.gameObject;
		});
		// The belt is loaded through Resources from the factory registered just above and then
		// equipped.
		Save.Current.Player.SetEquippedItem(PlayerItemSlot.Belt, ((GameObject)Resources.Load("Book 1/Items/BanditBelt")).GetComponent<Item>());
		Save.Current.Player.AddCreatures(Creature("Scout", 10, 1, 3, 9), 5);
		BattleScene scene = LoadBattle("b1_mission_1_2");
		CreatureStack user = scene.userPlayer.aliveArmy.Single();
		CreatureStack enemy = scene.cpuPlayer.aliveArmy.First(s => s.creature.metadata.className == "Scout");
		// The belt adds 20 defence only to the user's scouts. The enemy scout of the same class
		// stays at 0 with no effect sprite, while the user's shows "arrow_green".
		Assert.Equal(20, user.GetEffectiveAttributes().physicalDefense);
		Assert.Equal(0, enemy.GetEffectiveAttributes().physicalDefense);
		Assert.Equal("arrow_green", user.indication.effect.spriteName);
		Assert.True(string.IsNullOrEmpty(enemy.indication.effect.spriteName));
		scene.ShowUnitInfoFull(user.creature.metadata);
		Host.Frame();
		// The full info popup shows that defence as a percentage.
		Assert.Equal("20%", Text("UnitInfoFullPopup(Clone)/_physDefText"));
	}

	[Fact]
	public void LootStopsTheWalkAddsOneBonusPickedByWeightAndCountsTheChest()
	{
		Save.Current.Player.AddCreatures(Creature("Peasant", 10, 2, 3, 9), 12);
		Creature("Scout", 8, 2, 4, 6);
		BattleScene scene = LoadBattle("b1_mission_1_2");
		LootRandomEffect chest = Build.Find("Field/Chest").GetComponent<LootRandomEffect>();
		// never keeps its default successPercent while always has 100. Only the +7 defence is
		// applied, and speed stays at the peasants' 3.
		LootBonusEffect never = chest.gameObject.AddComponent<LootBonusEffect>();
		LootBonusEffect always = chest.gameObject.AddComponent<LootBonusEffect>();
		never.bonus.speed = 5;
		always.successPercent = 100;
		always.bonus.physicalDefense = 7;
		chest.effects = new LootEffect[] { never, always };
		FieldTile tile = chest.tile;
		// The chest tile stops a walk, so the tap ends the move on the chest and picks it up.
		Assert.True(tile.shouldStop);
		Tap(tile, 30);
		CreatureAttributes attributes = scene.userPlayer.aliveArmy[0].GetEffectiveAttributes();
		Assert.Equal((7, 3), (attributes.physicalDefense, attributes.speed));
		Assert.Empty(tile.placeables);
		// The chest object is destroyed (Unity's bool conversion gives false), and one pick fills
		// "chest" and a third of "chest_3".
		Assert.False(chest);
		Assert.Equal(1, Save.Current.Progress.chestsPicked);
		Assert.Equal(new[] { 1f, 1f / 3 }, new[] { "chest", "chest_3" }.Select(id => Achievements.Current.data.Single(a => a.id == id).progress));
	}

	[Theory]
	[InlineData(5, 3)]
	[InlineData(3, 6)]
	public void PositionsAndTileIndicesConvertBothWays(int x, int y)
	{
		Field field = KnightsAgainstWolves().field;
		FieldTile tile = field.GetTileAtIndex(x, y);
		Assert.Equal((x, y), (tile.tileX, tile.tileY));
		Vector3 p = field.GetPositionAtIndex(x, y);
		// A point 10 right and 5 below the tile's position still maps back to that tile.
		Assert.Same(tile, field.GetTileAtPosition(new Vector2(p.x + 10, p.y - 5)));
	}

	[Fact]
	public void ObstaclesBlockAndHideTheirTilesAndPlaceablesMaySpanTiles()
	{
		BattleScene scene = KnightsAgainstWolves(3);
		FieldTile rock = Build.Find("Field/Rock1").GetComponent<Obstacle>().tile;
		// On arena_battle_3, the rock's tile is hidden, blocks passage and is free for no
		// creature.
		Assert.True(rock.isHidden);
		Assert.False(rock.isPassableThrough);
		Assert.False(rock.IsFreeForCreature(null));
		Placeable wagon = Build.Add<Placeable>("Wagon", scene.field);
		// additionalTiles are offsets from the anchor tile, so (1, 0) from (2,2) adds (3,2). A
		// spanned tile stays passable but is not free for an obstacle.
		wagon.additionalTiles = new[] { new PPTech.IntVector2(1, 0) };
		scene.field.AssignPlaceable(wagon, scene.field.GetTileAtIndex(2, 2));
		Assert.Equal(new[] { scene.field.GetTileAtIndex(2, 2), scene.field.GetTileAtIndex(3, 2) }, wagon.tiles);
		Assert.True(scene.field.GetTileAtIndex(3, 2).isPassableThrough);
		Assert.False(scene.field.GetTileAtIndex(3, 2).IsFreeFor(Build.Add<Obstacle>("Stone")));
		// A bare stack with no creature can still be assigned to a tile.
		CreatureStack bare = Build.Object("Bare").AddComponent<CreatureStack>();
		scene.field.AssignStackToTile(bare, scene.field.GetTileAtIndex(5, 4));
		Assert.Same(bare, scene.field.GetTileAtIndex(5, 4).creature);
	}

	[Fact]
	public void InfernalPointsGiveFreeTilesOfOneSet()
	{
		BattleScene scene = KnightsAgainstWolves();
		InfernalPoints points = Build.Object("Infernal").AddComponent<InfernalPoints>();
		Field field = scene.field;
		Vector3 user = field.GetPositionAtIndex(1, 3);
		Vector3 free = field.GetPositionAtIndex(4, 3);
		// Of the three locations, the user's tile is taken, and only (4,3) is expected back for
		// one stack.
		points.gameObject.AddComponent<InfernalPointsSet>().locations = new[] { new Vector2(user.x, user.y), new Vector2(free.x, free.y), new Vector2(free.x + 80, free.y) };
		var tiles = new System.Collections.Generic.List<FieldTile>();
		points.FillTilesFor(null, 1, tiles);
		Assert.Equal(new[] { field.GetTileAtIndex(4, 3) }, tiles);
	}

	[Fact]
	public void TileQueuesFlyoutsStacksIndicatorsAndShowsTheLastBody()
	{
		BattleScene scene = KnightsAgainstWolves();
		FieldTile tile = scene.field.GetTileAtIndex(5, 3);
		FlyOut first = Object.Instantiate(scene.flyOutPrototype);
		FlyOut second = Object.Instantiate(scene.flyOutPrototype);
		// The second fly-out waits disabled until the first has travelled newFlyoutDistance, which
		// 12 frames cover here.
		tile.AddFlyOut(first);
		tile.AddFlyOut(second);
		Assert.False(second.enabled);
		Host.Frames(12);
		Assert.True(second.enabled);
		Assert.True(first.travelled >= scene.field.newFlyoutDistance);
		EffectFieldTileIndicator up = Build.Fill(Build.Object("Up").AddComponent<EffectFieldTileIndicator>());
		EffectFieldTileIndicator down = Build.Fill(Build.Object("Down").AddComponent<EffectFieldTileIndicator>());
		up.Configure(true, EffectFieldTileIndicatorType.Speed);
		// Each indicator added to a tile sits indicatorYStep above the one before it.
		tile.AddIndicator(up, 10f);
		tile.AddIndicator(down, 10f);
		Assert.Equal(scene.field.indicatorYStep, down.transform.position.y - up.transform.position.y, 3);
		CreatureStack knights = scene.userPlayer.aliveArmy.Single();
		CreatureStack wolves = scene.cpuPlayer.aliveArmy.Single();
		// Of the bodies on a tile, only the one added last stays visible.
		tile.AddDeadCreature(knights);
		tile.AddDeadCreature(wolves);
		Assert.False(knights.creature.isVisible);
		Assert.True(wolves.creature.isVisible);
	}
}
