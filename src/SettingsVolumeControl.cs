using System;
using UnityEngine;

/// <summary>
/// A stepped slider 0..maxValue; while onChanged is connected, the less and more buttons move it one
/// step and raise onChanged (a popup connects it only once it has faded in).
/// </summary>
public class SettingsVolumeControl : MonoBehaviour
{
	public PPButtonBase lessButton;

	public PPButtonBase moreButton;

	/// <summary>
	/// One mark per step, shown up to the value.
	/// </summary>
	public PPOpacityController[] steps;

	/// <summary>
	/// A field, so owners can assign it as well as add to it.
	/// </summary>
	public Action onChanged;

	[SerializeField]
	private int _maxValue = 10;

	private int _value;

	public int maxValue
	{
		get { return _maxValue; }
	}

	public int value
	{
		get { return _value; }
		set
		{
			_value = Mathf.Clamp(value, 0, _maxValue);
			for (int i = 0; i < steps.Length; i++)
			{
				steps[i].opacity = i < _value ? 1 : 0;
			}
		}
	}

	private void Start()
	{
		lessButton.Tap = delegate { Step(-1); };
		moreButton.Tap = delegate { Step(1); };
	}

	private void Step(int delta)
	{
		if (onChanged == null)
		{
			return;
		}
		int old = _value;
		value = _value + delta;
		if (_value != old)
		{
			onChanged();
		}
	}
}
