/// <summary>
/// CreatureStack reports Creature as its type; the other field-object kind is Placeable.
/// </summary>
public enum FieldObjectType
{
	Creature,
	Placeable
}
