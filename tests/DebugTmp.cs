using System;
using Braveland.GameData;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class DebugTmp
{
	readonly ITestOutputHelper o;
	public DebugTmp(ITestOutputHelper o) { this.o = o; Host.Reset(); Host.dataPath = System.IO.Directory.CreateTempSubdirectory().FullName; Host.Seed(1); ArenaSession.Clear(); Save.Reload(); Program.Register(); Host.RegisterScene("b1_worldmap", () => Build.Object("Map")); }
	[Fact]
	public void Dbg()
	{
		Save.Current.Player.AddCreatures(CreatureMetadata.Find("Peasant"), 12);
		Application.LoadLevel("b1_mission_1_1");
		Host.Frames(2);
		var scene = BattleScene.current;
		string last = "";
		for (int i = 0; i < 300; i++)
		{
			Host.Frame();
			string s = (scene.currentStack ? scene.currentStack.name + "@" + scene.currentStack.tile.name : "-") + " act=" + scene.playerAction + " skip=" + scene.skipPhase + " errs=" + Host.errors.Count;
			if (s != last) o.WriteLine(i + ": " + s);
			last = s;
		}
		foreach (var e in Host.errors) o.WriteLine(e.ToString());
	}
}
