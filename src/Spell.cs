using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spell prefab, copied per battle under the player; prefabs are registered as resources under
/// the product's path, e.g. "Book 1/Spells/FireArrow". className is authored, so it stays the
/// same on copies.
/// </summary>
public class Spell : ActionBase
{
	public string className;
	public int rageCost;

	/// <summary>
	/// A spell is cast on the enemies when it deals damage, else on the caster's own stacks: on
	/// the stack the user taps, or at once on that whole side when it needs no target.
	/// </summary>
	public bool needsTarget = true;

	/// <summary>
	/// Dealt to each stack hit; a spell without damage adds its bonus to each stack's attributes
	/// for the rest of the battle.
	/// </summary>
	public int damage;

	public CreatureAttributes bonus = new CreatureAttributes();

	public static Spell Find(string className)
	{
		GameObject prefab = Resources.Load(Braveland.GameData.ProductsManager.CurrentProduct.Path + "Spells/" + className) as GameObject;
		return prefab ? prefab.GetComponent<Spell>() : null;
	}

	public void SetPlayer(BattlePlayer player)
	{
		this.player = player;
	}

	/// <summary>
	/// Called once per battle, after SetPlayer.
	/// </summary>
	public virtual void Initialize()
	{
	}

	/// <summary>
	/// Applies the spell to the target, or to its whole side when it needs none.
	/// </summary>
	public virtual void Cast(CreatureStack target)
	{
		BattleScene scene = BattleScene.current;
		List<CreatureStack> targets = new List<CreatureStack>();
		if (target)
		{
			targets.Add(target);
		}
		else
		{
			BattlePlayer other = player == scene.userPlayer ? scene.cpuPlayer : scene.userPlayer;
			targets.AddRange((damage > 0 ? other : player).aliveArmy);
		}
		AnimationSequence animationSequence = AnimationSequence.Acquire();
		foreach (CreatureStack stack in targets)
		{
			if (damage > 0)
			{
				scene.DealDamage(stack, damage, this, null, animationSequence);
			}
			else
			{
				stack.effects.Add(new SpellEffect() { bonus = bonus, type = CreatureStackEffectType.Temporary, className = className });
				stack.RefreshIndication();
			}
		}
		animationSequence.CheckFinished();
		animationSequence.Release();
	}

	/// <summary>
	/// A bonus to the stack's attributes for the rest of the battle; a spell's describes itself by
	/// its className, a loot's has none.
	/// </summary>
	public class SpellEffect : CreatureStackEffect
	{
		public CreatureAttributes bonus;
		public string className;

		public override bool hasDescription
		{
			get { return className != null; }
		}

		/// <summary>
		/// The spell's texts, keyed "Spells.className.Title" and ".Text" as in its offers' hints, and
		/// the sprite its rage popup slot plays.
		/// </summary>
		public override CreatureStackEffectDescription GetDescription()
		{
			string path = "Spells." + className;
			return new CreatureStackEffectDescription() { title = PPTech.Localization.GetMessage(path + ".Title"), text = PPTech.Localization.GetMessage(path + ".Text"), iconSprite = className };
		}

		public override void AffectAttributes(CreatureStack stack, CreatureAttributes attributes)
		{
			attributes.maxHitPoints += bonus.maxHitPoints;
			attributes.physicalDefense += bonus.physicalDefense;
			attributes.magicalDefense += bonus.magicalDefense;
			attributes.speed += bonus.speed;
			attributes.initiative += bonus.initiative;
			attributes.damageFactor *= bonus.damageFactor;
			attributes.defenseFactor *= bonus.defenseFactor;
		}
	}
}
