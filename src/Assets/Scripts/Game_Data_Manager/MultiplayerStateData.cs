/*
 * Keeps the multiplayer state: play passes that refill against server time, the current and
 * previous tournament picked from the static tournament list, and per-stage best scores and "sent"
 * flags kept in SaveHelper storage. CurrentTournament picks the tournament whose time window holds
 * ServerTime.Now. It records that tournament's leaderboard tag under "TournamentTag" and moves any
 * different earlier tag to "OldTournamentTag", which OldTournament and CheckUserReward later read.
 * When the cached tournament ends, ChangeTournament sets refreshTournament, and the next Update
 * asks BelviniaManager for the leaderboard id and flags any open tournament panels. The play-pass
 * fields and PlayerTeam are saved as one JSON string under "MultiplayerStateData".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerStateData
{
	private const string MULTIPLAYER_STATE_SAVE_TAG = "MultiplayerStateData";

	public int ParticipationRewardsClaimed;

	public List<TeamData> CurrentMultiplayerOpponents = new List<TeamData>();

	/// <summary>
	/// Starts at 3, which is also the cap that CheckPlayPassRefill and ConsumePlayPass keep.
	/// </summary>
	public int PlayPassAvailable = 3;

	/// <summary>
	/// Set when a loaded save had no refill time. It blocks CheckPlayPassRefill until
	/// ConsumePlayPass clears it.
	/// </summary>
	public bool InitPlaypassRefillTime;

	public DateTime PlayPassLastRefillTime;

	public int TournamentParticipation;

	public bool ParticipationInitialized;

	public int SelectedEtapeId;

	public TournamentStaticData TournamentPlayed;

	public TeamData PlayerTeam;

	private bool refreshTournament;

	private TournamentStaticData currentTournament;

	private TournamentStaticData oldTournament;

	public TournamentStaticData CurrentTournament
	{
		get
		{
			// Until server time is known, this returns null, even when a tournament is cached.
			if (ServerTime.IsUpdated)
			{
				if (currentTournament != null)
				{
					// ChangeTournament runs once the tournament has ended, and the cache is
					// returned afterwards. If no other window matches now, the cache is still the
					// ended tournament.
					if (currentTournament.EndTime < ServerTime.Now)
					{
						ChangeTournament();
					}
					return currentTournament;
				}
				foreach (TournamentStaticData tournamentsStaticData in Singleton<GameDataManager>.Instance.TournamentsStaticDataList)
				{
					if (tournamentsStaticData.StartTime < ServerTime.Now && ServerTime.Now < tournamentsStaticData.EndTime)
					{
						string text = SaveHelper.LoadData("TournamentTag");
						// On the first run only the tag is stored. When the tag changes, the
						// previous one is kept as "OldTournamentTag" so that the finished
						// tournament's reward can be resolved later.
						if (string.IsNullOrEmpty(text))
						{
							SaveHelper.SaveData("TournamentTag", tournamentsStaticData.LeaderboardTag);
						}
						else if (text != tournamentsStaticData.LeaderboardTag)
						{
							SaveHelper.SaveData("OldTournamentTag", text);
							SaveHelper.SaveData("TournamentTag", tournamentsStaticData.LeaderboardTag);
						}
						currentTournament = tournamentsStaticData;
						return currentTournament;
					}
				}
			}
			return null;
		}
	}

	public TournamentStaticData OldTournament
	{
		get
		{
			// Cached after the first lookup. Otherwise the saved old tag is matched against the
			// static list, and the result is null when no tag is saved or none matches.
			if (oldTournament != null)
			{
				return oldTournament;
			}
			string text = SaveHelper.LoadData("OldTournamentTag");
			if (!string.IsNullOrEmpty(text))
			{
				foreach (TournamentStaticData tournamentsStaticData in Singleton<GameDataManager>.Instance.TournamentsStaticDataList)
				{
					if (tournamentsStaticData.LeaderboardTag == text)
					{
						oldTournament = tournamentsStaticData;
						return oldTournament;
					}
				}
			}
			return null;
		}
	}

	public void SaveDynamicData()
	{
		Hashtable hashtable = new Hashtable();
		hashtable["ParticipationRewardsClaimed"] = string.Empty + ParticipationRewardsClaimed;
		hashtable["PlayPassAvailable"] = string.Empty + PlayPassAvailable;
		hashtable["PlayPassLastRefillTime"] = PlayPassLastRefillTime.ToString();
		// PlayerTeam must not be null here, and InitIfNeeded, called from LoadDynamicData or
		// Reset, makes sure of that.
		hashtable["PlayerTeam"] = PlayerTeam.SaveToJson();
		string data = MiniJSON.JsonEncode(hashtable);
		SaveHelper.SaveData("MultiplayerStateData", data);
	}

	public void LoadDynamicData()
	{
		InitIfNeeded();
		string data = SaveHelper.LoadData("MultiplayerStateData");
		if (data != null)
		{
			Hashtable hashtable = (Hashtable)MiniJSON.JsonDecode(data);
			ParticipationRewardsClaimed = int.Parse((string)hashtable["ParticipationRewardsClaimed"]);
			PlayPassAvailable = int.Parse((string)hashtable["PlayPassAvailable"]);
			// When the refill time is missing, Convert.ToDateTime gets null and yields
			// DateTime.MinValue, and this flag holds refills back until the first pass is used.
			InitPlaypassRefillTime = !hashtable.ContainsKey("PlayPassLastRefillTime");
			PlayPassLastRefillTime = Convert.ToDateTime((string)hashtable["PlayPassLastRefillTime"]);
			PlayerTeam.LoadFromJson((string)hashtable["PlayerTeam"]);
		}
	}

	public void Reset()
	{
		InitIfNeeded();
	}

	private void InitIfNeeded()
	{
		if (PlayerTeam == null)
		{
			PlayerTeam = new TeamData(null, true, true, null);
		}
	}

	public void SaveBestScore(long score, int stageNumber)
	{
		// One key per stage, so stage 4 is stored under "SCORE_BEST_STAGE_4".
		SaveHelper.SaveData("SCORE_BEST_STAGE_" + stageNumber, score.ToString());
	}

	public long LoadBestScore(int stageNumber)
	{
		string text = SaveHelper.LoadData("SCORE_BEST_STAGE_" + stageNumber);
		if (text != null)
		{
			return long.Parse(text);
		}
		// -1 means no best score has been saved for the stage.
		return -1L;
	}

	public void SetScoreSent(int stageNumber, bool sent)
	{
		SaveHelper.SaveData("SCORE_SENT_STAGE_" + stageNumber, sent.ToString());
	}

	public List<int> GetUnsentScores()
	{
		List<int> list = new List<int>();
		int numberOfNormalEtapes = Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes();
		// Stages run from 1 to N inclusive. A stage with no flag or a false flag counts as unsent,
		// so with N = 3 and only stage 2 flagged true, the result is [1, 3].
		for (int i = 1; i <= numberOfNormalEtapes; i++)
		{
			string key = "SCORE_SENT_STAGE_" + i;
			string text = SaveHelper.LoadData(key);
			if (text == null || !bool.Parse(text))
			{
				list.Add(i);
			}
		}
		return list;
	}

	public void Update()
	{
		CheckIfTournamentShouldBeUpdated();
	}

	public void CheckPlayPassRefill()
	{
		if (!ServerTime.IsUpdated || InitPlaypassRefillTime)
		{
			return;
		}
		// MinValue means the refill clock never started, so it starts now.
		if (PlayPassLastRefillTime == DateTime.MinValue)
		{
			PlayPassLastRefillTime = ServerTime.Now;
			Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
		}
		double totalHours = ServerTime.Now.Subtract(PlayPassLastRefillTime).TotalHours;
		// Example: last refill at 10:00, now 17:30, so 7.5 hours gives num = 2. The refill time
		// moves to 16:00, which keeps the 1.5 hours already counted toward the next pass, and the
		// pass count rises by 2 but is capped at 3.
		int num = (int)(totalHours / 3.0);
		if (num > 0)
		{
			PlayPassLastRefillTime = PlayPassLastRefillTime.AddHours(3 * num);
			PlayPassAvailable += num;
			if (PlayPassAvailable > 3)
			{
				PlayPassAvailable = 3;
			}
			Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
		}
		else if (num < 0)
		{
			PlayPassLastRefillTime = ServerTime.Now;
			Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
		}
	}

	public void ConsumePlayPass()
	{
		if (ServerTime.IsUpdated)
		{
			// The clock restarts when a pass is used from a full count, so the first refill comes
			// 3 hours after that use.
			if (InitPlaypassRefillTime || PlayPassAvailable == 3)
			{
				PlayPassLastRefillTime = ServerTime.Now;
			}
			PlayPassAvailable--;
			if (PlayPassAvailable < 0)
			{
				PlayPassAvailable = 0;
			}
			// After the first pass is used, CheckPlayPassRefill is allowed to run.
			InitPlaypassRefillTime = false;
		}
	}

	public void CheckIfTournamentShouldBeUpdated()
	{
		if (refreshTournament)
		{
			// A one-shot flag set by ChangeTournament, cleared before the request is sent.
			refreshTournament = false;
			// On success, each panel that is open gets UpdateTournament set. The failure callback
			// is empty, so the flag stays cleared.
			Singleton<BelviniaManager>.Instance.GetTournamentLeaderboardId(delegate
			{
				if (TournamentPlayPanel.Instance != null)
				{
					TournamentPlayPanel.Instance.UpdateTournament = true;
				}
				if (TournamentRankingPanel.Instance != null)
				{
					TournamentRankingPanel.Instance.UpdateTournament = true;
				}
				if (RewardsPanel.Instance != null)
				{
					RewardsPanel.Instance.UpdateTournament = true;
				}
			}, delegate
			{
			});
		}
	}

	public void ChangeTournament()
	{
		// The current tournament becomes the old one before the search. If no window matches now,
		// currentTournament keeps its previous value.
		oldTournament = currentTournament;
		foreach (TournamentStaticData tournamentsStaticData in Singleton<GameDataManager>.Instance.TournamentsStaticDataList)
		{
			// Unlike the getter, this loop does not stop at the first match, so the last matching
			// tournament wins.
			if (tournamentsStaticData.StartTime < ServerTime.Now && ServerTime.Now < tournamentsStaticData.EndTime)
			{
				string text = SaveHelper.LoadData("TournamentTag");
				if (string.IsNullOrEmpty(text))
				{
					SaveHelper.SaveData("TournamentTag", tournamentsStaticData.LeaderboardTag);
				}
				else if (text != tournamentsStaticData.LeaderboardTag)
				{
					SaveHelper.SaveData("OldTournamentTag", text);
					SaveHelper.SaveData("TournamentTag", tournamentsStaticData.LeaderboardTag);
				}
				currentTournament = tournamentsStaticData;
				refreshTournament = true;
			}
		}
	}

	public void ResetTournament()
	{
		// Clears only the cache, so the next read of CurrentTournament scans the list again.
		// oldTournament is left as it is.
		currentTournament = null;
	}

	public void CheckUserReward(List<BelviniaLeaderboardValue> scores)
	{
		// A list with exactly one entry is taken as the player's result. Any other count wipes the
		// saved old-tournament keys.
		if (scores.Count == 1)
		{
			int rank = (int)scores[0].Rank;
			int score = (int)scores[0].Score;
			if (OldTournament != null)
			{
				TournamentStaticData.PrizeReward prizeReward = null;
				foreach (TournamentStaticData.PrizeReward prize in OldTournament.Prizes)
				{
					// Bands are inclusive, so rank 5 fits a band from 4 to 10. With no matching
					// band, a null prize is queued.
					if (rank >= prize.HigherRank && rank <= prize.LowerRank)
					{
						prizeReward = prize;
						break;
					}
				}
				Debug.Log("Reward now");
				Singleton<NotificationManager>.Instance.QueueTournamentNotification(prizeReward, rank, score, OldTournament.Name);
			}
		}
		else
		{
			EraseOldTournamentInfo();
		}
	}

	public void EraseOldTournamentInfo()
	{
		// Only the stored keys are deleted. The cached oldTournament field still returns its value
		// for this session.
		SaveHelper.DeleteData("OldTournamentTag");
		SaveHelper.DeleteData("OldTournamentID");
		SaveHelper.DeleteData("UnsentTournamentScore");
	}

	public string TournamentTimeLeft()
	{
		if (ServerTime.IsUpdated)
		{
			// TournamentPlayed takes priority over CurrentTournament.
			if (TournamentPlayed != null)
			{
				DateTime endTime = TournamentPlayed.EndTime;
				DateTime now = ServerTime.Now;
				TimeSpan timeSpan = endTime.Subtract(now);
				if (timeSpan < TimeSpan.Zero)
				{
					return string.Empty;
				}
				// Example: 1 day, 2 h, 5 min, 9 s left gives "1d 02:05:09" followed by the
				// localized suffix. A tournament that has ended gives an empty string.
				return $"{timeSpan.Days}d {timeSpan.Hours:D2}:{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}" + " " + Localization.instance.Get("ID_TIME_LEFT");
			}
			if (CurrentTournament != null)
			{
				DateTime endTime2 = CurrentTournament.EndTime;
				DateTime now2 = ServerTime.Now;
				TimeSpan timeSpan2 = endTime2.Subtract(now2);
				if (timeSpan2 < TimeSpan.Zero)
				{
					return string.Empty;
				}
				return $"{timeSpan2.Days}d {timeSpan2.Hours:D2}:{timeSpan2.Minutes:D2}:{timeSpan2.Seconds:D2}" + " " + Localization.instance.Get("ID_TIME_LEFT");
			}
		}
		return string.Empty;
	}
}
