/*
 * Item effect for user-side "Archer" stacks that adds 0.01 × value to damageFactor; value 15 adds
 * 0.15.
 */
namespace Braveland.Book1 {
	public class WeaponBowEffect : ItemEffect {
		public int value;

		public override bool CanAffect(CreatureStack stack) {
			return stack.player.side == Side.User && stack.creature.metadata.className == "Archer";
		}

		public override void Affect(CreatureStack target, CreatureAttributes attributes) {
			attributes.damageFactor += 0.01f * value;
		}
	}
}
