/*
 * Instant animation step that shifts the rage button's value by delta, clamped between 0 and the
 * user's current rage, then reports signalEvent and finishes at once.
 */
using PPTech;
using UnityEngine;

namespace Braveland.Book1 {
	public class RageCounterAnimation : AnimationBase {
		public string signalEvent;
		public int delta;

		public override void Play() {
			BattlePlayer player = SingletonBehaviour<BattleScene>.current.userPlayer as BattlePlayer;

			if (player) {
				// For example, a value of 4 with a delta of -6 becomes 0.
				SingletonBehaviour<BattleScene>.current.rageButton.value = Mathf.Clamp(SingletonBehaviour<BattleScene>.current.rageButton.value + delta, 0, player.rage);
			}
		}

		public override string currentEvent {
			get {
				return signalEvent;
			}
		}

		public override bool isFinished {
			get {
				return true;
			}
		}
	}
}
