// BelviniaManager: the facade between the tournament screens and the game's server (Belvinia)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Logs the Facebook user in on the game's server and answers the tournament screens: the tournament file, the
/// participations, the tournament leaderboard and the opponents, the stage leaderboards of the friends.
/// A player's team is kept in the profile section "team" so that the other players can race against it.
/// Leaderboards are found by name: a tournament's is its leaderboard tag, a stage's "stage_N" (created when missing).
/// </summary>
public class BelviniaManager : Singleton<BelviniaManager>
{
	private const string TEAM_SECTION = "team";

	private const string LOGGED_ONCE_KEY = "BelviniaLoggedOnce";

	private bool isLogged;

	private string fileURL = string.Empty;

	private string rewardCheckedTag;

	public bool IsLogged
	{
		get { return isLogged && ServiceManager.Instance.CurrentSession != null; }
	}

	// No login on the server ever succeeded on this device (the first one earns a reward).
	public bool IsFirstAccess
	{
		get { return string.IsNullOrEmpty(SaveHelper.LoadData(LOGGED_ONCE_KEY)); }
	}

	// The address of the tournament file while it downloads, empty otherwise.
	public string FileURL
	{
		get { return fileURL; }
	}

	public BelviniaUser User { get; private set; }

	public BelviniaLeaderboardValue UserTournamentRank { get; set; }

	#region Login

	public void InitAndLogin(Action onSuccess, Action<string> onError, bool forceLogin)
	{
		if (IsLogged && !forceLogin)
		{
			if (onSuccess != null)
			{
				onSuccess();
			}
			return;
		}

		Singleton<FacebookManager>.Instance.Login(delegate
		{
			Connect(onSuccess, onError, true);
		}, delegate(string error)
		{
			if (onError != null)
			{
				onError(error);
			}
		});
	}

	// Opens a session for the Facebook user; a user without an account is registered first.
	private void Connect(Action onSuccess, Action<string> onError, bool registerIfNeeded)
	{
		FacebookManager facebook = Singleton<FacebookManager>.Instance;

		AccountServices.ConnectWithFacebook(delegate(object s, SessionEventArgs e)
		{
			if (!e.IsSucceed)
			{
				Fail(onError, e.ErrorMessage);
				return;
			}

			isLogged = true;
			User = new BelviniaUser();
			User.ID = e.AccountID;
			User.FBUser = new FacebookUser();
			User.FBUser.ID = facebook.GetUserId();
			User.FBUser.Name = facebook.GetUserName();
			User.FBUser.Photo = facebook.GetProfilePicture();
			SaveHelper.SaveData(LOGGED_ONCE_KEY, "true");
			UpdateTeamProfile();

			if (onSuccess != null)
			{
				onSuccess();
			}
		}, delegate(object s, BelviNiaEventArgs e)
		{
			if (registerIfNeeded && IsStatus(e, 404))
			{
				AccountServices.RegisterWithFacebook(delegate(object s2, BooleanEventArgs e2)
				{
					if (e2.IsSucceed)
					{
						Connect(onSuccess, onError, false);
					}
					else
					{
						Fail(onError, e2.ErrorMessage);
					}
				}, Failed(onError), facebook.GetAccessToken(), facebook.GetUserId());
			}
			else
			{
				Fail(onError, e.Message);
			}
		}, facebook.GetAccessToken(), facebook.GetUserId());
	}

	public void Logout(Action onSuccess, Action<string> onError)
	{
		AccountServices.Logout(delegate(object s, BooleanEventArgs e)
		{
			LoggedOut();
			if (e.IsSucceed)
			{
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
			else
			{
				Fail(onError, e.ErrorMessage);
			}
		}, delegate(object s, BelviNiaEventArgs e)
		{
			LoggedOut();
			if (IsStatus(e, 401))
			{
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
			else
			{
				Fail(onError, e.Message);
			}
		});
	}

	private void LoggedOut()
	{
		isLogged = false;
		ServiceManager.Instance.CurrentSession = null;
		UserTournamentRank = null;
		Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationInitialized = false;
		Singleton<FacebookManager>.Instance.Logout(null);
	}

	// The session is no longer usable: back to the menus, where the player logs in again.
	public void SessionExpired()
	{
		isLogged = false;
		ServiceManager.Instance.CurrentSession = null;
		Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationInitialized = false;
		Globals.SCENE_TO_LOAD = "OutTour";
		SceneRedirector.LoadScene("Loading");
	}

	// Keeps the player's name and multiplayer team in the profile, where the other players read it.
	private void UpdateTeamProfile()
	{
		GameDataManager game = Singleton<GameDataManager>.Instance;
		TeamData team = game.MultiplayerStateData.PlayerTeam;
		List<KeyValue> properties = new List<KeyValue>();

		properties.Add(new KeyValue("Name", User.FBUser.Name));
		properties.Add(new KeyValue("FacebookId", User.FBUser.ID));
		properties.Add(new KeyValue("TeamName", game.PlayerStateData.PlayerDefinedTeamName));
		properties.Add(new KeyValue("NationalityId", ((int)game.PlayerStateData.PlayerDefinedTeamNationality).ToString()));
		if (game.PlayerStateData.PlayerDefinedTeamJersey != null)
		{
			properties.Add(new KeyValue("JerseyId", game.PlayerStateData.PlayerDefinedTeamJersey.JerseyDataId.ToString()));
		}
		if (team != null && team.Cyclists.Count > 0)
		{
			string[] ids = new string[team.Cyclists.Count];
			for (int i = 0; i < ids.Length; i++)
			{
				ids[i] = team.Cyclists[i].StaticData.CyclistId.ToString();
			}
			properties.Add(new KeyValue("TeamCyclistsIds", string.Join(",", ids)));
			properties.Add(new KeyValue("TeamValue", team.GetValue().ToString(CultureInfo.InvariantCulture)));
		}
		properties.Add(new KeyValue("BikeLevels", string.Join(",", Array.ConvertAll(game.PlayerStateData.BikeData.GetCurrentLevels(), l => l.ToString()))));

		ProfileServices.UpdateProfile(null, delegate(object s, BelviNiaEventArgs e)
		{
			Debug.Log("BelviniaManager::UpdateTeamProfile - " + e.Message);
		}, new Profile[] { new Profile(TEAM_SECTION, properties.ToArray()) });
	}

	#endregion

	#region Tournament file and participations

	// Downloads the tournament file when the server's differs from the one kept (FileURL is set meanwhile).
	public void GetTournamentInfo(Action onSuccess, Action<string> onError)
	{
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e)
		{
			string md5;
			string url;
			try
			{
				Hashtable response = (Hashtable)((Hashtable)MiniJSON.JsonDecode(e.ToString()))["response"];
				md5 = (string)response["md5"];
				url = (string)response["file_url"];
			}
			catch (Exception)
			{
				Fail(onError, e.ToString());
				return;
			}

			string path = Path.Combine(Application.persistentDataPath, "tournaments_config");
			if (!md5.Equals(SaveHelper.LoadData("TournamentsMD5"), StringComparison.OrdinalIgnoreCase) || !File.Exists(path))
			{
				fileURL = ServiceManager.BaseURL + url;
				DownloadTournamentFile(url, path);
			}

			if (onSuccess != null)
			{
				onSuccess();
			}
		}, Failed(onError), "/tournament/info", null, false, "GET");
	}

	private void DownloadTournamentFile(string url, string path)
	{
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, e.ToString());
			SaveHelper.SaveData("TournamentsMD5", Helpers.Md5Sum(e.ToString()));
			fileURL = string.Empty;
		}, delegate(object s, BelviNiaEventArgs e)
		{
			Debug.Log("BelviniaManager::DownloadTournamentFile - " + e.Message);
			fileURL = string.Empty;
		}, url, null, false, "GET");
	}

	public void GetParticipation(Action onSuccess)
	{
		MultiplayerStateData data = Singleton<GameDataManager>.Instance.MultiplayerStateData;
		if (data.CurrentTournament == null)
		{
			return;
		}

		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e)
		{
			try
			{
				Hashtable response = (Hashtable)((Hashtable)MiniJSON.JsonDecode(e.ToString()))["response"];
				data.TournamentParticipation = ServiceManager.Instance.DecodeInteger(response, "participations");
				data.ParticipationInitialized = true;
			}
			catch (Exception ex)
			{
				Debug.Log("BelviniaManager::GetParticipation - " + ex.Message);
				return;
			}

			if (onSuccess != null)
			{
				onSuccess();
			}
		}, Failed(null), "/tournament/participation?leaderboard_tag=" + data.CurrentTournament.LeaderboardTag, null, true, "GET");
	}

	public void SendParticipation(int participations, string leaderboardTag, Action onSuccess, Action<string> onError)
	{
		Hashtable arguments = new Hashtable();
		arguments.Add("leaderboard_tag", leaderboardTag);
		arguments.Add("participations", participations.ToString());

		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e)
		{
			Succeeded(ServiceManager.Instance.ToBooleanEventArgs(e.ToString()), onSuccess, onError);
		}, Failed(onError), "/tournament/participation", arguments, true, "POST");
	}

	#endregion

	#region Tournament leaderboard

	public void GetTournamentLeaderboardId(Action onSuccess, Action<string> onError)
	{
		TournamentStaticData tournament = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament;
		if (tournament == null)
		{
			Fail(onError, "no current tournament");
			return;
		}

		FindLeaderboard(tournament.LeaderboardTag, "desc", false, delegate(Leaderboard leaderboard)
		{
			tournament.ScoreCount = leaderboard.ScoreCount;
			if (onSuccess != null)
			{
				onSuccess();
			}
		}, onError);
	}

	public void GetTournamentLeaderboardScoreCount(Action onSuccess, Action<string> onError)
	{
		TournamentStaticData tournament = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament;
		WithTournamentLeaderboard(delegate(string id)
		{
			LeaderboardServices.GetLeaderboardsScoresCount(delegate(object s, GetLeaderboardsScoreCountEventArgs e)
			{
				if (!e.IsSucceed)
				{
					Fail(onError, e.ErrorMessage);
					return;
				}
				tournament.ScoreCount = e.ScoreCount;
				if (onSuccess != null)
				{
					onSuccess();
				}
			}, Failed(onError), id);
		}, onError);
	}

	// The player's score in the current tournament (one entry, or none); checks the prize of the last tournament first.
	public void GetUserTournamentScore(Action<List<BelviniaLeaderboardValue>> onSuccess, bool checkLastTournament)
	{
		if (checkLastTournament)
		{
			CheckLastTournamentPrize();
		}

		Action<string> onError = delegate(string error)
		{
			if (onSuccess != null)
			{
				onSuccess(new List<BelviniaLeaderboardValue>());
			}
		};

		WithTournamentLeaderboard(delegate(string id)
		{
			GetRankedValues(id, "account_id=" + User.ID, -1, -1, delegate(List<BelviniaLeaderboardValue> values)
			{
				UserTournamentRank = values.Count == 1 ? values[0] : null;
				if (onSuccess != null)
				{
					onSuccess(values);
				}
			}, onError);
		}, onError);
	}

	public void GetTournamentLeaderboard(Action<List<BelviniaLeaderboardValue>> onSuccess, int start, int end)
	{
		Action<string> onError = delegate(string error)
		{
			onSuccess(new List<BelviniaLeaderboardValue>());
		};

		WithTournamentLeaderboard(delegate(string id)
		{
			GetRankedValues(id, null, end - start, start, onSuccess, onError);
		}, onError);
	}

	public void PostTournamentScore(int score, Action onSuccess, Action<string> onError)
	{
		if (IsLogged)
		{
			UpdateTeamProfile();
		}

		WithTournamentLeaderboard(delegate(string id)
		{
			LeaderboardServices.PostScore(delegate(object s, BooleanEventArgs e)
			{
				Succeeded(e, onSuccess, onError);
			}, Failed(onError), id, score);
		}, onError);
	}

	// The players of the difficulty's part of the tournament ranking (a percentage range of the ranks) that have a team.
	public void GetOpponents(LeagueCategory difficulty, Action<List<BelviniaLeaderboardValue>> onSuccess, Action<string> onError)
	{
		TournamentStaticData tournament = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament;
		if (tournament == null)
		{
			Fail(onError, "no current tournament");
			return;
		}
		TournamentStaticData.MatchMakingDifficulty level = tournament.MatchMakingDifficulties[difficulty == LeagueCategory.GOLD ? 0 : (difficulty == LeagueCategory.SILVER ? 1 : 2)];

		GetUserTournamentScore(delegate(List<BelviniaLeaderboardValue> mine)
		{
			GetTournamentLeaderboardScoreCount(delegate
			{
				if (UserTournamentRank == null)
				{
					UserTournamentRank = new BelviniaLeaderboardValue();
					UserTournamentRank.User = User;
					UserTournamentRank.Name = User.FBUser.Name;
					UserTournamentRank.Rank = tournament.ScoreCount + 1;
				}

				int count = tournament.ScoreCount;
				int limit = Math.Max(1, Math.Min(20, count * (level.BottomRange - level.TopRange) / 100));
				int offset = Math.Max(0, Math.Min(count * level.TopRange / 100, count - limit));

				WithTournamentLeaderboard(delegate(string id)
				{
					GetRankedValues(id, null, limit, offset, delegate(List<BelviniaLeaderboardValue> values)
					{
						values.RemoveAll(v => v.TeamCyclistsIds == null || v.TeamCyclistsIds.Length < 5);
						onSuccess(values);
					}, onError);
				}, onError);
			}, onError);
		}, false);
	}

	// Queues the prize popup of the last tournament once, from the player's rank in it.
	private void CheckLastTournamentPrize()
	{
		MultiplayerStateData data = Singleton<GameDataManager>.Instance.MultiplayerStateData;
		TournamentStaticData last = data.OldTournament;
		if (last == null || last.LeaderboardTag == rewardCheckedTag || !IsLogged)
		{
			return;
		}
		rewardCheckedTag = last.LeaderboardTag;

		FindLeaderboard(last.LeaderboardTag, "desc", false, delegate(Leaderboard leaderboard)
		{
			LeaderboardServices.GetLeaderboardScores(delegate(object s, GetScoresEventArgs e)
			{
				if (!e.IsSucceed)
				{
					return;
				}
				List<BelviniaLeaderboardValue> values = new List<BelviniaLeaderboardValue>();
				foreach (Score score in e.Scores)
				{
					values.Add(ToValue(score, null));
				}
				data.CheckUserReward(values);
				data.EraseOldTournamentInfo();
			}, Failed(null), leaderboard.LeaderboardID, "account_id=" + User.ID);
		}, null);
	}

	private void WithTournamentLeaderboard(Action<string> onFound, Action<string> onError)
	{
		TournamentStaticData tournament = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament;
		if (tournament == null)
		{
			Fail(onError, "no current tournament");
			return;
		}

		FindLeaderboard(tournament.LeaderboardTag, "desc", false, delegate(Leaderboard leaderboard)
		{
			onFound(leaderboard.LeaderboardID);
		}, onError);
	}

	#endregion

	#region Stage leaderboards

	// The scores of the player and the Facebook friends on a stage, with their Facebook users.
	public void GetScores(int stageIndex, Action<List<BelviniaLeaderboardValue>> onSuccess, Action<string> onError)
	{
		FindLeaderboard("stage_" + stageIndex, "asc", true, delegate(Leaderboard leaderboard)
		{
			Singleton<FacebookManager>.Instance.GetFriends(delegate(List<FacebookUser> friends)
			{
				GetFriendsScores(leaderboard.LeaderboardID, friends, onSuccess, onError);
			}, delegate(string error)
			{
				GetFriendsScores(leaderboard.LeaderboardID, new List<FacebookUser>(), onSuccess, onError);
			});
		}, onError);
	}

	private void GetFriendsScores(string id, List<FacebookUser> friends, Action<List<BelviniaLeaderboardValue>> onSuccess, Action<string> onError)
	{
		List<string> ids = friends.ConvertAll(f => f.ID);
		ids.Add(User.FBUser.ID);

		LeaderboardServices.GetFriendsLeaderboardScores(delegate(object s, GetScoresEventArgs e)
		{
			if (!e.IsSucceed)
			{
				Fail(onError, e.ErrorMessage);
				return;
			}
			AddTeams(e.Scores, delegate(List<BelviniaLeaderboardValue> values)
			{
				foreach (BelviniaLeaderboardValue value in values)
				{
					FacebookUser friend = friends.Find(f => f.ID == value.User.FBUser.ID);
					if (value.User.ID == User.ID)
					{
						value.User.FBUser = User.FBUser;
					}
					else if (friend != null)
					{
						value.User.FBUser = friend;
					}
				}
				onSuccess(values);
			}, onError);
		}, Failed(onError), id, "facebook", ids.ToArray());
	}

	// Posts a stage score (a time: the lowest is best), keeping the best one and whether it reached the server.
	public void ReportLeaderboardScore(long score, int etapeTourId, Action onSuccess, Action<string> onError, bool sendUnsentScores)
	{
		MultiplayerStateData data = Singleton<GameDataManager>.Instance.MultiplayerStateData;
		long best = data.LoadBestScore(etapeTourId);
		if (score > 0 && (best < 0 || score < best))
		{
			data.SaveBestScore(score, etapeTourId);
			data.SetScoreSent(etapeTourId, false);
		}

		if (sendUnsentScores)
		{
			foreach (int stage in data.GetUnsentScores())
			{
				if (stage != etapeTourId && data.LoadBestScore(stage) > 0)
				{
					PostStageScore(data.LoadBestScore(stage), stage, null, null);
				}
			}
		}

		PostStageScore(score, etapeTourId, onSuccess, onError);
	}

	private void PostStageScore(long score, int stage, Action onSuccess, Action<string> onError)
	{
		FindLeaderboard("stage_" + stage, "asc", true, delegate(Leaderboard leaderboard)
		{
			LeaderboardServices.PostScore(delegate(object s, BooleanEventArgs e)
			{
				if (e.IsSucceed)
				{
					Singleton<GameDataManager>.Instance.MultiplayerStateData.SetScoreSent(stage, true);
				}
				Succeeded(e, onSuccess, onError);
			}, Failed(onError), leaderboard.LeaderboardID, (int)score);
		}, onError);
	}

	#endregion

	#region Helpers

	// The leaderboard of that name (or id); created with the sort order given when missing and create is true.
	private void FindLeaderboard(string name, string sortOrder, bool create, Action<Leaderboard> onFound, Action<string> onError)
	{
		LeaderboardServices.GetLeaderboards(delegate(object s, GetLeaderboardsEventArgs e)
		{
			if (!e.IsSucceed)
			{
				Fail(onError, e.ErrorMessage);
				return;
			}
			foreach (Leaderboard leaderboard in e.Leaderboards)
			{
				if (leaderboard.Name == name || leaderboard.LeaderboardID == name)
				{
					onFound(leaderboard);
					return;
				}
			}
			if (!create)
			{
				Fail(onError, "no leaderboard " + name);
				return;
			}
			LeaderboardServices.Create(delegate(object s2, CreateLeaderboardEventArgs e2)
			{
				if (e2.IsSucceed)
				{
					onFound(new Leaderboard(null, name, null, ServiceManager.Instance.CurrentSession.ApplicationID, e2.LeaderboardID, sortOrder, 0, 0, false, true, null));
				}
				else
				{
					Fail(onError, e2.ErrorMessage);
				}
			}, Failed(onError), ServiceManager.Instance.CurrentSession.ApplicationID, new KeyValue[] { new KeyValue("eng", name) }, sortOrder, false, true);
		}, Failed(onError), name);
	}

	// Ranked scores of a leaderboard with the players' teams.
	private void GetRankedValues(string id, string filter, int limit, int offset, Action<List<BelviniaLeaderboardValue>> onSuccess, Action<string> onError)
	{
		LeaderboardServices.GetLeaderboardScores(delegate(object s, GetScoresEventArgs e)
		{
			if (!e.IsSucceed)
			{
				Fail(onError, e.ErrorMessage);
				return;
			}
			AddTeams(e.Scores, onSuccess, onError);
		}, Failed(onError), id, filter, limit, offset);
	}

	// Reads the team sections of the scores' players and makes the leaderboard values.
	private void AddTeams(Score[] scores, Action<List<BelviniaLeaderboardValue>> onSuccess, Action<string> onError)
	{
		if (scores.Length == 0)
		{
			onSuccess(new List<BelviniaLeaderboardValue>());
			return;
		}

		string[] ids = Array.ConvertAll(scores, score => score.AccountID);
		ProfileServices.GetProfiles(delegate(object s, BelviNiaEventArgs e)
		{
			Dictionary<string, Dictionary<string, string>> teams = new Dictionary<string, Dictionary<string, string>>();
			try
			{
				ArrayList accounts = (ArrayList)((Hashtable)MiniJSON.JsonDecode(e.ToString()))["response"];
				foreach (Hashtable account in accounts)
				{
					Dictionary<string, string> team = new Dictionary<string, string>();
					foreach (Hashtable section in (ArrayList)account["profiles"])
					{
						foreach (KeyValue property in ServiceManager.Instance.DecodeKeyValueArray(section, "properties", "name", "value"))
						{
							team[property.Key] = property.Value;
						}
					}
					teams[(string)account["account_id"]] = team;
				}
			}
			catch (Exception ex)
			{
				Fail(onError, ex.Message);
				return;
			}

			List<BelviniaLeaderboardValue> values = new List<BelviniaLeaderboardValue>();
			foreach (Score score in scores)
			{
				Dictionary<string, string> team;
				teams.TryGetValue(score.AccountID, out team);
				values.Add(ToValue(score, team));
			}
			onSuccess(values);
		}, Failed(onError), TEAM_SECTION, ids);
	}

	private static BelviniaLeaderboardValue ToValue(Score score, Dictionary<string, string> team)
	{
		BelviniaLeaderboardValue value = new BelviniaLeaderboardValue();
		value.User = new BelviniaUser();
		value.User.ID = score.AccountID;
		value.User.FBUser = new FacebookUser();
		value.Score = score.Value;
		value.Rank = score.Rank;
		value.Name = score.AccountName;

		string text;
		if (team != null)
		{
			if (team.TryGetValue("Name", out text) && !string.IsNullOrEmpty(text))
			{
				value.Name = text;
			}
			team.TryGetValue("FacebookId", out value.User.FBUser.ID);
			team.TryGetValue("TeamName", out value.TeamName);
			if (team.TryGetValue("TeamValue", out text))
			{
				value.TeamValue = float.Parse(text, CultureInfo.InvariantCulture);
			}
			if (team.TryGetValue("JerseyId", out text))
			{
				value.JerseyId = int.Parse(text);
			}
			if (team.TryGetValue("NationalityId", out text))
			{
				value.NationalityId = int.Parse(text);
			}
			if (team.TryGetValue("TeamCyclistsIds", out text))
			{
				value.TeamCyclistsIds = Array.ConvertAll(text.Split(','), int.Parse);
			}
			if (team.TryGetValue("BikeLevels", out text))
			{
				value.BikeLevels = Array.ConvertAll(text.Split(','), int.Parse);
			}
		}
		value.User.FBUser.Name = value.Name;
		return value;
	}

	private static bool IsStatus(BelviNiaEventArgs e, int status)
	{
		return e.Message != null && e.Message.StartsWith(status.ToString());
	}

	private void Succeeded(BooleanEventArgs e, Action onSuccess, Action<string> onError)
	{
		if (!e.IsSucceed)
		{
			Fail(onError, e.ErrorMessage);
		}
		else if (onSuccess != null)
		{
			onSuccess();
		}
	}

	private BelviNiaEventHandler Failed(Action<string> onError)
	{
		return delegate(object s, BelviNiaEventArgs e)
		{
			if (IsStatus(e, 401))
			{
				isLogged = false;
			}
			Fail(onError, e.Message);
		};
	}

	// An error for the screens: never empty (an empty one means that the player cancelled).
	private static void Fail(Action<string> onError, string message)
	{
		Debug.Log("BelviniaManager - error: " + message);
		if (onError != null)
		{
			onError(string.IsNullOrEmpty(message) ? "error" : message);
		}
	}

	#endregion
}
