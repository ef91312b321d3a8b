/*
 * Runs the arena preparation screen between battles. Awake resumes or creates a session. Start
 * checks that it is still in progress, sets up the background, buttons and layout, and waits for
 * loading. ConfigureSession then shows pending level-up popups one at a time, fills the shop,
 * builds the enemy army, stores the session and shows the shop. As the shop's container, the
 * screen makes info popups and, on each refresh, re-checks whether any equipped slot can start a
 * battle.
 */
using System;
using System.Collections;
using System.Linq;
using Braveland;
using Braveland.Book1.UI;
using Braveland.GameData;
using LitJson;
using PPTech;
using UnityEngine;

public class ArenaScreen : MonoBehaviour, IShopItemsContainer 
{
	public const string sceneName = "arena";
	
	public PPBackgroundArea background;
	
	public MainMenuPanel panel;
	public ArenaShop shop;
	public PPSprite shopAnchor;
	
	public PPButtonBase settingsButton;
	public PPButtonBase socialButton;
	public SettingsVolumePopup volumePopup;
	
	public UnitInfoShortPopup unitInfoShortPopup;
	public InfoPopup infoPopup;
	public LevelUpPopup levelUpPopup;

	public PPTextMesh battleTitle;

	public CreatureMetadata[] availableEnemies;
	public CreatureShopItem[] availableCreatures;
	public CreatureAbilityShopItem[] availableAbilities;
	public SpellShopItem[] availableSpells;
	
	/// <summary>
	/// Returns null, so shop items here have no script to wait on.
	/// </summary>
	YieldInstruction IShopItemsContainer.RunScript(String name, ShopItem item)
	{
		return null;
	}

	void IShopItemsContainer.Refresh()
	{
		// Called by shop items after a change so the start button tracks the current slots.
		this.panel.startButton.IsEnabled = this.CheckCanStart();
	}
	
	JObject IShopItemsContainer.ResolveConfig(ShopItem item)
	{
		return new JObject();
	}
	
	Popup IShopItemsContainer.MakeUnitInfoPopup(CreatureMetadata creatureMetadata)
	{
		var popup = Instantiate(this.unitInfoShortPopup, new Vector3(0f, 0f, 10f), Quaternion.identity);
		popup.creature = creatureMetadata;
		popup.gameObject.SetActive(true);
		return popup;
	}

	Popup IShopItemsContainer.MakeInfo(String title, String description, String comment, PPSpriteBundle iconSpriteBundle, String iconSprite)
	{
		var popup = Instantiate(this.infoPopup, new Vector3(0f, 0f, 10f), Quaternion.identity);
		popup.title = title;
		popup.comment = comment;
		popup.description = description;
		popup.iconSpriteBundle = iconSpriteBundle;
		popup.iconSprite = iconSprite;
		popup.gameObject.SetActive(true);
		return popup;
	}
	
	private void Awake()
	{
		// The current session comes first, then a continued one. A new session is started only
		// when both are null, before Start reads it.
		if(ArenaSession.Current == null && ArenaSession.Continue() == null)
		{
			ArenaSession.StartNew();
		}
	}

	private IEnumerator Start()
	{
		var session = ArenaSession.Current;
		if(session == null)
		{
			ProductsManager.LoadLevel("mainmenu");
			yield break;	
		}
		
		// A session that is no longer in progress belongs to the finish screen.
		if(session.State != ArenaSessionState.Progress)
		{
			ProductsManager.LoadLevel(ArenaFinishScreen.sceneName);
			yield break;	
		}
		
		GlobalSingleton<PPSoundManager>.current.PlayMusic(ProductsManager.CurrentProduct.MusicTheme, loop: true);
			
		var cam = AutoSingletonBehaviour<PPGraphicsCore>.current.camera;
		var uvXSize = Mathf.Min((cam.aspect * 768f) / 1364f, 1f);
		this.background.uvArea = new Rect(0.5f * (1f - uvXSize), 0f, uvXSize, 1f);
		this.background.backgroundSize = new Vector2(2f * cam.orthographicSize * cam.aspect, 2f * cam.orthographicSize);
		this.background.enabled = true;
		
		var loader = Loader.FinishLoading();
		this.panel.gameObject.SetActive(true);
		
		this.panel.startButton.Tap = this.OnStartTap;
		this.panel.startButton.IsEnabled = this.CheckCanStart();
		this.panel.exitButton.Tap = this.OnExitTap;

		var core = AutoSingletonBehaviour<PPGraphicsCore>.current;
		var originalHeight = core.originalCameraSize;
		var currentHeight = cam.orthographicSize;
		// A smaller camera scales the panel by the squared size ratio. Example: 4.5 over 5 gives
		// 0.81.
		if(!Mathf.Approximately(originalHeight, currentHeight) && currentHeight < originalHeight)
		{
			var t = this.panel.transform;
			var factor = currentHeight / originalHeight;
			factor *= factor;
			var s = t.localScale;
			s.x *= factor;
			s.y *= factor;
			t.localScale = s;
		}
		
		this.settingsButton.Tap = this.OnSettingsTap;
		this.socialButton.IsEnabled = !Social.localUser.authenticated;
		this.socialButton.Tap = this.OnAchievementAuthenticateTap;
		AchievementManager.Authenticated += this.OnAchievementAuthenticated;
		
		// Wave is zero-based but shown one-based.
		this.battleTitle.text = Localization.GetMessageFormat("Arena.BattleTitle", (ArenaSession.Current.Wave + 1).ToString(), ArenaSession.WaveCount.ToString());
		
		yield return null;
		
		GlobalSingleton<PPTextureManager>.current.UnloadUnusedTextures();

		var anchorTransform = this.shopAnchor.transform;
		var pos = this.shopAnchor.GetSpriteArea();
		var top = cam.orthographicSize;
		var bottom = anchorTransform.position.y + pos.yMax * anchorTransform.lossyScale.y;
		var shopTransform = this.shop.transform;
		var shopPos = shopTransform.position;
		// Places the shop 40% of the way from the anchor sprite's top edge up to top. Example: 100
		// and 384 give 213.6, rounded to 214.
		shopPos.y = Mathf.Round(Mathf.Lerp(bottom, top, 0.4f));
		shopTransform.position = shopPos;

		while(GlobalSingleton<PPTextureManager>.current.isLoading || GlobalSingleton<PPSoundManager>.current.isLoading)
		{
			yield return null;
		}
		
		yield return loader.Hide();
		
		this.StartCoroutine(this.ConfigureSession());
	}
	
	private IEnumerator ConfigureSession()
	{
		var session = ArenaSession.Current;
		
		var items = this.GetComponentsInChildren<ShopItem>();
		for(var i = 0; i < items.Length; i++)
		{
			// Every child shop item gets this screen as its container before the shop is filled or
			// shown.
			items[i].shop = this;
		}

		// Each popup is awaited until it is destroyed. The loop repeats while levels remain, so
		// the shop is filled only after all level-ups.
		while(Save.Current.Player.ShouldLevelUp() > 0)
		{
			var popup = Instantiate(this.levelUpPopup, new Vector3(0f, 0f, 10f), Quaternion.identity);
			popup.gameObject.SetActive(true);
			while(popup)
			{
				yield return null;
			}
		}
		
		session.FillShopItems(this.shop.items, this.availableCreatures, this.availableAbilities, this.availableSpells);
		session.GenerateEnemyArmy(this.availableEnemies);
		// Stored after the shop items and enemy army are generated, so the saved session includes
		// both.
		session.Store();
		this.shop.Configure();
		yield return this.shop.Show();
	}
	
	private void OnAchievementAuthenticated(Boolean success)
    {
		this.socialButton.IsEnabled = !success;
	}
	
	private void OnAchievementAuthenticateTap(PPButtonBase button)
	{
		AchievementManager.Authenticate(false);
	}

	/// <summary>
	/// True when any equipped slot holds a creature with a positive count. It is false when there
	/// are no slots.
	/// </summary>
	private Boolean CheckCanStart()
	{
		var withArmy = false;
		var player = Save.Current.Player;
		for(var i = 0; i < player.SlotCount; i++)
		{
			var army = player.GetEquippedArmy(i);
			if(army != null && army.Creature != null && army.Count > 0)
			{
				withArmy = true;
				break;
			}
		}
		
		return withArmy;
	}
	
	private void OnStartTap(PPButtonBase button)
	{
		if(!this.CheckCanStart())
		{
			return;
		}

		ArenaSession.Current.StartBattle();
	}
	
	/// <summary>
	/// Compiled only in editor builds. It logs the power range (leadership × count), star total and
	/// shooter/melee split of an enemy army.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void LogArmy(System.Collections.Generic.List<PlayerArmy> enemyArmy)
	{
		var shooters = 0;
		var stars = 0;
		var maxPower = Int32.MinValue;
		var minPower = Int32.MaxValue;
		for(var i = 0; i < enemyArmy.Count; i++)
		{
			var a = enemyArmy[i];
			var aPower = a.Creature.leadership * a.Count;
			if(aPower > maxPower)
			{
				maxPower = aPower;
			}
			if(aPower < minPower)
			{
				minPower = aPower;
			}
			
			if(a.Creature.creature.isShooter)
			{
				shooters++;
			}

			stars += a.Creature.level;
		}
		
		Debug.Log(String.Format("Wave: {0}, Power: {1} - {2}, Stars: {3}, Shooters: {4}, Melee: {5}", ArenaSession.Current.Wave + 1, minPower, maxPower, stars, shooters, enemyArmy.Count - shooters));
	}

	private void OnSettingsTap(PPButtonBase button)
	{
		var popup = Instantiate(this.volumePopup, new Vector3(0f, 0f, 10f), Quaternion.identity);
		popup.gameObject.SetActive(true);
	}

	private void OnExitTap(PPButtonBase button)
	{
		var session = ArenaSession.Current;
		// An advanced session loses with score 0 and moves to the finish screen. Any other session
		// just returns to the main menu.
		if(session.IsAdvanced)
		{
			ArenaSession.Current.Lose(0);
			Loader.LoadLevel(ArenaFinishScreen.sceneName);	
		}
		else
		{
			Loader.LoadLevel("mainmenu");	
		}
	}
	
	private void OnDestroy()
	{
		// Removes the static event handler. Unlike the finish screen, this screen leaves the
		// session running.
		AchievementManager.Authenticated -= this.OnAchievementAuthenticated;

		GlobalSingleton<PPTextureManager>.current.IncrementBatch();
	}
}
