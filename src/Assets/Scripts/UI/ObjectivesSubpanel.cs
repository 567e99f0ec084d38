/*
 * Shows the five current tour objectives with their rewards and completion ticks, totals the
 * rewards of achieved ones, and lets the player claim them before returning to the tour scene.
 * Update calls LoadInfo on its first frame. ClaimObjectivesClicked either leaves at once when
 * nothing is owed or starts AnimateCoin, after which Update raises the player's money toward the
 * target and schedules GoToOutTour. GoToOutTour restores the money recorded at claim time, claims
 * every objective, saves, and loads the tour scene through the loading scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectivesSubpanel : MonoBehaviour {
	public UILabel[] Names;
	public UILabel[] Rewards;
	public UISprite[] Icons;
	public ChallengesCheckbox[] Checkboxes;
	public UILabel RewardLabel;
	public UILabel ClaimButtonLabel;		

	public GameObject[] Coins;
	public GameObject CoinSprite;
	public GameObject ClaimButton;
	public ChallengesCheckbox AllBonusesCheckbox;

	/// <summary>
	/// Sum of the rewards of achieved objectives, built by LoadInfo and counted down toward zero
	/// for display during the animation.
	/// </summary>
	public int totalReward;

	private TweenTransform[] transformTweens;
	private bool animate;
	private int startingCurrencyAmount;
	private int endCurrencyAmount;

	private bool infoLoaded = false;
	
    private void Start(){
		totalReward = 0;
    }
	
    private void Update(){
		// Runs once, on the first frame rather than in Start.
		if(infoLoaded == false){
			LoadInfo();
		}

		if(animate && Singleton<GameDataManager>.Instance.PlayerStateData.Money != endCurrencyAmount ){
			// Adds a quarter of the claimed amount per second, and at least one per frame.
			// Claiming 400 at a 0.02 s frame gives 100 * 0.02 = 2 per frame, about four seconds in
			// all.
			int reward = (endCurrencyAmount-startingCurrencyAmount)/4;
			int step = Mathf.Max(1, (int) (reward * Time.deltaTime));

			Singleton<GameDataManager>.Instance.PlayerStateData.Money += step;
			totalReward -= step;

			if(Singleton<GameDataManager>.Instance.PlayerStateData.Money >= endCurrencyAmount){
				Singleton<GameDataManager>.Instance.PlayerStateData.Money = endCurrencyAmount;
				StopAnimation();

				// Waits two seconds on the final amount before leaving.
				this.Invoke("GoToOutTour", 2);

			}

			if(totalReward < 0){
				totalReward = 0;
			}

            RewardLabel.text = "" + totalReward;
		}

	
	}

	public void LoadInfo(){
		infoLoaded = true;

		if( Singleton<GameDataManager>.Instance.SingleplayerStateData.TourObjectivesManager.HasTourObjectives() ){
            List<TourObjective> objectives = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourObjectivesManager.TourObjectives;

			// Expects five objectives and at least five entries in each label, icon and checkbox
			// array.
			for(int i = 0; i < 5; i ++){				
				Names[i].text = objectives[i].LocalizedTitle.ToUpper() + " ";
				Rewards[i].text = objectives[i].TourObjectiveStaticData.CashReward.ToString();
				Checkboxes[i].State = objectives[i].Achieved;

				// Success marks are only applied while the claim button's parent is active.
				if(ClaimButton.transform.parent.gameObject.activeSelf){
					Checkboxes[i].SetSuccess(objectives[i].Achieved);
				}

				if(objectives[i].Achieved == true){
					totalReward += objectives[i].TourObjectiveStaticData.CashReward;
				}

				if(objectives[i].TourObjectiveStaticData.Category == PlayerObjectiveCategory.BONUS){
					// ANDs with the checkbox's current state, so it ends true only if it was true
					// before and every bonus objective is achieved.
					AllBonusesCheckbox.State = AllBonusesCheckbox.State && objectives[i].Achieved;

					if(ClaimButton.transform.parent.gameObject.activeSelf){
						AllBonusesCheckbox.SetSuccess(objectives[i].Achieved);
					}
				}else{
					Icons[i].spriteName = "" + objectives[i].TourObjectiveStaticData.ID;
				}
			}
		}else{
			for(int i = 0; i < 5; i ++){				
				Names[i].text = "NO NEW OBJECTIVE";
				Rewards[i].text = "$0";
				Checkboxes[i].State = false;
			}

			AllBonusesCheckbox.State = false;
		}

		if(totalReward <= 0){
			ClaimButtonLabel.text = Localization.instance.Get("ID_LEAVE");
		}else{
			ClaimButtonLabel.text = Localization.instance.Get("ID_CHALLENGES_CLAIM_BUTTON");
		}

        RewardLabel.text = "" +  totalReward;
	}

    public void ClaimObjectivesClicked()
    {
        startingCurrencyAmount = Singleton<GameDataManager>.Instance.PlayerStateData.Money;

		if(totalReward > 0) {
			AnimateCoin();
			ClaimButton.SetActive( false );
		}else{
			GoToOutTour();
		}
    }

	public void GoToOutTour(){

		// Undoes the animated increments, so money is back at its value from
		// ClaimObjectivesClicked before each objective is claimed and the data saved.
		Singleton<GameDataManager>.Instance.PlayerStateData.Money = startingCurrencyAmount;

		foreach(TourObjective objective in Singleton<GameDataManager>.Instance.SingleplayerStateData.TourObjectivesManager.TourObjectives){
			objective.Claim(true);
		} 
		Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();

		Singleton<NotificationManager>.Instance.ClearNotificationQueue();
		Globals.SCENE_TO_LOAD = "OutTour";
		SceneRedirector.LoadScene("Loading");
	}
	
	public void AnimateCoin()
	{
		endCurrencyAmount = Singleton<GameDataManager>.Instance.PlayerStateData.Money + totalReward;

		float animationLenght = 1.0f;

        if (transformTweens == null)
        {
		    transformTweens = new TweenTransform[10];
        }

		for(int i = 0; i < 10; i++)
		{
			GameObject go = Coins[i];
			TweenTransform tween = TweenTransform.Begin(go, animationLenght, this.CoinSprite.transform);
			tween.style = UITweener.Style.Loop;
			// Staggers the ten looping coins by a tenth of the animation length each: 0, 0.1, and
			// so on up to 0.9 seconds.
			tween.delay = i / 10f * animationLenght;
			tween.method = UITweener.Method.EaseIn;

            transformTweens[i] = tween;
		}

        animate = true;
	}

    public void StopAnimation()
    {
        if(transformTweens != null)
        {
            for (int i = 0; i < 10; i++)
            {
                // Switching to Once lets each coin finish its current run instead of looping
                // again.
                transformTweens[i].style = UITweener.Style.Once;
            }
        }

        animate = false;
    }

	public void RewardClicked()
	{
		StopAnimation();
		Singleton<NotificationManager>.Instance.FadeNotification();
		
		TeamOverviewPanel.Instance.ChallengesToggle.value = true;
    }
    
}
