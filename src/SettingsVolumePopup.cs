/*
 * Popup with stepped music and sound volume controls bound to the sound manager. OnConfigure maps
 * the stored 0..1 volumes onto each control's 0..maxValue range, OnOpen subscribes the change
 * handlers and close button, and OnClose clears them. Each change writes value/maxValue back, with
 * the two ends set to exactly 0 and 1.
 */
using PPTech;
using UnityEngine;

/// <summary>
/// Popup of settings in a game
/// </summary>
public class SettingsVolumePopup : Popup
{
	[SerializeField]
	private PPSpriteButton _closeButton;

	[SerializeField]
	private SettingsVolumeControl _musicControl;

	[SerializeField]
	private SettingsVolumeControl _soundControl;

	protected override void OnConfigure()
	{
		_musicControl.value = PPUtilities.LerpIntStrict(0, _musicControl.maxValue, GlobalSingleton<PPSoundManager>.current.musicVolumePersistent);
		_soundControl.value = PPUtilities.LerpIntStrict(0, _soundControl.maxValue, GlobalSingleton<PPSoundManager>.current.soundVolume);
	}

	protected override void OnOpen()
	{
		_closeButton.Tap += Close;
		_musicControl.onChanged += MusicChanged; 
		_soundControl.onChanged += SoundChanged;
	}

	protected override void OnClose()
	{
		// Assigning null clears every handler on these delegates, not only those OnOpen added.
		_closeButton.Tap = null;
		_musicControl.onChanged = null; 
		_soundControl.onChanged = null;
	}

	private void MusicChanged()
	{
		// For example maxValue 10 and value 3 store 0.3; the end values are written directly as 0
		// and 1.
		if(_musicControl.value == 0)
		{
			GlobalSingleton<PPSoundManager>.current.musicVolumePersistent = 0f;
		}
		else if(_musicControl.value == _musicControl.maxValue)
		{
			GlobalSingleton<PPSoundManager>.current.musicVolumePersistent = 1f;
		}
		else
		{
			GlobalSingleton<PPSoundManager>.current.musicVolumePersistent = (float)_musicControl.value / (float)_musicControl.maxValue;
		}
	}

	private void SoundChanged()
	{
		// Same mapping as MusicChanged, applied to soundVolume.
		if(_soundControl.value == 0)
		{
			GlobalSingleton<PPSoundManager>.current.soundVolume = 0f;
		}
		else if(_soundControl.value == _soundControl.maxValue)
		{
			GlobalSingleton<PPSoundManager>.current.soundVolume = 1f;
		}
		else
		{
			GlobalSingleton<PPSoundManager>.current.soundVolume = (float)_soundControl.value / (float)_soundControl.maxValue;
		}
	}
}
