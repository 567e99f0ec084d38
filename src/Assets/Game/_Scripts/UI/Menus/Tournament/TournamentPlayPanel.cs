/*
 * Runs the tournament play panel: it shows the player's play passes, the refill countdown, rank,
 * team summary and participation-reward progress, and drives the flow from picking a difficulty to
 * loading the TourMap scene. A difficulty button fetches opponents, builds a 21-entry field with
 * the player first (padded with fake players or trimmed), turns it into TeamData opponents, and
 * then opens either the matchmaking panel or the refill screen, depending on passes left.
 * GoClicked reports the next participation count to the server and, on success, logs analytics,
 * loads the scene and consumes a pass. Update polls refill state every frame and reacts to two
 * public flags, so setting either one defers work to the next frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TournamentPlayPanel : MonoBehaviour
{
	/// <summary>
	/// Set in Start and cleared in OnDestroy, so it is null before the panel starts and after it is
	/// destroyed; CheatButtonPressed goes through it.
	/// </summary>
	public static TournamentPlayPanel Instance;

	public TournamentMatchmakingPanel TournamentMatchmakingPanel;

	public GameObject DifficultySelection;

	public GameObject PlayPassRefill;

	public GameObject DifficultiesContainer;

	public GameObject MaxParticipationContainer;

	public GameObject PlusOneContainer;

	public UILabel TournamentNameLabel;

	public UILabel TournamentTimeLeftLabel;

	public UISprite FirstPlaypassSprite;

	public UISprite SecondPlaypassSprite;

	public UISprite ThirdPlaypassSprite;

	public UILabel NextTimeLabel;

	public UILabel RankLabel;

	public UILabel RiderNameLabel;

	public UILabel ScoreLabel;

	public UILabel BikeLevelLabel;

	public UISprite TeamSprite;

	public UILabel RatingLabel;

	public UISprite FlagSprite;

	public UISprite ParticipationFilledSprite;

	public UILabel ParticipationLabel;

	public UILabel ParticipationNumberLabel;

	public UILabel[] ParticipationNumberLabels;

	public UILabel[] ParticipationRewardLabels;

	public UILabel EasyPointsLabel;

	public UILabel MediumPointsLabel;

	public UILabel HardPointsLabel;

	public UILabel TimeLeftLabel;

	/// <summary>
	/// When true, the next Update logs a purchase event, hides the refill screen, opens the
	/// matchmaking panel and resets the flag. NextPlaypassTime and CheatButtonPressed set it.
	/// </summary>
	public bool PurchaseSuccessful;

	/// <summary>
	/// When set, the next Update calls UpdateAll once and clears it.
	/// </summary>
	public bool UpdateTournament;

	/// <summary>
	/// Count of fake players added by the last PrepareTournamentRound, sent as
	/// nb_virtual_opponents. It is written only when padding happens, so a full list leaves the
	/// previous value in place.
	/// </summary>
	private int fakeOpponentsFlurryDataCache;

	/// <summary>
	/// Difficulty picked by the last button press; GoClicked's success callback uses it to choose
	/// which play event to log.
	/// </summary>
	private LeagueCategory currentDifficulty;

	/// <summary>
	/// Blocks a second SendParticipation while one is pending. Only the error callback clears it;
	/// on success the panel goes on to load the TourMap scene.
	/// </summary>
	private bool processing;

	private void Start()
	{
		Instance = this;
		// Appended once in Start so the label reads as "text : "; doing this in UpdateAll or
		// Update would repeat the separator.
		ParticipationLabel.text += " : ";
		UpdateAll();
	}

	private void Update()
	{
		if (UpdateTournament)
		{
			UpdateAll();
			UpdateTournament = false;
		}

		if (PurchaseSuccessful)
		{
			// A stored value of -2 at index 36 selects the first-purchase event name; apart from
			// that, both branches build the same payload. PanelVisited runs before the value is
			// read, so the logged stage count is the updated one.
			if (Singleton<FlurryDataHelper>.Instance.VisitedPanels[36] == -2)
			{
				Singleton<FlurryDataHelper>.Instance.PanelVisited(36);
				Dictionary<string, string> logEvents = new Dictionary<string, string>();
				logEvents.Add("nb_participations", Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation.ToString());
				if (Singleton<BelviniaManager>.Instance.UserTournamentRank != null)
				{
					logEvents.Add("current_rank", Singleton<BelviniaManager>.Instance.UserTournamentRank.Rank.ToString());
					logEvents.Add("multi_score", Singleton<BelviniaManager>.Instance.UserTournamentRank.Score.ToString());
				}
				logEvents.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[36].ToString());
				FlurryPluginManager.LogEvent("purchase_playpass_first", logEvents);
			}
			else
			{
				Singleton<FlurryDataHelper>.Instance.PanelVisited(36);
				Dictionary<string, string> logEvents = new Dictionary<string, string>();
				logEvents.Add("nb_participations", Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation.ToString());
				if (Singleton<BelviniaManager>.Instance.UserTournamentRank != null)
				{
					logEvents.Add("current_rank", Singleton<BelviniaManager>.Instance.UserTournamentRank.Rank.ToString());
					logEvents.Add("multi_score", Singleton<BelviniaManager>.Instance.UserTournamentRank.Score.ToString());
				}
				logEvents.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[36].ToString());
				FlurryPluginManager.LogEvent("purchase_playpass", logEvents);
			}
			PlayPassRefill.SetActive(false);
			EnableTournamentMatchmakingPanel();
			PurchaseSuccessful = false;
		}

		// NextPlaypassTime also refreshes the pass sprites and may set PurchaseSuccessful, which
		// the next frame then handles.
		NextTimeLabel.text = NextPlaypassTime();
		TimeLeftLabel.text = NextTimeLabel.text;
		TournamentTimeLeftLabel.text = Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentTimeLeft();
		// The tournament being played takes precedence; CurrentTournament's name is used only when
		// it is non-empty, otherwise the label keeps its previous text.
		if (Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentPlayed != null)
		{
			TournamentNameLabel.text = Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentPlayed.Name;
		}
		else if (Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament != null && !string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Name))
		{
			TournamentNameLabel.text = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Name;
		}
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	public void UpdateAll()
	{
		UpdatePlayPass();
		UpdateRank();
		UpdateDifficulties();
	}

	public void GotoTourMapScene()
	{
		// Per-run analytics counters are zeroed before the stage loads.
		Singleton<FlurryDataHelper>.Instance.FoodUsed = 0;
		Singleton<FlurryDataHelper>.Instance.WaterBottlesUsed = 0;
		Singleton<FlurryDataHelper>.Instance.StageChallengesAcquired = 0;
		Singleton<FlurryDataHelper>.Instance.StageObjectivesAcquired = 0;
		// The tournament's EtapeId is offset past the tutorial stages, e.g. EtapeId 3 with 2
		// tutorial stages selects stage 5.
		Singleton<GameDataManager>.Instance.MultiplayerStateData.SelectedEtapeId = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.EtapeId + Singleton<GameDataManager>.Instance.GetNumberOfTutorialEtapes();
		Singleton<NotificationManager>.Instance.ClearNotificationQueue();
		SceneRedirector.LoadScene("TourMap");
	}

	public void EnableDifficultySelection()
	{
		Helpers.DebugLog("EnableDifficultySelection");
		TournamentMatchmakingPanel.gameObject.SetActive(false);
		DifficultySelection.SetActive(true);
		TournamentOverView.Instance.BottomUI.SetActive(true);
		// Clearing TournamentPlayed makes Update fall back to showing CurrentTournament's name.
		Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentPlayed = null;
	}

	public string NextPlaypassTime()
	{
		// Refills that are due are applied first, so both the count and the countdown below
		// reflect them.
		Singleton<GameDataManager>.Instance.MultiplayerStateData.CheckPlayPassRefill();
		UpdatePlayPass();
		if (Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayPassAvailable < 3)
		{
			DateTime lastRefillTime = Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayPassLastRefillTime;
			// The next pass is due three hours after the last refill, measured from one minute
			// past now. E.g. last refill 10:00 and now 11:30 give 13:00 − 11:31 = "01:29:00".
			DateTime refillTime = lastRefillTime.AddHours(3.0);
			DateTime now = ServerTime.Now;
			TimeSpan timeLeft = refillTime.Subtract(now.AddMinutes(1.0));
			PlusOneContainer.SetActive(true);
			return string.Format("{0:D2}:{1:D2}:{2:D2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
		}
		// Reached only with three or more passes; if the refill screen is still open, a pass
		// arrived while waiting, so the purchase path in Update takes the player on to
		// matchmaking.
		if (PlayPassRefill.activeSelf && Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayPassAvailable > 0)
		{
			PurchaseSuccessful = true;
		}
		PlusOneContainer.SetActive(false);
		return string.Empty;
	}

	public void UpdatePlayPass()
	{
		// All three sprites are reset and then enabled by threshold: 0 passes shows none, 2 shows
		// the first two, and 3 or more shows all.
		FirstPlaypassSprite.enabled = false;
		SecondPlaypassSprite.enabled = false;
		ThirdPlaypassSprite.enabled = false;
		if (Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayPassAvailable >= 1)
		{
			FirstPlaypassSprite.enabled = true;
		}
		if (Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayPassAvailable >= 2)
		{
			SecondPlaypassSprite.enabled = true;
		}
		if (Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayPassAvailable >= 3)
		{
			ThirdPlaypassSprite.enabled = true;
		}
	}

	public void UpdateRank()
	{
		RiderNameLabel.text = Singleton<BelviniaManager>.Instance.User.FBUser.Name;
		// Concatenating with string.Empty converts the level number to text, a pattern used
		// throughout this class.
		BikeLevelLabel.text = string.Empty + Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeLevel(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData);
		// The score arrives asynchronously; rank and score are filled only when exactly one entry
		// comes back, otherwise both show "-". UpdateParticipation runs inside the callback, so it
		// always follows the score request.
		Singleton<BelviniaManager>.Instance.GetUserTournamentScore(delegate(List<BelviniaLeaderboardValue> scores)
		{
			if (scores.Count == 1)
			{
				RankLabel.text = string.Empty + scores[0].Rank;
				ScoreLabel.text = string.Empty + scores[0].Score;
				if (!string.IsNullOrEmpty(scores[0].Name))
				{
					RiderNameLabel.text = string.Empty + scores[0].Name;
				}
			}
			else
			{
				RankLabel.text = "-";
				ScoreLabel.text = "-";
			}
			UpdateParticipation();
		}, true);
		// Without a player team, fixed defaults are shown: team icon 5, rating 0.0 and flag sprite
		// "11".
		if (Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam != null)
		{
			TeamSprite.spriteName = "team_icon_small_" + Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam.Jersey.JerseyDataId;
			RatingLabel.text = Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam.GetValue().ToString("0.0");
			// The nationality enum's integer value is used directly as the flag sprite name.
			FlagSprite.spriteName = ((int)Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamNationality).ToString();
		}
		else
		{
			TeamSprite.spriteName = "team_icon_small_" + 5;
			RatingLabel.text = "0.0";
			FlagSprite.spriteName = 11.ToString();
		}
	}

	/// <summary>
	/// Participations holds three thresholds, and the progress bar is split into equal thirds, one
	/// per threshold. If participation data isn't loaded yet, the method asks the server for it and
	/// passes itself as the callback, so it runs again once the data arrives.
	/// </summary>
	public void UpdateParticipation()
	{
		if (Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationInitialized)
		{
			float participationFill = 0f;
			// Each segment fills linearly between thresholds. With thresholds 5, 10 and 20:
			// participation 3 gives 3/5·⅓ = 0.2; participation 7 gives ⅓ + (7−5)/(10−5)·⅓ ≈ 0.467;
			// 20 or more gives 1.
			if (Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation < Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[0].ParticipationNumber)
			{
				participationFill = (float)Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation / (float)Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[0].ParticipationNumber * 0.33333334f;
			}
			else if (Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation < Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[1].ParticipationNumber)
			{
				participationFill = 0.33333334f + ((float)Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation - (float)Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[0].ParticipationNumber) / ((float)Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[1].ParticipationNumber - (float)Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[0].ParticipationNumber) * 0.33333334f;
			}
			else if (Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation < Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[2].ParticipationNumber)
			{
				participationFill = 0.6666667f + ((float)Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation - (float)Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[1].ParticipationNumber) / ((float)Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[2].ParticipationNumber - (float)Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[1].ParticipationNumber) * 0.33333334f;
			}
			else
			{
				participationFill = 1f;
			}
			ParticipationFilledSprite.fillAmount = participationFill;
			ParticipationNumberLabel.text = Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation.ToString();
			// Tier i is granted when its threshold is reached and exactly i tiers are already
			// claimed. Since the claimed count rises inside the loop, one call can grant several
			// tiers in order: with 0 claimed, participation 12 and thresholds 5, 10, 20, tiers 0
			// and 1 are both granted.
			for (int i = 0; i < 3; i++)
			{
				if (Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation >= Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[i].ParticipationNumber && Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationRewardsClaimed == i)
				{
					Dictionary<string, string> logEvents = new Dictionary<string, string>();
					logEvents.Add("nb_participations", Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation.ToString());
					if (Singleton<BelviniaManager>.Instance.UserTournamentRank != null)
					{
						logEvents.Add("current_rank", Singleton<BelviniaManager>.Instance.UserTournamentRank.Rank.ToString());
						logEvents.Add("multi_score", Singleton<BelviniaManager>.Instance.UserTournamentRank.Score.ToString());
					}
					logEvents.Add("bike_level", Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeLevel(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData).ToString());
					FlurryPluginManager.LogEvent("participation_reward", logEvents);

					// The claim count and money are saved before the notification, so a later
					// refresh does not grant the same tier again.
					Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationRewardsClaimed++;
					Singleton<GameDataManager>.Instance.PlayerStateData.Money += Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[i].RewardAmount;
					Singleton<GameDataManager>.Instance.MultiplayerStateData.SaveDynamicData();
					Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
					Singleton<NotificationManager>.Instance.ShowNotificationForParticipationReward(Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[i].RewardAmount);
				}
				// Claimed tiers show the localized ID_CLAIMED text; unclaimed tiers show their
				// participation threshold.
				if (Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationRewardsClaimed >= i + 1)
				{
					ParticipationNumberLabels[i].text = string.Empty + Localization.instance.Get("ID_CLAIMED");
				}
				else
				{
					ParticipationNumberLabels[i].text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[i].ParticipationNumber;
				}
				ParticipationRewardLabels[i].text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[i].RewardAmount;
			}
			// Once the last threshold is reached, the difficulty buttons are swapped for the
			// max-participation container.
			if (Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation >= Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Participations[2].ParticipationNumber)
			{
				DifficultiesContainer.SetActive(false);
				MaxParticipationContainer.SetActive(true);
			}
			else
			{
				if (DifficultiesContainer != null)
				{
					DifficultiesContainer.SetActive(true);
				}
				if (MaxParticipationContainer != null)
				{
					MaxParticipationContainer.SetActive(false);
				}
			}
		}
		else
		{
			Singleton<BelviniaManager>.Instance.GetParticipation(UpdateParticipation);
		}
	}

	public void UpdateDifficulties()
	{
		// MatchMakingDifficulties is ordered hardest first: index 2 is easy/BRONZE, 1 is
		// medium/SILVER and 0 is hard/GOLD. The buttons and PrepareTournamentRound use the same
		// mapping.
		EasyPointsLabel.text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.MatchMakingDifficulties[2].BaseReward;
		MediumPointsLabel.text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.MatchMakingDifficulties[1].BaseReward;
		HardPointsLabel.text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.MatchMakingDifficulties[0].BaseReward;
	}

	public void EasyButtonClicked()
	{
		// The tutorial step is reported only when a TournamentController exists.
		if (TournamentController.Instance != null)
		{
			TournamentController.Instance.VerifyTutorialAction(TournamentController.TutorialOutTourMultiplayer_States.MULTIPLAYER_DIFFICULTIES);
		}
		// Sets the tournament's active difficulty, remembers the category for GoClicked's
		// analytics, then fetches opponents.
		Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.CurrentDifficulty = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.MatchMakingDifficulties[2];
		currentDifficulty = LeagueCategory.BRONZE;
		StartTournament(LeagueCategory.BRONZE);
	}

	public void MediumButtonClicked()
	{
		if (TournamentController.Instance != null)
		{
			TournamentController.Instance.VerifyTutorialAction(TournamentController.TutorialOutTourMultiplayer_States.MULTIPLAYER_DIFFICULTIES);
		}
		Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.CurrentDifficulty = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.MatchMakingDifficulties[1];
		currentDifficulty = LeagueCategory.SILVER;
		StartTournament(LeagueCategory.SILVER);
	}

	public void HardButtonClicked()
	{
		if (TournamentController.Instance != null)
		{
			TournamentController.Instance.VerifyTutorialAction(TournamentController.TutorialOutTourMultiplayer_States.MULTIPLAYER_DIFFICULTIES);
		}
		Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.CurrentDifficulty = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.MatchMakingDifficulties[0];
		currentDifficulty = LeagueCategory.GOLD;
		StartTournament(LeagueCategory.GOLD);
	}

	/// <summary>
	/// Adds a pass without a purchase, saves it, and raises PurchaseSuccessful so the next Update
	/// follows the purchase path, including logging a purchase event.
	/// </summary>
	public void CheatButtonPressed()
	{
		Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayPassAvailable++;
		Singleton<GameDataManager>.Instance.MultiplayerStateData.SaveDynamicData();
		Instance.PurchaseSuccessful = true;
	}

	/// <summary>
	/// Needs loaded participation data and an updated server time; otherwise the session is
	/// reported expired. It sends participation + 1 under TournamentPlayed's leaderboard tag, so
	/// StartTournament must have set TournamentPlayed first. The local count changes only in the
	/// success callback.
	/// </summary>
	public void GoClicked()
	{
		if (Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationInitialized && ServerTime.IsUpdated)
		{
			if (processing)
			{
				return;
			}
			processing = true;
			TournamentOverView.Instance.InfiniteLoading.SetActive(true);
			Singleton<BelviniaManager>.Instance.SendParticipation(Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation + 1, Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentPlayed.LeaderboardTag, delegate
			{
				TournamentOverView.Instance.InfiniteLoading.SetActive(false);
				// Incrementing here keeps the local count equal to the value just sent.
				Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation++;
				Singleton<FlurryDataHelper>.Instance.HasPlayedMulti = true;
				// All three branches log the same payload; only the panel index and event name
				// differ per difficulty.
				switch (currentDifficulty)
				{
				case LeagueCategory.BRONZE:
				{
					Dictionary<string, string> logEvents = new Dictionary<string, string>();
					logEvents.Add("nb_participations", Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation.ToString());
					if (Singleton<BelviniaManager>.Instance.UserTournamentRank != null)
					{
						logEvents.Add("current_rank", Singleton<BelviniaManager>.Instance.UserTournamentRank.Rank.ToString());
						logEvents.Add("multi_score", Singleton<BelviniaManager>.Instance.UserTournamentRank.Score.ToString());
					}
					logEvents.Add("bike_level", Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeLevel(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData).ToString());
					logEvents.Add("nb_virtual_opponents", fakeOpponentsFlurryDataCache.ToString());
					Singleton<FlurryDataHelper>.Instance.PanelVisited(40);
					logEvents.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[40].ToString());
					FlurryPluginManager.LogEvent("play_easy", logEvents);
					break;
				}
				case LeagueCategory.SILVER:
				{
					Dictionary<string, string> logEvents = new Dictionary<string, string>();
					logEvents.Add("nb_participations", Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation.ToString());
					if (Singleton<BelviniaManager>.Instance.UserTournamentRank != null)
					{
						logEvents.Add("current_rank", Singleton<BelviniaManager>.Instance.UserTournamentRank.Rank.ToString());
						logEvents.Add("multi_score", Singleton<BelviniaManager>.Instance.UserTournamentRank.Score.ToString());
					}
					logEvents.Add("bike_level", Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeLevel(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData).ToString());
					logEvents.Add("nb_virtual_opponents", fakeOpponentsFlurryDataCache.ToString());
					Singleton<FlurryDataHelper>.Instance.PanelVisited(41);
					logEvents.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[41].ToString());
					FlurryPluginManager.LogEvent("play_medium", logEvents);
					break;
				}
				case LeagueCategory.GOLD:
				{
					Dictionary<string, string> logEvents = new Dictionary<string, string>();
					logEvents.Add("nb_participations", Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation.ToString());
					if (Singleton<BelviniaManager>.Instance.UserTournamentRank != null)
					{
						logEvents.Add("current_rank", Singleton<BelviniaManager>.Instance.UserTournamentRank.Rank.ToString());
						logEvents.Add("multi_score", Singleton<BelviniaManager>.Instance.UserTournamentRank.Score.ToString());
					}
					logEvents.Add("bike_level", Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeLevel(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData).ToString());
					logEvents.Add("nb_virtual_opponents", fakeOpponentsFlurryDataCache.ToString());
					Singleton<FlurryDataHelper>.Instance.PanelVisited(42);
					logEvents.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[42].ToString());
					FlurryPluginManager.LogEvent("play_hard", logEvents);
					break;
				}
				}
				// The scene load is requested first, and then the pass is consumed and saved;
				// GotoTourMapScene reads CurrentTournament for the stage id.
				GotoTourMapScene();
				Singleton<GameDataManager>.Instance.MultiplayerStateData.ConsumePlayPass();
				Singleton<GameDataManager>.Instance.MultiplayerStateData.SaveDynamicData();
			}, delegate(string error)
			{
				// On failure the button is usable again and the loader is hidden; no message is
				// shown here.
				processing = false;
				TournamentOverView.Instance.InfiniteLoading.SetActive(false);
			});
		}
		else
		{
			Singleton<BelviniaManager>.Instance.SessionExpired();
		}
	}

	public void BuyButtonClicked()
	{
		// The purchase outcome is not handled in this method; the panel reacts only once
		// PurchaseSuccessful becomes true.
		Singleton<InAppManager>.Instance.PurchaseProduct(Singleton<InAppManager>.Instance.GetPlayPassProduct());
	}

	public void WaitButtonClicked()
	{
		// Returns to difficulty selection and clears the played tournament, so Update shows
		// CurrentTournament's name again.
		DifficultySelection.SetActive(true);
		PlayPassRefill.SetActive(false);
		Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentPlayed = null;
	}

	/// <summary>
	/// Sets TournamentPlayed before the request, because PrepareTournamentRound and GoClicked both
	/// read it. The round is prepared from the fetched opponents before the pass count is checked,
	/// so even without passes the matchmaking data is built before the refill screen shows.
	/// </summary>
	private void StartTournament(LeagueCategory difficulty)
	{
		DifficultySelection.SetActive(false);
		Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentPlayed = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament;
		TournamentOverView.Instance.InfiniteLoading.SetActive(true);
		Singleton<BelviniaManager>.Instance.GetOpponents(difficulty, delegate(List<BelviniaLeaderboardValue> list)
		{
			TournamentOverView.Instance.InfiniteLoading.SetActive(false);
			PrepareTournamentRound(list, difficulty);
			// Passes are checked after the fetch, so a pass arriving during the request is
			// counted.
			if (Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayPassAvailable > 0)
			{
				DifficultySelection.SetActive(false);
				EnableTournamentMatchmakingPanel();
			}
			else
			{
				Dictionary<string, string> logEvents = new Dictionary<string, string>();
				logEvents.Add("nb_participations", Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation.ToString());
				if (Singleton<BelviniaManager>.Instance.UserTournamentRank != null)
				{
					logEvents.Add("current_rank", Singleton<BelviniaManager>.Instance.UserTournamentRank.Rank.ToString());
					logEvents.Add("multi_score", Singleton<BelviniaManager>.Instance.UserTournamentRank.Score.ToString());
				}
				Singleton<FlurryDataHelper>.Instance.PanelVisited(39);
				logEvents.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[39].ToString());
				FlurryPluginManager.LogEvent("out_of_playpass", logEvents);
				DifficultySelection.SetActive(false);
				PlayPassRefill.SetActive(true);
			}
		}, delegate(string error)
		{
			TournamentOverView.Instance.InfiniteLoading.SetActive(false);
			// On a failed fetch the loader is hidden and a connection error popup is shown.
			ConfirmationPopup.Instance.ShowError(Localization.instance.Get("ID_CONNECTION_ERROR"), Localization.instance.Get("ID_CHECK_INTERNET"), TournamentController.Instance);
		});
	}

	private void EnableTournamentMatchmakingPanel()
	{
		TournamentMatchmakingPanel.gameObject.SetActive(true);
		TournamentOverView.Instance.BottomUI.SetActive(false);
	}

	/// <summary>
	/// Removes the player's own server entry (the first match by User.ID), inserts a fresh local
	/// entry at index 0, then pads the list to 21 with fake players of the chosen difficulty or
	/// trims it from the end. The final list becomes the leaderboard and, in the same order, the
	/// TeamData opponents list.
	/// </summary>
	private void PrepareTournamentRound(List<BelviniaLeaderboardValue> players, LeagueCategory difficulty)
	{
		BelviniaLeaderboardValue myEntry = null;
		foreach (BelviniaLeaderboardValue v in players)
		{
			if (v.User.ID == Singleton<BelviniaManager>.Instance.User.ID)
			{
				myEntry = v;
				break;
			}
		}
		if (myEntry != null)
		{
			players.Remove(myEntry);
		}
		myEntry = new BelviniaLeaderboardValue();
		myEntry.Name = Singleton<BelviniaManager>.Instance.User.FBUser.Name;
		myEntry.User = Singleton<BelviniaManager>.Instance.User;
		myEntry.JerseyId = Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamJersey.JerseyDataId;
		myEntry.NationalityId = (int)Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamNationality;
		myEntry.TeamValue = Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam.GetValue();
		myEntry.TeamName = Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamName;
		myEntry.TeamCyclistsIds = new int[5];
		myEntry.TeamCyclistsIds[0] = Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam.Cyclists[0].StaticData.CyclistId;
		myEntry.TeamCyclistsIds[1] = Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam.Cyclists[1].StaticData.CyclistId;
		myEntry.TeamCyclistsIds[2] = Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam.Cyclists[2].StaticData.CyclistId;
		myEntry.TeamCyclistsIds[3] = Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam.Cyclists[3].StaticData.CyclistId;
		myEntry.TeamCyclistsIds[4] = Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam.Cyclists[4].StaticData.CyclistId;
		// The level array is cloned, so later bike upgrades do not change this entry.
		myEntry.BikeLevels = (int[])Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevels().Clone();
		if (Singleton<BelviniaManager>.Instance.UserTournamentRank != null)
		{
			myEntry.Rank = Singleton<BelviniaManager>.Instance.UserTournamentRank.Rank;
		}
		// Placing the player first means trimming from the end never removes them.
		players.Insert(0, myEntry);
		if (players.Count < 21)
		{
			// E.g. 8 entries including the player need 13 fakes. The filtered fake list is indexed
			// by i, so it must hold at least that many entries of the matching Type.
			int fakePlayersCount = 21 - players.Count;
			fakeOpponentsFlurryDataCache = fakePlayersCount;
			List<TournamentFakePlayerStaticData> tournamentPlayersFiltered = Singleton<GameDataManager>.Instance.TournamentsFakePlayerList.FindAll((TournamentFakePlayerStaticData fakePlayer) => fakePlayer.Type == (int)difficulty);
			for (int i = 0; i < fakePlayersCount; i++)
			{
				BelviniaLeaderboardValue fakeValue = new BelviniaLeaderboardValue();
				fakeValue.Name = tournamentPlayersFiltered[i].Name;
				fakeValue.User = new BelviniaUser();
				// Fake players get sequential ids "id0", "id1" and so on, which the later ID
				// comparison checks against the player's ID.
				fakeValue.User.ID = "id" + i;
				fakeValue.JerseyId = tournamentPlayersFiltered[i].JerseyId;
				fakeValue.NationalityId = (int)tournamentPlayersFiltered[i].Nationality;
				fakeValue.TeamCyclistsIds = new int[5];
				fakeValue.TeamCyclistsIds[0] = tournamentPlayersFiltered[i].Cyclist1Id;
				fakeValue.TeamCyclistsIds[1] = tournamentPlayersFiltered[i].Cyclist2Id;
				fakeValue.TeamCyclistsIds[2] = tournamentPlayersFiltered[i].Cyclist3Id;
				fakeValue.TeamCyclistsIds[3] = tournamentPlayersFiltered[i].Cyclist4Id;
				fakeValue.TeamCyclistsIds[4] = tournamentPlayersFiltered[i].Cyclist5Id;
				fakeValue.TeamValue = tournamentPlayersFiltered[i].GetTeamValue();
				// Fake bike levels come from the player's summed levels: BRONZE subtracts 2
				// (minimum 5), GOLD adds 2 (maximum 50), SILVER keeps the sum. After subtracting
				// 5, the remainder is spread over five parts with the extra going to the first
				// parts. E.g. sum 20 on BRONZE: 18 → 13 → [3,3,3,2,2].
				int bikeLevel = Singleton<GameDataManager>.Instance.BikeStaticData.GetSumOfAllLevels(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData);
				if (difficulty == LeagueCategory.BRONZE)
				{
					bikeLevel -= 2;
					if (bikeLevel < 5)
					{
						bikeLevel = 5;
					}
				}
				else if (difficulty == LeagueCategory.GOLD)
				{
					bikeLevel += 2;
					if (bikeLevel > 50)
					{
						bikeLevel = 50;
					}
				}
				bikeLevel -= 5;
				int bikeLevelPerPart = bikeLevel / 5;
				int extraAmount = bikeLevel % 5;
				fakeValue.BikeLevels = new int[] { bikeLevelPerPart, bikeLevelPerPart, bikeLevelPerPart, bikeLevelPerPart, bikeLevelPerPart };
				for (int j = 0; j < extraAmount; j++)
				{
					fakeValue.BikeLevels[j]++;
				}
				fakeValue.Rank = -1L;
				players.Add(fakeValue);
			}
		}
		else if (players.Count > 21)
		{
			// Surplus entries are removed from the end of the list.
			int listCountDifference = players.Count - 21;
			for (int i = 0; i < listCountDifference; i++)
			{
				players.RemoveAt(players.Count - 1);
			}
		}
		// A new list replaces the previous round's opponents.
		Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentMultiplayerOpponents = new List<TeamData>();
		foreach (BelviniaLeaderboardValue liveValue in players)
		{
			// Entries without bike levels get the same derivation as fake players, except that
			// GOLD is capped at GetTotalMaximumLevel.
			if (liveValue.BikeLevels == null)
			{
				Debug.LogError("bike level null");
				int bikeLevel2 = Singleton<GameDataManager>.Instance.BikeStaticData.GetSumOfAllLevels(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData);
				if (difficulty == LeagueCategory.BRONZE)
				{
					bikeLevel2 -= 2;
					if (bikeLevel2 < 5)
					{
						bikeLevel2 = 5;
					}
				}
				else if (difficulty == LeagueCategory.GOLD)
				{
					bikeLevel2 += 2;
					if (bikeLevel2 > Singleton<GameDataManager>.Instance.BikeStaticData.GetTotalMaximumLevel())
					{
						bikeLevel2 = Singleton<GameDataManager>.Instance.BikeStaticData.GetTotalMaximumLevel();
					}
				}
				bikeLevel2 -= 5;
				int bikeLevelPerPart2 = bikeLevel2 / 5;
				int extraAmount2 = bikeLevel2 % 5;
				liveValue.BikeLevels = new int[] { bikeLevelPerPart2, bikeLevelPerPart2, bikeLevelPerPart2, bikeLevelPerPart2, bikeLevelPerPart2 };
				for (int j = 0; j < extraAmount2; j++)
				{
					liveValue.BikeLevels[j]++;
				}
			}
			TeamData opponentTeam = null;
			// The player's own team is built with the second argument true and no overrides. Every
			// other entry gets nationality, jersey, team value and bike-level overrides; the
			// jersey lookup uses the dictionary indexer, which throws if JerseyId is missing.
			if (liveValue.User.ID == Singleton<BelviniaManager>.Instance.User.ID)
			{
				opponentTeam = new TeamData(null, true, true, liveValue.TeamCyclistsIds);
			}
			else
			{
				opponentTeam = new TeamData(null, false, true, liveValue.TeamCyclistsIds);
				opponentTeam.MultiplayerTeamNationality = (Nationality)liveValue.NationalityId;
				opponentTeam.MultiplayerTeamJersey = Singleton<GameDataManager>.Instance.JerseysStaticDataDictionary[liveValue.JerseyId];
				opponentTeam.SetOverridenTeamValue(liveValue.TeamValue);
				opponentTeam.SetOverridenBikeUpgradeLevels(liveValue.BikeLevels);
			}
			// A null name is stored as an empty string.
			opponentTeam.MultiplayerFacebookName = ((liveValue.Name != null) ? liveValue.Name : string.Empty);
			opponentTeam.MultiplayerBelviniaID = liveValue.User.ID;
			Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentMultiplayerOpponents.Add(opponentTeam);
		}
		// The matchmaking panel receives the same list, with the player at index 0.
		TournamentMatchmakingPanel.Leaderboard = players;
		// Uses the same index mapping as the buttons: BRONZE is 2, SILVER is 1, GOLD is 0.
		if (difficulty == LeagueCategory.BRONZE)
		{
			TournamentMatchmakingPanel.SetDifficulty(Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentPlayed.MatchMakingDifficulties[2]);
		}
		else if (difficulty == LeagueCategory.SILVER)
		{
			TournamentMatchmakingPanel.SetDifficulty(Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentPlayed.MatchMakingDifficulties[1]);
		}
		else if (difficulty == LeagueCategory.GOLD)
		{
			TournamentMatchmakingPanel.SetDifficulty(Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentPlayed.MatchMakingDifficulties[0]);
		}
	}
}
