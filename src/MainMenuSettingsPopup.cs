/// <summary>
/// The main menu's settings: the volume popup, opened from an active prefab.
/// </summary>
public class MainMenuSettingsPopup : SettingsVolumePopup
{}
