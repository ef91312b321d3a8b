using System;
using UnityEngine;

/// <summary>
/// Title, description, optional comment and an icon; the fields are read when the popup starts, so
/// they can still be set right after activation.
/// </summary>
public class InfoPopup : Popup
{
	public TextMesh titleText;

	public TextMesh descriptionText;

	public TextMesh commentText;

	public PPSprite icon;

	public PPButtonBase okButton;

	[NonSerialized]
	public string title;

	[NonSerialized]
	public string description;

	[NonSerialized]
	public string comment;

	[NonSerialized]
	public PPSpriteBundle iconSpriteBundle;

	[NonSerialized]
	public string iconSprite;

	/// <summary>
	/// A copy of the prototype at (0, 0, 10), activated with these texts and icon.
	/// </summary>
	public static InfoPopup Show(InfoPopup prototype, string title, string description, PPSpriteBundle iconSpriteBundle, string iconSprite)
	{
		InfoPopup popup = Instantiate(prototype, new Vector3(0f, 0f, 10f), Quaternion.identity);
		popup.title = title;
		popup.description = description;
		popup.iconSpriteBundle = iconSpriteBundle;
		popup.iconSprite = iconSprite;
		popup.gameObject.SetActive(true);
		return popup;
	}

	protected override void OnConfigure()
	{
		titleText.text = title;
		descriptionText.text = description;
		commentText.text = comment ?? string.Empty;
		icon.spriteBundle = iconSpriteBundle;
		icon.startSprite = iconSprite;
	}

	protected override void OnOpen()
	{
		okButton.Tap = Close;
	}
}
