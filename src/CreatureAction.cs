/// <summary>
/// An action of a creature, shown in its info popups; texts are keyed "Actions.className".
/// </summary>
public class CreatureAction : ActionBase
{
	public string className;
	public PPSpriteBundle iconSpriteBundle;
	public string iconSprite;
	public bool isLocked;
	public ActionDamage damage;

	/// <summary>
	/// Base damage range, before effects and factors.
	/// </summary>
	public ActionDamage GetDamageDisplayInfo()
	{
		return damage;
	}
}
