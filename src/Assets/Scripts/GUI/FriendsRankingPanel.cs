/*
 * Shows the friends ranking after a stage and handles social login. Start picks the logged-in,
 * logged-out or first-access reward panel. A login reports the stage score and then loads the
 * friends leaderboard into RankingList. While the processing flag is true, a loading overlay is
 * shown each frame and repeated login or invite clicks are ignored. A 15-second timer ends a
 * stalled load through LoginError. Scores that arrive before the ranking cells exist are kept and
 * applied in Update.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FriendsRankingPanel : MonoBehaviour, ConfirmationPopupDelegate {
	/// <summary>
	/// In seconds.
	/// </summary>
	private const float FRIENDS_LOADING_TIMEOUT = 15;

	public static FriendsRankingPanel Instance = null;

	public UIPanel PanelLoggedIn;
	public UIPanel PanelLoggedOut;
	public UIPanel PanelLoggedOutReward;
	public UIPanel PanelComingSoon;

	public UILabel LabelReward1;
	public UILabel LabelReward2;
	
	public RankingList Ranking;

	public float ScoreToSend;
	
	private bool processing;
	/// <summary>
	/// Counts down only while processing and above zero; setting it to 0 turns the timeout off.
	/// </summary>
	private float friendsLoadingTimeoutTimer = FRIENDS_LOADING_TIMEOUT;

	private bool isFirstLogin;

	// Use this for initialization
	void Start () {
		Instance = this;

		LabelReward1.text = Localization.instance.Get("ID_FB_COIN_REWARD_1") + ":";
		// The same amount is credited in LoginCompleted on the first login.
		LabelReward2.text = 10000 + " " + Localization.instance.Get("ID_FB_COIN_REWARD_2");

		if(FB.IsLoggedIn) {
			LoginButtonClicked();
		} else if(Singleton<BelviniaManager>.Instance.IsFirstAccess) {
			isFirstLogin = true;

			PanelLoggedOutReward.gameObject.SetActive(true);
		} else {
			PanelLoggedOut.gameObject.SetActive(true);
		}

		PanelComingSoon.gameObject.SetActive(false);

		friendsLoadingTimeoutTimer = FRIENDS_LOADING_TIMEOUT;

		if(GameplayController.Instance != null && GameplayController.Instance.IsPaused()) {
			GameplayController.Instance.Pause(false);
		}
	}

	void OnDestroy() {
		Instance = null;
	}

	private List<BelviniaLeaderboardValue> leaderboard;

	public void Update() {
		GameplayUI.Instance.InfiniteLoadingPanel.SetActive(processing);

		if(leaderboard != null && Ranking.CellsCreated) {
			// Scores are sorted in ascending order.
			Ranking.LoadFriendsRanking(leaderboard.OrderBy(s => s.Score).ToList());
			leaderboard = null;
		}

		if(processing && friendsLoadingTimeoutTimer > 0.0f) {
			friendsLoadingTimeoutTimer -= Time.deltaTime;
			if(friendsLoadingTimeoutTimer <= 0.0f) {
				LoginError("Loading timeout!");
			}
		}
	}
	
	public void LoadRankings() {
		processing = true;

		friendsLoadingTimeoutTimer = FRIENDS_LOADING_TIMEOUT;

		Singleton<BelviniaManager>.Instance.GetScores(
			Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - (Singleton<GameDataManager>.Instance.GetNumberOfTutorialEtapes() + 1),
			delegate(List<BelviniaLeaderboardValue> scores) {
				Helpers.DebugLog("FriendsRankingPanel::LoadRankings - success - having score: " + (scores != null ? scores.Count.ToString() : "NULL"));

				if(Ranking.CellsCreated) {
					Helpers.DebugLog("FriendsRankingPanel::LoadRankings - cells created");
					Ranking.LoadFriendsRanking(
						scores.OrderBy(s => s.Score).ToList()
					);
				} else {
					leaderboard = scores;
				}

				processing = false;

				friendsLoadingTimeoutTimer = 0f;
			},
			LoginError
		);

		if(GameplayController.Instance != null && GameplayController.Instance.IsPaused()) {
			GameplayController.Instance.Pause(false);
		}
	}

	public void ContinueButtonClicked() {
		Singleton<SoundManager>.Instance.PlaySound("VALID", false);
		
		Singleton<SoundManager>.Instance.StopAllMusics(0f, null);
		
		if(GameplayController.Instance != null && GameplayController.Instance.IsPaused()) {
			GameplayController.Instance.Pause(false);
		}

		Invoke("GoToTourScene", 1.0f);
	}

	private void GoToTourScene() {
		// The Podium is loaded when CurrentEtapeId minus 5 equals the number of normal stages, for
		// example 26 with 21 normal stages.
		if(Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 4 - 1 == Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes()) {
			Globals.SCENE_TO_LOAD = "Podium";
			SceneRedirector.LoadScene("Loading");
		} else {
			Globals.DISPLAY_INTERSTICIAL_ADVERTISEMENT = true;
			Globals.SCENE_TO_LOAD = "Tour";
			SceneRedirector.LoadScene("Loading");
		}
	}

	public void InviteButtonClicked() {
		if(processing) {
			return;
		}
		
		processing = true;
		
		friendsLoadingTimeoutTimer = 0f;

		Singleton<SoundManager>.Instance.PlaySound("VALID", false);

		Singleton<FacebookManager>.Instance.InviteFriends(InviteFriendsCompleted);
	}

	private void InviteFriendsCompleted() {
		processing = false;
		
		friendsLoadingTimeoutTimer = 0f;

		if(GameplayController.Instance != null && GameplayController.Instance.IsPaused()) {
			GameplayController.Instance.Pause(false);
		}
	}

	public void LoginButtonClicked() {
		if(processing) {
			return;
		}
		
		processing = true;
		
		// The timeout is off during login. LoginCompleted restarts it before the score is
		// reported, while processing is still true.
		friendsLoadingTimeoutTimer = 0f;

		Singleton<BelviniaManager>.Instance.InitAndLogin(LoginCompleted, LoginError, false);
	}
	
	private void LoginCompleted() {
		PanelLoggedIn.gameObject.SetActive(true);
		PanelLoggedOutReward.gameObject.SetActive(false);
		PanelLoggedOut.gameObject.SetActive(false);

		if(isFirstLogin) {
			isFirstLogin = false;
			
			// The bonus is paid only if Start showed the first-access reward panel, and it is
			// saved at once.
			Singleton<GameDataManager>.Instance.PlayerStateData.Money += 10000;
			Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
		}

		friendsLoadingTimeoutTimer = FRIENDS_LOADING_TIMEOUT;

		Singleton<BelviniaManager>.Instance.ReportLeaderboardScore(
			(long)GameplayController.Instance.ScoreToSend,
			GameplayController.Instance.Map.EtapeData.StaticData.EtapeTourId,
			LoadRankings,
			delegate(string error) {
				LoginError(error);
			},
			true
		);

		if(GameplayController.Instance != null && GameplayController.Instance.IsPaused()) {
			GameplayController.Instance.Pause(false);
		}
	}
	
	private void LoginError(string error) {
		UnityEngine.Debug.Log("Error = " + error);

		// An empty error skips the popup but still clears processing.
		if(error != string.Empty) {
			ConfirmationPopup.Instance.ShowError(Localization.instance.Get("ID_CONNECTION_ERROR"), Localization.instance.Get("ID_CHECK_INTERNET"), this);
		}
		
		processing = false;
		
		friendsLoadingTimeoutTimer = 0f;

		if(GameplayController.Instance != null && GameplayController.Instance.IsPaused()) {
			GameplayController.Instance.Pause(false);
		}
	}
	
	/// <summary>
	/// The confirmed value is ignored, so either answer leads to the tour scene.
	/// </summary>
	public void popupDismissedWithConfirmation(bool confirmed) {
		Singleton<SoundManager>.Instance.PlaySound("VALID", false);

		Singleton<SoundManager>.Instance.StopAllMusics(0f, null);
		
		Invoke("GoToTourScene", 1.0f);
	}
}
