/*
 * Runs the menu scene of a tour and its step-by-step in-tour tutorial. Start initialises the game
 * managers, loads saved data, fades in the main panel and then calls ReadyToInteract.
 * ReadyToInteract reads the saved tutorial flags and the current etape and tutorial ids, picks the
 * tab to show and the segment to resume or begin, and passes it to StartTutorial. Each step is
 * stored in the player's saved state as OutgameTutorialInTourCurrentStep. NextTutorialAction runs
 * the end actions of the step being left, advances through the nextTutorialState table and runs
 * the set-up of the new step. The info box button or outside calls to VerifyTutorialAction drive
 * that advance.
 */
using UnityEngine;


/// <summary>
/// Controls the Tweens in the whole OutTour Scene.
/// </summary>
public class MenuController : MonoBehaviour
{

    #region Tutorial

    /// <summary>
    /// Block objects are switched on by individual steps and all switched off together by
    /// DisableAllTutorialBlockagesAndGlows. Each step therefore only needs to enable the ones it
    /// uses.
    /// </summary>
    public GameObject TutorialBlockFullScreenArea;

    /// <summary>
    /// Each Glow object below has its Animation set to loop in Start. Once enabled by a step, it
    /// keeps animating until DisableAllTutorialBlockagesAndGlows hides it.
    /// </summary>
    public GameObject TutorialBlockTeamButton;
    public GameObject TutorialGlowTeamButton;

    public GameObject TutorialBlockTeam5thCard;
    public GameObject TutorialBlockSilverFilter;
    public GameObject TutorialGlowSilverFilter;

    public GameObject TutorialBlockNotBronzeAndOwnedFilter;

    public GameObject TutorialBlockOwnedFilter;
    public GameObject TutorialGlowOwnedFilter;

    public GameObject TutorialBlockStagesButton;
    public GameObject TutorialGlowStagesButton;
    public GameObject TutorialBlockNotCenterEtapePanel;

    public GameObject TutorialBlockArea_BikesButtonBlocked;
    public GameObject TutorialBlockArea_ChallengesButtonBlocked;

    public GameObject TutorialBlockEnergy;
    public GameObject TutorialGlowAutoAssignButton;

    public GameObject TutorialBlockChallenges;
    public GameObject TutorialGlowChallenges;

    public GameObject TutorialBlockChallengesTab;
    public GameObject TutorialGlowChallengesTab;

    public GameObject TutorialBlockEtapeDetailsButton;
    public GameObject TutorialGlowBackButton;

    /// <summary>
    /// Every tutorial message is shown in this box. Its button callback is set to
    /// NextTutorialAction on message-only steps and cleared on steps that wait for a UI
    /// interaction.
    /// </summary>
    public InfoBox InfoBoxWindow;
    /// <summary>
    /// Set true when PerformNewTutorialAction starts a step. Set false by PerformEndTutorialAction
    /// and by the default branch of that switch.
    /// </summary>
    public bool IsOutgameTutorialRunning = false;

    /// <summary>
    /// The numeric value of each member indexes the nextTutorialState table, so members 0 to 25
    /// must stay contiguous and in this order. Inserting a member without updating the table shifts
    /// every transition after it. The table holds one entry per value from 0 to 25. A step is
    /// advanced by reading the entry at its own index: REST_DAY_BUY_RIDER (5) reads index 5 and
    /// gets REST_DAY_TAP_BOUGHT_RIDER (6). MSG_TEAM_INFO_1 (12) reads index 12 and gets
    /// INTERACT_ENERGY_BUTTONS (13). The segment ends at INTERACT_ENERGY_BUTTONS,
    /// GO_TO_CHALLENGES_TAB, MSG_TOPOLOGY's predecessor GO_TO_CHALLENGES_TAB, END_OF_TUTORIAL_MSG
    /// and REST_DAY_END_REST_DAY, because each of these indexes an entry of NONE.
    /// </summary>
    public enum TutorialTour_States
    {
        REST_DAY_START_MSG,                 // 0
        REST_DAY_START_GO_TO_TEAM_SCREEN,
        REST_DAY_PRESS_5TH_RIDER,
        REST_DAY_PRESS_SILVER_FILTER,
        REST_DAY_BUY_RIDER_MSG,
        REST_DAY_BUY_RIDER,
        REST_DAY_TAP_BOUGHT_RIDER,
        REST_DAY_PRESS_OWNED_FILTER,
        REST_DAY_EXCHANGE_WITH_LEADER_MSG,
        REST_DAY_EXCHANGE_WITH_LEADER,
        REST_DAY_GO_TO_STAGES,
        REST_DAY_END_REST_DAY,              // 11
        MSG_TEAM_INFO_1,
        INTERACT_ENERGY_BUTTONS,
        MSG_BIKE_1,
        MSG_BIKE_2,
        MSG_CAN_BUY_AND_GO_TO_CHALLENGES,
        MSG_CHALLENGES_1,
        MSG_CHALLENGES_2,
        MSG_CHALLENGES_3,
        GO_TO_CHALLENGES_TAB,
        MSG_TOPOLOGY,
        INTERACT_STAGE_INFO_BUTTON,         // 22
        MSG_TOPOLOGY_HELP_SCREEN_MSG,
        MSG_TOPOLOGY_HELP_SCREEN,
        END_OF_TUTORIAL_MSG,                // 25

        /// <summary>
        /// NONE marks that no tutorial step is active. At 1000 it lies outside the transition
        /// table, so it must never be advanced through NextTutorialAction. PerformNewTutorialAction
        /// returns immediately for it.
        /// </summary>
        NONE = 1000
    }

    // The selector of this array is the last TutorialTour_States state and the value of the array is the next TutorialTour_States state
    private TutorialTour_States[] nextTutorialState = new TutorialTour_States[]
    { 
        TutorialTour_States.REST_DAY_START_GO_TO_TEAM_SCREEN,           // 0
        TutorialTour_States.REST_DAY_PRESS_5TH_RIDER,
        TutorialTour_States.REST_DAY_PRESS_SILVER_FILTER,
        TutorialTour_States.REST_DAY_BUY_RIDER_MSG,
        TutorialTour_States.REST_DAY_BUY_RIDER,
        TutorialTour_States.REST_DAY_TAP_BOUGHT_RIDER,
        TutorialTour_States.REST_DAY_PRESS_OWNED_FILTER,
        TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER_MSG,
        TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER,
        TutorialTour_States.REST_DAY_GO_TO_STAGES,
        TutorialTour_States.REST_DAY_END_REST_DAY,                      // 11
        TutorialTour_States.NONE,                                       // MSG_TEAM_INFO_1
        TutorialTour_States.INTERACT_ENERGY_BUTTONS,
        TutorialTour_States.NONE,                                       // MSG_BIKE_1
        TutorialTour_States.MSG_BIKE_2,
        TutorialTour_States.MSG_CAN_BUY_AND_GO_TO_CHALLENGES,
        TutorialTour_States.MSG_CHALLENGES_1,
        TutorialTour_States.MSG_CHALLENGES_2,
        TutorialTour_States.MSG_CHALLENGES_3,
        TutorialTour_States.GO_TO_CHALLENGES_TAB,
        TutorialTour_States.NONE,                                       // MSG_TOPOLOGY
        TutorialTour_States.INTERACT_STAGE_INFO_BUTTON,
        TutorialTour_States.MSG_TOPOLOGY_HELP_SCREEN_MSG,
        TutorialTour_States.MSG_TOPOLOGY_HELP_SCREEN,
        TutorialTour_States.END_OF_TUTORIAL_MSG,                        // 25

        TutorialTour_States.NONE
    };
    #endregion Tutorial



    /// <summary>
    /// The singleton instance.
    /// </summary>
    public static MenuController Instance;

    /// <summary>
    /// These panels are the targets of UIHelper.FadePanels in the navigation handlers below.
    /// MainPanel is faded in on start and out on leaving.
    /// </summary>
    public UIPanel TeamOverview;
    public UIPanel EtapeSelectionPanel;
    public UIPanel EtapeDetail;
    public UIPanel ChallengesPanel;
    public UIPanel MainPanel;
    /// <summary>
    /// Target transform of the coin animation played when the rest-day money is granted.
    /// </summary>
    public UISprite CoinIcon;

    void Start()
    {
        // The managers are initialised in this order. GameDataManager.Load runs before
        // AIManager.Init and everything below, so the tutorial checks in ReadyToInteract read
        // loaded data.
        Controller.Instance.Init();

        GameDataManager.Instance.Load();
        AIManager.Instance.Init();

        InAppManager.Instance.Init();
        
        SoundManager.Instance.LoadSounds("Generic");
        SoundManager.Instance.PlayMusic("MENU_MUSIC", true, 1f);

        // Try to show the RateApp-Popup, if permitted
        RateAppPopupManager.DecideToShowRateAppPopup();

        // Instance is assigned only after the manager initialisation above. Code running inside
        // those calls still sees the previous value.
        Instance = this;

        //fade in menuPanel and call ready to interact as soon as completed
        UIHelper.FadePanels(null, this.MainPanel, 3f, null, ReadyToInteract);

        // Loop settings for Animations
        TutorialGlowTeamButton.GetComponent<Animation>().wrapMode = WrapMode.Loop;
        // The glows are set to loop here so that a single SetActive(true) from a step keeps them
        // pulsing indefinitely.
        TutorialGlowSilverFilter.GetComponent<Animation>().wrapMode = WrapMode.Loop;
        TutorialGlowOwnedFilter.GetComponent<Animation>().wrapMode = WrapMode.Loop;

        TutorialGlowStagesButton.GetComponent<Animation>().wrapMode = WrapMode.Loop;
        TutorialGlowAutoAssignButton.GetComponent<Animation>().wrapMode = WrapMode.Loop;
        TutorialGlowChallenges.GetComponent<Animation>().wrapMode = WrapMode.Loop;
        TutorialGlowChallengesTab.GetComponent<Animation>().wrapMode = WrapMode.Loop;
        TutorialGlowBackButton.GetComponent<Animation>().wrapMode = WrapMode.Loop;

    }

    void OnDestroy()
    {
        // Clears the static reference so nothing reaches a destroyed controller after the scene is
        // unloaded.
        MenuController.Instance = null;
    }

    /// <summary>
    /// Called, when the player clicks on an Etape Detail in the TeamsOverview-Screen.
    /// </summary>
    public void EtapeDetailClicked()
    {
        // Cross-fades from the team overview to the etape detail panel over the same duration used
        // for every fade in this class.
        UIHelper.FadePanels(this.TeamOverview, this.EtapeDetail, 3f);
    }

    /// <summary>
    /// Called, when the player clicks on the Back-Button in the Etape-Detail-Tween.
    /// </summary>
    public void BackToTeamsOverviewClicked()
    {
        // The gates list of the detail panel is unloaded before the panel fades out, so it is
        // rebuilt the next time the detail view opens.
        EtapeDetailPanel.Instance.GatesList.Unload();
        UIHelper.FadePanels(this.EtapeDetail, this.TeamOverview, 3f);
    }

    /// <summary>
    /// Call that method to go back from the menu.
    /// </summary>
    public void BackClicked()
    {
        // The scene load waits for the main panel to finish fading out, because it runs in the
        // fade's completion callback.
        SoundManager.Instance.PlaySound("MENU_SELECT", false);

        UIHelper.FadePanels(this.MainPanel, null, 3f, null, () =>
        {
            SceneRedirector.LoadScene("OutTour");
        });

    }

    #region Tutorial Methods

    /// <summary>
    /// Persists the requested step and the rest-day special-case choice before running it.
    /// ReadyToInteract can resume from these saved values on the next scene load. The info box is
    /// placed at its default left position here. MSG_CHALLENGES_1 later moves it to the right.
    /// </summary>
    public void StartTutorial(TutorialTour_States state, bool specialCase = false)
    {
        // Written into the player state so that PerformNewTutorialAction and every later advance
        // read the step from this single shared field.
        GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep = state;
        GameDataManager.Instance.PlayerStateData.OutgameTutorialRestDaySpecialCaseChosen = specialCase;

        InfoBoxWindow.transform.localPosition = new Vector3((float)-607, (float)270, this.transform.localPosition.z);
        PerformNewTutorialAction();
    }

    /// <summary>
    /// Callback method for fadeIn being completed
    /// </summary>
    public void ReadyToInteract()
    {
        // Checks if the rest day feature was helped and ends tutorial if not done so
        if (!GameDataManager.Instance.PlayerStateData.OutgameTutorialRestDayFeatureFinished && GameDataManager.Instance.SingleplayerStateData.CurrentTutorialId == 3 && GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep != TutorialTour_States.NONE)
        {
            // Checks if team stage or etape screen have to be started
            if (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == TutorialTour_States.REST_DAY_PRESS_SILVER_FILTER ||
                GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == TutorialTour_States.REST_DAY_BUY_RIDER_MSG ||
                GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == TutorialTour_States.REST_DAY_BUY_RIDER)
            {
                // Any step inside the silver-filter and buying sequence is restarted from the
                // fifth-rider step, because the shop popup those steps rely on is closed after a
                // scene reload. For example, a saved REST_DAY_BUY_RIDER (5) resumes as
                // REST_DAY_PRESS_5TH_RIDER (2).
                GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep = TutorialTour_States.REST_DAY_PRESS_5TH_RIDER;
            }

            // Likewise, any step from the owned filter to the leader exchange restarts at
            // REST_DAY_TAP_BOUGHT_RIDER (6), so the player reopens the shop from the team screen.
            if (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == TutorialTour_States.REST_DAY_PRESS_OWNED_FILTER ||
                GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER_MSG ||
                GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER)
            {
                GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep = TutorialTour_States.REST_DAY_TAP_BOUGHT_RIDER;
            }

            // Set correct screen as visible
            switch (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep)
            {
                // The opening and closing rest-day steps are shown on the stages tab. All five
                // toggles are set explicitly so only one tab ends up selected.
                case TutorialTour_States.REST_DAY_START_MSG:
                case TutorialTour_States.REST_DAY_START_GO_TO_TEAM_SCREEN:
                case TutorialTour_States.REST_DAY_END_REST_DAY:
                    TeamOverviewPanel.Instance.StagesToggle.Set(true);
                    TeamOverviewPanel.Instance.TeamsToggle.Set(false);
                    TeamOverviewPanel.Instance.BikesToggle.Set(false);
                    TeamOverviewPanel.Instance.ChallengesToggle.Set(false);
                    TeamOverviewPanel.Instance.RankingToggle.Set(false);
                    break;

                // Steps that happen on the team screen open the teams tab. Steps not listed in
                // either group leave the toggles unchanged. After the remapping above, the only
                // rest-day steps left are REST_DAY_START_MSG to REST_DAY_PRESS_5TH_RIDER,
                // REST_DAY_TAP_BOUGHT_RIDER, REST_DAY_GO_TO_STAGES and REST_DAY_END_REST_DAY, and
                // all of these appear in one group.
                case TutorialTour_States.REST_DAY_PRESS_5TH_RIDER:
                case TutorialTour_States.REST_DAY_TAP_BOUGHT_RIDER:
                case TutorialTour_States.REST_DAY_GO_TO_STAGES:
                    TeamOverviewPanel.Instance.StagesToggle.Set(false);
                    TeamOverviewPanel.Instance.TeamsToggle.Set(true);
                    TeamOverviewPanel.Instance.BikesToggle.Set(false);
                    TeamOverviewPanel.Instance.ChallengesToggle.Set(false);
                    TeamOverviewPanel.Instance.RankingToggle.Set(false);
                    break;


            }


            // Resumes from the possibly remapped step, reusing the special-case choice saved when
            // the rest-day tutorial was first started.
            StartTutorial(GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep, GameDataManager.Instance.PlayerStateData.OutgameTutorialRestDaySpecialCaseChosen);
        }
        // Checks if the ID 4 stuff is not yet helped
        else if (!GameDataManager.Instance.PlayerStateData.OutgameTutorialEnergyDistributionFinished && GameDataManager.Instance.SingleplayerStateData.CurrentEtapeId == 5 && GameDataManager.Instance.SingleplayerStateData.CurrentTutorialId == 4)
        {
            // This branch covers the energy tutorial at etape 5 with tutorial id 4. It opens the
            // teams tab and begins at MSG_TEAM_INFO_1, whose set-up also applies the etape-5
            // energy adjustment.
            TeamOverviewPanel.Instance.StagesToggle.Set(false);
            TeamOverviewPanel.Instance.TeamsToggle.Set(true);
            TeamOverviewPanel.Instance.BikesToggle.Set(false);
            TeamOverviewPanel.Instance.ChallengesToggle.Set(false);
            TeamOverviewPanel.Instance.RankingToggle.Set(false);

            StartTutorial(TutorialTour_States.MSG_TEAM_INFO_1);
        }
        else if (!GameDataManager.Instance.PlayerStateData.OutgameTutorialEnergyDistributionFinished && GameDataManager.Instance.SingleplayerStateData.CurrentEtapeId >= 6)
        {
            // This branch covers any etape from 6 on where the energy segment was never finished.
            // It uses the same start, so a player who skipped it still sees it before the bike
            // segment.
            TeamOverviewPanel.Instance.StagesToggle.Set(false);
            TeamOverviewPanel.Instance.TeamsToggle.Set(true);
            TeamOverviewPanel.Instance.BikesToggle.Set(false);
            TeamOverviewPanel.Instance.ChallengesToggle.Set(false);
            TeamOverviewPanel.Instance.RankingToggle.Set(false);

            StartTutorial(TutorialTour_States.MSG_TEAM_INFO_1);
        }
        else if (!GameDataManager.Instance.PlayerStateData.OutgameTutorialBikeFinished && GameDataManager.Instance.SingleplayerStateData.CurrentEtapeId >= 6)
        {
            // The branches are checked in order. The bike segment starts only after the energy
            // flag is set, so at etape 6 or later the segments run energy, bikes, challenges and
            // etape details, one per qualifying call.
            TeamOverviewPanel.Instance.StagesToggle.Set(false);
            TeamOverviewPanel.Instance.TeamsToggle.Set(false);
            TeamOverviewPanel.Instance.BikesToggle.Set(true);
            TeamOverviewPanel.Instance.ChallengesToggle.Set(false);
            TeamOverviewPanel.Instance.RankingToggle.Set(false);

            StartTutorial(TutorialTour_States.MSG_BIKE_1);

        }
        else if (!GameDataManager.Instance.PlayerStateData.OutgameTutorialChallengesFinished && GameDataManager.Instance.SingleplayerStateData.CurrentEtapeId >= 6)
        {
            TeamOverviewPanel.Instance.StagesToggle.Set(false);
            TeamOverviewPanel.Instance.TeamsToggle.Set(false);
            TeamOverviewPanel.Instance.BikesToggle.Set(false);
            TeamOverviewPanel.Instance.ChallengesToggle.Set(true);
            TeamOverviewPanel.Instance.RankingToggle.Set(false);

            // The challenges tab is selected here, and the info box is then moved to the right by
            // the MSG_CHALLENGES_1 set-up.
            StartTutorial(TutorialTour_States.MSG_CHALLENGES_1);
        }
        else if (TeamOverviewPanel.Instance.GetCurrentPanel() == TeamOverviewPanel.Instance.EtapesPanel
            && !GameDataManager.Instance.PlayerStateData.OutgameTutorialEtapeDetailsFinished && GameDataManager.Instance.SingleplayerStateData.CurrentEtapeId >= 6)
        {
            // The etape-details segment starts only when the etapes panel is the one currently
            // shown. No toggles are changed, so the player's current view is kept.
            StartTutorial(TutorialTour_States.MSG_TOPOLOGY);

        }
        else
        {
            // With nothing pending, every blocker and glow is hidden so the menu is fully
            // interactive.
            DisableAllTutorialBlockagesAndGlows();

        }

    }

    /// <summary>
    /// Advances only when the caller's step matches the saved current step. A UI action reported
    /// for any other step is ignored, so repeated or out-of-order events do not skip steps. The
    /// null check on GameDataManager.Instance lets calls made before it exists do nothing.
    /// </summary>
    public void VerifyTutorialAction(TutorialTour_States tState)
    {
        if (GameDataManager.Instance != null && GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == tState)
        {
            NextTutorialAction();
        }
    }


    private void NextTutorialAction()
    {
        // End actions run first, so they see the step being left. The step is replaced next, and
        // only then is the new step set up.
        PerformEndTutorialAction();
        // This indexes the transition table by the current step's numeric value. Example: leaving
        // MSG_CHALLENGES_3 (19) reads index 19 and stores GO_TO_CHALLENGES_TAB (20). The current
        // step must be in the range 0 to 25 here.
        GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep = nextTutorialState[(int)GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep];
        PerformNewTutorialAction();
    }

    private void PerformEndTutorialAction()
    {
        // Clears the running state, hides the info box, detaches its button callback and removes
        // all blockers and glows, so the next step starts from an empty overlay.
        IsOutgameTutorialRunning = false;
        SetInfoBoxMessage(false);
        InfoBoxWindow.SetActionForButton(null);
        DisableAllTutorialBlockagesAndGlows();

        // Each completion flag below is set while leaving the last step of its segment, and both
        // state objects are saved immediately so the segment is not repeated after a restart.
        if (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == TutorialTour_States.INTERACT_ENERGY_BUTTONS)
        {
            GameDataManager.Instance.PlayerStateData.OutgameTutorialEnergyDistributionFinished = true;
            GameDataManager.Instance.PlayerStateData.SaveDynamicData();
            GameDataManager.Instance.SingleplayerStateData.SaveDynamicData();

            // At etape 5 with tutorial id 4 no follow-up check is scheduled. In every other case
            // ReadyToInteract is invoked after 2 seconds. Because the next step is NONE, that call
            // can immediately chain into the next pending segment, such as the bikes at etape 6 or
            // later.
            if (GameDataManager.Instance.SingleplayerStateData.CurrentEtapeId == 5 && GameDataManager.Instance.SingleplayerStateData.CurrentTutorialId == 4)
            {
                // In the ID4 tutorial nothing is made interactive again here
            }
            else
            {
                // Wait some additional time before making everything interactive
                Invoke("ReadyToInteract", 2);
            }
        }
        else if (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == TutorialTour_States.MSG_CAN_BUY_AND_GO_TO_CHALLENGES)
        {
            // Leaving MSG_CAN_BUY_AND_GO_TO_CHALLENGES completes the bike segment.
            GameDataManager.Instance.PlayerStateData.OutgameTutorialBikeFinished = true;
            GameDataManager.Instance.PlayerStateData.SaveDynamicData();
            GameDataManager.Instance.SingleplayerStateData.SaveDynamicData();
        }
        else if (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == TutorialTour_States.GO_TO_CHALLENGES_TAB)
        {
            // Leaving GO_TO_CHALLENGES_TAB completes the challenges segment. The challenges button
            // is refreshed right after the flag changes, so its enabled look reflects the new
            // value.
            GameDataManager.Instance.PlayerStateData.OutgameTutorialChallengesFinished = true;
            OutTourView.DisableChallengesButtonIfTutorialNotFinished(TeamOverviewPanel.Instance.ChallengesOffSprite, TeamOverviewPanel.Instance.ChallengesLabel);
            GameDataManager.Instance.PlayerStateData.SaveDynamicData();
            GameDataManager.Instance.SingleplayerStateData.SaveDynamicData();
        }
        else if (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == TutorialTour_States.END_OF_TUTORIAL_MSG)
        {
            // Leaving the final message marks the etape-details segment, and with it the whole
            // in-tour sequence, as finished.
            GameDataManager.Instance.PlayerStateData.OutgameTutorialEtapeDetailsFinished = true;
            GameDataManager.Instance.PlayerStateData.SaveDynamicData();
            GameDataManager.Instance.SingleplayerStateData.SaveDynamicData();
        }
    }

    /// <summary>
    /// Hides every blocker and glow listed in the fields. A newly added Block or Glow object must
    /// also be added here, or it will stay visible after its step ends.
    /// </summary>
    private void DisableAllTutorialBlockagesAndGlows()
    {
        TutorialBlockFullScreenArea.SetActive(false);

        TutorialBlockTeamButton.SetActive(false);
        TutorialGlowTeamButton.SetActive(false);

        TutorialBlockTeam5thCard.SetActive(false);
        TutorialBlockSilverFilter.SetActive(false);
        TutorialGlowSilverFilter.SetActive(false);

        TutorialBlockNotBronzeAndOwnedFilter.SetActive(false);

        TutorialBlockOwnedFilter.SetActive(false);
        TutorialGlowOwnedFilter.SetActive(false);

        TutorialBlockStagesButton.SetActive(false);
        TutorialGlowStagesButton.SetActive(false);
        TutorialBlockNotCenterEtapePanel.SetActive(false);

        TutorialBlockEnergy.SetActive(false);
        TutorialGlowAutoAssignButton.SetActive(false);

        TutorialBlockChallenges.SetActive(false);
        TutorialGlowChallenges.SetActive(false);

        TutorialBlockChallengesTab.SetActive(false);
        TutorialGlowChallengesTab.SetActive(false);

        TutorialBlockEtapeDetailsButton.SetActive(false);
        TutorialGlowBackButton.SetActive(false);
    }


    private void PerformNewTutorialAction()
    {

        // NONE is reached when a segment's last step advances, or when ReadyToInteract's fallback
        // leaves it in place. Nothing is set up for it.
        if (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == TutorialTour_States.NONE)
        {
            // The tutorial is not running so actions don't need to be done
            return;
        }

        IsOutgameTutorialRunning = true;

        // Each step starts from the default of a full-screen blocker, with the info box button
        // advancing the tutorial. Steps that need the player to press a real control clear the
        // button callback, lift the full-screen blocker and enable only the blockers and glows
        // around that control. Those steps then advance only through VerifyTutorialAction.
        DisableAllTutorialBlockagesAndGlows();
        TutorialBlockFullScreenArea.SetActive(true);

        InfoBoxWindow.SetActionForButton(NextTutorialAction);

        switch (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep)
        {
            // REST_DAY (ID 3)
            case TutorialTour_States.REST_DAY_START_MSG:

                // Check if the special case is true (case already in a rest day, not on the middle of phase/tour (not centered etape panel))
                if (GameDataManager.Instance.PlayerStateData.OutgameTutorialRestDaySpecialCaseChosen)
                {
                    // The special case, chosen when the rest-day tutorial was started, selects the
                    // B texts. The normal case selects the A texts and also centres the etape list
                    // on the rest-day box.
                    SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_1B", "ID_TUTORIAL_INFO_BOX_BUTTON_OK");

                }
                else
                {
                    SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_1A", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
                    TeamOverviewPanel.Instance.EtapesList.CenterOnTutorialRestDayBox();

                }


                // Both state objects are saved so that a reload during the opening message resumes
                // the rest-day tutorial.
                GameDataManager.Instance.PlayerStateData.SaveDynamicData();
                GameDataManager.Instance.SingleplayerStateData.SaveDynamicData();
                break;

            // Same special case for next step, but already in rest day (means not centered etape panel)
            case TutorialTour_States.REST_DAY_START_GO_TO_TEAM_SCREEN:

                // Check if the special case is true (case already in a rest day, not on the middle of phase/tour (not centered etape panel))
                if (GameDataManager.Instance.PlayerStateData.OutgameTutorialRestDaySpecialCaseChosen)
                {
                    // The message is shown with a 1.5 second delay. The button label is null and
                    // the step clears the button callback below, so advancing here depends on the
                    // team button press.
                    SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_2B", null, "", "", 1.5f);
                }
                else
                {
                    SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_2A", null, "", "", 1.5f);
                }


                // This flag makes the money grant happen once. Re-entering this step after a
                // reload does not add the amount again, because the flag is saved together with
                // the new balance.
                if (!GameDataManager.Instance.PlayerStateData.OutgameTutorialRestDayMoneyReceived)
                {
                    // Adds 375250 to the stored balance and starts the coin animation at the coin
                    // icon with 19750 as its amount argument. The two numbers are independent
                    // values in this code.
                    GameDataManager.Instance.PlayerStateData.Money = GameDataManager.Instance.PlayerStateData.Money + 375250;
                    CoinAnimation.Instance.PlayAnim(CoinIcon.transform, null, 19750, true);

                    GameDataManager.Instance.PlayerStateData.OutgameTutorialRestDayMoneyReceived = true;
                    GameDataManager.Instance.PlayerStateData.SaveDynamicData();
                    GameDataManager.Instance.SingleplayerStateData.SaveDynamicData();
                }

                // The full-screen blocker is lifted, and the team button is wrapped by its own
                // blocker and glow for this step.
                TutorialBlockFullScreenArea.SetActive(false);
                TutorialBlockTeamButton.SetActive(true);
                TutorialGlowTeamButton.SetActive(true);


                InfoBoxWindow.SetActionForButton(null);
                break;

            case TutorialTour_States.REST_DAY_PRESS_5TH_RIDER:
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_3");
                InfoBoxWindow.SetActionForButton(null);

                TutorialBlockFullScreenArea.SetActive(false);
                TutorialBlockTeam5thCard.SetActive(true);
                // The fifth cyclist card glows only during this step and
                // REST_DAY_TAP_BOUGHT_RIDER. The steps after each of them turn the glow off again,
                // because DisableAllTutorialBlockagesAndGlows does not cover the card glow.
                TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().GlowFifthCard(true);

                // Clears the lock on cyclist replacements from this step onward, and saves it so
                // it stays cleared after a reload.
                GameDataManager.Instance.PlayerStateData.CyclistReplacementsLockedBecauseOfOutgameTutorial = false;

                GameDataManager.Instance.PlayerStateData.SaveDynamicData();
                GameDataManager.Instance.SingleplayerStateData.SaveDynamicData();
                break;

            case TutorialTour_States.REST_DAY_PRESS_SILVER_FILTER:
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_4");
                InfoBoxWindow.SetActionForButton(null);

                TutorialBlockFullScreenArea.SetActive(false);
                TutorialBlockSilverFilter.SetActive(true);
                TutorialGlowSilverFilter.SetActive(true);

                // The card glow from the previous step is removed here, since the player is now in
                // the filter list.
                TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().GlowFifthCard(false);
                break;

            case TutorialTour_States.REST_DAY_BUY_RIDER_MSG:
                // This is a message-only step. The OK button keeps the NextTutorialAction callback
                // set at the top and moves on to REST_DAY_BUY_RIDER.
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_5", "ID_TUTORIAL_INFO_BOX_BUTTON_OK");
                break;

            case TutorialTour_States.REST_DAY_BUY_RIDER:
                // While the player buys, the info box is hidden. The filter-row blocker is shown,
                // and the shop popup refreshes its filter buttons to match the current step.
                SetInfoBoxMessage(false);
                InfoBoxWindow.SetActionForButton(null);

                TutorialBlockFullScreenArea.SetActive(false);
                TutorialBlockNotBronzeAndOwnedFilter.SetActive(true);

                TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().CyclistShopPopup.UpdateFilterButtonsState();
                break;

            case TutorialTour_States.REST_DAY_TAP_BOUGHT_RIDER:
                // Only the player state is saved here. The singleplayer state is not written again
                // until a later step saves it.
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_7");
                InfoBoxWindow.SetActionForButton(null);
                TutorialBlockFullScreenArea.SetActive(false);
                TutorialBlockTeam5thCard.SetActive(true);
                TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().GlowFifthCard(true);

                GameDataManager.Instance.PlayerStateData.SaveDynamicData();
                break;

            case TutorialTour_States.REST_DAY_PRESS_OWNED_FILTER:
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_8");
                InfoBoxWindow.SetActionForButton(null);
                TutorialBlockFullScreenArea.SetActive(false);
                TutorialBlockOwnedFilter.SetActive(true);
                TutorialGlowOwnedFilter.SetActive(true);

                TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().GlowFifthCard(false);
                break;

            case TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER_MSG:
                // This message-only step advances through the OK button to
                // REST_DAY_EXCHANGE_WITH_LEADER.
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_9", "ID_TUTORIAL_INFO_BOX_BUTTON_OK");
                break;

            case TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER:
                // The exchange itself needs no blocker. Only the full-screen one is lifted, and
                // the shop filters are refreshed for this step.
                SetInfoBoxMessage(false);
                InfoBoxWindow.SetActionForButton(null);

                TutorialBlockFullScreenArea.SetActive(false);

                TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().CyclistShopPopup.UpdateFilterButtonsState();
                break;

            case TutorialTour_States.REST_DAY_GO_TO_STAGES:
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_10");
                InfoBoxWindow.SetActionForButton(null);
                TutorialBlockFullScreenArea.SetActive(false);
                TutorialBlockStagesButton.SetActive(true);
                // Setting the tutorial id and then refreshing the etape panels lets the list
                // redraw with id 3 before the player goes back to the stages tab. The value is
                // saved immediately below.
                TutorialGlowStagesButton.SetActive(true);
                // CRITICAL
                GameDataManager.Instance.SingleplayerStateData.CurrentTutorialId = 3;
                // END CRITICAL
                TeamOverviewPanel.Instance.EtapesList.RefreshEtapesPanels();

                GameDataManager.Instance.PlayerStateData.SaveDynamicData();
                GameDataManager.Instance.SingleplayerStateData.SaveDynamicData();
                break;

            case TutorialTour_States.REST_DAY_END_REST_DAY:

                // Check if the special case is true (case already in a rest day, not on the middle of phase/tour (not centered etape panel))
                if (GameDataManager.Instance.PlayerStateData.OutgameTutorialRestDaySpecialCaseChosen)
                {
                    // In the special case the OK button keeps NextTutorialAction and advances to
                    // NONE. In the normal case the button is cleared, the list is centred on the
                    // rest-day box and everything except that panel is blocked.
                    SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_11B", "ID_TUTORIAL_INFO_BOX_BUTTON_OK");

                }
                else
                {
                    SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_11A");
                    InfoBoxWindow.SetActionForButton(null);

                    TutorialBlockFullScreenArea.SetActive(false);
                    TutorialBlockNotCenterEtapePanel.SetActive(true);
                    TeamOverviewPanel.Instance.EtapesList.CenterOnTutorialRestDayBox();
                }




                // CRITICAL
                GameDataManager.Instance.PlayerStateData.OutgameTutorialRestDayFeatureFinished = true;
                // END CRITICAL
                GameDataManager.Instance.PlayerStateData.SaveDynamicData();
                // Setting the rest-day finished flag makes the first branch of ReadyToInteract
                // false from now on. Refreshing the panels lets the etape list redraw with it.
                TeamOverviewPanel.Instance.EtapesList.RefreshEtapesPanels();
                break;

            // ENERGY DISTRIBUTEION (ID 4) 
            case TutorialTour_States.MSG_TEAM_INFO_1:
                // On the Next button this step moves to INTERACT_ENERGY_BUTTONS.
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_ENERGY_TEXT_1", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");

                // ATTENTION Special case: ID4 tutorial start missed, team info screen comes after etape 5 instead of after etape 4
                if (GameDataManager.Instance.SingleplayerStateData.CurrentEtapeId == 5 && GameDataManager.Instance.SingleplayerStateData.CurrentTutorialId == 4)
                {
                    // Set all cyclists energy to max (8100)
                    for (int i = 0; i < GameDataManager.Instance.SingleplayerStateData.PlayerTeam.Cyclists.Count; i++)
                    {
                        // At etape 5 with tutorial id 4, every cyclist in the player team is set
                        // to energy 8100, and the available energy points are set to 10 (CeilToInt
                        // of 10f). The team panel is then re-initialised so the cards display the
                        // new values.
                        GameDataManager.Instance.SingleplayerStateData.PlayerTeam.Cyclists[i].Energy = 8100;
                    }

                    GameDataManager.Instance.SingleplayerStateData.EnergyPointsAvailable = Mathf.CeilToInt(10f);
                    TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().Init(TeamPanel.TeamPanelType.SINGLEPLAYER, GameDataManager.Instance.SingleplayerStateData.PlayerTeam);
                }
                break;

            case TutorialTour_States.INTERACT_ENERGY_BUTTONS:
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_ENERGY_TEXT_2");
                InfoBoxWindow.SetActionForButton(null);
                TutorialBlockFullScreenArea.SetActive(false);
                // The energy area is blocked except for the glowing auto-assign control.
                // Completing this step sets the energy flag in PerformEndTutorialAction.
                TutorialBlockEnergy.SetActive(true);
                TutorialGlowAutoAssignButton.SetActive(true);
                break;

            // BIKES (ID 5+)
            case TutorialTour_States.MSG_BIKE_1:
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_BIKE_TEXT_1", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");

                // The bike flag is set when the first bike message is shown, and the bike button
                // is refreshed right after it, so the bikes tab reads as finished from this point.
                GameDataManager.Instance.PlayerStateData.OutgameTutorialBikeFinished = true;

                OutTourView.DisableBikeButtonIfTutorialNotFinished(TeamOverviewPanel.Instance.BikesOffSprite, TeamOverviewPanel.Instance.BikeLabel);
                break;

            // Normal message for a player until he reaches level 6 once
            case TutorialTour_States.MSG_BIKE_2:
                // Message-only step. Next leads to MSG_CAN_BUY_AND_GO_TO_CHALLENGES.
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_BIKE_TEXT_2", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
                break;


            // This message is shown only if the player has not finished the challenges tutorial. If this is the case, it redirects the player to the challenges tab
            case TutorialTour_States.MSG_CAN_BUY_AND_GO_TO_CHALLENGES:

                // ATTENTION: This won't allow these scene to be opened again if the challenges tutorial is not finished (else statement: if the challs tut is finished)
                GameDataManager.Instance.PlayerStateData.OutgameTutorialBikeFinished = true;


                // If the challenges segment has not run yet, the player is steered to the
                // challenges button with a blocker and glow, and this step waits for
                // VerifyTutorialAction. If it has already run, the step is set to NONE and the
                // overlay is cleared, so the table's move to MSG_CHALLENGES_1 is never taken.
                if (!GameDataManager.Instance.PlayerStateData.OutgameTutorialChallengesFinished)
                {
                    SetInfoBoxMessage(false);
                    InfoBoxWindow.SetActionForButton(null);

                    TutorialBlockFullScreenArea.SetActive(false);
                    TutorialBlockChallenges.SetActive(true);
                    TutorialGlowChallenges.SetActive(true);

                    GameDataManager.Instance.PlayerStateData.SaveDynamicData();
                    // The challenges flag is set before the challenges button is refreshed, so the
                    // button's state reflects the new flag value.
                    GameDataManager.Instance.PlayerStateData.OutgameTutorialChallengesFinished = true;
                    OutTourView.DisableChallengesButtonIfTutorialNotFinished(TeamOverviewPanel.Instance.ChallengesOffSprite, TeamOverviewPanel.Instance.ChallengesLabel);
                }
                else
                {
                    GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep = TutorialTour_States.NONE;
                    GameDataManager.Instance.PlayerStateData.SaveDynamicData();

                    DisableAllTutorialBlockagesAndGlows();
                }
                break;

            // CHALLENGES (ID 6+)
            // All the Challenges Tutorial Tweens are placed in the right of the screen
            case TutorialTour_States.MSG_CHALLENGES_1:
                // The challenges messages are shown from the right side of the screen, at x 531
                // instead of the default -607 set in StartTutorial. The box stays there until
                // StartTutorial is called again.
                InfoBoxWindow.transform.localPosition = new Vector3((float)531, (float)270, this.transform.localPosition.z);
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_CHALLENGES_TEXT_1", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
                if (TeamOverviewPanel.Instance != null)
                {
                    // Opens the objectives tab of the challenges panel so the messages that follow
                    // refer to what is on screen.
                    TeamOverviewPanel.Instance.ChallengesPanel.GetComponent<ChallengesPanel>().SetObjectivesTab();
                }
                break;
            case TutorialTour_States.MSG_CHALLENGES_2:
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_CHALLENGES_TEXT_2", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
                break;
            case TutorialTour_States.MSG_CHALLENGES_3:
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_CHALLENGES_TEXT_3", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
                break;
            case TutorialTour_States.GO_TO_CHALLENGES_TAB:
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_CHALLENGES_TEXT_4");
                InfoBoxWindow.SetActionForButton(null);
                TutorialBlockFullScreenArea.SetActive(false);
                TutorialBlockChallengesTab.SetActive(true);
                // Blocks the challenges area except for the glowing tab button. Completing this
                // step sets the challenges flag in PerformEndTutorialAction.
                TutorialGlowChallengesTab.SetActive(true);
                TeamOverviewPanel.Instance.EtapesList.RefreshEtapesPanels();

                if (TeamOverviewPanel.Instance != null)
                {
                    // TeamOverviewPanel.Instance has already been used two lines above, so this
                    // check only guards the animation call itself.
                    TeamOverviewPanel.Instance.StageButtonAnim.Play();
                }
                break;

            // ETAPE DETAILS (ID 7+)
            case TutorialTour_States.MSG_TOPOLOGY:
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_ETAPE_DETAILS_TEXT_1", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
                TeamOverviewPanel.Instance.EtapesList.CenterOnStage(2); // 2 = first normal etape in first tour
                break;
            case TutorialTour_States.INTERACT_STAGE_INFO_BUTTON:
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_ETAPE_DETAILS_TEXT_2");
                InfoBoxWindow.SetActionForButton(null);
                TutorialBlockFullScreenArea.SetActive(false);
                // Only the stage info button is left reachable. Pressing it must be reported
                // through VerifyTutorialAction to move on.
                TutorialBlockEtapeDetailsButton.SetActive(true);
                break;
            case TutorialTour_States.MSG_TOPOLOGY_HELP_SCREEN_MSG:
                // The topology help panel is opened before its message is shown. The OK button
                // then advances to MSG_TOPOLOGY_HELP_SCREEN, which opens the same panel again.
                HelpController.Instance.ShowPanel(HelpPanel.HELP_BROWSE_TO_TOPOLOGY_SIZE);
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_ETAPE_DETAILS_TEXT_3", "ID_TUTORIAL_INFO_BOX_BUTTON_OK");
                TutorialBlockEtapeDetailsButton.SetActive(true);
                break;
            case TutorialTour_States.MSG_TOPOLOGY_HELP_SCREEN:
                SetInfoBoxMessage(false);
                TutorialBlockFullScreenArea.SetActive(false);
                InfoBoxWindow.SetActionForButton(null);
                // The help panel stays open with the info box hidden and the back button glowing.
                // Leaving the help screen must be reported through VerifyTutorialAction to reach
                // the final message.
                HelpController.Instance.ShowPanel(HelpPanel.HELP_BROWSE_TO_TOPOLOGY_SIZE);
                TutorialBlockEtapeDetailsButton.SetActive(true);
                TutorialGlowBackButton.SetActive(true);
                break;
            case TutorialTour_States.END_OF_TUTORIAL_MSG:
                // The Finish button advances to NONE. Leaving this step sets the etape-details
                // flag in PerformEndTutorialAction.
                SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_ETAPE_DETAILS_TEXT_4", "ID_TUTORIAL_INFO_BOX_BUTTON_FINISH");
                break;
            default:
                // Any step without its own case clears the overlay and marks the tutorial as not
                // running, leaving the stored step unchanged.
                DisableAllTutorialBlockagesAndGlows();
                IsOutgameTutorialRunning = false;
                break;
        }
    }

    /// <summary>
    /// Shows or hides the tutorial info box. When showing, the description is localised and its
    /// placeholders are filled: %d, %s and {0} all take additionalData, and {1} takes
    /// additionalData2. Hiding ignores every other argument.
    /// </summary>
    public void SetInfoBoxMessage(bool showing, string descriptionLocID = null, string buttonLabelLocID = null, string additionalData = "", string additionalData2 = "", float delay = 0f)
    {
        if (showing)
        {
            // Spaces in the inserted values become the hard-space character, so a value such as "5
            // km" stays on one line when the box wraps text.
            additionalData = additionalData.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE);
            additionalData2 = additionalData2.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE);
            // The title is always the same localised key. buttonLabelLocID and delay are passed
            // through unchanged to the info box.
            InfoBoxWindow.AddInfoBoxText(InfoSpeechesPriority.IMPORTANT_INFO_MESSAGE, Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"), Localization.Localize(descriptionLocID).Replace("%d", additionalData).Replace("%s", additionalData).Replace("{0}", additionalData).Replace("{1}", additionalData2), buttonLabelLocID, delay);
        }
        else
        {
            // Hiding closes the box through Open(false). The button callback is left as it is, so
            // callers that need it gone clear it separately.
            InfoBoxWindow.Open(false);
        }
    }
    #endregion Tutorial Methods
}
