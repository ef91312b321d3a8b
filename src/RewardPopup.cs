/// <summary>
/// A message with a reward picture, built from the product's "Prefabs/RewardPopup".
/// </summary>
public class RewardPopup : AlertPopup
{
	public PPSprite image;

	public static RewardPopup Create(float z, string text, PPSpriteBundle bundle, string sprite)
	{
		RewardPopup popup = Load<RewardPopup>("RewardPopup", z);
		popup.image.spriteBundle = bundle;
		popup.image.startSprite = sprite;
		return Show(popup, text);
	}
}
