using UnityEngine;

/// <summary>
/// The menu's bottom panel of buttons; the arena screen reuses it. arenaButton may be unassigned.
/// </summary>
public class MainMenuPanel : MonoBehaviour
{
	public PPButtonBase startButton;

	public PPButtonBase exitButton;

	public PPButtonBase arenaButton;
}
