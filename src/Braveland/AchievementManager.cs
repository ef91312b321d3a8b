/*
 * Wraps Unity's Social API for achievements and leaderboards. Initialize acts once: with no active
 * platform it finishes initialization at once, otherwise it starts a silent sign-in whose callback
 * finishes initialization and raises Authenticated. On that first initialization, if the user is
 * signed in, locally stored achievements are compared with platform achievement objects and those
 * not shown as reached are re-sent. ReportAchievement records progress locally first and sends to
 * the platform only at full progress. Every id sent to the platform passes through ResolveId when
 * it is set.
 */
using PPTech;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Braveland
{
	public static class AchievementManager
	{
		/// <summary>
		/// initialized is set by the first Initialize call and initializedCalled by the first
		/// OnInitialized run; ShowSettings does nothing until both are set.
		/// </summary>
		private static bool initialized = false;
		private static bool initializedCalled = false;

		/// <summary>
		/// Resolves the translation id by achievement alias
		/// </summary>
		public static Func<string, string> ResolveId;

		/// <summary>
		/// Event fired when user authentication status changed
		/// </summary>
		public static Action<bool> Authenticated;

		/// <summary>
		/// True only when a platform is active, it has a local user and that user is signed in.
		/// </summary>
		public static bool IsAuthenticated
		{
			get
			{
				return Social.Active != null && Social.Active.localUser != null && Social.Active.localUser.authenticated;
			}
		}

		public static void Initialize()
		{
			if (initialized)
			{
				return;
			}
			initialized = true;

			// Without a platform there is nothing to sign in to, so initialization ends here and
			// Authenticated is never raised.
			if(Social.Active == null)
			{
				OnInitialized();
				return;
			}

			Authenticate(true);
		}

		public static void Authenticate(bool silent)
		{
			// Only the Google Play Games platform takes the silent flag; any other platform signs
			// in through Social.localUser, which ignores it.
			GooglePlayGames.PlayGamesPlatform playGames = Social.Active as GooglePlayGames.PlayGamesPlatform;
			if(playGames != null)
			{
				playGames.Authenticate(OnAuthenticate, silent);
				return;
			}
			
			Social.localUser.Authenticate(OnAuthenticate);
		}

		public static void ReportScore(string leaderboardId, long score)
		{
			// A null or empty id or a score of zero or less is dropped; otherwise the score is
			// sent only while signed in, and the result is ignored.
			if (leaderboardId == null || string.IsNullOrEmpty(leaderboardId) || score <= 0)
			{
				return;
			}

			if (Social.localUser.authenticated)
			{
				Social.ReportScore(score, DoResolveId(leaderboardId), success => { });
			}
		}

		public static void ReportAchievement(string id, float progress)
		{
			// Aliases missing from the current product's list are dropped before anything is
			// stored.
			string[] ids = Braveland.GameData.ProductsManager.CurrentProduct.AvailableAchievements;
			if(ids == null || Array.IndexOf(ids, id) < 0)
			{
				return;
			}
			
			// When AddAchievement returns false, nothing is saved and nothing is sent.
			if(!GameData.Achievements.Current.AddAchievement(id, progress))
			{
				return;
			}

			GameData.Achievements.Current.Save();

			if (Social.localUser.authenticated)
			{
				double convertedValue;
				// Progress is clamped to 0..100 percent, e.g. 0.4 gives 40; only exactly 100 is
				// sent, so partial progress stays local.
				if (progress >= 1)
				{
					convertedValue = 100d;
				}
				else if (progress <= 0)
				{
					convertedValue = 0;
				}
				else
				{
					convertedValue = 100.0 * progress;
				}

				if(convertedValue == 100)
				{
					Social.ReportProgress(DoResolveId(id), convertedValue, success => { });
				}
			}
		}

		public static void ReportAchievement(string id)
		{
			ReportAchievement(id, 1);
		}

		public static string GetSettingsTitle()
		{
			return "Google Play";
		}
		
		public static void ShowSettings()
		{
			// Before Initialize and OnInitialized have both run, the call does nothing.
			if(!initialized || !initializedCalled)
			{
				return;
			}

			// Signed in shows the Play Games achievements screen; otherwise a non-silent sign-in
			// is started.
			if(Social.localUser.authenticated)
			{
				((GooglePlayGames.PlayGamesPlatform)Social.Active).ShowAchievementsUI();
			}
			else
			{
				Authenticate(false);
			}
		}

		private static string DoResolveId(string id)
		{
			// With no resolver the alias is used unchanged.
			return ResolveId != null ? ResolveId(id) : id;
		}


		private static void OnAuthenticate(bool success)
		{
			// Runs after every sign-in result, successful or not; OnInitialized's own guard makes
			// only the first call do work.
			OnInitialized();

			if (Authenticated != null)
			{
				Authenticated(success);
			}
		}

		private static void OnInitialized()
		{
			if (initializedCalled)
			{
				return;
			}
			initializedCalled = true;


			// Builds one platform achievement object per available alias, each carrying its
			// resolved id.
			if (Social.localUser.authenticated)
			{
				ReportMissingAchievements(Array.ConvertAll<string, IAchievement>(Braveland.GameData.ProductsManager.CurrentProduct.AvailableAchievements, delegate(string x) {
					IAchievement ach = Social.Active.CreateAchievement();
					ach.id = DoResolveId(x);
					return ach;
				}));
			}
		}
		
		private static void ReportMissingAchievements(IAchievement[] achievements)
		{
			if(achievements == null || !Social.localUser.authenticated)
			{
				return;
			}

			// For each local record, search the platform array for the same resolved id; an id
			// with no match leaves isReported false.
			for (int i = 0; i < Braveland.GameData.Achievements.Current.data.Length; i++)
			{
				Braveland.GameData.AchievementData achievement = Braveland.GameData.Achievements.Current.data[i];

				string id = DoResolveId(achievement.id);
				bool isReported = false;

				for (int j = achievements.Length - 1; j >= 0; j--)
				{
					float value;
					
					// Platform progress is normalised to 0..1, e.g. percentCompleted 50 gives 0.5,
					// and completed counts as 1.
					if (achievements[j].completed || achievements[j].percentCompleted >= 100)
					{
						value = 1;
					}
					else if (achievements[j].percentCompleted <= 0)
					{
						value = 0;
					}
					else
					{
						value = 0.01f * (float)achievements[j].percentCompleted;
					}

					if (achievements[j].id == id)
					{
						// Already reported when the platform value equals or exceeds the local
						// progress.
						if (Mathf.Approximately(value, achievement.progress) || value > achievement.progress)
						{
							isReported = true;
						}
						break;
					}
				}

				if (!isReported)
				{
					double convertedValue;

					// As in ReportAchievement, only local progress of 1 or more is re-sent, as
					// 100.
					if (achievement.progress >= 1)
					{
						convertedValue = 100d;
					}
					else if (achievement.progress <= 0)
					{
						convertedValue = 0;
					}
					else
					{
						convertedValue = 100.0 * achievement.progress;
					}

					if (convertedValue == 100)
					{
						Social.ReportProgress(id, convertedValue, x => { });
					}
				}
			}
		}
	}
}
