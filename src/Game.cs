/*
 * Global build constants and app-wide state: version, service identifiers, manifest addresses, ad
 * unit ids, license key, a store link, the trial flag and a purchase event. Story mode simply
 * means no arena session is active. SetTrial raises TrialChanged only when the value actually
 * changes. OnPurchaseTap ignores the button and forwards the tap to PurchaseClicked subscribers.
 */
using Braveland;
using Braveland.GameData;
using LitJson;
using PPTech;
using System;
using UnityEngine;

public static class Game
{
	public const string Version = "1.3.0.12";

	public const string FlurryAppIdGooglePlay = "YOUR_FLURRY_APP_ID";

	public const string ManifestUrlGooglePlay = "http://www.studio.example/promo/manifest_gplay.json";

	public const string ManifestUrlDefault = "http://www.studio.example/promo/manifest.json";

	public const string ParseApplicationId = "YOUR_PARSE_APPLICATION_ID";

	public const string ParseClientKey = "YOUR_PARSE_CLIENT_KEY";

	public const string GooglePlayInterstitialAdUnit = "YOUR_INTERSTITIAL_AD_UNIT_ID";

	public const string GooglePlayBannerAdUnit = "YOUR_BANNER_AD_UNIT_ID";
	
	public const string GooglePlayLicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	public static readonly string[] AnotherBookAdUrlsGooglePlay = new string[]
	{
		"https://play.google.com/store/apps/developer?id=Example+Studio"
	};

	private static bool isTrial = false;

	public static bool IsStoryMode
	{
		get { return ArenaSession.Current == null; }
	}

	public static bool IsTrial
	{
		get { return isTrial; }
	}

	public static void SetTrial(bool value)
	{
		// Calling SetTrial(true) twice from false raises TrialChanged once.
		bool changed = value != isTrial;
		isTrial = value;
		if (changed && TrialChanged != null)
		{
			TrialChanged();
		}
	}

	public static event Action TrialChanged;

	public static event Action PurchaseClicked;

	public static void OnPurchaseTap(PPButtonBase button)
	{
		if (PurchaseClicked != null)
		{
			PurchaseClicked();
		}
	}
}
