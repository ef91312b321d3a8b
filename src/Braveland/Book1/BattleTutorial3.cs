/*
 * Scripts the tutorial for the archer's first special action. It stops unless an archer stack is
 * alive and specialActions[0] is unlocked. On the archer's turn it pauses, then anchors messages
 * at the world position of the special button. It waits for SelectSpecial and then for an Action
 * on the peon's tile. A final message appears at the archer's next SelectStart.
 */
using System.Collections;
using System.Collections.Generic;
using PPTech;
using Braveland.GameData;
using UnityEngine;

namespace Braveland.Book1 {
	public class BattleTutorial3 : BattleTutorialLogic {
		public CreatureMetadata archerType;
		public Creature peon;

		public override IEnumerator<BattleTutorialState> Logic() {
			CreatureStack archer = null;

			for (int i = 0; i < scene.userPlayer.aliveArmy.Count; i++) {
				CreatureStack stack = scene.userPlayer.aliveArmy[i];
				if (stack.creature.metadata.className == archerType.className) {
					archer = stack;
					break;
				}
			}

			// Short-circuiting checks archer for null before specialActions[0] is read, and that
			// list must have at least one entry.
			if (archer == null || archer.creature.specialActions[0].isLocked) yield break;

			// uncloak

			yield return BattleTutorial.SkipUntil(archer, BattleTutorialPhase.SelectStart);
			yield return BattleTutorial.Wait(1);
			
			// Anchoring at a screen button position needs the prototype overload, which returns
			// the base message type, so the result is cast back.
			BattleTutorialMessageCorner tutorialMessage = (BattleTutorialMessageCorner)scene.ShowTutorialMessage(scene.tutorialMessageWaitPrototype, scene.specialButton.transform.position, GetMessage("Tutorial.Mission3Alt.1"));
			tutorialMessage.down = true;
			yield return tutorialMessage.WaitTutorial(180);

			tutorialMessage = (BattleTutorialMessageCorner)scene.ShowTutorialMessage(scene.tutorialMessageArrowPrototype, scene.specialButton.transform.position, GetMessage("Tutorial.Mission3Alt.2"));
			tutorialMessage.down = true;
			// The user must pick the special action before the next step, which targets the peon.
			yield return BattleTutorial.WaitForUser(BattleTutorialCommand.SelectSpecial);
			tutorialMessage.Close();

			tutorialMessage = scene.ShowTutorialMessageArrow(peon.stack.tile, GetMessage("Tutorial.Mission3Alt.3"), false);
			tutorialMessage.right = true;
			yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Action, peon.stack.tile, true);
			tutorialMessage.Close();

			// cloak

			yield return BattleTutorial.WaitUntil(archer, BattleTutorialPhase.SelectStart);

			tutorialMessage = (BattleTutorialMessageCorner)scene.ShowTutorialMessage(scene.tutorialMessageWaitPrototype, scene.specialButton.transform.position, GetMessage("Tutorial.Mission3Alt.4"));
			tutorialMessage.down = true;
			yield return tutorialMessage.WaitTutorial(180);
		}
	}
}
