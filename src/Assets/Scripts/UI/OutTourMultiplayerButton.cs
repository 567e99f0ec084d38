/*
 * Shows the current multiplayer tournament on a button: its name, the days, hours and minutes
 * left, and the rank range and prize of up to three prize tiers. UpdateButtonState fills these
 * labels in Start, on Reset and every sixty seconds from Update. When no tournament is set, it
 * falls back to fixed placeholders. Whether the button is visible depends on tutorial progress
 * stored in the player state.
 */
using System;

using UnityEngine;


public class OutTourMultiplayerButton : MonoBehaviour
{
    
	// Cached references to UI elements
	public UILabel TitleLabel;
	public UILabel DaysLeftLabel;

	public UILabel PrizesRankLabel1;
	public UILabel PrizesPrizeLabel1;

    public UILabel PrizesRankLabel2;
    public UILabel PrizesPrizeLabel2;


    public UILabel PrizesRankLabel3;
    public UILabel PrizesPrizeLabel3;
	
    public GameObject PrizesParent;
    public GameObject ComingSoonInsteadOfPrizes;

    /// <summary>
    /// Seconds until the next label refresh; Update sets it back to 60 after each refresh.
    /// </summary>
    private float updateTimer = 60.0f;

    private bool outTourTutorialFinishedBefore = true;

    // Use this for initialization
    private void Start()
    {
        this.UpdateButtonState();
        // Read once at start. If the out-tour tutorial was not finished by then, Update hides the
        // button on its next frame, even if the challenges check below shows it.
        outTourTutorialFinishedBefore = Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourFinished;

        if(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished == true){
            this.gameObject.SetActive(true);
        }else{
            this.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        this.updateTimer -= Time.deltaTime;
        if (this.updateTimer <= 0.0f)
        {
            this.updateTimer = 60.0f;
            this.UpdateButtonState();
        }

        if(outTourTutorialFinishedBefore == false){
            this.gameObject.SetActive(false);
        }
    }

    public void Reset()
    {
        this.UpdateButtonState();
    }
    
    private void UpdateButtonState()
    {
        GameDataManager gdm = Singleton<GameDataManager>.Instance;
        if (gdm.MultiplayerStateData.CurrentTournament != null)
        {
            this.TitleLabel.text = gdm.MultiplayerStateData.CurrentTournament.Name;
            // Counts down from the local clock; the label uses only the Days, Hours and Minutes
            // parts, so seconds are dropped.
            TimeSpan duration = gdm.MultiplayerStateData.CurrentTournament.EndTime - DateTime.Now;
            this.DaysLeftLabel.text = duration.Days + "d " + duration.Hours + "h " + duration.Minutes + "min";

            PrizesParent.SetActive(true);
            ComingSoonInsteadOfPrizes.SetActive(false);

            for (int i = 0; i < gdm.MultiplayerStateData.CurrentTournament.Prizes.Length; i++)
            {
                TournamentStaticData.PrizeReward prize = gdm.MultiplayerStateData.CurrentTournament.Prizes[i];

                int minPlace = prize.HigherRank;
                int maxPlace = prize.LowerRank;
                // The suffix follows only the last digit of the lower rank: ranks 1 to 3 give
                // "1-3rd", and ranks 4 to 10 give "4-10th".
                int remainder = maxPlace % 10;
                string postfix = "th";
                switch (remainder)
                {
                case 1:
                    postfix = "st";
                    break;
                case 2:
                    postfix = "nd";
                    break;
                case 3:
                    postfix = "rd";
                    break;
                default:
                    postfix = "th";
                    break;
                }

                string rank = minPlace.ToString() + "-" + maxPlace.ToString() + postfix;
                // This custom format groups digits in threes separated by spaces, so 1500000
                // becomes "1 500 000".
                string prizereward = prize.RewardAmount.ToString("### ### ###");

                // Only the first three prizes have labels; any later entries are formatted but not
                // shown.
                if (i == 0)
                {
                    this.PrizesRankLabel1.text = rank;
                    this.PrizesPrizeLabel1.text = prizereward;
                }
                else if (i == 1)
                {
                    this.PrizesRankLabel2.text = rank;
                    this.PrizesPrizeLabel2.text = prizereward;
                }
                else if (i == 2)
                {
                    this.PrizesRankLabel3.text = rank;
                    this.PrizesPrizeLabel3.text = prizereward;
                }

            }
        }
        else
        {
            this.TitleLabel.text = Localization.Localize("ID_NO_TOURNAMENTS");
            this.DaysLeftLabel.text = "0d 0h 0min";
            
            PrizesParent.SetActive(true);
            ComingSoonInsteadOfPrizes.SetActive(false);

            PrizesRankLabel1.text = "1st";
            PrizesPrizeLabel1.text = "0";

            PrizesRankLabel2.text = "2nd";
            PrizesPrizeLabel2.text = "0";
            
            PrizesRankLabel3.text = "3rd";
            PrizesPrizeLabel3.text = "0";

        }
    }
	
}
