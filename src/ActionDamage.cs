using System;

/// <summary>
/// A damage range; a value, so copies can be compared after being modified.
/// </summary>
[Serializable]
public struct ActionDamage
{
	public int minValue;
	public int maxValue;

	public DamageInput CreateDamageInput(float damageFactor)
	{
		DamageInput input;
		input.minValue = minValue;
		input.maxValue = maxValue;
		input.damageFactor = damageFactor;
		return input;
	}
}

/// <summary>
/// The range and multiplier that effects adjust before damage is dealt.
/// </summary>
public struct DamageInput
{
	public int minValue;
	public int maxValue;
	public float damageFactor;
}
