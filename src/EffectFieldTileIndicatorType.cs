/// <summary>
/// Four indicator kinds, one each for damage, defense, initiative and speed.
/// </summary>
public enum EffectFieldTileIndicatorType
{
	Damage,
	Defense,
	Initiative,
	Speed
}
