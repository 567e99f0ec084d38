/*
 * Checks the tour screens by starting the game, selecting a new tour and waiting for the Tour
 * scene. A setup callback can rewrite tour and profile state in between, so a test can jump to a
 * later stage, a rest day or the tour's end. Tests click through panels, wait on texts or scenes,
 * and compare labels with the game's data, the panel TeamOverviewPanel reports as current, and the
 * profile's money. Several restart the game to check that money, claims and rest-day state
 * persist. The objective and challenge-claim tests call the state classes directly without
 * entering the Tour scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

// The tour screens (Tour, TourMap, Podium), from the main menu into a new tour. Where a test needs a finished
// race, the test sets the tour state through the game's own state classes instead of racing.
public class TourTests : GameTest
{
	// Main menu, then a new tour (its state is set up by TourSelected); setup runs before the Tour scene loads.
	void EnterTour(Action setup = null)
	{
		StartGame();
		Assert.True(Player.Send("OutTourView", "TourSelected"));
		// TourSelected has already built the new tour, so values set here replace its defaults
		// instead of being replaced by them.
		if (setup != null)
			setup();
		// Waits up to 600 frames for the stages label, then 30 more so the list settles before the
		// scene is checked.
		Assert.True(Player.Until("nav_stages", 600));
		Player.Frames(30);
		Assert.Equal("Tour", Application.loadedLevelName);
	}

	[Fact]
	public void StageListShowsTheStagesOfTheDataSetWithRestDays()
	{
		EnterTour();
		Assert.Equal("BELLERIVE", Text("1/StartCity"));
		Assert.Equal("Distance: 40km", Text("1/Distance"));
		// Four right-arrow clicks scroll the list to panel 5; the 60 frames let the scroll finish.
		for (int i = 0; i < 4; i++)
			Assert.True(Player.Click("RightArrow"));
		Player.Frames(60);
		Assert.Equal("Saturday", Text("5/Day"));
		Assert.Equal("July 4", Text("5/Month"));
		Assert.Equal("BREST", Text("5/StartCity"));
		Assert.Equal("PORT-MARIS", Text("5/EndCity"));
		Assert.Equal("Distance: 182km", Text("5/Distance"));
		Assert.Equal("road", Player.Find("5/EtapeTypeIcon").GetComponent<UISprite>().spriteName);
		// A rest day follows tour stages 5 and 8 (and the third tutorial); every stage is listed once.
		EtapesList list = (EtapesList)Player.FindComponent("EtapesList");
		EtapePanel[] panels = list.GetComponentsInChildren<EtapePanel>(true);
		// Panels are numbered across the tutorial stages and the tour: panel 5 shows as Stage 1 in
		// its details, so tour stages 5 and 8 are panels 9 and 12. GetComponentsInChildren with
		// true also counts inactive panels, such as those scrolled out of view.
		Assert.Equal(new[] { "1", "2", "3", "3.restDay", "4", "5", "6", "7", "8", "9", "9.restDay", "10", "11", "12", "12.restDay", "13", "14" }, panels.Select(p => p.name));
		// The time trials show a clock.
		Assert.Equal("clock", panels.Single(p => p.name == "7").EtapeTypeIcon.spriteName);
		Assert.Equal("clock", panels.Single(p => p.name == "12").EtapeTypeIcon.spriteName);
		// The help button shows the stages list's help.
		Assert.True(Player.Click("TeamOverviewPanel/HelpButton"));
		// The help panel's object name is the path followed by the enum value's name.
		Assert.True(Shown("HelpController/Panels" + HelpPanelEnum.ETAPA_LIST));
	}

	[Fact]
	public void StageDetailsShowTheGatesAndTheStagesTabGoesBack()
	{
		EnterTour();
		for (int i = 0; i < 4; i++)
			Player.Click("RightArrow");
		Player.Frames(60);
		Assert.True(Player.Click("5/DetailsButton"));
		Player.Frames(10);
		Assert.Same(TeamOverviewPanel.Instance.EtapeDetails, TeamOverviewPanel.Instance.GetCurrentPanel());
		Assert.Equal("Stage 1", Text("EtapeDetails/stageLabel"));
		Assert.Equal("flat finish", Text("EtapeDetails/etapeTypeLabel"));
		// Gate objects are named by an index and place; the last gate's 182km matches the stage's
		// distance in the list.
		Assert.Equal("BREST", Text("00_Brest/Name"));
		Assert.Equal("COTE DE VINAY", Text("02_Cote de Vinay/Name"));
		Assert.Equal("4%", Text("02_Cote de Vinay/Percent"));
		Assert.Equal("182km", Text("04_Port-Maris/Distance"));
		Assert.True(Shown("MapWidget/2_gatePole"));
		Assert.True(Player.Click("StagesToggle"));
		Player.Frames(10);
		Assert.Same(TeamOverviewPanel.Instance.EtapesPanel, TeamOverviewPanel.Instance.GetCurrentPanel());
		Assert.False(Shown("EtapeDetails"));
		// Escape goes back as well.
		Player.Click("5/DetailsButton");
		Player.Frames(10);
		// Escape from the details returns to the stages panel, as the toggle does.
		Player.Key("Escape");
		Assert.Same(TeamOverviewPanel.Instance.EtapesPanel, TeamOverviewPanel.Instance.GetCurrentPanel());
	}

	[Fact]
	public void StartingTheCurrentStageLoadsTheStageScreenAndTheRace()
	{
		EnterTour();
		// A locked stage's start button lies under its lock.
		Assert.True(Shown("3/LockedSprite"));
		// Not asserted, because the lock covers the button; the selected stage must not become 3.
		Player.Click("3/StartButton");
		Assert.NotEqual(3, Tour.SelectedEtapeId);
		Assert.True(Player.Click("1/StartButton"));
		// TourMap is the stage's loading screen; GameplayController exists there while the race
		// loads.
		UntilScene("TourMap", 300);
		Player.Frames(10);
		Assert.Equal(1, Tour.SelectedEtapeId);
		Assert.Equal("BELLERIVE", Text("LoadingPanel/StartPoint"));
		Assert.Equal("MONTCLAIR", Text("LoadingPanel/EndPoint"));
		Assert.Equal("Pace", Text("LoadingPanel/TutorialTheme"));
		Assert.NotNull(GameplayController.Instance);
		// Once the race is ready, the screen's button lets it begin.
		Assert.True(Player.Until("Let's ride!", 600));
		// The bar stands at 1 once the race is ready.
		Assert.Equal(1f, TourMapSceneController.Instance.LoadingPanel.ProgressBar.value);
		Assert.True(Player.Click("LoadingPanel/StartButton"));
		// Beginning the race removes the loading controller, and the time scale of 1 means the
		// race runs unpaused.
		Assert.Null(TourMapSceneController.Instance);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void EnergyNotFullAsksToAssignItFirst()
	{
		EnterTour(() =>
		{
			// With the tutorials done, panel 5 is the current stage; unassigned points and a
			// lowered first rider's energy leave the team's energy not full.
			TutorialsDone();
			Tour.EnergyPointsAvailable = 5;
			Tour.PlayerTeam.Cyclists[0].Energy = 5000;
		});
		Assert.True(Player.Click("5/StartButton"));
		Assert.True(Shown("EnergyPopup"));
		// Assigning closes the popup and opens the team panel.
		Assert.True(Player.Click("EnergyPopup/AssignButton"));
		Player.Frames(5);
		Assert.False(Shown("EnergyPopup"));
		Assert.Same(TeamOverviewPanel.Instance.TeamPanel, TeamOverviewPanel.Instance.GetCurrentPanel());
		// Back on the stages, start anyway.
		Player.Click("StagesToggle");
		Player.Frames(30);
		Player.Click("5/StartButton");
		// The popup's start button begins the stage anyway, so stage 5 is selected.
		Assert.True(Player.Click("EnergyPopup/StartButton"));
		UntilScene("TourMap", 300);
		Assert.Equal(5, Tour.SelectedEtapeId);
	}

	[Fact]
	public void RestDayEndsWhenItsButtonIsPressedAndUnlocksTheNextStage()
	{
		EnterTour(() =>
		{
			TutorialsDone();
			// Stage 10 with the rest day on places the tour at the rest day after panel 9, so
			// panel 10 stays locked until it ends.
			Tour.CurrentEtapeId = 10;
			Tour.RestDayEnabled = true;
		});
		Assert.Equal("Manage team", Text("9.restDay/StartButtonLabel"));
		Assert.True(Shown("10/LockedSprite"));
		Assert.True(Player.Click("9.restDay/StartButton"));
		Player.Frames(5);
		Assert.False(Tour.RestDayEnabled);
		Assert.False(Shown("10/LockedSprite"));
		// After the restart the rest day stays ended, so its end was saved.
		Restart();
		Assert.False(Tour.RestDayEnabled);
	}

	[Fact]
	public void RankingTabsOrderRidersByTimeAndByPoints()
	{
		CyclistData fastest = null, sprinter = null;
		EnterTour(() =>
		{
			List<CyclistData> riders = Tour.TourCyclists;
			for (int i = 0; i < riders.Count; i++)
			{
				// Times land in 20000..20100 and points in 0..28, e.g. rider 1 gets 20037 and 13,
				// so rider 40 at 19000 and rider 60 at 90 points lead their rankings.
				riders[i].TotalTime = 20000 + (i * 37) % 101;
				riders[i].GreenPoints = (i * 13) % 29;
			}
			fastest = riders[40];
			fastest.TotalTime = 19000;
			sprinter = riders[60];
			sprinter.GreenPoints = 90;
		});
		Assert.True(Player.Click("RankingToggle"));
		Player.Frames(30);
		Assert.Equal(fastest.StaticData.FullName, Text("00000/Rider"));
		// 19000 seconds is 5h16m40s; the next best time is rider 0's 20000, so the gap is 1000
		// seconds, shown as +16'40''.
		Assert.Equal("5h16m40s", Text("00000/TimeLabel"));
		List<CyclistData> byTime = Tour.TourCyclists.OrderBy(c => c.TotalTime).ToList();
		Assert.Equal(byTime[1].StaticData.FullName, Text("00001/Rider"));
		Assert.Equal("+16'40''", Text("00001/Gap"));
		Assert.True(Player.Click("GreenToggle"));
		Player.Frames(5);
		Assert.Equal(sprinter.StaticData.FullName, Text("00000/Rider"));
		Assert.Equal("90", Text("00000/TimeLabel"));
		Assert.Equal("Points", Text("TimeContainer/TimeLabel"));
		// The team filter keeps the player's five riders.
		Assert.True(Player.Click("SelectionToggle"));
		Player.Frames(5);
		RankingList list = ((RankingPanel)Player.FindComponent("RankingPanel")).Ranking;
		// Only the player's team is left in the list.
		Assert.Equal(5, list.ActiveCells.Count);
		Assert.True(Player.Click("PodiumToggle"));
		Player.Frames(5);
		Assert.True(Shown("PodiumView"));
		Assert.False(Shown("RankingList"));
	}

	[Fact]
	public void CompletedChallengeIsNotifiedClaimedOnceAndTheMoneySaved()
	{
		EnterTour(TutorialsDone);
		ChallengeManager manager = Profile.ChallengeManager;
		// Picks a challenge that pays cash and whose type is unique, so achieving by type touches
		// only it and the money check has a nonzero reward.
		Challenge challenge = manager.ChallengesList.First(c => manager.ChallengesList.Count(o => o.ChallengeStaticData.ChallengeType == c.ChallengeStaticData.ChallengeType) == 1 && c.ChallengeStaticData.CashReward > 0);
		int money = Profile.Money;
		manager.AchieveChallenge(challenge.ChallengeStaticData.ChallengeType);
		Assert.True(challenge.IsAchieved());
		Assert.True(Player.Until(challenge.ChallengeStaticData.TitlePrepared, 60));
		Assert.Equal(challenge.ChallengeStaticData.TitlePrepared, ((NotificationPanel)Player.FindComponent("NotificationPanel")).DescriptionLabel.text);
		// A tap on the notification opens the challenges tab.
		Assert.True(Player.Click(Player.FindComponent("NotificationPanel").gameObject));
		Player.Frames(30);
		Assert.Same(TeamOverviewPanel.Instance.ChallengesPanel, TeamOverviewPanel.Instance.GetCurrentPanel());
		Assert.True(Player.Click("ClaimButton#1"));
		// The 200 frames let the claim complete before the money is read.
		Player.Frames(200);
		Assert.True(challenge.IsClaimed());
		Assert.Equal(money + challenge.ChallengeStaticData.CashReward, Profile.Money);
		Assert.False(Shown("challengesSub/Grid/ItemPrefabObject(Clone)/ClaimButton"));
		ChallengesItem item = Player.Find("completedSub/Grid/ItemPrefabObject(Clone)").GetComponent<ChallengesItem>();
		Assert.Same(challenge, item.Challange);
		// A second claim, called directly on the completed item, must leave the money unchanged.
		item.OnClaimClick();
		Player.Frames(10);
		Assert.Equal(money + challenge.ChallengeStaticData.CashReward, Profile.Money);
		Restart();
		Assert.Equal(money + challenge.ChallengeStaticData.CashReward, Profile.Money);
		// After the restart the challenge is found again by its type and is still claimed.
		Assert.True(Profile.ChallengeManager.ChallengesList.Single(c => c.ChallengeStaticData.ChallengeType == challenge.ChallengeStaticData.ChallengeType).IsClaimed());
	}

	[Fact]
	public void ChallengeIsClaimedOnlyWhenAchievedAndTheTourObjectivesAchieveTheirs()
	{
		StartGame();
		Challenge challenge = Profile.ChallengeManager.ChallengesList[0];
		// Claiming a challenge not yet achieved does nothing.
		challenge.Claim();
		Assert.False(challenge.IsClaimed());
		// All the tour objectives achieved completes the objectives challenges.
		Tour.InitializeWithTeam(GameDataManager.Instance.MultiplayerStateData.PlayerTeam);
		foreach (TourObjective objective in Tour.TourObjectivesManager.TourObjectives)
			objective.Achieved = true;
		Profile.ChallengeManager.CheckChallengesRelatedToTourObjectives(Tour.TourObjectivesManager.TourObjectives);
		Assert.True(Profile.ChallengeManager.ChallengesList.Single(c => c.ChallengeStaticData.ChallengeType == ChallengeType.FILL_ALL_BONUS_OBJECTIVE_IN_A_TOUR).IsAchieved());
	}

	[Fact]
	public void TourObjectivesAreChosenByTeamValue()
	{
		StartGame();
		Tour.InitializeWithTeam(GameDataManager.Instance.MultiplayerStateData.PlayerTeam);
		// With the team value forced to 420, the primary and secondary objectives both have a
		// minimum of 416 once rounded up, below the forced value.
		Tour.PlayerTeam.SetOverridenTeamValue(420f);
		Tour.TourObjectivesManager.AssignTourObjectives();
		List<TourObjective> objectives = Tour.TourObjectivesManager.TourObjectives;
		Assert.Equal(5, objectives.Count);
		Assert.Equal(PlayerObjectiveCategory.PRIMARY, objectives[0].TourObjectiveStaticData.Category);
		Assert.Equal(PlayerObjectiveCategory.SECONDARY, objectives[1].TourObjectiveStaticData.Category);
		Assert.Equal(416, Mathf.CeilToInt(objectives[0].TourObjectiveStaticData.MinimumTeamValue));
		Assert.Equal(416, Mathf.CeilToInt(objectives[1].TourObjectiveStaticData.MinimumTeamValue));
		// Three bonus stages, apart from each other.
		List<int> stages = objectives.Skip(2).Select(o => o.ChosenEtapeNumber).ToList();
		Assert.All(objectives.Skip(2), o => Assert.Equal(PlayerObjectiveCategory.BONUS, o.TourObjectiveStaticData.Category));
		// The bonus stages rise in order with at least one stage between each pair.
		Assert.True(stages[1] > stages[0] + 1 && stages[2] > stages[1] + 1);
	}

	[Fact]
	public void AfterTheLastStageThePodiumShowsTheWinnersAndTheObjectivesAreClaimed()
	{
		CyclistData winner = null;
		EnterTour(() =>
		{
			TutorialsDone();
			Profile.OutgameTutorialOutTourFinished = true;
			Profile.OutgameTutorialOutTourCurrentStep = OutTourController.TutorialOutTour_States.NONE;
			// Stage 15 lies past the last panel, 14, so every stage is done; a total time of -1
			// puts the winner ahead of every rider.
			Tour.CurrentEtapeId = 15;
			winner = Tour.TourCyclists[30];
			winner.TotalTime = -1;
			Tour.TourObjectivesManager.TourObjectives[0].Achieved = true;
			Tour.TourObjectivesManager.TourObjectives[2].Achieved = true;
		});
		int money = Profile.Money;
		// The expected reward is the sum of the two achieved objectives' cash.
		int reward = Tour.TourObjectivesManager.TourObjectives[0].TourObjectiveStaticData.CashReward + Tour.TourObjectivesManager.TourObjectives[2].TourObjectiveStaticData.CashReward;
		// After the race of the last stage, the ranking's continue goes on to the podium.
		Player.Click("RankingToggle");
		Player.Frames(5);
		// Sends the message the ranking's continue button uses.
		Assert.True(Player.Send("RankingPanel", "GoToTourScene"));
		// As the last stage's race leaves it: the tour is over.
		Tour.TourStarted = false;
		UntilScene("Podium", 300);
		Player.Frames(10);
		Assert.Equal(winner.StaticData.FullName, Text("YellowRiderName"));
		Assert.True(Player.Click("FinalStatsButton"));
		Player.Frames(30);
		Assert.Equal(winner.StaticData.FullName, Text("00000/Rider"));
		Assert.True(Player.Click("BackButton"));
		// Back closes the final ranking.
		Assert.False(Shown("RankingPanel"));
		Assert.True(Player.Click("EndOfTourButton"));
		Player.Frames(5);
		Assert.Equal(reward.ToString(), Text("PodiumBottomBar/RewardLabel"));
		Assert.True(Player.Click("ClaimButton"));
		// Claiming goes back to the main menu, waited up to 900 frames, with the reward added.
		UntilScene("OutTour", 900);
		Assert.Equal(money + reward, Profile.Money);
		// The main menu's three end-of-tour messages, a tap each, lead on to the tournaments' message, which stays.
		for (int i = 1; i <= 3; i++)
		{
			// Each message is waited for, then dismissed with a tap.
			Assert.True(Player.Until(Localization.Localize("ID_TUTORIAL_OUTGAME_OUTTOUR_TOUR_FINISHED_TEXT_" + i), 300));
			Assert.True(Player.Click("InfoBoxWindow/InfoBoxButton"));
		}
		Assert.True(Player.Until(Localization.Localize("ID_TUTORIAL_OUTGAME_OUTTOUR_MULTIPLAYER_TEXT_1"), 300));
		Player.Frames(60);
		Assert.Equal(OutTourController.TutorialOutTour_States.MULTIPLAYER_MSG, Profile.OutgameTutorialOutTourCurrentStep);
		// Kept after a restart.
		Restart();
		Assert.Equal(money + reward, Profile.Money);
	}

	[Fact]
	public void RestDayTutorialGuidesToBuyingASilverRiderAndMakingHimLeader()
	{
		// The third tutorial is the one the stage list shows followed by a rest day, so the
		// rest-day lesson starts.
		EnterTour(() => Tour.CurrentTutorialId = 3);
		Assert.True(MenuController.Instance.IsOutgameTutorialRunning);
		Assert.Equal(MenuController.TutorialTour_States.REST_DAY_START_MSG, Profile.OutgameTutorialInTourCurrentStep);
		int money = Profile.Money;
		Assert.True(Player.Click("InfoBoxWindow"));
		Assert.Equal(MenuController.TutorialTour_States.REST_DAY_START_GO_TO_TEAM_SCREEN, Profile.OutgameTutorialInTourCurrentStep);
		// The first tap of the lesson grants 375250 coins.
		Assert.Equal(money + 375250, Profile.Money);
		Assert.True(Shown("TutorialGlowTeamButton"));
		Assert.True(Player.Click("TeamsToggle"));
		Player.Frames(5);
		Assert.Equal(MenuController.TutorialTour_States.REST_DAY_PRESS_5TH_RIDER, Profile.OutgameTutorialInTourCurrentStep);
		// With the rest of the lesson's coins landed (395,000 in all), the lesson's silver rider can be bought, and then no
		// gold rider: gold riders cost more than silver ones, silver more than bronze.
		Player.Frames(150);
		Assert.Equal(money + 395000, Profile.Money);
		var costs = GameDataManager.Instance.CyclistsStaticDataList.ToLookup(c => c.LeagueLevel, c => c.Cost);
		Assert.True(costs[LeagueCategory.BRONZE].Max() < costs[LeagueCategory.SILVER].Min() && costs[LeagueCategory.SILVER].Max() < costs[LeagueCategory.GOLD].Min());
		// Money covers the dearest silver rider, but after buying even the cheapest silver what is
		// left is below the cheapest gold.
		Assert.True(costs[LeagueCategory.SILVER].Max() <= Profile.Money && costs[LeagueCategory.GOLD].Min() > Profile.Money - costs[LeagueCategory.SILVER].Min());

		// By touch: the 5th rider's card, the silver filter, a silver rider bought with the popup's button; the bought
		// rider's card, the owned filter, and the leader's card swaps them.
		foreach (string tap in new[] { "CyclistCardPrefab(Clone)#5", "SilverButton", "InfoBoxWindow", "CyclistCardPrefab(Clone)#6", "BuyButtonParent" })
		{
			Assert.True(Player.Click(tap));
			Player.Frames(30);
		}
		// The bought rider fills the fifth slot, index 4.
		CyclistStaticData silver = Tour.PlayerTeam.Cyclists[4].StaticData;
		Assert.Equal(LeagueCategory.SILVER, silver.LeagueLevel);
		foreach (string tap in new[] { "CyclistCardPrefab(Clone)#5", "OwnedButton", "InfoBoxWindow", "CyclistCardPrefab(Clone)#8" })
		{
			Assert.True(Player.Click(tap));
			Player.Frames(30);
		}
		// The leader swap moves him to index 0.
		Assert.Equal(silver, Tour.PlayerTeam.Cyclists[0].StaticData);
		Assert.Equal(MenuController.TutorialTour_States.REST_DAY_GO_TO_STAGES, Profile.OutgameTutorialInTourCurrentStep);
	}

	[Fact]
	public void TheBikeLessonTalksTapByTapThenItsClosedBoxTakesNoMoreTaps()
	{
		StartGame();
		Assert.True(Player.Send("OutTourView", "TourSelected"));
		// The same setup EnterTour's callback would do, here before waiting on the bike lesson's
		// first message for up to 900 frames.
		TutorialsDone();
		Tour.CurrentEtapeId = 6;
		Profile.OutgameTutorialBikeFinished = false;
		Assert.True(Player.Until(Localization.Localize("ID_TUTORIAL_OUTGAME_INTOUR_BIKE_TEXT_1"), 900));
		// The lesson opens on the bikes panel.
		Assert.Same(TeamOverviewPanel.Instance.BikesPanel, TeamOverviewPanel.Instance.GetCurrentPanel());
		Assert.True(Player.Click("InfoBoxWindow"));
		Assert.True(Player.Until(Localization.Localize("ID_TUTORIAL_OUTGAME_INTOUR_BIKE_TEXT_2"), 60));
		// The challenges lesson is behind: the second message ends the lesson and the box closes.
		Assert.True(Player.Click("InfoBoxWindow"));
		Assert.Equal(MenuController.TutorialTour_States.NONE, Profile.OutgameTutorialInTourCurrentStep);
		Assert.True(Profile.OutgameTutorialBikeFinished);
		// A tap on the closed box, not asserted; only the absence of exceptions is checked.
		Player.Click("InfoBoxWindow");
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void BackLeavesTheTourForTheMainMenu()
	{
		EnterTour(TutorialsDone);
		Player.Key("Escape");
		UntilScene("OutTour", 600);
		// Leaving by Escape keeps the tour started, so it can be resumed.
		Assert.True(Tour.TourStarted);
	}
}
