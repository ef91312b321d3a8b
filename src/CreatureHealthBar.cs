using UnityEngine;

public class CreatureHealthBar : MonoBehaviour
{
	/// <summary>
	/// Share of the top unit's hit points left, 0..1.
	/// </summary>
	public float value;
}
