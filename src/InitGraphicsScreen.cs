/*
 * Waits two frames, then loads the scene that follows the current one in build order.
 */
using System.Collections;
using UnityEngine;

public class InitGraphicsScreen : MonoBehaviour
{
	private IEnumerator Start()
	{
		yield return null;
		yield return null;
		Application.LoadLevel(Application.loadedLevel + 1);
	}
}
