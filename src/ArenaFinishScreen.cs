/*
 * Shows the arena result screen. Start reads the finished session and reports a positive score. It
 * grants a gold bonus by rank and builds the record list from preset entries, with the player's
 * previous best slotted in. It then stops the session, waits for loading and, for a positive
 * score, starts AnimateCoroutine. That coroutine counts up the score and steps the rank display;
 * passing the old record fades a new record line over _newRecordLine. Sharing runs
 * ScreenshotCoroutine, which sets _screenshooting to cut the animations short, saves a screen
 * region as PNG and passes it to the platform share call.
 */
using System;
using System.Collections;
using System.Linq;
using Braveland;
using Braveland.GameData;
using PPTech;
using UnityEngine;

public class ArenaFinishScreen : MonoBehaviour
{
	public const string sceneName = "arena_finish";

	/// <summary>
	/// A preset record entry: title is a localization key, and score is the value shown for that
	/// place.
	/// </summary>
	private struct RankInfo
	{
		public string title;
		public Int32 score;
	}

	private const String LeaderboardName = "arena";

	private const Single RankAnimationTime = 0.35f;
	
	private const String AuthenticateRequestedKey = "Arena.AuthenticateRequested";

	/// <summary>
	/// Ordered from highest to lowest score. The placement loop in Start takes the first entry the
	/// old record reaches, so it depends on this order.
	/// </summary>
	private static readonly RankInfo[] Ranks = new RankInfo[] {
		new RankInfo() { title = "Creatures.GuardianSnowSigurd.Title", score = 4500 },
		new RankInfo() { title = "Creatures.MageArakin.Title", score = 3000 },
		new RankInfo() { title = "Creatures.MercenaryFromm.Title", score = 1000 },
	};
	
	public PPBackgroundArea background;

	public PPButtonBase settingsButton;
	public PPButtonBase socialButton;
	public PPButtonBase exitButton;
	public PPButtonBase exit2Button;
	public PPButtonBase shareButton;
	public SettingsVolumePopup volumePopup;

	/// <summary>
	/// Indexed by the rank from Start, which is WaveCount for a won session and the reached wave
	/// otherwise.
	/// </summary>
	public CreatureMetadata[] ranks;
	public PPSprite rankImage;
	public PPTextMesh rankTitle;
	public PPTextMesh rankNumber;

	public PPTextMesh scoreText;
	public PPTextMesh nextGoldText;
	public PPOpacityController nextGoldOpacity;
	public Transform nextGoldCoin;

	public Transform record;
	/// <summary>
	/// Vertical gap between rows. The first row sits one gap below record.
	/// </summary>
	public Single recordOffset;

	public ArenaRecordLine recordLine;
	public ArenaRecordLine yourRecordLine;

	public ParticleReference finishParticles;

	public PPOpacityController screenshotOpacity;
	public PPOpacityController screenshotShowOpacity;
	public Transform screenshotTransform;
	public Rect screenshotRect;

	public PPSpriteBundle[] preloadSpriteBundles;

	/// <summary>
	/// Copied from the session in Start and used for leaderboard reports and the share message.
	/// </summary>
	private Int32 _score;
	
	/// <summary>
	/// Title of the reached rank's creature metadata, inserted into the share message.
	/// </summary>
	private String _rank;

	/// <summary>
	/// True while a screenshot is taken. Animation loops exit early and extra share taps are
	/// ignored.
	/// </summary>
	private Boolean _screenshooting;

	/// <summary>
	/// First row, top down, that the session score beats. It is null when nothing is beaten, and
	/// ShowNewRecordCoroutine then does nothing.
	/// </summary>
	private ArenaRecordLine _newRecordLine;
	
	private IEnumerator Start()
	{
		var session = ArenaSession.Current;
		// With no session there is nothing to show, so the screen goes back to the main menu.
		if(session == null)
		{
			ProductsManager.LoadLevel("mainmenu");
			yield break;	
		}
		
		for(var i = 0; i < this.preloadSpriteBundles.Length; i++)
		{
			this.preloadSpriteBundles[i].Preload();
		}
		
		GlobalSingleton<PPSoundManager>.current.PlayMusic(ProductsManager.CurrentProduct.MusicTheme, loop: true);

		var cam = AutoSingletonBehaviour<PPGraphicsCore>.current.camera;
		// Crops the background horizontally to the camera aspect, centred and capped at the full
		// width. The full height is always used.
		var uvXSize = Mathf.Min((cam.aspect * 768f) / 1364f, 1f);
		this.background.uvArea = new Rect(0.5f * (1f - uvXSize), 0f, uvXSize, 1f);
		this.background.backgroundSize = new Vector2(2f * cam.orthographicSize * cam.aspect, 2f * cam.orthographicSize);
		this.background.enabled = true;
		
		var loader = Loader.FinishLoading();
		
		this.settingsButton.Tap = this.OnSettingsTap;
		
		this._score = session.Score;
		AchievementManager.Authenticated += this.OnAchievementAuthenticated;
		this.socialButton.IsEnabled = !Social.localUser.authenticated;
		this.socialButton.Tap = this.OnAchievementAuthenticateTap;
		// The score is reported here only if already signed in. Otherwise
		// OnAchievementAuthenticated reports it after sign-in.
		if(this._score > 0 && AchievementManager.IsAuthenticated)
		{
			AchievementManager.ReportScore(LeaderboardName, this._score);
		}
		
		this.shareButton.Tap += this.OnShareTap;
		this.exit2Button.Tap += this.OnExitTap;
		// The share button moves to the midpoint between itself and the exit button, and that exit
		// button is destroyed. exit2Button is left for leaving.
		var shareButtonPos = this.shareButton.transform.position;
		shareButtonPos.x = Mathf.Round(0.5f * (shareButtonPos.x + this.exitButton.transform.position.x));
		this.shareButton.transform.position = shareButtonPos;
		Destroy(this.exitButton.gameObject);

		// Example: wave 3 with a bonus per rank of 50 gives 150 gold. A won run counts the full
		// wave count.
		var rank = session.State == ArenaSessionState.Won ? ArenaSession.WaveCount : session.Wave;
		var gold = rank * ArenaSession.GoldBonusPerRank;
		ArenaSession.SetGoldBonus(gold);
		
		// Rank 0 earns no gold, so the next-gold text is hidden.
		if(rank == 0)
		{
			this.nextGoldOpacity.opacity = 0f;
		}

		if(rank > 0 && this._score > 0)
		{
			StatisticsManager.current.LogSurvivalFinish(rank, this._score);
		}

		this._rank = this.ranks[rank].title;
		// The image and texts start at rank 0 with zero values, and AnimateCoroutine steps them up
		// to rank.
		this.rankImage.ChangeBundle(this.ranks[0].iconSpriteBundle);
		this.rankImage.Play(this.ranks[0].iconSprite);
		this.rankNumber.text = Localization.GetMessage("Arena.Rank");
		this.rankTitle.text = Localization.GetMessageFormat("Arena.FinishTitle", rank.ToString(), ArenaSession.WaveCount.ToString());
		
		this.nextGoldText.Initialize();
		this.nextGoldText.text = Localization.GetMessageFormat("Arena.NextGold", "0");
		this.nextGoldCoin.localPosition = new Vector3(this.nextGoldText.renderer.bounds.max.x, 0f, 0f);
		this.scoreText.text = Localization.GetMessageFormat("Arena.Score", "0");

		// record keeps the previous best. The stored best is updated now, but placement and
		// animation compare with the old value so a new best appears during the count-up.
		var record = ArenaSession.Record;
		if(session.Score > record)
		{
			ArenaSession.Record = session.Score;
		}
		
		// Example: with presets 4500, 3000 and 1000, an old record of 3200 takes index 1 and
		// replaces the 3000 entry. A record below all presets, including 0, gives -1.
		var recordPos = -1;
		for(var i = 0; i < ArenaFinishScreen.Ranks.Length; i++)
		{
			if(ArenaFinishScreen.Ranks[i].score <= record)
			{
				recordPos = i;
				break;
			}
		}
		
		var pos = this.record.position;
		for(var i = 0; i < ArenaFinishScreen.Ranks.Length; i++)
		{
			pos.y -= this.recordOffset;
			var line = Instantiate(this.recordLine, pos, Quaternion.identity);
			line.opacityController.opacityController = this.screenshotOpacity; 
			line.transform.parent = this.record;
			line.number = i + 1;

			String title;
			Int32 score;
			
			if(recordPos == i)
			{
				title = Localization.GetMessage("Arena.YourRecord");
				score = record;
				
				line.isMyRecord = true;
			}
			else
			{
				title = Localization.GetMessage(ArenaFinishScreen.Ranks[i].title);
				score = ArenaFinishScreen.Ranks[i].score;
			}
			
			line.title.text = line.number.ToString() + ". " + title;
			line.score.text = score.ToString(); 
			
			line.gameObject.SetActive(true);
			
			if(!this._newRecordLine)
			{
				// Only the first qualifying row is kept. A preset row also qualifies on a tie, but
				// the old record row needs a strictly higher score.
				if(session.Score > score || (!line.isMyRecord && session.Score == score))
				{
					this._newRecordLine = line;
				}	
			}
		}
		
		// A record below every preset gets an extra row after them. That row shows the record only
		// when it is above 0.
		if(recordPos < 0)
		{
			pos.y -= this.recordOffset;
			var line = Instantiate(this.recordLine, pos, Quaternion.identity);
			line.opacityController.opacityController = this.screenshotOpacity; 
			line.transform.parent = this.record;
			line.number = ArenaFinishScreen.Ranks.Length + 1;
			if(record > 0)
			{
				line.isMyRecord = true;
				line.title.text = line.number.ToString() + ". " + Localization.GetMessage("Arena.YourRecord");
				line.score.text = record.ToString(); 
			}
			
			line.gameObject.SetActive(true);
			
			if(!this._newRecordLine && session.Score > record)
			{
				this._newRecordLine = line;
			}	
		}
		
		// The local session reference is still passed to AnimateCoroutine after this call.
		ArenaSession.Stop(true);
		
		yield return null;
		
		GlobalSingleton<PPTextureManager>.current.UnloadUnusedTextures();
		
		while(GlobalSingleton<PPTextureManager>.current.isLoading || GlobalSingleton<PPSoundManager>.current.isLoading)
		{
			yield return null;
		}
		
		yield return loader.Hide();
		
		// The first time, with a positive score and no sign-in, Authenticate(false) is called and
		// the request is saved in player prefs. Later visits call Authenticate(true).
		if(this._score > 0 && !AchievementManager.IsAuthenticated)
		{
			if(PlayerPrefs.GetInt(ArenaFinishScreen.AuthenticateRequestedKey, 0) == 0)
			{
				AchievementManager.Authenticate(false);
				PlayerPrefs.SetInt(ArenaFinishScreen.AuthenticateRequestedKey, 1);
				PlayerPrefs.Save();
			}
			else
			{
				AchievementManager.Authenticate(true);
			}
		}

		// A zero score skips the animation, so the zero values set above stay on screen.
		if(this._score > 0)
		{
			StartCoroutine(this.AnimateCoroutine(session, rank, record, gold));
		}
	}
	
	private IEnumerator AnimateCoroutine(ArenaSession session, Int32 rank, Int32 record, Int32 gold)
	{
		// One RankAnimationTime step per rank, plus one. Example: rank 4 gives 5 × 0.35 = 1.75
		// seconds.
		var totalTime = (rank + 1) * ArenaFinishScreen.RankAnimationTime;
		var score = session.Score;
		var time = 0f;
		var currentRank = 0;
		var recordShown = false;
		while(time < totalTime && !this._screenshooting)
		{
			var easedTime = Easings.easeInOutSine(0f, 1f, time / totalTime);
			var currentScore = PPUtilities.LerpInt(0, score, easedTime);
			this.scoreText.text = Localization.GetMessageFormat("Arena.Score", currentScore.ToString());
			if(currentScore > record && !recordShown)
			{
				recordShown = true;
				StartCoroutine(this.ShowNewRecordCoroutine(session.Score));
			}

			// Eased elapsed time counted in steps and capped at rank. Example: rank 4 at eased 0.5
			// gives 0.875 / 0.35 = 2.5, which floors to 2.
			var aniRank = Mathf.Min(Mathf.FloorToInt((easedTime * totalTime) / ArenaFinishScreen.RankAnimationTime), rank);
			if(aniRank > currentRank)
			{
				currentRank = aniRank;

				this.rankImage.ChangeBundle(this.ranks[currentRank].iconSpriteBundle);
				this.rankImage.Play(this.ranks[currentRank].iconSprite);
				// The shown number counts down from WaveCount. Example: WaveCount 10 with aniRank
				// 2 shows 9.
				this.rankNumber.text = Localization.GetMessage("Arena.Rank") + " " + (ArenaSession.WaveCount - aniRank + 1).ToString();

				this.nextGoldText.text = Localization.GetMessageFormat("Arena.NextGold", (currentRank * ArenaSession.GoldBonusPerRank).ToString());
				this.nextGoldCoin.localPosition = new Vector3(this.nextGoldText.renderer.bounds.max.x, 0f, 0f);

				if(aniRank == rank)
				{
					this.finishParticles.Play();
				}
			}
			
			yield return null;
			time += Time.deltaTime;
		}
		
		// The loop may end early for a screenshot, so the final score and any new record not yet
		// shown are applied here.
		this.scoreText.text = Localization.GetMessageFormat("Arena.Score", score.ToString());
		if(score > record && !recordShown)
		{
			StartCoroutine(this.ShowNewRecordCoroutine(session.Score));
		}

		// If the loop stopped short of rank, the display jumps to it. Particles play only when no
		// screenshot is running.
		if(rank > currentRank)
		{
			this.rankImage.ChangeBundle(this.ranks[rank].iconSpriteBundle);
			this.rankImage.Play(this.ranks[rank].iconSprite);
			this.rankTitle.text = this.ranks[rank].title;
			this.rankNumber.text = Localization.GetMessage("Arena.Rank") + " " + (ArenaSession.WaveCount - rank + 1).ToString();
			
			this.nextGoldText.text = Localization.GetMessageFormat("Arena.NextGold", (rank * ArenaSession.GoldBonusPerRank).ToString());
			this.nextGoldCoin.localPosition = new Vector3(this.nextGoldText.renderer.bounds.max.x, 0f, 0f);

			if(!this._screenshooting)
			{
				this.finishParticles.Play();
			}
		}
	}

	private IEnumerator ShowNewRecordCoroutine(Int32 score)
	{
		if(!this._newRecordLine)
		{
			yield break;
		}
		
		var pos = this._newRecordLine.transform.position;
		// A small z offset keeps the new row apart from the one it replaces during the crossfade.
		pos.z -= 0.1f;
		var line = Instantiate(this.yourRecordLine, pos, Quaternion.identity);
		line.opacityController.opacityController = this.screenshotOpacity; 
		line.transform.parent = this.record;
		line.isMyRecord = true;
		line.opacityController.opacity = 0f;
		line.number = this._newRecordLine.number;
		line.title.text = line.number.ToString() + ". " + Localization.GetMessage("Arena.YourRecord");
		line.score.text = score.ToString();
		line.gameObject.SetActive(true);
		
		var time = 0f;	
		// Crossfade over half a second. A screenshot cuts it short, and the final opacities are
		// then set directly.
		while(time < 0.5f && !this._screenshooting)
		{
			var t = time / 0.5f;
			line.opacityController.opacity = t;
			this._newRecordLine.opacityController.opacity = 1f - t;
			yield return null;
			time += Time.deltaTime;
		}
		line.opacityController.opacity = 1f;
		this._newRecordLine.opacityController.opacity = 0f;
		Destroy(this._newRecordLine.gameObject);
	}

	private void OnAchievementAuthenticated(Boolean success)
    {
		// Disables sign-in on success and reports a positive score that Start could not report
		// while signed out.
		this.socialButton.IsEnabled = !success;
		if(success && this._score > 0)
		{
			AchievementManager.ReportScore(LeaderboardName, _score);
		}
	}
	
	private void OnAchievementAuthenticateTap(PPButtonBase button)
	{
		AchievementManager.Authenticate(false);
	}

	private void OnSettingsTap(PPButtonBase button)
	{
		var popup = Instantiate(this.volumePopup, new Vector3(0f, 0f, 10f), Quaternion.identity);
		popup.gameObject.SetActive(true);
	}

	private void OnExitTap(PPButtonBase button)
	{
		ArenaSession.Stop(true);
		Loader.LoadLevel("mainmenu");
	}

	private void OnShareTap(PPButtonBase button)
	{
		if(this._screenshooting)
		{
			return;
		}
		
		this.StartCoroutine(this.ScreenshotCoroutine());
	}

	private IEnumerator ScreenshotCoroutine()
	{
		// Set before the first yield so running animations stop; it is cleared only after the
		// screen is restored.
		this._screenshooting = true;

		yield return null;

		// For the capture, the player's record rows use the Arena.MyRecord text; the
		// Arena.YourRecord text is put back afterwards.
		var lines = this.record.GetComponentsInChildren<ArenaRecordLine>();
		for(var i = 0; i < lines.Length; i++)
		{
			var line = lines[i];
			if(line.isMyRecord)
			{
				line.title.text = line.number.ToString() + ". " + Localization.GetMessage("Arena.MyRecord");
			}
		}
		
		// Hides the screenshotOpacity elements, shows the capture-only ones and shifts
		// screenshotTransform left. Its saved position is restored afterwards.
		this.screenshotOpacity.opacity = 0f;
		this.screenshotShowOpacity.opacity = 1f;
		var screenshotPos = this.screenshotTransform.position;
		this.screenshotTransform.Translate(-128f, 0f, 0f, Space.Self);

		// ReadPixels needs the finished frame, so the coroutine waits for the end of the frame.
		yield return new WaitForEndOfFrame();

		var rect = this.screenshotRect;
		var mainCam = Camera.main;
		// The world rect is converted to screen pixels, rounded outward and clamped. The +1 keeps
		// both edges inclusive: x 10.4 to 99.2 gives 10 to 100, width 91.
		var min = new Vector3(rect.xMin, rect.yMin, 0f);
		var max = new Vector3(rect.xMax, rect.yMax, 0f);
		var minS = mainCam.WorldToScreenPoint(min);
		var maxS = mainCam.WorldToScreenPoint(max);

		var minX = Mathf.Clamp(Mathf.FloorToInt(minS.x), 0, Screen.width - 1);
		var minY = Mathf.Clamp(Mathf.FloorToInt(minS.y), 0, Screen.height - 1);
		var maxX = Mathf.Clamp(Mathf.CeilToInt(maxS.x), 0, Screen.width - 1);
		var maxY = Mathf.Clamp(Mathf.CeilToInt(maxS.y), 0, Screen.height - 1);

		var width = maxX - minX + 1;
		var height = maxY - minY + 1;

		var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(minX, minY, width, height), 0, 0);

		// An existing file is deleted first. Any exception in the delete or the write marks
		// failure, and sharing is then skipped.
		var path = System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png");
		var success = true;
		try
		{
			if(System.IO.File.Exists(path))
			{
				System.IO.File.Delete(path);
			}
			PPFile.WriteAllBytes(path, texture.EncodeToPNG());
		}
		catch
		{
			success = false;
		}

		// The texture is not needed once encoded, so it is freed immediately.
		DestroyImmediate(texture);
		texture = null;
		
		GC.Collect();
		
		this.screenshotOpacity.opacity = 1f;
		this.screenshotShowOpacity.opacity = 0f;
		this.screenshotTransform.position = screenshotPos;
		for(var i = 0; i < lines.Length; i++)
		{
			var line = lines[i];
			if(line.isMyRecord)
			{
				line.title.text = line.number.ToString() + ". " + Localization.GetMessage("Arena.YourRecord");
			}
		}
		
		// All cameras are rendered in ascending depth order so the restored screen is redrawn
		// right away.
		var cams = Camera.allCameras;
		Array.Sort(cams, (Camera a, Camera b) => 
		{
			if(a.depth < b.depth) return -1;
			if(a.depth > b.depth) return 1;
			return 0;
		});
		for(var i = 0; i < cams.Length; i++)
		{
			cams[i].Render();
		}
		
		this._screenshooting = false;
		
		if(success)
		{
			var url = "http://promo.example/game";
			// The message is filled with the rank title, the score and the promo link; Trim
			// removes whitespace at the ends.
			PlatformUtilities.Share(path, Localization.GetMessageFormat("Arena.ShareMessage", _rank, _score.ToString(), url, string.Empty).Trim());
		}
	}

	private void OnDestroy()
	{
		// Removes the static event handler so it no longer points at this destroyed screen. The
		// session is stopped again in case the screen is left another way.
		AchievementManager.Authenticated -= this.OnAchievementAuthenticated;
		
		ArenaSession.Stop(true);
		GlobalSingleton<PPTextureManager>.current.IncrementBatch();
	}

	private void OnDrawGizmos()
	{
		// Draws the capture rect in the editor.
		PPGizmos.DrawRect(this.screenshotRect, Vector3.zero, Vector3.one);
	}
}
