using System;

[Flags]
public enum CreatureStackEffectType
{
	Mechanics = 1,
	Temporary = 2,
	All = Mechanics | Temporary
}

public enum CreatureStackEffectIndication
{
	None,
	Positive,
	Negative,
	Both
}

public class CreatureStackEffectDescription
{
	public string title;
	public string text;
	public PPSpriteBundle iconBundle;
	public string iconSprite;

	/// <summary>
	/// 0 keeps the icon's own scale.
	/// </summary>
	public float iconScale;
}

/// <summary>
/// An effect on a stack; it adjusts attributes and dealt damage. The damaged target may be null
/// when damage is only shown.
/// </summary>
public abstract class CreatureStackEffect
{
	public CreatureStackEffectType type;

	public virtual bool hasDescription
	{
		get { return false; }
	}

	public virtual CreatureStackEffectDescription GetDescription()
	{
		return null;
	}

	public virtual void AffectAttributes(CreatureStack stack, CreatureAttributes attributes)
	{
	}

	public virtual void AffectDealtDamage(ActionBase action, CreatureStack target, ref DamageInput input)
	{
	}

	public virtual void AffectDealtDamageValue(ActionBase action, CreatureStack target, bool critical, ref int value)
	{
	}
}
