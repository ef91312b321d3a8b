/// <summary>
/// Picture of a shop item; scale must be set, since 0 would hide the icon.
/// </summary>
public struct ShopItemIconInfo
{
	public enum IconPosition
	{
		Center,
		TopLeft
	}

	public PPSpriteBundle bundle;

	public string sprite;

	public IconPosition position;

	public float scale;

	public ShopItemIconInfo(PPSpriteBundle bundle, string sprite)
	{
		this.bundle = bundle;
		this.sprite = sprite;
		position = IconPosition.Center;
		scale = 1;
	}
}
