/// <summary>
/// FieldTile indexes its sprite maps by these values, so the order and count are fixed.
/// </summary>
public enum FieldTileAccent
{
	None,
	Move,
	MoveUp,
	MoveDown,
	MovePossibleTarget,
	MovePossibleTargetHalf,
	MovePossibleAlly,
	MovePossibleAny,
	MovePossibleCentralAlly,
	Selected,
	MovePossibleTargetInfinite,
	Selected2
}
