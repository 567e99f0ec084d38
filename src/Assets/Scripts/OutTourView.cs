/*
 * Drives the out-of-tour menu screen by switching the visible UIPanel through SetCurrentPanel.
 * That method hides the old panel and sets the back button, help button, background dimming,
 * bottom bar and badges for the new one. Tab and button handlers play a select sound, log a
 * navigation analytics event with a visit count, and then switch panel; the Escape key is routed
 * onto the same handlers. Update watches the player's money each frame, drains queued
 * notifications, and runs a timeout that shows a connection error if the loading indicator stays
 * up too long. As a ConfirmationPopupDelegate, the view receives the restart-tour answer in
 * popupDismissedWithConfirmation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class OutTourView : MonoBehaviour, ConfirmationPopupDelegate
{
	/// <summary>
	/// Seconds the loading indicator may stay visible after MultiplayerSelected starts a tournament
	/// load before Update hides it and shows a connection error.
	/// </summary>
	private const float TOURNAMENTS_LOADING_TIMEOUT = 12f;
	
	/// <summary>
	/// Set in Start and cleared in OnDestroy, so it is null before Start runs and after the view is
	/// destroyed.
	/// </summary>
	public static OutTourView Instance;
	
	public UIPanel OutTourPlayPanel;
	public UIPanel TeamPanel;
	public UIPanel BikesPanel;
	public UIPanel ChallengesPanel;
	public UIPanel OptionsPanel;
	public UIPanel TournamentPanel;
	public UIPanel PartnersPanel;
	public UIPanel CreditsPanel;
	public UIPanel ShopPanel;
	public GameObject ChallengesBadge;
	public GameObject BikeBadge;
	public UILabel ChallengesBadgeLabel;
	public GameObject BackButton;
	public GameObject HelpButton;
	
	public UILabel CurrencyLabel;
	
	public GameObject BottomUI;
	
	public UIToggle PlayToggle;
	public UIToggle YourTeamToggle;
	public UIToggle BikesToggle;
	public UISprite BikesOffSprite;
	public UILabel BikeLabel;
	public UIToggle ChallengesToggle;
	public UISprite ChallengesOffSprite;
	public UILabel ChallengesLabel;
	public UIToggle OptionsToggle;
	
	public GameObject ChallengesBackground;
	
	public GameObject InfiniteLoading;
	
	/// <summary>
	/// Panel whose GameObject was last activated; in this class it changes only inside
	/// SetCurrentPanel.
	/// </summary>
	private UIPanel currentPanel;
	/// <summary>
	/// Panel to return to when leaving the shop; only ShopClicked records it, so backing out of the
	/// shop restores whichever panel opened it.
	/// </summary>
	private UIPanel previousPanel;
	
	/// <summary>
	/// Counts down in Update while positive; zero means no tournament load is being timed.
	/// </summary>
	private float tournamentsLoadingTimeoutTimer;
	
	/// <summary>
	/// Money value last written to CurrencyLabel; the -1 start makes the first Update write the
	/// label for any non-negative balance.
	/// </summary>
	private int currencyLabelValue = -1;
	
	public UIPanel GetCurrentPanel()
	{
		return currentPanel;
	}
	
	// Use this for initialization
	void Start ()
	{
		Instance = this;
		
		// Opening on the play panel through SetCurrentPanel also applies that panel's dimming,
		// button visibility and badges.
		SetCurrentPanel(OutTourPlayPanel);
		
		DisableBikeButtonIfTutorialNotFinished(BikesOffSprite, BikeLabel);
		DisableChallengesButtonIfTutorialNotFinished(ChallengesOffSprite, ChallengesLabel);
	}
	
	/// <summary>
	/// Static so callers can pass their own sprite and label. It greys out the bikes button while
	/// the bike tutorial flag is false and shows the tutorial blocking area on whichever of
	/// OutTourController and MenuController exists.
	/// </summary>
	public static void DisableBikeButtonIfTutorialNotFinished(UISprite bikesOffSprite, UILabel bikeLabel)
	{
		bikesOffSprite.spriteName = Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialBikeFinished ? "my_bikes" : "my_bikes_disabled";
		bikeLabel.color = Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialBikeFinished ? Color.white : new Color(0.443f, 0.443f, 0.443f);
		
		// Either controller instance may be null, so each blocking area is updated only when its
		// controller is present.
		if (OutTourController.Instance != null)
		{
			OutTourController.Instance.TutorialBlockArea_BikesButtonBlocked.SetActive(!Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialBikeFinished);
		}
		
		if (MenuController.Instance != null)
		{
			MenuController.Instance.TutorialBlockArea_BikesButtonBlocked.SetActive(!Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialBikeFinished);
		}
	}
	
	/// <summary>
	/// Same pattern as the bike version, driven by the challenges tutorial flag instead.
	/// </summary>
	public static void DisableChallengesButtonIfTutorialNotFinished(UISprite challengesOffSprite, UILabel challengesLabel)
	{
		challengesOffSprite.spriteName = Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished ? "challenges" : "challenges_disabled";
		challengesLabel.color = Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished ? Color.white : new Color(0.443f, 0.443f, 0.443f);
		
		if (OutTourController.Instance != null)
		{
			OutTourController.Instance.TutorialBlockArea_ChallengesButtonBlocked.SetActive(!Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished);
		}
		
		if (MenuController.Instance != null)
		{
			MenuController.Instance.TutorialBlockArea_ChallengesButtonBlocked.SetActive(!Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished);
		}
	}
	
	public void Update()
	{
		// Comparing against the cached value means the label string is rebuilt only when the
		// balance changes, not on every frame.
		if (currencyLabelValue != Singleton<GameDataManager>.Instance.PlayerStateData.Money)
		{
			CurrencyLabel.text = Singleton<GameDataManager>.Instance.PlayerStateData.Money.ToString();
			currencyLabelValue = Singleton<GameDataManager>.Instance.PlayerStateData.Money;
		}
		
		// Queued notifications are drained on every frame while this view is updating.
		Singleton<NotificationManager>.Instance.DequeueNotifications();
		
		// Escape is ignored while help is shown. Otherwise it is handled in priority order: a
		// running tutorial asks to close, and credits or partners return to options. An open
		// confirmation popup is declined, and a team popup is closed. Any top-level tab asks to
		// close, and anything else, such as tournament or shop, goes back.
		if (Input.GetKeyUp(KeyCode.Escape) && HelpController.Instance.HelpEnabled == false)
		{
			if (OutTourController.Instance != null && OutTourController.Instance.IsOutgameTutorialRunning)
			{
				OutTourController.Instance.ShowClosePopup();
			}
			
			else if (currentPanel == CreditsPanel || currentPanel == PartnersPanel)
			{
				// Returns to options through the same handler as the options tab, so the
				// navigation event is logged as well.
				OptionsClicked();
			}
			else if (ConfirmationPopup.Instance.gameObject.activeInHierarchy)
			{
				// Declines the popup as if its No button were pressed; null is passed because no
				// button object triggered it.
				ConfirmationPopup.Instance.NoBtnPressed(null);
			}
			else if (currentPanel == TeamPanel && TeamPanel.GetComponent<TeamPanel>().AnyPopupDisplayed())
			{
				TeamPanel.GetComponent<TeamPanel>().HandleBackKey();
			}
			else if (currentPanel == OutTourPlayPanel || currentPanel == TeamPanel || currentPanel == BikesPanel || currentPanel == ChallengesPanel || currentPanel == OptionsPanel)
			{
				OutTourController.Instance.ShowClosePopup();
			}
			else //Should go back
			{
				BackButtonClicked();
			}
		}
		
		// The countdown runs only while the loading indicator is active. If the indicator is
		// hidden early, the timer is zeroed, so a later display does not resume an old countdown.
		// At 60 fps, the 12-second value lasts about 720 frames.
		if (tournamentsLoadingTimeoutTimer > 0f && InfiniteLoading.activeSelf)
		{
			tournamentsLoadingTimeoutTimer -= Time.deltaTime;
			
			if (tournamentsLoadingTimeoutTimer <= 0f)
			{
				InfiniteLoading.SetActive(false);
				ConfirmationPopup.Instance.ShowError(Localization.instance.Get("ID_CONNECTION_ERROR"), Localization.instance.Get("ID_CHECK_INTERNET"));
			}
		}
		else
		{
			tournamentsLoadingTimeoutTimer = 0f;
		}
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	public void PlayClicked()
	{
		// The tutorial step is reported before the toggle check, so it happens whether or not the
		// tab switches.
		OutTourController.Instance.VerifyTutorialAction(OutTourController.TutorialOutTour_States.GO_TO_MAIN_MENU);
		
		// Acting only when the toggle's value is true ignores the callback from a tab being turned
		// off.
		if (PlayToggle.value)
		{
			Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
			Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.Panels.OUTTOUR_PLAY);
			// The dictionary is replaced by AddParam's return value, and then gets the visit count
			// read from VisitedPanels after PanelVisited has been called.
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict =  FlurryDataHelper.AddParam(dict, "stage_tour_ID");
			dict.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[(int)FlurryDataHelper.Panels.OUTTOUR_PLAY].ToString());
			FlurryPluginManager.LogEvent("nav_leagues", dict);
			SetCurrentPanel(OutTourPlayPanel);
		}
	}
	
	public void YourTeamClicked()
	{
		if (YourTeamToggle.value)
		{
			Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
			
			// The team panel is re-initialised from the multiplayer team on every visit, before it
			// becomes visible.
			TeamPanel.GetComponent<TeamPanel>().Init(global::TeamPanel.TeamPanelType.MULTIPLAYER,Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam);
			
			SetCurrentPanel(TeamPanel);
		}
		
		// Reported after the switch and regardless of the toggle state.
		OutTourController.Instance.VerifyTutorialAction(OutTourController.TutorialOutTour_States.MSG_GO_TO_TEAM_SCREEN);
	}
	
	public void BikeClicked()
	{
		if (BikesToggle.value)
		{
			Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
			SetCurrentPanel(BikesPanel);
		}	
	}
	
	public void ChallengesClicked()
	{
		if (ChallengesToggle.value)
		{
			Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
			SetCurrentPanel(ChallengesPanel);	
			
			ChallengesPanel.GetComponent<ChallengesPanel>().HideTourObjectives();
			ChallengesPanel.GetComponent<ChallengesPanel>().UpdateBadge();
		}	
	}
	
	public void OptionsClicked()
	{
		// The currentPanel check stops a repeat visit log and panel reset when options is already
		// showing.
		if (OptionsToggle.value && currentPanel != OptionsPanel)
		{
			Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
			
			Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.Panels.OUTTOUR_OPTIONS);
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict =  FlurryDataHelper.AddParam(dict, "stage_tour_ID");
			dict.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[(int)FlurryDataHelper.Panels.OUTTOUR_OPTIONS].ToString());
			FlurryPluginManager.LogEvent("nav_options", dict);
			SetCurrentPanel(OptionsPanel);
		}	
	}
	
	/// <summary>
	/// Logs the panel being left as lower-case "nav_" plus its GameObject name, so a panel named
	/// ShopPanel gives "nav_shoppanel". It then steps back: tournament goes to play, credits or
	/// partners go to options, and the shop goes to the remembered panel. Any other panel stays
	/// current after logging.
	/// </summary>
	public void BackButtonClicked()
	{
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
		
		Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.Panels.BACK_OUTTOUR);
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("last_nav_event", ("nav_"+currentPanel.name).ToLower());
		dict =  FlurryDataHelper.AddParam(dict, "stage_tour_ID");
		dict.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[(int)FlurryDataHelper.Panels.BACK_OUTTOUR].ToString());
		FlurryPluginManager.LogEvent("nav_back", dict);
		
		
		if(currentPanel == TournamentPanel)
		{
			SetCurrentPanel(this.OutTourPlayPanel);
		}
		else if (currentPanel == CreditsPanel || currentPanel == PartnersPanel)
		{
			SetCurrentPanel(OptionsPanel);
		}
		else if (currentPanel == ShopPanel)
		{
			SetCurrentPanel(previousPanel);
		}
	}
	
	public void CreditsClicked()
	{
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
		Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.Panels.OUTTOUR_CREDITS);
		
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict =  FlurryDataHelper.AddParam(dict, "stage_tour_ID");
		dict.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[(int)FlurryDataHelper.Panels.OUTTOUR_CREDITS].ToString());
		FlurryPluginManager.LogEvent("nav_credits", dict);
		
		SetCurrentPanel(CreditsPanel);
	}
	
	public void PartnersClicked()
	{
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
		Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.Panels.OUTTOUR_PARTNERS);
		
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict =  FlurryDataHelper.AddParam(dict, "stage_tour_ID");
		dict.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[(int)FlurryDataHelper.Panels.OUTTOUR_PARTNERS].ToString());
		FlurryPluginManager.LogEvent("nav_partners", dict);
		
		SetCurrentPanel(PartnersPanel);
	}
	
	public void ShopClicked()
	{
		// Selecting the shop while already on it does nothing, which also keeps previousPanel from
		// being set to the shop itself.
		if (currentPanel != ShopPanel)
		{
			Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.Panels.SHOP_FROM_OUTTOUR);
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict =  FlurryDataHelper.AddParam(dict, "stage_tour_ID");
			dict.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[(int)FlurryDataHelper.Panels.SHOP_FROM_OUTTOUR].ToString());
			FlurryPluginManager.LogEvent("nav_more_currency", dict);
			
			// A failed store connection is reported once and then cleared before the shop loads
			// again.
			if (Singleton<InAppManager>.Instance.ConnectionFailed)
			{
				Singleton<NotificationManager>.Instance.ShowNotificationFailure(Localization.Localize("SHOP_FAIL_TITLE"), Localization.Localize("SHOP_FAIL_DESCRIPTION"));
				Singleton<InAppManager>.Instance.ResetConnectionFailed();
			}
			
			ShopPanel.gameObject.GetComponent<ShopPanel>().LoadShop();
			// Must be recorded before SetCurrentPanel replaces currentPanel.
			previousPanel = currentPanel;
			SetCurrentPanel(ShopPanel);
		}
	}
	
	/// <summary>
	/// Sets the tab toggles only and does not call SetCurrentPanel itself.
	/// </summary>
	public void JumpToTeamPanel()
	{
		PlayToggle.Set(false);
		YourTeamToggle.Set(true);
		BikesToggle.Set(false);
		ChallengesToggle.Set(false);
		OptionsToggle.Set(false);
	}
	
	public void ResetTourClicked()
	{
		// Passing this view as the delegate routes the answer to popupDismissedWithConfirmation.
		ConfirmationPopup.Instance.Show(Localization.instance.Get("ID_RESTART_TOUR_CONFIRMATION_POPUP_TITLE"), Localization.instance.Get("ID_RESTART_TOUR_CONFIRMATION_POPUP_DESCRIPTION"), this, false);
	}
	
	public void popupDismissedWithConfirmation(bool confirmed)
	{
		// Only a confirmed answer acts: the play panel is shown and its toggle turned on before
		// the controller resets the tour.
		if(confirmed)
		{
			Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.Panels.OUTTOUR_RESTARTTOUR);
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict =  FlurryDataHelper.AddParam(dict, "stage_tour_ID");
			dict.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[(int)FlurryDataHelper.Panels.OUTTOUR_RESTARTTOUR].ToString());
			FlurryPluginManager.LogEvent("nav_restart_tour", dict);
			SetCurrentPanel(OutTourPlayPanel);
			PlayToggle.value = true;
			OutTourController.Instance.ResetTourButtonClicked();
		}
	}
	
	public void TourSelected()
	{
		OutTourController.Instance.VerifyTutorialAction(OutTourController.TutorialOutTour_States.PRESS_PLAY);
		
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
		// A tour that has not started is seeded from the multiplayer team and given the stage
		// screen as its subscreen. A tour in progress keeps its data and subscreen.
		if (!Singleton<GameDataManager>.Instance.SingleplayerStateData.TourStarted)
		{
			Singleton<GameDataManager>.Instance.SingleplayerStateData.InitializeWithTeam(Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam);			
			Globals.SUBSCREEN_TO_LOAD = "StageScreen";
		}
		
		Globals.SCENE_TO_LOAD = "Tour";
		
		// The Loading scene is requested from the completion callback, so it loads only after the
		// main panels finish fading.
		UIHelper.FadePanels(OutTourController.Instance.MainPanelsParent,null,3f, null, delegate
		{
			SceneRedirector.LoadScene("Loading");
		});
	}
	
	public void MultiplayerSelected()
	{
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
		
		Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.Panels.OUTTOUR_MULTIPLAYER);
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[(int)FlurryDataHelper.Panels.OUTTOUR_MULTIPLAYER].ToString());
		FlurryPluginManager.LogEvent("nav_multi_login", dict);
		
		// When FB.IsLoggedIn is true, the tournament panel's play action starts at once and the
		// loading timeout is armed. Otherwise, the tournament panel is shown first.
		if (FB.IsLoggedIn)
		{
			TournamentPanel.GetComponent<TournamentPanel>().PlayButtonClicked();
			tournamentsLoadingTimeoutTimer = TOURNAMENTS_LOADING_TIMEOUT;
		}
		else
		{
			SetCurrentPanel(TournamentPanel);
		}
	}
	
	public void ShowHelp()
	{
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
		
		// Each tab maps to a fixed help page index. Other panels show nothing, matching the help
		// button being hidden on them in SetCurrentPanel.
		if (currentPanel == OutTourPlayPanel)
		{
			HelpController.Instance.ShowPanel(0);
		}
		else if (currentPanel == ChallengesPanel)
		{
			HelpController.Instance.ShowPanel(10);
		}
		else if (currentPanel == TeamPanel)
		{
			HelpController.Instance.ShowPanel(5);
		}
		else if (currentPanel == BikesPanel)
		{
			HelpController.Instance.ShowPanel(12);
		}
	}
	
	/// <summary>
	/// Order matters here. The old panel is hidden and its extras undone, such as the challenges
	/// background or the bottom UI hidden by the shop. Then the new panel's extras are applied,
	/// currentPanel is reassigned, the panel is activated and the badges are recomputed. Among the
	/// tabs, only the bikes panel is left undimmed.
	/// </summary>
	public void SetCurrentPanel(UIPanel thisPanel)
	{
		if (currentPanel != null)
		{
			NGUITools.SetActive(currentPanel.gameObject, false);
		}
		
		// Tested before currentPanel is reassigned, so switching from challenges to challenges
		// turns the background off and then on again.
		if (currentPanel == ChallengesPanel)
		{
			ChallengesBackground.SetActive(false);
		}
		
		if (thisPanel == ChallengesPanel)
		{
			ChallengesBackground.SetActive(true);
		}
		
		if (currentPanel == ShopPanel)
		{
			BottomUI.SetActive(true);
		}
		
		if (thisPanel == ShopPanel)
		{
			BottomUI.SetActive(false);
		}
		
		if (thisPanel == TeamPanel || thisPanel == OutTourPlayPanel || thisPanel == ChallengesPanel || thisPanel == OptionsPanel || thisPanel == CreditsPanel || thisPanel == PartnersPanel || thisPanel == TournamentPanel || thisPanel == ShopPanel)
		{
			DimBackground(true);
		}
		else
		{
			DimBackground(false);
		}
		
		if (thisPanel == OptionsPanel || thisPanel == CreditsPanel || thisPanel == PartnersPanel || thisPanel == TournamentPanel || thisPanel == ShopPanel)
		{
			HelpButton.SetActive(false);
		}
		else
		{
			HelpButton.SetActive(true);
		}
		
		if (thisPanel == CreditsPanel || thisPanel == PartnersPanel || thisPanel == ShopPanel)
		{
			BackButton.SetActive(true);
		}
		else
		{
			BackButton.SetActive(false);
		}
		
		currentPanel = thisPanel;
		NGUITools.SetActive(currentPanel.gameObject, true);
		
		ShowBadges();
	}
	
	/// <summary>
	/// A badge shows only when its tab is not selected and its tutorial flag is set. The challenges
	/// count covers achieved but unclaimed entries: three achieved with one claimed shows 2, and
	/// zero hides the badge.
	/// </summary>
	public void ShowBadges()
	{
		//Bike Badge
		if (!BikesToggle.value && Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialBikeFinished)
		{
			BikeBadge.SetActive(Singleton<GameDataManager>.Instance.BikeStaticData.CanBeUpgraded(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData));
		}
		else
		{
			BikeBadge.SetActive(false);
		}
		
		//Challenge Badge
		if (!ChallengesToggle.value && Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished)
		{
			int count = Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.ChallengesList.FindAll((Challenge c) => { return c.IsAchieved() && !c.IsClaimed(); }).Count;
			
			if (count > 0)
			{
				ChallengesBadgeLabel.text = count.ToString();
				ChallengesBadge.SetActive(true);
			}
			else
			{
				ChallengesBadge.SetActive(false);
			}
		}
		else
		{
			ChallengesBadge.SetActive(false);
		}
	}
	
	/// <summary>
	/// A zero-duration tween sets this view's colour at once: 0.7 grey dims it and white restores
	/// it.
	/// </summary>
	private void DimBackground(bool enable)
	{
		if (enable)
		{
			TweenColor.Begin(gameObject, 0, new Color(.7f, .7f, .7f));
		}
		else
		{
			TweenColor.Begin(gameObject, 0, new Color(1f, 1f, 1f));
		}
	}
}
