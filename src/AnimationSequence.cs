using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animations played together; finished ones are destroyed, and an empty sequence is finished.
/// Pooled: Acquire one, poll CheckFinished, then Release it.
/// </summary>
public class AnimationSequence
{
	static readonly Stack<AnimationSequence> _pool = new Stack<AnimationSequence>();

	readonly List<AnimationBase> _animations = new List<AnimationBase>();

	public static AnimationSequence Acquire()
	{
		return _pool.Count > 0 ? _pool.Pop() : new AnimationSequence();
	}

	public void Release()
	{
		_animations.Clear();
		_pool.Push(this);
	}

	/// <summary>
	/// Starts the animation on the tile of the given stack.
	/// </summary>
	public void Play(AnimationBase animation, CreatureStack stack, FieldTile tile)
	{
		animation.transform.position = tile.transform.position;
		animation.gameObject.SetActive(true);
		animation.Play();
		_animations.Add(animation);
	}

	public bool CheckFinished()
	{
		for (int i = _animations.Count - 1; i >= 0; --i)
		{
			if (_animations[i].isFinished)
			{
				Object.Destroy(_animations[i].gameObject);
				_animations.RemoveAt(i);
			}
		}
		return _animations.Count == 0;
	}
}
