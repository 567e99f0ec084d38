/*
 * Drives a tabbed overview screen: toggle handlers switch which sub-panel is visible, and Update
 * watches money, Escape and a global request to open a sub-screen. Every panel change goes through
 * SetCurrentPanel, which hides the old panel, undoes the old panel's UI changes, applies the new
 * panel's changes, and then refreshes the tab badges. The isProcessing flag is set by each click
 * handler and cleared at the end of SetCurrentPanel, so a second click during a switch is ignored.
 * Each navigation also logs an analytics event and plays a menu sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeamOverviewPanel : MonoBehaviour
{
	//Singleton
	public static TeamOverviewPanel Instance;

	// toggle buttons
	public UIToggle RankingToggle;
	public UIToggle ChallengesToggle;
	public UISprite ChallengesOffSprite;
	public UILabel ChallengesLabel;
	public UIToggle BikesToggle;
	public UISprite BikesOffSprite;
	public UILabel BikeLabel;
	public UIToggle TeamsToggle;
	public UIToggle StagesToggle;

	// toggle panels
	public UIPanel RankingPanel;
	public UIPanel ChallengesPanel;
	public UIPanel BikesPanel;
	public UIPanel TeamPanel;
	public UIPanel EtapesPanel;
	public UIPanel EtapeDetails;
	public UIPanel ShopPanel;

	public GameObject ChallengesBadge;
	public GameObject BikeBadge;
	public GameObject TeamBadge;
	public UILabel ChallengesBadgeLabel;
	public UILabel TeamBadgeLabel;

	// help button
	public UIButton HelpButton;

	// currency and energy labels
	public UILabel CurrencyLabel;

	//Background for animation 
	public GameObject Background;

	//Background for the challenges panel 
	public GameObject ChallengesBackground;
	
	public GlowAnimation StageButtonAnim;	
	public GameObject TopUI;
	public GameObject BottomUI;

	public EtapesList EtapesList;

	/// <summary>
	/// Starts at -1 so the first Update always writes the label, assuming money is never -1.
	/// </summary>
	private int currencyLabelValue = -1;
	/// <summary>
	/// Click lock. SetCurrentPanel and UnlockButtons clear it. BackClicked's scene-leaving branch
	/// never clears it, so every button stays locked until the scene unloads.
	/// </summary>
	private bool isProcessing = false;

	private UIPanel currentPanel;
	/// <summary>
	/// Written only by ShopClicked, so BackClicked can return from the shop to the tab that opened
	/// it.
	/// </summary>
	private UIPanel previousPanel;

	public void UnlockButtons()
	{
		isProcessing = false;
	}

	public UIPanel GetCurrentPanel()
	{
		return currentPanel;
	}

	void Start()
	{
		// The singleton is assigned in Start, not Awake, so other scripts reading Instance in
		// their own Awake will see null.
		Instance = this;

		// Configure to load another subscreen automatically
		if (Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId == 6)
			Globals.SUBSCREEN_TO_LOAD = null;

		// With no pending sub-screen request, the team tab is shown. Otherwise no panel is set
		// here, and Update handles the request by flipping toggles.
		if (Globals.SUBSCREEN_TO_LOAD == null)
			SetCurrentPanel(TeamPanel);

		OutTourView.DisableBikeButtonIfTutorialNotFinished(BikesOffSprite, BikeLabel);
		OutTourView.DisableChallengesButtonIfTutorialNotFinished(ChallengesOffSprite, ChallengesLabel);
	}
	
	void Update()
	{
		// The label is rewritten only when the money value differs from the last one shown, so
		// there is no string allocation on every frame.
		if (currencyLabelValue != Singleton<GameDataManager>.Instance.PlayerStateData.Money)
		{
			CurrencyLabel.text = Singleton<GameDataManager>.Instance.PlayerStateData.Money.ToString();
			currencyLabelValue = Singleton<GameDataManager>.Instance.PlayerStateData.Money;
		}

		if (Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId != 6)
		{
			// Evitamos mensajes de notificaci√≥n
			Singleton<NotificationManager>.Instance.DequeueNotifications();
		}

        // Configure to load another subscreen manually
        if (Globals.SUBSCREEN_TO_LOAD == "BikeScreen")
        {
            // The request is cleared before the toggles change, so each request is handled once,
            // on the first frame it is seen.
            Globals.SUBSCREEN_TO_LOAD = null;
            TeamsToggle.value = false;
            BikesToggle.value = true;
        }
        else if (Globals.SUBSCREEN_TO_LOAD == "StageScreen")
        {
            Globals.SUBSCREEN_TO_LOAD = null;
            TeamsToggle.value = false;
            StagesToggle.value = true;
        }
        else if (Globals.SUBSCREEN_TO_LOAD == "ChallengesScreen")
        {
            Globals.SUBSCREEN_TO_LOAD = null;
            ChallengesToggle.value = true;
            // Switches the challenges panel to its objectives tab as well as selecting the
            // challenges toggle.
            ChallengesPanel.GetComponent<ChallengesPanel>().SetObjectivesTab();
        }

		// Escape is ignored while help is open. Otherwise the first matching case wins: tutorial
		// close popup, tutorial back, team popup, stage details back to the list, confirmation
		// popup "No", bike upgrade popup close, and finally leaving the screen.
		if (Input.GetKeyUp(KeyCode.Escape) && !HelpController.Instance.HelpEnabled)
		{
			if (OutTourController.Instance != null && OutTourController.Instance.IsOutgameTutorialRunning)
			{
				OutTourController.Instance.ShowClosePopup();
			}
			else if (MenuController.Instance != null && MenuController.Instance.IsOutgameTutorialRunning)
			{
				BackClicked();
			}
			else if(currentPanel == TeamPanel && TeamPanel.GetComponent<TeamPanel>().AnyPopupDisplayed())
			{
				TeamPanel.GetComponent<TeamPanel>().HandleBackKey();
			}
			else if (currentPanel == EtapeDetails)// etapa
			{
				BackFromEtapeDetails();
			}
            else if (ConfirmationPopup.Instance.gameObject.activeInHierarchy)
            {
                ConfirmationPopup.Instance.NoBtnPressed(null);
            }
            else if (BikesUpgradePopup.Instance.GetComponent<UIPanel>().alpha == 1)
            {
                // The upgrade popup counts as open only when its panel alpha is exactly 1.
                BikesUpgradePopup.Instance.CloseButtonClicked();
            }
            else
            {
                BackClicked();
            }	
		}
	}
	
	void OnDestroy()
	{
		Instance = null;
	}

	public void RankingClicked()
	{
		if (isProcessing)
			return;

		// The handler acts only when the toggle has just turned on, so the call from the toggle
		// being switched off changes nothing.
		if (RankingToggle.value)
		{
			isProcessing = true;

			Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);

			Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.VisitedPanel.RANKING);
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			// The visit is recorded before VisitedPanels is read, so the logged count already
			// includes this visit.
			eventParams = FlurryDataHelper.AddParam(eventParams, "stage_tour_ID");
			eventParams.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[FlurryDataHelper.VisitedPanel.RANKING].ToString());
			FlurryPluginManager.LogEvent("nav_ranking", eventParams);
			
			SetCurrentPanel(RankingPanel);
		}
	}

	public void ChallengesClicked()
	{
		if (isProcessing)
			return;

		if (ChallengesToggle.value)
		{
			isProcessing = true;

			Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);

			Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.VisitedPanel.CHALLENGES);
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			eventParams = FlurryDataHelper.AddParam(eventParams, "stage_tour_ID");
			eventParams.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[FlurryDataHelper.VisitedPanel.CHALLENGES].ToString());
			FlurryPluginManager.LogEvent("nav_challenges", eventParams);
			
			SetCurrentPanel(ChallengesPanel);
		}
		
		// This tutorial check runs even when the toggle was turned off, because it sits outside
		// the toggle test.
		if (MenuController.Instance != null)
		{
			MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.MSG_CAN_BUY_AND_GO_TO_CHALLENGES);
		}
	}

	public void BikesClicked()
	{
		if (isProcessing)
			return;

		if (BikesToggle.value)
		{
			isProcessing = true;

			Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);

			Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.VisitedPanel.MY_BIKES);
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			eventParams = FlurryDataHelper.AddParam(eventParams, "stage_tour_ID");
			eventParams.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[FlurryDataHelper.VisitedPanel.MY_BIKES].ToString());
			FlurryPluginManager.LogEvent("nav_bikes", eventParams);

			SetCurrentPanel(BikesPanel);
		}
	}

	public void TeamClicked()
	{
		if (isProcessing)
			return;

		if (TeamsToggle.value)
		{
			isProcessing = true;

			Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);

			Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.VisitedPanel.MY_TEAM);
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			eventParams = FlurryDataHelper.AddParam(eventParams, "stage_tour_ID");
			eventParams.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[FlurryDataHelper.VisitedPanel.MY_TEAM].ToString());
			FlurryPluginManager.LogEvent("nav_team", eventParams);

			SetCurrentPanel(TeamPanel);
		}
	}

	public void EtapesClicked()
	{
		if (isProcessing)
			return;
		
		if (StagesToggle.value)
		{
			isProcessing = true;
			
			Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
			// Opening the stages tab stops the glow that SetCurrentPanel starts when energy runs
			// out.
			StageButtonAnim.Stop();

			Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.VisitedPanel.STAGES);
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			eventParams = FlurryDataHelper.AddParam(eventParams, "stage_tour_ID");
			eventParams.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[FlurryDataHelper.VisitedPanel.STAGES].ToString());
			FlurryPluginManager.LogEvent("nav_stages", eventParams);

			// The list is moved to the current stage before the panel becomes visible.
			EtapesList.ShowCurrent();
			SetCurrentPanel(EtapesPanel);
		}
	}

	public void ShopClicked()
	{
		// A click on the shop while it is already open does nothing, so previousPanel is not
		// overwritten with the shop itself.
		if (currentPanel == ShopPanel) return;

		if (isProcessing)
			return;

		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);

		// The help button stays hidden while the shop is open. BackClicked shows it again when it
		// leaves the shop.
		HelpButton.gameObject.SetActive(false);
		isProcessing = true;

		Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.VisitedPanel.SHOP);
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		eventParams = FlurryDataHelper.AddParam(eventParams, "stage_tour_ID");
		eventParams.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[FlurryDataHelper.VisitedPanel.SHOP].ToString());
		FlurryPluginManager.LogEvent("nav_more_currency", eventParams);

		// A failed store connection is reported once and then reset, and the shop is still loaded
		// afterwards.
		if (Singleton<InAppManager>.Instance.ConnectionFailed)
		{
			Singleton<NotificationManager>.Instance.ShowNotificationFailure(Localization.Localize("SHOP_FAIL_TITLE"), Localization.Localize("SHOP_FAIL_DESCRIPTION"));
			Singleton<InAppManager>.Instance.ResetConnectionFailed();
		}
		
		ShopPanel.gameObject.GetComponent<ShopPanel>().LoadShop();
		// previousPanel is saved before the switch, while currentPanel still holds the tab the
		// shop was opened from.
		previousPanel = currentPanel;
		SetCurrentPanel(ShopPanel);
	}

	public void EtapeDetailsClicked()
	{
		if (isProcessing)
			return;
		
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
		
		// The lock only lasts for the switch itself, because SetCurrentPanel clears it at the end.
		isProcessing = true;
		SetCurrentPanel(EtapeDetails);
	}

	// back from etapa details <goes back to etapelist 
	public void BackFromEtapeDetails()
	{
		// This method does not check or set isProcessing. It always returns to the stage list.
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);

		Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.VisitedPanel.OUTGAME);
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		// The event name is built from the panel's GameObject name. A panel named "EtapeDetails"
		// would log "nav_etapedetails".
		eventParams.Add("last_nav_event", "nav_" + currentPanel.name.ToLower());
		eventParams = FlurryDataHelper.AddParam(eventParams, "stage_tour_ID");
		eventParams.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[FlurryDataHelper.VisitedPanel.OUTGAME].ToString());
		FlurryPluginManager.LogEvent("nav_back", eventParams);

		SetCurrentPanel(EtapesPanel);
	}

	// back away from TeamOverview <goes back to previous scene anyway>
	public void BackClicked()
	{
		// Escape from Update also reaches this method, and the lock check applies there too.
		if (isProcessing)
			return;

		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
		isProcessing = true;

		Singleton<FlurryDataHelper>.Instance.PanelVisited(FlurryDataHelper.VisitedPanel.OUTGAME);
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		eventParams.Add("last_nav_event", "nav_" + currentPanel.name.ToLower());
		eventParams = FlurryDataHelper.AddParam(eventParams, "stage_tour_ID");
		eventParams.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[FlurryDataHelper.VisitedPanel.OUTGAME].ToString());
		FlurryPluginManager.LogEvent("nav_back", eventParams);

		//Si esta el panel de la tienda abierto y se ha dado al boton Atras lo cerramos y volvemos a la pantalla de equipo
		if (currentPanel == ShopPanel)
		{
			// Leaving the shop restores the saved tab. SetCurrentPanel clears the lock, so buttons
			// work again.
			SetCurrentPanel(previousPanel);
			HelpButton.gameObject.SetActive(true);
		}
		else
		{
			// volvemos a castillo
			Singleton<NotificationManager>.Instance.ClearNotificationQueue();
			// The loading scene reads SCENE_TO_LOAD to know where to go next. It must be set
			// before the fade callback loads "Loading".
			Globals.SCENE_TO_LOAD = "OutTour";
			
			// The main panel fades over 3 seconds, and the scene loads only when the fade
			// completes. isProcessing stays true so no other click runs during the fade.
			UIHelper.FadePanels(MenuController.Instance.MainPanel, null, 3.0f, null, () => 
			{
				SceneRedirector.LoadScene("Loading");
			});
		}
	}

	// Sets the (sub)panel to be displayed. Parameter can't be null.
	public void SetCurrentPanel(UIPanel thisPanel)
	{
		// First, 'hide' the current panel
		if (currentPanel != null)
		{
			// The stages panel is hidden by alpha 0 and stays active, while every other panel is
			// deactivated. The reveal below sets both alpha and active state, so it works for
			// either case.
			if (currentPanel == EtapesPanel)
			{
				currentPanel.alpha = 0.0f;
			}
			else
			{
				NGUITools.SetActive(currentPanel.gameObject, false);
			}
		}

		// Special ui interactions

		// Shop disable bottom UI
		if (currentPanel == ShopPanel) 
			BottomUI.SetActive(true);
		// Each pair of checks undoes the old panel's change (currentPanel is still the old panel
		// here) and then applies the new one. If the same panel is shown again, the undo runs
		// first and the apply runs after, so the final state is correct.
		if (thisPanel == ShopPanel)
			BottomUI.SetActive(false);

		//Etapa details disable top UI
		if (currentPanel == EtapeDetails) 
			TopUI.SetActive(true);
		if (thisPanel == EtapeDetails) 
			TopUI.SetActive(false);

		// help button reference
		if (currentPanel == EtapeDetails) 
			HelpController.Instance.helpButton = HelpButton;
		// While stage details are shown, HelpController uses the details panel's own help button.
		// Leaving the details restores the overview's help button.
		if (thisPanel == EtapeDetails) 
			HelpController.Instance.helpButton = EtapeDetailPanel.Instance.help;
			
		HelpButton.defaultColor = Color.white;

		// background for challenges panel
		if (currentPanel == ChallengesPanel)
			ChallengesBackground.SetActive(false);
		if (thisPanel == ChallengesPanel)
			ChallengesBackground.SetActive(true);
		
		//Ranking background
		if(currentPanel == RankingPanel)
			RankingPanel.GetComponent<RankingPanel>().SetPodiumBackground(false);
		// On entering the ranking panel, the podium background follows that panel's DisplayPodium
		// flag. On leaving, it is always turned off.
		if(thisPanel == RankingPanel)
			RankingPanel.GetComponent<RankingPanel>().SetPodiumBackground(RankingPanel.GetComponent<RankingPanel>().DisplayPodium);

		// Background animation parameters if needed 
		if (thisPanel == ChallengesPanel || thisPanel == BikesPanel || thisPanel == TeamPanel) 
		{
			DimBackground(true);
		} 
		else
		{
			DimBackground(false);
		}

		// etapaDetails se maneja tambien con el bottom de etapas
		StagesToggle.GetComponent<UIButtonMessage>().enabled = thisPanel == EtapeDetails;

		// change panel and other misc actions

		if (thisPanel == ChallengesPanel)
		{
			ChallengesPanel.GetComponent<ChallengesPanel>().UpdateBadge();
		}
		if (thisPanel == BikesPanel)
		{
			// This makes the bikes panel refresh its contents next time instead of showing its
			// last state.
			BikesPanel.GetComponent<BikesUpgradePanel>().ForceUpdate = true;
		}
		if (thisPanel == TeamPanel)
		{
			// The team panel is set up again with the player's single-player team on every entry.
			TeamPanel.GetComponent<TeamPanel>().Init(global::TeamPanel.TeamPanelType.SINGLEPLAYER, Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam);
		}
		if (thisPanel == TeamPanel)
		{
			MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.REST_DAY_START_GO_TO_TEAM_SCREEN);
		}
		if (thisPanel == EtapesPanel)
		{
			MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.REST_DAY_GO_TO_STAGES);
		}
		
		// When the player has no energy points left and the challenges tutorial is done, the
		// stages button glows on every switch except to the stages list.
		if (thisPanel != EtapesPanel && Singleton<GameDataManager>.Instance.SingleplayerStateData.EnergyPointsAvailable <= 0 && 
		    Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished)
		{
			StageButtonAnim.Play();
		}

		// Finally, (re)set current panel and 'reveal'
		currentPanel = thisPanel;
		// Alpha is reset to 1 because the stages panel may have been hidden with alpha 0 earlier.
		currentPanel.alpha = 1.0f;
		NGUITools.SetActive(currentPanel.gameObject, true);

		// Is needed in order to update the badges (RestDayPanel can set a new Etapa, hiding badges)
		// (challengespanel ya lo hace en claim event)
		ShowBadges();

		// Clearing the lock last means a handler's click stays blocked until the panel switch has
		// finished.
		isProcessing = false;
	}

	private void DimBackground(bool enable)
	{
		if (enable)	{
			// A duration of 0 makes the color change immediate. Grey 0.3 dims the background and
			// white restores it.
			TweenColor.Begin(Background, 0.0f, new Color (0.3f,0.3f,0.3f));
		} else {
			TweenColor.Begin(Background, 0.0f, new Color (1f,1f,1f));
		}
	}

	public void JumpToTeamPanel()
	{
		// Only the toggles are changed here. Any panel switch depends on the toggles' own
		// callbacks.
		TeamsToggle.Set (true);
		StagesToggle.Set (false);
	}

	public void ShowBadges()
	{
		// The badge for the currently selected tab is always hidden.
		if (!TeamsToggle.value)
		{
			bool bikesAtMax = true;
			// The team badge shows only if at least one cyclist has energy below 10000 and energy
			// points remain. For example, cyclists at 10000 and 9500 with 3 points show the badge
			// with "3". With 0 points, or with all cyclists at 10000 or more, the badge is hidden.
			foreach (CyclistData c in Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists)
				bikesAtMax = bikesAtMax && (c.Energy >= (float) 10000);
			bikesAtMax = bikesAtMax || Singleton<GameDataManager>.Instance.SingleplayerStateData.EnergyPointsAvailable <= 0;

			TeamBadge.SetActive(!bikesAtMax);
			TeamBadgeLabel.text = Singleton<GameDataManager>.Instance.SingleplayerStateData.EnergyPointsAvailable.ToString();
		}
		else
		{
			TeamBadge.SetActive(false);
		}

		if (!BikesToggle.value && Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialBikeFinished)
		{
			// The bike badge appears only after the bike tutorial is finished, and only while the
			// player's bike can be upgraded.
			BikeBadge.SetActive(Singleton<GameDataManager>.Instance.BikeStaticData.CanBeUpgraded(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData));
		}
		else
		{
			BikeBadge.SetActive(false);
		}

		if (!ChallengesToggle.value && Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished)
		{
			// The count is challenges that are achieved but not yet claimed. A count of 0 hides
			// the badge instead of showing "0".
			int unclaimedChallengesCount = Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.ChallengesList.FindAll(c => c.IsAchieved() && !c.IsClaimed()).Count;
			if (unclaimedChallengesCount > 0)
			{
				ChallengesBadgeLabel.text = unclaimedChallengesCount.ToString();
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

	// show the help for the current panel, if it exists

	public void ShowHelp()
	{
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);

		// The shop has no case here, so pressing help on the shop plays the sound and shows
		// nothing.
		if (currentPanel == RankingPanel)
			HelpController.Instance.ShowPanel(HelpPanelEnum.RANKING);
		else if (currentPanel == ChallengesPanel)
			HelpController.Instance.ShowPanel(HelpPanelEnum.CHALLENGES);
		else if (currentPanel == TeamPanel)
			HelpController.Instance.ShowPanel(HelpPanelEnum.TEAM);
		else if (currentPanel == EtapesPanel)
			HelpController.Instance.ShowPanel(HelpPanelEnum.ETAPA_LIST);
		else if (currentPanel == EtapeDetails)
			HelpController.Instance.ShowPanel(HelpPanelEnum.ETAPA_DETAILS);
		else if (currentPanel == BikesPanel)
			HelpController.Instance.ShowPanel(HelpPanelEnum.BIKE_PANEL);
	}

}
