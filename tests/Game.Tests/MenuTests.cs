/*
 * Drives the main menu and team screens through the Player helpers (clicks, messages, typed text,
 * keys, waited-for texts and frame steps), then checks what is on screen and what the profile
 * holds. Most tests start through StartPastOnboarding, which edits the profile through
 * GameDataManager.Instance, saves it and reboots, so the menu opens without its first-run
 * tutorial. Each test that checks saving calls Restart last and reads the same values again from
 * the fresh boot. Shop and team checks go by the component found on screen (JerseyCard,
 * CyclistCard, FlagCard) rather than by a fixed path.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

// The main menu ("OutTour") and the team screens, driven as the player drives them; results checked on the screen and in
// the saved profile after a restart.
public class MenuTests : GameTest
{
	// The main menu of a player past the first-run tutorial; setup changes the profile through the game's own API first.
	void StartPastOnboarding(Action<PlayerStateData> setup = null)
	{
		// The first boot runs the real start-up; the tutorial flags are then set on the live
		// profile.
		StartGame();
		Profile.OutgameTutorialOutTourFinished = true;
		Profile.OutgameTutorialOutTourCurrentStep = OutTourController.TutorialOutTour_States.NONE;
		// Setup runs after the flags, so a test can still change any of them.
		if (setup != null)
			setup(Profile);
		// The save comes before Restart, which boots again from the saves, so the reboot starts
		// with these edits.
		Profile.SaveDynamicData();
		Restart();
	}

	// The shown card (or other component) that pick chooses.
	static T Shown<T>(Func<T, bool> pick) where T : Component
	{
		// Walks every active object and returns the first component of type T that pick accepts;
		// First throws when none matches, which fails the test. This overload sits beside the base
		// class's Shown(string).
		return PlayerLoop.AllObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).First(c => c != null && pick(c));
	}

	// A touch on the object, as the player's `click`.
	static void Tap(Component c)
	{
		// Clicks the component's own GameObject, so a card is reached without knowing its path.
		Player.Click(c.gameObject);
	}

	static bool Showing(string text)
	{
		// An exact match on any shown text: "Eddy" and "EDDY" are different answers, which the
		// rename test relies on.
		return Player.Texts().Any(t => t.Value == text);
	}

	// The riders' cards in the rider shop (a shop card shows a rider, a team card a rider of the team).
	static CyclistCard[] ShopCards()
	{
		// Returns a snapshot, so it is called again after each filter or tap that changes the
		// cards.
		return PlayerLoop.AllObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<CyclistCard>()).Where(c => c != null && c.CyclistData == null).ToArray();
	}

	// The popup is shown, and its close button hides it.
	static void ClosesOnItsButton(string popup)
	{
		// The popup must be up first, or the test fails before the click.
		Assert.True(Shown(popup));
		Player.Click(popup + "/CloseButton");
		Assert.False(Shown(popup));
	}

	static TeamData Team
	{
		// The team as the menu outside a tour shows it; tests inside a tour read Tour.PlayerTeam
		// instead.
		get { return GameDataManager.Instance.MultiplayerStateData.PlayerTeam; }
	}

	static void TutorialSays(string id)
	{
		// Waits up to 200 frames for the localized tutorial text; the id is the failure message,
		// naming the step that never came.
		Assert.True(Player.Until(Localization.Localize(id), 200), id);
	}

	[Fact]
	public void OnboardingNamesTheTeamPicksItsFlagAndJerseyThenStartsTheTour()
	{
		StartGame();
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_1");
		// The info box's Clicked message stands for tapping through the tutorial's text.
		Player.Send("InfoBoxWindow", "Clicked");
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_2");
		Player.Click("YourTeamToggle");
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_3");
		// The name is typed with spaces around it; after the restart the screen shows it trimmed,
		// as the exact-match Showing check proves.
		Player.Set("TeamNameInputComponent", "  Les Rapides ");
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_4");
		Player.Click("TeamCountryButton");
		Tap(Shown<FlagCard>(f => f.CurrentNationality == Nationality.FRANCE));
		// While the tutorial runs, picking a flag closes the picker by itself; past the tutorial
		// it needs its close button (the end of this test).
		Assert.False(Shown("FlagPickPopup"));
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_5");
		Player.Send("InfoBoxWindow", "Clicked");
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_6");
		Player.Click("TeamJerseyButton");
		// A free jersey whose "already assigned" marker is hidden, so picking it costs nothing and
		// is not refused.
		Tap(Shown<JerseyCard>(j => j.JerseyStaticData.Cost == 0 && !j.AlreadyAssignedInfoParent.activeSelf));
		// Kept to check the jersey sprite's name after the restart.
		int jersey = Profile.PlayerDefinedTeamJersey.JerseyDataId;
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_7");
		Player.Send("InfoBoxWindow", "Clicked");
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_8");
		Player.Send("InfoBoxWindow", "Clicked");
		TutorialSays("ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_9");
		// The team screen shows exactly five rider cards at this step.
		Assert.Equal(5, PlayerLoop.AllObjects().Count(go => go.activeInHierarchy && go.GetComponent<CyclistCard>() != null));
		Player.Send("InfoBoxWindow", "Clicked");
		Player.Click("PlayToggle");
		Player.Frames(5);
		Player.Click("StartParent");
		// "Go!" is awaited for up to 300 frames; the scene must then be Tour.
		Assert.True(Player.Until("Go!", 300));
		Assert.Equal("Tour", Application.loadedLevelName);
		Assert.Empty(PlayerLoop.Exceptions);

		Restart();
		Assert.True(Profile.OutgameTutorialOutTourFinished);
		Player.Click("YourTeamToggle");
		Assert.True(Showing("Les Rapides"));
		// The flag sprite is named by the nationality's number.
		Assert.Equal(((int)Nationality.FRANCE).ToString(), Player.Find("TeamCountryFlagSprite").GetComponent<UISprite>().spriteName);
		// The jersey sprite is named "team_icon_" followed by the jersey's id.
		Assert.Equal("team_icon_" + jersey, Player.Find("TeamJerseySprite").GetComponent<UISprite>().spriteName);
		Assert.True(GameDataManager.Instance.SingleplayerStateData.TourStarted);
		// Past the onboarding, the flag picker closes on its button.
		Player.Click("TeamCountryButton");
		ClosesOnItsButton("FlagPickPopup");
	}

	[Fact]
	public void BuyingAJerseyTakesItsPriceAndDressesTheTeam()
	{
		// 1000 coins and a 500 jersey: 500 must be left after the purchase.
		StartPastOnboarding(p => p.Money = 1000);
		Player.Click("YourTeamToggle");
		Player.Click("TeamJerseyButton");
		JerseyCard card = Shown<JerseyCard>(j => j.JerseyStaticData.Cost == 500);
		JerseyStaticData bought = card.JerseyStaticData;
		Tap(card);
		// The buy popup shows the jersey's name in upper case.
		Assert.Equal(bought.Name.ToUpper(), Text("JerseyBuyPopup/JerseyNameLabel"));
		Player.Click("JerseyBuyPopup/BuyButton");
		Assert.False(Shown("JerseyShopPopup"));
		// The remaining balance, 500, is on screen.
		Assert.True(Showing("500"));
		Assert.Equal("team_icon_" + bought.JerseyDataId, Player.Find("TeamJerseySprite").GetComponent<UISprite>().spriteName);

		// An owned jersey is put back on without paying again.
		Player.Click("TeamJerseyButton");
		// Changing to a free jersey and back to the bought one opens no buy popup and leaves the
		// money at 500.
		Tap(Shown<JerseyCard>(j => j.JerseyStaticData.Cost == 0));
		Player.Click("TeamJerseyButton");
		Tap(Shown<JerseyCard>(j => j.JerseyStaticData == bought));
		Assert.False(Shown("JerseyBuyPopup"));
		Assert.Equal(500, Profile.Money);

		Restart();
		Assert.Equal(500, Profile.Money);
		Assert.Contains(bought.JerseyDataId, Profile.BoughtJerseysIds);
		Assert.Equal(bought.JerseyDataId, Profile.PlayerDefinedTeamJersey.JerseyDataId);
	}

	[Fact]
	public void AJerseyBeyondTheMoneyIsRefusedAndTheCoinShopOffered()
	{
		// 300 coins cannot pay for a 500 jersey.
		StartPastOnboarding(p => p.Money = 300);
		Player.Click("YourTeamToggle");
		Player.Click("TeamJerseyButton");
		JerseyCard card = Shown<JerseyCard>(j => j.JerseyStaticData.Cost == 500);
		Tap(card);
		Player.Click("JerseyBuyPopup/BuyButton");
		Assert.True(Showing(Localization.Localize("ID_NOT_ENOUGH_MONEY")));
		Assert.Equal(300, Profile.Money);
		Assert.DoesNotContain(card.JerseyStaticData.JerseyDataId, Profile.BoughtJerseysIds);
		// Yes on the refusal dialog opens the coin shop as the current panel.
		Player.Click("YesButton");
		Assert.Equal(Player.Find("ShopPanel").GetComponent<UIPanel>(), OutTourView.Instance.GetCurrentPanel());
	}

	[Fact]
	public void BuyingARiderPutsHimInPlaceOfTheTappedOneAndTakesHisPrice()
	{
		StartPastOnboarding(p =>
		{
			// The replacement lock is lifted, else tapping a rider would not open the shop.
			p.Money = 500000;
			p.CyclistReplacementsLockedBecauseOfOutgameTutorial = false;
		});
		Player.Click("YourTeamToggle");
		CyclistData leader = Team.Cyclists[0];
		// Tapping the leader's card opens the rider shop for his place.
		Tap(Shown<CyclistCard>(c => c.CyclistData == leader));
		Assert.True(Shown("CyclistShopPopup"));
		Player.Click("GoldButton");
		// The first gold-league card still showing its buy button.
		CyclistCard card = ShopCards().First(c => c.BuyButton.activeSelf);
		CyclistStaticData rider = card.CyclistStaticData;
		Assert.Equal(LeagueCategory.GOLD, rider.LeagueLevel);
		Tap(card);
		// The rider's name comes from the profile's own name table, keyed by the rider's id.
		Assert.True(Showing(Profile.CyclistNames[rider.CyclistId]));
		Player.Click("BuyButtonParent");
		Assert.False(Shown("CyclistShopPopup"));
		// After buying, the team card shows the name in upper case.
		Assert.True(Showing(Profile.CyclistNames[rider.CyclistId].ToUpper()));
		Assert.Equal(rider, Team.Cyclists[0].StaticData);
		// With 500000 coins, the balance is 500000 less the rider's Cost, and stays so after the
		// restart.
		Assert.Equal(500000 - rider.Cost, Profile.Money);

		Restart();
		Assert.Equal(500000 - rider.Cost, Profile.Money);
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
		// A rider that is for sale and costs more than the 100 coins held.
		CyclistCard dear = ShopCards().First(c => c.BuyButton.activeSelf && c.CyclistStaticData.Cost > 100);
		Tap(dear);
		Player.Click("BuyButtonParent");
		Assert.True(Showing(Localization.Localize("ID_NOT_ENOUGH_MONEY")));
		Assert.Equal(100, Profile.Money);
		Assert.DoesNotContain(dear.CyclistStaticData.CyclistId, Profile.BoughtCyclistsIds);
		// No declines the offer after the refusal; the replace popup is still up and closes on its
		// button.
		Player.Click("NoButton");
		ClosesOnItsButton("CyclistReplacePopup");

		// The owned riders (the filter's label is a button too): a teammate's card swaps him with the tapped one.
		Player.Click("OwnedButtonLabel");
		Assert.All(ShopCards(), c => Assert.Contains(c.CyclistStaticData.CyclistId, Profile.BoughtCyclistsIds));
		// Tapping the fifth rider's card, while the leader's place is chosen, swaps the two with
		// no charge.
		Tap(ShopCards().First(c => c.CyclistStaticData == fifth.StaticData));
		Assert.Equal(fifth, Team.Cyclists[0]);
		Assert.Equal(leader, Team.Cyclists[4]);
		Assert.Equal(100, Profile.Money);
		Restart();
		Assert.Equal(fifth.StaticData.CyclistId, Team.Cyclists[0].StaticData.CyclistId);
	}

	[Fact]
	public void RenamingARiderOnHisCardIsSaved()
	{
		// No money is needed to rename.
		StartWithRidersUnlocked(0);
		CyclistData rider = Team.Cyclists[0];
		// Typed with spaces, shown trimmed.
		Player.Set("CyclistNameInput", " Eddy ");
		Assert.True(Showing("Eddy"));
		// A blank name keeps the last one.
		Player.Set("CyclistNameInput", "  ");
		Assert.True(Showing("Eddy"));
		Restart();
		Assert.Equal("Eddy", Profile.CyclistNames[rider.StaticData.CyclistId]);
		Player.Click("YourTeamToggle");
		// The team card shows the saved name in upper case after the reboot.
		Assert.True(Showing("EDDY"));
	}

	// The team screen inside a started tour, past the tour's tutorial, with the tour's state set by setup.
	void StartTourTeamScreen(Action<SingleplayerStateData> setup)
	{
		StartPastOnboarding(p =>
		{
			p.OutgameTutorialInTourCurrentStep = MenuController.TutorialTour_States.NONE;
			p.OutgameTutorialRestDayFeatureFinished = true;
			p.CyclistReplacementsLockedBecauseOfOutgameTutorial = false;
		});
		// Starts the tour from the menu and waits for the race to begin.
		Player.Click("StartParent");
		Assert.True(Player.Until("Go!", 300));
		// Sixty frames pass before setup runs, and setup edits the live tour state that the team
		// screen then shows.
		Player.Frames(60);
		setup(Tour);
		Player.Click("TeamsToggle");
		Assert.True(Shown("TeamOverviewPanel/TeamPanel"));
	}

	[Fact]
	public void EnergyPointsGoToTheTappedRiderThenToTheWeakestUntilNoneIsLeft()
	{
		// Five riders short of 3, 3, 1, 1 and 0 points of energy (1000 each), and 8 points to give.
		StartTourTeamScreen(t =>
		{
			t.EnergyPointsAvailable = 8;
			// Each point of energy is 1000 up to 10000, so these riders lack 3, 3, 1, 1 and 0
			// points: exactly the 8 on hand.
			float[] energy = { 7000f, 7000f, 9000f, 9000f, 10000f };
			for (int i = 0; i < 5; i++)
				t.PlayerTeam.Cyclists[i].Energy = energy[i];
		});
		CyclistData full = Tour.PlayerTeam.Cyclists[4];
		// The full rider's button takes nothing: still 8 points.
		Tap(Shown<CyclistCard>(c => c.CyclistData == full).AddEnergyButton);
		Assert.Equal(8, Tour.EnergyPointsAvailable);
		// Rider 2 goes from 9000 to 10000, leaving 7 points.
		Tap(Shown<CyclistCard>(c => c.CyclistData == Tour.PlayerTeam.Cyclists[2]).AddEnergyButton);
		Assert.Equal(10000f, Tour.PlayerTeam.Cyclists[2].Energy);
		Assert.Equal(7, Tour.EnergyPointsAvailable);
		// Auto-assign spreads the 7 left as 3 + 3 + 1, filling every rider and leaving none.
		Assert.True(Player.Click("AutoAssignButton"));
		Assert.Equal(new float[] { 10000f, 10000f, 10000f, 10000f, 10000f }, Tour.PlayerTeam.Cyclists.Select(c => c.Energy).ToArray());
		Assert.Equal(0, Tour.EnergyPointsAvailable);
		// With no points left the auto-assign button is disabled.
		Assert.False(Player.Find("TeamOverviewPanel/TeamPanel").GetComponent<TeamPanel>().AutoAssignButton.isEnabled);
		// The points label is checked after 60 frames.
		Player.Frames(60);
		Assert.Equal("0", Text("TeamOverviewPanel/TeamPanel/EnergyPointsLabel"));
		Assert.Empty(PlayerLoop.Exceptions);
		Restart();
		Assert.Equal(0, Tour.EnergyPointsAvailable);
		Assert.Equal(10000f, Tour.PlayerTeam.Cyclists[0].Energy);
	}

	[Fact]
	public void ReplacementsInTheTourWaitForARestDayAndAreCounted()
	{
		// Two riders bought before the tour, out of the team.
		int[] owned = null;
		StartTourTeamScreen(t =>
		{
			// One replacement is allowed this tour.
			t.ReplacementsCounter = 1;
			// Two paid riders outside the team are added to the owned list, so they appear under
			// the owned filter.
			owned = GameDataManager.Instance.CyclistsStaticDataList.Where(c => c.Cost > 0 && t.PlayerTeam.Cyclists.All(m => m.StaticData != c)).Take(2).Select(c => c.CyclistId).ToArray();
			Profile.BoughtCyclistsIds.AddRange(owned);
		});
		// Without a rest day, tapping a rider shows the "not available now" popup and no shop.
		Tap(Shown<CyclistCard>(c => c.CyclistData == Tour.PlayerTeam.Cyclists[0]));
		Assert.True(Showing(Localization.Localize("ID_TEAM_TOUR_REPLACEMENTS_NOT_AVAILABLE_NOW_POPUP_TITLE")));
		Assert.False(Shown("CyclistShopPopup"));
		Player.Click("NoButton");

		// On a rest day one owned rider comes in, then the counter is spent.
		Tour.RestDayEnabled = true;
		CyclistData replaced = Tour.PlayerTeam.Cyclists[0];
		Tap(Shown<CyclistCard>(c => c.CyclistData == replaced));
		Player.Click("OwnedButton");
		Tap(ShopCards().First(c => c.CyclistStaticData.CyclistId == owned[0]));
		// An owned rider is assigned, not bought: he takes the replaced rider's energy and uses up
		// the one replacement.
		Player.Click("AssignButtonParent");
		Assert.Equal(owned[0], Tour.PlayerTeam.Cyclists[0].StaticData.CyclistId);
		Assert.Equal(replaced.Energy, Tour.PlayerTeam.Cyclists[0].Energy);
		Assert.Equal(0, Tour.ReplacementsCounter);
		Assert.Contains(replaced.StaticData.CyclistId, Tour.ReplacedCyclistsIds);
		Tap(Shown<CyclistCard>(c => c.CyclistData == Tour.PlayerTeam.Cyclists[1]));
		Player.Click("OwnedButton");
		// The rider sent out is marked as already replaced in this tour.
		Assert.True(ShopCards().First(c => c.CyclistStaticData == replaced.StaticData).AlreadyReplacedInTheTourParentObject.activeSelf);
		Tap(ShopCards().First(c => c.CyclistStaticData.CyclistId == owned[1]));
		// With the counter at 0, the second owned rider is refused with the counter message and no
		// replace popup.
		Assert.True(Showing(Localization.Localize("ID_TEAM_CYCLIST_REPLACE_UNAVAILABLE_DUE_TO_COUNTER_TITLE")));
		Assert.False(Shown("CyclistReplacePopup"));
		Restart();
		Assert.Equal(0, Tour.ReplacementsCounter);
		Assert.Equal(owned[0], Tour.PlayerTeam.Cyclists[0].StaticData.CyclistId);
	}

	[Fact]
	public void ABikePartIsBoughtLevelByLevelRefusedWhenShortAndFullyUpgradedAtAQuarterOff()
	{
		StartPastOnboarding(p =>
		{
			// 600 coins: enough for two wheel levels and not a third, as the check after the loop
			// asserts.
			p.Money = 600;
			p.OutgameTutorialBikeFinished = true;
		});
		BikeStaticData bikes = GameDataManager.Instance.BikeStaticData;
		Player.Click("BikesToggle");
		// The wheels, picked by their part's button: its round button turns yellow, the others stay blue.
		Assert.True(Player.Click("PartButtons1"));
		Player.Frames(30);
		Assert.True(Shown("BikeButtons1/YellowImage") && Shown("BikeButtons0/BlueImage") && !Shown("BikeButtons1/BlueImage"));
		int first = Profile.BikeData.GetCurrentLevel(BikePartType.WHEEL);
		for (int level = first + 1; level <= first + 2; level++)
		{
			// The price of the part after level - 1 is what buying the next level costs.
			int price = bikes.GetNextPart(BikePartType.WHEEL, level - 1).Price;
			int money = Profile.Money;
			Assert.True(Player.Click("PanelButtonBuy/BuyButton"));
			Assert.Equal(price.ToString(), Text("BikesUpgradePopup/CostLabel"));
			Assert.True(Player.Click("BikesUpgradePopup/BuyButton"));
			Assert.Equal(level, Profile.BikeData.GetCurrentLevel(BikePartType.WHEEL));
			Assert.Equal(money - price, Profile.Money);
			// The screen shows the level reached over the number of wheel parts.
			Assert.True(Showing(level + "/" + bikes.GetBikeParts(BikePartType.WHEEL).Count));
		}
		int left = Profile.Money;
		Assert.True(bikes.GetNextPart(BikePartType.WHEEL, first + 2).Price > left);
		Assert.True(Player.Click("PanelButtonBuy/BuyButton"));
		Assert.True(Showing(Localization.Localize("ID_NOT_ENOUGH_MONEY")));
		Player.Click("NoButton");
		Assert.Equal(first + 2, Profile.BikeData.GetCurrentLevel(BikePartType.WHEEL));
		Restart();
		Assert.Equal(first + 2, Profile.BikeData.GetCurrentLevel(BikePartType.WHEEL));
		Assert.Equal(left, Profile.Money);

		// The full upgrade is refused for want of coins, with its full cost; then bought with just that.
		int cost = bikes.GetFullUpgradeValue(Profile.BikeData);
		Player.Click("BikesToggle");
		Assert.True(Player.Click("ButtonFullUpgrade"));
		Assert.True(Showing("The full upgrade costs " + cost + " coins."));
		Player.Click("NoButton");
		// Exactly that cost is given, so buying leaves 0 coins and no parts left to buy.
		Profile.Money = cost;
		Assert.True(Player.Click("ButtonFullUpgrade"));
		Player.Click("YesButton");
		Assert.Equal(0, Profile.Money);
		Assert.Equal(0, bikes.GetNumberOfRemainingParts(Profile.BikeData));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void OptionsTogglesTurnedOffStayOffAfterARestart()
	{
		StartPastOnboarding();
		Player.Click("OptionsToggle");
		Player.Click("MusicToggle");
		Player.Click("SFXToggle");
		Player.Click("PushToggle");
		// Twenty frames pass before the profile's three settings are read.
		Player.Frames(20);
		Assert.False(Profile.MusicOn || Profile.SoundOn || Profile.PushNotificationsOn);
		Restart();
		Assert.False(Profile.MusicOn || Profile.SoundOn || Profile.PushNotificationsOn);
		Player.Click("OptionsToggle");
		Player.Frames(20);
		// An off switch's knob sits left of centre after the options screen reopens.
		Assert.True(Player.Find("MusicToggle/Switch").transform.localPosition.x < 0);
		Player.Click("MusicToggle");
		Assert.True(Profile.MusicOn);
	}

	[Fact]
	public void EscapeAsksBeforeQuittingAndBacksOutOfCreditsAndPartners()
	{
		StartPastOnboarding();
		Player.Click("OptionsToggle");
		Player.Send("OutTourView", "CreditsClicked");
		Player.Frames(10);
		Assert.True(Showing(Localization.Localize("ID_CREDITS_BIG_LABEL")));
		// Escape from the credits goes back to the options panel.
		Player.Key("Escape");
		Assert.Equal(Player.Find("OptionsPanel").GetComponent<UIPanel>(), OutTourView.Instance.GetCurrentPanel());
		Player.Send("OutTourView", "PartnersClicked");
		// Visiting the partner's site is recorded as an opened URL.
		Player.Send("PartnersPanel", "VisitFestinaSite");
		Assert.Contains("http://www.festina.com/", PlayerLoop.OpenedUrls);
		Player.Key("Escape");
		// After the second Escape the quit confirmation shows.
		Player.Key("Escape");
		Assert.True(Showing(Localization.Localize("ID_QUIT_GAME_CONFIRMATION")));
		// Escape on the confirmation closes it without quitting; only Yes quits.
		Player.Key("Escape");
		Assert.False(Shown("ConfirmationPopup"));
		Assert.False(PlayerLoop.QuitRequested);
		Player.Key("Escape");
		Player.Click("YesButton");
		Assert.True(PlayerLoop.QuitRequested);
	}

	[Fact]
	public void HelpShowsTheScreensPagesOneTapAfterTheOther()
	{
		StartPastOnboarding();
		Player.Click("YourTeamToggle");
		Player.Click("TeamPanel/HelpButton");
		Assert.True(HelpController.Instance.HelpEnabled);
		// The team screen's help starts at page 5.
		Assert.True(Shown("HelpController/Panels5"));
		Player.Click("Panels5");
		Assert.True(Shown("HelpController/Panels6"));
		Assert.True(HelpController.Instance.HelpEnabled);
		Player.Key("Escape");
		// Escape during help opens no quit confirmation.
		Assert.False(Shown("ConfirmationPopup"));
		// Tapping page 6 ends the help; no page 7 follows.
		Player.Click("Panels6");
		Assert.False(HelpController.Instance.HelpEnabled);
		Assert.False(Shown("HelpController/Panels7"));
	}

	[Fact]
	public void TheRateAppPopupComesOnceAtTheFifteenthLaunchAndItsRateButtonOpensTheStore()
	{
		// The count is set to 14 before the reboot, and the boot that follows shows the popup at
		// full alpha.
		StartPastOnboarding(p => p.RateAppPopupLaunchCount = 14);
		Assert.Equal(1f, Player.Find("RateAppPopup").GetComponent<UIPanel>().alpha);
		Player.Click("RateButton");
		Assert.Contains(Globals.RATE_APP_LINK, PlayerLoop.OpenedUrls);
		// Thirty frames after the rate button, the popup has faded out, and it stays hidden on the
		// next launch.
		Player.Frames(30);
		Assert.Equal(0f, Player.Find("RateAppPopup").GetComponent<UIPanel>().alpha);
		Restart();
		Assert.Equal(0f, Player.Find("RateAppPopup").GetComponent<UIPanel>().alpha);
	}

	[Fact]
	public void RestartingTheTourAfterTheConfirmStartsItAfresh()
	{
		StartPastOnboarding();
		Player.Click("StartParent");
		Assert.True(Player.Until("Go!", 300));
		Restart();
		// A started tour shows Resume instead of Start after the reboot.
		Assert.True(Shown("ResumeParent"));
		Player.Send("OutTourView", "ResetTourClicked");
		// No keeps the tour; only Yes resets it, and the reset is saved.
		Player.Click("NoButton");
		Assert.True(GameDataManager.Instance.SingleplayerStateData.TourStarted);
		Player.Send("OutTourView", "ResetTourClicked");
		Player.Click("YesButton");
		Assert.False(GameDataManager.Instance.SingleplayerStateData.TourStarted);
		Assert.True(Shown("StartParent"));
		Restart();
		Assert.False(GameDataManager.Instance.SingleplayerStateData.TourStarted);
	}

	[Fact]
	public void TheJerseyShopFiltersByLeagueAndTurnsItsPagesWithTheArrows()
	{
		StartPastOnboarding();
		Player.Click("YourTeamToggle");
		Player.Click("TeamJerseyButton");
		Player.Click("JerseyShopPopup/SilverButton");
		JerseyCard[] cards = PlayerLoop.AllObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<JerseyCard>()).Where(c => c != null).ToArray();
		Assert.NotEmpty(cards);
		// Under the silver filter every shown jersey is silver.
		Assert.All(cards, c => Assert.Equal(LeagueCategory.SILVER, c.JerseyStaticData.League));
		Player.Click("JerseyShopPopup/AllButtonLabel");
		UIToggle[] pages = Player.Find("JerseyShopPopup/ScrollPointsParent").GetComponentsInChildren<UIToggle>();
		// With all leagues shown there are three page dots.
		Assert.Equal(3, pages.Length);
		Player.Frames(30);
		Assert.True(pages[0].value);
		// The pages go round: the right arrow pulls the cards right, the last page in from the left.
		Player.Send("JerseyShopPopup", "RightArrowClicked");
		Player.Frames(60);
		// From the first page the right arrow wraps round to the last.
		Assert.True(pages[2].value);
		Player.Send("JerseyShopPopup", "LeftArrowClicked");
		Player.Frames(60);
		Assert.True(pages[0].value);
		// A jersey's buy popup closes back to the shop, then the shop closes.
		Tap(cards.First(c => c.JerseyStaticData.Cost > 0));
		ClosesOnItsButton("JerseyBuyPopup");
		ClosesOnItsButton("JerseyShopPopup");
	}

	[Fact]
	public void TheTournamentTileComesOnceTheChallengesAreLearntAndLeadsToTheLogin()
	{
		StartPastOnboarding();
		// Before the challenges tutorial is done, the tournament tile is hidden.
		Assert.False(Shown("OutTourMultiplayerButton"));
		// The play tab's help shows both tiles, and hides the locked one again.
		Player.Click("OutTourView/HelpButton");
		Assert.True(Shown("OutTourMultiplayerButton"));
		Player.Click("Panels0");
		Assert.False(Shown("OutTourMultiplayerButton"));

		// Both flags are saved and the game rebooted, after which the tile shows and leads to the
		// tournament panel.
		Profile.OutgameTutorialChallengesFinished = true;
		Profile.OutgameTutorialMultiplayerInviteFinished = true;
		Profile.SaveDynamicData();
		Restart();
		Assert.True(Showing(Localization.Localize("ID_NO_TOURNAMENTS")));
		Player.Click("OutTourMultiplayerButton");
		Assert.Equal(Player.Find("TournamentPanel").GetComponent<UIPanel>(), OutTourView.Instance.GetCurrentPanel());
	}
}
