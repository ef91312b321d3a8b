/*
 * Item effect that adds value to magical defense, but only for user-side stacks whose creature
 * class name is "Healer".
 */
namespace Braveland.Book1 {
	public class BeltMonkEffect : ItemEffect {
		public int value;

		public override bool CanAffect(CreatureStack stack) {
			return stack.player.side == Side.User && stack.creature.metadata.className == "Healer";
		}

		public override void Affect(CreatureStack target, CreatureAttributes attributes) {
			attributes.magicalDefense += value;
		}
	}
}
