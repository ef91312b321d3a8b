/*
 * Represents one field cell with up to six neighbours. It holds at most one live creature stack, a
 * list of placeables and a pile of dead creature stacks, and works out from them whether the tile
 * can be passed or entered. The accent and border setters drive the tile sprite, the indicator
 * sprite, the selection particles and a pulsing scale that Update animates. The attach methods
 * keep each placeable's tiles list in step with this tile's list and recompute whether the tile
 * sprite is hidden. Indicators are stacked in slots on the tile, and flyouts are queued so several
 * on one tile do not overlap. Awake must run before the accent setter or the attach methods,
 * because they use the cached sprite.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using PPTech;

public class FieldTile : MonoBehaviour
{
	public int tileY;
	public int tileX;
	public PPSprite borderSprite;
	public PPSprite indicatorSprite;
	public ParticleReference selected;
	public ParticleReference selected2;

	FieldTileAccent _accent;
	FieldTileBorder _border;
	List<FlyOut> _flyouts;
	List<FieldTileIndicator> _indicators;
	FlyOut _lastFlyout;
	List<Placeable> _placeables;
	ReadOnlyCollection<Placeable> _placeablesReadOnly;
	PPSprite _sprite;

	public ReadOnlyCollection<Placeable> placeables
	{
		get
		{
			// Creates the backing list lazily and wraps it only once. The read-only view reflects
			// the live list, so later AttachPlaceable additions show through it.
			return _placeablesReadOnly ?? (_placeablesReadOnly = (_placeables ?? (_placeables = new List<Placeable>(1))).AsReadOnly());
		}
	}

	public CreatureStack creature { get; set; }

	public List<CreatureStack> deadCreatures { get; set; }

	public Field field { get; set; }

	public IntVector2 index
	{
		get
		{
			return new IntVector2(tileX, tileY);
		}
	}

	public bool isHidden { get; private set; }

	/// <summary>
	/// Checks each placeable's isPassableThrough, which the path search uses, whereas
	/// IsFreeForObject checks isPassable. A creature standing here always blocks.
	/// </summary>
	public bool isPassableThrough
	{
		get
		{
			if (creature != null)
			{
				return false;
			}
			if (_placeables == null || _placeables.Count == 0)
			{
				return true;
			}
			for (int i = _placeables.Count - 1; i >= 0; --i)
			{
				if (!_placeables[i].isPassableThrough)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// True if any placeable here has stopMovement; MoveToTileState ends a walk on such a tile.
	/// </summary>
	public bool shouldStop
	{
		get
		{
			if (_placeables == null || _placeables.Count == 0)
			{
				return false;
			}
			for (int i = _placeables.Count - 1; i >= 0; --i)
			{
				if (_placeables[i].stopMovement)
				{
					return true;
				}
			}
			return false;
		}
	}

	public FieldTileAccent accent
	{
		get
		{
			return _accent;
		}
		set
		{
			// The early return keeps repeated assignments from restarting the particles or the
			// pulse.
			if (_accent == value)
			{
				return;
			}

			// Leaving Selected stops and clears its particles, and entering it starts them.
			// Selected2 is handled the same way, but only when that reference is set.
			if (_accent == FieldTileAccent.Selected)
			{
				selected.Stop();
				selected.Clear();
			}
			else if (value == FieldTileAccent.Selected)
			{
				selected.Play();
			}

			if (_accent == FieldTileAccent.Selected2)
			{
				if (selected2)
				{
					selected2.Stop();
					selected2.Clear();
				}
			}
			else if (value == FieldTileAccent.Selected2)
			{
				if (selected2)
				{
					selected2.Play();
				}
			}

			_accent = value;

			// The sprite name is the start sprite plus a suffix from accentMap, indexed by the
			// enum's integer value, so both maps need one entry per accent in enum order.
			_sprite.Play(_sprite.startSprite + accentMap[(int)_accent]);

			string indicatorName = indicatorMap[(int)_accent];
			indicatorSprite.Play(indicatorName);
			// The pulse runs only for accents that have an indicator sprite; an empty name stops a
			// running pulse and resets the scale.
			SetPulse(!String.IsNullOrEmpty(indicatorName));
		}
	}

	public FieldTileBorder border
	{
		get
		{
			return _border;
		}
		set
		{
			if (_border == value)
			{
				return;
			}
			_border = value;
			// Plays the sprite name that borderMap holds for the new border value.
			borderSprite.Play(borderMap[(int)_border]);
		}
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void Debug(Color color)
	{
	}

	public bool IsFreeFor(FieldObject obj)
	{
		return IsFreeForObject(obj);
	}

	/// <summary>
	/// Passes no object, so the shortcut for an object already on this tile never applies.
	/// </summary>
	public bool IsFreeForCreature(Creature creature)
	{
		return IsFreeForObject(null);
	}

	public Enumerator GetEnumerator()
	{
		return new Enumerator(this);
	}

	/// <summary>
	/// Returns the first placeable, in attach order, that is an Activatable, or null if there is
	/// none.
	/// </summary>
	public Activatable GetActivatable()
	{
		Activatable result = null;
		for (int i = 0; i < placeables.Count; i++)
		{
			result = placeables[i] as Activatable;
			if (result != null)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Moves the stack here: the previous tile's creature is cleared, and the stack's tiles list
	/// ends up holding only this tile. Attaching again to the same tile does nothing.
	/// </summary>
	public void AttachStack(CreatureStack stack)
	{
		if (stack.tile != null)
		{
			if (stack.tile == this)
			{
				return;
			}

			stack.tile.creature = null;
		}

		stack.tiles.Clear();
		stack.tiles.Add(this);

		creature = stack;
	}

	/// <summary>
	/// A repeat attach is ignored by checking the placeable's own tiles list. After adding, the
	/// tile is hidden if any placeable here has hideTile, and its sprite opacity is set to zero or
	/// restored to its start opacity.
	/// </summary>
	public void AttachPlaceable(Placeable placeable)
	{
		if (placeable.tiles.Contains(this))
		{
			return;
		}
		placeable.tiles.Add(this);
		if (_placeables == null)
		{
			_placeables = new List<Placeable>(1);
		}
		_placeables.Add(placeable);
		bool tileShouldBeHidden = false;
		for (int i = _placeables.Count - 1; i >= 0; --i)
		{
			if (_placeables[i].hideTile)
			{
				tileShouldBeHidden = true;
				break;
			}
		}
		_sprite.opacity = tileShouldBeHidden ? 0f : _sprite.startOpacity;
		isHidden = tileShouldBeHidden;
	}

	public void DetachPlaceable(Placeable placeable)
	{
		if (placeable == null)
		{
			return;
		}
		// Removal recomputes hiding the same way, so the tile reappears once no hiding placeable
		// is left.
		placeable.tiles.Remove(this);
		if (_placeables != null)
		{
			_placeables.Remove(placeable);
			bool tileShouldBeHidden = false;
			for (int i = _placeables.Count - 1; i >= 0; --i)
			{
				if (_placeables[i].hideTile)
				{
					tileShouldBeHidden = true;
					break;
				}
			}
			_sprite.opacity = tileShouldBeHidden ? 0f : _sprite.startOpacity;
			isHidden = tileShouldBeHidden;
		}
	}

	/// <summary>
	/// Indicators stack upward in slots, and the slot index times field.indicatorYStep is added to
	/// the offset.
	/// </summary>
	public void AddIndicator(FieldTileIndicator indicator, float offset)
	{
		Transform myTransform = transform;
		Vector3 position = myTransform.position;
		position.z = 40f;

		if (_indicators == null)
		{
			_indicators = new List<FieldTileIndicator>(2);
		}

		// Drops released or destroyed entries from the end only, stopping at the last live one, so
		// the list shrinks when the top slots free up.
		for (int i = _indicators.Count - 1; i >= 0; --i)
		{
			if (_indicators[i] != null && !_indicators[i].isReleased)
			{
				break;
			}
			_indicators.RemoveAt(i);
		}

		int foundIndex = -1;
		// Reuses the lowest free slot, otherwise appends a new one. Example: slots [live,
		// released, live] keep length 3, and the new indicator takes slot 1, one indicatorYStep
		// up.
		for (int i = 0; i < _indicators.Count; ++i)
		{
			if (_indicators[i] == null || _indicators[i].isReleased)
			{
				foundIndex = i;
				_indicators[i] = indicator;
				break;
			}
		}
		if (foundIndex == -1)
		{
			foundIndex = _indicators.Count;
			_indicators.Add(indicator);
		}

		offset += (float)foundIndex * field.indicatorYStep;

		position.y += offset;
		Transform indicatorTransform = indicator.transform;
		indicatorTransform.parent = myTransform;
		indicatorTransform.position = position;
	}

	public void AddFlyOut(FlyOut flyout)
	{
		Transform myTransform = transform;
		Vector3 position = myTransform.position;
		// The flyout starts newFlyoutHeight above the tile, at 5 units less than the field depth
		// for its row.
		position.z = field.GetZForY(position.y) - 5f;
		position.y += field.newFlyoutHeight;
        
		Transform flyoutTransform = flyout.transform;
		flyoutTransform.parent = myTransform;
		flyoutTransform.position = position;

		// Minimize blinking when there are many flyouts in the same tile
		if (_lastFlyout == null || _lastFlyout.travelled >= field.newFlyoutDistance)
		{
			_lastFlyout = flyout;
		}
		else
		{
			// Held flyouts are hidden and disabled. Update releases them one at a time, first in
			// first out, once the previous one has travelled newFlyoutDistance.
			flyout.opacityController.opacity = 0f;
			flyout.enabled = false;
			if (_flyouts == null)
			{
				_flyouts = new List<FlyOut>();
			}
			_flyouts.Add(flyout);
		}
	}

	/// <summary>
	/// Only the newest dead stack stays visible and every earlier one is made invisible, so corpses
	/// on one tile do not overlap.
	/// </summary>
	public void AddDeadCreature(CreatureStack stack)
	{
		if (deadCreatures == null)
		{
			deadCreatures = new List<CreatureStack>(1);
		}
		deadCreatures.Add(stack);

		for (int i = 0; i < deadCreatures.Count; ++i)
		{
			if (i == deadCreatures.Count - 1)
			{
				deadCreatures[i].creature.isVisible = true;
			}
			else
			{
				deadCreatures[i].creature.MakeInvisible(true);
			}
		}
	}

	public void RemoveDeadCreature(CreatureStack stack)
	{
		if (deadCreatures == null)
		{
			return;
		}
		// After removal the newest remaining stack is shown again.
		deadCreatures.Remove(stack);

		for (int i = 0; i < deadCreatures.Count; ++i)
		{
			if (i == deadCreatures.Count - 1)
			{
				deadCreatures[i].creature.isVisible = true;
			}
			else
			{
				deadCreatures[i].creature.MakeInvisible(true);
			}
		}
	}

	public CreatureStack GetTopDeadCreature()
	{
		if (deadCreatures == null || deadCreatures.Count == 0)
		{
			return null;
		}
		CreatureStack result = deadCreatures[deadCreatures.Count - 1];
		// Unity's bool conversion also rejects a destroyed stack. The top stack is returned only
		// if it is still dead and visible.
		return result && result.isDead && result.creature.isVisible ? result : null;
	}

	// UNITY

	void Awake()
	{
		// Cached here because the accent setter and the attach methods use _sprite.
		_sprite = GetComponent<PPSprite>();
		_pulsingTransform = indicatorSprite.transform;
	}

	void Update()
	{
		if (_flyouts != null && _flyouts.Count != 0)
		{
			// Try to run next flyout
			if (_lastFlyout == null || _lastFlyout.travelled >= field.newFlyoutDistance)
			{
				_lastFlyout = _flyouts[0];
				_flyouts.RemoveAt(0);
				_lastFlyout.opacityController.opacity = 1f;
				_lastFlyout.enabled = true;
			}
		}

		if (_pulsing)
		{
			_pulsingPhase += Time.deltaTime;
			// Scale moves between 1.0 and 0.92, taking 1.4 s each way. At phase 0.7, PingPong
			// gives 0.7, so scale = 1 - 0.08 * 0.5 = 0.96.
			float scale = 1.0f - 0.08f * Mathf.PingPong(_pulsingPhase, 1.4f) / 1.4f;
			_pulsingTransform.localScale = new Vector3(scale, scale, 1f);
		}
	}

	// INTERNAL

	static readonly string[] accentMap = new string[]
	{
		String.Empty,
		"_move_end",
		"_move_middle",
		"_move_end",
		"_move_middle",
		"_move_middle",
		"_move_middle",
		"_move_middle",
		"_move_middle",
		"_move_middle",
		"_move_middle",
		"_move_end"
	};

	/// <summary>
	/// Indexed by (int)FieldTileAccent, like accentMap; an empty entry means no indicator and no
	/// pulse.
	/// </summary>
	static readonly string[] indicatorMap = new string[]
	{
		String.Empty,			// None
		String.Empty,			// Move
		String.Empty,			// MoveUp
		String.Empty,			// MoveDown
		"target_enemy",			// MovePossibleTarget
		"target_enemy_half",	// MovePossibleTargetHalf
		"target_ally",			// MovePossibleAlly
		"target_any",			// MovePossibleAny
		"target_ally",			// MovePossibleCentralAlly
		String.Empty,			// Selected
		"target_infernal",		// MovePossibleTargetInfinite
		string.Empty			// Selected2
	};

	/// <summary>
	/// Indexed by (int)FieldTileBorder, and the entry is passed straight to borderSprite.Play.
	/// </summary>
	static readonly string[] borderMap = new string[]
	{
		String.Empty,			// None
		"plah_hover",			// Hover
	};

	/// <summary>
	/// An object already on this tile always fits. Otherwise a creature blocks, and any impassable
	/// placeable blocks. A placeable may not join a tile that already holds placeables, while a
	/// null or non-placeable object fits when every placeable here is passable.
	/// </summary>
	bool IsFreeForObject(FieldObject obj)
	{
		// We can move through 'obj'
		if (obj != null && obj.tile == this)
		{
			return true;
		}
		if (creature)
		{
			return false;
		}
		if (_placeables == null || _placeables.Count == 0)
		{
			return true;
		}
		for (int i = _placeables.Count - 1; i >= 0; --i)
		{
			if (!_placeables[i].isPassable)
			{
				return false;
			}
		}
		if (obj && obj.type == FieldObjectType.Placeable)
		{
			return false;
		}
		return true;
	}

	bool _pulsing;
	float _pulsingPhase;
	Transform _pulsingTransform;

	/// <summary>
	/// Starting the pulse resets the phase so it begins at full scale; stopping it restores a scale
	/// of one.
	/// </summary>
	void SetPulse(bool value)
	{
		if (value == _pulsing)
		{
			return;
		}
		_pulsing = value;
		if (value)
		{
			_pulsingPhase = 0f;
		}
		else
		{
			_pulsingTransform.localScale = Vector3.one;
		}
	}

	// CLASSES

	public struct Enumerator : System.Collections.IEnumerator, System.IDisposable, System.Collections.Generic.IEnumerator<FieldTile>
	{
		/// <summary>
		/// Lets foreach over a tile visit its existing neighbours without allocating. MoveNext
		/// tries Utilities.Directions 0 to 5 in order and skips any offset that has no tile.
		/// </summary>
		public Enumerator(FieldTile center)
		{
			this.center = center;
			this.i = -1;
			this.tile = null;
		}

		FieldTile center;
		int i;
		FieldTile tile;

		// System.Collections.IEnumerator

		object System.Collections.IEnumerator.Current
		{
			get
			{
				return tile;
			}
		}

		public bool MoveNext()
		{
			while (true)
			{
				++i;
				if (i >= 6)
				{
					return false;
				}
				tile = center.field.GetTileAtIndex(center.tileX + Utilities.Directions[i].x, center.tileY + Utilities.Directions[i].y);
				if (tile != null)
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Only rewinds the index; Current keeps the last tile until the next MoveNext.
		/// </summary>
		public void Reset()
		{
			i = -1;
		}

		// System.Collections.Generic.IEnumerator<FieldTile>

		public FieldTile Current
		{
			get
			{
				return tile;
			}
		}

		// System.IDisposable

		public void Dispose()
		{
			tile = null;
			center = null;
		}
	}
}
