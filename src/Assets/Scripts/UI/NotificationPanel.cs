/*
 * Fills a shared pop-up for one of several notification kinds: a completed challenge, a completed
 * tour objective, a purchase, a participation or tournament reward, or a failure. It can also
 * count the reward in the currency label up from zero. Each Set method rewrites the labels and
 * records whether the button should redirect to the challenges tab. AnimateCoin starts the
 * count-up and the button tweens, and Update then advances the count each frame until it reaches
 * RewardAmount. RewardClicked reads the flag left by the last Set call to choose between opening
 * the challenges tab and hiding the notification.
 */
using System;

using UnityEngine;

public class NotificationPanel : MonoBehaviour {
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel CurrencyLabel;

	public UILocalize ButtonLabelLocalize;

	public UISprite ChallengeIcon;
	public int RewardAmount;

	public GameObject NotificationPopUp;
	public GameObject[] Coins;
	public GameObject CoinAnimation;
	public GameObject CoinSprite;
	public GameObject RewardButton;
	public GameObject CompletedIcon;
	/// <summary>
	/// Set to true only by AnimateCoin; while it is true, Update counts CurrencyLabel upward.
	/// </summary>
	private bool animate;

	private Challenge currentChallenge;

	/// <summary>
	/// True after SetChallenge or SetObjective and false after the other Set methods; RewardClicked
	/// branches on it.
	/// </summary>
	private bool redirectPopup = true;

	private void Start(){
		animate = false;
	}
	
	private void Update(){
		if(animate && RewardAmount > 0){
			// Parses the label's current text, so the label must hold digits while animating;
			// AnimateCoin writes "0" before setting animate.
			int currentAmount = Convert.ToInt32( CurrencyLabel.text );

			if(currentAmount < RewardAmount){
				// The rate is half the reward per second. For RewardAmount 100 at a 0.02 s frame,
				// 0 + 50 * 0.02 = 1, and CeilToInt makes any fractional increase a full step.
				int distance = RewardAmount/2;


				int newAmount = Mathf.CeilToInt( currentAmount + distance * Time.deltaTime );

				// Clamps the last step so the label never passes the reward, and stops further
				// counting.
				if(newAmount >= RewardAmount){
					newAmount = RewardAmount;
					StopAnimation();
				}

				CurrencyLabel.text = "" + newAmount;
			}
		}
	}

	public void SetChallenge(Challenge challenge){
		this.redirectPopup = true;

		TitleLabel.text = Localization.instance.Get("ID_CHALLENGES_NOTIFICATION_COMPLETED");
		DescriptionLabel.text = challenge.ChallengeStaticData.TitlePrepared;
		RewardAmount = challenge.ChallengeStaticData.CashReward;
		ChallengeIcon.spriteName = "badge_0" + challenge.ChallengeStaticData.Icon + "_achieved";
		// Left empty here; AnimateCoin later starts the count from "0".
		CurrencyLabel.text = "";

		CompletedIcon.SetActive(false);
		RewardButton.SetActive(false);
	}

	public void SetObjective(TourObjective objective){
		this.redirectPopup = true;

		TitleLabel.text = Localization.Localize("ID_TOUR_OBJECTIVE_COMPLETED");
		DescriptionLabel.text = objective.LocalizedTitle;
		RewardAmount = objective.TourObjectiveStaticData.CashReward;
		ChallengeIcon.spriteName = "badge_01_achieved";
		CurrencyLabel.text = "";

		CompletedIcon.SetActive(false);
		RewardButton.SetActive(false);
	}

	public void SetIAPSuccessfull(int amount){
		this.redirectPopup = false;

		TitleLabel.text = Localization.Localize("PURCHASE_SUCCESS_TITLE"); 
		DescriptionLabel.text = Localization.Localize("PURCHASE_SUCCESS_DESCRIPTION"); 
		ChallengeIcon.enabled = false;
		CompletedIcon.SetActive(false);

		// The OK button only appears once the challenges tutorial has been finished.
		RewardButton.SetActive( Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished );		
		ButtonLabelLocalize.key = "ID_TUTORIAL_INFO_BOX_BUTTON_OK";
		CurrencyLabel.text = "" + amount;
	}

	public void SetParticipationReward(int amount){
		this.redirectPopup = false;
		
		TitleLabel.text = Localization.Localize("ID_REWARD_CONGRATULATIONS_NO_PRIZE"); 
		DescriptionLabel.text = Localization.Localize("ID_PARTICIPATION_REWARD"); 
		ChallengeIcon.enabled = false;
		CompletedIcon.SetActive(false);
		
		RewardButton.SetActive( Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished );		
		ButtonLabelLocalize.key = "ID_TUTORIAL_INFO_BOX_BUTTON_OK";
		CurrencyLabel.text = "" + amount;
	}

	public void SetNotificationFailure(string title, string description){
		this.redirectPopup = false;
		
		TitleLabel.text = title; 
		DescriptionLabel.text = description;
		ChallengeIcon.enabled = false;
		CompletedIcon.SetActive(false);
		
		RewardButton.SetActive( Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished );		
		ButtonLabelLocalize.key = "ID_TUTORIAL_INFO_BOX_BUTTON_OK";
		CurrencyLabel.text = "";

		CoinSprite.SetActive(false);
	}

	public void SetTournamentReward(string title, string description, int amount){
		this.redirectPopup = false;
		
		TitleLabel.text = "Congratulations"; 
		DescriptionLabel.text = description;
		ChallengeIcon.enabled = false;
		CompletedIcon.SetActive(false);
		
		RewardButton.SetActive( Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished );		
		ButtonLabelLocalize.key = "ID_TUTORIAL_INFO_BOX_BUTTON_OK";
		CurrencyLabel.text = "" + amount;
	}
	
	public void AnimateCoin(){
		// Must be written before animate is set, because Update parses this text as an integer.
		CurrencyLabel.text = "0";

		// The completed badge starts at three times its size and eases down to normal over one
		// second, while the reward button grows from zero over half a second.
		CompletedIcon.transform.localScale = new Vector3(3,   3,   1);
		CompletedIcon.SetActive(true);
		TweenScale tween = TweenScale.Begin(CompletedIcon, 1, new Vector3(1,   1,   1));
		tween.method = UITweener.Method.EaseIn;

		RewardButton.transform.localScale = new Vector3(0,   0,   1);
		RewardButton.SetActive( Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished );		
		tween = TweenScale.Begin(RewardButton, 0.5f, new Vector3(1,   1,   1));

		animate = true;
	}

	public void StopAnimation(){
		animate = false;
	}

	public void StopTweens(){
		animate = false;
	}

	public void RewardClicked(){
		StopTweens();

		// Challenge and objective notifications clear the whole queue and switch to the challenges
		// tab on whichever view exists, checking TeamOverviewPanel first; other notifications only
		// hide the current one.
		if(redirectPopup == true){
			Singleton<NotificationManager>.Instance.ClearNotificationQueue();
			
			if(TeamOverviewPanel.Instance != null){
				TeamOverviewPanel.Instance.ChallengesToggle.value = true;
				TeamOverviewPanel.Instance.ChallengesPanel.GetComponent<ChallengesPanel>().SetChallengeTab();	
			}else if(OutTourView.Instance != null){
				OutTourView.Instance.ChallengesToggle.value = true;
				OutTourView.Instance.ChallengesPanel.GetComponent<ChallengesPanel>().SetChallengeTab();
			}
		}else{
			Singleton<NotificationManager>.Instance.HideNotification();
		}
	}



}
