using UnityEngine;

/// <summary>
/// A scene slot that decides whether it fields a stack and then spawns the stack's creature.
/// </summary>
public abstract class CreatureStackBuilderBase : MonoBehaviour
{
	/// <summary>
	/// True when the slot fields a stack; otherwise the slot destroys itself.
	/// </summary>
	public abstract bool Configure();

	/// <summary>
	/// Sets the stack's count and returns a fresh, unparented creature; runs once per slot.
	/// </summary>
	public abstract Creature ConfigureStack(CreatureStack stack);
}
