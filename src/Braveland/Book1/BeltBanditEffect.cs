/*
 * Item effect that adds value to physical defense, but only for user-side stacks whose creature
 * class name is "Scout".
 */
namespace Braveland.Book1 {
	public class BeltBanditEffect : ItemEffect {
		public int value;

		public override bool CanAffect(CreatureStack stack) {
			return stack.player.side == Side.User && stack.creature.metadata.className == "Scout";
		}

		public override void Affect(CreatureStack target, CreatureAttributes attributes) {
			attributes.physicalDefense += value;
		}
	}
}
