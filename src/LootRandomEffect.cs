/*
 * Applies one effect chosen at random, using each effect's successPercent as its weight.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class LootRandomEffect : Loot
{
	protected override void ApplyEffects(AnimationSequence animationSequence, CreatureStack activator)
	{
		if (effects == null || effects.Length == 0)
		{
			return;
		}
		int probabilityMax = 0;
		for (int i = 0; i < effects.Length; i++)
		{
			probabilityMax += effects[i].successPercent;
		}
		// Integer roll in [0, total). Example: weights 20, 30 and 50 give a total of 100; a roll
		// of 45 passes 20, falls below 50 and picks index 1. If every weight is zero, no roll is
		// below a running total and the last effect is used.
		float randomProbability = Random.Range(0, probabilityMax);
		probabilityMax = 0;
		int index = 0;
		for (int i = 0; i < effects.Length; i++)
		{
			index = i;
			probabilityMax += effects[i].successPercent;
			if (randomProbability < probabilityMax)
			{
				break;
			}
		}
		if (index < effects.Length)
		{
			effects[index].Apply(null, activator, 1, animationSequence);
		}
	}
}
