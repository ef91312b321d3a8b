// Stand-in for the engine's Social API: no platform by default, a local user that is never signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }

		IAchievement CreateAchievement();

		void ReportProgress(string achievementID, double progress, Action<bool> callback);

		void ReportScore(long score, string board, Action<bool> callback);
	}

	public interface ILocalUser
	{
		bool authenticated { get; }

		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }

		bool completed { get; }

		double percentCompleted { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private static readonly ILocalUser _nobody = new LocalUser();

		/// <summary>Null unless something installs a platform.</summary>
		public static ISocialPlatform Active { get; set; }

		/// <summary>The platform's user, or a local user that is not signed in.</summary>
		public static ILocalUser localUser { get { return Active != null ? Active.localUser : _nobody; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (Active != null)
			{
				Active.ReportScore(score, board, callback);
			}
			else if (callback != null)
			{
				callback(false);
			}
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (Active != null)
			{
				Active.ReportProgress(achievementID, progress, callback);
			}
			else if (callback != null)
			{
				callback(false);
			}
		}

		private sealed class LocalUser : ILocalUser
		{
			public bool authenticated { get { return false; } }

			/// <summary>Sign-in fails at once.</summary>
			public void Authenticate(Action<bool> callback)
			{
				callback(false);
			}
		}
	}
}
