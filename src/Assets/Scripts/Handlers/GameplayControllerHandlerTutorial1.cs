/*
 * Runs a scripted first tutorial stage with two riders from the player's team, replacing the race
 * flow with a linear step machine. Start removes every gate and the finishing line from the map,
 * and Update counts down five seconds before moving from NONE into the first step.
 * JumpToNextTutorialStep moves Step forward by one. SetupStep then sets the info box, the glows,
 * the action wheel and the shared isTutorialPause flag for the new step. UpdateCyclists advances
 * four riding steps itself by checking rider positions, and FADE_OUT blackens the screen over
 * three seconds before StageFinished saves progress and quits. This class never advances the
 * remaining steps; they rely on callers of the public JumpToNextTutorialStep.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameplayControllerHandlerTutorial1 : GameplayControllerHandlerGeneric {
  public Cyclist ControlledCyclist;
  public Cyclist OtherCyclist;
  /// <summary>
  /// Starts at NONE so that the first call to JumpToNextTutorialStep lands on WELCOME_MESSAGE.
  /// </summary>
  public Tutorial1Steps Step = Tutorial1Steps.NONE;

  /// <summary>
  /// Counts down in seconds and is only decremented while positive, so it can trigger the move out
  /// of NONE at most once.
  /// </summary>
  private float stepGenericTimer = 5.0f;
  /// <summary>
  /// While true, riders are not simulated, their animations are frozen and EndTime stops growing;
  /// SetupStep sets it for each step.
  /// </summary>
  private bool isTutorialPause = false;
  /// <summary>
  /// Stays negative until FADE_OUT sets it to 3 seconds; UpdateCyclists turns the remaining time
  /// into the black fade's alpha.
  /// </summary>
  private float fadeOutTimer = -1.0f;

  public GameplayControllerHandlerTutorial1(GameplayController proxy) : base(proxy) {
  }

  /// <summary>
  /// StartingProgress is set to 0.9 while setting up and to 1.0 once the map cleanup is done.
  /// </summary>
  public override void Start() {
    base.Start();

    SetStartPositionOfCyclists();
    StartingProgress = 0.9f;

    ControlledCyclist.VirtualEnergy = 10000.0f;
    OtherCyclist.VirtualEnergy = 10000.0f;

    // Destroys the gate objects first and then empties every gate list, so the map no longer holds
    // references to destroyed gates.
    foreach (Gate gate in Adapter.Map.Gates) {
      GameObject.Destroy(gate.gameObject);
    }
    Adapter.Map.Gates.Clear();
    Adapter.Map.PolkaGates.Clear();
    Adapter.Map.GreenGates.Clear();
    Adapter.Map.LastGateData = null;
    Adapter.Map.FinishingLine = null;
    StartingProgress = 1.0f;
  }

  public override void Update() {
    if (!IsPaused()) {
      // Sorting by descending x puts the front-most rider first before the group lane info and the
      // riders are updated.
      Adapter.Cyclists = Adapter.Cyclists.OrderByDescending(c => c.transform.localPosition.x).ToList();
      Adapter.PlayerCyclists = Adapter.PlayerCyclists.OrderByDescending(c => c.transform.localPosition.x).ToList();
      foreach (Group group in GameplayController.Instance.Groups) {
        group.UpdateLaneInfo();
      }
      UpdateCyclists();
      UpdateSounds();
      // Adds frame time scaled by the fast-forward speed, but nothing during tutorial pauses; for
      // example, a 0.016 s frame at speed 2 adds 0.032.
      Adapter.EndTime += isTutorialPause ? 0.0f : Time.deltaTime * Adapter.GetFastForwardingSpeed();
    }

    // Runs outside the IsPaused check. Starting at 5.0 with 0.02 s frames, it reaches zero after
    // 250 frames and moves NONE to WELCOME_MESSAGE.
    if (stepGenericTimer > 0.0f) {
      stepGenericTimer -= Time.deltaTime;
      if (stepGenericTimer <= 0.0f && Step == Tutorial1Steps.NONE) {
        JumpToNextTutorialStep();
      }
    }
  }

  /// <summary>
  /// Advances exactly one step in enum order. FADE_OUT has no case, so calling this method during
  /// FADE_OUT does nothing.
  /// </summary>
  public void JumpToNextTutorialStep() {
    switch (Step) {
      case Tutorial1Steps.NONE:
        SetupStep(Tutorial1Steps.WELCOME_MESSAGE);
        break;
      case Tutorial1Steps.WELCOME_MESSAGE:
        SetupStep(Tutorial1Steps.TEASE_MESSAGE);
        break;
      case Tutorial1Steps.TEASE_MESSAGE:
        SetupStep(Tutorial1Steps.RIDE_ALONG_EXPLANATION);
        break;
      case Tutorial1Steps.RIDE_ALONG_EXPLANATION:
        SetupStep(Tutorial1Steps.WAITING_FOR_USER_TAP_TO_OPEN_ACTION_WHEEL);
        break;
      case Tutorial1Steps.WAITING_FOR_USER_TAP_TO_OPEN_ACTION_WHEEL:
        SetupStep(Tutorial1Steps.WAITING_TO_CHOSE_ACTION_WHEEL_ACTION);
        break;
      case Tutorial1Steps.WAITING_TO_CHOSE_ACTION_WHEEL_ACTION:
        SetupStep(Tutorial1Steps.RIDING_FAST_PACE);
        break;
      case Tutorial1Steps.RIDING_FAST_PACE:
        SetupStep(Tutorial1Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SLOW_DOWN);
        break;
      case Tutorial1Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SLOW_DOWN:
        SetupStep(Tutorial1Steps.WAITING_TO_CHOSE_SLOW_PACE_ACTION);
        break;
      case Tutorial1Steps.WAITING_TO_CHOSE_SLOW_PACE_ACTION:
        SetupStep(Tutorial1Steps.RIDING_SLOW_PACE);
        break;
      case Tutorial1Steps.RIDING_SLOW_PACE:
        SetupStep(Tutorial1Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_RIDE_ALONG);
        break;
      case Tutorial1Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_RIDE_ALONG:
        SetupStep(Tutorial1Steps.WAITING_TO_CHOSE_RIDE_ALONG_ACTION);
        break;
      case Tutorial1Steps.WAITING_TO_CHOSE_RIDE_ALONG_ACTION:
        SetupStep(Tutorial1Steps.RIDING_ALONG);
        break;
      case Tutorial1Steps.RIDING_ALONG:
        SetupStep(Tutorial1Steps.RIDING_ALONG_FINISHED);
        break;
      case Tutorial1Steps.RIDING_ALONG_FINISHED:
        SetupStep(Tutorial1Steps.TEASE_OF_NEXT_LESSON);
        break;
      case Tutorial1Steps.TEASE_OF_NEXT_LESSON:
        SetupStep(Tutorial1Steps.RIDING_OFF);
        break;
      case Tutorial1Steps.RIDING_OFF:
        SetupStep(Tutorial1Steps.FADE_OUT);
        break;
    }
  }

  /// <summary>
  /// Clears every glow first so only the highlight of the new step stays lit. Step is stored before
  /// the switch, so the per-frame checks in UpdateCyclists see the new step from the next frame on.
  /// </summary>
  private void SetupStep(Tutorial1Steps step) {
    DisableAllGlowing();
    Step = step;

    switch (step) {
      case Tutorial1Steps.WELCOME_MESSAGE:
        TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_1_TEXT_1", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
        ControlledCyclist.SelectionIndicator.SetActive(false);
        isTutorialPause = true;
        break;
      case Tutorial1Steps.TEASE_MESSAGE:
        TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_1_TEXT_2", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
        ControlledCyclist.SelectionIndicator.SetActive(false);
        isTutorialPause = true;
        break;
      case Tutorial1Steps.RIDE_ALONG_EXPLANATION:
        TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_1_TEXT_3", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
        ControlledCyclist.SelectionIndicator.SetActive(false);
        isTutorialPause = true;
        break;
      case Tutorial1Steps.WAITING_FOR_USER_TAP_TO_OPEN_ACTION_WHEEL:
        // Passing a null button label shows the text without a button to continue.
        TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_1_TEXT_4", null);
        ControlledCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(true);
        ControlledCyclist.SelectionIndicator.SetActive(false);
        isTutorialPause = true;
        break;
      case Tutorial1Steps.WAITING_TO_CHOSE_ACTION_WHEEL_ACTION:
        TutorialHelper.SetInfoBoxMessage(false);
        // Makes only fast pace (id 8) usable, and only the fast pace button visible.
        TutorialHelper.EnableActionWheel(8, false, false, false, false, false, false, false, true);
        ControlledCyclist.SelectionIndicator.SetActive(true);
        isTutorialPause = true;
        GameplayUI.Instance.ActionWheelUI.FastPaceButtonGlow.gameObject.SetActive(true);
        break;
      case Tutorial1Steps.RIDING_FAST_PACE:
        TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_1_TEXT_5", null);
        ControlledCyclist.SelectionIndicator.SetActive(false);
        isTutorialPause = false;
        // Puts the other rider 8.5 road-element widths ahead. UpdateCyclists advances once the
        // controlled rider leads by more than one width, so the controlled rider must gain 9.5
        // widths.
        OtherCyclist.Position = ControlledCyclist.Position + TutorialHelper.GetCloseAlmostOnScreenPosition();
        break;
      case Tutorial1Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SLOW_DOWN:
        TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_1_TEXT_6", null);
        ControlledCyclist.SelectionIndicator.SetActive(false);
        isTutorialPause = true;
        ControlledCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(true);
        break;
      case Tutorial1Steps.WAITING_TO_CHOSE_SLOW_PACE_ACTION:
        TutorialHelper.SetInfoBoxMessage(false);
        // Only slow pace (id 6) is usable; fast pace stays visible but disabled.
        TutorialHelper.EnableActionWheel(6, false, false, false, false, false, true, false, true);
        ControlledCyclist.SelectionIndicator.SetActive(true);
        isTutorialPause = true;
        GameplayUI.Instance.ActionWheelUI.SlowPaceButtonGlow.gameObject.SetActive(true);
        break;
      case Tutorial1Steps.RIDING_SLOW_PACE:
        TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_1_TEXT_7", null);
        ControlledCyclist.SelectionIndicator.SetActive(false);
        isTutorialPause = false;
        break;
      case Tutorial1Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_RIDE_ALONG:
        TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_1_TEXT_8", null);
        ControlledCyclist.SelectionIndicator.SetActive(false);
        isTutorialPause = true;
        ControlledCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(true);
        break;
      case Tutorial1Steps.WAITING_TO_CHOSE_RIDE_ALONG_ACTION:
        TutorialHelper.SetInfoBoxMessage(false);
        // Only ride-along (id 7) is usable; slow and fast pace are visible but disabled.
        TutorialHelper.EnableActionWheel(7, false, false, false, false, false, true, true, true);
        ControlledCyclist.SelectionIndicator.SetActive(true);
        isTutorialPause = true;
        GameplayUI.Instance.ActionWheelUI.RideAlongButtonGlow.gameObject.SetActive(true);
        break;
      case Tutorial1Steps.RIDING_ALONG:
        TutorialHelper.SetInfoBoxMessage(false);
        ControlledCyclist.SelectionIndicator.SetActive(true);
        isTutorialPause = false;
        break;
      case Tutorial1Steps.RIDING_ALONG_FINISHED:
        TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_1_TEXT_9", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
        ControlledCyclist.SelectionIndicator.SetActive(false);
        isTutorialPause = true;
        break;
      case Tutorial1Steps.TEASE_OF_NEXT_LESSON:
        TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_1_TEXT_10", "ID_TUTORIAL_INFO_BOX_BUTTON_FINISH");
        ControlledCyclist.SelectionIndicator.SetActive(false);
        isTutorialPause = true;
        break;
      case Tutorial1Steps.RIDING_OFF:
        TutorialHelper.SetInfoBoxMessage(false);
        ControlledCyclist.SelectionIndicator.SetActive(true);
        isTutorialPause = false;
        break;
      case Tutorial1Steps.FADE_OUT:
        TutorialHelper.SetInfoBoxMessage(false);
        ControlledCyclist.SelectionIndicator.SetActive(true);
        isTutorialPause = false;
        // Three seconds, which matches the divisor used for the fade alpha in UpdateCyclists.
        fadeOutTimer = 3.0f;
        break;
    }
  }

  private void DisableAllGlowing() {
    ControlledCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(false);
    GameplayUI.Instance.ActionWheelUI.FastPaceButtonGlow.gameObject.SetActive(false);
    GameplayUI.Instance.ActionWheelUI.SlowPaceButtonGlow.gameObject.SetActive(false);
    GameplayUI.Instance.ActionWheelUI.RideAlongButtonGlow.gameObject.SetActive(false);
  }

  /// <summary>
  /// Both riders come from the player's singleplayer team: the first leader gets index 0 and the
  /// first non-leader gets index 1. The team must contain at least one leader and one non-leader,
  /// because each found entry is dereferenced.
  /// </summary>
  protected override void InstantiateCyclistsAndTeams() {
    GameObject container = new GameObject("Cyclists");

    // controlled cyclist
    Team team = new Team(Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam);
    Adapter.Teams.Add(team);
    CyclistData leader = team.data.Cyclists.Find((CyclistData c) => c.IsLeader());
    ControlledCyclist = CreateCyclistObject(leader, container, 0, leader.TeamData.IsPlayerTeam);
    team.AddCyclist(ControlledCyclist);

    // other cyclist
    CyclistData other = team.data.Cyclists.Find((CyclistData c) => !c.IsLeader());
    OtherCyclist = CreateCyclistObject(other, container, 1, other.TeamData.IsPlayerTeam);
    team.AddCyclist(OtherCyclist);
  }

  /// <summary>
  /// The controlled rider starts at the origin and the other rider starts 50 road-element widths
  /// ahead, far out of view.
  /// </summary>
  protected override void SetStartPositionOfCyclists() {
    ControlledCyclist.SetStartPosition(false);
    OtherCyclist.SetStartPosition(false);

    ControlledCyclist.Position = new Vector2(0.0f, 0.0f);
    OtherCyclist.Position = ControlledCyclist.Position + TutorialHelper.GetFarAwayPosition();
  }

  /// <summary>
  /// Only these two riders are known here, so tryFindInactives is ignored and any other id returns
  /// null.
  /// </summary>
  public override Cyclist GetCyclistById(int id, bool tryFindInactives = false) {
    if (id == ControlledCyclist.AssignedId) return ControlledCyclist;
    if (id == OtherCyclist.AssignedId) return OtherCyclist;
    return null;
  }

  #region Update
  /// <summary>
  /// Simulation is skipped during tutorial pauses, but animations, the Finished flag and the lanes
  /// (8 and 10) are reset every frame regardless.
  /// </summary>
  protected override void UpdateCyclists() {
    if (!isTutorialPause) {
      ControlledCyclist.UpdateCyclist(false);
      OtherCyclist.UpdateCyclist(false);
    }

    ControlledCyclist.ShowAnimations(true);
    OtherCyclist.ShowAnimations(true);

    ControlledCyclist.PauseAnimation(isTutorialPause);
    OtherCyclist.PauseAnimation(isTutorialPause);

    ControlledCyclist.Finished = false;
    OtherCyclist.Finished = false;

    ControlledCyclist.RoadLane = 8;
    OtherCyclist.RoadLane = 10;

    if (Step == Tutorial1Steps.RIDING_FAST_PACE) {
      // Adds a quarter of VelocitySlopesInfluence per second on top of the normal update, pushing
      // the rider ahead.
      ControlledCyclist.Position += ControlledCyclist.VelocitySlopesInfluence / 4.0f * Time.deltaTime;
      if (ControlledCyclist.Position.x - OtherCyclist.Position.x > MapHelpers.RoadElementWidthInSceneValues) JumpToNextTutorialStep();
    } else if (Step == Tutorial1Steps.RIDING_SLOW_PACE) {
      // Subtracts a sixteenth per second, pulling the rider back until it falls behind the other
      // rider.
      ControlledCyclist.Position -= ControlledCyclist.VelocitySlopesInfluence / 16.0f * Time.deltaTime;
      if (ControlledCyclist.Position.x < OtherCyclist.Position.x) JumpToNextTutorialStep();
    } else if (Step == Tutorial1Steps.RIDING_ALONG) {
      // The other rider is pinned to the controlled rider. The step advances within six tiles of
      // the end; for example, with LengthInTiles 100, tile 94 triggers it.
      OtherCyclist.Position = ControlledCyclist.Position;
      if (ControlledCyclist.GetCurrentTile() + 6 >= GameplayController.Instance.Map.LengthInTiles) JumpToNextTutorialStep();
    } else if (Step == Tutorial1Steps.RIDING_OFF) {
      OtherCyclist.Position = ControlledCyclist.Position;
      if (ControlledCyclist.Position.x >= Adapter.Map.LengthInSceneValue) JumpToNextTutorialStep();
    } else if (Step == Tutorial1Steps.FADE_OUT && fadeOutTimer > 0.0f) {
      GameplayUI.Instance.BlackFade.gameObject.SetActive(true);
      // The alpha is 1 - t/3, so t = 3 gives 0 and t = 1.5 gives 0.5. The timer is decremented
      // afterwards, so the last alpha set can fall slightly short of 1.
      GameplayUI.Instance.BlackFade.alpha = 1.0f - (fadeOutTimer / 3.0f);
      fadeOutTimer -= Time.deltaTime;
      if (fadeOutTimer <= 0.0f) {
        // StageFinished contains no yield, so calling it runs its body at once even though the
        // returned value is discarded.
        StageFinished();
      }
    }
  }

  #endregion

  #region StageFinished
  /// <summary>
  /// Sets the globals that name the scene and subscreen to load after this stage.
  /// </summary>
  protected override void SetSceneToLoadAfterStageFinished() {
    Globals.SUBSCREEN_TO_LOAD = "StageScreen";
    Globals.SCENE_TO_LOAD = "Tour";
  }

  /// <summary>
  /// Advances the tutorial id only when it equals this stage's id minus one; for example, EtapeId 1
  /// with CurrentTutorialId 0 becomes 1, while replaying an earlier tutorial changes nothing. Both
  /// data sets are then saved before Quit.
  /// </summary>
  protected override IEnumerator StageFinished() {
    if (Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId == Adapter.Map.EtapeData.StaticData.EtapeId - 1)
      Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId += 1;
    Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
    Singleton<GameDataManager>.Instance.SingleplayerStateData.SaveDynamicData();

    Quit();
    return null;
  }
  #endregion

  #region Not needed methods
  /// <summary>
  /// These race features of the base handler become no-ops in this tutorial.
  /// </summary>
  protected override void UpdateMessages() { /* Does nothing */ }
  protected override void UpdateGroups() { /* Does nothing */ }
  protected override void UpdateShownCyclistNames() { /* Does nothing */ }
  protected override void UpdateVirtualYellowRanking(bool force) { /* Does nothing */ }
  protected override void HandlingTourObjectives() { /* Does nothing */ }
  protected override void HandlingChallenges() { /* Does nothing */ }
  protected override void HandlingEnergyAtStateEnd() { /* Does nothing */ }
  protected override void HandlingCyclistJerseys() { /* Does nothing */ }
  #endregion

  /// <summary>
  /// The declaration order is the step sequence (values 0 to 15). NONE is 1000, so it sits outside
  /// that range.
  /// </summary>
  public enum Tutorial1Steps {
    WELCOME_MESSAGE,
    TEASE_MESSAGE,
    RIDE_ALONG_EXPLANATION,
    WAITING_FOR_USER_TAP_TO_OPEN_ACTION_WHEEL,
    WAITING_TO_CHOSE_ACTION_WHEEL_ACTION,
    RIDING_FAST_PACE,
    WAITING_TO_OPEN_ACTION_WHEEL_TO_SLOW_DOWN,
    WAITING_TO_CHOSE_SLOW_PACE_ACTION,
    RIDING_SLOW_PACE,
    WAITING_TO_OPEN_ACTION_WHEEL_TO_RIDE_ALONG,
    WAITING_TO_CHOSE_RIDE_ALONG_ACTION,
    RIDING_ALONG,
    RIDING_ALONG_FINISHED,
    TEASE_OF_NEXT_LESSON,
    RIDING_OFF,
    FADE_OUT,
    NONE = 1000
  }
}
