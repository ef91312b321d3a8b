// The host's part: registers what the scenes and prefabs hold, starts build index 0 and reads commands.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string data = Environment.GetEnvironmentVariable("BRAVELAND_DATA");
		Host.dataPath = string.IsNullOrEmpty(data) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".braveland") : data;
		Register();
		Application.LoadLevel(0);
		Host.Frame();
		string line;
		while (!Host.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			string argument = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "tap":
					Console.WriteLine(Build.Tap(argument) ? "tapped " + argument : "no button at " + argument);
					Host.Frame();
					break;
				case "frames":
					int n;
					Host.Frames(int.TryParse(argument, out n) ? n : 1);
					break;
				case "show":
					Console.Write(Build.Show());
					break;
				case "load":
					Application.LoadLevel(argument);
					Host.Frame();
					break;
				case "quit":
					return;
				case "":
					break;
				default:
					Console.WriteLine("commands: tap PATH, frames N, show, load NAME, quit");
					break;
			}
		}
	}

	/// <summary>Every area's scenes and prefabs; the menu's come first, so the boot scene is build index 0.</summary>
	public static void Register()
	{
		MenuScenes.Register();
		Prefabs.Register();
		ArenaScenes.Register();
		BattleScenes.Register();
		MapScenes.Register();
		MissionScenes.Register();
	}
}
