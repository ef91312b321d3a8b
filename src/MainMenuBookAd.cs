using UnityEngine;

/// <summary>
/// The next book's advert on the main menu, shown once after show was set.
/// </summary>
public class MainMenuBookAd : MonoBehaviour
{
	public static bool show;

	private void Start()
	{
		gameObject.SetActive(show);
		show = false;
	}
}
