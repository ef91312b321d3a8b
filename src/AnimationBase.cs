using UnityEngine;

/// <summary>
/// A battle animation object, played by an AnimationSequence.
/// </summary>
public abstract class AnimationBase : MonoBehaviour
{
	public abstract void Play();

	/// <summary>
	/// Name of the last animation event fired.
	/// </summary>
	public abstract string currentEvent { get; }

	public abstract bool isFinished { get; }

	/// <summary>
	/// A playable copy of the prototype, for the caller to configure before playing it.
	/// </summary>
	public static AnimationBase GetAnimation(AnimationBase prototype)
	{
		return Instantiate(prototype);
	}
}
