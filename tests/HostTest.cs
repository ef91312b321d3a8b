using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// What the test classes share: each test starts the engine stand-in afresh on a data folder of its own, which is
/// removed after it, and drives the example's scenes the way the host's commands do.
/// </summary>
public abstract class HostTest : IDisposable
{
	protected HostTest()
	{
		Host.Reset();
		Host.dataPath = Directory.CreateTempSubdirectory().FullName;
	}

	public virtual void Dispose()
	{
		Host.Reset();
		Directory.Delete(Host.dataPath, true);
	}

	/// <summary>Taps the button at the path, which must take the tap, then runs the frames.</summary>
	protected static void Tap(string path, int frames = 1)
	{
		Assert.True(Build.Tap(path), path);
		Host.Frames(frames);
	}

	protected static void Tap(FieldTile tile, int frames = 1)
	{
		Tap("Field/" + tile.name, frames);
	}

	/// <summary>The text shown at the path; null when nothing is there.</summary>
	protected static string Text(string path)
	{
		GameObject go = Build.Find(path);
		return go != null ? go.GetComponent<TextMesh>().text : null;
	}

	/// <summary>Loads a battle scene and runs it until its first stack's turn has begun.</summary>
	protected static BattleScene LoadBattle(string name)
	{
		Application.LoadLevel(name);
		Host.Frames(2);
		while (BattleScene.current.currentStack == null && UnityEngine.Object.FindObjectOfType(typeof(Loader)))
		{
			Host.Frame();
		}
		Host.Frame();
		return BattleScene.current;
	}
}
