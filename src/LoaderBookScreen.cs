using Braveland;
using Braveland.GameData;
using UnityEngine;

/// <summary>
/// The book's boot screen: picks the product, loads the locales and sign-in, then goes to the main menu
/// through the main loader.
/// </summary>
public class LoaderBookScreen : MonoBehaviour
{
	protected virtual void Awake()
	{
		ProductsManager.Initialize();
		PPTech.Localization.Initialize();
		AchievementManager.Initialize();
	}

	private void Start()
	{
		Loader.LoadMain("mainmenu");
	}
}
