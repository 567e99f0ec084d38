/*
 * Displays the end-of-tournament popup in one of three layouts: the player's rank and prize, an
 * expired notice, or a summary of the finished tournament's top three prizes. Each Show method
 * fades the panel in, switches on the containers for its layout and fills labels from its
 * arguments or from the stored old tournament. A prize passed to ShowRewardPopup is kept in
 * currentPrize until ButtonClicked adds it to the player's money, saves and erases the old
 * tournament info. The no-prize and expired layouts erase that info as soon as they are shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardPopupPanel : MonoBehaviour 
{
	public static RewardPopupPanel Instance;
	public UILabel RankLabel;
	public UILabel ScoreLabel;
	public UILabel CongratulationsLabel;
	public UILabel NoPrizeLabel;
	public UILabel TournamentNameLabel;
	public UISprite MiddlePrizeSprite;
	public UILabel MiddlePrizeLabel;
	public UILabel ExpiredLabel;
	public GameObject RankingContainer;
	public GameObject ExpiredContainer;
	public GameObject EndedContainer;
	public GameObject PrizesContainer;
	public UILabel FirstPrizeLabel;
	public UILabel SecondPrizeLabel;
	public UILabel ThirdPrizeLabel;
	public UILabel ButtonLabel;
	
	/// <summary>
	/// Prize waiting to be claimed; it is non-null only between a ShowRewardPopup call with a prize
	/// and the button press that pays it out.
	/// </summary>
	TournamentStaticData.PrizeReward currentPrize;
	
	void Start () 
	{
		Instance = this;
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	public void SetTournamentName(string name)	{ TournamentNameLabel.text = name; }
	
	public void SetRank(int rank)	{ RankLabel.text = "" + rank; }
	
	public void SetScore(int score)	{ ScoreLabel.text = "" + score; }
	
	public void ShowRewardPopup(TournamentStaticData.PrizeReward prize, int rank, int score, string tournamentName)
	{
		// Fades the panel's alpha to 1 over one second.
		TweenAlpha.Begin(this.gameObject, 1, 1);
		
		// NAVIGATION FLURRY LOG
		Singleton<FlurryDataHelper>.Instance.PanelVisited(34);
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("current_rank", ""+rank);
		parameters.Add("multi_score", ""+score);
		// The logged value is the FlurryDataHelper count for panel 34, read just after
		// PanelVisited(34) is called.
		parameters.Add("stages_played_till_first_time", ""+Singleton<FlurryDataHelper>.Instance.VisitedPanels[34]);
		FlurryPluginManager.LogEvent("end_of_tournament", parameters);
		// END FLURRY LOG
		
		SetTournamentName(tournamentName);
		SetRank(rank);
		SetScore(score);
		
		RankingContainer.SetActive(true);
		ExpiredContainer.SetActive(false);
		EndedContainer.SetActive(false);
		CongratulationsLabel.gameObject.SetActive(true);
		PrizesContainer.SetActive(false);
		
		if (prize != null)
		{
			currentPrize = prize;

			NoPrizeLabel.gameObject.SetActive(false);
			
			CongratulationsLabel.text = Localization.instance.Get("ID_REWARD_CONGRATULATIONS_PRIZE");
			MiddlePrizeSprite.gameObject.SetActive(true);
			MiddlePrizeLabel.text = ""+prize.RewardAmount;
			// Sprite name is built from the prize rank, e.g. rank 2 gives "reward_2A".
			MiddlePrizeSprite.spriteName = "reward_" + prize.Rank + "A";
			
			ButtonLabel.text = Localization.instance.Get("ID_CHALLENGES_CLAIM_BUTTON");
		} 
		else 
		{
			NoPrizeLabel.gameObject.SetActive(true);
			CongratulationsLabel.text = Localization.instance.Get("ID_REWARD_NO_PRIZE");
			MiddlePrizeSprite.gameObject.SetActive(false);
			
			ButtonLabel.text = Localization.instance.Get("ID_QTE_FEEDBACK_OK");
			
			// There is nothing to claim, so the old tournament info is cleared here instead of in
			// ButtonClicked.
			Singleton<GameDataManager>.Instance.MultiplayerStateData.EraseOldTournamentInfo();
		}
	}
	
	public void ShowExpiredPopup()
	{
		TweenAlpha.Begin(this.gameObject, 1, 1);
		
		RankingContainer.SetActive(false);
		ExpiredContainer.SetActive(true);
		EndedContainer.SetActive(false);
		
		MiddlePrizeSprite.gameObject.SetActive(false);
		CongratulationsLabel.gameObject.SetActive(true);
		NoPrizeLabel.gameObject.SetActive(true);
		
		PrizesContainer.SetActive(false);
		
		SetTournamentName(Singleton<GameDataManager>.Instance.MultiplayerStateData.OldTournament.Name);
		NoPrizeLabel.text = Localization.instance.Get("ID_REWARD_CONNECT_FASTER");
		
		ButtonLabel.text = Localization.instance.Get("ID_QTE_FEEDBACK_OK");
		
		Singleton<GameDataManager>.Instance.MultiplayerStateData.EraseOldTournamentInfo();
	}
	
	public void ShowEndedPopup()
	{
		TweenAlpha.Begin(this.gameObject, 1, 1);
		
		RankingContainer.SetActive(false);
		ExpiredContainer.SetActive(false);
		EndedContainer.SetActive(true);
		
		MiddlePrizeSprite.gameObject.SetActive(false);
		CongratulationsLabel.gameObject.SetActive(false);
		NoPrizeLabel.gameObject.SetActive(false);
		
		PrizesContainer.SetActive(true);
		
		SetTournamentName(Singleton<GameDataManager>.Instance.MultiplayerStateData.OldTournament.Name);
		// Needs the old tournament to hold at least three prizes; indexes 0 to 2 fill the first,
		// second and third place labels.
		FirstPrizeLabel.text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.OldTournament.Prizes[0].RewardAmount;
		SecondPrizeLabel.text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.OldTournament.Prizes[1].RewardAmount;
		ThirdPrizeLabel.text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.OldTournament.Prizes[2].RewardAmount;
		
		ButtonLabel.text = Localization.instance.Get("ID_QTE_FEEDBACK_OK");
	}
	
	public void ButtonClicked()
	{
		// Hides the popup at once by zeroing the panel alpha rather than tweening it.
		GetComponent<UIPanel>().alpha = 0;
		if(currentPrize != null)
		{
			Singleton<GameDataManager>.Instance.PlayerStateData.Money += currentPrize.RewardAmount;
			// Cleared before saving so a second press cannot add the same prize twice.
			currentPrize = null;
			Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
			
			Singleton<GameDataManager>.Instance.MultiplayerStateData.EraseOldTournamentInfo();
		}
	}
}
