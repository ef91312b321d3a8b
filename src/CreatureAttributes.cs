using System;

/// <summary>
/// Combat values of one creature; the factors multiply and are neutral at 1.
/// </summary>
[Serializable]
public class CreatureAttributes
{
	public int maxHitPoints;
	public int physicalDefense;
	public int magicalDefense;
	public int speed;
	public int initiative;
	public float damageFactor = 1f;
	public float defenseFactor = 1f;

	public void Assign(CreatureAttributes other)
	{
		maxHitPoints = other.maxHitPoints;
		physicalDefense = other.physicalDefense;
		magicalDefense = other.magicalDefense;
		speed = other.speed;
		initiative = other.initiative;
		damageFactor = other.damageFactor;
		defenseFactor = other.defenseFactor;
	}
}
