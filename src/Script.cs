using UnityEngine;

/// <summary>
/// A mission's battle hooks; the battle calls OnConfigureBattleResult, OnWin, OnExit and
/// CompleteGame by name on the scene's scripts, when a script declares them.
/// </summary>
public class Script : MonoBehaviour
{
}
