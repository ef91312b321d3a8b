// Stand-in for the sign-in and achievements service: a silent sign-in finds no account, an interactive
// one signs in, and the achievements and scores reported while signed in are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	/// <summary>A social platform that is also its own local user; install it as Social.Active.</summary>
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		/// <summary>Reported progress (0..100) by platform id.</summary>
		public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

		/// <summary>Best reported score by leaderboard id.</summary>
		public readonly Dictionary<string, long> scores = new Dictionary<string, long>();

		private readonly Dictionary<string, string> _ids = new Dictionary<string, string>();

		public bool authenticated { get; private set; }

		public ILocalUser localUser
		{
			get { return this; }
		}

		/// <summary>An interactive sign-in succeeds; a silent one only reports the current state.</summary>
		public void Authenticate(Action<bool> callback, bool silent)
		{
			authenticated |= !silent;
			callback(authenticated);
		}

		public void Authenticate(Action<bool> callback)
		{
			Authenticate(callback, false);
		}

		/// <summary>Maps an in-game id to the platform's id for reports.</summary>
		public void AddIdMapping(string fromId, string toId)
		{
			_ids[fromId] = toId;
		}

		public IAchievement CreateAchievement()
		{
			return new Achievement();
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (authenticated)
			{
				achievements[MapId(achievementID)] = progress;
			}
			if (callback != null)
			{
				callback(authenticated);
			}
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			long best;
			if (authenticated && (!scores.TryGetValue(MapId(board), out best) || score > best))
			{
				scores[MapId(board)] = score;
			}
			if (callback != null)
			{
				callback(authenticated);
			}
		}

		/// <summary>There is no achievements screen: logs what was reported.</summary>
		public void ShowAchievementsUI()
		{
			Debug.Log("Achievements: " + string.Join(", ", achievements.Keys));
		}

		private string MapId(string id)
		{
			string mapped;
			return id != null && _ids.TryGetValue(id, out mapped) ? mapped : id;
		}

		/// <summary>Nothing is fetched from the service, so a new achievement shows no progress.</summary>
		private class Achievement : IAchievement
		{
			public string id { get; set; }

			public bool completed
			{
				get { return false; }
			}

			public double percentCompleted
			{
				get { return 0; }
			}
		}
	}
}
