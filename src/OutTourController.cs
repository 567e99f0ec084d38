/*
 * Drives the main menu's guided tutorials as one state machine whose current step is kept in the
 * player's saved data, so a step survives restarts. Start initializes the shared managers and
 * fades the menu in. When the fade finishes, ReadyToInteract picks which tutorial to resume or
 * begin: the team-setup tour, the end-of-tour messages or the multiplayer invite. StartTutorial
 * stores a step and PerformNewTutorialAction shows its message, overlays and glows. The info box
 * button or VerifyTutorialAction then calls NextTutorialAction, which runs the step's end action
 * and moves on through the nextTutorialState table until an entry of NONE is reached.
 */
using UnityEngine;

public class OutTourController : MonoBehaviour, ConfirmationPopupDelegate
{
	/// <summary>
	/// Static handle other code uses to reach the live controller; it stays null until Start runs.
	/// </summary>
	public static OutTourController Instance = null;

	public UIPanel MainPanelsParent;

	/// <summary>
	/// PerformNewTutorialAction turns this on for message-only steps. Steps that need a tap on a
	/// real control turn it off and enable that control's own block area and glow instead.
	/// </summary>
	public GameObject TutorialBlockFullScreenArea;
	public GameObject TutorialBlockArea_TeamTabButton;
	public GameObject TutorialGlow_TeamTabButton;
	public GameObject TutorialBlockArea_TeamName;
	public GameObject TutorialGlow_TeamName;
	public GameObject TutorialBlockArea_TeamNationality;
	public GameObject TutorialGlow_TeamNationality;
	public GameObject TutorialBlockArea_TeamJersey;
	public GameObject TutorialGlow_TeamJersey;
	public GameObject TutorialBlockArea_PlayButton;
	public GameObject TutorialGlow_PlayButton;
	public GameObject TutorialBlockArea_MainPlayButton;
	public GameObject TutorialGlow_MainPlayButton;
	public GameObject TutorialBlockArea_BikesButtonBlocked;
	public GameObject TutorialBlockArea_ChallengesButtonBlocked;
	public GameObject TutorialBlockMultiplayerButton;
	public GameObject TutorialGlow_MultiplayerButton;
	public GameObject TutorialBlockMultiplayerConnectFBButton;
	public GameObject TutorialGlow_MultiplayerConnectFBButton;
	/// <summary>
	/// Shows each step's localized text. Its button is rewired per step to NextTutorialAction, to
	/// SkipMultiplayerInviteTutorial or to nothing.
	/// </summary>
	public InfoBox InfoBoxWindow;
	/// <summary>
	/// True while a step's overlays are up. PerformEndTutorialAction clears it, and
	/// PerformNewTutorialAction sets it again unless the step is NONE or has no named case.
	/// </summary>
	public bool IsOutgameTutorialRunning = false;

	/// <summary>
	/// Values 0 to 18 double as indices into nextTutorialState, so a new member must be added to
	/// both in matching order. NONE sits at 1000, outside that range, and means no step is active:
	/// ReadyToInteract skips resuming it and PerformNewTutorialAction returns on it.
	/// </summary>
	public enum TutorialOutTour_States
	{
		MSG_WELCOME,
		MSG_GO_TO_TEAM_SCREEN,
		NAME_YOUR_TEAM,
		SET_TEAM_NATIONALITY,
		SET_TEAM_NATIONALITY_PICKING_FLAG,
		SET_TEAM_NATIONALITY_MSG,
		OPEN_JERSEY_SHOP,
		SELECT_TEAM_JERSEY,
		TEAM_JERSEY_SELECTED,
		MEET_TEAM_MSG,
		TUTORIAL_END_MSG,
		GO_TO_MAIN_MENU,
		PRESS_PLAY,
		TOUR_FINISHED_CONGRATULATIONS_MSG,
		TOUR_FINISHED_PLAY_MORE_INCENTIVE_MSG,
		TOUR_FINISHED_PLAY_MULTIPLAYER_INCENTIVE_MSG,
		MULTIPLAYER_MSG,
		CONNECT_TO_FACEBOOK,
		NOT_LOGGED,
		NONE = 1000
	};

	/// <summary>
	/// Entry i is the step that follows the state whose numeric value is i, and NextTutorialAction
	/// reads it. For example, MSG_WELCOME (0) leads to MSG_GO_TO_TEAM_SCREEN, PRESS_PLAY (12) leads
	/// to NONE and MULTIPLAYER_MSG (16) leads to CONNECT_TO_FACEBOOK. The three NONE entries end
	/// the team-setup, tour-finished and multiplayer-invite sequences.
	/// </summary>
	TutorialOutTour_States[] nextTutorialState = new TutorialOutTour_States[]{
		TutorialOutTour_States.MSG_GO_TO_TEAM_SCREEN,
		TutorialOutTour_States.NAME_YOUR_TEAM,
		TutorialOutTour_States.SET_TEAM_NATIONALITY,
		TutorialOutTour_States.SET_TEAM_NATIONALITY_PICKING_FLAG,
		TutorialOutTour_States.SET_TEAM_NATIONALITY_MSG,
		TutorialOutTour_States.OPEN_JERSEY_SHOP,
		TutorialOutTour_States.SELECT_TEAM_JERSEY,
		TutorialOutTour_States.TEAM_JERSEY_SELECTED,
		TutorialOutTour_States.MEET_TEAM_MSG,
		TutorialOutTour_States.TUTORIAL_END_MSG,
		TutorialOutTour_States.GO_TO_MAIN_MENU,
		TutorialOutTour_States.PRESS_PLAY,
		TutorialOutTour_States.NONE,
		TutorialOutTour_States.TOUR_FINISHED_PLAY_MORE_INCENTIVE_MSG,
		TutorialOutTour_States.TOUR_FINISHED_PLAY_MULTIPLAYER_INCENTIVE_MSG,
		TutorialOutTour_States.NONE,
		TutorialOutTour_States.CONNECT_TO_FACEBOOK,
		TutorialOutTour_States.NOT_LOGGED,
		TutorialOutTour_States.NONE
	};

	#region basic callbacks
	void Start()
	{
		Instance = this;
		// Managers are initialized and game data is loaded here, before ReadyToInteract reads
		// PlayerStateData after the fade.
		Singleton<Controller>.Instance.Init();
		Singleton<GameDataManager>.Instance.Load();
		Singleton<AIManager>.Instance.Init();
		Singleton<InAppManager>.Instance.Init();
		Singleton<SocialManager>.Instance.Init();
		Singleton<UpsightPluginManager>.Instance.Init();
		Singleton<LocalNotificationManager>.Instance.RescheduleAllNotifications();
		RateAppPopupManager.DecideToShowRateAppPopup();

		Singleton<SoundManager>.Instance.LoadSounds("Generic");
		Singleton<SoundManager>.Instance.PlayMusic("MENU_MUSIC", true, 1f);

		// The panels start fully transparent and fade in over 3 seconds. ReadyToInteract is passed
		// as the fade's final callback, so tutorial decisions are made there rather than in Start.
		MainPanelsParent.alpha = 0;
		UIHelper.FadePanels(null, MainPanelsParent, 3f, null, ReadyToInteract);

		// Looping lets a highlighted control's glow keep animating for as long as its glow object
		// stays active.
		TutorialGlow_TeamTabButton.GetComponent<Animation>().wrapMode = WrapMode.Loop;
		TutorialGlow_TeamName.GetComponent<Animation>().wrapMode = WrapMode.Loop;
		TutorialGlow_TeamNationality.GetComponent<Animation>().wrapMode = WrapMode.Loop;
		TutorialGlow_TeamJersey.GetComponent<Animation>().wrapMode = WrapMode.Loop;
		TutorialGlow_PlayButton.GetComponent<Animation>().wrapMode = WrapMode.Loop;
		TutorialGlow_MainPlayButton.GetComponent<Animation>().wrapMode = WrapMode.Loop;
		TutorialGlow_MultiplayerButton.GetComponent<Animation>().wrapMode = WrapMode.Loop;
		TutorialGlow_MultiplayerConnectFBButton.GetComponent<Animation>().wrapMode = WrapMode.Loop;
	}

	void OnDestroy()
	{
		// Dropping the static reference keeps callers from reaching a destroyed controller after a
		// scene change.
		Instance = null;
	}
	#endregion

	#region button actions
	/// <summary>
	/// Clears the saved tour progress, then resets the play panel's tour and multiplayer buttons so
	/// they match the cleared data.
	/// </summary>
	public void ResetTourButtonClicked()
	{
		Singleton<GameDataManager>.Instance.ResetTourData();

		OutTourView.Instance.OutTourPlayPanel.GetComponent<OutTourPlayPanel>().OutTourTourButton.Reset();
		OutTourView.Instance.OutTourPlayPanel.GetComponent<OutTourPlayPanel>().OutTourMultiplayerButton.Reset();
	}

	public void ShowClosePopup()
	{
		// This controller is passed as the popup delegate, so the answer comes back through
		// popupDismissedWithConfirmation.
		ConfirmationPopup.Instance.Show(Localization.Localize("ID_CONFIRMATION"), Localization.Localize("ID_QUIT_GAME_CONFIRMATION"), this, false, null, null);
	}

	public void popupDismissedWithConfirmation(bool confirmed)
	{
		if (confirmed)
		{
			// Only a confirmed answer quits; declining leaves the game running.
			Application.Quit();
		}
	}
	#endregion

	/// <summary>
	/// Chooses at most one tutorial, and only while the play panel is showing. It checks in order
	/// for an unfinished team-setup tour, then the end-of-tour messages, then the multiplayer
	/// invite. When none is due, it hides every overlay. PerformEndTutorialAction also calls it, so
	/// the next due tutorial can follow the tour-finished messages.
	/// </summary>
	public void ReadyToInteract()
	{
		if ((OutTourView.Instance.GetCurrentPanel() == OutTourView.Instance.OutTourPlayPanel) &&
		    (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourFinished == false) &&
		    (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep != TutorialOutTour_States.NONE))
		{
			// A saved step that belongs to the team screen means the player left mid-tour. The
			// team panel is therefore reopened first, along with the flag or jersey popup when the
			// step was inside one, and then the step is replayed.
			switch (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep)
			{
			case TutorialOutTour_States.MSG_WELCOME:
			case TutorialOutTour_States.MSG_GO_TO_TEAM_SCREEN:
			case TutorialOutTour_States.PRESS_PLAY:
				break;
			case TutorialOutTour_States.NAME_YOUR_TEAM:
			case TutorialOutTour_States.SET_TEAM_NATIONALITY:
			case TutorialOutTour_States.SET_TEAM_NATIONALITY_MSG:
			case TutorialOutTour_States.OPEN_JERSEY_SHOP:
			case TutorialOutTour_States.TEAM_JERSEY_SELECTED:
			case TutorialOutTour_States.MEET_TEAM_MSG:
			case TutorialOutTour_States.TUTORIAL_END_MSG:
			case TutorialOutTour_States.GO_TO_MAIN_MENU:
				OutTourView.Instance.JumpToTeamPanel();
				break;
			case TutorialOutTour_States.SET_TEAM_NATIONALITY_PICKING_FLAG:
				OutTourView.Instance.JumpToTeamPanel();
				OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().FlagPickPopup.Show(true);
				break;
			case TutorialOutTour_States.SELECT_TEAM_JERSEY:
				OutTourView.Instance.JumpToTeamPanel();
				OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().JerseyShopPopup.Show(true);
				break;
			}

			StartTutorial(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep);
		}
		else if ((OutTourView.Instance.GetCurrentPanel() == OutTourView.Instance.OutTourPlayPanel) &&
			(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourStarted == false) &&
			(Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId == 4 + Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes() + 1) &&
			(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialEndOfTourFinished == false))
		{
			// Reached when the tour is not running and CurrentEtapeId equals the number of normal
			// etapes plus 5. With 21 normal etapes, for example, the id must be 26.
			StartTutorial(TutorialOutTour_States.TOUR_FINISHED_CONGRATULATIONS_MSG);
		}
		else if ((OutTourView.Instance.GetCurrentPanel() == OutTourView.Instance.OutTourPlayPanel) &&
			(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished) &&
			(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialMultiplayerInviteFinished == false))
		{
			// The multiplayer invite is offered only after the challenges tutorial is finished and
			// before the invite has been completed or skipped.
			StartTutorial(TutorialOutTour_States.MULTIPLAYER_MSG);
		}
		else
		{
			DisableAllTutorialBlockagesAndGlows();
		}
	}

	/// <summary>
	/// Hides every block area and glow, including the full-screen block, so each step can re-enable
	/// only what it needs.
	/// </summary>
	void DisableAllTutorialBlockagesAndGlows()
	{
		TutorialBlockFullScreenArea.SetActive(false);
		TutorialBlockArea_TeamTabButton.SetActive(false);
		TutorialGlow_TeamTabButton.SetActive(false);
		TutorialBlockArea_TeamName.SetActive(false);
		TutorialGlow_TeamName.SetActive(false);
		TutorialBlockArea_TeamNationality.SetActive(false);
		TutorialGlow_TeamNationality.SetActive(false);
		TutorialBlockArea_TeamJersey.SetActive(false);
		TutorialGlow_TeamJersey.SetActive(false);
		TutorialBlockArea_PlayButton.SetActive(false);
		TutorialGlow_PlayButton.SetActive(false);
		TutorialBlockArea_MainPlayButton.SetActive(false);
		TutorialGlow_MainPlayButton.SetActive(false);
		TutorialBlockMultiplayerButton.SetActive(false);
		TutorialGlow_MultiplayerButton.SetActive(false);
		TutorialBlockMultiplayerConnectFBButton.SetActive(false);
		TutorialGlow_MultiplayerConnectFBButton.SetActive(false);
	}

	#region tutorial methods
	void StartTutorial(TutorialOutTour_States state)
	{
		// All three tutorials share this one saved step field, so starting the end-of-tour or
		// multiplayer sequence overwrites whatever step was stored before.
		Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep = state;
		// Moves the info box to a fixed spot; its z comes from this controller's own transform.
		InfoBoxWindow.transform.localPosition = new Vector3(-607, 270, transform.localPosition.z);

		PerformNewTutorialAction();
	}

	/// <summary>
	/// NextTutorialAction calls this for the step being left. Only final steps do work here:
	/// PRESS_PLAY, NOT_LOGGED and the last tour-finished message set their completion flag and save
	/// it, so their sequence is not offered again.
	/// </summary>
	void PerformEndTutorialAction()
	{
		IsOutgameTutorialRunning = false;

		switch (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep)
		{
		case TutorialOutTour_States.PRESS_PLAY:
			Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourFinished = true;
			Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
			Singleton<GameDataManager>.Instance.MultiplayerStateData.SaveDynamicData();
			break;		
		case TutorialOutTour_States.NOT_LOGGED:
			Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialMultiplayerInviteFinished = true;
			Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
			DisableAllTutorialBlockagesAndGlows();
			SetTutorialInfoBoxMessage(false);
			break;
		case TutorialOutTour_States.TOUR_FINISHED_PLAY_MULTIPLAYER_INCENTIVE_MSG:
			Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialEndOfTourFinished = true;
			Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
			DisableAllTutorialBlockagesAndGlows();
			SetTutorialInfoBoxMessage(false);
			// This lets the multiplayer invite start right after the tour-finished messages. If it
			// does, the stored step changes, and NextTutorialAction returns instead of advancing.
			ReadyToInteract();
			break;
		}
	}

	/// <summary>
	/// Rebuilds the screen for the stored step. Everything is hidden first, then the full-screen
	/// block and a Next button wired to NextTutorialAction become the default, and each case
	/// overrides that. Steps that need a tap on a real control clear the button, drop the
	/// full-screen block and enable that control's block area and glow. Those steps advance through
	/// VerifyTutorialAction.
	/// </summary>
	void PerformNewTutorialAction()
	{
		// NONE returns before anything is hidden or shown, so the overlays stay as they are.
		if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep == TutorialOutTour_States.NONE)
		{
			return;
		}

		IsOutgameTutorialRunning = true;

		DisableAllTutorialBlockagesAndGlows();
		TutorialBlockFullScreenArea.SetActive(true);
		InfoBoxWindow.SetActionForButton(NextTutorialAction);

		switch (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep)
		{
		case TutorialOutTour_States.MSG_WELCOME:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_1", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
			break;
		case TutorialOutTour_States.MSG_GO_TO_TEAM_SCREEN:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_2", null);
			InfoBoxWindow.SetActionForButton(null);
			TutorialBlockFullScreenArea.SetActive(false);
			TutorialBlockArea_TeamTabButton.SetActive(true);
			TutorialGlow_TeamTabButton.SetActive(true);
			break;
		case TutorialOutTour_States.NAME_YOUR_TEAM:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_3");
			InfoBoxWindow.SetActionForButton(null);
			TutorialBlockFullScreenArea.SetActive(false);
			TutorialBlockArea_TeamName.SetActive(true);
			TutorialGlow_TeamName.SetActive(true);
			// The cards stay hidden through the team-setup steps and are shown again at
			// TUTORIAL_END_MSG.
			OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().ShowCards(false);
			break;
		case TutorialOutTour_States.SET_TEAM_NATIONALITY:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_4", null);
			InfoBoxWindow.SetActionForButton(null);
			TutorialBlockFullScreenArea.SetActive(false);
			TutorialBlockArea_TeamNationality.SetActive(true);
			TutorialGlow_TeamNationality.SetActive(true);
			OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().ShowCards(false);
			break;
		case TutorialOutTour_States.SET_TEAM_NATIONALITY_PICKING_FLAG:
			// While the flag or jersey popup is open, the info box and full-screen block are
			// removed so the popup can be used.
			SetTutorialInfoBoxMessage(false);
			TutorialBlockFullScreenArea.SetActive(false);
			OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().ShowCards(false);
			break;
		case TutorialOutTour_States.SET_TEAM_NATIONALITY_MSG:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_5", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
			OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().ShowCards(false);
			break;
		case TutorialOutTour_States.OPEN_JERSEY_SHOP:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_6", null);
			InfoBoxWindow.SetActionForButton(null);
			TutorialBlockFullScreenArea.SetActive(false);
			TutorialBlockArea_TeamJersey.SetActive(true);
			TutorialGlow_TeamJersey.SetActive(true);
			OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().ShowCards(false);
			break;
		case TutorialOutTour_States.SELECT_TEAM_JERSEY:
			SetTutorialInfoBoxMessage(false);
			TutorialBlockFullScreenArea.SetActive(false);
			OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().ShowCards(false);
			break;
		case TutorialOutTour_States.TEAM_JERSEY_SELECTED:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_7", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
			OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().ShowCards(false);
			break;
		case TutorialOutTour_States.MEET_TEAM_MSG:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_8", "ID_TUTORIAL_OUTGAME_OUTTOUR_BUTTON_TEXT_8");
			OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().ShowCards(false);
			break;
		case TutorialOutTour_States.TUTORIAL_END_MSG:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_TEXT_9", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
			OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().ShowCards(true);
			Singleton<GameDataManager>.Instance.MultiplayerStateData.SaveDynamicData();
			break;
		case TutorialOutTour_States.GO_TO_MAIN_MENU:
			SetTutorialInfoBoxMessage(false);
			InfoBoxWindow.SetActionForButton(null);
			TutorialBlockFullScreenArea.SetActive(false);
			TutorialBlockArea_PlayButton.SetActive(true);
			TutorialGlow_PlayButton.SetActive(true);
			break;
		case TutorialOutTour_States.PRESS_PLAY:
			InfoBoxWindow.SetActionForButton(null);
			TutorialBlockFullScreenArea.SetActive(false);
			TutorialBlockArea_MainPlayButton.SetActive(true);
			TutorialGlow_MainPlayButton.SetActive(true);
			break;
		case TutorialOutTour_States.TOUR_FINISHED_CONGRATULATIONS_MSG:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_TOUR_FINISHED_TEXT_1", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
			break;
		case TutorialOutTour_States.TOUR_FINISHED_PLAY_MORE_INCENTIVE_MSG:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_TOUR_FINISHED_TEXT_2", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
			break;
		case TutorialOutTour_States.TOUR_FINISHED_PLAY_MULTIPLAYER_INCENTIVE_MSG:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_TOUR_FINISHED_TEXT_3", "ID_TUTORIAL_INFO_BOX_BUTTON_FINISH");
			// This step only adds the multiplayer glow. The full-screen block stays on, so the
			// button is highlighted but the Finish button is what advances.
			TutorialGlow_MultiplayerButton.gameObject.SetActive(true);
			break;
		case TutorialOutTour_States.MULTIPLAYER_MSG:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_MULTIPLAYER_TEXT_1", "ID_TUTORIAL_OUTGAME_OUTTOUR_MULTIPLAYER_SKIP");
			// Here the info box button skips the rest of the invite instead of advancing it.
			// Moving on from MULTIPLAYER_MSG to CONNECT_TO_FACEBOOK relies on
			// VerifyTutorialAction.
			InfoBoxWindow.SetActionForButton(SkipMultiplayerInviteTutorial);
			TutorialBlockFullScreenArea.SetActive(false);
			TutorialBlockMultiplayerButton.SetActive(true);
			TutorialGlow_MultiplayerButton.SetActive(true);
			break;
		case TutorialOutTour_States.CONNECT_TO_FACEBOOK:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_MULTIPLAYER_TEXT_2", "ID_TUTORIAL_OUTGAME_OUTTOUR_MULTIPLAYER_SKIP");
			InfoBoxWindow.SetActionForButton(SkipMultiplayerInviteTutorial);
			TutorialBlockFullScreenArea.SetActive(false);
			TutorialBlockMultiplayerConnectFBButton.SetActive(true);
			TutorialGlow_MultiplayerConnectFBButton.SetActive(true);
			break;
		case TutorialOutTour_States.NOT_LOGGED:
			SetTutorialInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_OUTTOUR_MULTIPLAYER_TEXT_3", "ID_TUTORIAL_INFO_BOX_BUTTON_OK");
			break;
		// Reached only for a step value that has no named case above, since NONE has already
		// returned.
		default:
			DisableAllTutorialBlockagesAndGlows();
			IsOutgameTutorialRunning = false;
			break;
		}
	}

	/// <summary>
	/// Jumps to NOT_LOGGED and shows its message, then marks the invite done and saves at once, so
	/// the skip sticks even if OK is never pressed. Pressing OK later still runs the NOT_LOGGED end
	/// action and moves the step to NONE.
	/// </summary>
	void SkipMultiplayerInviteTutorial()
	{
		Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep = TutorialOutTour_States.NOT_LOGGED;
		PerformNewTutorialAction();

		Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialMultiplayerInviteFinished = true;
		Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
	}

	/// <summary>
	/// Shows or hides the info box. When shown, the localized description has %d, %s and {0}
	/// replaced by additionalData and {1} replaced by additionalData2. The button label is passed
	/// on as a localization id. Every call in this class passes no extra data.
	/// </summary>
	void SetTutorialInfoBoxMessage(bool showing, string descriptionLocID = null, string buttonLabelLocID = null, string additionalData = "", string additionalData2 = "")
	{
		if (showing)
		{
			additionalData.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE);
			additionalData2.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE);

			InfoBoxWindow.AddInfoBoxText(InfoSpeechesPriority.IMPORTANT_INFO_MESSAGE,
				Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"),
				Localization.Localize(descriptionLocID).Replace("%d", additionalData).Replace("%s", additionalData).Replace("{0}", additionalData).Replace("{1}", additionalData2),
				buttonLabelLocID,															// buttonLabel
				0f
				);
		}
		else
		{
			// When showing is false, the other arguments are ignored and the box is closed.
			InfoBoxWindow.Open(false);
		}
	}

	#region button callbacks
	/// <summary>
	/// Ends the current step and advances to the table's next entry. For example, from MSG_WELCOME
	/// (0) no end action runs, the step is still 0, and it becomes nextTutorialState[0], which is
	/// MSG_GO_TO_TEAM_SCREEN.
	/// </summary>
	void NextTutorialAction()
	{
		TutorialOutTour_States endedStep = Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep;
		PerformEndTutorialAction();
		// If the end action started a different tutorial through ReadyToInteract, the new step is
		// already in place and must not be advanced.
		if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep != endedStep)
		{
			return;
		}
		Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep = nextTutorialState[(int)Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep];
		PerformNewTutorialAction();
	}

	/// <summary>
	/// Other UI code calls this to report that the action a step waits for was done. It advances
	/// only when tState is the current step, so calls naming any other step are ignored.
	/// </summary>
	public void VerifyTutorialAction(TutorialOutTour_States tState)
	{
		if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep == tState)
		{
			NextTutorialAction();
		}
	}
	#endregion
	#endregion
}
