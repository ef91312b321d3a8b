/// <summary>
/// The battle button of the current stack's special action; a null action means none.
/// </summary>
public class SpecialActionButton : PPSpriteButton
{
	public CreatureAction action;
}
