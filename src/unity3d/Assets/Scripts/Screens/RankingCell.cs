/*
 * Fills one leaderboard row with rank, name, score, team value, flag and prize medal, and tints
 * its containers; SetTournamentScore writes the text and then calls SetPrize to pick the medal
 * from the current tournament's prize bands.
 */
using System;
using UnityEngine;

public class RankingCell : MonoBehaviour
{
	public UILabel							Rank;
	public UILabel							Rider;
	public UILabel							TimeLabel;
	public UILabel							Gap;

	public UISprite							FlagSprite;
	public UISprite							TeamJerseySprite;
	public UITexture						PlayerPicture;
    public UISprite							PrizeSprite;

	public UILabel							TournamentTeamValueLabel;

	public UIWidget							CountryContainer;
	public UIWidget							GapContainer;
	public UIWidget							RankContainer;
	public UIWidget							RiderContainer;	
	public UIWidget							TeamContainer;
	public UIWidget							TimeContainer;
	public UIWidget							TournamentTeamValueContainer;
	
	/// <summary>
	/// The country, team and team-value containers are optional and skipped when unassigned; the
	/// gap, rank, rider and time containers must be assigned.
	/// </summary>
	public void SetColor(Color thisColor)
	{
		if (CountryContainer != null)
		{
			CountryContainer.color = thisColor;
		}

		GapContainer.color = thisColor;
		RankContainer.color = thisColor;
		RiderContainer.color = thisColor;

		if (TeamContainer != null)
		{
			TeamContainer.color = thisColor;
		}

		TimeContainer.color = thisColor;

		if (TournamentTeamValueContainer != null)
		{
			TournamentTeamValueContainer.color = thisColor;
		}
	}

    public void SetTournamentScore(int rank, string userName, int score, float teamValue, Nationality teamCountry)
	{
		Rank.text = String.Empty + rank;
		Rider.text = userName;
		TimeLabel.text = String.Empty + score;

		if (TournamentTeamValueLabel != null)
		{
			// One decimal place is shown, so 12.36 displays as 12.4.
			TournamentTeamValueLabel.text = teamValue.ToString("0.0");
		}

		if (FlagSprite != null)
		{
			FlagSprite.gameObject.SetActive(true);
			// The flag sprite name is the nationality's numeric enum value as text.
			FlagSprite.spriteName = ((int)teamCountry).ToString();
		}

        SetPrize(rank);
	}

    public void SetPrize(int rank)
    {
        if (Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament != null)
        {
            // The sprite is cleared first so a rank outside every band shows no medal; with no
            // current tournament, the sprite is left as it was.
            PrizeSprite.spriteName = String.Empty;

		    foreach (var reward in Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Prizes)
		    {
			    // Bands are inclusive, and a later matching band overwrites an earlier one; for
			    // example, rank 5 in a band of 4 to 10 with Rank 2 shows silver.
			    if (rank >= reward.HigherRank && rank <= reward.LowerRank)
			    {
                    switch (reward.Rank)
				    {
					    case 1:
							PrizeSprite.spriteName = "gold";
						    break;
					    case 2:
						    PrizeSprite.spriteName = "silver";
						    break;
					    case 3:
							PrizeSprite.spriteName = "bronze";
						    break;
					    default:
						    break;
				    }
            	}
		    }
        }
    }
}
