using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The facade between the game's screens and its server (Belvinia): the Facebook login to the server, the tournament
/// file, the participations, the tournament leaderboard and the opponents, and the friends' stage scores.
/// The player's name and Facebook id are kept in the profile section "player", the team played in the tournaments in
/// the section "team" and the participations by tournament (leaderboard tag) in the section "participations".
/// A tournament's leaderboard is found by its leaderboard tag, a stage's by the name "stage_N" (created when missing).
/// </summary>
public class BelviniaManager : Singleton<BelviniaManager>
{
	private const string TOURNAMENTS_FILE_NAME = "tournaments_config";
	private const string TOURNAMENTS_MD5_KEY = "TournamentsMD5";
	private const string LOGGED_ONCE_KEY = "BelviniaLoggedOnce";

	private const string PLAYER_SECTION = "player";
	private const string TEAM_SECTION = "team";
	private const string PARTICIPATIONS_SECTION = "participations";

	private const string STAGE_LEADERBOARD_PREFIX = "stage_";

	// the players of a tournament race, the player included
	private const int OPPONENTS_COUNT = 21;

	private bool isLogged;

	private string tournamentLeaderboardTag;
	private string tournamentLeaderboardId;
	private Dictionary<int, string> stageLeaderboardIds = new Dictionary<int, string>();

	private string tournamentsFileError;
	private bool oldTournamentChecked;

	public BelviniaUser User { get; private set; }

	public BelviniaLeaderboardValue UserTournamentRank { get; set; }

	// the address of the tournament file while it downloads, empty otherwise
	public string FileURL { get; private set; }

	public bool IsLogged
	{
		get
		{
			return isLogged && ServiceManager.Instance.CurrentSession != null;
		}
	}

	// never logged to Belvinia on this device
	public bool IsFirstAccess
	{
		get
		{
			return !SaveHelper.HasSavedData(LOGGED_ONCE_KEY);
		}
	}

	//------------------------------------------------------------
	// Login

	public void InitAndLogin(Action onSuccess, Action<string> onError, bool forceLogin)
	{
		if (IsLogged && !forceLogin)
		{
			Done(onSuccess);
			return;
		}

		Singleton<FacebookManager>.Instance.Login(delegate
		{
			Connect(onSuccess, onError, true);
		}, delegate(string error)
		{
			// the Facebook error is passed as it is: an empty one means the user cancelled
			if (onError != null)
			{
				onError(error);
			}
		});
	}

	// opens a session with the Facebook user, registering the user first when the server does not know it
	private void Connect(Action onSuccess, Action<string> onError, bool registerIfNeeded)
	{
		FacebookManager facebook = Singleton<FacebookManager>.Instance;

		AccountServices.ConnectWithFacebook(delegate(object sender, SessionEventArgs e)
		{
			if (e.IsSucceed)
			{
				LoginCompleted(e.AccountID);
				Done(onSuccess);
			}
			else
			{
				Failed(onError, e.ErrorMessage);
			}
		}, delegate(object sender, BelviNiaEventArgs e)
		{
			if (!registerIfNeeded || !IsStatus(e, 404))
			{
				Failed(onError, e.ToString());
				return;
			}

			AccountServices.RegisterWithFacebook(delegate(object registerSender, BooleanEventArgs registered)
			{
				if (registered.IsSucceed)
				{
					Connect(onSuccess, onError, false);
				}
				else
				{
					Failed(onError, registered.ErrorMessage);
				}
			}, ErrorHandler(onError), facebook.GetAccessToken(), facebook.GetUserId());
		}, facebook.GetAccessToken(), facebook.GetUserId());
	}

	private void LoginCompleted(string accountId)
	{
		FacebookManager facebook = Singleton<FacebookManager>.Instance;

		User = new BelviniaUser();
		User.ID = accountId;
		User.FBUser = new FacebookUser();
		User.FBUser.ID = facebook.GetUserId();
		User.FBUser.Name = facebook.GetUserName();
		User.FBUser.Photo = facebook.GetProfilePicture();

		isLogged = true;
		SaveHelper.SaveData(LOGGED_ONCE_KEY);

		Helpers.DebugLog("BelviniaManager::LoginCompleted - account: " + accountId + ", name: " + User.FBUser.Name);

		// the others see the player's name in the leaderboards
		KeyValue[] player = new KeyValue[] { new KeyValue("name", User.FBUser.Name), new KeyValue("facebook_id", User.FBUser.ID) };
		ProfileServices.UpdateProfile(null, ErrorHandler(null), new Profile[] { new Profile(PLAYER_SECTION, player) });
	}

	public void Logout(Action onSuccess, Action<string> onError)
	{
		AccountServices.Logout(delegate(object sender, BooleanEventArgs e)
		{
			if (e.IsSucceed)
			{
				LoggedOut();
				Done(onSuccess);
			}
			else
			{
				Failed(onError, e.ErrorMessage);
			}
		}, delegate(object sender, BelviNiaEventArgs e)
		{
			// a session the server does not know any more is logged out already
			if (IsStatus(e, 401))
			{
				LoggedOut();
				Done(onSuccess);
			}
			else
			{
				Failed(onError, e.ToString());
			}
		});
	}

	private void LoggedOut()
	{
		Singleton<FacebookManager>.Instance.Logout(null);
		ServiceManager.Instance.CurrentSession = null;
		isLogged = false;
		User = null;
		UserTournamentRank = null;
		Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationInitialized = false;
	}

	// the session is lost (or the time is not known): the player logs in again from the menu
	public void SessionExpired()
	{
		Helpers.DebugLog("BelviniaManager::SessionExpired");

		isLogged = false;
		ServiceManager.Instance.CurrentSession = null;
		Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationInitialized = false;
		ServerTime.Update();

		if (ConfirmationPopup.Instance != null)
		{
			ConfirmationPopup.Instance.ShowError(Localization.instance.Get("ID_CONNECTION_ERROR"), Localization.instance.Get("ID_CHECK_INTERNET"), TournamentController.Instance);
		}
	}

	//------------------------------------------------------------
	// Tournament file

	// Asks the server which tournament file is current; when it is not the one stored, FileURL is set and the file
	// downloads. Else the tournament's leaderboard is looked up.
	public void GetTournamentInfo(Action onSuccess, Action<string> onError)
	{
		if (tournamentsFileError != null)
		{
			string error = tournamentsFileError;
			tournamentsFileError = null;
			Failed(onError, error);
			return;
		}

		TurnBasedGameServices.GetTournament(delegate(object sender, BelviNiaEventArgs e)
		{
			string url;
			string md5;
			try
			{
				Hashtable response = (Hashtable)((Hashtable)MiniJSON.JsonDecode(e.ToString()))["response"];
				Hashtable file = (Hashtable)response["tournaments_file"];
				url = (string)file["file_url"];
				md5 = (string)file["md5"];
			}
			catch (Exception exception)
			{
				Failed(onError, "BelviniaManager::GetTournamentInfo - " + exception.Message + ": " + e.ToString());
				return;
			}

			string path = Path.Combine(Application.persistentDataPath, TOURNAMENTS_FILE_NAME);
			if (!md5.Equals(SaveHelper.LoadData(TOURNAMENTS_MD5_KEY), StringComparison.OrdinalIgnoreCase) || !File.Exists(path))
			{
				FileURL = url.StartsWith("http") ? url : ServiceManager.BaseURL.TrimEnd('/') + url;
				StartCoroutine(DownloadTournamentsFile(FileURL, md5, path));
				Done(onSuccess);
			}
			else if (Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament != null)
			{
				GetTournamentLeaderboardId(onSuccess, onError);
			}
			else
			{
				Done(onSuccess);
			}
		}, ErrorHandler(onError));
	}

	// the file is kept only when its MD5 is the server's; else the next GetTournamentInfo answers the error
	private IEnumerator DownloadTournamentsFile(string url, string md5, string path)
	{
		Helpers.DebugLog("BelviniaManager::DownloadTournamentsFile - " + url);

		WWW request = new WWW(url);
		yield return request;

		if (!string.IsNullOrEmpty(request.error))
		{
			tournamentsFileError = request.error;
		}
		else if (!Helpers.Md5Sum(request.text).Equals(md5, StringComparison.OrdinalIgnoreCase))
		{
			tournamentsFileError = "The tournament file's MD5 is not " + md5;
		}
		else
		{
			File.WriteAllText(path, request.text);
			SaveHelper.SaveData(TOURNAMENTS_MD5_KEY, Helpers.Md5Sum(request.text));
		}

		Helpers.DebugLog("BelviniaManager::DownloadTournamentsFile - done, error: " + tournamentsFileError);
		FileURL = string.Empty;
	}

	//------------------------------------------------------------
	// Tournament leaderboard

	// finds the leaderboard of the current tournament (its tag) and its score count
	public void GetTournamentLeaderboardId(Action onSuccess, Action<string> onError)
	{
		TournamentStaticData tournament = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament;
		if (tournament == null)
		{
			Failed(onError, "No current tournament");
			return;
		}

		LeaderboardServices.GetLeaderboards(delegate(object sender, GetLeaderboardsEventArgs e)
		{
			if (!e.IsSucceed || e.Leaderboards.Length == 0)
			{
				Failed(onError, e.IsSucceed ? "No leaderboard " + tournament.LeaderboardTag : e.ErrorMessage);
				return;
			}

			if (tournamentLeaderboardTag != tournament.LeaderboardTag)
			{
				// another tournament: its participations and the player's rank are read again
				if (tournamentLeaderboardTag != null)
				{
					Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationInitialized = false;
					UserTournamentRank = null;
				}
				tournamentLeaderboardTag = tournament.LeaderboardTag;
			}
			tournamentLeaderboardId = e.Leaderboards[0].LeaderboardID;
			tournament.ScoreCount = e.Leaderboards[0].ScoreCount;

			CheckOldTournament();

			Done(onSuccess);
		}, ErrorHandler(onError), tournament.LeaderboardTag);
	}

	// calls then with the id of the current tournament's leaderboard, looking it up when not known yet
	private void WithTournamentLeaderboard(Action<string> then, Action<string> onError)
	{
		TournamentStaticData tournament = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament;
		if (tournament != null && tournamentLeaderboardId != null && tournament.LeaderboardTag == tournamentLeaderboardTag)
		{
			then(tournamentLeaderboardId);
			return;
		}

		GetTournamentLeaderboardId(delegate
		{
			then(tournamentLeaderboardId);
		}, onError);
	}

	// the prize of the tournament that finished: the player's score in it, once a session
	private void CheckOldTournament()
	{
		MultiplayerStateData multiplayer = Singleton<GameDataManager>.Instance.MultiplayerStateData;
		if (oldTournamentChecked || multiplayer.OldTournament == null)
		{
			return;
		}
		oldTournamentChecked = true;

		LeaderboardServices.GetLeaderboards(delegate(object sender, GetLeaderboardsEventArgs e)
		{
			if (!e.IsSucceed || e.Leaderboards.Length == 0)
			{
				oldTournamentChecked = false;
				return;
			}

			GetUserScore(e.Leaderboards[0].LeaderboardID, multiplayer.CheckUserReward, delegate(string error)
			{
				oldTournamentChecked = false;
			});
		}, delegate(object sender, BelviNiaEventArgs e)
		{
			oldTournamentChecked = false;
		}, multiplayer.OldTournament.LeaderboardTag);
	}

	public void GetTournamentLeaderboardScoreCount(Action onSuccess, Action<string> onError)
	{
		WithTournamentLeaderboard(delegate(string leaderboardId)
		{
			TournamentStaticData tournament = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament;
			LeaderboardServices.GetLeaderboardsScoresCount(delegate(object sender, GetLeaderboardsScoreCountEventArgs e)
			{
				if (e.IsSucceed)
				{
					tournament.ScoreCount = e.ScoreCount;
					Done(onSuccess);
				}
				else
				{
					Failed(onError, e.ErrorMessage);
				}
			}, ErrorHandler(onError), leaderboardId);
		}, onError);
	}

	// the player's entry (rank, score, team) in the current tournament: one entry, or none when the player has no score
	public void GetUserTournamentScore(Action<List<BelviniaLeaderboardValue>> onSuccess, bool forceUpdate)
	{
		if (!forceUpdate && UserTournamentRank != null)
		{
			onSuccess(new List<BelviniaLeaderboardValue> { UserTournamentRank });
			return;
		}

		Action<string> noScore = delegate(string error)
		{
			onSuccess(new List<BelviniaLeaderboardValue>());
		};

		WithTournamentLeaderboard(delegate(string leaderboardId)
		{
			GetUserScore(leaderboardId, delegate(List<BelviniaLeaderboardValue> scores)
			{
				UserTournamentRank = scores.Count == 1 ? scores[0] : null;
				onSuccess(scores);
			}, noScore);
		}, noScore);
	}

	// the ranks from start + 1 to end of the current tournament
	public void GetTournamentLeaderboard(Action<List<BelviniaLeaderboardValue>> onSuccess, int start, int end)
	{
		Action<string> noScores = delegate(string error)
		{
			onSuccess(new List<BelviniaLeaderboardValue>());
		};

		if (end <= start)
		{
			onSuccess(new List<BelviniaLeaderboardValue>());
			return;
		}

		WithTournamentLeaderboard(delegate(string leaderboardId)
		{
			GetScoresValues(leaderboardId, null, end - start, start, onSuccess, noScores);
		}, noScores);
	}

	public void PostTournamentScore(int score, Action onSuccess, Action<string> onError)
	{
		WithTournamentLeaderboard(delegate(string leaderboardId)
		{
			LeaderboardServices.PostScore(delegate(object sender, BooleanEventArgs e)
			{
				if (e.IsSucceed)
				{
					Done(onSuccess);
				}
				else
				{
					Failed(onError, e.ErrorMessage);
				}
			}, ErrorHandler(onError), leaderboardId, score);
		}, onError);
	}

	// The players to race against in the difficulty's part of the leaderboard (the best TopRange% to BottomRange% of
	// the scores), those nearest the player's rank first; the race's panel adds the fake players when there are too few.
	public void GetOpponents(LeagueCategory difficulty, Action<List<BelviniaLeaderboardValue>> onSuccess, Action<string> onError)
	{
		WithTournamentLeaderboard(delegate(string leaderboardId)
		{
			TournamentStaticData tournament = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament;
			TournamentStaticData.MatchMakingDifficulty matchMaking = tournament.MatchMakingDifficulties[difficulty == LeagueCategory.GOLD ? 0 : (difficulty == LeagueCategory.SILVER ? 1 : 2)];

			LeaderboardServices.GetLeaderboardsScoresCount(delegate(object sender, GetLeaderboardsScoreCountEventArgs count)
			{
				if (!count.IsSucceed)
				{
					Failed(onError, count.ErrorMessage);
					return;
				}
				tournament.ScoreCount = count.ScoreCount;

				GetUserScore(leaderboardId, delegate(List<BelviniaLeaderboardValue> mine)
				{
					if (mine.Count == 1)
					{
						UserTournamentRank = mine[0];
					}
					else
					{
						UserTournamentRank = new BelviniaLeaderboardValue();
						UserTournamentRank.User = User;
						UserTournamentRank.Name = User.FBUser.Name;
						UserTournamentRank.Rank = count.ScoreCount + 1;
					}

					int top = count.ScoreCount * matchMaking.TopRange / 100;
					int bottom = Math.Min(count.ScoreCount, (count.ScoreCount * matchMaking.BottomRange + 99) / 100);
					if (bottom <= top)
					{
						onSuccess(new List<BelviniaLeaderboardValue>());
						return;
					}

					int offset = Math.Min(Math.Max((int)UserTournamentRank.Rank - 1 - OPPONENTS_COUNT / 2, top), Math.Max(top, bottom - OPPONENTS_COUNT));
					GetScoresValues(leaderboardId, null, Math.Min(OPPONENTS_COUNT, bottom - top), offset, delegate(List<BelviniaLeaderboardValue> players)
					{
						// only the players whose team is known can race
						onSuccess(players.FindAll(player => player.TeamCyclistsIds != null));
					}, onError);
				}, onError);
			}, ErrorHandler(onError), leaderboardId);
		}, onError);
	}

	//------------------------------------------------------------
	// Participations

	// reads the player's participations in the current tournament; onDone (may be null) is called once they are known
	public void GetParticipation(Action onDone)
	{
		TournamentStaticData tournament = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament;
		if (tournament == null)
		{
			return;
		}

		ProfileServices.GetProfile(delegate(object sender, ProfileEventArgs e)
		{
			if (!e.IsSucceed)
			{
				Helpers.DebugLog("BelviniaManager::GetParticipation - error: " + e.ErrorMessage);
				return;
			}

			MultiplayerStateData multiplayer = Singleton<GameDataManager>.Instance.MultiplayerStateData;
			multiplayer.TournamentParticipation = 0;
			foreach (Profile profile in e.Profiles)
			{
				if (profile.Name == PARTICIPATIONS_SECTION && profile.Properties != null)
				{
					foreach (KeyValue property in profile.Properties)
					{
						if (property.Key == tournament.LeaderboardTag)
						{
							multiplayer.TournamentParticipation = int.Parse(property.Value);
						}
					}
				}
			}
			multiplayer.ParticipationInitialized = true;

			Done(onDone);
		}, ErrorHandler(null), PARTICIPATIONS_SECTION);
	}

	// saves the participations in the tournament, and the team the player races with
	public void SendParticipation(int participations, string leaderboardTag, Action onSuccess, Action<string> onError)
	{
		Profile participation = new Profile(PARTICIPATIONS_SECTION, new KeyValue[] { new KeyValue(leaderboardTag, participations.ToString()) });

		ProfileServices.UpdateProfile(delegate(object sender, BooleanEventArgs e)
		{
			if (e.IsSucceed)
			{
				Done(onSuccess);
			}
			else
			{
				Failed(onError, e.ErrorMessage);
			}
		}, ErrorHandler(onError), new Profile[] { participation, TeamProfile() });
	}

	private Profile TeamProfile()
	{
		GameDataManager game = Singleton<GameDataManager>.Instance;
		TeamData team = game.MultiplayerStateData.PlayerTeam;

		string[] cyclists = new string[team.Cyclists.Count];
		for (int i = 0; i < team.Cyclists.Count; i++)
		{
			cyclists[i] = team.Cyclists[i].StaticData.CyclistId.ToString();
		}
		int[] levels = game.PlayerStateData.BikeData.GetCurrentLevels();
		string[] bikeLevels = new string[levels.Length];
		for (int i = 0; i < levels.Length; i++)
		{
			bikeLevels[i] = levels[i].ToString();
		}

		KeyValue[] properties = new KeyValue[]
		{
			new KeyValue("team_name", game.PlayerStateData.PlayerDefinedTeamName),
			new KeyValue("team_value", team.GetValue().ToString(CultureInfo.InvariantCulture)),
			new KeyValue("jersey_id", game.PlayerStateData.PlayerDefinedTeamJersey.JerseyDataId.ToString()),
			new KeyValue("nationality_id", ((int)game.PlayerStateData.PlayerDefinedTeamNationality).ToString()),
			new KeyValue("cyclists", string.Join(",", cyclists)),
			new KeyValue("bike_levels", string.Join(",", bikeLevels))
		};
		return new Profile(TEAM_SECTION, properties);
	}

	//------------------------------------------------------------
	// Stage scores (the friends' times)

	// the times of the player's Facebook friends (the player included) on the stage
	public void GetScores(int stageIndex, Action<List<BelviniaLeaderboardValue>> onSuccess, Action<string> onError)
	{
		Singleton<FacebookManager>.Instance.GetFriends(delegate(List<FacebookUser> friends)
		{
			WithStageLeaderboard(stageIndex, delegate(string leaderboardId)
			{
				string[] friendIds = new string[friends.Count];
				for (int i = 0; i < friends.Count; i++)
				{
					friendIds[i] = friends[i].ID;
				}

				LeaderboardServices.GetFriendsLeaderboardScores(delegate(object sender, GetScoresEventArgs e)
				{
					if (!e.IsSucceed)
					{
						Failed(onError, e.ErrorMessage);
						return;
					}

					ToValues(e.Scores, delegate(List<BelviniaLeaderboardValue> values)
					{
						foreach (BelviniaLeaderboardValue value in values)
						{
							FacebookUser friend = friends.Find(f => f.ID == value.User.FBUser.ID);
							if (friend != null)
							{
								value.User.FBUser = friend;
							}
						}
						onSuccess(values);
					}, onError);
				}, ErrorHandler(onError), leaderboardId, "facebook", friendIds);
			}, onError);
		}, delegate(string error)
		{
			Failed(onError, error);
		});
	}

	// Keeps the stage's best time and sends it, with (sendUnsentScores) the best times of the other stages not sent yet.
	public void ReportLeaderboardScore(long score, int etapeTourId, Action onSuccess, Action<string> onError, bool sendUnsentScores)
	{
		MultiplayerStateData multiplayer = Singleton<GameDataManager>.Instance.MultiplayerStateData;

		long bestScore = multiplayer.LoadBestScore(etapeTourId);
		if (score > 0 && (bestScore < 0 || score < bestScore))
		{
			multiplayer.SaveBestScore(score, etapeTourId);
			multiplayer.SetScoreSent(etapeTourId, false);
		}

		List<int> stages = multiplayer.GetUnsentScores();
		stages.RemoveAll(stage => multiplayer.LoadBestScore(stage) <= 0 || (!sendUnsentScores && stage != etapeTourId));
		SendBestScores(stages, onSuccess, onError);
	}

	private void SendBestScores(List<int> stages, Action onSuccess, Action<string> onError)
	{
		if (stages.Count == 0)
		{
			Done(onSuccess);
			return;
		}

		MultiplayerStateData multiplayer = Singleton<GameDataManager>.Instance.MultiplayerStateData;
		int stage = stages[0];
		WithStageLeaderboard(stage, delegate(string leaderboardId)
		{
			LeaderboardServices.PostScore(delegate(object sender, BooleanEventArgs e)
			{
				if (!e.IsSucceed)
				{
					Failed(onError, e.ErrorMessage);
					return;
				}

				multiplayer.SetScoreSent(stage, true);
				stages.RemoveAt(0);
				SendBestScores(stages, onSuccess, onError);
			}, ErrorHandler(onError), leaderboardId, (int)multiplayer.LoadBestScore(stage));
		}, onError);
	}

	// calls then with the id of the stage's leaderboard (times, the lowest first), creating it when the server has none
	private void WithStageLeaderboard(int stage, Action<string> then, Action<string> onError)
	{
		string leaderboardId;
		if (stageLeaderboardIds.TryGetValue(stage, out leaderboardId))
		{
			then(leaderboardId);
			return;
		}

		string name = STAGE_LEADERBOARD_PREFIX + stage;
		LeaderboardServices.GetLeaderboards(delegate(object sender, GetLeaderboardsEventArgs e)
		{
			if (!e.IsSucceed)
			{
				Failed(onError, e.ErrorMessage);
			}
			else if (e.Leaderboards.Length > 0)
			{
				stageLeaderboardIds[stage] = e.Leaderboards[0].LeaderboardID;
				then(e.Leaderboards[0].LeaderboardID);
			}
			else
			{
				LeaderboardServices.Create(delegate(object createSender, CreateLeaderboardEventArgs created)
				{
					if (created.IsSucceed)
					{
						stageLeaderboardIds[stage] = created.LeaderboardID;
						then(created.LeaderboardID);
					}
					else
					{
						Failed(onError, created.ErrorMessage);
					}
				}, ErrorHandler(onError), ServiceManager.Instance.CurrentSession.ApplicationID, new KeyValue[] { new KeyValue("en", name) }, "asc", false, true);
			}
		}, ErrorHandler(onError), name);
	}

	//------------------------------------------------------------
	// Scores to leaderboard values

	private void GetUserScore(string leaderboardId, Action<List<BelviniaLeaderboardValue>> onSuccess, Action<string> onError)
	{
		GetScoresValues(leaderboardId, "account_id=" + User.ID, -1, -1, onSuccess, onError);
	}

	private void GetScoresValues(string leaderboardId, string filter, int limit, int offset, Action<List<BelviniaLeaderboardValue>> onSuccess, Action<string> onError)
	{
		LeaderboardServices.GetLeaderboardScores(delegate(object sender, GetScoresEventArgs e)
		{
			if (e.IsSucceed)
			{
				ToValues(e.Scores, onSuccess, onError);
			}
			else
			{
				Failed(onError, e.ErrorMessage);
			}
		}, ErrorHandler(onError), leaderboardId, filter, limit, offset);
	}

	// the scores with their players' names and teams, read from the players' profiles
	private void ToValues(Score[] scores, Action<List<BelviniaLeaderboardValue>> onSuccess, Action<string> onError)
	{
		List<BelviniaLeaderboardValue> values = new List<BelviniaLeaderboardValue>();
		if (scores.Length == 0)
		{
			onSuccess(values);
			return;
		}

		string[] accountIds = new string[scores.Length];
		for (int i = 0; i < scores.Length; i++)
		{
			accountIds[i] = scores[i].AccountID;
		}

		ProfileServices.GetProfiles(delegate(object sender, BelviNiaEventArgs e)
		{
			Dictionary<string, Dictionary<string, string>> profiles = new Dictionary<string, Dictionary<string, string>>();
			try
			{
				ArrayList response = (ArrayList)((Hashtable)MiniJSON.JsonDecode(e.ToString()))["response"];
				foreach (Hashtable account in response)
				{
					Dictionary<string, string> properties = new Dictionary<string, string>();
					foreach (Hashtable section in (ArrayList)account["profiles"])
					{
						foreach (KeyValue property in ServiceManager.Instance.DecodeKeyValueArray(section, "properties", "name", "value"))
						{
							properties[property.Key] = property.Value;
						}
					}
					profiles[(string)account["account_id"]] = properties;
				}
			}
			catch (Exception exception)
			{
				Failed(onError, "BelviniaManager::ToValues - " + exception.Message + ": " + e.ToString());
				return;
			}

			foreach (Score score in scores)
			{
				Dictionary<string, string> properties;
				if (!profiles.TryGetValue(score.AccountID, out properties))
				{
					properties = new Dictionary<string, string>();
				}
				values.Add(ToValue(score, properties));
			}
			onSuccess(values);
		}, ErrorHandler(onError), PLAYER_SECTION + "," + TEAM_SECTION, accountIds);
	}

	private BelviniaLeaderboardValue ToValue(Score score, Dictionary<string, string> properties)
	{
		string name;
		string facebookId;
		string cyclists;
		properties.TryGetValue("name", out name);
		properties.TryGetValue("facebook_id", out facebookId);
		properties.TryGetValue("cyclists", out cyclists);

		BelviniaLeaderboardValue value = new BelviniaLeaderboardValue();
		value.Name = string.IsNullOrEmpty(name) ? score.AccountName : name;
		value.User = new BelviniaUser();
		value.User.ID = score.AccountID;
		value.User.FBUser = new FacebookUser();
		value.User.FBUser.ID = facebookId;
		value.User.FBUser.Name = value.Name;
		value.Score = score.Value;
		value.Rank = score.Rank;

		if (!string.IsNullOrEmpty(cyclists))
		{
			value.TeamName = properties["team_name"];
			value.TeamValue = float.Parse(properties["team_value"], CultureInfo.InvariantCulture);
			value.JerseyId = int.Parse(properties["jersey_id"]);
			value.NationalityId = int.Parse(properties["nationality_id"]);
			value.TeamCyclistsIds = ToIntegers(cyclists);
			value.BikeLevels = ToIntegers(properties["bike_levels"]);
		}
		return value;
	}

	private static int[] ToIntegers(string list)
	{
		return Array.ConvertAll(list.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), int.Parse);
	}

	//------------------------------------------------------------
	// Callbacks

	private static void Done(Action callback)
	{
		if (callback != null)
		{
			callback();
		}
	}

	// an error reaches the caller never empty: an empty error means the user cancelled
	private static void Failed(Action<string> onError, string error)
	{
		Helpers.DebugLog("BelviniaManager - error: " + error);
		if (onError != null)
		{
			onError(string.IsNullOrEmpty(error) ? "Belvinia error" : error);
		}
	}

	// a request the server refused; a refused session means the player is logged out
	private BelviNiaEventHandler ErrorHandler(Action<string> onError)
	{
		return delegate(object sender, BelviNiaEventArgs e)
		{
			if (IsStatus(e, 401))
			{
				isLogged = false;
			}
			Failed(onError, e.ToString());
		};
	}

	// the HTTP status of a failed request (its message starts with it)
	private static bool IsStatus(BelviNiaEventArgs e, int status)
	{
		return e.Message != null && e.Message.StartsWith(status.ToString());
	}
}
