/*
 * Checks that saved records stay unreadable until a frame passes, that saving null deletes a
 * record, and that a manager made after the old one is destroyed reads them back.
 */
using Braveland.GameData;
using LitJson;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveManagerTests : HostTest
{
	[Fact]
	public void RecordsAreQueuedWrittenDeletedAndReadByANewManager()
	{
		SaveManager manager = SaveManager.current;
		Assert.Null(manager.Load("System"));

		manager.Save(new SystemData { IsUnlocked = true });
		Assert.Null(manager.Load("System"));
		manager.Save("Named", new JObject { { "gold", 7 } });
		manager.Save("Gone", new JObject());
		// Saving null under a name removes the record queued just above.
		manager.Save("Gone", null);
		Host.Frame();

		Object.Destroy(manager.gameObject);
		Host.Frame();
		SaveManager fresh = SaveManager.current;
		Assert.NotSame(manager, fresh);
		Assert.True(fresh.Load("System").Bool("unlocked"));
		Assert.Equal(7, fresh.Load("Named").Int("gold"));
		Assert.Null(fresh.Load("Gone"));
		Assert.Empty(Host.errors);
	}
}
