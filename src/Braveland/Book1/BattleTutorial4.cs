/*
 * Teaches casting a rage spell. It runs only if the saved player owns a spell with the same class
 * name and the scene's user player is a BattlePlayer. From the first alive stack's SelectStart it
 * shows a timed message near the rage button. It then yields three states built from the nested
 * classes: wait for enough rage, wait for the special popup to open, and wait for this spell to be
 * chosen. Each nested ProcessPhase always returns false and reports progress only through done.
 */
using System.Collections;
using System.Collections.Generic;
using PPTech;
using Braveland.GameData;
using UnityEngine;

namespace Braveland.Book1 {
	public class BattleTutorial4 : BattleTutorialLogic {
		public Spell spell;

		public override IEnumerator<BattleTutorialState> Logic() {
			bool found = false;

			// Null entries and entries without a Spell are skipped, and ownership is matched by
			// class name.
			foreach (PlayerSpell playerSpell in Save.Current.Player.Spells) {
				if (playerSpell == null || playerSpell.Spell == null ) continue;
				if (playerSpell.Spell.className == spell.className) {
					found = true;
					break;
				}
			}

			if (!found) yield break;

			BattlePlayer player = scene.userPlayer as BattlePlayer;
			if (!player) yield break;

			// The first stack in aliveArmy serves as the cue that the user's turn has started.
			yield return BattleTutorial.SkipUntil(player.aliveArmy[0], BattleTutorialPhase.SelectStart);

			// The message sits at a fixed offset from the rage button.
			Vector3 pos = scene.rageButton.transform.position;
			pos.x -= 143;
			pos.y += 66;
			BattleTutorialMessage tutorialMessage = scene.ShowTutorialMessage(scene.tutorialMessagePrototype, pos, Localization.GetMessage("Tutorial.Mission4.1"));

			while (!tutorialMessage.isVisible) yield return null;
			yield return BattleTutorial.Wait(3);
			tutorialMessage.Close();

			yield return WaitForRage(spell.rageCost);

			BattleTutorialMessageArrow tutorialMessageArrow = (BattleTutorialMessageArrow)scene.ShowTutorialMessage(scene.tutorialMessageArrowPrototype, scene.rageButton.transform.position, Localization.GetMessage("Tutorial.Mission4.2"));
			tutorialMessageArrow.down = true;
			tutorialMessageArrow.right = true;
			
			yield return WaitForOpenRage();
			tutorialMessageArrow.Close();
			
			// GetSpellPosition overwrites pos with the spell's position in the open rage popup,
			// where the next arrow points.
			player.currentRagePopup.GetSpellPosition(spell, out pos);
			tutorialMessageArrow = (BattleTutorialMessageArrow)scene.ShowTutorialMessage(scene.tutorialMessageArrowPrototype, pos, Localization.GetMessage("Tutorial.Mission4.3"));
			
			yield return WaitForSpellSelect(spell);
			tutorialMessageArrow.Close();
		}

		/// <summary>
		/// The three factories wrap the nested states so Logic can yield them like the
		/// BattleTutorial helpers.
		/// </summary>
		public static BattleTutorialState WaitForRage(int value) {
			return new WaitForRageState() {
				value = value
			};
		}

		public static BattleTutorialState WaitForOpenRage() {
			return new WaitForOpenRageState();
		}

		public static BattleTutorialState WaitForSpellSelect(Spell spell) {
			return new WaitForSpellSelectState() {
				spell = spell
			};
		}

		private class WaitForRageState : BattleTutorialState {
			public int value;
			
			/// <summary>
			/// This checks currentPlayer, so it only completes on the user's own SelectStart. For
			/// example, with value 5 and rage 4 it keeps waiting.
			/// </summary>
			public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done) {
				BattlePlayer player = scene.currentPlayer as BattlePlayer;

				if (phase == BattleTutorialPhase.SelectStart && player && player.side == Side.User && player.rage >= value) {
					done = true;
					return false;
				}

				done = false;
				return false;
			}
		}

		private class WaitForOpenRageState : BattleTutorialState {
			public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done) {
				// Every SelectEnd before the popup opens resets scene.playerAction to None, so
				// only SpecialPopupStart moves the tutorial on.
				if (phase == BattleTutorialPhase.SelectEnd) {
					scene.playerAction = BattleScenePlayerAction.None;
				}
				
				if (phase == BattleTutorialPhase.SpecialPopupStart) {
					done = true;
					return false;
				}

				done = false;
				return false;
			}
		}

		private class WaitForSpellSelectState : BattleTutorialState {
			public Spell spell;
			
			public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done) {
				BattlePlayer player = scene.userPlayer as BattlePlayer;

				// When the popup closes with no spell or a spell of another class, scene.skipPhase
				// is set and waiting goes on; a matching class name completes the state.
				if (player && phase == BattleTutorialPhase.SpecialPopupEnd) {
					if (player.currentRagePopup.selectedSpell == null || player.currentRagePopup.selectedSpell.className != spell.className) {
						scene.skipPhase = true;
						
						done = false;
						return false;
					}

					done = true;
					return false;
				}

				done = false;
				return false;
			}
		}
	}
}
