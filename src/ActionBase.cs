using UnityEngine;

/// <summary>
/// Something a side does in battle: a creature action or a spell.
/// </summary>
public class ActionBase : MonoBehaviour
{
	/// <summary>
	/// The side the action belongs to.
	/// </summary>
	public BattlePlayer player { get; set; }
}
