using System.IO;
using Braveland.GameData;
using UnityEngine;
using Xunit;
using Book1Player = Braveland.Book1.GameData.Player;
using RagePlayer = Braveland.Book1.BattlePlayer;

public class RageTests
{
	public RageTests()
	{
		Host.Reset();
		Host.dataPath = Directory.CreateTempSubdirectory().FullName;
	}

	static RagePlayer CreatePlayer(int spiritLevel, BattlePlayerSide side, out int spirit)
	{
		Book1Player save = new Book1Player(0, 0);
		save.AttributeLevels[PlayerAttribute.Spirit] = spiritLevel;
		spirit = save.GetAttributeValue(PlayerAttribute.Spirit);
		RagePlayer player = (RagePlayer)save.CreateBattlePlayer(new GameObject("Player"));
		player.side = side;
		player.Initialize(Build.Add<RageButton>("RageButton"));
		return player;
	}

	[Theory]
	[InlineData(0)]
	[InlineData(2)]
	public void RageStartsAtSpiritAndGrowsByOnePerHitTakenUpToTheCap(int spiritLevel)
	{
		int spirit;
		RagePlayer player = CreatePlayer(spiritLevel, BattlePlayerSide.Right, out spirit);
		Assert.Equal(spirit, player.rage);
		Assert.Equal(10 + 2 * spirit, player.maxRage);

		ActionBase own = new GameObject("Own").AddComponent<ActionBase>();
		own.player = player;
		player.OnCreatureDamageTaken(null, own, null, false, null);
		Assert.Equal(spirit, player.rage);
		for (int i = 0; i < 40; i++)
		{
			player.OnCreatureDamageTaken(null, null, null, false, null);
		}
		Assert.Equal(player.maxRage, player.rage);
	}

	[Fact]
	public void OneSpellATurnAndOnlyWithEnoughRage()
	{
		int spirit;
		RagePlayer player = CreatePlayer(0, BattlePlayerSide.Right, out spirit);
		Spell spell = new GameObject("Spell").AddComponent<Spell>();
		spell.rageCost = 2;
		player.rage = 5;
		Assert.True(player.CheckSpellAvailable(spell));
		player.ConsumeSpell(spell);
		Assert.Equal(3, player.rage);
		Assert.False(player.CheckSpellAvailable(spell));
		Assert.False(player.isSpecialButtonAvailable);
		Assert.Null(player.StartNewTurn());
		Assert.True(player.CheckSpellAvailable(spell));
		player.rage = 1;
		Assert.False(player.CheckSpellAvailable(spell));
	}
}
