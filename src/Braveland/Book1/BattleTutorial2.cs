/*
 * Scripts the second guided battle around a ranged attack. It finds the user's archer stack by
 * class name and stops if there is none. The wolf's turn is then forced to move to wolfTarget and
 * end. On the archer's turn, four wait messages are anchored in turn on the archer, the bandit and
 * the wolf (twice). An arrow then stays up until the user performs an Action on the wolf's tile.
 */
using System.Collections;
using System.Collections.Generic;
using PPTech;
using Braveland.GameData;
using UnityEngine;

namespace Braveland.Book1 {
	public class BattleTutorial2 : BattleTutorialLogic {
		public CreatureMetadata archerType;
		public Creature wolf;
		public Creature bandit;

		public FieldTile wolfTarget;

		public override IEnumerator<BattleTutorialState> Logic() {
			CreatureStack archer = null;

			for (int i = 0; i < scene.userPlayer.aliveArmy.Count; i++) {
				CreatureStack stack = scene.userPlayer.aliveArmy[i];
				if (stack.creature.metadata.className == archerType.className) {
					archer = stack;
					break;
				}
			}

			if (archer == null) yield break;

			yield return BattleTutorial.SkipUntil(wolf.stack);
			yield return BattleTutorial.Command(BattleTutorialCommand.Move, wolfTarget);
			yield return BattleTutorial.Command(BattleTutorialCommand.EndTurn);

			// ranged attack

			yield return BattleTutorial.SkipUntil(archer, BattleTutorialPhase.SelectStart);

			BattleTutorialMessageCorner tutorialMessage = scene.ShowTutorialMessageWait(archer.tile, GetMessage("Tutorial.Mission2Alt.1"), false);
			yield return tutorialMessage.WaitTutorial(180);

			tutorialMessage = scene.ShowTutorialMessageWait(bandit.stack.tile, GetMessage("Tutorial.Mission2Alt.2"), false);
			// Only this message sets right; the others keep their default.
			tutorialMessage.right = true;
			yield return tutorialMessage.WaitTutorial(180);

			tutorialMessage = scene.ShowTutorialMessageWait(wolf.stack.tile, GetMessage("Tutorial.Mission2Alt.3"), false);
			yield return tutorialMessage.WaitTutorial(180);

			tutorialMessage = scene.ShowTutorialMessageWait(wolf.stack.tile, GetMessage("Tutorial.Mission2Alt.4"), false);
			yield return tutorialMessage.WaitTutorial(180);

			// The wolf's tile is read here, after its scripted move, instead of using wolfTarget.
			tutorialMessage = scene.ShowTutorialMessageArrow(wolf.stack.tile, GetMessage("Tutorial.Mission2Alt.5"), false);
			yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Action, wolf.stack.tile, true);

			tutorialMessage.Close();
		}
	}
}
