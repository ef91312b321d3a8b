// Stand-in for the toolkit's sound and texture managers: nothing is played or loaded; they keep the
// music playing and the volumes (in PlayerPrefs, so they last between runs), and report that nothing
// is loading.
using UnityEngine;

public class PPSoundManager : GlobalSingleton<PPSoundManager>
{
	/// <summary>The music resource playing, null when stopped.</summary>
	public string music;

	/// <summary>0..1, kept in PlayerPrefs in whole percent; full until set.</summary>
	public float musicVolumePersistent
	{
		get { return PlayerPrefs.GetInt("PPSoundManager.musicVolume", 100) / 100f; }
		set { PlayerPrefs.SetInt("PPSoundManager.musicVolume", Mathf.RoundToInt(100 * value)); }
	}

	/// <summary>Kept like musicVolumePersistent.</summary>
	public float soundVolume
	{
		get { return PlayerPrefs.GetInt("PPSoundManager.soundVolume", 100) / 100f; }
		set { PlayerPrefs.SetInt("PPSoundManager.soundVolume", Mathf.RoundToInt(100 * value)); }
	}

	public bool isLoading
	{
		get { return false; }
	}

	public void PlayMusic(string name, bool loop)
	{
		music = name;
	}

	public void StopMusic()
	{
		music = null;
	}

	public PPSound RequestSound(string alias)
	{
		return new PPSound();
	}

	/// <summary>Accepts any handle, also null.</summary>
	public void PlaySound(PPSound sound)
	{
	}

	public void ReleaseSound(PPSound sound)
	{
	}
}

public class PPSound
{
}

public class PPSoundAliasAttribute : PropertyAttribute
{
}

public class PPTextureManager : GlobalSingleton<PPTextureManager>
{
	public bool isLoading
	{
		get { return false; }
	}

	public void UnloadUnusedTextures()
	{
	}

	public void IncrementBatch()
	{
	}
}
