/*
 * Holds the settings of one tournament: its name, leaderboard tag, time window, stage id,
 * participation and rank rewards, and its matchmaking difficulty tiers. It has fields only.
 */
using UnityEngine;
using System;

public class TournamentStaticData
{
    public string Name;
    public string LeaderboardTag;
    public DateTime StartTime;
    public DateTime EndTime;
    public int EtapeId;

    /// <summary>
    /// Starts at -1, and nothing in this class changes it.
    /// </summary>
    public int ScoreCount = -1;

    public ParticipationReward[] Participations;
    public PrizeReward[] Prizes;

    public MatchMakingDifficulty[] MatchMakingDifficulties;

    /// <summary>
    /// Kept separately from MatchMakingDifficulties, and nothing here links the two.
    /// </summary>
    public MatchMakingDifficulty CurrentDifficulty;           

    public class ParticipationReward
    {
        public int ParticipationNumber;
        public int RewardAmount;
    }

    public class PrizeReward
    {
        public int Rank;
        public int HigherRank;
        public int LowerRank;
        public int RewardAmount;
    }

    public class MatchMakingDifficulty
    {
        public int Rank;

        public int TopRange;
        public int BottomRange;

        public int AbovePercent;
        public int BelowPercent;

        public int BaseReward;

        public int YellowReward;
        public int GreenReward;
        public int PolkaReward;
        public int WhiteReward;        
    }
}
