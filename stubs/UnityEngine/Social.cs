// Stand-in for the Unity engine (UnityEngine): Social and UnityEngine.SocialPlatforms. The default platform is a local
// one with a signed-in local user; it keeps the reported achievement progress in memory.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static partial class Social
	{
		static ISocialPlatform s_Active;

		public static ISocialPlatform Active
		{
			get
			{
				if (s_Active == null)
					s_Active = new Local();
				return s_Active;
			}
			set { s_Active = value; }
		}

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}

		public static void ShowLeaderboardUI()
		{
			Active.ShowLeaderboardUI();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public partial interface ILocalUser
	{
	}

	public partial interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	public partial class LocalUser : ILocalUser
	{
	}

	public partial class Local : ISocialPlatform
	{
		readonly LocalUser m_LocalUser = new LocalUser();

		// Progress per achievement, as reported.
		public readonly Dictionary<string, double> progress = new Dictionary<string, double>();

		public ILocalUser localUser
		{
			get { return m_LocalUser; }
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			// The score is not kept, and the callback gets true with no sign-in step, where
			// Unity's local platform first requires an authenticated user.
			if (callback != null)
				callback(true);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			double old;
			if (!this.progress.TryGetValue(achievementID, out old) || progress > old)
				this.progress[achievementID] = progress;
			// Any achievement ID, known or not, is answered true here.
			if (callback != null)
				callback(true);
		}

		// There is no platform screen to show.
		public void ShowAchievementsUI()
		{
		}

		public void ShowLeaderboardUI()
		{
		}
	}
}
