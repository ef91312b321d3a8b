// The host's part: what these scenes and prefabs hold.
using UnityEngine;

public static class MissionScenes
{
	public static void Register()
	{
		Host.RegisterPrefab("Book 1/Prefabs/RagePopup", () =>
		{
			RagePopup popup = Build.Add<RagePopup>("RagePopup");
			popup.slots = new PPSpriteButton[5];
			for (int i = 0; i < popup.slots.Length; i++)
			{
				popup.slots[i] = Build.Add<PPSpriteButton>("Slot" + i, popup);
			}
			return popup.gameObject;
		});
		Host.RegisterScene("demo_end", () => Build.Object("DemoEnd"));
	}
}
