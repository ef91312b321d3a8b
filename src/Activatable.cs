/// <summary>
/// A placeable that acts on the stack that walks onto its tile.
/// </summary>
public abstract class Activatable : Placeable
{
	public abstract void Activate(AnimationSequence animationSequence, CreatureStack activator);
}
