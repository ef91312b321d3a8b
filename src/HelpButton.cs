/*
 * Switches a sprite button between a normal sprite set and a help sprite set whenever isSelected
 * changes.
 */
using UnityEngine;

public class HelpButton : PPSpriteButton
{
	public bool isSelected
	{
		get
		{
			return _isSelected;
		}
		set
		{
			if (_isSelected == value)
			{
				return;
			}
			_isSelected = value;
			ConfigureState(_isSelected ? _selectedSprites : _normalSprites);
		}
	}

	bool _isSelected;

	static readonly string[] _normalSprites = new string[]
	{
		"button_little",
		"button_little_tap",
		"button_little",
		"button_little_hover"
	};

	static readonly string[] _selectedSprites = new string[]
	{
		"button_little_help",
		"button_little_help_tap",
		"button_little_help",
		"button_little_help_hover"
	};

	protected override void Awake()
	{
		base.Awake();
		ConfigureState(_normalSprites);
	}

	/// <summary>
	/// Each array holds the normal, pressed, disabled and hover sprite names in that order. If the
	/// button is not in its normal state, the matching sprite is played at once, indexed by the
	/// state's value minus one, so the swap shows without a state change.
	/// </summary>
	void ConfigureState(string[] sprites)
	{
		this.NormalState = sprites[0];
		this.PressedState = sprites[1];
		this.DisabledState = sprites[2];
		this.HoverState = sprites[3];
		if (this.state != PPButtonState.Normal)
		{
			this.visual.Play(sprites[(int)this.state - 1]);
		}
	}
}
