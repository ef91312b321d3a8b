// Stand-in for the toolkit's sound and texture managers: nothing is played or loaded; they keep the
// music playing and the volumes, and report that nothing is loading.
using UnityEngine;

public class PPSoundManager : GlobalSingleton<PPSoundManager>
{
	/// <summary>The music resource playing, null when stopped.</summary>
	public string music;

	public float musicVolumePersistent = 1f;

	public float soundVolume = 1f;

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
