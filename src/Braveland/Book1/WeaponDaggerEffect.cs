/*
 * Item effect for user-side "Scout" stacks that adds 0.01 × value to damageFactor; value 10 adds
 * 0.1.
 */
namespace Braveland.Book1 {
	public class WeaponDaggerEffect : ItemEffect {
		public int value;

		public override bool CanAffect(CreatureStack stack) {
			return stack.player.side == Side.User && stack.creature.metadata.className == "Scout";
		}

		public override void Affect(CreatureStack target, CreatureAttributes attributes) {
			attributes.damageFactor += 0.01f * value;
		}
	}
}
