/*
 * Picks one InfernalPointsSet on this object at random on the first call and reuses it afterwards.
 * If there are no sets, _set stays null and the next call looks again.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class InfernalPoints : MonoBehaviour
{
	InfernalPointsSet _set;

	public void FillTilesFor(Creature creature, int maxCount, List<FieldTile> target)
	{
		if (_set == null)
		{
			InfernalPointsSet[] sets = GetComponents<InfernalPointsSet>();
			if (sets.Length == 0)
			{
				return;
			}
			_set = sets[Random.Range(0, sets.Length)];
		}

		_set.FillTilesFor(creature, maxCount, target);
	}
}
