using System.Collections;
using Braveland.GameData;

/// <summary>
/// Teaches a spell; offered while the player does not know it and has a free spell slot.
/// </summary>
public class SpellShopItem : ShopItem
{
	public Spell spell;

	public override bool isAvailable
	{
		get
		{
			bool free = false;
			foreach (PlayerSpell s in Save.Current.Player.Spells)
			{
				if (s == null || !s.Spell)
				{
					free = true;
				}
				else if (s.Spell.className == spell.className)
				{
					return false;
				}
			}

			return free;
		}
	}

	public override IEnumerator Buy()
	{
		Save.Current.Player.AddSpell(spell);
		shop.Refresh();
		return null;
	}

	/// <summary>
	/// Texts are keyed "Spells.className.Title" and ".Text".
	/// </summary>
	public override IEnumerator ShowHint()
	{
		string path = "Spells." + spell.className;
		return WaitFor(shop.MakeInfo(PPTech.Localization.GetMessage(path + ".Title"), PPTech.Localization.GetMessage(path + ".Text"), null, iconBundle, iconSprite));
	}
}
