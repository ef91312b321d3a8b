using System;
using System.Collections;
using System.Collections.Generic;
using Braveland.GameData;
using UnityEngine;

/// <summary>
/// The hero screen: a button per item slot shows the slot's equipped item and opens that slot's items
/// popup.
/// </summary>
public class HeroPopup : Popup
{
	[Serializable]
	public class SlotButton
	{
		public PPButtonBase button;

		public PlayerItemSlot slot;

		public PPSprite icon;
	}

	public PPButtonBase okButton;

	public PPButtonBase armyButton;

	public HeroItemsPopup itemsPopupPrototype;

	[SerializeField]
	protected List<SlotButton> _slots = new List<SlotButton>();

	/// <summary>
	/// While set, the popup's own tap handling is off.
	/// </summary>
	protected bool _locked;

	protected override void OnConfigure()
	{
		ShowSlots();
	}

	protected override void OnOpen()
	{
		StartLogic();
	}

	/// <summary>
	/// Starts taking taps.
	/// </summary>
	protected virtual void StartLogic()
	{
		okButton.Tap = OnOkTap;
		foreach (SlotButton s in _slots)
		{
			s.button.Tap = OnSlotTap;
		}
	}

	protected IEnumerator WaitForItems(HeroItemsPopup popup)
	{
		while (popup)
		{
			yield return null;
		}

		ShowSlots();
	}

	private void ShowSlots()
	{
		foreach (SlotButton s in _slots)
		{
			Item item = Save.Current.Player.GetEquippedItem(s.slot);
			s.icon.Play(item != null ? item.className : null);
		}
	}

	private void OnOkTap(PPButtonBase button)
	{
		if (!_locked)
		{
			Save.Current.Store();
			Close(button);
		}
	}

	/// <summary>
	/// Opens the slot's items popup 5 units nearer than this one.
	/// </summary>
	private void OnSlotTap(PPButtonBase button)
	{
		if (_locked)
		{
			return;
		}

		Vector3 pos = transform.position;
		pos.z -= 5.0f;
		HeroItemsPopup popup = Instantiate(itemsPopupPrototype, pos, Quaternion.identity);
		popup.slot = _slots.Find(x => x.button == button).slot;
		popup.gameObject.SetActive(true);
		StartCoroutine(WaitForItems(popup));
	}
}
