using System;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

// The main menu ("OutTour") and the team screens, driven as the player drives them; results checked on the screen and in
// the saved profile after a restart.
public class MenuTests : GameTest
{
	static PlayerStateData Profile
	{
		get { return GameDataManager.Instance.PlayerStateData; }
	}

	// The main menu of a player past the first-run tutorial; setup changes the profile through the game's own API first.
	void StartPastOnboarding(Action<PlayerStateData> setup = null)
	{
		StartGame();
		Profile.OutgameTutorialOutTourFinished = true;
		Profile.OutgameTutorialOutTourCurrentStep = OutTourController.TutorialOutTour_States.NONE;
		if (setup != null)
			setup(Profile);
		Profile.SaveDynamicData();
		Restart();
	}

	// The shown card (or other component) that pick chooses.
	static T Shown<T>(Func<T, bool> pick) where T : Component
	{
		return PlayerLoop.AllObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).First(c => c != null && pick(c));
	}

	// A touch on the object, as the player's `click`.
	static void Tap(Component c)
	{
		c.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Player.Frames(1);
	}

	static bool Showing(string text)
	{
		return Player.Texts().Any(t => t.Value == text);
	}

	static void TutorialSays(string id)
	{
		Assert.True(Player.Until(Localization.Localize(id), 200), id);
	}

	[Fact]
	public void OnboardingNamesTheTeamPicksItsFlagAndJerseyThenStartsTheTour()
	{
		StartGame();
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_1");
		Player.Send("InfoBoxWindow", "Clicked");
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_2");
		Player.Click("YourTeamToggle");
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_3");
		Player.Set("TeamNameInputComponent", "  Les Rapides ");
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_4");
		Player.Send("TeamPanel", "TeamFlagClicked");
		Tap(Shown<FlagCard>(f => f.CurrentNationality == Nationality.FRANCE));
		Assert.False(Player.Find("FlagPickPopup") != null);
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_5");
		Player.Send("InfoBoxWindow", "Clicked");
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_6");
		Player.Send("TeamPanel", "TeamJerseyClicked");
		Tap(Shown<JerseyCard>(j => j.JerseyStaticData.Cost == 0 && !j.AlreadyAssignedInfoParent.activeSelf));
		int jersey = Profile.PlayerDefinedTeamJersey.JerseyDataId;
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_7");
		Player.Send("InfoBoxWindow", "Clicked");
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_8");
		Player.Send("InfoBoxWindow", "Clicked");
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_9");
		Assert.Equal(5, PlayerLoop.AllObjects().Count(go => go.activeInHierarchy && go.GetComponent<CyclistCard>() != null));
		Player.Send("InfoBoxWindow", "Clicked");
		Player.Click("PlayToggle");
		Player.Frames(5);
		Player.Click("StartParent");
		Assert.True(Player.Until("Go!", 300));
		Assert.Equal("Tour", Application.loadedLevelName);
		Assert.Empty(PlayerLoop.Exceptions);

		Restart();
		Assert.True(Profile.OutgameTutorialOutTourFinished);
		Player.Click("YourTeamToggle");
		Assert.True(Showing("Les Rapides"));
		Assert.Equal(((int)Nationality.FRANCE).ToString(), Player.Find("TeamCountryFlagSprite").GetComponent<UISprite>().spriteName);
		Assert.Equal("team_icon_" + jersey, Player.Find("TeamJerseySprite").GetComponent<UISprite>().spriteName);
		Assert.True(GameDataManager.Instance.SingleplayerStateData.TourStarted);
	}

	static TeamData Team
	{
		get { return GameDataManager.Instance.MultiplayerStateData.PlayerTeam; }
	}

	static bool Active(string name)
	{
		return Player.Find(name) != null;
	}

	[Fact]
	public void BuyingAJerseyTakesItsPriceAndDressesTheTeam()
	{
		StartPastOnboarding(p => p.Money = 1000);
		Player.Click("YourTeamToggle");
		Player.Send("TeamPanel", "TeamJerseyClicked");
		JerseyCard card = Shown<JerseyCard>(j => j.JerseyStaticData.Cost == 500);
		JerseyStaticData bought = card.JerseyStaticData;
		Tap(card);
		Assert.Equal(bought.Name.ToUpper(), Player.Find("JerseyBuyPopup/JerseyNameLabel").GetComponent<UILabel>().text);
		Player.Send("JerseyBuyPopup", "BuyButtonClicked");
		Assert.False(Active("JerseyShopPopup"));
		Assert.True(Showing("500"));
		Assert.Equal("team_icon_" + bought.JerseyDataId, Player.Find("TeamJerseySprite").GetComponent<UISprite>().spriteName);

		// An owned jersey is put back on without paying again.
		Player.Send("TeamPanel", "TeamJerseyClicked");
		Tap(Shown<JerseyCard>(j => j.JerseyStaticData.Cost == 0));
		Player.Send("TeamPanel", "TeamJerseyClicked");
		Tap(Shown<JerseyCard>(j => j.JerseyStaticData == bought));
		Assert.False(Active("JerseyBuyPopup"));
		Assert.Equal(500, Profile.Money);

		Restart();
		Assert.Equal(500, Profile.Money);
		Assert.Contains(bought.JerseyDataId, Profile.BoughtJerseysIds);
		Assert.Equal(bought.JerseyDataId, Profile.PlayerDefinedTeamJersey.JerseyDataId);
	}

	[Fact]
	public void AJerseyBeyondTheMoneyIsRefusedAndTheCoinShopOffered()
	{
		StartPastOnboarding(p => p.Money = 300);
		Player.Click("YourTeamToggle");
		Player.Send("TeamPanel", "TeamJerseyClicked");
		JerseyCard card = Shown<JerseyCard>(j => j.JerseyStaticData.Cost == 500);
		Tap(card);
		Player.Send("JerseyBuyPopup", "BuyButtonClicked");
		Assert.True(Showing(Localization.Localize("ID_NOT_ENOUGH_MONEY")));
		Assert.Equal(300, Profile.Money);
		Assert.DoesNotContain(card.JerseyStaticData.JerseyDataId, Profile.BoughtJerseysIds);
		Player.Click("YesButton");
		Assert.Equal(Player.Find("ShopPanel").GetComponent<UIPanel>(), OutTourView.Instance.GetCurrentPanel());
	}

	[Fact]
	public void BuyingARiderPutsHimInPlaceOfTheTappedOneAndTakesHisPrice()
	{
		StartPastOnboarding(p =>
		{
			p.Money = 5000;
			p.CyclistReplacementsLockedBecauseOfOutgameTutorial = false;
		});
		Player.Click("YourTeamToggle");
		CyclistData leader = Team.Cyclists[0];
		Tap(Shown<CyclistCard>(c => c.CyclistData == leader));
		Assert.True(Active("CyclistShopPopup"));
		Player.Send("CyclistShopPopup", "GoldFilterButtonClicked");
		CyclistCard card = Shown<CyclistCard>(c => c.BuyButton.activeSelf);
		CyclistStaticData rider = card.CyclistStaticData;
		Assert.Equal(LeagueCategory.GOLD, rider.LeagueLevel);
		Tap(card);
		Assert.True(Showing(Profile.CyclistNames[rider.CyclistId]));
		Player.Send("CyclistReplacePopup", "ConfirmButtonClicked");
		Assert.False(Active("CyclistShopPopup"));
		Assert.True(Showing(Profile.CyclistNames[rider.CyclistId].ToUpper()));
		Assert.Equal(rider, Team.Cyclists[0].StaticData);
		Assert.Equal(5000 - rider.Cost, Profile.Money);

		Restart();
		Assert.Equal(5000 - rider.Cost, Profile.Money);
		Assert.Contains(rider.CyclistId, Profile.BoughtCyclistsIds);
		Assert.Equal(rider.CyclistId, Team.Cyclists[0].StaticData.CyclistId);
	}

	void StartWithRidersUnlocked(int money)
	{
		StartPastOnboarding(p =>
		{
			p.Money = money;
			p.CyclistReplacementsLockedBecauseOfOutgameTutorial = false;
		});
		Player.Click("YourTeamToggle");
	}

	[Fact]
	public void ARiderBeyondTheMoneyIsRefusedAndAnOwnedOneSwapsPlacesForFree()
	{
		StartWithRidersUnlocked(100);
		CyclistData leader = Team.Cyclists[0];
		CyclistData fifth = Team.Cyclists[4];
		Tap(Shown<CyclistCard>(c => c.CyclistData == leader));
		CyclistCard dear = Shown<CyclistCard>(c => c.BuyButton.activeSelf && c.CyclistStaticData.Cost > 100);
		Tap(dear);
		Player.Send("CyclistReplacePopup", "ConfirmButtonClicked");
		Assert.True(Showing(Localization.Localize("ID_NOT_ENOUGH_MONEY")));
		Assert.Equal(100, Profile.Money);
		Assert.DoesNotContain(dear.CyclistStaticData.CyclistId, Profile.BoughtCyclistsIds);
		Player.Click("NoButton");
		Player.Send("CyclistReplacePopup", "CloseButtonClicked");

		// The owned riders: a teammate's card swaps him with the tapped one.
		Player.Send("CyclistShopPopup", "OwnedFilterButtonClicked");
		Assert.All(PlayerLoop.AllObjects().Where(go => go.activeInHierarchy && go.GetComponent<CyclistCard>() != null && go.transform.parent.name != "CyclistsCardsParent"), go => Assert.Contains(go.GetComponent<CyclistCard>().CyclistStaticData.CyclistId, Profile.BoughtCyclistsIds));
		Tap(Shown<CyclistCard>(c => c.CyclistData == null && c.CyclistStaticData == fifth.StaticData));
		Assert.Equal(fifth, Team.Cyclists[0]);
		Assert.Equal(leader, Team.Cyclists[4]);
		Assert.Equal(100, Profile.Money);
		Restart();
		Assert.Equal(fifth.StaticData.CyclistId, Team.Cyclists[0].StaticData.CyclistId);
	}

	[Fact]
	public void RenamingARiderOnHisCardIsSaved()
	{
		StartWithRidersUnlocked(0);
		CyclistData rider = Team.Cyclists[1];
		CyclistCard card = Shown<CyclistCard>(c => c.CyclistData == rider);
		Player.Set(Player.PathOf(card.CyclistNameInput.gameObject) + "#2", "Eddy");
		Assert.True(Showing("Eddy"));
		Restart();
		Assert.Equal("Eddy", Profile.CyclistNames[rider.StaticData.CyclistId]);
		Player.Click("YourTeamToggle");
		Assert.True(Showing("EDDY"));
	}

	static SingleplayerStateData Tour
	{
		get { return GameDataManager.Instance.SingleplayerStateData; }
	}

	// The team screen inside a started tour, past the tour's tutorial, with the tour's state set by setup.
	void StartTourTeamScreen(Action<SingleplayerStateData> setup)
	{
		StartPastOnboarding(p =>
		{
			p.OutgameTutorialInTourCurrentStep = MenuController.TutorialTour_States.NONE;
			p.OutgameTutorialRestDayFeatureFinished = true;
			p.CyclistReplacementsLockedBecauseOfOutgameTutorial = false;
			p.Money = 5000;
		});
		Player.Click("StartParent");
		Assert.True(Player.Until("Go!", 300));
		Player.Frames(60);
		setup(Tour);
		Player.Click("TeamsToggle");
		Assert.True(Active("TeamOverviewPanel/TeamPanel"));
	}

	[Fact]
	public void EnergyPointsGoToTheTappedRiderThenToTheWeakestUntilNoneIsLeft()
	{
		// Five riders short of 3, 3, 1, 1 and 0 points of energy (1000 each), and 7 points to give.
		StartTourTeamScreen(t =>
		{
			t.EnergyPointsAvailable = 7;
			float[] energy = { 7000f, 7000f, 9000f, 9000f, 10000f };
			for (int i = 0; i < 5; i++)
				t.PlayerTeam.Cyclists[i].Energy = energy[i];
		});
		CyclistData full = Tour.PlayerTeam.Cyclists[4];
		foreach (var cc in PlayerLoop.AllObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<CyclistCard>()).Where(c => c != null)) Console.WriteLine("DBG " + (cc.CyclistData == null ? "null" : cc.CyclistData.Energy.ToString()) + " " + cc.AddEnergyButton.isEnabled + " " + cc.AddEnergyButton.gameObject.activeInHierarchy);
		Tap(Shown<CyclistCard>(c => c.CyclistData == full).AddEnergyButton);
		Assert.Equal(7, Tour.EnergyPointsAvailable);
		Tap(Shown<CyclistCard>(c => c.CyclistData == Tour.PlayerTeam.Cyclists[2]).AddEnergyButton);
		Assert.Equal(10000f, Tour.PlayerTeam.Cyclists[2].Energy);
		foreach (var e in PlayerLoop.Exceptions) Console.WriteLine("DBG " + e);
		Assert.Equal(6, Tour.EnergyPointsAvailable);
		Player.Send("TeamPanel", "OnAutoAssignClick");
		Assert.Equal(new float[] { 10000f, 10000f, 10000f, 10000f, 10000f }, Tour.PlayerTeam.Cyclists.Select(c => c.Energy).ToArray());
		Assert.Equal(0, Tour.EnergyPointsAvailable);
		Assert.False(Player.Find("TeamOverviewPanel/TeamPanel").GetComponent<TeamPanel>().AutoAssignButton.isEnabled);
		Player.Frames(60);
		Assert.Equal("0", Player.Find("TeamOverviewPanel/TeamPanel/EnergyPointsLabel").GetComponent<UILabel>().text);
		Restart();
		Assert.Equal(0, Tour.EnergyPointsAvailable);
		Assert.Equal(10000f, Tour.PlayerTeam.Cyclists[0].Energy);
	}
}
