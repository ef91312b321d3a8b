/*
 * Base for objects placed on the field. The tiles list is created on first access, while tile
 * returns the first entry, or null, without creating it. isPassableThrough is true when the object
 * is passable or can be passed through. The default footprint is the single anchor offset zero.
 */
using PPTech;
using System.Collections.Generic;
using UnityEngine;

public abstract class FieldObject : MonoBehaviour {

	private List<FieldTile> _tiles = null;

	public FieldTile tile {
		get { return _tiles != null && _tiles.Count > 0 ? _tiles[0] : null; }
	}
	
	public List<FieldTile> tiles {
		get { return _tiles ?? (_tiles = new List<FieldTile>(1)); }
	}

    protected virtual bool canBePassedThrough {
        get { return false; }
    }

    public virtual bool isPassable {
        get { return true; }
    }

    public bool isPassableThrough {
        get { return isPassable || canBePassedThrough; }
    }

    public virtual void FillOccupiedTiles(List<IntVector2> target) {
        target.Add(IntVector2.zero);
    }

    public abstract FieldObjectType type { get; }

}
