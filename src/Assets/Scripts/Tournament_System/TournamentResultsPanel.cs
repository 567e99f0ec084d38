/*
 * Shows the rewards earned in a finished tournament game for four categories: yellow, green, polka
 * and white. Start fills each row with the best rank from StatisticsHelper and the reward pool
 * from the difficulty of the tournament just played. It then computes the percent and the points
 * for each row, posts the combined tournament score, and starts the count-up animation.
 * UpdatePercentsAndPoints must run before UpdateTotalScore, because the total is read back from
 * the text of the earned-point labels. The iTween callbacks named in StartAnimation rewrite the
 * labels from 0 up to the computed values. OkButtonClicked clears the played tournament and loads
 * the Loading scene.
 */
using UnityEngine;
using System;
using System.Collections;

public class TournamentResultsPanel : MonoBehaviour
{
	public UILabel[] HighestRankLabels;
	public UILabel[] PoolPointsLabels;
	public UILabel[] EarnedPointsLabels;
	public UILabel[] PercentLabels;
	public GameObject[] Arrows;
	public UILabel TotalPointsLabel;

	/// <summary>
	/// Index 0 is yellow, 1 green, 2 polka and 3 white, the same order as every label array.
	/// </summary>
	private int[] percentsReached = new int[4];
	private int[] pointsEarned = new int[4];
	
	private int totalScore = 0;

	void Start ()
	{
		HighestRankLabels[0].text = "" + StatisticsHelper.Instance.HighestYellowRank;
		HighestRankLabels[1].text = "" + StatisticsHelper.Instance.HighestGreenRank;
		HighestRankLabels[2].text = "" + StatisticsHelper.Instance.HighestPolkaRank;
		// A white rank of 0 is shown as "-", and UpdatePercentsAndPoints treats it as no reward.
		if(StatisticsHelper.Instance.HighestWhiteRank > 0)
		{
			HighestRankLabels[3].text = "" + StatisticsHelper.Instance.HighestWhiteRank;
		}
		else
		{
			HighestRankLabels[3].text = "-";
		}
		
		PoolPointsLabels[0].text = "" + GameDataManager.Instance.MultiplayerStateData.TournamentPlayed.CurrentDifficulty.YellowReward;
		PoolPointsLabels[1].text = "" + GameDataManager.Instance.MultiplayerStateData.TournamentPlayed.CurrentDifficulty.GreenReward;
		PoolPointsLabels[2].text = "" + GameDataManager.Instance.MultiplayerStateData.TournamentPlayed.CurrentDifficulty.PolkaReward;
		PoolPointsLabels[3].text = "" + GameDataManager.Instance.MultiplayerStateData.TournamentPlayed.CurrentDifficulty.WhiteReward;
		
		UpdatePercentsAndPoints();
		UpdateTotalScore();
		
		StartAnimation();
	}
	
	/// <summary>
	/// All four arrows scale to 1 with a bounce over 2 s. A single hashtable drives the four row
	/// counters, changing only the target value and the callback name between calls. Each counter
	/// runs linearly from 0 over 2 s.
	/// </summary>
	public void StartAnimation()
	{
		Hashtable parametersArrow = new Hashtable();
		parametersArrow.Add ("scale", new Vector3 (1, 1, 1));
		parametersArrow.Add ("time", 2);
		parametersArrow.Add ("easetype", "easeOutBounce");
		iTween.ScaleTo(Arrows[0], parametersArrow);
		iTween.ScaleTo(Arrows[1], parametersArrow);
		iTween.ScaleTo(Arrows[2], parametersArrow);
		iTween.ScaleTo(Arrows[3], parametersArrow);
		
		Hashtable parametersYellow = new Hashtable();
		parametersYellow.Add("from", 0);
		parametersYellow.Add("to", pointsEarned[0]);
		parametersYellow.Add("easetype", "linear");
		parametersYellow.Add ("onupdatetarget", gameObject);
		parametersYellow.Add ("onupdate", "UpdateYellowLabel");
		parametersYellow.Add ("time", 2);
		iTween.ValueTo(gameObject, parametersYellow);
		parametersYellow["onupdate"] = "UpdateGreenLabel";
		parametersYellow["to"] = pointsEarned[1];
		iTween.ValueTo(gameObject, parametersYellow);
		parametersYellow["onupdate"] = "UpdatePolkaLabel";
		parametersYellow["to"] = pointsEarned[2];
		iTween.ValueTo(gameObject, parametersYellow);
		parametersYellow["onupdate"] = "UpdateWhiteLabel";
		parametersYellow["to"] = pointsEarned[3];
		iTween.ValueTo(gameObject, parametersYellow);
		
		
		// The total starts counting after a 2 s delay, once the four row counters have finished
		// their 2 s runs.
		Hashtable parameters = new Hashtable();
		parameters.Add("from", 0);
		parameters.Add("to", totalScore);
		parameters.Add("easetype", "easeOutQuart");
		parameters.Add ("onupdatetarget", gameObject);
		parameters.Add ("onupdate", "UpdateTotalScoreLabel");
		parameters.Add ("time", 2);
		parameters.Add ("delay", 2);
		
		iTween.ValueTo(gameObject, parameters);
	}
	
	/// <summary>
	/// iTween passes the current value as a double; the cast truncates it, so the label shows whole
	/// points.
	/// </summary>
	public void UpdateYellowLabel(double thisText)
	{
		EarnedPointsLabels[0].text = "" + (int)thisText;
	}
	
	public void UpdateGreenLabel(double thisText)
	{
		EarnedPointsLabels[1].text = "" + (int)thisText;
	}
	
	public void UpdatePolkaLabel(double thisText)
	{
		EarnedPointsLabels[2].text = "" + (int)thisText;
	}
	
	public void UpdateWhiteLabel(double thisText)
	{
		EarnedPointsLabels[3].text = "" + (int)thisText;
	}
	
	public void UpdateTotalScoreLabel(double thisText)
	{
		TotalPointsLabel.text = "" + (int)thisText;
	}

	/// <summary>
	/// A best rank r selects the award percent at index r-1 of that category's array. Ranks past
	/// the end of the array earn 0. Points are reward × percent / 100 in integer arithmetic, so a
	/// reward of 1000 at 25% gives 250, and 30 at 15% gives 450/100=4.
	/// </summary>
	public void UpdatePercentsAndPoints()
	{
		if(StatisticsHelper.Instance.HighestYellowRank <= StatisticsHelper.Instance.YellowAwards.Length)
		{
			percentsReached[0] = StatisticsHelper.Instance.YellowAwards[StatisticsHelper.Instance.HighestYellowRank - 1];
			pointsEarned[0] = GameDataManager.Instance.MultiplayerStateData.TournamentPlayed.CurrentDifficulty.YellowReward * StatisticsHelper.Instance.YellowAwards[StatisticsHelper.Instance.HighestYellowRank - 1] / 100;
		}
		else
		{
			percentsReached[0] = 0;
			pointsEarned[0] = 0;
		}
		PercentLabels[0].text = "" + percentsReached[0] + "%";
		EarnedPointsLabels[0].text = "" + pointsEarned[0];
		
		if(StatisticsHelper.Instance.HighestGreenRank <= StatisticsHelper.Instance.GreenAwards.Length)
		{
			percentsReached[1] = StatisticsHelper.Instance.GreenAwards[StatisticsHelper.Instance.HighestGreenRank - 1];
			pointsEarned[1] = GameDataManager.Instance.MultiplayerStateData.TournamentPlayed.CurrentDifficulty.GreenReward * StatisticsHelper.Instance.GreenAwards[StatisticsHelper.Instance.HighestGreenRank - 1] / 100;
		}
		else
		{
			percentsReached[1] = 0;
			pointsEarned[1] = 0;
		}
		PercentLabels[1].text = "" + percentsReached[1] + "%";
		EarnedPointsLabels[1].text = "" + pointsEarned[1];
		
		if(StatisticsHelper.Instance.HighestPolkaRank <= StatisticsHelper.Instance.PolkaAwards.Length)
		{
			percentsReached[2] = StatisticsHelper.Instance.PolkaAwards[StatisticsHelper.Instance.HighestPolkaRank - 1];
			pointsEarned[2] = GameDataManager.Instance.MultiplayerStateData.TournamentPlayed.CurrentDifficulty.PolkaReward * StatisticsHelper.Instance.PolkaAwards[StatisticsHelper.Instance.HighestPolkaRank - 1] / 100;
		}
		else
		{
			percentsReached[2] = 0;
			pointsEarned[2] = 0;
		}
		PercentLabels[2].text = "" + percentsReached[2] + "%";
		EarnedPointsLabels[2].text = "" + pointsEarned[2];
		
		// Only the white category checks for a rank of 0 explicitly before indexing its awards.
		if(StatisticsHelper.Instance.HighestWhiteRank == 0)
		{
			percentsReached[3] = 0;
			pointsEarned[3] = 0;
		}
		else if(StatisticsHelper.Instance.HighestWhiteRank <= StatisticsHelper.Instance.WhiteAwards.Length)
		{
			percentsReached[3] = StatisticsHelper.Instance.WhiteAwards[StatisticsHelper.Instance.HighestWhiteRank - 1];
			pointsEarned[3] = GameDataManager.Instance.MultiplayerStateData.TournamentPlayed.CurrentDifficulty.WhiteReward * StatisticsHelper.Instance.WhiteAwards[StatisticsHelper.Instance.HighestWhiteRank - 1] / 100;
		}
		else
		{
			percentsReached[3] = 0;
			pointsEarned[3] = 0;
		}
		PercentLabels[3].text = "" + percentsReached[3] + "%";
		EarnedPointsLabels[3].text = "" + pointsEarned[3];
	}
	
	/// <summary>
	/// Sums the earned points by parsing the label texts, so these must still hold plain integers
	/// at this point.
	/// </summary>
	public void UpdateTotalScore()
	{
		totalScore = 0;
		
		for(int i = 0; i < EarnedPointsLabels.Length; ++i)
		{
			totalScore += Convert.ToInt32(EarnedPointsLabels[i].text);
		}
		
		// Reset to 0 so that the animation counts up to totalScore.
		TotalPointsLabel.text = "0";
		
		//Add discarded tournament score in meantime
		int scoreToSend = totalScore;
		// Adds any score whose earlier post failed and was saved under "UnsentTournamentScore".
		string discardedScored = SaveHelper.LoadData("UnsentTournamentScore");
		if(!string.IsNullOrEmpty(discardedScored))
		{
			scoreToSend += Convert.ToInt32(discardedScored);
		}
		// The value saved on failure leaves out the user's existing server score, so a later retry
		// adds only new points. For example, 300 earned plus 100 unsent with 1000 on the server
		// posts 1400, and saves 400 if the post fails.
		int unsentScore = scoreToSend;
		
		//Send score to show tournament status
		if(Singleton<BelviniaManager>.Instance.UserTournamentRank != null)
		{
			scoreToSend += (int)Singleton<BelviniaManager>.Instance.UserTournamentRank.Score;
		}
		Singleton<BelviniaManager>.Instance.PostTournamentScore(scoreToSend, 
			() => {
				// On success the saved backlog is deleted and a fresh score count is requested.
				SaveHelper.DeleteData("UnsentTournamentScore");

				//Forcing update of tournament score
				Singleton<BelviniaManager>.Instance.GetTournamentLeaderboardScoreCount(null, null);
			},
			(error) => {
				SaveHelper.SaveData("UnsentTournamentScore", unsentScore.ToString());
			});

		// Cleared as soon as the post has been issued, without waiting for either callback.
		Singleton<BelviniaManager>.Instance.UserTournamentRank = null;
	}
	
	/// <summary>
	/// Unpauses gameplay first if it is paused, then clears TournamentPlayed before leaving the
	/// scene.
	/// </summary>
	public void OkButtonClicked()
	{
		if (GameplayController.Instance != null && GameplayController.Instance.IsPaused())
		{
			GameplayController.Instance.Pause(false);
		}
		
		GameDataManager.Instance.MultiplayerStateData.TournamentPlayed = null;
		SceneRedirector.LoadScene("Loading");
	}
}
