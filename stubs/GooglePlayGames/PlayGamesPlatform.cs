// Stand-in for Google Play Games for Unity (GooglePlayGames.PlayGamesPlatform, GooglePlayGames.BasicApi): sign-in
// succeeds for the local user; the user, scores, achievements and screens are those of the engine's Social platform
// that was active before PlayGamesPlatform.Activate().
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public partial struct PlayGamesClientConfiguration
	{
		public partial class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	public partial class PlayGamesPlatform : ISocialPlatform
	{
		readonly ISocialPlatform engine;
		bool authenticated;

		PlayGamesPlatform(ISocialPlatform engine)
		{
			this.engine = engine;
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
		}

		// Becomes Social.Active, in front of the platform that was active.
		public static PlayGamesPlatform Activate()
		{
			if (!(Social.Active is PlayGamesPlatform))
				Social.Active = new PlayGamesPlatform(Social.Active);
			return (PlayGamesPlatform)Social.Active;
		}

		public void Authenticate(Action<bool> callback, bool silent)
		{
			authenticated = true;
			if (callback != null)
				callback(true);
		}

		public bool IsAuthenticated()
		{
			return authenticated;
		}

		// There is no platform screen to show.
		public void ShowLeaderboardUI(string leaderboardId)
		{
			Debug.Log("PlayGamesPlatform.ShowLeaderboardUI " + leaderboardId);
		}

		public ILocalUser localUser
		{
			get { return engine.localUser; }
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			engine.ReportScore(score, board, callback);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			engine.ReportProgress(achievementID, progress, callback);
		}

		public void ShowAchievementsUI()
		{
			engine.ShowAchievementsUI();
		}

		public void ShowLeaderboardUI()
		{
			engine.ShowLeaderboardUI();
		}
	}
}
