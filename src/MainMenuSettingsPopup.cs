using Braveland;
using UnityEngine;

/// <summary>
/// The main menu's settings, opened from an active prefab: the volumes, and the sign-in service's entry
/// with its title, which signs in or shows the achievements.
/// </summary>
public class MainMenuSettingsPopup : SettingsVolumePopup
{
	public TextMesh socialTitle;

	public PPButtonBase socialButton;

	protected override void OnConfigure()
	{
		base.OnConfigure();
		socialTitle.text = AchievementManager.GetSettingsTitle();
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		socialButton.Tap = delegate { AchievementManager.ShowSettings(); };
	}
}
