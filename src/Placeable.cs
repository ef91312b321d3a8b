using System.Collections.Generic;
using UnityEngine;
using PPTech;

public class Placeable : FieldObject
{
	public IntVector2[] additionalTiles;

	public override FieldObjectType type
	{
		get
		{
			return FieldObjectType.Placeable;
		}
	}

	public virtual bool stopMovement
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Indicates that any tile under placeable should be invisible,
	/// even when it's active, but not hovered or selected.
	/// </summary>
	public virtual bool hideTile
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Adds extra occupied offsets for placeables that span several tiles.
	/// </summary>
	public override void FillOccupiedTiles(List<IntVector2> target)
	{
		base.FillOccupiedTiles(target);
		if (additionalTiles != null)
		{
			target.AddRange(additionalTiles);
		}
	}
}
