using System.Collections.Generic;
using Braveland.GameData;
using UnityEngine;

/// <summary>
/// A stack of one creature kind on the field; its creature object is a child of the stack's
/// object. The stack is dead once its count reaches 0 and then stays as a body on its tile.
/// </summary>
public class CreatureStack : FieldObject, IBattleSceneActor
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
	/// The count the stack started the battle with.
	/// </summary>
	public int startCount;

	/// <summary>
	/// Breaks initiative ties in the turn order, lower first.
	/// </summary>
	public float order;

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

	int IBattleSceneActor.initiative
	{
		get { return GetEffectiveAttributes().initiative; }
	}

	float IBattleSceneActor.order
	{
		get { return order; }
	}

	int IBattleSceneActor.extraOrder
	{
		get { return 0; }
	}

	bool IBattleSceneActor.isWaitingOrder
	{
		get { return false; }
	}

	BattleSceneActorType IBattleSceneActor.type
	{
		get { return BattleSceneActorType.Creature; }
	}

	bool IBattleSceneActor.expired
	{
		get { return isDead; }
	}

	void IBattleSceneActor.StartTurn()
	{
		actionPointsSpent = 0;
	}

	void IBattleSceneActor.FinishTurn()
	{
	}

	/// <summary>
	/// Damage is taken from the top unit down, so whole units die; e.g. 3 units of 10 hit points with
	/// 4 left on the top take 9 and leave 2 units with 5 on the top.
	/// </summary>
	public void TakeDamage(int damage)
	{
		int maxHitPoints = GetEffectiveAttributes().maxHitPoints;
		int total = Mathf.Max(0, (count - 1) * maxHitPoints + hitPoints - damage);
		count = (total + maxHitPoints - 1) / maxHitPoints;
		hitPoints = total - Mathf.Max(0, count - 1) * maxHitPoints;
		RefreshIndication();
	}

	/// <summary>
	/// Shows the count and health, with an arrow up for effects that raise attributes, down for
	/// those that lower them, or both.
	/// </summary>
	public void RefreshIndication()
	{
		indication.SetCreatureInfo(this);
		CreatureAttributes own = creature.attributes;
		CreatureAttributes effective = GetEffectiveAttributes();
		int[] changes = { effective.maxHitPoints - own.maxHitPoints, effective.physicalDefense - own.physicalDefense, effective.magicalDefense - own.magicalDefense, effective.speed - own.speed, effective.initiative - own.initiative, effective.damageFactor.CompareTo(own.damageFactor), effective.defenseFactor.CompareTo(own.defenseFactor) };
		bool up = System.Array.Exists(changes, c => c > 0);
		bool down = System.Array.Exists(changes, c => c < 0);
		indication.SetEffect(up ? (down ? CreatureStackEffectIndication.Both : CreatureStackEffectIndication.Positive) : (down ? CreatureStackEffectIndication.Negative : CreatureStackEffectIndication.None));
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
		ApplyEffectsToAttributes(attributes, CreatureStackEffectType.All);
		return attributes;
	}

	/// <summary>
	/// Applies, in place, the bonuses of the user's equipped items and the effects whose type is
	/// among types.
	/// </summary>
	public void ApplyEffectsToAttributes(CreatureAttributes attributes, CreatureStackEffectType types)
	{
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
