using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

// A tour stage raced from the tour screen to the results (GameplayControllerHandlerNormal, GameplayUINormal), then
// the rules the race rests on. The tutorial stages are taken as done through the game's own state (TutorialsDone).
public class RaceTests : GameTest
{
	public RaceTests()
	{
		// The scene to load next is kept in statics across scenes (and so across tests in one process).
		Globals.SCENE_TO_LOAD = null;
		Globals.SUBSCREEN_TO_LOAD = null;
	}

	static GameplayController Race { get { return GameplayController.Instance; } }
	static StatisticsHelper Rankings { get { return Singleton<StatisticsHelper>.Instance; } }
	/// <summary>
	/// Find gives null when no player cyclist's data is a leader.
	/// </summary>
	static Cyclist Leader { get { return Race.PlayerCyclists.Find(c => c.data.IsLeader()); } }

	// A new tour with the tutorial stages behind it; the stage etapeId is the current one. Its race loads behind the stage
	// screen and its button starts it.
	void StartStage(int etapeId)
	{
		StartGame();
		Assert.True(Player.Send("OutTourView", "TourSelected"));
		// The tutorials are marked done after the tour is chosen and before its scene loads.
		TutorialsDone();
		Tour.CurrentEtapeId = etapeId;
		Profile.OutgameTutorialRankingsFinished = true;
		UntilScene("Tour");
		Player.Frames(60);
		Assert.True(Player.Click("StagesToggle"));
		Player.Frames(30);
		Assert.True(Player.Click(etapeId + "/StartButton"));
		Assert.True(Player.Until("Let's ride", 900));
		Assert.True(Player.Click("StartButton"));
		Player.Frames(30);
		Assert.Equal(etapeId, Race.Map.EtapeData.StaticData.EtapeId);
	}

	// A tap on the selected box (the leader's from the start) opens the action wheel; then the order's button.
	static void Order(string button, string box = "CyclistBoxPrefab(Clone)")
	{
		Assert.True(Player.Click(box));
		Player.Frames(10);
		// The wheel must be open, or the order button is not on screen to be clicked.
		Assert.True(GameplayUI.Instance.ActionWheelUI.IsActionWheelShown());
		Assert.True(Player.Click(button));
	}

	[Fact]
	public void FirstTourStageIsRacedToTheResultsAndTheStandingsAreSaved()
	{
		StartStage(5);
		Assert.IsType<GameplayControllerHandlerNormal>(Race.GetAdaptee());
		// The yellow ranking holds every rider in the race.
		Assert.Equal(Race.Cyclists.Count, Rankings.YellowRanking.Length);
		Cyclist leader = Leader;
		Assert.True(leader.Position.x > 0f);
		// The commentary box opened with the stage's presentation; a tap closes it.
		Assert.StartsWith("Stage 1 starts in Brest", Text("InfoBox/InfoBoxMessageLabel"));
		Transform infoBox = GameplayUI.Instance.InfoBox.transform;
		// Open at y -127, closed at 212 (to one decimal); the loop below takes y < 0 as still
		// open.
		Assert.Equal(-127f, infoBox.localPosition.y, 1);
		Assert.True(Player.Click("InfoBox"));
		Player.Frames(30);
		Assert.Equal(212f, infoBox.localPosition.y, 1);

		// An attack: the leader leaves the ride-along pace and goes faster than his teammates.
		Assert.IsType<CyclistRideAlongState>(leader.State);
		float speed = leader.Velocity.x;
		Order("AttackButton");
		Player.Frames(30);
		Assert.IsType<CyclistAttackState>(leader.State);
		// After 30 frames the attack is at least 3 faster than the ride-along pace.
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
		Player.Frames(10);
		// The in-race ranking pauses the race; Back resumes it.
		Assert.True(Race.IsPaused());
		Assert.Equal("CURRENT RANKINGS", Text("EndRankingPanel/TitleLabel"));
		// In race the ranking column shows distance, not time.
		Assert.EndsWith(" km", Text("EndRankingPanel/RankingList/Grid/00000/TimeLabel"));
		Assert.True(Player.Click("BackButton"));
		Assert.False(Race.IsPaused());
		Assert.True(Player.Click("ButtonGroups"));
		Player.Frames(5);
		Assert.Equal(1f, Race.MiniMap.GroupsView.alpha);
		Assert.Contains(Race.MiniMap.Groups, g => g.Group != null && g.Group.Type == GroupType.PELOTON);

		// On the way, the commentary (each news tapped away once it shows) calls the last 10 km.
		string last10Km = Localization.Localize("ID_SPEECH_BOX_ALL_FINAL10KMETAPE");
		// At most 300 steps of 15 frames; stops early at the finish.
		for (int i = 0; i < 300 && !Race.EtapeFinished && Text("InfoBox/InfoBoxMessageLabel") != last10Km; i++)
		{
			Player.Frames(15);
			if (infoBox.localPosition.y < 0f)
				Player.Click("InfoBox");
		}
		Assert.Equal(last10Km, Text("InfoBox/InfoBoxMessageLabel"));

		// To the finish: every rider crossed every gate once (at the finish, the riders not raced get their times too); the
		// stage's results show the winner's name and time.
		Time.timeScale = 4f;
		Assert.True(Player.Until("STAGE RESULTS", 3000));
		Assert.True(Race.EtapeFinished);
		foreach (EtapeGateData gate in Race.Map.EtapeData.EtapeGateDataDictionary.Values.Where(g => g.StaticData.Type != EtapeGateType.GATE_TYPE_START_LINE))
		{
			// The finish ranks every rider of the tour; other gates rank only those who raced.
			int riders = gate == Race.Map.LastGateData ? Tour.TourCyclists.Count : Race.Cyclists.Count;
			Assert.True(gate.Ranking.Count == riders && gate.Ranking.Distinct().Count() == riders, gate.StaticData.Type + " ranked " + gate.Ranking.Count + " of " + riders);
		}
		Cyclist winner = Race.GetCyclistById(Race.Map.LastGateData.Ranking[0]);
		// The player's riders show the names kept in PlayerStateData; the others their static full
		// names.
		string winnerName = winner.data.TeamData.IsPlayerTeam ? GameDataManager.Instance.PlayerStateData.CyclistNames[winner.data.StaticData.CyclistId] : winner.data.StaticData.FullName;
		Assert.Equal(winnerName, Text("EndRankingPanel/RankingList/Grid/00000/Rider"));
		// One hour digit, then two each for minutes and seconds, e.g. "4h05m12s".
		Assert.Matches(@"^\dh\d\dm\d\ds$", Text("EndRankingPanel/RankingList/Grid/00000/TimeLabel"));
		// The ranking's tabs: the points, then the stage's times again.
		Assert.True(Player.Click("EndRankingPanel/GreenToggle"));
		Assert.Equal(Localization.Localize("ID_RANKINGS_POINTS"), Text("EndRankingPanel/RankingTopCell/TimeContainer/TimeLabel"));
		Assert.True(Player.Click("EndRankingPanel/StageRankingToggle"));
		Assert.Equal(winnerName, Text("EndRankingPanel/RankingList/Grid/00000/Rider"));

		// Continue, the friends' ranking, then back to the tour: the next stage is the current one, the standings are there.
		Player.Frames(90);
		// The first continue leaves the stage results, the second the friends' ranking.
		Assert.True(Player.Click("ContinueButton"));
		Player.Frames(10);
		Assert.True(Player.Click("ContinueButton"));
		UntilScene("Tour");
		Player.Frames(60);
		// Stage 5 done makes 6 the current one.
		Assert.Equal(6, Tour.CurrentEtapeId);
		CyclistData first = Tour.TourCyclists.OrderBy(c => c.TotalTime).First();
		Assert.Equal(winner.data.StaticData.CyclistId, first.StaticData.CyclistId);
		Assert.True(first.IsYellowJersey);
		Assert.True(Player.Click("RankingToggle"));
		Player.Frames(30);
		Assert.Equal(winnerName, Text("RankingPanel/RankingList/Grid/00000/Rider"));
		Assert.Empty(PlayerLoop.Exceptions);
		Assert.True(Player.Click("StagesToggle"));
		Player.Frames(30);
		Assert.Equal("LIEGE", Text("6/StartCity"));
		Assert.True(Shown("6/StartButton"));

		Restart();
		Assert.Equal(6, Tour.CurrentEtapeId);
		first = Tour.TourCyclists.OrderBy(c => c.TotalTime).First();
		Assert.Equal(winner.data.StaticData.CyclistId, first.StaticData.CyclistId);
		Assert.True(first.IsYellowJersey);
		// After the restart every rider has a total time above zero.
		Assert.True(Tour.TourCyclists.All(c => c.TotalTime > 0f));
	}

	[Fact]
	public void GatesGivePointsAndTimeBonusesByRankAndTheJerseysGoToTheRankingsLeaders()
	{
		// Stage 2 of the tour (EtapeTourId 2): the first three at a gate win 10, 6 and 4 seconds.
		StartStage(6);
		// Paused so only the HandleGate calls below fill the sprint's ranking.
		Race.Pause(true);
		EtapeGateData sprint = Race.Map.EtapeData.EtapeGateDataDictionary.Values.First(g => g.StaticData.Type == EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT);
		Assert.Empty(sprint.Ranking);
		List<Cyclist> riders = Race.Cyclists.Take(5).ToList();
		for (int i = 0; i < riders.Count; i++)
			Assert.Equal(i + 1, riders[i].HandleGate(sprint, 100f));
		// Rank r at time 100: 100 - bonus + r/1000, e.g. 90.001 first, 100.004 fourth with no
		// bonus.
		Assert.Equal(new float[] { 90.001f, 94.002f, 96.003f, 100.004f, 100.005f }, sprint.CyclistsTime.ToArray(), new FloatComparer());
		// Sprint points by rank: 20, 17, 15, 13, 11.
		Assert.Equal(new int[] { 20, 17, 15, 13, 11 }, riders.Select(c => c.VirtualGreenPoints).ToArray());
		Assert.Same(riders[0], Rankings.GreenRanking[0]);
		Assert.Same(riders[1], Rankings.GreenRanking[1]);

		// The finish by the stage's kind; the climbs by category, doubled at a summit finish; none past the last paid rank.
		EtapeStaticData stage = Race.Map.EtapeData.StaticData;
		EtapeGateStaticData finish = Race.Map.LastGateData.StaticData;
		Assert.Equal(EtapeFinishType.ETAPE_FINISH_MEDIUM_MOUNTAIN, stage.FinishType);
		// At a medium-mountain finish: 30 for first, 2 for 15th, nothing from 16th.
		Assert.Equal(30, Rankings.GreenPointForGate(stage, finish, 1));
		Assert.Equal(2, Rankings.GreenPointForGate(stage, finish, 15));
		Assert.Equal(0, Rankings.GreenPointForGate(stage, finish, 16));
		Assert.Equal(0, Rankings.PolkaPointForGate(stage, finish, 1));
		// Climbs are the types from HC to 4 inclusive in enum order.
		EtapeGateStaticData climb = Race.Map.EtapeData.EtapeGateDataDictionary.Values.Select(g => g.StaticData).First(g => g.Type >= EtapeGateType.GATE_TYPE_POLKA_HC && g.Type <= EtapeGateType.GATE_TYPE_POLKA_4);
		int top = Rankings.PolkaPointForGate(stage, climb, 1);
		Assert.True(top > 0);
		Assert.Equal(0, Rankings.GreenPointForGate(stage, climb, 1));
		Assert.Equal(0, Rankings.PolkaPointForGate(stage, climb, 11));
		// Changed on the static data and set back below, so the rest of the test sees the real
		// climb.
		climb.IsFinishLine = true;
		Assert.Equal(2 * top, Rankings.PolkaPointForGate(stage, climb, 1));
		climb.IsFinishLine = false;

		// Jerseys: the least time (yellow), the most sprint and climb points (green, polka-dot; the time breaks a tie), the
		// young rider with the least time (white).
		List<CyclistData> tour = Tour.TourCyclists;
		for (int i = 0; i < tour.Count; i++)
		{
			// Distinct totals of 20000 + i, so only the values set below decide the jerseys.
			tour[i].TotalTime = 20000f + i;
			tour[i].GreenPoints = 10;
			tour[i].PolkaPoints = 0;
		}
		CyclistData yellow = tour[7], green = tour[9], polka = tour[3];
		yellow.TotalTime = 100f;
		// tour[8] ties green on 50 points; green's 200 against 20008 wins the tie on time.
		tour[8].GreenPoints = 50;
		green.GreenPoints = 50;
		green.TotalTime = 200f;
		polka.PolkaPoints = 12;
		CyclistData white = tour.Where(c => c.StaticData.Age <= StatisticsHelper.WHITE_JERSEY_MAX_AGE && c != yellow).OrderBy(c => c.TotalTime).First();
		// 150 puts the white pick behind yellow's 100 and ahead of every other young rider.
		white.TotalTime = 150f;
		Rankings.UpdateCyclistJerseys();
		Assert.Equal(new CyclistData[] { yellow }, tour.Where(c => c.IsYellowJersey).ToArray());
		Assert.Equal(new CyclistData[] { green }, tour.Where(c => c.IsGreenJersey).ToArray());
		Assert.Equal(new CyclistData[] { polka }, tour.Where(c => c.IsPolkaJersey).ToArray());
		// A young yellow holds the white jersey too.
		Assert.Equal(yellow.StaticData.Age <= StatisticsHelper.WHITE_JERSEY_MAX_AGE ? yellow : white, tour.Single(c => c.IsWhiteJersey));
		Assert.Equal(JerseyType.YELLOW, yellow.JerseyType);
		Assert.Equal(JerseyType.TEAM, tour[0].JerseyType);

		// The feed zone reached with one of the player's riders leading the race: its message names him (a tap on the
		// commentary box shows the next message).
		Race.Pause(false);
		EtapeGateData feed = Race.Map.EtapeData.EtapeGateDataDictionary.Values.First(g => g.StaticData.Type == EtapeGateType.GATE_TYPE_RESTOCK);
		Cyclist first = Leader;
		// One unit short of the feed zone, so the next frames carry him into it.
		first.Position = new Vector2(Race.Map.GetTileDistance(feed.StaticData.TilePosition) - 1f, 0f);
		// The name's spaces become the hard space the message is built with.
		string feedMessage = GameDataManager.Instance.PlayerStateData.CyclistNames[first.data.StaticData.CyclistId].Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE)
			+ " leads the race into the feed zone: your riders can take water and gels.";
		// Up to 20 taps, 20 frames apart, to page through the messages before it.
		for (int i = 0; i < 20 && Text("InfoBox/InfoBoxMessageLabel") != feedMessage; i++)
		{
			Player.Click("InfoBox");
			Player.Frames(20);
		}
		Assert.Equal(feedMessage, Text("InfoBox/InfoBoxMessageLabel"));
	}

	class FloatComparer : IEqualityComparer<float>
	{
		/// <summary>
		/// The tolerance is half the 0.001 step between rank offsets.
		/// </summary>
		public bool Equals(float a, float b) { return Math.Abs(a - b) < 0.0005f; }
		/// <summary>
		/// One hash for all, since values equal within the tolerance must hash alike.
		/// </summary>
		public int GetHashCode(float f) { return 0; }
	}

	[Fact]
	public void RidersFormGroupsWhereTheGapIsWiderThanTheSplittingGap()
	{
		StartStage(5);
		Race.Pause(true);
		// In road order: 3 ahead, 2 following them, the bunch, 4 dropped; inside each, riders 2.4 apart at most.
		List<Cyclist> riders = Race.Cyclists.ToList();
		// Groups 2.4 apart inside, 0.5 in the bunch: the front spans 400 to 395.2, then a 15.2 gap
		// to 380.
		float[] starts = { 400f, 380f, 300f, 200f };
		// The bunch takes the rest, so the race needs more than 9 riders.
		int[] sizes = { 3, 2, riders.Count - 9, 4 };
		int index = 0;
		for (int g = 0; g < sizes.Length; g++)
		{
			for (int i = 0; i < sizes[g]; i++, index++)
			{
				Vector3 p = riders[index].transform.localPosition;
				riders[index].transform.localPosition = new Vector3(starts[g] - i * (g == 2 ? 0.5f : 2.4f), p.y, p.z);
			}
		}
		GroupManager.UpdateGroups(Race.Groups, riders);
		Assert.Equal(4, Race.Groups.Count);
		Assert.Equal(new GroupType[] { GroupType.ECHAPE, GroupType.FOLLOWERS, GroupType.PELOTON, GroupType.LAGGERS },
			new Cyclist[] { riders[0], riders[3], riders[5], riders[riders.Count - 1] }.Select(c => c.Group.Type).ToArray());
		// Group sizes in road order, by each group's first rider.
		Assert.Equal(sizes, Race.Groups.OrderByDescending(g => g.Cyclists[0].Position.x).Select(g => g.Cyclists.Count).ToArray());
		// The groups view follows them, the player's group selected.
		Assert.True(Player.Click("ButtonGroups"));
		// Minimap groups with y above -10000 count.
		Assert.Equal(4, Race.MiniMap.Groups.Count(g => g.transform.localPosition.y > -10000f));
		Assert.Contains(Race.MiniMap.Groups, g => g.Selected && g.Group.Cyclists.Contains(Race.GameCamera.CameraFollowedCyclist));
	}

	[Fact]
	public void AnOrderThatIsNotPossibleFallsBackToTheFastOrTheRideAlongPace()
	{
		StartStage(5);
		Cyclist leader = Leader;
		Order("AttackButton");
		Player.Frames(40);
		Assert.IsType<CyclistAttackState>(leader.State);
		// While his attack lasts, another is not possible: the order falls back to the fast pace.
		Assert.False(GameplayUI.Instance.ActionWheelUI.AttackButton.isEnabled);
		// A message bypasses the disabled button, so the handler's fallback runs.
		Assert.True(Player.Send("ActionWheelUI", "AttackClicked"));
		Assert.IsType<CyclistFastPaceState>(leader.State);
		// Above the fast pace's heartbeat limit, the ride-along pace.
		int fast = GameDataManager.Instance.ActionStaticDataArray[(int)CyclistActionType.FAST_PACE].GetMaximumHeartbeat();
		HoldHeartbeat(leader, fast + 1);
		Assert.False(GameplayUI.Instance.ActionWheelUI.FastPaceButton.isEnabled);
		Assert.True(Player.Send("ActionWheelUI", "FastPaceClicked"));
		Assert.IsType<CyclistRideAlongState>(leader.State);
	}

	// Over more than a second of race (the actions tell whether they are possible once a second).
	static void HoldHeartbeat(Cyclist cyclist, float heartbeat)
	{
		// 40 frames with the heartbeat forced each frame.
		for (int i = 0; i < 40; i++)
		{
			cyclist.Heartbeat = heartbeat;
			Player.Frames(1);
		}
	}

	[Fact]
	public void HarderPacesSpendMoreEnergyAndAGelGivesSomeBack()
	{
		StartStage(5);
		Cyclist leader = Leader;
		Cyclist second = Player.Find("CyclistBoxPrefab(Clone)#2").GetComponent<CyclistBox>().Cyclist;
		Assert.NotSame(leader, second);
		Order("AttackButton");
		Assert.True(Player.Click("CloseButton1"));
		Player.Frames(20);
		// Another rider's box: the first tap selects it (the camera follows him), the second opens the wheel.
		Assert.True(Player.Click("CyclistBoxPrefab(Clone)#2"));
		Player.Frames(20);
		Assert.Same(second, Race.GameCamera.CameraFollowedCyclist);
		Order("SlowPaceButton", "CyclistBoxPrefab(Clone)#2");
		Player.Frames(5);
		Assert.IsType<CyclistSlowPaceState>(second.State);
		float leaderEnergy = leader.VirtualEnergy, secondEnergy = second.VirtualEnergy;
		Player.Frames(150);
		Assert.IsType<CyclistAttackState>(leader.State);
		float attackSpent = leaderEnergy - leader.VirtualEnergy, slowSpent = secondEnergy - second.VirtualEnergy;
		// The attack spends more than twice the slow pace, and the slow pace never gains energy.
		Assert.True(attackSpent > 2f * slowSpent && slowSpent >= 0f, "attack " + attackSpent + ", slow pace " + slowSpent);
		Assert.True(leader.Velocity.x > second.Velocity.x);
		// A gel: 1500 back at once, one gel fewer, and no second one.
		float before = second.VirtualEnergy;
		// The tile before the click, to tell whether it moved him onto the next.
		int tile = second.GetCurrentTile();
		Assert.True(Player.Click("GelButton"));
		// The click's frame spends the energy of a road tile when it takes him onto the next one.
		float tileSpent = second.GetCurrentTile() == tile ? 0f : second.LastTileEnergyDifferenceWithBike;
		// Both capped at the energy lock: before 3000, lock 10000, no tile crossed gives 4500;
		// compared to whole units.
		Assert.Equal(Math.Min(Math.Min(before + 1500f, second.CurrentStageEnergyLimitLock) - tileSpent, second.CurrentStageEnergyLimitLock), second.VirtualEnergy, 0);
		// One gel spent leaves none.
		Assert.Equal(0, second.ConsumableGelCount);
		Player.Frames(5);
		Assert.False(GameplayUI.Instance.ActionWheelUI.GelButton.isEnabled);
	}

	[Fact]
	public void SprintTapsCountByWhereTheIndicatorIsAndThreeMissesEndTheSprint()
	{
		StartStage(5);
		CyclistPlayer leader = (CyclistPlayer)Leader;
		Order("SprintButton");
		Player.Frames(2);
		Assert.IsType<CyclistSprintState>(leader.State);
		QTE qte = leader.QTE;
		QTEUI ui = GameplayUI.Instance.QTEUI;
		Assert.True(qte.IsActive && ui.IsActiveQTE);
		float speed = leader.Velocity.x;

		// At the side, past the best spot: perfect, the speed bonus rises.
		Assert.True(UntilIndicator(qte, p => Math.Abs(p) >= qte.RectangleBestSpotAreaSize / 2f));
		Assert.True(Player.Click(qte.IndicatorPosition > 0f ? "RightButton" : "LeftButton"));
		Assert.True(qte.LastTapValidated);
		// The bonus adds up over the sprint: default plus perfect here, plus OK next.
		Assert.Equal(QTE.SPEED_MODIFIER_DEFAULT + QTE.SPEED_MODIFIER_PERFECT, qte.SpeedModifierBonus, 3);
		Player.Frames(20);
		Assert.True(leader.Velocity.x > speed);

		// Out of the middle but short of the best spot: good enough, a smaller rise.
		Assert.True(UntilIndicator(qte, p => Math.Abs(p) > qte.RectangleDefaultAreaSize / 2f + 5f && Math.Abs(p) < qte.RectangleBestSpotAreaSize / 2f - 5f));
		Assert.True(Player.Click(qte.IndicatorPosition > 0f ? "RightButton" : "LeftButton"));
		Assert.True(qte.LastTapValidated);
		Assert.Equal(QTE.SPEED_MODIFIER_DEFAULT + QTE.SPEED_MODIFIER_PERFECT + QTE.SPEED_MODIFIER_OK, qte.SpeedModifierBonus, 3);

		// In the middle (the default area): a miss; three in a row end the sprint.
		for (int miss = 1; miss <= 3; miss++)
		{
			// Half the default area's half width, well inside the miss zone.
			Assert.True(UntilIndicator(qte, p => qte.IsReadyForNextTap && Math.Abs(p) < qte.RectangleDefaultAreaSize / 4f));
			Assert.True(Player.Click(qte.IndicatorPosition > 0f ? "RightButton" : "LeftButton"));
			Assert.False(qte.LastTapValidated);
			Assert.Equal(miss, qte.FailsInARow);
		}
		Player.Frames(2);
		Assert.False(qte.IsActive);
		// The bonus falls back to default when the sprint ends.
		Assert.Equal(QTE.SPEED_MODIFIER_DEFAULT, qte.SpeedModifierBonus);
		Player.Frames(30);
		// The sprint's UI outlasts the sprint and is gone within 30 frames.
		Assert.False(ui.IsActiveQTE);
	}

	static bool UntilIndicator(QTE qte, Func<float, bool> where)
	{
		// Up to 120 frames; the condition is checked before each frame, so a ready spot at the
		// start returns at once.
		for (int i = 0; i < 120; i++)
		{
			if (qte.IsReadyForNextTap && where(qte.IndicatorPosition))
				return true;
			Player.Frames(1);
		}
		return false;
	}
}
