using System;
using UnityEngine;

/// <summary>
/// Lists the player's spells; select reports a chosen spell and close a dismissal, and the popup
/// stays alive until its caller removes it. Slot i shows spells[i], usable when the rage pays it.
/// </summary>
public class RagePopup : MonoBehaviour
{
	public Spell[] spells;
	public int maxRage;
	public int currentRage;
	public Action<RagePopup> select;
	public Action<RagePopup> close;

	public PPSpriteButton[] slots;
	public PPButtonBase closeButton;
	public PPTextMesh rageText;

	public Spell selectedSpell { get; private set; }

	void Start()
	{
		rageText.text = currentRage + "/" + maxRage;
		closeButton.Tap = b => close(this);
		for (int i = 0; i < slots.Length; i++)
		{
			Spell spell = i < spells.Length ? spells[i] : null;
			slots[i].gameObject.SetActive(spell);
			if (spell)
			{
				slots[i].visual.Play(spell.className);
				slots[i].IsEnabled = spell.rageCost <= currentRage;
				slots[i].Tap = b =>
				{
					selectedSpell = spell;
					select(this);
				};
			}
		}
	}

	public void GetSpellPosition(Spell spell, out Vector3 position)
	{
		position = transform.position;
		for (int i = 0; i < slots.Length && i < spells.Length; i++)
		{
			if (spells[i] && spells[i].className == spell.className)
			{
				position = slots[i].transform.position;
			}
		}
	}
}
