/*
 * Pairs an icon with a text; Configure plays the named sprite and sets the text.
 */
using UnityEngine;

public class HeroItemsPopupAttribute : MonoBehaviour
{
	public PPSprite icon;
	public PPTextMesh value;
	public PPOpacityController opacityController;

	public void Configure(string icon, string value)
	{
		this.icon.Play(icon);
		this.value.text = value;
	}
}
