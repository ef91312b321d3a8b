using System;
using UnityEngine;

/// <summary>
/// Lists the player's spells; select reports a chosen spell and close a dismissal, and the popup
/// stays alive until its caller removes it.
/// </summary>
public class RagePopup : MonoBehaviour
{
	public Spell[] spells;
	public int maxRage;
	public int currentRage;
	public Action<RagePopup> select;
	public Action<RagePopup> close;

	public Spell selectedSpell { get; private set; }

	public void GetSpellPosition(Spell spell, out Vector3 position)
	{
		throw new NotImplementedException();
	}
}
