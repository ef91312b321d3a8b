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
