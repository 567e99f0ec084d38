using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

// The race's other modes, each through its own handler from the tour's stage list: the four tutorial stages, the
// time trials, quitting a stage from the pause menu, the in-race settings and help, the AI's debug window. A later stage is
// reached by setting the tour's state (the tutorials done, the current stage) through the game's own state classes.
public class RaceModesTests : GameTest
{
	// Main menu, a new tour (setup runs before the Tour scene), the stage's start button, its loading screen, "Let's ride!".
	void Race(int etapeId, Action setup, Action onStageList = null)
	{
		// The stage list's check runs after the list shows and before the start button is tapped,
		// so it sees the locks that setup's state gives.
		StartGame();
		Assert.True(Player.Send("OutTourView", "TourSelected"));
		setup();
		Assert.True(Player.Until("nav_stages", 600));
		Player.Frames(30);
		if (onStageList != null)
			onStageList();
		Assert.True(Player.Click(etapeId + "/StartButton"));
		Assert.True(Player.Until("Let's ride", 600));
		Assert.True(Player.Click("LoadingPanel/StartButton"));
		// This fails when setup did not bring the tour to the asked stage, before any
		// mode-specific assertion runs.
		Assert.Equal(etapeId, GameplayController.Instance.Map.EtapeData.StaticData.EtapeId);
	}

	// The player does what the tutorial asks: presses the button, rider box or group box that glows or blinks, else the
	// info box's button; else waits a frame.
	static void Follow()
	{
		// A name ending in "Glow" counts only if its parent also has the child named without those
		// four letters, e.g. "AttackButtonGlow" beside "AttackButton"; only active objects under
		// GameplayUI are looked at.
		GameObject hint = PlayerLoop.AllObjects().FirstOrDefault(g => g.activeInHierarchy && Player.PathOf(g).StartsWith("GameplayUI/")
			&& (g.name == "GlowOpened" || g.name == "GlowClosed" || g.name == "Blink"
				|| g.name.EndsWith("Glow") && g.transform.parent.Find(g.name.Substring(0, g.name.Length - 4)) != null));
		if (hint == null)
		{
			// With no hint and no info box button, one frame passes so the caller's loop still
			// moves the race on.
			if (!Player.Click("InfoBoxButton"))
				Player.Frames(1);
			return;
		}
		// A glow's button is its sibling of the shortened name; for GlowOpened, GlowClosed and
		// Blink it is the parent.
		GameObject target = hint.name.EndsWith("Glow") ? hint.transform.parent.Find(hint.name.Substring(0, hint.name.Length - 4)).gameObject : hint.transform.parent.gameObject;
		// Boxes of one kind share their path: the n-th of them.
		string path = Player.PathOf(target);
		// One-based, as the "#n" suffix expects; the order is that of AllObjects among active
		// objects of the same path.
		int nth = PlayerLoop.AllObjects().Where(g => g.activeInHierarchy && Player.PathOf(g) == path).ToList().IndexOf(target) + 1;
		Assert.True(Player.Click(path + "#" + nth));
	}

	[Theory]
	[InlineData(1, "2/LockedSprite")]
	[InlineData(2, "3/LockedSprite")]
	[InlineData(3, "3.restDay/LockedSprite")]
	[InlineData(4, null)]
	public void TutorialIsPlayedThroughItsStepsThenTheNextStageIsUnlocked(int tutorial, string nextLock)
	{
		// The next one is locked until this one is done (after the last, the tour's stages are open anyway). The rest day's
		// lesson comes between the third and the fourth.
		Race(tutorial, () =>
		{
			// Tutorial n starts with n - 1 done, e.g. 0 for the first.
			Tour.CurrentTutorialId = tutorial - 1;
			// Only the fourth follows the rest day's lesson, so only it needs that lesson marked
			// done.
			Profile.OutgameTutorialRestDayFeatureFinished = tutorial == 4;
		}, () => Assert.True(nextLock == null || Shown(nextLock)));
		object handler = GameplayController.Instance.GetAdaptee();
		Assert.Equal("GameplayControllerHandlerTutorial" + tutorial, handler.GetType().Name);
		// Read through reflection on every call, so each pass sees the handler's current step.
		Func<int> step = () => (int)handler.GetType().GetField("Step").GetValue(handler);
		Type stepType = handler.GetType().GetField("Step").FieldType;
		// Its steps, in their order, to the fade out, with the frames each lasts; the race is then left for the stage list.
		List<int> steps = new List<int>();
		List<int> frames = new List<int>();
		// A cap of 3000 passes; the loop also ends as soon as the race scene is left.
		for (int i = 0; i < 3000 && Application.loadedLevelName == "TourMap"; i++)
		{
			// A step is added only when it changes, so each entry is one stretch and its count is
			// the passes spent in it.
			if (steps.Count == 0 || steps[steps.Count - 1] != step())
			{
				steps.Add(step());
				frames.Add(0);
			}
			frames[frames.Count - 1]++;
			Follow();
		}
		Assert.Empty(PlayerLoop.Exceptions);
		// The first recorded step must be 1000; it is dropped so that only the lesson's own steps
		// face the ordering check below.
		Assert.Equal(1000, steps[0]);
		steps.RemoveAt(0);
		frames.RemoveAt(0);
		// Ascending by value: a step entered again after a later one leaves the list unsorted and
		// fails here.
		Assert.Equal(steps.OrderBy(s => s), steps);
		Assert.Equal("FADE_OUT", Enum.GetName(stepType, steps.Last()));
		Assert.True(steps.Count >= 8);
		// The gates the lessons send the riders to still lie ahead: each of these rides lasts a second or more (the third's
		// feed zone, after "The feed zone is ahead"; the fourth's intermediate sprint, then its climb).
		string[] rides = tutorial == 3 ? new[] { "GOING_TO_RESTOCK_ZONE" } : tutorial == 4 ? new[] { "RIDING_TO_GREEN_GATE", "RIDING_TO_POLKA_GATE" } : new string[0];
		Assert.All(rides, ride =>
		{
			// IndexOf gives -1 for a step never reached; the message then reports 0 frames.
			int at = steps.IndexOf((int)Enum.Parse(stepType, ride));
			Assert.True(at >= 0 && frames[at] >= 30, ride + " lasted " + (at >= 0 ? frames[at] : 0) + " frames");
		});
		UntilScene("Tour", 300);
		Player.Frames(60);
		// Finishing tutorial n sets the id to n, which the next test run's setup reads as n
		// tutorials done.
		Assert.Equal(tutorial, Tour.CurrentTutorialId);
		Assert.True(Shown(tutorial + "/CompletedTutorialContainer"));
		// The next stage's start button replaces its lock.
		Assert.True(nextLock == null || Shown(nextLock.Replace("LockedSprite", "StartButton")) && !Shown(nextLock));
		// Saved: after a restart the tutorial is still done.
		Restart();
		Assert.Equal(tutorial, Tour.CurrentTutorialId);
	}

	[Fact]
	public void TimeTrialRacesTheBestRiderAloneAndTimesEveryOtherRider()
	{
		// Stage 8 of the tour (EtapeId 12) is the time trial.
		Race(12, () =>
		{
			TutorialsDone();
			Tour.CurrentEtapeId = 12;
			Profile.OutgameTutorialRankingsFinished = true;
		});
		Assert.IsType<GameplayControllerHandlerTimetrial>(GameplayController.Instance.GetAdaptee());
		Cyclist rider = Assert.Single(GameplayController.Instance.Cyclists);
		// The racing rider has the highest sum of the four parameters among the player's team; a
		// tie on the sum still passes.
		Assert.Equal(Tour.PlayerTeam.Cyclists.Max(c => c.StaticData.CardioParam + c.StaticData.StaminaParam + c.StaticData.SpeedParam + c.StaticData.StrengthParam),
			rider.data.StaticData.CardioParam + rider.data.StaticData.StaminaParam + rider.data.StaticData.SpeedParam + rider.data.StaticData.StrengthParam);
		EtapeGateData finish = GameplayController.Instance.Map.EtapeData.EtapeGateDataDictionary.Values.Last();
		int money = Profile.Money;
		// Every gate but the start line and the feed zone pays coins, the finish included.
		int gates = GameplayController.Instance.Map.EtapeData.EtapeGateDataDictionary.Values.Count(g => g.StaticData.Type != EtapeGateType.GATE_TYPE_START_LINE && g.StaticData.Type != EtapeGateType.GATE_TYPE_RESTOCK);
		// The rider rides it as a player does: a tap on the side the sprint's indicator swings to, at the side itself.
		QTE qte = ((CyclistPlayer)rider).QTE;
		for (int i = 0; i < 1500 && !rider.Finished; i++)
		{
			// Taps only while the sprint waits for one and the indicator is out past the best
			// spot's half width; the side is the sign of its position. The loop stops at 1500
			// passes or the finish.
			if (qte.IsActive && qte.IsReadyForNextTap && Math.Abs(qte.IndicatorPosition) >= qte.RectangleBestSpotAreaSize / 2f)
				Assert.True(Player.Click(qte.IndicatorPosition < 0f ? "LeftButton" : "RightButton"));
			else
				Player.Frames(1);
		}
		// The points won at the sprint rise over the rider.
		Assert.True(Player.Until(" PTS", 1500));
		Assert.True(Player.Until("STAGE RESULTS", 1500));
		Player.Frames(30);
		Assert.Empty(PlayerLoop.Exceptions);
		// That strong ride ranks among the times given to the riders who did not ride: neither ahead of them all nor last.
		Assert.InRange(finish.Ranking.IndexOf(Tour.TourCyclists.IndexOf(rider.data)), 1, finish.Ranking.Count - 2);
		// Alone on the road, the rider is first at each gate: 50 coins each, flown to the coins counter.
		Assert.Equal(money + 50 * gates, Profile.Money);
		Assert.Equal(Profile.Money.ToString(), GameplayUI.Instance.ConinsLabel.text);
		// Every rider of the tour has a time at the finish, the fastest first; the jerseys follow the new standings.
		Assert.Equal(Tour.TourCyclists.Count, finish.Ranking.Distinct().Count());
		Assert.Equal(finish.CyclistsTime.OrderBy(t => t), finish.CyclistsTime);
		// Assert.Single also proves exactly one yellow jersey, and it goes to the least total
		// time.
		Assert.Equal(Tour.TourCyclists.OrderBy(c => c.TotalTime).First(), Assert.Single(Tour.TourCyclists, c => c.IsYellowJersey));
		Assert.Single(Tour.TourCyclists, c => c.IsGreenJersey);
		Assert.Equal(Tour.TourCyclists[finish.Ranking[0]].StaticData.FullName, Text("EndRankingPanel/RankingList/Grid/00000/Rider"));
		// On to the next stage.
		Assert.True(Player.Click("EndRankingPanel/ContinueButton"));
		Assert.True(Player.Click("FriendsRankingPanel/ContinueButton"));
		UntilScene("Tour", 300);
		Assert.Equal(13, Tour.CurrentEtapeId);
	}

	[Fact]
	public void TeamTimeTrialGivesEachTeamItsSlowestRidersTimeThenTheRankingsTutorial()
	{
		// Stage 3 of the tour (EtapeId 7) is the team time trial; the rankings tutorial is not done yet.
		Race(7, () =>
		{
			TutorialsDone();
			Tour.CurrentEtapeId = 7;
		});
		Assert.IsType<GameplayControllerHandlerTimetrial>(GameplayController.Instance.GetAdaptee());
		// Only the player's five riders race; the other teams get their times at the finish.
		Assert.Equal(5, GameplayController.Instance.Cyclists.Count);
		Assert.All(GameplayController.Instance.Cyclists, c => Assert.True(c.data.TeamData.IsPlayerTeam));
		EtapeGateData finish = GameplayController.Instance.Map.EtapeData.EtapeGateDataDictionary.Values.Last();
		Assert.True(Player.Until("STAGE RESULTS", 1500));
		Player.Frames(30);
		Assert.Empty(PlayerLoop.Exceptions);
		// At the finish the riders of a team share one time (the first three less their bonus of 10, 6 and 4 seconds).
		Assert.Equal(Tour.TourCyclists.Count, finish.Ranking.Count);
		float[] bonus = { 10f, 6f, 4f };
		// Undoes a gate's time rule (time less the bonus plus rank/1000): 90.001 + 10 - 0.001 =
		// 100 for the winner.
		var teamTimes = finish.Ranking.Select((id, i) => new { Team = Tour.TourCyclists[id].TeamData, Time = finish.CyclistsTime[i] + (i < 3 ? bonus[i] : 0f) - (i + 1) / 1000f });
		// After the undo, a team's times differ by less than 0.01.
		Assert.All(teamTimes.GroupBy(t => t.Team), team => Assert.True(team.Max(t => t.Time) - team.Min(t => t.Time) < 0.01f));
		// Every team of the tour appears in the finish ranking.
		Assert.Equal(Tour.TourTeams.Count, teamTimes.Select(t => t.Team).Distinct().Count());
		// The rankings tutorial: its message, the "my team only" filter, then the continue button.
		Assert.Equal("Next", Text("TutorialInfoBox/InfoBoxButtonLabel"));
		// The continue button stays hidden until the tutorial's steps reach it.
		Assert.False(Shown("EndRankingPanel/ContinueButton"));
		Assert.True(Player.Click("TutorialInfoBox/InfoBoxButton"));
		Assert.True(Shown("Tutorial_TeammatesButtonGlow"));
		Assert.True(Player.Click("SelectionToggle"));
		Assert.True(Shown("Tutorial_ContinueButtonGlow"));
		Assert.True(Player.Click("EndRankingPanel/ContinueButton"));
		Assert.True(Profile.OutgameTutorialRankingsFinished);
		Assert.True(Player.Click("FriendsRankingPanel/ContinueButton"));
		UntilScene("Tour", 300);
		Assert.Equal(8, Tour.CurrentEtapeId);
	}

	[Fact]
	public void SettingsAndHelpPauseTheRaceThenQuittingFromThePauseMenuLeavesTheStandingsUnchanged()
	{
		Race(5, () =>
		{
			TutorialsDone();
			Tour.CurrentEtapeId = 5;
		});
		// Taken at the start of the race and matched below by CyclistId, not by reference, so it
		// holds even when the tour's rider objects are rebuilt.
		Dictionary<CyclistData, float> times = Tour.TourCyclists.ToDictionary(c => c, c => c.TotalTime);
		Player.Frames(150);
		// Escape opens the settings (paused); their help button shows the three race help screens, a tap each.
		Player.Key("Escape");
		Assert.True(Shown("GameplayUI/SettingsPanel"));
		Assert.True(GameplayController.Instance.IsPaused());
		Assert.True(Player.Click("SettingsPanel/HelpButton"));
		// Help screens are Panels0 to Panels2, each shown in turn and closed by its own tap.
		for (int i = 0; i < 3; i++)
		{
			Player.Frames(5);
			Assert.True(Shown("Panels" + i));
			Assert.True(Player.Click("Panels" + i));
		}
		Assert.False(GameplayUI.Instance.IsHelpVisible());
		Assert.True(Player.Click("SettingsPanel/CloseButton"));
		Assert.False(GameplayController.Instance.IsPaused());
		// The pause menu's quit asks first; No keeps racing.
		Assert.True(Player.Click("PauseButton"));
		Assert.True(Shown("PausePanel"));
		Assert.True(Player.Click("QuitButton"));
		Assert.Equal("Quit this stage?", Text("ConfirmationPopup/LabelMsg"));
		Assert.True(Player.Click("NoButton"));
		// Still in the race scene after No.
		Assert.Equal("TourMap", Application.loadedLevelName);
		Assert.True(Player.Click("QuitButton"));
		Assert.True(Player.Click("YesButton"));
		UntilScene("Tour", 300);
		Assert.Empty(PlayerLoop.Exceptions);
		// The race is gone and the saved tour is back: the same stage to race, no time gained or lost.
		Assert.Null(GameplayController.Instance);
		Assert.Equal(5, Tour.CurrentEtapeId);
		Assert.All(Tour.TourCyclists, c => Assert.Equal(times.First(t => t.Key.StaticData.CyclistId == c.StaticData.CyclistId).Value, c.TotalTime));
	}

	[Fact]
	public void AIDebugWindowShowsAnAIRiderInADebugBuild()
	{
		Race(5, () =>
		{
			TutorialsDone();
			Tour.CurrentEtapeId = 5;
			// Set in setup, so they are in place before the race loads.
			Globals.DEBUG_BUILD = true;
			Globals.AI_DEBUG = true;
		});
		Player.Frames(60);
		Assert.True(Player.Click("AIMainUI/AIButton"));
		Assert.True(Shown("GameplayUI/AIDebugWindow"));
		// The debug window and the info box are not shown together.
		Assert.False(Shown("GameplayUI/InfoBox"));
		Cyclist npc = GameplayController.Instance.Cyclists.First(c => c is CyclistNPC);
		Assert.True(Player.Set("AIDebugWindow/Input", npc.data.StaticData.FullName));
		Player.Frames(5);
		Assert.Same(npc, GameplayController.Instance.GameCamera.CameraFollowedCyclist);
		// The label ends with the name and the rider's one-based index in Cyclists.
		Assert.EndsWith(npc.data.StaticData.FullName + " #" + (GameplayController.Instance.Cyclists.IndexOf(npc) + 1), Text("AIDebugWindow/LabelName"));
		Assert.True(Player.Click("AIMainUI/AIButton"));
		Assert.False(Shown("GameplayUI/AIDebugWindow"));
		Assert.True(Shown("GameplayUI/InfoBox"));
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
