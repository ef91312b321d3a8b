/*
 * Moves the current creature stack along a shortest path to scene.targetTile as a coroutine.
 * CalculatePoints fills points from the target back to the start, and Logic consumes that list
 * from its end, moving at moveSpeed each frame. One action point is spent per tile entered when
 * useActionPoints is set, and the walk stops early on a tile whose placeables stop movement. The
 * stack is then snapped to its final tile and attached to it, and the OnCreatureMoved scripts and
 * tile actions run before the state ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PPTech;

public class MoveToTileState : BattleStateBase
{
	public bool useActionPoints = true;

	public override IEnumerator Logic()
	{
		CalculatePoints();
		// Skips trailing entries equal to the current tile. If no path was found, points holds
		// only the target, so t is 0.
		int t = points.Count - 1;
		while (t >= 0 && points[t] == scene.currentStack.tile)
		{
			--t;
		}
		if (t >= 0)
		{
			Creature creature = scene.currentStack.creature;
			IAnimation animation = creature.SetMoving();
			// Clears every tile accent before moving, which also stops their particles and pulses.
			HideAccents();
			Transform trans = scene.currentStack.transform;
			Vector3 position = trans.position;
			FieldTile tile = points[t];
			Vector3 target = tile.transform.position;
			target.x = Mathf.Round(target.x);
			target.y = Mathf.Round(target.y);

			// MOVE START ANIMATION
			if (!string.IsNullOrEmpty(creature.moveStartEvent))
			{
				// Retain keeps the animation alive while this waits for the move-start event or
				// for the animation to end.
				animation.Retain();
				while (animation.currentEvent != creature.moveStartEvent && !animation.isFinished)
				{
					yield return null;
				}
				animation.Release();
			}

			bool needStop = false;
			while (true)
			{
				yield return null;

				// Distance budget for this frame, and whatever is left after reaching a tile
				// carries over to the next one. Example: speed 200 and a 0.05 s frame give 10
				// units; with 4 units left to the current tile, the creature reaches it and moves
				// 6 units toward the next.
				float scale = creature.moveSpeed * Time.deltaTime;
				while (true)
				{
					Vector3 direction;
					// Gives the distance and the unit direction from the target toward the
					// creature, so the new position is rebuilt from the target backward along that
					// direction.
					float distance = (position - target).NormalizeV2(out direction);

					if (distance > scale)
					{
						distance -= scale;
						position.x = target.x + direction.x * distance;
						position.y = target.y + direction.y * distance;
						
						// Apply appoinment
						trans.position = position;
						creature.SetZ(scene.field.GetZForY(position.y));
						creature.Look(direction.x > 0);
						break;
					}

					if (useActionPoints)
					{
						scene.currentStack.actionPointsSpent++;
					}

					if (tile.shouldStop)
					{
						// NewCreature will stop running next AILogicState
						AILogicState.instance.NewCreature();
						needStop = true;
						break;
					}

					--t;
					if (t < 0)
					{
						needStop = true;
						break;
					}

					scale -= distance;
					position = target;
					tile = points[t];
					target = tile.transform.position;
					target.x = Mathf.Round(target.x);
					target.y = Mathf.Round(target.y);
				}
				if (needStop)
				{
					break;
				}
			}
			
			// The final snap uses the rounded tile position at depth 45 before the stack is
			// attached to the tile.
			target = tile.transform.position;
			target.x = Mathf.Round(target.x);
			target.y = Mathf.Round(target.y);
			target.z = 45f;
			trans.position = target;
			creature.SetZ(scene.field.GetZForY(target.y));

			tile.AttachStack(scene.currentStack);

			creature.SetIdle();

			// Runs each scene script's OnCreatureMoved, yielding whatever the runner yields.
			var runner = new BattleScene.ScriptRunner2<CreatureStack>(scene.scripts, (s, a) => s.OnCreatureMoved(a), scene.currentStack);
			while (runner.MoveNext())
			{
				yield return runner.Current;
			}

			var anim = AnimationSequence.Acquire();
			scene.AnimateTileActions(scene.currentStack, anim);
			while (!anim.CheckFinished())
			{
				yield return null;
			}
			anim.Release();
		}
	}

	public static MoveToTileState instance = new MoveToTileState();

	void HideAccents()
	{
		FieldTile tile;
		FieldTile[,] tiles = scene.field.tiles;
		int width = tiles.GetLength(0);
		int height = tiles.GetLength(1);

		for (int i = 0; i < width; ++i)
		{
			for (int j = 0; j < height; ++j)
			{
				tile = tiles[i, j];
				if (tile == null)
				{
					continue;
				}
				tile.accent = FieldTileAccent.None;
			}
		}
	}

	// FIELDS AND METHODS - x MOVE ALGORITHM ===================================

	List<FieldTile> points = new List<FieldTile>();

	/// <summary>
	/// Breadth-first search from the stack's tile, marking each reached tile with its step count.
	/// Only tiles that can be passed through are entered, so the target must be passable through as
	/// well, and the search stops as soon as the target is marked.
	/// </summary>
	void CalculatePoints()
	{
		points.Clear();
		points.Add(scene.targetTile);

		var to = scene.targetTile.index;

		UtilityMap map = scene.AcquireUtilityMap();
		var from =  scene.currentStack.tile.index;
		var field = scene.field;

		var utilityTiles = map.map;
		utilityTiles[from.x, from.y].marked = true;
		utilityTiles[from.x, from.y].value = 0;
		map.queue.Clear();
		map.queue.Enqueue(from);
		bool found = false;
		while (map.queue.Count > 0)
		{
			IntVector2 index = map.queue.Dequeue();
			int value = utilityTiles[index.x, index.y].value + 1;

			foreach (var dir in Utilities.Directions)
			{
				IntVector2 pos = index + dir;
				var tile = field.GetTileAtIndex(pos);
				if (tile == null || utilityTiles[pos.x, pos.y].marked || !tile.isPassableThrough)
				{
					continue;
				}
				utilityTiles[pos.x, pos.y].marked = true;
				utilityTiles[pos.x, pos.y].value = value;

				if (pos == to)
				{
					found = true;
					break;
				}

				map.queue.Enqueue(pos);
			}
			if (found)
			{
				break;
			}
		}

		// Walks back from the target, each step taking the first neighbour marked one step lower,
		// until step 0, the start tile. Example: a target at step 3 adds tiles at steps 2, 1 and
		// 0, giving points [target, t2, t1, start].
		if (found)
		{
			int value = utilityTiles[to.x, to.y].value;
			while (value > 0)
			{
				--value;
				foreach (var dir in Utilities.Directions)
				{
					IntVector2 pos = to + dir;
					var tile = scene.field.GetTileAtIndex(pos);
					if (tile == null || !utilityTiles[pos.x, pos.y].marked || utilityTiles[pos.x, pos.y].value != value)
					{
						continue;
					}
					points.Add(tile);
					to = pos;
					break;
				}
			}
		}

		scene.ReleaseUtilityMap(map);
	}
}
