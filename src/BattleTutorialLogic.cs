using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The script of a battle tutorial, placed in the battle scene.
/// </summary>
public abstract class BattleTutorialLogic : MonoBehaviour
{
	public BattleScene scene { get; set; }

	public abstract IEnumerator<BattleTutorialState> Logic();

	public static string GetMessage(string key)
	{
		return PPTech.Localization.GetMessage(key);
	}
}
