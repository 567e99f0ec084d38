/*
 * Shows the matchmaking view of a tournament: a difficulty badge, reward points, a ranking list
 * and a countdown. Callers set Leaderboard and Difficulty, or call SetDifficulty. Update waits
 * until both are present and the ranking list has built its cells, then loads the list once.
 * Clearing Leaderboard makes that load happen once per assignment, and a new list triggers another
 * load. The time-left label is refreshed every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class TournamentMatchmakingPanel : MonoBehaviour, ConfirmationPopupDelegate
{
    public RankingList Ranking;
    public UILabel TournamentNameLabel;
    public UILabel TimeLeftLabel;
    public UISprite DifficultySprite;
    public UILabel DifficultyLabel;
    public UILabel PointsLabel;

    public List<BelviniaLeaderboardValue> Leaderboard;
    public TournamentStaticData.MatchMakingDifficulty Difficulty;

    public void Update()
    {
        // Loading waits for Ranking.CellsCreated, because rows can only be filled once the cells
        // exist.
        if (this.Leaderboard != null && Difficulty != null && Ranking.CellsCreated)
        {
            LoadRankings(this.Leaderboard, Difficulty);
            Leaderboard = null;
            TournamentNameLabel.text = GameDataManager.Instance.MultiplayerStateData.TournamentPlayed.Name;
        }
        TimeLeftLabel.text = GameDataManager.Instance.MultiplayerStateData.TournamentTimeLeft();
    }

    public void LoadRankings(List<BelviniaLeaderboardValue> list, TournamentStaticData.MatchMakingDifficulty difficulty)
    {
        // The points label shows the chosen difficulty's BaseReward. Adding it to an empty string
        // turns the number into text.
        PointsLabel.text = string.Empty + difficulty.BaseReward;
        Ranking.LoadMatchmakingRanking(list);
    }

    public void SetDifficulty(TournamentStaticData.MatchMakingDifficulty difficulty)
    {
        Difficulty = difficulty;
        // Rank 1 maps to hard and 2 to medium. Every other rank, such as 0 or 5, falls through to
        // easy.
        switch (Difficulty.Rank)
        {
            case 1:
                DifficultySprite.spriteName = "hard";
                DifficultyLabel.text = Localization.instance.Get("ID_HARD");
                break;
            case 2:
                DifficultySprite.spriteName = "medium";
                DifficultyLabel.text = Localization.instance.Get("ID_MEDIUM");
                break;
            case 3:
            default:
                DifficultySprite.spriteName = "easy";
                DifficultyLabel.text = Localization.instance.Get("ID_EASY");
                break;
        }
    }

    /// <summary>
    /// Present for ConfirmationPopupDelegate, and it takes no action when a popup closes.
    /// </summary>
    public void popupDismissedWithConfirmation(bool confirmed)
    {
    }
}
