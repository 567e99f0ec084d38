using RestSource;
using UnityEngine;

public delegate void CreateAchievementEventHandler(object sender, CreateAchievementEventArgs e);
public delegate void GetAchievementsEventHandler(object sender, GetAchievementsEventArgs e);
public delegate void CreateLeaderboardEventHandler(object sender, CreateLeaderboardEventArgs e);
public delegate void GetLeaderboardsEventHandler(object sender, GetLeaderboardsEventArgs e);
public delegate void GetLeaderboardsScoreCountEventHandler(object sender, GetLeaderboardsScoreCountEventArgs e);
public delegate void GetScoresEventHandler(object sender, GetScoresEventArgs e);
public delegate void GetFriendEventHandler(object sender, GetFriendEventArgs e);
public delegate void BooleanEventHandler(object sender, BooleanEventArgs e);
