/*
 * Item effect for user-side "Footman" stacks that adds 0.01 × value to damageFactor; value 20 adds
 * 0.2.
 */
namespace Braveland.Book1 {
	public class WeaponSandSwordEffect : ItemEffect {
		public int value;

		public override bool CanAffect(CreatureStack stack) {
			return stack.player.side == Side.User && stack.creature.metadata.className == "Footman";
		}

		public override void Affect(CreatureStack target, CreatureAttributes attributes) {
			attributes.damageFactor += 0.01f * value;
		}
	}
}
