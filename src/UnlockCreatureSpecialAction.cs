using LitJson;
using UnityEngine;

/// <summary>
/// Unlocks a creature's action while a saved flag holds flagValue.
/// </summary>
public class UnlockCreatureSpecialAction : MonoBehaviour
{
	public CreatureAction action;
	public string flagName;
	public bool flagValue = true;

	public bool GetIsLocked()
	{
		return Braveland.GameData.Save.Current.Variables.Data.Bool(flagName) != flagValue;
	}
}
