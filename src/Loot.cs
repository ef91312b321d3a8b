using UnityEngine;

/// <summary>
/// One effect of a loot, with its chance in percent.
/// </summary>
public abstract class LootEffect : MonoBehaviour
{
	public int successPercent;

	public abstract void Apply(ActionBase action, CreatureStack target, int count, AnimationSequence animationSequence);
}

/// <summary>
/// A pick-up that stops the walk onto it, applies its effects to the walker and disappears; the
/// user's stacks count it as a chest.
/// </summary>
public class Loot : Activatable
{
	public LootEffect[] effects;

	public override bool stopMovement
	{
		get { return true; }
	}

	public override void Activate(AnimationSequence animationSequence, CreatureStack activator)
	{
		ApplyEffects(animationSequence, activator);
		if (activator.player.side == Side.User)
		{
			AchievementHelper.PickChest();
		}
		for (int i = tiles.Count - 1; i >= 0; --i)
		{
			tiles[i].DetachPlaceable(this);
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Each effect is rolled on its own against its successPercent.
	/// </summary>
	protected virtual void ApplyEffects(AnimationSequence animationSequence, CreatureStack activator)
	{
		if (effects == null)
		{
			return;
		}
		for (int i = 0; i < effects.Length; i++)
		{
			if (Random.Range(0, 100) < effects[i].successPercent)
			{
				effects[i].Apply(null, activator, 1, animationSequence);
			}
		}
	}
}
