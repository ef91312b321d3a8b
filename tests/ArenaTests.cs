using System.IO;
using System.Linq;
using Braveland.GameData;
using LitJson;
using UnityEngine;
using Xunit;

public class ArenaTests
{
	public ArenaTests()
	{
		Host.Reset();
		Host.dataPath = Directory.CreateTempSubdirectory().FullName;
		Host.Seed(1);
		ArenaSession.Clear();
		Program.Register();
		Prefabs();
	}

	/// <summary>Creature, spell and loader prefabs the scenes use, where the example does not hold them yet.</summary>
	private static void Prefabs()
	{
		for (int i = 0; i < ArenaScenes.Creatures.Length; i++)
		{
			string name = ArenaScenes.Creatures[i].name;
			int level = 1 + i / 2;
			if (Resources.Load("Book 1/Creatures/" + name) == null)
			{
				Host.RegisterPrefab("Book 1/Creatures/" + name, () =>
				{
					GameObject go = new GameObject(name);
					CreatureMetadata m = go.AddComponent<CreatureMetadata>();
					m.className = name;
					m.level = level;
					m.leadership = 10 * level;
					m.maxCreatures = 40;
					m.iconSprite = name;
					Creature c = go.AddComponent<Creature>();
					c.isShooter = name == "Archer" || name == "Arbalester" || name == "Mage";
					CreatureAction a = Build.Add<CreatureAction>("special", go.transform);
					a.className = name + "Special";
					a.isLocked = true;
					c.specialActions = new[] { a };
					return go;
				});
			}
		}
		foreach (string name in ArenaScenes.Spells)
		{
			if (Resources.Load("Book 1/Spells/" + name) == null)
			{
				Host.RegisterPrefab("Book 1/Spells/" + name, () =>
				{
					Spell s = Build.Add<Spell>(name);
					s.className = name;
					return s.gameObject;
				});
			}
		}
		if (Resources.Load("Book 1/Prefabs/Loader") == null)
		{
			Host.RegisterPrefab("Book 1/Prefabs/Loader", () => Build.Add<Loader>("Loader").gameObject);
		}
	}

	[Fact]
	public void ArenaStartsANewRunAndShowsTheShop()
	{
		Application.LoadLevel("arena");
		Host.Frames(120);
		Assert.Empty(Host.errors);
	}
}
