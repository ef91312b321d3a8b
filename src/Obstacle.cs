/*
 * Placeable that is never passable and always hides the tile under it.
 */
using UnityEngine;

public class Obstacle : Placeable
{
	public override bool isPassable
	{
		get
		{
			return false;
		}
	}

	public override bool hideTile
	{
		get
		{
			return true;
		}
	}
}
