using System.Collections.Generic;
using Braveland.GameData;

/// <summary>
/// A stack of one creature kind on the field; its creature object is a child of the stack's
/// object. The stack is dead once its count reaches 0 and then stays as a body on its tile.
/// </summary>
public class CreatureStack : FieldObject
{
	public BattlePlayer player;
	public Creature creature;
	public CreatureStackIndication indication;
	public int count;

	/// <summary>
	/// Hit points of the top unit.
	/// </summary>
	public int hitPoints;

	public int actionPointsSpent;

	/// <summary>
	/// The equipped army slot the stack was built from.
	/// </summary>
	public int originalIndex;

	public bool isSummoned;

	/// <summary>
	/// Effects in the order they were applied.
	/// </summary>
	public readonly List<CreatureStackEffect> effects = new List<CreatureStackEffect>();

	public override FieldObjectType type
	{
		get { return FieldObjectType.Creature; }
	}

	public bool isDead
	{
		get { return count <= 0; }
	}

	public bool hasEffects
	{
		get { return effects.Count > 0; }
	}

	/// <summary>
	/// The creature's attributes with the bonuses of the user's equipped items and all effects.
	/// </summary>
	public CreatureAttributes GetEffectiveAttributes()
	{
		CreatureAttributes attributes = new CreatureAttributes();
		attributes.Assign(creature.attributes);
		Player user = Save.Current.Player;
		for (int i = 0; i < user.ItemSlots.Length; i++)
		{
			Item item = user.GetEquippedItem(user.ItemSlots[i]);
			if (!item)
			{
				continue;
			}
			foreach (ItemEffect effect in item.GetComponents<ItemEffect>())
			{
				if (effect.CanAffect(this))
				{
					effect.Affect(this, attributes);
				}
			}
		}
		ApplyEffectsToAttributes(attributes, CreatureStackEffectType.All);
		return attributes;
	}

	/// <summary>
	/// Applies, in place, the effects whose type is among types.
	/// </summary>
	public void ApplyEffectsToAttributes(CreatureAttributes attributes, CreatureStackEffectType types)
	{
		for (int i = 0; i < effects.Count; i++)
		{
			if ((effects[i].type & types) != 0)
			{
				effects[i].AffectAttributes(this, attributes);
			}
		}
	}

	public void SetHelpEnabled(bool enabled)
	{
		indication.helpVisual.opacity = enabled ? 1f : 0f;
		indication.helpButton.IsEnabled = enabled;
	}

	/// <summary>
	/// True in the frame the stack's help icon was tapped.
	/// </summary>
	public bool CheckHelpClicked()
	{
		return indication.helpButton.fireAction;
	}
}
