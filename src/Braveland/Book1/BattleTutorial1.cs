/*
 * Scripts the first guided battle. It finds the user's live stack whose creature class name
 * matches peasantType, and stops with no steps if there is none. It then yields a fixed chain of
 * tutorial states: the wolf's turn is commanded to move to wolfTarget and end, and on the
 * peasant's later turns messages are shown until the user moves to peasantTarget and acts on
 * wolfTarget. Two closing messages appear only if the wolf survives.
 */
using System.Collections;
using System.Collections.Generic;
using PPTech;
using Braveland.GameData;
using UnityEngine;

namespace Braveland.Book1 {
	public class BattleTutorial1 : BattleTutorialLogic {
		public CreatureMetadata peasantType;
		public Creature wolf;
		public FieldTile wolfTarget;
		public FieldTile peasantTarget;

		public override IEnumerator<BattleTutorialState> Logic() {
			CreatureStack peasant = null;

			// Stacks are matched by class name, not by reference, and the first match in aliveArmy
			// wins.
			for (int i = 0; i < scene.userPlayer.aliveArmy.Count; i++) {
				CreatureStack stack = scene.userPlayer.aliveArmy[i];
				if (stack.creature.metadata.className == peasantType.className) {
					peasant = stack;
					break;
				}
			}

			// Ending the iterator here yields no tutorial states at all.
			if (peasant == null) yield break;

			// The wolf's turn is scripted: a Move to wolfTarget and then EndTurn are issued for
			// it.
			yield return BattleTutorial.SkipUntil(wolf.stack);
			yield return BattleTutorial.Command(BattleTutorialCommand.Move, wolfTarget);
			yield return BattleTutorial.Command(BattleTutorialCommand.EndTurn);
			
			// move peasant from the wolf
			
			yield return BattleTutorial.SkipUntil(peasant, BattleTutorialPhase.SelectStart);
			
			// Each wait message is awaited through WaitTutorial(180) before the next one replaces
			// it in the same variable.
			BattleTutorialMessageCorner tutorialMessage = scene.ShowTutorialMessageWait(peasant.tile, GetMessage("Tutorial.Mission1Alt.1"), false);
			yield return tutorialMessage.WaitTutorial(180);
			
			tutorialMessage = scene.ShowTutorialMessageWait(peasant.tile, GetMessage("Tutorial.Mission1Alt.2"), false);
			yield return tutorialMessage.WaitTutorial(180);

			tutorialMessage = scene.ShowTutorialMessageWait(peasantTarget, GetMessage("Tutorial.Mission1Alt.3"), false);
			yield return tutorialMessage.WaitTutorial(180);

			// The arrow message stays open while WaitForUser expects a Move onto peasantTarget,
			// and it is closed only after that.
			tutorialMessage = scene.ShowTutorialMessageArrow(peasantTarget, GetMessage("Tutorial.Mission1Alt.4"), false);
			yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Move, peasantTarget, true);
			tutorialMessage.Close();
			
			// attack wolf
			
			yield return BattleTutorial.SkipUntil(peasant, BattleTutorialPhase.SelectStart);

			tutorialMessage = scene.ShowTutorialMessageWait(wolfTarget, GetMessage("Tutorial.Mission1Alt.5"), false);
			yield return tutorialMessage.WaitTutorial(180);
			
			tutorialMessage = scene.ShowTutorialMessageArrow(wolfTarget, GetMessage("Tutorial.Mission1Alt.6"), false);
			// The wolf was sent to wolfTarget earlier, so an Action on that tile is aimed at it.
			yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Action, wolfTarget, true);
			
			tutorialMessage.Close();

			// end
			
			yield return BattleTutorial.SkipUntil(peasant, BattleTutorialPhase.SelectStart);

			// The Unity object check also skips these messages when the wolf component has been
			// destroyed, not only when its stack is dead.
			if (wolf && !wolf.stack.isDead) {
				tutorialMessage = scene.ShowTutorialMessageWait(wolf.stack.tile, GetMessage("Tutorial.Mission1Alt.7"), false);
				yield return tutorialMessage.WaitTutorial(180);

				tutorialMessage = scene.ShowTutorialMessageWait(wolf.stack.tile, GetMessage("Tutorial.Mission1Alt.8"), false);
				yield return tutorialMessage.WaitTutorial(180);
			}
		}
	}
}
