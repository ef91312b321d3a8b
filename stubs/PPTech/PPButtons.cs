// Stand-in for the toolkit's buttons: Press() taps a button the way a touch does, running Tap with the
// button and raising fireAction until the frame's LateUpdate, unless it is disabled, ignores input or lies
// under a touch layer (a popup's) made after it.
using System;
using UnityEngine;

/// <summary>Starts at Normal so state - 1 indexes pressed, disabled and hover sprites.</summary>
public enum PPButtonState
{
	Normal = 1,
	Pressed,
	Disabled,
	Hover
}

public class PPButtonBase : MonoBehaviour
{
	/// <summary>A field, not an event: callers assign it and clear it with null.</summary>
	public Action<PPButtonBase> Tap;

	public int Index;

	public string Tag;

	public Component ComponentReference;

	/// <summary>False makes the button ignore taps without showing it disabled.</summary>
	public bool ShouldReceiveInput = true;

	[SerializeField]
	private bool _isEnabled = true;

	/// <summary>True from a tap until the end of that frame.</summary>
	public bool fireAction { get; private set; }

	public PPButtonState state
	{
		get { return _isEnabled ? PPButtonState.Normal : PPButtonState.Disabled; }
	}

	public bool IsEnabled
	{
		get { return _isEnabled; }
		set
		{
			_isEnabled = value;
			ShowState();
		}
	}

	/// <summary>True when a touch layer of a root object made after this button's root catches the touches.</summary>
	private bool Covered()
	{
		Transform root = Root(transform);
		foreach (PPTouchLayer layer in FindObjectsOfType(typeof(PPTouchLayer)))
		{
			Transform other = Root(layer.transform);
			if (other != root && other.gameObject.GetInstanceID() > root.gameObject.GetInstanceID())
			{
				return true;
			}
		}
		return false;
	}

	private static Transform Root(Transform t)
	{
		return t.parent == null ? t : Root(t.parent);
	}

	/// <summary>Taps the button; false when it ignores the tap.</summary>
	public bool Press()
	{
		if (!ShouldReceiveInput || !_isEnabled || Covered())
		{
			return false;
		}
		fireAction = true;
		if (Tap != null)
		{
			Tap(this);
		}
		return true;
	}

	protected virtual void ShowState()
	{
	}

	private void LateUpdate()
	{
		fireAction = false;
	}
}

/// <summary>A button whose visual sprite plays the sprite named for its state.</summary>
public class PPSpriteButton : PPButtonBase
{
	public PPSprite visual;

	public string NormalState;

	public string PressedState;

	public string DisabledState;

	public string HoverState;

	protected virtual void Awake()
	{
	}

	protected override void ShowState()
	{
		string sprite = IsEnabled ? NormalState : DisabledState;
		if (visual != null && !string.IsNullOrEmpty(sprite))
		{
			visual.Play(sprite);
		}
	}
}
