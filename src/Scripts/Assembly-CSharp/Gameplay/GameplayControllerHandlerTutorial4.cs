/*
 * Runs a scripted tutorial stage on top of the generic gameplay handler. Start places the riders,
 * finds an intermediate-sprint gate, a mountain gate and the finish gate, then removes the finish
 * gate so the stage cannot end through it. Each unpaused frame, Update sorts riders by x position,
 * updates groups, cyclists and sounds, and adds race time only outside tutorial pauses. It also
 * pulses the minimap icons of the gate the current step points at. The step machine starts from a
 * five-second timer and moves on through JumpToNextTutorialStep, which UpdateCyclists calls when a
 * step's condition is met. Each step is shown by SetupStep, and the last fade calls StageFinished,
 * which records progress, saves and quits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameplayControllerHandlerTutorial4 : GameplayControllerHandlerGeneric
{
    /// <summary>
    /// Steps are listed in the order JumpToNextTutorialStep walks them. NONE is the idle value held
    /// before the first step is set up.
    /// </summary>
    public enum Tutorial4Steps
    {
        WELCOME_MESSAGE,
        WAITING_TO_OPEN_GROUPS_VIEW,
        WAITING_TO_SWITCH_VIEW_TO_PELETON,
        WAITING_TO_OPEN_MINIMAP,
        WAITING_TO_SWITCH_BACK_TO_PLAYER_RIDERS,
        RIDING_TO_GREEN_GATE,
        SHOWING_REGULAR_INFO_AFTER_GREEN_GATE,
        SHOWING_MESSAGE_BEFORE_RIDING_TO_POLKA_GATE,
        RIDING_TO_POLKA_GATE,
        SHOWING_REGULAR_INFO_AFTER_POLKA_GATE,
        LAST_MESSAGE,
        RIDING_OFF,
        FADE_OUT,
        NONE = 1000
    }

    /// <summary>
    /// Starts at NONE. Update's start timer changes it to WELCOME_MESSAGE, and after that only
    /// SetupStep assigns it inside this class.
    /// </summary>
    public Tutorial4Steps Step = Tutorial4Steps.NONE;
    /// <summary>
    /// Counts down real frame time in Update, even while the game is paused. It starts the first
    /// step only if it runs out while Step is still NONE, and once it reaches zero it is never
    /// decremented again.
    /// </summary>
    float stepGenericTimer = 5.0f;
    /// <summary>
    /// -1 means no fade is running. RIDING_OFF arms it at 3 seconds, and the FADE_OUT branch of
    /// UpdateCyclists counts it down.
    /// </summary>
    float fadeOutTimer = -1;
    /// <summary>
    /// While true, race time, base cyclist updates and cyclist animations are frozen, so a message
    /// box can wait for the player.
    /// </summary>
    bool isTutorialPause = false;
    /// <summary>
    /// Oscillates between about 1 and 2 and is applied to whichever minimap gate icons the current
    /// step highlights.
    /// </summary>
    float GateIconScale = 1.0f;
    bool GateIconAnimationGrowing = true;

    /// <summary>
    /// Set in Start. If several gates match a type test, the last one in Map.Gates is kept.
    /// </summary>
    Gate GreenGate;
    Gate PolkaGate;
    Gate FinishGate;

    public GameplayControllerHandlerTutorial4(GameplayController Adapter) : base(Adapter)
    {
    }

    public override void Start()
    {
        base.Start();

        Singleton<StatisticsHelper>.Instance.StartRanking(this.Adapter.Cyclists);
        // Set to 0.9 before the riders are positioned and gates are processed, and raised to 1.0
        // at the end of Start.
        this.StartingProgress = 0.9f;
        this.SetStartPositionOfCyclists();

        // One gate may pass more than one of these tests. Each test is checked independently.
        foreach (Gate gate in this.Adapter.Map.Gates)
        {
            if (gate.Data.StaticData.Type == EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT)
            {
                GreenGate = gate;
            }
            if (gate.Data.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_1 ||
                gate.Data.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_2 ||
                gate.Data.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_3 ||
                gate.Data.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_4 ||
                gate.Data.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_HC)
            {
                PolkaGate = gate;
            }
            if (gate.Data.StaticData.Type == EtapeGateType.GATE_TYPE_FINISH_LINE ||
                gate.Data.StaticData.IsFinishLine)
            {
                FinishGate = gate;
            }
        }

        // The finish gate is taken out of every gate list and the last-gate and finishing-line
        // references are cleared before its object is destroyed, so no list keeps a destroyed
        // gate. The tutorial's end is then driven by the map length in the RIDING_OFF step
        // instead.
        this.Adapter.Map.Gates.Remove(FinishGate);
        this.Adapter.Map.PolkaGates.Remove(FinishGate);
        this.Adapter.Map.GreenGates.Remove(FinishGate);
        this.Adapter.Map.LastGateData = null;
        this.Adapter.Map.FinishingLine = null;
        UnityEngine.Object.Destroy(FinishGate.gameObject);

        this.StartingProgress = 1.0f;
    }

    public override void Update()
    {
        if (!this.IsPaused())
        {
            // Update sorting
            this.Adapter.Cyclists = this.Adapter.Cyclists.OrderByDescending(c => c.transform.localPosition.x).ToList();
            // Both lists are sorted front rider first. UpdateCyclists and the info messages rely
            // on Cyclists[0] being the rider furthest along.
            this.Adapter.PlayerCyclists = this.Adapter.PlayerCyclists.OrderByDescending(c => c.transform.localPosition.x).ToList();

            foreach (Group group in GameplayController.Instance.Groups)
            {
                group.UpdateLaneInfo();
            }
            
            this.UpdateGroups();

            this.UpdateMessages();
            this.UpdateCyclists();
            this.UpdateSounds();


            // Scales frame time by the fast-forward speed: a 0.02 s frame at speed 2 adds 0.04 s,
            // and nothing is added during a tutorial pause.
            this.Adapter.EndTime += (this.isTutorialPause ? 0 : UnityEngine.Time.deltaTime * this.Adapter.GetFastForwardingSpeed());
        }

        // Sits outside the IsPaused check, so the five-second start delay elapses even while the
        // game is paused.
        if (stepGenericTimer > 0)
        {
            stepGenericTimer -= UnityEngine.Time.deltaTime;
            if (stepGenericTimer <= 0 && Step == Tutorial4Steps.NONE)
            {
                JumpToNextTutorialStep();
            }
        }

        // Grows or shrinks at 1.5 units per second. Going from 1 to 2 takes about 0.67 s, so a
        // full pulse lasts about 1.33 s. Because the direction flips only after a bound is
        // crossed, the scale can overshoot 2 or dip under 1 by one frame's step.
        GateIconScale += (GateIconAnimationGrowing ? 1.0f : -1.0f) * 1.5f * UnityEngine.Time.deltaTime;
        if (GateIconAnimationGrowing && GateIconScale >= 2.0f) {
            GateIconAnimationGrowing = false;
        }
        if (!GateIconAnimationGrowing && GateIconScale <= 1.0f)
        {
            GateIconAnimationGrowing = true;
        }

        // Green gate icons pulse during the welcome message and the green-gate steps. Their
        // pillars are scaled in y by the inverse, so at an icon scale of 2 a pillar is drawn at
        // half height.
        if (Step == Tutorial4Steps.WAITING_TO_SWITCH_BACK_TO_PLAYER_RIDERS ||
            Step == Tutorial4Steps.RIDING_TO_GREEN_GATE ||
            Step == Tutorial4Steps.SHOWING_REGULAR_INFO_AFTER_GREEN_GATE ||
            Step == Tutorial4Steps.WELCOME_MESSAGE)
        {
            foreach (UISprite gate in GameplayUI.Instance.InGameHUD.Minimap.GreenGatesIcons)
            {
                gate.transform.localScale = new UnityEngine.Vector3(GateIconScale, GateIconScale, 1.0f);
            }
            foreach (UISprite gate in GameplayUI.Instance.InGameHUD.Minimap.GreenGateIconPillars)
            {
                gate.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f / GateIconScale, 1.0f);
            }
        } else {
            // In every other step the icons and pillars are reset to normal size, so a pulse never
            // stays frozen mid-size.
            foreach (UISprite gate in GameplayUI.Instance.InGameHUD.Minimap.GreenGatesIcons)
            {
                gate.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
            }
            foreach (UISprite gate in GameplayUI.Instance.InGameHUD.Minimap.GreenGateIconPillars)
            {
                gate.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
            }
        }

        // Same pulsing rule for the mountain gate icons, which are active during the welcome
        // message and the three polka-gate steps.
        if (Step == Tutorial4Steps.SHOWING_MESSAGE_BEFORE_RIDING_TO_POLKA_GATE ||
            Step == Tutorial4Steps.RIDING_TO_POLKA_GATE ||
            Step == Tutorial4Steps.SHOWING_REGULAR_INFO_AFTER_POLKA_GATE ||
            Step == Tutorial4Steps.WELCOME_MESSAGE)
        {
            foreach (UISprite gate in GameplayUI.Instance.InGameHUD.Minimap.PolkaGatesIcons)
            {
                gate.transform.localScale = new UnityEngine.Vector3(GateIconScale, GateIconScale, 1.0f);
            }
            foreach (UISprite gate in GameplayUI.Instance.InGameHUD.Minimap.PolkaGateIconPillars)
            {
                gate.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f / GateIconScale, 1.0f);
            }
        }
        else
        {
            foreach (UISprite gate in GameplayUI.Instance.InGameHUD.Minimap.PolkaGatesIcons)
            {
                gate.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
            }
            foreach (UISprite gate in GameplayUI.Instance.InGameHUD.Minimap.PolkaGateIconPillars)
            {
                gate.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
            }
        }
    }

    /// <summary>
    /// Moves exactly one step forward. FADE_OUT and any unlisted value have no case, so a call in
    /// those steps does nothing.
    /// </summary>
    public void JumpToNextTutorialStep()
    {
        switch (Step)
        {
            case Tutorial4Steps.NONE:
                SetupStep(Tutorial4Steps.WELCOME_MESSAGE);
                break;
            case Tutorial4Steps.WELCOME_MESSAGE:
                SetupStep(Tutorial4Steps.WAITING_TO_OPEN_GROUPS_VIEW);
                break;
            case Tutorial4Steps.WAITING_TO_OPEN_GROUPS_VIEW:
                SetupStep(Tutorial4Steps.WAITING_TO_SWITCH_VIEW_TO_PELETON);
                break;
            case Tutorial4Steps.WAITING_TO_SWITCH_VIEW_TO_PELETON:
                SetupStep(Tutorial4Steps.WAITING_TO_OPEN_MINIMAP);
                break;
            case Tutorial4Steps.WAITING_TO_OPEN_MINIMAP:
                SetupStep(Tutorial4Steps.WAITING_TO_SWITCH_BACK_TO_PLAYER_RIDERS);
                break;
            case Tutorial4Steps.WAITING_TO_SWITCH_BACK_TO_PLAYER_RIDERS:
                SetupStep(Tutorial4Steps.RIDING_TO_GREEN_GATE);
                break;
            case Tutorial4Steps.RIDING_TO_GREEN_GATE:
                SetupStep(Tutorial4Steps.SHOWING_REGULAR_INFO_AFTER_GREEN_GATE);
                break;
            case Tutorial4Steps.SHOWING_REGULAR_INFO_AFTER_GREEN_GATE:
                SetupStep(Tutorial4Steps.SHOWING_MESSAGE_BEFORE_RIDING_TO_POLKA_GATE);
                break;
            case Tutorial4Steps.SHOWING_MESSAGE_BEFORE_RIDING_TO_POLKA_GATE:
                SetupStep(Tutorial4Steps.RIDING_TO_POLKA_GATE);
                break;
            case Tutorial4Steps.RIDING_TO_POLKA_GATE:
                SetupStep(Tutorial4Steps.SHOWING_REGULAR_INFO_AFTER_POLKA_GATE);
                break;
            case Tutorial4Steps.SHOWING_REGULAR_INFO_AFTER_POLKA_GATE:
                SetupStep(Tutorial4Steps.LAST_MESSAGE);
                break;
            case Tutorial4Steps.LAST_MESSAGE:
                SetupStep(Tutorial4Steps.RIDING_OFF);
                break;
            case Tutorial4Steps.RIDING_OFF:
                SetupStep(Tutorial4Steps.FADE_OUT);
                break;
        }
    }

    /// <summary>
    /// Sets up any step directly, without checking order. FADE_OUT has no setup of its own, so a
    /// jump straight to it starts no fade unless fadeOutTimer was already armed by RIDING_OFF.
    /// </summary>
    public void JumpToStep(Tutorial4Steps step)
    {
        SetupStep(step);
    }

    /// <summary>
    /// Glows are cleared before Step changes, so the previous step's highlight is gone before the
    /// new one turns on. Every case sets the info box, the rider selection indicators and the pause
    /// flag.
    /// </summary>
    private void SetupStep(Tutorial4Steps step)
    {
        DisableAllGlowing();

        Step = step;
        switch (step)
        {
            case Tutorial4Steps.WELCOME_MESSAGE:
                // Only the message steps pass a button label. WAITING_TO_OPEN_GROUPS_VIEW and
                // WAITING_TO_OPEN_MINIMAP pass null and have no condition in UpdateCyclists, so
                // inside this class only the public step methods move them on.
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_4_TEXT_1", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT", string.Empty, string.Empty);
                foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
                {
                    c.SelectionIndicator.gameObject.SetActive(false);
                }
                isTutorialPause = true;
                break;
            case Tutorial4Steps.WAITING_TO_OPEN_GROUPS_VIEW:
                GameplayUI.Instance.InGameHUD.ButtonGroupsGlow.gameObject.SetActive(true);
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_4_TEXT_2", null, string.Empty, string.Empty);
                foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
                {
                    c.SelectionIndicator.gameObject.SetActive(false);
                }
                isTutorialPause = true;
                break;
            case Tutorial4Steps.WAITING_TO_SWITCH_VIEW_TO_PELETON:
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_4_TEXT_3", null, string.Empty, string.Empty);
                foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
                {
                    c.SelectionIndicator.gameObject.SetActive(false);
                }
                isTutorialPause = true;
                // Makes the "Blink" child of minimap group entry 1 visible. DisableAllGlowing
                // hides it again when the next step is set up, and both places need at least two
                // group entries.
                GameplayUI.Instance.InGameHUD.Minimap.Groups[1].gameObject.transform.FindChild("Blink").gameObject.SetActive(true);
                break;
            case Tutorial4Steps.WAITING_TO_OPEN_MINIMAP:
                GameplayUI.Instance.InGameHUD.ButtonMapGlow.gameObject.SetActive(true);
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_4_TEXT_4", null, string.Empty, string.Empty);
                foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
                {
                    c.SelectionIndicator.gameObject.SetActive(false);
                }
                isTutorialPause = true;
                break;
            case Tutorial4Steps.WAITING_TO_SWITCH_BACK_TO_PLAYER_RIDERS:
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_4_TEXT_5", null, string.Empty, string.Empty);
                foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
                {
                    c.SelectionIndicator.gameObject.SetActive(false);
                }
                isTutorialPause = true;
                break;
            case Tutorial4Steps.RIDING_TO_GREEN_GATE:
                // Hides the info box and shows selection indicators only for riders whose box is
                // selected, then resumes the race.
                TutorialHelper.SetInfoBoxMessage(false, null, null, string.Empty, string.Empty);
                foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
                {
                    if (c.CyclistBoxUI.Selected)
                    {
                        c.SelectionIndicator.gameObject.SetActive(true);
                    }
                }
                isTutorialPause = false;
                break;
            case Tutorial4Steps.SHOWING_REGULAR_INFO_AFTER_GREEN_GATE:
                // The rider named is Cyclists[0], the front rider after sorting. Player-team
                // riders use the player's custom name looked up by CyclistId, and others use their
                // static full name. Here the name is the third argument, while the mountain-gate
                // message passes it fourth after the mountain name.
                TutorialHelper.SetInfoBoxMessage(true, "ID_SPEECH_BOX_ALL_INTERMEDIARYWIN", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT",
                    this.Adapter.Cyclists[0].data.TeamData.IsPlayerTeam ?
                        Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[this.Adapter.Cyclists[0].data.StaticData.CyclistId] :
                        this.Adapter.Cyclists[0].data.StaticData.FullName,
                    string.Empty);
                foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
                {
                    c.SelectionIndicator.gameObject.SetActive(false);
                }
                isTutorialPause = true;
                // The camera jumps to the rider nearest the gate's x position. The second argument
                // is true only when that rider is a player cyclist, and any open action wheel is
                // closed.
                Cyclist greenGateCyclist = Helpers.FindClosestCyclist(GameplayController.Instance.Cyclists, GreenGate.Position.x);
                if (greenGateCyclist != null)
                {
                    GameplayController.Instance.GameCamera.SetCameraFollowedCyclist(greenGateCyclist, greenGateCyclist is CyclistPlayer);
                    GameplayController.Instance.GameCamera.ResetOffsets();
                }
                GameplayUI.Instance.ActionWheelUI.OnCloseClick();
                break;
            case Tutorial4Steps.SHOWING_MESSAGE_BEFORE_RIDING_TO_POLKA_GATE:
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_4_TEXT_6", "ID_TUTORIAL_INFO_BOX_BUTTON_OK", string.Empty, string.Empty);
                foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
                {
                    c.SelectionIndicator.gameObject.SetActive(false);
                }
                isTutorialPause = true;
                // Opens the minimap view instead of the groups view and hides the start and end
                // labels while the mountain gate is introduced.
                GameplayUI.Instance.InGameHUD.ButtonMap.Set(true);
                GameplayUI.Instance.InGameHUD.ButtonGroups.Set(false);
                GameplayUI.Instance.InGameHUD.Minimap.ShowMap();
                GameplayUI.Instance.InGameHUD.Minimap.LabelEnd.gameObject.SetActive(false);
                GameplayUI.Instance.InGameHUD.Minimap.LabelStart.gameObject.SetActive(false);
                break;
            case Tutorial4Steps.RIDING_TO_POLKA_GATE:
                TutorialHelper.SetInfoBoxMessage(false, null, null, string.Empty, string.Empty);
                foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
                {
                    if (c.CyclistBoxUI.Selected)
                    {
                        c.SelectionIndicator.gameObject.SetActive(true);
                    }
                }
                isTutorialPause = false;
                break;
            case Tutorial4Steps.SHOWING_REGULAR_INFO_AFTER_POLKA_GATE:
                TutorialHelper.SetInfoBoxMessage(true, "ID_SPEECH_BOX_ALL_FIRSTRIDERSDOWN", "ID_TUTORIAL_INFO_BOX_BUTTON_OK",
                    Localization.Localize("ID_TUTORIAL_4_MOUNTAIN_NAME"),
                    this.Adapter.Cyclists[0].data.TeamData.IsPlayerTeam ?
                        Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[this.Adapter.Cyclists[0].data.StaticData.CyclistId] :
                        this.Adapter.Cyclists[0].data.StaticData.FullName);
                foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
                {
                    c.SelectionIndicator.gameObject.SetActive(false);
                }
                isTutorialPause = true;
                Cyclist polkaGateCyclist = Helpers.FindClosestCyclist(GameplayController.Instance.Cyclists, PolkaGate.Position.x);
                if (polkaGateCyclist != null)
                {
                    GameplayController.Instance.GameCamera.SetCameraFollowedCyclist(polkaGateCyclist, polkaGateCyclist is CyclistPlayer);
                    GameplayController.Instance.GameCamera.ResetOffsets();
                }
                GameplayUI.Instance.ActionWheelUI.OnCloseClick();
                break;
            case Tutorial4Steps.LAST_MESSAGE:
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_4_TEXT_7", "ID_TUTORIAL_INFO_BOX_BUTTON_FINISH", string.Empty, string.Empty);
                foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
                {
                    c.SelectionIndicator.gameObject.SetActive(false);
                }
                // Unlike the other message steps, this one leaves the race running behind the
                // final box.
                isTutorialPause = false;
                break;
            case Tutorial4Steps.RIDING_OFF:
                TutorialHelper.SetInfoBoxMessage(false, null, null, string.Empty, string.Empty);
                foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
                {
                    if (c.CyclistBoxUI.Selected)
                    {
                        c.SelectionIndicator.gameObject.SetActive(true);
                    }
                }
                isTutorialPause = false;
                // Arms the three-second fade that the FADE_OUT branch of UpdateCyclists plays.
                fadeOutTimer = 3.0f;
                break;
        }
    }

    /// <summary>
    /// Clears every highlight a step can turn on: player box glows, both HUD button glows and the
    /// minimap group blink.
    /// </summary>
    private void DisableAllGlowing()
    {
        foreach (Cyclist c in this.Adapter.PlayerCyclists)
        {
            c.CyclistBoxUI.GlowOpened.gameObject.SetActive(false);
            c.CyclistBoxUI.GlowClosed.gameObject.SetActive(false);
        }
        GameplayUI.Instance.InGameHUD.ButtonMapGlow.gameObject.SetActive(false);
        GameplayUI.Instance.InGameHUD.ButtonGroupsGlow.gameObject.SetActive(false);
        GameplayUI.Instance.InGameHUD.Minimap.Groups[1].gameObject.transform.FindChild("Blink").gameObject.SetActive(false);
    }

    /// <summary>
    /// Teams are taken in ascending GetValue order. A non-player team is added only while fewer
    /// than 12 teams exist, but the player team is always added. If it comes after 12 others, the
    /// stage has 13 teams.
    /// </summary>
    protected override void InstantiateCyclistsAndTeams()
    {
        var parent = new UnityEngine.GameObject("Cyclists");

        // Sorts all teams (on the starting position) by the specified parameter.
        List<TeamData> teamDatasSorted = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourTeams
            .OrderBy(t => t.GetValue()).ToList();

        // Runs across all teams, so every created cyclist gets a distinct creation index. Within a
        // team, leaders come first because true sorts above false when descending.
        int index = 0;
        foreach (TeamData tData in teamDatasSorted)
        {
            if (tData.IsPlayerTeam || this.Adapter.Teams.Count < 12)
            {
                Team team = new Team(tData);
                foreach (CyclistData cData in tData.Cyclists.OrderByDescending(c => c.IsLeader()))
                {
                    Cyclist cyclist = this.CreateCyclistObject(cData, parent, index++, cData.TeamData.IsPlayerTeam);
                    team.AddCyclist(cyclist);
                }
                this.Adapter.Teams.Add(team);
            }
        }
    }

    /// <summary>
    /// Player riders start near x = 5, with leaders 1.5 road widths further on, and each gets a
    /// random spread of one road width. The other riders start from x = 95 with a spread of six
    /// road widths, so the player begins behind the field.
    /// </summary>
    protected override void SetStartPositionOfCyclists()
    {
        foreach (Cyclist cyclist in this.Adapter.Cyclists)
        {
            if (cyclist is CyclistPlayer)
            {
                float tutorialOffset = 5 + (cyclist.data.IsLeader() ? MapHelpers.RoadElementWidthInSceneValues * 1.5f : 0);
                cyclist.Position = new UnityEngine.Vector2(
                    UnityEngine.Random.Range(tutorialOffset, tutorialOffset + MapHelpers.RoadElementWidthInSceneValues * 1f), 0);
                // Lane is 6 plus twice the rider's index in the player team, capped at 15: index 0
                // gives 6, index 4 gives 14, and index 5 would give 16, capped to 15. The previous
                // lane is set to the same value.
                cyclist.RoadLane = cyclist.PreviousRoadLane = UnityEngine.Mathf.Min(15, 6 + Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists.IndexOf(cyclist.data) * 2);
            }
            else
            {
                float tutorialOffset = 95;
                cyclist.Position = new UnityEngine.Vector2(
                    UnityEngine.Random.Range(tutorialOffset, tutorialOffset + MapHelpers.RoadElementWidthInSceneValues * 6), 0);
                // The integer Random.Range excludes its upper bound, so lanes are 0 to 15.
                cyclist.RoadLane = cyclist.PreviousRoadLane = UnityEngine.Random.Range(0, 16);
            }
        }
    }
    
    /// <summary>
    /// Only forwards to the base lookup with the same arguments.
    /// </summary>
    public override Cyclist GetCyclistById(int id, bool tryFindInactives = false)
    {
        return base.GetCyclistById(id, tryFindInactives);
    }

    /// <summary>
    /// The base update is skipped during tutorial pauses, and the animation pause below keeps
    /// riders visibly still to match.
    /// </summary>
    protected override void UpdateCyclists()
    {
        if (!isTutorialPause)
        {
            base.UpdateCyclists();
        }

        foreach (Cyclist cyclist in this.Adapter.Cyclists)
        {
            cyclist.PauseAnimation(isTutorialPause);
            // Reset every frame so that no rider stays marked as finished during the tutorial.
            cyclist.Finished = false;
        }

        // Advances once the camera follows no player rider, for example after the view is switched
        // to another group.
        if (Step == Tutorial4Steps.WAITING_TO_SWITCH_VIEW_TO_PELETON)
        {
            bool noPlayerRiderSelected = true;
            foreach (Cyclist cyclist in this.Adapter.PlayerCyclists)  {
                if (this.Adapter.GameCamera.CameraFollowedCyclist == cyclist) {
                    noPlayerRiderSelected = false;
                    break;
                }
            }
            if (noPlayerRiderSelected)
            {
                JumpToNextTutorialStep();
            }
        }
        else if (Step == Tutorial4Steps.WAITING_TO_SWITCH_BACK_TO_PLAYER_RIDERS)
        {
            // Advances as soon as any player box is selected. Boxes checked before that get the
            // closed-box glow. Boxes after the selected one are left as they are, and SetupStep
            // clears all of them anyway.
            foreach (Cyclist c in this.Adapter.PlayerCyclists)
            {
                var box = c.CyclistBoxUI;
                if (box.Selected)
                {
                    JumpToNextTutorialStep();
                    break;
                }
                else
                {
                    c.CyclistBoxUI.GlowOpened.gameObject.SetActive(false);
                    c.CyclistBoxUI.GlowClosed.gameObject.SetActive(true);
                }
            }
        }
        else if (Step == Tutorial4Steps.RIDING_TO_GREEN_GATE)
        {
            // Checked only after the front rider passes the gate. The step ends when more than 15
            // riders are ranked at the gate or any of the first five player riders is among them,
            // so 16 AI riders crossing is enough. This needs at least five player cyclists.
            if (GreenGate.Position.x < this.Adapter.Cyclists[0].Position.x)
            {
                if (GreenGate.Data.Ranking.Count > 15 ||
                    GreenGate.Data.Ranking.Contains(this.Adapter.PlayerCyclists[0].AssignedId) ||
                    GreenGate.Data.Ranking.Contains(this.Adapter.PlayerCyclists[1].AssignedId) ||
                    GreenGate.Data.Ranking.Contains(this.Adapter.PlayerCyclists[2].AssignedId) ||
                    GreenGate.Data.Ranking.Contains(this.Adapter.PlayerCyclists[3].AssignedId) ||
                    GreenGate.Data.Ranking.Contains(this.Adapter.PlayerCyclists[4].AssignedId))
                {
                    JumpToNextTutorialStep();
                }
            }
        }
        else if (Step == Tutorial4Steps.RIDING_TO_POLKA_GATE)
        {
            // Same rule as the green gate, but with a threshold of more than 10 ranked riders.
            if (PolkaGate.Position.x < this.Adapter.Cyclists[0].Position.x)
            {
                if (PolkaGate.Data.Ranking.Count > 10 ||
                    PolkaGate.Data.Ranking.Contains(this.Adapter.PlayerCyclists[0].AssignedId) ||
                    PolkaGate.Data.Ranking.Contains(this.Adapter.PlayerCyclists[1].AssignedId) ||
                    PolkaGate.Data.Ranking.Contains(this.Adapter.PlayerCyclists[2].AssignedId) ||
                    PolkaGate.Data.Ranking.Contains(this.Adapter.PlayerCyclists[3].AssignedId) ||
                    PolkaGate.Data.Ranking.Contains(this.Adapter.PlayerCyclists[4].AssignedId))
                {
                    JumpToNextTutorialStep();
                }
            }
        }
        else if (Step == Tutorial4Steps.RIDING_OFF)
        {
            // Compares the front rider's tile with the map length, which here stands in for the
            // finish line removed in Start.
            if (this.Adapter.Cyclists[0].GetCurrentTile() >= this.Adapter.Map.LengthInTiles)
            {
                JumpToNextTutorialStep();
            }
        }
        else if (Step == Tutorial4Steps.FADE_OUT)
        {
            // Alpha is 1 - t/3: t = 3 gives 0, t = 1.5 gives 0.5, and t near 0 gives nearly 1. The
            // timer is decremented after the alpha is set, so the last alpha drawn is just under
            // 1.
            if (fadeOutTimer > 0)
            {
                GameplayUI.Instance.BlackFade.gameObject.SetActive(true);
                GameplayUI.Instance.BlackFade.alpha = 1.0f - fadeOutTimer / 3.0f;
                fadeOutTimer -= UnityEngine.Time.deltaTime;
                if (fadeOutTimer <= 0)
                {
                    // StageFinished contains no yield, so calling it runs its whole body
                    // immediately, and the returned value is ignored.
                    StageFinished();
                }
            }
        }
    }
    /// <summary>
    /// Sets the scene and subscreen loaded after the stage: the "Tour" scene opened on
    /// "StageScreen".
    /// </summary>
    protected override void SetSceneToLoadAfterStageFinished()
    {
        Globals.SUBSCREEN_TO_LOAD = "StageScreen";
        Globals.SCENE_TO_LOAD = "Tour";
    }

    protected override IEnumerator StageFinished()
    {
        // Progress moves on only when the stored tutorial id is one less than this stage's
        // EtapeId: EtapeId 4 with stored id 3 raises it to 4. With any other stored id, nothing
        // changes.
        if (Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId == this.Adapter.Map.EtapeData.StaticData.EtapeId - 1)
        {
            Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId++;
        }

        // Player and singleplayer data are both saved before Quit, so the progress change is
        // persisted first.
        Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
        Singleton<GameDataManager>.Instance.SingleplayerStateData.SaveDynamicData();
        this.Quit();
        return null;
    }

    /// <summary>
    /// These empty overrides turn off the base handler's messages, name display, virtual ranking,
    /// objectives, challenges, end-of-stage energy and jerseys for this tutorial.
    /// </summary>
    protected override void UpdateMessages()
    {
    }
    protected override void UpdateShownCyclistNames()
    {
    }
    protected override void UpdateVirtualYellowRanking(bool force)
    {
    }
    protected override void HandlingTourObjectives()
    {
    }
    protected override void HandlingChallenges()
    {
    }
    protected override void HandlingEnergyAtStateEnd()
    {
    }
    protected override void HandlingCyclistJerseys()
    {
    }
}
