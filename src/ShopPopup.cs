using System;
using System.Collections.Generic;

/// <summary>
/// The map shop dialog; ShopEvent adds the items to offer before activating it.
/// </summary>
public class ShopPopup : Popup
{
	public ShopPopup()
	{
		items = new List<ShopItem>();
	}

	public List<ShopItem> items { get; private set; }

	/// <summary>
	/// The item rows and the buying flow are written by a later issue.
	/// </summary>
	protected override void OnConfigure()
	{
		throw new NotImplementedException();
	}
}
