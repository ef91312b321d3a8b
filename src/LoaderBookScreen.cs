using Braveland;
using Braveland.GameData;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// The book's boot screen: loads the locales, picks the product, activates sign-in with the product's
/// achievement ids, then goes to the main menu through the main loader.
/// </summary>
public class LoaderBookScreen : MonoBehaviour
{
	protected virtual void Awake()
	{
		PPTech.Localization.Initialize();
		ProductsManager.Initialize();
		PlayGamesPlatform platform = new PlayGamesPlatform();
		ProductsManager.CurrentProduct.MapSocialIds(platform);
		Social.Active = platform;
		AchievementManager.Initialize();
	}

	private void Start()
	{
		Loader.LoadMain("mainmenu");
	}
}
