/*
 * Shows the current tournament's name, time left and participation, the player's rank and score,
 * and the three prize tiers. An instance with DisplayPlayButton set shows a play button instead of
 * the rank and never registers as Instance; the other kind registers and fetches the rank in
 * Start. Update polls the tournament state every frame for name, time left and participation.
 * Setting UpdateTournament makes the next frame fetch rank and prizes again once.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardsPanel : MonoBehaviour 
{
	public static RewardsPanel Instance;
	
	public UILabel TournamentNameLabel;
	public UILabel TimeLeftLabel;
	public UILabel RankLabel;
	public UILabel ScoreLabel;
	public UILabel ParticipationLabel;
	public UILabel RankPrize1;
	public UILabel RankPrize2;
	public UILabel RankPrize3;
	public UILabel RewardPrize1;
	public UILabel RewardPrize2;
	public UILabel RewardPrize3;
	
	public GameObject PlayButton;
	public GameObject RankContainer;
	
	/// <summary>
	/// Set in the inspector; Start uses it to pick the play-button layout over the rank layout.
	/// </summary>
	public bool DisplayPlayButton;
	
	/// <summary>
	/// Set from outside to request one refresh of rank and prizes on the next Update; it is reset
	/// after use.
	/// </summary>
	public bool UpdateTournament;
	
	void Start () 
	{
		if(DisplayPlayButton)
		{
			RankContainer.SetActive(false);
			PlayButton.SetActive(true);
		}
		else
		{
			Instance = this;
			UpdateRank();
		}
		UpdatePrize();
	}
	
	void Update()
	{
		if(UpdateTournament)
		{
			UpdateRank();
			UpdatePrize();
			UpdateTournament = false;
		}
		
		if(Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament != null)
		{
			TournamentNameLabel.text = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Name;
			TimeLeftLabel.text = Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentTimeLeft();
		}
		
		if(Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationInitialized)
		{
			// Participation is shown only once the state reports it initialized, so a value
			// requested by UpdateRank appears here on a later frame.
			ParticipationLabel.text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation;
		}	
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	public void UpdateRank()
	{
		// Let's get the current rank
		Singleton<BelviniaManager>.Instance.GetUserTournamentScore(
			delegate(List<BelviniaLeaderboardValue> scores)
			{
				// Exactly one entry means the player's own score came back; zero or several
				// entries show "-" in both labels.
				if(scores.Count == 1)
				{
					RankLabel.text = "" + scores[0].Rank;
					ScoreLabel.text = "" + scores[0].Score;
				}
				else
				{
					RankLabel.text = "-";
					ScoreLabel.text = "-";
				}
			}
			
			, true);
                                                        
        if (Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationInitialized)
        {
            ParticipationLabel.text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation;
        }
        else
        {
            // Requests participation with no callback; Update shows the value once
            // ParticipationInitialized becomes true.
            Singleton<BelviniaManager>.Instance.GetParticipation(null);
		}
	}
	
	public void UpdatePrize()
	{
		if(Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament != null)
		{
			// Each tier reads as the localized rank word followed by HigherRank-LowerRank, e.g.
			// bounds 4 and 10 give "4-10". Needs at least three prizes.
			RankPrize1.text = Localization.instance.Get("ID_RANKINGS_RANK") + " " + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Prizes[0].HigherRank + "-" + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Prizes[0].LowerRank;
			RankPrize2.text = Localization.instance.Get("ID_RANKINGS_RANK") + " " + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Prizes[1].HigherRank + "-" + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Prizes[1].LowerRank;
			RankPrize3.text = Localization.instance.Get("ID_RANKINGS_RANK") + " " + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Prizes[2].HigherRank + "-" + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Prizes[2].LowerRank;
			
			RewardPrize1.text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Prizes[0].RewardAmount;
			RewardPrize2.text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Prizes[1].RewardAmount;
			RewardPrize3.text = string.Empty + Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Prizes[2].RewardAmount;
		}
	}
}
