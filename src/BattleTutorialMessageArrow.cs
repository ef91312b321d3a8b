/// <summary>
/// A corner message with an arrow pointing at its position.
/// </summary>
public class BattleTutorialMessageArrow : BattleTutorialMessageCorner
{
}
