/// <summary>
/// FieldTile indexes its border sprites by these values, so the order and count are fixed.
/// </summary>
public enum FieldTileBorder
{
	None,
	Hover
}
