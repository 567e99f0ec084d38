/*
 * Drives one row of the stage list. SetEtapeData stores a stage's static data, fills the name,
 * number, date, cities, distance and type icon (with rest-day variants), and then calls
 * SetupLockState. SetupLockState compares the stage id with the saved current tutorial or stage id
 * to mark the row finished, startable or locked; Refresh reruns it. Start wires the details, start
 * and replay buttons and resets label colors. Update manages the Game Center button and the
 * early-tutorial glow hints, and reads data every frame, so SetEtapeData must run before the row's
 * first Update. StartEtape routes a press through tutorial guards, rest-day handling, a
 * skip-tutorial popup and an energy check before scheduling the scene load.
 */
using UnityEngine;
using System.Collections.Generic;

public class EtapePanel : MonoBehaviour, ConfirmationPopupDelegate
{
    public UILabel Name;
    public UILabel StageNumber;
    public UISprite BlackBackgroundUnderRestDayTitle;
    public UILabel Day;
    public UILabel Month;
    public GameObject DetailsButton;
    public UIButton GameCenterButton;
    public UISprite GameCenterButtonSprite;
    /// <summary>
    /// Passed into SocialManager.UpdateGameCenterButton every frame and replaced with its return
    /// value.
    /// </summary>
    float GameCenterUpdateTimer;
    
    public UILabel TutorialTheme;

    public GameObject EtapePoints;
    
    public UILabel StartCity;
    public UISprite StartCitySprite;
    public UILabel EndCity;
    public UISprite EndCitySprite;
    public UISprite CitiesLineSprite;
    public UILabel Distance;
    public UISprite EtapeTypeIcon;
    
    public GameObject StartButton;
    public UIButton  StartButtonUIButtonComponent;
    public UILabel StartButtonLabel;
    public GlowAnimation StageButtonAnim;
    
    public GameObject CompletedContainer;
    public GameObject CompletedTutorialContainer;
    public GameObject ReplayButton;
    
    public GameObject LockedSprite;
    
    public UISprite BlackFade;
    
    public int EtapeId;
    public int EtapePanelIndex;
    
    /// <summary>
    /// Assigned only in SetEtapeData; Update, SetupLockState and the click handlers read it without
    /// null checks.
    /// </summary>
    EtapeStaticData data;
    
    /// <summary>
    /// A rest-day row reuses a stage's data and shows the day after it, located at that stage's end
    /// city.
    /// </summary>
    public bool IsRestDay = false;
    public GameObject ButtonGlow;
    public GameObject InfoButtonGlow;
    
    public UISprite[] Icons;

    public void Start()
	{
		UIEventListener.Get(DetailsButton).onClick += new UIEventListener.VoidDelegate(OpenDetailPanel);
        UIEventListener.Get(StartButton).onClick += new UIEventListener.VoidDelegate(StartEtape);
        UIEventListener.Get(ReplayButton).onClick += new UIEventListener.VoidDelegate(StartEtape);
        GameCenterButtonSprite = GameCenterButton.GetComponent<UISprite>();

        // data may still be null if SetEtapeData has not run yet, hence the check; rest days and
        // stage id 4 get white text over the dark backing, matching SetEtapeData.
        Name.color = IsRestDay || (data != null && data.EtapeId == 4) ? Color.white : Color.black;
        Name.alpha = 1f;
        StageNumber.color = Color.white;
        StageNumber.alpha = 1f;
        Distance.color = Color.black;
        Distance.alpha = 1f;
        StartCity.color = Color.black;
        StartCity.alpha = 1f;
        EndCity.color = Color.black;
        EndCity.alpha = 1f;
        Day.color = Color.black;
        // Shifts the date labels down 30 units; Unity calls Start once per component, so the shift
        // happens once.
        Day.transform.localPosition -= new Vector3(0f, 30f, 0f);
        Day.alpha = 1f;
        Month.color = Color.black;
        Month.transform.localPosition -= new Vector3(0f, 30f, 0f);
        Month.alpha = 1f;
        TutorialTheme.color = Color.black;
        TutorialTheme.alpha = 1f;
        BlackFade.color = new Color(0f, 0f, 0f, 0.5f);
        StartButtonLabel.color = Color.white;
        StartButtonLabel.alpha = 1f;

        foreach (UISprite i in Icons)
        {
            i.color = Color.white;
            i.alpha = 1f;
        }
        
        StartButtonUIButtonComponent = StartButton.GetComponent<UIButton>();
        
        // PingPong plays the glow animations back and forth instead of stopping at the end.
        ButtonGlow.GetComponent<Animation>().wrapMode = WrapMode.PingPong;
        InfoButtonGlow.GetComponent<Animation>().wrapMode = WrapMode.PingPong;
	}

    private void Update() 
    {
        // Game Center button management
        GameCenterUpdateTimer = SocialManager.UpdateGameCenterButton(data.Type != EtapeType.ETAPE_TUTORIAL && !IsRestDay, GameCenterButtonSprite, GameCenterButton.gameObject, GameCenterUpdateTimer, false);
        // Hints apply only while the end-of-tour tutorial is unfinished and both this row's id and
        // the current stage id are 7 or less.
        if (!Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialEndOfTourFinished && data.EtapeId <= 7 && Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId <= 7)
        {
            // The start button glows in three cases. First, the tutorial waits to end the rest day
            // and this is a rest-day row. Second, the rest-day feature is done, the current stage
            // is 5, and this row is either id 4 with tutorial 3 current or tour stage 1. Third,
            // the current stage is 6, this is tour stage 2, and the tutorial step's numeric value
            // is at least 25.
            bool isRestDayTutorialUnfinished = Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_END_REST_DAY && IsRestDay;
            bool isSpecialCaseUnfinished = Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialRestDayFeatureFinished &&
                Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId == 5 && ((data.EtapeId == 4 && Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId == 3) || data.EtapeTourId == 1);
            bool isSecondStageReady = Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId == 6 && data.EtapeTourId == 2 &&
                (int)Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep >= 25;

            if (isRestDayTutorialUnfinished || isSpecialCaseUnfinished || isSecondStageReady)
            {
                ButtonGlow.SetActive(true);
            }
            else
            {
                ButtonGlow.SetActive(false);
            }
            
            // While the tutorial waits for the info button on tour stage 2, the start button is
            // disabled and its animation hidden; StartEtape also returns early in that step.
            if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.INTERACT_STAGE_INFO_BUTTON && data.EtapeTourId == 2)
            {
                InfoButtonGlow.SetActive(true);
                StageButtonAnim.gameObject.SetActive(false);
                StartButtonUIButtonComponent.isEnabled = false;
            }
            else
            {
                InfoButtonGlow.SetActive(false);
                StageButtonAnim.gameObject.SetActive(true);
                StartButtonUIButtonComponent.isEnabled = true;
            }
        }
    }
    
    public void SetEtapeData(EtapeStaticData etapeData, bool isRestDay = false)
    {
        data = etapeData;
        EtapeId = data.EtapeId;
        IsRestDay = isRestDay;
        
        // The key is chosen in this order: rest day, non-tutorial stage, tutorial id 4, any other
        // tutorial.
        Name.text = Localization.instance.Get(IsRestDay ? "ID_ETAPE_DETAILS_STAGE_REST_DAY" : (data.Type != EtapeType.ETAPE_TUTORIAL) ? "ID_ETAPE_DETAILS_STAGE" : (data.EtapeId == 4) ? "ID_TUTORIAL_4_NAME" : "ID_ETAPE_DETAILS_TUTORIAL");
        // Rest days and id 4 show no number; stages show their tour number and tutorials their id.
        StageNumber.text = IsRestDay || data.EtapeId == 4 ? string.Empty : (data.Type  != EtapeType.ETAPE_TUTORIAL) ? data.EtapeTourId.ToString() : data.EtapeId.ToString();
        Name.color = IsRestDay || data.EtapeId == 4 ? Color.white : Color.black;
        if (IsRestDay || data.EtapeId == 4)
        {
            // Pulls the title's right edge in for the rows that get the dark backing.
            Name.rightAnchor.absolute = -35;
        }
        BlackBackgroundUnderRestDayTitle.gameObject.SetActive(IsRestDay || data.EtapeId == 4);

        // The date is written only when both weekday and month are set; otherwise the labels keep
        // their previous text.
        if (data.DayOfTheWeek != 0 && data.Month != 0)
        {
            int day = data.DayOfTheWeek;
            if (IsRestDay)
            {
                // Rest days show the following weekday, wrapping 7 to 1.
                day += 1;
                if (day >= 8) day = 1;
            }
            Day.text = Helpers.GetLocalizedDayOfWeek(day);
            
            day = data.DayOfTheMonth;
            if (IsRestDay)
            {
                // The day of the month gets a plain +1 while the month stays data.Month.
                day += 1;
            }
            Month.text = Helpers.GetLocalizedMonth(data.Month) + " " + day;
        }
        
        DetailsButton.SetActive(!IsRestDay && data.Type != EtapeType.ETAPE_TUTORIAL);

        TutorialTheme.gameObject.SetActive(data.Type == EtapeType.ETAPE_TUTORIAL);
        TutorialTheme.text = (data.Type != EtapeType.ETAPE_TUTORIAL) ? string.Empty : Localization.instance.Get(IsRestDay ? "ID_TUTORIAL_REST_DAY_NAME" : ("ID_TUTORIAL_THEME" + data.EtapeId));
        EtapePoints.SetActive(data.Type != EtapeType.ETAPE_TUTORIAL);


        // Uppercasing turns a literal "\n" in the data into "\N", which the Replace then converts
        // to a real line break. Rest days show only the stage's end city.
        StartCity.text = (IsRestDay ? data.EndCity : data.StartCity).ToUpper().Replace("\\N", "\n");
        EndCity.text = data.EndCity.ToUpper().Replace("\\N", "\n");
        EndCity.gameObject.SetActive(!IsRestDay);
        EndCitySprite.gameObject.SetActive(!IsRestDay);
        CitiesLineSprite.gameObject.SetActive(!IsRestDay);

        // "0." formats the converted distance as a whole number without decimals.
        Distance.text = IsRestDay ? Localization.Localize("ID_ETAPE_DETAILS_STAGE_REST_DAY_REPLACEMENTS_ALLOWED") : (Localization.instance.Get("ID_ETAPE_DETAILS_DISTANCE") + " " + Helpers.KilometersInMilesIfNecessary(data.DistanceKM).ToString("0.") + Localization.Localize("ID_DISTANCE_SUFFIX"));


        // Unlike the detail panel, this checks time trial before city, so a city time trial shows
        // the clock here. Only some branches set the scale.
        if (IsRestDay)
        {
            EtapeTypeIcon.spriteName = "replace_icon";
            EtapeTypeIcon.MakePixelPerfect();
        }
        else if (data.Type == EtapeType.ETAPE_TIME_TRIAL || data.Type == EtapeType.ETAPE_TEAM_TIME_TRIAL)
        {
            EtapeTypeIcon.spriteName = "clock";
            EtapeTypeIcon.transform.localScale = new Vector3(0.5f, 1f, 1f);
        }
        else if (data.EnvironmentType == (int) EnvironmentType.ETAPE_ENVIRONMENT_TYPE_CITY)
        {
            EtapeTypeIcon.spriteName = "bruk";
        }
        else if (data.FinishType == EtapeFinishType.ETAPE_FINISH_MEDIUM_MOUNTAIN)
        {
            EtapeTypeIcon.spriteName = "plant";
            EtapeTypeIcon.transform.localScale = new Vector3(1f, 0.5f, 1f);
        }
        else if (data.FinishType == EtapeFinishType.ETAPE_FINISH_HIGH_MOUNTAIN)
        {
            EtapeTypeIcon.spriteName = "mountains";
        }
        else
        {
            EtapeTypeIcon.spriteName = "road";
        }

        StartButtonLabel.text = Localization.Localize(IsRestDay ? "ID_ETAPE_DETAILS_STAGE_REST_DAY_DO_ACTION" : "ID_GO");

        // Must run after data and IsRestDay are assigned above, since the lock rules read both.
        SetupLockState();
    }
    
    void SetupLockState()
    {
        if (!IsRestDay)
        {
            if (data.Type == EtapeType.ETAPE_TUTORIAL)
            {
                CompletedContainer.SetActive(false);
                
                // Example with CurrentTutorialId = 2: ids 1 and 2 are finished, id 3 is ready, and
                // id 4 is locked.
                if (data.EtapeId < Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId + 1)
                {
                    MarkAsFinished();
                }
                else if (data.EtapeId > Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId + 1
                        // the RestDay of the tutorial, even after completed, should not appear as completed, but as enabled!!
                        || (data.EtapeId == 4 && (!Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialRestDayFeatureFinished &&
                           !Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialRestDaySpecialCaseChosen))
                        )
                {
                    MarkAsLocked();
                }
                else
                {
                    MarkAsUnlockedAndReadyToStart();
                }
            }
            else
            {
                if (data.EtapeId < Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId)
                {
                    MarkAsFinished();
                }
                else if (data.EtapeId > Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId
                        || Singleton<GameDataManager>.Instance.SingleplayerStateData.RestDayEnabled
                        )
                {
                    MarkAsLocked();
                }
                else
                {
                    MarkAsUnlockedAndReadyToStart();
                }
            }
        }
        else
        {
            if (data.Type == EtapeType.ETAPE_TUTORIAL)
            {
                CompletedContainer.SetActive(false);
                
                // A tutorial rest-day row counts as finished only once the rest-day feature is
                // done; a row at or below the current id otherwise stays ready.
                if (data.EtapeId <= Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId && Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialRestDayFeatureFinished)
                {
                    MarkAsFinished(true);
                }
                else if (data.EtapeId > Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId)
                {
                    MarkAsLocked();
                }
                else
                {
                    MarkAsUnlockedAndReadyToStart();
                }
            }
            else
            {
                // Rest-day rows compare against CurrentEtapeId - 1, the stage just done. Example
                // with CurrentEtapeId = 8: the rest after stage 7 is ready while RestDayEnabled
                // and finished otherwise; rest rows after stage 8 or later are locked.
                if (data.EtapeId < Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 1 ||
                    (data.EtapeId == Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 1 &&
                     !Singleton<GameDataManager>.Instance.SingleplayerStateData.RestDayEnabled))
                {
                    MarkAsFinished();
                }
                else if (data.EtapeId > Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 1)
                {
                    MarkAsLocked();
                }
                else
                {
                    MarkAsUnlockedAndReadyToStart();
                }
            }
        }
        
    }
    
    /// <summary>
    /// When the flag is true, a tutorial row shows the normal completed container, as the tutorial
    /// rest day does; the start button and lock are hidden in either case.
    /// </summary>
    void MarkAsFinished(bool evenThoughItsTutorialThreatAsNotTutorial = false)
    {
        if (data.Type == EtapeType.ETAPE_TUTORIAL && !evenThoughItsTutorialThreatAsNotTutorial)
        {
            CompletedTutorialContainer.SetActive(true);
        }
        else
        {
            CompletedContainer.SetActive(true);
        }

        StartButton.SetActive(false);
        LockedSprite.SetActive(false);
    }
    void MarkAsUnlockedAndReadyToStart()
    {
        if (data.Type == EtapeType.ETAPE_TUTORIAL)
        {
            CompletedTutorialContainer.SetActive(false);
        }
        else
        {
            CompletedContainer.SetActive(false);
        }

        StartButton.SetActive(true);
        LockedSprite.SetActive(false);
    }
    
    void MarkAsLocked()
    {
        if (data.Type == EtapeType.ETAPE_TUTORIAL)
        {
            CompletedTutorialContainer.SetActive(false);
        }
        else
        {
            CompletedContainer.SetActive(false);
        }

        // A locked row still shows the start button, with the lock sprite shown as well.
        StartButton.SetActive(true);
        LockedSprite.SetActive(true);
    }
    
    public void Refresh()
    {
        SetupLockState();
    }
    
    /// <summary>
    /// Rest days have no details; DetailsButton is also hidden for them and for tutorials.
    /// </summary>
    public void OpenDetailPanel(GameObject sender)
    {
        if (IsRestDay)
        {
            return;
        }

        TeamOverviewPanel.Instance.EtapeDetailsClicked();
        
        // Needs the detail panel to exist, since its Instance is used without a null check.
        EtapeDetailPanel.Instance.LoadEtapeDetails(EtapeId);

        if (MenuController.Instance != null)
        {
            MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.INTERACT_STAGE_INFO_BUTTON);
        }
    }

    public void StartEtape(GameObject sender)
    {
        // Starting is blocked while the tutorial waits for the info button to be pressed.
        if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.INTERACT_STAGE_INFO_BUTTON)
        {
            return;
        }
        
        if (IsRestDay)
        {
            // In the tutorial's end-rest-day step, the rest day ends at once and the step is
            // reported.
            if (MenuController.Instance != null && Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_END_REST_DAY)
            {
                FinishRestDay();

                MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.REST_DAY_END_REST_DAY);
            }
            else if (Singleton<GameDataManager>.Instance.SingleplayerStateData.ReplacementsCounter > 0 && Singleton<GameDataManager>.Instance.SingleplayerStateData.AnyCyclistBoughtAfterTourStarted)
            {
                Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
                ConfirmationPopup.Instance.Show(Localization.Localize("ID_SKIP_REPLACEMENTS_ON_CURRENT_REST_DAY_POPUP_TITLE"), Localization.Localize("ID_SKIP_REPLACEMENTS_ON_CURRENT_REST_DAY_POPUP_DESCRIPTIOn"),
                                                this, false,
                                                Localization.Localize("ID_SKIP_REPLACEMENTS_ON_CURRENT_REST_DAY_POPUP_BUTTON_CONFIRM"), Localization.Localize("ID_SKIP_REPLACEMENTS_ON_CURRENT_REST_DAY_POPUP_BUTTON_CANCEL"));
            }
            else
            {
                FinishRestDay();
            }
        }
        else if ((Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId < 4) &&
                 !Singleton<GameDataManager>.Instance.PlayerStateData.IngameTutorialStagesSkipped &&
                 EtapeId > 4)
        {
            Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
            ConfirmationPopup.Instance.Show(Localization.Localize("ID_SKIP_TUTORIAL_TITLE"), Localization.Localize("ID_SKIP_TUTORIAL_MSG"), 
                                            this, false, null,null);
        }
        else if (!Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialEtapeDetailsFinished &&
                 data.EtapeTourId >= 2) 
        {
            MenuController.Instance.StartTutorial(MenuController.TutorialTour_States.MSG_TOPOLOGY, false);
        } 
        else
        {
            Singleton<GameDataManager>.Instance.SingleplayerStateData.SelectedEtapeId = EtapeId;
            Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentMultiplayerOpponents.Clear();
            bool isEnergyFull = true;
            // Stays true only if every cyclist has at least 10000 energy; an empty team counts as
            // full.
            foreach(CyclistData cyclistData in Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists)
            {
                isEnergyFull = isEnergyFull && cyclistData.Energy >= 10000f;
            }

            // Also treated as full when no energy points are available or the stage is a tutorial,
            // so the popup appears only when points remain for an unrested team.
            isEnergyFull = isEnergyFull || Singleton<GameDataManager>.Instance.SingleplayerStateData.EnergyPointsAvailable <= 0 || 
                           (Singleton<GameDataManager>.Instance.EtapeStaticDataList[EtapeId - 1].Type == EtapeType.ETAPE_TUTORIAL);

            if(!isEnergyFull)
            {
                // Requires the row's parent to carry an EtapesList component.
                gameObject.transform.parent.gameObject.GetComponent<EtapesList>().EnergyPopup.SetActive(true);
                
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("stage_tour_ID", "tourStage" + (EtapeId - 4).ToString());
                FlurryPluginManager.LogEvent("energy_not_added_popup", parameters);
            }
            else
            {
                Singleton<SoundManager>.Instance.PlaySound("VALID");
				Singleton<SoundManager>.Instance.StopMusic("MENU_MUSIC", 1.0f);
                // The 1-second delay matches the music fade. Invoke finds the method by its string
                // name, so renaming GotoTourMapScene stops this without any compile error.
                Invoke("GotoTourMapScene", 1.0f);
            }
        }
    }
    
    /// <summary>
    /// One callback serves both the rest-day replacements popup and the skip-tutorial popup; the
    /// branch depends on saved state and IsRestDay.
    /// </summary>
    public void popupDismissedWithConfirmation(bool confirmed)
    {
        if (confirmed)
        {
            // Once the tutorials were skipped but the rest-day feature is unfinished, confirming
            // sends the player to the team panel.
            if (Singleton<GameDataManager>.Instance.PlayerStateData.IngameTutorialStagesSkipped && !Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialRestDayFeatureFinished &&
               TeamOverviewPanel.Instance != null)
            {
                TeamOverviewPanel.Instance.JumpToTeamPanel();
            }
            else if (IsRestDay)
            {
                FinishRestDay();
            }
            else
            {
                // The skip path marks the tutorials skipped, sets the tutorial id to 3, and marks
                // three out-of-game tutorials done, then saves before updating the menu buttons.
                Singleton<GameDataManager>.Instance.SingleplayerStateData.SelectedEtapeId = EtapeId;
                Singleton<GameDataManager>.Instance.PlayerStateData.IngameTutorialStagesSkipped = true;
                // clear remenants of the skip tutorial
                Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId = 3;
				Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished = true;
                Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialRankingsFinished = true;
                Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialEtapeDetailsFinished = true;
                
                Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
                if (TeamOverviewPanel.Instance != null)
                {
                    OutTourView.DisableBikeButtonIfTutorialNotFinished(TeamOverviewPanel.Instance.BikesOffSprite, TeamOverviewPanel.Instance.BikeLabel);
                    OutTourView.DisableChallengesButtonIfTutorialNotFinished(TeamOverviewPanel.Instance.ChallengesOffSprite, TeamOverviewPanel.Instance.ChallengesLabel); 
                }
                // Without the rest-day feature finished, its tutorial starts instead of the chosen
                // stage.
                if (!Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialRestDayFeatureFinished)
                {
                    MenuController.Instance.StartTutorial(MenuController.TutorialTour_States.REST_DAY_START_MSG, true);
                }
                else
                {
                    Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentMultiplayerOpponents.Clear();
                    Singleton<SoundManager>.Instance.PlaySound("VALID");
					Singleton<SoundManager>.Instance.StopMusic("MENU_MUSIC", 1.0f);
                    Invoke("GotoTourMapScene", 1.0f);
                }
            }
        }
        else
        {
            // Cancelling on a rest day switches the teams toggle on.
            if (IsRestDay)
            {
                TeamOverviewPanel.Instance.TeamsToggle.value = true;
            }
        }
    }
    
    public void GotoTourMapScene()
    {
        // Rest-day rows never load the map scene.
        if (IsRestDay)
        {
            return;
        }
        
        Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentMultiplayerOpponents.Clear();
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("possible_upgrades_nr", Singleton<GameDataManager>.Instance.BikeStaticData.PossibleBikeUpgrades(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData).ToString());
        FlurryPluginManager.LogEvent("stage_start", parameters);
        // Per-stage analytics counters restart at zero before the new stage.
        Singleton<FlurryDataHelper>.Instance.FoodUsed = 0;
        Singleton<FlurryDataHelper>.Instance.WaterBottlesUsed = 0;
        Singleton<FlurryDataHelper>.Instance.StageChallengesAcquired = 0;
        Singleton<FlurryDataHelper>.Instance.StageObjectivesAcquired = 0;
        Singleton<NotificationManager>.Instance.ClearNotificationQueue();
        SceneRedirector.LoadScene("TourMap");
    }
    
    void FinishRestDay()
    {
        // The rest day with stage id 3 only reports the tutorial step. Any other rest day clears
        // RestDayEnabled and saves, which unlocks the current stage in SetupLockState.
        if (data.EtapeId == 3)
        {
            if (MenuController.Instance != null)
            {
                MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.REST_DAY_END_REST_DAY);
            }
        }
        else
        {
            Singleton<GameDataManager>.Instance.SingleplayerStateData.RestDayEnabled = false;
            Singleton<GameDataManager>.Instance.SingleplayerStateData.SaveDynamicData();
        }
        
        // Every row is refreshed so lock states follow the change.
        TeamOverviewPanel.Instance.EtapesList.RefreshEtapesPanels();
    }

    public void OnGameCenterButtonClick()
    {
        if( IsRestDay )
			return;

        // Opens the board for this stage's tour number; rest days were filtered out above.
        Singleton<SocialManager>.Instance.OnGameCenterButtonClick( JerseyType.UNKNOWN, 
                                                                   Singleton<GameDataManager>.Instance.EtapeStaticDataList[EtapeId - 1].EtapeTourId );
    }
}
