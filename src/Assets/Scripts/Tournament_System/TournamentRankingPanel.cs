/*
 * Shows one window of tournament leaderboard rows, at most 100 at a time, along with the user's
 * own row. It pages through the full ranking by asking BelviniaManager for new windows as the list
 * scrolls near either end. Update runs every frame: it toggles the Top button, reloads when
 * UpdateTournament is set, shifts the window by half its size at the scroll thresholds, applies
 * results that arrived early, and refreshes the labels. LoadRankings lets only one request be
 * pending at a time through the processing flag. Its callback uses the previous window bounds to
 * re-centre on the row the user was looking at.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TournamentRankingPanel : MonoBehaviour, ConfirmationPopupDelegate
{
	#region Constants

	/// <summary>
	/// Size of each requested window; half of it, 50, is the step for every scroll shift.
	/// </summary>
	private const int numberOfScores = 100;

	#endregion

	/// <summary>
	/// Set in Start and cleared in OnDestroy, so it is only non-null while a panel exists.
	/// </summary>
	public static TournamentRankingPanel Instance;

	public RankingList Ranking;
	public RankingCell UserRankingCell;
	public UILabel TournamentLabel;
	public UILabel TimeLeftLabel;
	public GameObject TopButton;
	
	/// <summary>
	/// Set from outside; Update resets the window to 0–100 and reloads once no request is pending,
	/// then clears it.
	/// </summary>
	public bool UpdateTournament = false;
	
	/// <summary>
	/// True from the start of a leaderboard request until its callback runs, or until
	/// popupDismissedWithConfirmation clears it. LoadRankings does nothing while it is set.
	/// </summary>
	private bool processing = false;
	
	/// <summary>
	/// Holds scores that arrived before Ranking had created its cells; Update hands them over once
	/// CellsCreated is true, then clears this field.
	/// </summary>
	private List<BelviniaLeaderboardValue> leaderboard;
	
	/// <summary>
	/// The window requested is [startingPos, endingPos]. The previous pair keeps the window from
	/// before the last shift so the callback can scroll back to the same row.
	/// </summary>
	private int startingPos = 0;
	private int endingPos = numberOfScores;
	private int previousStartingPos = 0;
	private int previousEndingPos = numberOfScores;
	
	/// <summary>
	/// Direction of the last shift; the callback re-centres on previousStartingPos when true and on
	/// previousEndingPos when false.
	/// </summary>
	private bool scrollingUp = false;

	/// <summary>
	/// Set by TopButtonClicked so that the next loaded window scrolls to the user's own rank.
	/// </summary>
	private bool centerOnPlayer = false;

	void Start ()
	{
		Instance = this;

		UpdateAll();
	}
	
	void OnDestroy()
	{
		Instance = null;
	}

	/// <summary>
	/// The Top button is shown only when the user's rank is known and no greater than the
	/// tournament's ScoreCount. The scroll position of Ranking is compared with fixed thresholds:
	/// above 9700 is treated as the bottom and below 200 as the top.
	/// </summary>
	public void Update()
	{
		//Check if the client can go back to player's rank and show or not the "Top" Button
		if(Singleton<BelviniaManager>.Instance.UserTournamentRank != null && 
			Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament != null && 
			Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.ScoreCount >= 0 &&
			Singleton<BelviniaManager>.Instance.UserTournamentRank.Rank <= Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.ScoreCount)
		{
			TopButton.SetActive(true);
		}
		else
		{
			TopButton.SetActive(false);
		}
	
		//Fresh the tournament if the new mode has been played
		if(UpdateTournament && !processing)
		{
			startingPos = 0;
			endingPos = numberOfScores;
			scrollingUp = false;
			
			UpdateAll();
			
			UpdateTournament = false;
		}	
	
		//Check if the player is getting all the way down
		if(Ranking.transform.localPosition.y > 9700)
		{
			// Shifts forward by 50 unless the window already ends at ScoreCount. For example,
			// 0–100 becomes 50–150 with previousEndingPos 100, and the callback then centres on
			// row 100-50=50.
			if(Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament != null && endingPos != Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.ScoreCount && !processing)
			{
				scrollingUp = false;
				
				previousStartingPos = startingPos;
				previousEndingPos = endingPos;
				
				startingPos += numberOfScores / 2;
				endingPos += numberOfScores / 2;
				
				LoadRankings();
			}
		}
		else if(Ranking.transform.localPosition.y < 200)
		{
			// Shifts back by 50, clamped at 0, and keeps the width at 100. For example, 50–150
			// becomes 0–100 with previousStartingPos 50, and the callback centres on row 50-0=50.
			if(startingPos > 0 && !processing)
			{
				previousStartingPos = startingPos;
				previousEndingPos = endingPos;
				
				scrollingUp = true;
				
				startingPos -= numberOfScores / 2;
				if(startingPos < 0)
				{
					startingPos = 0;
				}
				endingPos = startingPos + numberOfScores;
				
				LoadRankings();
			}
		}
		
		// Applies scores that arrived before the cells existed.
		if(leaderboard != null && Ranking.CellsCreated)
		{
			Ranking.LoadTournamentRanking(leaderboard);		
			
			leaderboard = null;
		}
		
		if(Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament != null)
		{
			TimeLeftLabel.text = Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentTimeLeft();
		
			TournamentLabel.text = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.Name;
		}
	}

	/// <summary>
	/// Requests the current window and, separately, the user's own score. The user row is filled
	/// only when exactly one score comes back.
	/// </summary>
	public void UpdateAll()
	{
		LoadRankings();
		
		UserRankingCell.SetColor(Color.blue);
		
		Singleton<BelviniaManager>.Instance.GetUserTournamentScore((scores) => {
			if(scores.Count == 1)
			{
				// Uses the Facebook user name unless the returned score carries its own non-empty
				// name.
				string name = Singleton<BelviniaManager>.Instance.User.FBUser.Name;
				if(!string.IsNullOrEmpty(scores[0].Name))
				{
					name = "" + scores[0].Name;
				}
			
				UserRankingCell.SetTournamentScore(Convert.ToInt32(scores[0].Rank), name, Convert.ToInt32(scores[0].Score), scores[0].TeamValue, (Nationality)scores[0].NationalityId);
			}}, true);
	}
	
	/// <summary>
	/// Clamps the window to the tournament's ScoreCount before requesting it. For example, with
	/// ScoreCount 130, a window of 50–150 becomes 30–130. With fewer than 100 scores the start
	/// drops below zero and is then clamped to 0.
	/// </summary>
	public void LoadRankings()
	{
		if(processing)
		{
			return;
		}
		
		processing = true;

		if(Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament != null && endingPos > Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.ScoreCount)
		{
			endingPos = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentTournament.ScoreCount;
			startingPos = endingPos - numberOfScores;
		}
		if(startingPos < 0)
		{
			startingPos = 0;
		}

		Singleton<BelviniaManager>.Instance.GetTournamentLeaderboard((scores) =>
		{		
			if(Ranking.CellsCreated)
			{
				Ranking.LoadTournamentRanking(scores);
				
				TimeLeftLabel.text = Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentTimeLeft();

				if (centerOnPlayer == true) {
					centerOnPlayer = false;

					// Ranks start at 1, so the row index is rank minus start minus 1; rank 75 in a
					// window starting at 25 gives row 49.
					int value = (int)Singleton<BelviniaManager>.Instance.UserTournamentRank.Rank - startingPos - 1;
					
					Ranking.CenterOn(value);
				}

				else if(startingPos == 0 && !scrollingUp)
				{
					//Keep default position
				}
				else
				{
					// After a downward shift, the row that ended the old window is kept in view;
					// after an upward shift, the row that started it.
					if(!scrollingUp)
					{
						int value = previousEndingPos - startingPos;
						Ranking.CenterOn(value);
					}
					else
					{
						int value = previousStartingPos - startingPos;
						Ranking.CenterOn(value);
					}
				}
			}
			else
			{
				// The cells are not created yet, so Update applies these scores later.
				leaderboard = scores;
			}

			// Cleared only after the result has been applied or stored, which allows the next
			// request.
			processing = false;
		}, startingPos, endingPos);
	}
	
	//Popup callback called when creating new tournament
	public void popupDismissedWithConfirmation(bool confirmed)
	{
		// Dismissing the popup also clears the pending-request flag, whatever the answer.
		processing = false;
	}
	
	public void TopButtonClicked()
	{
		if(Singleton<BelviniaManager>.Instance.UserTournamentRank != null)
		{
			centerOnPlayer = true;

			scrollingUp = false;
		
			// Centres a 100-row window on the user's rank; rank 300 gives 250–350. For a small
			// rank such as 10 the start is -40, and LoadRankings clamps it to 0.
			startingPos = (int)Singleton<BelviniaManager>.Instance.UserTournamentRank.Rank - (numberOfScores / 2);
			previousStartingPos = startingPos;
			endingPos = startingPos + numberOfScores;
			previousEndingPos = endingPos;
			
			LoadRankings();
		}
	}
}
