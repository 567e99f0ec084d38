/*
 * Drives the tournament scene. Start initializes shared managers, loads player data, starts menu
 * music, then either runs a two-step tutorial or hides every tutorial overlay. The tutorial is a
 * small state machine: currentTutorialStep picks which blockers, glows and info-box text show, and
 * nextTutorialState, indexed by the step's integer value, gives the following step. The info-box
 * button or VerifyTutorialAction advances it, and finishing the difficulties step saves a flag so
 * the tutorial does not run again. Any popup answer fades the main panel and loads the Loading
 * scene.
 */
using System;
using UnityEngine;

public class TournamentController : MonoBehaviour, ConfirmationPopupDelegate
{
    /// <summary>
    /// WELCOME_MSG (0) and MULTIPLAYER_DIFFICULTIES (1) double as indexes into nextTutorialState;
    /// NONE ends the chain.
    /// </summary>
    public enum TutorialOutTourMultiplayer_States
    {
        WELCOME_MSG,
        MULTIPLAYER_DIFFICULTIES,
        NONE = 1000
    }

    #region Editor Variables
    public GameObject TutorialBlock_FullScreen;
    public GameObject TutorialBlock_DifficultiesButtons;
    public GameObject TutorialGlow_Difficulty1;
    public GameObject TutorialGlow_Difficulty2;
    public GameObject TutorialGlow_Difficulty3;
    public UISprite ParticipationProgressBarTutorialClone;
    public GameObject TutorialGlow_ParticipationProgressBar;

    public InfoBox InfoBoxWindow;

    public UIPanel MainPanel;
    #endregion

    #region Outgame Tutorial Variables
    private TutorialOutTourMultiplayer_States currentTutorialStep;
    /// <summary>
    /// Maps step 0 to MULTIPLAYER_DIFFICULTIES and step 1 to NONE; any new step needs an entry at
    /// its enum value.
    /// </summary>
    private TutorialOutTourMultiplayer_States[] nextTutorialState = { TutorialOutTourMultiplayer_States.MULTIPLAYER_DIFFICULTIES, TutorialOutTourMultiplayer_States.NONE };
    /// <summary>
    /// True while a tutorial step is shown, and cleared when a step ends or the chain reaches NONE.
    /// </summary>
    public bool IsOutgameTutorialRunning = false;
    #endregion

    #region Singleton
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is only valid while this scene object lives.
    /// </summary>
    public static TournamentController Instance;
    #endregion

    #region Unity Methods
    void Start()
    {
        // Managers are initialized and data loaded first, because the tutorial checks below read
        // PlayerStateData.
        Singleton<Controller>.Instance.Init();
        Singleton<GameDataManager>.Instance.Load();
        Singleton<AIManager>.Instance.Init();
        Singleton<InAppManager>.Instance.Init();

        Singleton<SoundManager>.Instance.LoadSounds("Generic");
        Singleton<SoundManager>.Instance.PlayMusic("MENU_MUSIC", true);

        Instance = this;

        // Marks the invite tutorial finished, saving only when the flag was still unset.
        if (!Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialMultiplayerInviteFinished)
        {
            // skip tutorial for having joined the tournament through invite
            Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialMultiplayerInviteFinished = true;
            Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
        }

        // Looping lets the glows keep pulsing for as long as they are active.
        TutorialGlow_Difficulty1.GetComponent<Animation>().wrapMode = WrapMode.Loop;
        TutorialGlow_Difficulty2.GetComponent<Animation>().wrapMode = WrapMode.Loop;
        TutorialGlow_Difficulty3.GetComponent<Animation>().wrapMode = WrapMode.Loop;
        TutorialGlow_ParticipationProgressBar.GetComponent<Animation>().wrapMode = WrapMode.Loop;

        ReadyToInteract();
    }

    void Update()
    {
        if (ParticipationProgressBarTutorialClone.gameObject.activeSelf)
        {
            // Fills at 0.5 per second, so the clone bar fills in two seconds and then wraps to
            // empty while shown.
            ParticipationProgressBarTutorialClone.fillAmount += 0.5f * Time.deltaTime;
            if (ParticipationProgressBarTutorialClone.fillAmount >= 1)
            {
                ParticipationProgressBarTutorialClone.fillAmount = 0;
            }
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }
    #endregion

    #region Popup Delegate Methods
    /// <summary>
    /// Called when we get a response from any popup
    /// </summary>
    /// <param name="confirmed">Represents whether the player has accepted or declined the confirmation popup</param>
    public void popupDismissedWithConfirmation(bool confirmed)
    {
        // The target scene name is stored before the fade, and the Loading scene is loaded only
        // from the fade's completion delegate, whichever answer was chosen.
        Singleton<NotificationManager>.Instance.ClearNotificationQueue();
        Globals.SCENE_TO_LOAD = "OutTour";

        UIHelper.FadePanels(Instance.MainPanel, null, 3f, null,
        delegate()
        {
            SceneRedirector.LoadScene("Loading");
        });
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Starts from the first step unless the finished flag was saved earlier.
    /// </summary>
    public void ReadyToInteract()
    {
        if (!Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialMultiplayerFinished)
        {
            StartTutorial(TutorialOutTourMultiplayer_States.WELCOME_MSG);
        }
        else
        {
            DisableAllTutorialBlockagesAndGlows();
        }
    }

    #endregion
    #region Tutorial Methods

    private void DisableAllTutorialBlockagesAndGlows()
    {
        TutorialBlock_FullScreen.SetActive(false);
        TutorialBlock_DifficultiesButtons.SetActive(false);
        TutorialGlow_Difficulty1.SetActive(false);
        TutorialGlow_Difficulty2.SetActive(false);
        TutorialGlow_Difficulty3.SetActive(false);
        ParticipationProgressBarTutorialClone.gameObject.SetActive(false);
        TutorialGlow_ParticipationProgressBar.SetActive(false);
    }

    private void StartTutorial(TutorialOutTourMultiplayer_States state)
    {
        currentTutorialStep = state;
        PerformNewTutorialAction();
    }

    /// <summary>
    /// The welcome step needs no cleanup; ending the difficulties step persists completion, clears
    /// overlays and closes the info box.
    /// </summary>
    private void PerformEndTutorialAction()
    {
        IsOutgameTutorialRunning = false;
        switch (currentTutorialStep)
        {
            case TutorialOutTourMultiplayer_States.WELCOME_MSG:

                break;

            case TutorialOutTourMultiplayer_States.MULTIPLAYER_DIFFICULTIES:
                Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialMultiplayerFinished = true;
                Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
                DisableAllTutorialBlockagesAndGlows();
                SetTutorialInfoBoxMessage(false);
                break;
        }
    }

    private void PerformNewTutorialAction()
    {
        // Reaching NONE ends the chain; IsOutgameTutorialRunning was already cleared by
        // PerformEndTutorialAction.
        if (currentTutorialStep == TutorialOutTourMultiplayer_States.NONE)
            return;

        IsOutgameTutorialRunning = true;

        // Every overlay is reset first, and each step then enables only its own, with the
        // full-screen blocker as the default.
        DisableAllTutorialBlockagesAndGlows();

        TutorialBlock_FullScreen.SetActive(true);

        InfoBoxWindow.SetActionForButton(NextTutorialAction);

        switch (currentTutorialStep)
        {
            case TutorialOutTourMultiplayer_States.WELCOME_MSG:
                SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_MULTIPLAYER_TEXT_4", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
                ParticipationProgressBarTutorialClone.gameObject.SetActive(true);
                TutorialGlow_ParticipationProgressBar.gameObject.SetActive(true);
                break;

            case TutorialOutTourMultiplayer_States.MULTIPLAYER_DIFFICULTIES:
                // The button action is removed, so this step advances only through
                // VerifyTutorialAction once a difficulty is picked; only the difficulty buttons
                // stay unblocked.
                SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_MULTIPLAYER_TEXT_5");
                InfoBoxWindow.SetActionForButton(null);

                TutorialBlock_FullScreen.SetActive(false);
                TutorialBlock_DifficultiesButtons.SetActive(true);

                TutorialGlow_Difficulty1.SetActive(true);
                TutorialGlow_Difficulty2.SetActive(true);
                TutorialGlow_Difficulty3.SetActive(true);
                break;

            default:
                DisableAllTutorialBlockagesAndGlows();
                IsOutgameTutorialRunning = false;
                break;
        }
    }

    private void SetTutorialInfoBoxMessage(bool showing, string descriptionLocID = null, string buttonLabelLocID = null, string additionalData = "", string additionalData2 = "")
    {
        if (showing)
        {
            // Spaces become hard spaces so inserted values are not split. Here both extras default
            // to empty, so any placeholders are simply removed.
            additionalData = additionalData.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE);
            additionalData2 = additionalData2.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE);

            // "%d", "%s" and "{0}" all receive additionalData; only "{1}" receives
            // additionalData2.
            InfoBoxWindow.AddInfoBoxText(InfoSpeechesPriority.IMPORTANT_INFO_MESSAGE, Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"),
             Localization.Localize(descriptionLocID).Replace("%d", additionalData).Replace("%s", additionalData).Replace("{0}", additionalData).Replace("{1}", additionalData2),
             buttonLabelLocID);
        }
        else
        {
            InfoBoxWindow.Open(false);
        }
    }

    private void NextTutorialAction()
    {
        PerformEndTutorialAction();
        // The step's integer value indexes the successor table.
        currentTutorialStep = nextTutorialState[(int)currentTutorialStep];
        PerformNewTutorialAction();
    }

    public void VerifyTutorialAction(TutorialOutTourMultiplayer_States tState)
    {
        // Advances only when the reported step matches the current one, so repeated or
        // out-of-order reports are ignored.
        if (currentTutorialStep == tState)
            NextTutorialAction();
    }

    #endregion
}
