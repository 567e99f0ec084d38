using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

// Issue 8: a tour stage raced from the tour screen to the results (GameplayControllerHandlerNormal, GameplayUINormal), then
// the rules the race rests on. The tutorial stages are taken as done through the game's own state, as TourTests does.
public class RaceTests : GameTest
{
	public RaceTests()
	{
		// The scene to load next is kept in statics across scenes (and so across tests in one process).
		Globals.SCENE_TO_LOAD = null;
		Globals.SUBSCREEN_TO_LOAD = null;
	}

	static SingleplayerStateData Tour { get { return GameDataManager.Instance.SingleplayerStateData; } }
	static GameplayController Race { get { return GameplayController.Instance; } }
	static StatisticsHelper Rankings { get { return Singleton<StatisticsHelper>.Instance; } }
	static Cyclist Leader { get { return Race.PlayerCyclists.Find(c => c.data.IsLeader()); } }

	// A new tour with the tutorial stages behind it; the stage etapeId is the current one. Its race loads behind the stage
	// screen and its button starts it.
	void StartStage(int etapeId)
	{
		StartGame();
		Assert.True(Player.Send("OutTourView", "TourSelected"));
		Tour.CurrentTutorialId = 4;
		Tour.CurrentEtapeId = etapeId;
		PlayerStateData profile = GameDataManager.Instance.PlayerStateData;
		profile.OutgameTutorialRestDayFeatureFinished = true;
		profile.OutgameTutorialEnergyDistributionFinished = true;
		profile.OutgameTutorialBikeFinished = true;
		profile.OutgameTutorialChallengesFinished = true;
		profile.OutgameTutorialEtapeDetailsFinished = true;
		profile.OutgameTutorialRankingsFinished = true;
		profile.OutgameTutorialInTourCurrentStep = MenuController.TutorialTour_States.NONE;
		Assert.True(Player.Until("nav_stages", 600));
		Player.Frames(30);
		Assert.True(Player.Click(etapeId + "/StartButton"));
		Assert.True(Player.Until("Let's ride", 900));
		Assert.True(Player.Click("StartButton"));
		Player.Frames(30);
		Assert.Equal(etapeId, Race.Map.EtapeData.StaticData.EtapeId);
	}

	static string Text(string path)
	{
		GameObject go = Player.Find(path);
		Assert.True(go != null, path + " not shown");
		return go.GetComponent<UILabel>().text;
	}

	// The leader's box is selected from the start: a tap opens the action wheel; then the order's button.
	static void Order(string button)
	{
		Assert.True(Player.Click("CyclistBoxPrefab(Clone)"));
		Player.Frames(10);
		Assert.True(GameplayUI.Instance.ActionWheelUI.IsActionWheelShown());
		Assert.True(Player.Click(button));
	}

	[Fact]
	public void FirstTourStageIsRacedToTheResultsAndTheStandingsAreSaved()
	{
		StartStage(5);
		Assert.IsType<GameplayControllerHandlerNormal>(Race.GetAdaptee());
		Assert.Equal(Race.Cyclists.Count, Rankings.YellowRanking.Length);
		Cyclist leader = Leader;
		Assert.True(leader.Position.x > 0f);

		// An attack: the leader leaves the ride-along pace and goes faster than his teammates.
		Assert.IsType<CyclistRideAlongState>(leader.State);
		float speed = leader.Velocity.x;
		Order("AttackButton");
		Player.Frames(30);
		Assert.IsType<CyclistAttackState>(leader.State);
		Assert.True(leader.Velocity.x > speed + 3f, "attack speed " + leader.Velocity.x + " from " + speed);
		Assert.True(Race.PlayerCyclists.Where(c => c != leader).All(c => c.Velocity.x < leader.Velocity.x));
		Assert.True(Player.Click("CloseButton1"));
		Player.Frames(20);

		// Fast-forward; the in-race ranking shows the riders by distance; the groups view.
		Assert.True(Player.Click("FastForwardingButton"));
		Assert.Equal(2f, Race.GetFastForwardingSpeed());
		Assert.Equal("x2", Text("FastForwardingButtonLabel"));
		Player.Frames(60);
		Assert.True(Player.Click("RankingButton"));
		Player.Frames(5);
		Assert.True(Race.IsPaused());
		Assert.Equal("CURRENT RANKINGS", Text("EndRankingPanel/TitleLabel"));
		Assert.EndsWith(" km", Text("EndRankingPanel/RankingList/Grid/00000/TimeLabel"));
		Assert.True(Player.Click("BackButton"));
		Assert.False(Race.IsPaused());
		Assert.True(Player.Click("ButtonGroups"));
		Player.Frames(5);
		Assert.Equal(1f, Race.MiniMap.GroupsView.alpha);
		Assert.Contains(Race.MiniMap.Groups, g => g.Group != null && g.Group.Type == GroupType.PELOTON);

		// To the finish: every rider crossed every gate once; the stage's results show the winner's name and time.
		Assert.True(Player.Until("STAGE RESULTS", 3000));
		Assert.True(Race.EtapeFinished);
		int riders = Race.Cyclists.Count;
		foreach (EtapeGateData gate in Race.Map.EtapeData.EtapeGateDataDictionary.Values.Where(g => g.StaticData.Type != EtapeGateType.GATE_TYPE_START_LINE))
			Assert.True(gate.Ranking.Count == riders && gate.Ranking.Distinct().Count() == riders, gate.StaticData.Type + " ranked " + gate.Ranking.Count + " of " + riders);
		Cyclist winner = Race.GetCyclistById(Race.Map.LastGateData.Ranking[0]);
		string winnerName = winner.data.TeamData.IsPlayerTeam ? GameDataManager.Instance.PlayerStateData.CyclistNames[winner.data.StaticData.CyclistId] : winner.data.StaticData.FullName;
		Assert.Equal(winnerName, Text("EndRankingPanel/RankingList/Grid/00000/Rider"));
		Assert.Matches(@"^\dh\d\dm\d\ds$", Text("EndRankingPanel/RankingList/Grid/00000/TimeLabel"));

		// Continue, the friends' ranking, then back to the tour: the next stage is the current one, the standings are there.
		Player.Frames(90);
		Assert.True(Player.Click("ContinueButton"));
		Player.Frames(10);
		Assert.True(Player.Click("ContinueButton"));
		for (int i = 0; i < 60 && Application.loadedLevelName != "Tour"; i++)
			Player.Frames(10);
		Assert.Equal("Tour", Application.loadedLevelName);
		Player.Frames(60);
		Assert.Equal(6, Tour.CurrentEtapeId);
		Assert.True(Player.Find("6/StartButton") != null);
		CyclistData first = Tour.TourCyclists.OrderBy(c => c.TotalTime).First();
		Assert.Equal(winner.data.StaticData.CyclistId, first.StaticData.CyclistId);
		Assert.True(first.IsYellowJersey);
		Assert.True(Player.Click("RankingToggle"));
		Player.Frames(30);
		Assert.Equal(winnerName, Text("RankingPanel/RankingList/Grid/00000/Rider"));

		Restart();
		Assert.Equal(6, Tour.CurrentEtapeId);
		first = Tour.TourCyclists.OrderBy(c => c.TotalTime).First();
		Assert.Equal(winner.data.StaticData.CyclistId, first.StaticData.CyclistId);
		Assert.True(first.IsYellowJersey);
		Assert.True(Tour.TourCyclists.All(c => c.TotalTime > 0f));
	}
}
