/*
 * CompleteGame sends the battle scene back to "demo_end".
 */
using PPTech;
using UnityEngine;

namespace Braveland.Book1 {
	public class Mission5DemoScript : Script {
		public void CompleteGame() {
			SingletonBehaviour<BattleScene>.current.sceneToReturn = "demo_end";
		}
	}
}
