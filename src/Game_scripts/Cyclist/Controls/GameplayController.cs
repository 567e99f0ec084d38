/*
 * Runs a race scene by choosing one mode handler at start-up and passing Unity callbacks and race
 * queries to it. The modes are multiplayer, time trial, tutorial stages one to four, and normal.
 * It also holds the scene's prefab references, race lists and timing fields, and publishes itself
 * through a static Instance for the handler's lifetime. A second part drives a short
 * rankings-panel tutorial as a state machine: each step enables blockers, glows and an info box on
 * RankingPanelReference, and the player's action or the info box button moves it on through the
 * nextTutorialState table until the step is NONE.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameplayController : MonoBehaviour
{
    public enum TutorialRankings_States
    {
        MSG_RANKING,
        INTERACT_TEAM_FILTER,        
        INTERACT_RANKING_BUTTON,
        /// <summary>
        /// Terminal step; PerformNewTutorialAction returns at once for it, so no blocker or info
        /// box is raised.
        /// </summary>
        NONE = 1000,
    }

    public RankingPanel RankingPanelReference;
    private TutorialRankings_States currentTutorialStep = TutorialRankings_States.MSG_RANKING;
    /// <summary>
    /// Lookup indexed by the current step's integer value: 0 (MSG_RANKING) leads to
    /// INTERACT_TEAM_FILTER, 1 to INTERACT_RANKING_BUTTON, and 2 to NONE, so its order must follow
    /// the enum's order.
    /// </summary>
    private GameplayController.TutorialRankings_States[] nextTutorialState = new TutorialRankings_States[] { TutorialRankings_States.INTERACT_TEAM_FILTER, TutorialRankings_States.INTERACT_RANKING_BUTTON, TutorialRankings_States.NONE };

    public static GameplayController Instance;

    public InGameCamera GameCamera = new InGameCamera();

    /// <summary>
    /// Mode-specific handler created in Start; nearly every public method and Unity callback
    /// forwards to it, and only StartGame and Quit check it for null first.
    /// </summary>
    private GameplayControllerHandlerGeneric Adaptee;

    public MiniMap MiniMap;

    public Camera MainCamera;
    public GameObject GameplayUIPrefab;
    public GameObject MapPrefab;
    public GameObject TrackGateFinishPrefab;
    public GameObject TrackGateIntermediateSprintPrefab;
    public GameObject TrackGateMountainPrefab;
    public GameObject TrackGateHardAscFinishPrefab;
    public GameObject TrackGateHardAscIntermediateSprintPrefab;
    public GameObject TrackGateHardAscMountainPrefab;
    public GameObject TrackGateLightAscFinishPrefab;
    public GameObject TrackGateLightAscIntermediateSprintPrefab;
    public GameObject TrackGateLightAscMountainPrefab;

    public GameObject RestockZonePrefab;
    public GameObject CyclistPrefab;

    public Map Map;

    public List<Team> Teams = new List<Team>();
    public List<Cyclist> Cyclists = new List<Cyclist>();
    public List<Group> Groups = new List<Group>();
    public float StartTime;
    public float TimeaOfFirstRiderFinished;
    public float EndTime;
    public bool EtapeFinished;
    public float CyclistsGroupFinishTime;
    public float ScoreToSend;
    public Group Peloton;
    public Cyclist PlayerLeader;

    public List<Cyclist> PlayerCyclists = new List<Cyclist>();

    /// <summary>
    /// Multiplayer is never a time trial, and a team time trial also counts as one. When no Map is
    /// assigned yet, the type is read from the selected singleplayer etape, whose id is 1-based, so
    /// id 3 reads EtapesDataList[2].
    /// </summary>
    public bool IsTimeTrial
    {
        get
        {
            if (IsMultiplayer)
            {
                return false;
            }

            if (IsTeamTimeTrial)
            {
                return true;
            }

            return Map != null ? Map.EtapeData.StaticData.Type == EtapeType.ETAPE_TIME_TRIAL : GameDataManager.Instance.SingleplayerStateData.EtapesDataList[GameDataManager.Instance.SingleplayerStateData.SelectedEtapeId - 1].StaticData.Type == EtapeType.ETAPE_TIME_TRIAL;
        }
    }

    public bool IsTeamTimeTrial
    {
        get
        {
            if (IsMultiplayer)
            {
                return false;
            }

            return Map != null ? Map.EtapeData.StaticData.Type == EtapeType.ETAPE_TEAM_TIME_TRIAL : GameDataManager.Instance.SingleplayerStateData.EtapesDataList[GameDataManager.Instance.SingleplayerStateData.SelectedEtapeId - 1].StaticData.Type == EtapeType.ETAPE_TEAM_TIME_TRIAL;
        }
    }

    public bool IsTutorial
    {
        get
        {
            if (IsMultiplayer)
            {
                return false;
            }

            return Map != null ? Map.EtapeData.StaticData.Type == EtapeType.ETAPE_TUTORIAL : GameDataManager.Instance.SingleplayerStateData.EtapesDataList[GameDataManager.Instance.SingleplayerStateData.SelectedEtapeId - 1].StaticData.Type == EtapeType.ETAPE_TUTORIAL;
        }

    }

    /// <summary>
    /// Multiplayer mode is inferred only from having at least one current opponent, and the mode
    /// properties below test it first.
    /// </summary>
    public bool IsMultiplayer
    {
        get
        {
            return GameDataManager.Instance.MultiplayerStateData.CurrentMultiplayerOpponents.Count > 0;
        }
    }

    private bool _started;
    public bool Started
    {
        get
        {
            return _started;
        }
    }

    private void Start()
    {
           
        Instance = this;

        // Data must be loaded before the mode checks below, because every mode property reads
        // GameDataManager state.
        GameDataManager.Instance.Load();

        // Check order matters. Multiplayer wins over everything, time trials come before
        // tutorials, and a tutorial etape with an id other than 1 to 4 falls through to the normal
        // handler.
        if (IsMultiplayer)
        {
            Adaptee = new GameplayControllerHandlerNormalMultiplayer(this);            
        }
        else if (IsTimeTrial || IsTeamTimeTrial)
        {       
            Adaptee = new GameplayControllerHandlerTimetrial(this);
        }
        else if (IsTutorial && GameDataManager.Instance.SingleplayerStateData.SelectedEtapeId == 1)
        {
            Adaptee = new GameplayControllerHandlerTutorial1(this);
        }
        else if (IsTutorial && GameDataManager.Instance.SingleplayerStateData.SelectedEtapeId == 2)
        {
            Adaptee = new GameplayControllerHandlerTutorial2(this);
        }
        else if (IsTutorial && GameDataManager.Instance.SingleplayerStateData.SelectedEtapeId == 3)
        {
            Adaptee = new GameplayControllerHandlerTutorial3(this);
        }
        else if (IsTutorial && GameDataManager.Instance.SingleplayerStateData.SelectedEtapeId == 4)
        {
            Adaptee = new GameplayControllerHandlerTutorial4(this);
        }
        else
        {
            Adaptee = new GameplayControllerHandlerNormal(this);
        }

        // The handler is started only once it has been constructed with this controller, so it can
        // read the fields set in the inspector.
        Adaptee.Start();

        // The rankings tutorial methods dereference RankingPanelReference, which is only filled
        // here when a GameplayUI instance exists.
        if(GameplayUI.Instance != null)
        {
            RankingPanelReference = GameplayUI.Instance.EndRankingPanel.GetComponent<RankingPanel>();
        }
    }

    /// <summary>
    /// Countdown in seconds of scaled game time. Update counts it down only while the race is
    /// running and unfinished. At 60 fps, about 180 frames pass before it reaches zero, removes the
    /// banner ad and resets to 3.
    /// </summary>
    private float FlurryAdFix = 3f;
    private void Update()
    {
        Adaptee.Update();

        if (_started && !EtapeFinished)
        {
            FlurryAdFix -= Time.deltaTime;
            if (FlurryAdFix <= 0)
            {
                FlurryAdFix = 3f;
                FlurryPluginManager.RemoveBannerAd();
            }
        }

    }

    private void LateUpdate()
    {
        Adaptee.LateUpdate();
    }

    /// <summary>
    /// When the app pauses, the action wheel is closed outside tutorials and the pause panel is
    /// shown. The handler is then paused.
    /// </summary>
    void OnApplicationPause(bool isPausing)
    {
        // Showing the pause panel when the application is going to be paused
        // http://docs.unity3d.com/ScriptReference/MonoBehaviour.OnApplicationPause.html
        if (isPausing)
        {            
            if (GameplayUI.Instance.ActionWheelUI.IsActionWheelShown() && !IsTutorial)
            {
                GameplayUI.Instance.ActionWheelUI.Show(false, true);
            }

            // IsPaused is read before Pause(true) so the panel opens only when the game was not
            // already paused.
            if (!IsPaused())
            {
                GameplayUI.Instance.PausePanel.SetActive(true);
            }

            Pause(true);
        }
    }

    void OnDestroy()
    {
        Helpers.DebugLog("GameplayController - OnDestroy");

        Adaptee.OnDestroy();

        // Cleared after the handler's cleanup so other code sees no controller once this scene
        // object is gone.
        Instance = null;
    }

    public float GetCurrentRaceTime()
    {
        return Adaptee.GetCurrentRaceTime();
    }

    public Cyclist GetCyclistById(int id, bool tryInactiveCyclists = false)
    {
        return Adaptee.GetCyclistById(id, tryInactiveCyclists);
    }

    public Cyclist GetCyclistByData(CyclistData data)
    {
        return Adaptee.GetCyclistByData(data);
    }


    public bool IsPaused()
    {
        return Adaptee.IsPaused();
    }

    public void Pause(bool pause)
    {
        Adaptee.Pause(pause);
    }

    public float GetFastForwardingSpeed()
    {
        return Adaptee.GetFastForwardingSpeed();
    }

    public void SetFastForwardingSpeed(float value)
    {
        Adaptee.SetFastForwardingSpeed(value);
    }

    public float GetStartingProgress()
    {
        return Adaptee.StartingProgress;
    }

    public GameplayControllerHandlerGeneric GetAdaptee()
    {
        return Adaptee;
    }

    /// <summary>
    /// _started is set only when a handler exists, and it also turns on the banner-ad countdown in
    /// Update.
    /// </summary>
    public void StartGame()
    {
        if (Adaptee != null)
        {
            _started = true;
            Adaptee.StartGame();
        }
    }

    public void Quit()
    {
        if (Adaptee != null)
        {
            Adaptee.Quit();
        }
    }
    // Tutorial rankings related code

    public void StartRankingsTutorial()
    {
        // When the tutorial was finished earlier, all tutorial overlays are just hidden so the
        // panel stays usable.
        if (! GameDataManager.Instance.PlayerStateData.OutgameTutorialRankingsFinished)
        {
            currentTutorialStep = TutorialRankings_States.MSG_RANKING;
            PerformNewTutorialAction();
        }
        else
        {
            DisableAllTutorialBlockagesAndGlows();
        }
    }

    /// <summary>
    /// UI callers report the action the player took. The step advances only when it matches the
    /// current step, so repeated or out-of-order reports are ignored.
    /// </summary>
    public void VerifyTutorialAction(TutorialRankings_States tState)
    {
        if (currentTutorialStep == tState)
        {
            NextTutorialAction();
        }
    }

    private void NextTutorialAction()
    {
        PerformEndTutorialAction();
        // PerformEndTutorialAction runs first, while currentTutorialStep still names the step
        // being left; this lets it detect the final step.
        currentTutorialStep = nextTutorialState[(int)currentTutorialStep];
        PerformNewTutorialAction();
    }

    private void PerformEndTutorialAction()
    {
        SetInfoBoxMessage(false);
        RankingPanelReference.TutorialInfoBox.SetActionForButton(null);
        DisableAllTutorialBlockagesAndGlows();

        // Finishing the last interactive step marks the tutorial done and saves it, so
        // StartRankingsTutorial skips it next time.
        if (currentTutorialStep == TutorialRankings_States.INTERACT_RANKING_BUTTON)
        {
            GameDataManager.Instance.PlayerStateData.OutgameTutorialRankingsFinished = true;
            GameDataManager.Instance.PlayerStateData.SaveDynamicData();
        }
    }

    private void DisableAllTutorialBlockagesAndGlows()
    {
        RankingPanelReference.Tutorial_FullScreenBlockage.SetActive(false);
        RankingPanelReference.Tutorial_OnlyTeammatesButton.SetActive(false);
        RankingPanelReference.Tutorial_TeammatesButtonGlow.SetActive(false);
        RankingPanelReference.Tutorial_ContinueButtonGlow.SetActive(false);
    }

    private void PerformNewTutorialAction()
    {
        if(currentTutorialStep == TutorialRankings_States.NONE)
        {
            return;
        }
        
        DisableAllTutorialBlockagesAndGlows();
        RankingPanelReference.Tutorial_FullScreenBlockage.SetActive(true);
        // Wiring the info box button to NextTutorialAction lets the message-only step advance on a
        // button press. The interactive steps clear this action again so the player must use the
        // real control.
        RankingPanelReference.TutorialInfoBox.SetActionForButton(NextTutorialAction);
        RankingPanelReference.TutorialInfoBox.gameObject.SetActive(true);

        switch (currentTutorialStep)
        {
        case GameplayController.TutorialRankings_States.MSG_RANKING:
            SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INGAME_RANKINGS_TEXT_1", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
            // The continue button stays hidden until the final step and is shown there with a glow
            // as the required action.
            RankingPanelReference.ContinueButton.gameObject.SetActive(false);
            break;

        case GameplayController.TutorialRankings_States.INTERACT_TEAM_FILTER:

            SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INGAME_RANKINGS_TEXT_2");
            RankingPanelReference.TutorialInfoBox.SetActionForButton(null);
            // The full-screen blocker is lifted so the highlighted teammates filter can be
            // pressed, and that press is reported back through VerifyTutorialAction.
            RankingPanelReference.Tutorial_FullScreenBlockage.SetActive(false);
            RankingPanelReference.Tutorial_OnlyTeammatesButton.SetActive(true);
            RankingPanelReference.Tutorial_TeammatesButtonGlow.SetActive(true);
            RankingPanelReference.ContinueButton.gameObject.SetActive(false);
            break;

        case GameplayController.TutorialRankings_States.INTERACT_RANKING_BUTTON:

            SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INGAME_RANKINGS_TEXT_3");
            RankingPanelReference.TutorialInfoBox.SetActionForButton(null);
            RankingPanelReference.Tutorial_FullScreenBlockage.SetActive(false);
            RankingPanelReference.Tutorial_ContinueButtonGlow.SetActive(true);
            RankingPanelReference.ContinueButton.gameObject.SetActive(true);

            break;
        }
    }

    // HACK of code duplication to show the Message box faster and with a customizable button

    public void SetInfoBoxMessage(bool showing, string descriptionLocID = null, string buttonLabelLocID = null,
                                    string additionalData = "", string additionalData2 = "", float delay = 0)
    {
        if (showing)
        {
            // Spaces in inserted values become hard spaces so a multi-word value stays on one line
            // in the info box.
            additionalData = additionalData.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE);
            additionalData2 = additionalData2.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE);

            // Placeholders %d, %s and {0} all receive additionalData, and {1} receives
            // additionalData2. For example, "Team {0} is {1}" with "Red Wolves" and "3rd" becomes
            // "Team Red Wolves is 3rd", with a hard space inside "Red Wolves".
            RankingPanelReference.TutorialInfoBox.AddInfoBoxText(InfoSpeechesPriority.IMPORTANT_INFO_MESSAGE,
                                                    Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"),
                                                    Localization.Localize(descriptionLocID).Replace("%d", additionalData).Replace("%s", additionalData).Replace("{0}",additionalData).Replace("{1}", additionalData2),                                                                                                            
                                                    buttonLabelLocID,
                                                    delay);
        }
        else
        {
            // Hiding closes the info box itself; the description and label arguments are ignored
            // on this path.
            RankingPanelReference.TutorialInfoBox.Open(false);
        }
    }
}
