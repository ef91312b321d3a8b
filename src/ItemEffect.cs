using UnityEngine;

/// <summary>
/// A bonus of an item to the stacks it can affect; Affect adds to the passed attributes.
/// </summary>
public abstract class ItemEffect : MonoBehaviour
{
	public abstract bool CanAffect(CreatureStack stack);

	public abstract void Affect(CreatureStack target, CreatureAttributes attributes);
}
