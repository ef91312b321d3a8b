/*
 * Appends up to maxCount free tiles to target, taking locations in order. Each location is in
 * field-local coordinates and is converted to world space before the tile lookup; missing or
 * occupied tiles are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfernalPointsSet : MonoBehaviour
{
	public Vector2[] locations;

	public void FillTilesFor(Creature creature, int maxCount, List<FieldTile> target)
	{
		if (locations == null)
		{
			return;
		}

		Field field = BattleScene.current.field;
		Transform fieldTransform = field.transform;
		for (int i = 0; i < locations.Length; ++i)
		{
			if (maxCount <= 0)
			{
				break;
			}
			FieldTile tile = field.GetTileAtPosition(fieldTransform.localToWorldMatrix.MultiplyPoint(locations[i]));
			if (!tile || !tile.IsFreeForCreature(creature))
			{
				continue;
			}
			target.Add(tile);
			--maxCount;
		}
	}
}
