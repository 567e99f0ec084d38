/*
 * Runs the third tutorial stage as a linear step machine on top of the generic gameplay handler.
 * Start removes all gates from the map and remembers the restock gate. Update re-sorts the
 * cyclists, advances race time and pulses the minimap restock icon. UpdateCyclists checks the exit
 * condition of each riding step. Within this class, steps advance through JumpToNextTutorialStep,
 * which picks the next step and passes it to SetupStep to set the info box, glows, action wheel
 * and isTutorialPause. While that flag is set, cyclists are not simulated, their animations freeze
 * and EndTime stops growing. The run ends with a fade to black, a save of tutorial progress and
 * Quit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// This handler has methods executed on different moments of the {GameplayController} lifecycle.
/// </summary>
public class GameplayControllerHandlerTutorial3 : GameplayControllerHandlerGeneric
{
    /// <summary>
    /// The player's cyclist, created in InstantiateCyclistsAndTeams from the player team's CLIMBER
    /// entry; most step logic reads or drives it.
    /// </summary>
    public Cyclist MainCyclist;
    /// <summary>
    /// The single rival, created from the first cyclist of the first non-player tour team; it is
    /// kept in a default-like state every frame so it stays near the player.
    /// </summary>
    public Cyclist OponnentCyclist;

    /// <summary>
    /// Starts at NONE (value 1000, outside the ordered sequence) until the generic timer in Update
    /// moves it to WELCOME_MESSAGE.
    /// </summary>
    public Tutorial3Steps Step = Tutorial3Steps.NONE;

    /// <summary>
    /// When true, UpdateCyclists skips cyclist simulation and pauses their animations, and Update
    /// stops adding to EndTime; SetupStep sets it for every step.
    /// </summary>
    private bool isTutorialPause;

    /// <summary>
    /// Seconds before the first step starts; it counts down in Update even while the game is
    /// paused, and it only triggers an advance if Step is still NONE when it reaches zero.
    /// </summary>
    private float stepGenericTimer = 5;
    /// <summary>
    /// Negative until RIDING_OFF sets it to 3; it then counts down only during FADE_OUT, so the
    /// fade lasts about three seconds.
    /// </summary>
    private float fadeOutTimer = -1;

    /// <summary>
    /// The restock gate's data found in Start; UpdateCyclists compares the cyclist's tile to its
    /// TilePosition during RIDING_ATTACKING and GOING_TO_RESTOCK_ZONE.
    /// </summary>
    private EtapeGateData RestockGateData;
    /// <summary>
    /// Current pulse scale of the minimap restock icon, kept between about 1 and 2 by Update; the
    /// flag below gives the direction of the pulse.
    /// </summary>
    private float RestockGateIconScale = 1;
    private bool RestockGateIconAnimationGrowing = true;

    /// <summary>
    /// Creates the handler for the third tutorial stage.
    /// </summary>
    /// <param name="Adapter">Gameplay controller reference.</param>
    public GameplayControllerHandlerTutorial3(GameplayController Adapter)
        : base(Adapter)
    {
    }

    /// <summary>
    /// Unity Method, read more at http://docs.unity3d.com/ScriptReference/MonoBehaviour.Start.html
    /// Read the documentation to know when this method is called.
    /// </summary>
    public override void Start()
    {
        base.Start();

        this.StartingProgress = 0.9f; //90% only for local purposes, this can means tutorial works like a stage 
        this.SetStartPositionOfCyclists();
        // High starting energy; during RIDING_ATTACKING UpdateCyclists drains it toward a floor of
        // 3000.
        this.MainCyclist.VirtualEnergy = 10000;
        this.OponnentCyclist.VirtualEnergy = 10000;

        //Remove all gates
        foreach (Gate gate in this.Adapter.Map.Gates)
            GameObject.Destroy(gate.gameObject);

        // Gate objects were destroyed above; clearing the lists and nulling the last gate and
        // finishing line drops the references the map still held to them.
        this.Adapter.Map.Gates.Clear();
        this.Adapter.Map.PolkaGates.Clear();
        this.Adapter.Map.GreenGates.Clear();
        this.Adapter.Map.LastGateData = null;
        this.Adapter.Map.FinishingLine = null;
        // Only the gate data is searched, because the gate objects are gone; if more than one
        // entry is a restock gate, the last one in the dictionary's enumeration order is kept.
        foreach (EtapeGateData eatpeGateData in this.Adapter.Map.EtapeData.EtapeGateDataDictionary.Values)
        {
            if (eatpeGateData.StaticData.Type == EtapeGateType.GATE_TYPE_RESTOCK)
                this.RestockGateData = eatpeGateData;
        }

        this.StartingProgress = 1f;
    }

    /// <summary>
    /// Unity method, which is called before rendering the frame. Read more at http://docs.unity3d.com/ScriptReference/MonoBehaviour.Update.html.
    /// Handles the inputs process, AI's and so on
    /// </summary>
    public override void Update()
    {
        // Everything in this block is skipped while the game itself is paused, but the step timer
        // and icon animation below still run.
        if (!IsPaused())
        {
            //Update ordered element lists
            this.Adapter.Cyclists = this.Adapter.Cyclists.OrderByDescending(c => c.transform.localPosition.x).ToList<Cyclist>();
            this.Adapter.PlayerCyclists = this.Adapter.PlayerCyclists.OrderByDescending(c => c.transform.localPosition.x).ToList<Cyclist>();

            foreach (Group group in GameplayController.Instance.Groups)
                group.UpdateLaneInfo();

            this.UpdateCyclists();

            this.UpdateSounds();

            // Race time grows by the frame time scaled by the fast-forward speed, but it does not
            // grow while a tutorial step holds the pause.
            this.Adapter.EndTime += this.isTutorialPause ? 0 : Time.deltaTime * this.Adapter.GetFastForwardingSpeed();
        }

        if (this.stepGenericTimer > 0)
        {
            this.stepGenericTimer -= Time.deltaTime;
            // This is the only automatic exit from NONE; later steps advance from UpdateCyclists
            // or from external calls to JumpToNextTutorialStep.
            if (this.stepGenericTimer <= 0 && this.Step == Tutorial3Steps.NONE)
                this.JumpToNextTutorialStep();
        }
        // The icon pulses only during the three restock-zone steps. Every other step resets it to
        // unit scale each frame.
        if (this.Step == Tutorial3Steps.MESSAGE_ABOUT_RESTOCK_ZONE || this.Step == Tutorial3Steps.GOING_TO_RESTOCK_ZONE || this.Step == Tutorial3Steps.REACHED_RESTOCK_ZONE)
        {
            // The scale changes by 1.5 per second, so going from 1 to 2 takes about 0.67 s and a
            // full pulse takes about 1.33 s; it can overshoot slightly before the direction flips.
            this.RestockGateIconScale += (RestockGateIconAnimationGrowing ? 1f : -1f) * 1.5f * Time.deltaTime;
            if (this.RestockGateIconAnimationGrowing && this.RestockGateIconScale >= 2f)
                this.RestockGateIconAnimationGrowing = false;
            if (!this.RestockGateIconAnimationGrowing && this.RestockGateIconScale <= 1f)
                this.RestockGateIconAnimationGrowing = true;

            GameplayUI.Instance.InGameHUD.Minimap.RestockGateIcon.transform.localScale = new Vector3(this.RestockGateIconScale, this.RestockGateIconScale, 1f);
            // The pillar's height is the inverse of the icon scale, so at icon scale 2 the pillar
            // is half height.
            GameplayUI.Instance.InGameHUD.Minimap.RestockGateIconPillar.transform.localScale = new Vector3(1f, 1 / this.RestockGateIconScale, 1f);
        }
        else
        {
            GameplayUI.Instance.InGameHUD.Minimap.RestockGateIcon.transform.localScale = new Vector3(1f, 1f, 1f);
            GameplayUI.Instance.InGameHUD.Minimap.RestockGateIconPillar.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Advances exactly one step along the fixed order of the enum. FADE_OUT, IMPORTANT_TIP and any
    /// other value have no case, so calls made once the fade has begun do nothing.
    /// </summary>
    public void JumpToNextTutorialStep()
    {
        switch (this.Step)
        {
            case Tutorial3Steps.NONE:
                this.SetupStep(Tutorial3Steps.WELCOME_MESSAGE);
                break;
            case Tutorial3Steps.WELCOME_MESSAGE:
                this.SetupStep(Tutorial3Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_ATTACK);
                break;
            case Tutorial3Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_ATTACK:
                this.SetupStep(Tutorial3Steps.WAITING_TO_CHOSE_ATTACK_ACTION);
                break;
            case Tutorial3Steps.WAITING_TO_CHOSE_ATTACK_ACTION:
                this.SetupStep(Tutorial3Steps.RIDING_ATTACKING);
                break;
            case Tutorial3Steps.RIDING_ATTACKING:
                this.SetupStep(Tutorial3Steps.MESSAGE_ABOUT_RESTOCK_ACTIONS);
                break;
            case Tutorial3Steps.MESSAGE_ABOUT_RESTOCK_ACTIONS:
                this.SetupStep(Tutorial3Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_EAT);
                break;
            case Tutorial3Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_EAT:
                this.SetupStep(Tutorial3Steps.WAITING_TO_CHOSE_EAT_ACTION);
                break;
            case Tutorial3Steps.WAITING_TO_CHOSE_EAT_ACTION:
                this.SetupStep(Tutorial3Steps.RIDING_WHILE_EATING);
                break;
            case Tutorial3Steps.RIDING_WHILE_EATING:
                this.SetupStep(Tutorial3Steps.RIDING_WHILE_EATING_FINISHED);
                break;
            case Tutorial3Steps.RIDING_WHILE_EATING_FINISHED:
                this.SetupStep(Tutorial3Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_DRINK);
                break;
            case Tutorial3Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_DRINK:
                this.SetupStep(Tutorial3Steps.WAITING_TO_CHOSE_DRINK_ACTION);
                break;
            case Tutorial3Steps.WAITING_TO_CHOSE_DRINK_ACTION:
                this.SetupStep(Tutorial3Steps.RIDING_WHILE_DRINKING);
                break;
            case Tutorial3Steps.RIDING_WHILE_DRINKING:
                this.SetupStep(Tutorial3Steps.RIDING_WHILE_DRINKING_FINISHED);
                break;
            case Tutorial3Steps.RIDING_WHILE_DRINKING_FINISHED:
                this.SetupStep(Tutorial3Steps.MESSAGE_ABOUT_RESTOCK_ZONE);
                break;
            case Tutorial3Steps.MESSAGE_ABOUT_RESTOCK_ZONE:
                this.SetupStep(Tutorial3Steps.GOING_TO_RESTOCK_ZONE);
                break;
            case Tutorial3Steps.GOING_TO_RESTOCK_ZONE:
                this.SetupStep(Tutorial3Steps.REACHED_RESTOCK_ZONE);
                break;
            case Tutorial3Steps.REACHED_RESTOCK_ZONE:
                this.SetupStep(Tutorial3Steps.RIDING_OFF);
                break;
            case Tutorial3Steps.RIDING_OFF:
                this.SetupStep(Tutorial3Steps.FADE_OUT);
                break;
        }
    }

    /// <summary>
    /// Glows are cleared first, so only the glow a step turns on stays lit. Step is assigned before
    /// the switch, so code that reads Step during setup already sees the new value.
    /// </summary>
    private void SetupStep(Tutorial3Steps step)
    {
        this.DisableAllGlowing();
        this.Step = step;

        switch (step)
        {
            case Tutorial3Steps.WELCOME_MESSAGE:
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_3_TEXT_1", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(false);
                // The welcome box pauses the ride until the player presses the next button.
                this.isTutorialPause = true;
                this.OponnentCyclist.State = CyclistState.GetAlwaysPossibleState(this.OponnentCyclist);
                break;
            case Tutorial3Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_ATTACK:
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_3_TEXT_2");
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(false);
                this.isTutorialPause = true;
                this.MainCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(true);
                break;
            case Tutorial3Steps.WAITING_TO_CHOSE_ATTACK_ACTION:
                TutorialHelper.SetInfoBoxMessage(false);
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(true);
                // Opens the action wheel with step-specific arguments; the eat and drink steps
                // call it again with 4 and 5 and more flags enabled.
                TutorialHelper.EnableActionWheel(3, true, true, true, false, false, true, true, true);
                this.isTutorialPause = true;
                GameplayUI.Instance.ActionWheelUI.AttackButtonGlow.gameObject.SetActive(true);
                break;
            case Tutorial3Steps.RIDING_ATTACKING:
                //Opponent must be ride alone
                this.OponnentCyclist.Position = this.MainCyclist.Position + (TutorialHelper.GetCloseAlmostOnScreenPosition() * 1.6f);
                this.OponnentCyclist.State = CyclistState.GetDefaultState(this.OponnentCyclist);

                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_3_TEXT_3");
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(false);
                this.isTutorialPause = false;
                break;
            case Tutorial3Steps.MESSAGE_ABOUT_RESTOCK_ACTIONS:
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_3_TEXT_4", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(false);
                this.isTutorialPause = true;
                break;
            case Tutorial3Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_EAT:
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_3_TEXT_5");
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(false);
                this.isTutorialPause = true;
                this.MainCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(true);
                break;
            case Tutorial3Steps.WAITING_TO_CHOSE_EAT_ACTION:
                // Both counters show 1 before eating; the drink step shows the gel counter as 0,
                // which reflects the gel just used.
                GameplayUI.Instance.ActionWheelUI.GelButtonCounterLabel.text = "1";
                GameplayUI.Instance.ActionWheelUI.WaterButtonCounterLabel.text = "1";
                // A raised heartbeat gives the gel a visible effect;
                // RIDING_WHILE_DRINKING_FINISHED later sets it back to 60.
                this.MainCyclist.Heartbeat = 140;
                TutorialHelper.SetInfoBoxMessage(false);
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(true);
                TutorialHelper.EnableActionWheel(4, true, true, true, true, false, true, true, true);
                this.isTutorialPause = true;
                GameplayUI.Instance.ActionWheelUI.GelButtonGlow.gameObject.SetActive(true);
                break;
            case Tutorial3Steps.RIDING_WHILE_EATING:
                TutorialHelper.SetInfoBoxMessage(false);
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(false);
                this.isTutorialPause = false;
                break;
            case Tutorial3Steps.RIDING_WHILE_EATING_FINISHED:
                // The extra argument equals the gel cooldown that UpdateCyclists pins every frame
                // (180); the drink message passes 90, the water cooldown.
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_3_TEXT_6", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT", "180");
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(false);
                this.isTutorialPause = true;
                break;
            case Tutorial3Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_DRINK:
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_3_TEXT_7");
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(false);
                this.isTutorialPause = true;
                this.MainCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(true);
                break;
            case Tutorial3Steps.WAITING_TO_CHOSE_DRINK_ACTION:
                TutorialHelper.SetInfoBoxMessage(false);
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(true);
                GameplayUI.Instance.ActionWheelUI.GelButtonCounterLabel.text = "0";
                GameplayUI.Instance.ActionWheelUI.WaterButtonCounterLabel.text = "1";
                TutorialHelper.EnableActionWheel(5, true, true, true, true, true, true, true, true);
                this.isTutorialPause = true;
                GameplayUI.Instance.ActionWheelUI.WaterButtonGlow.gameObject.SetActive(true);
                break;
            case Tutorial3Steps.RIDING_WHILE_DRINKING:
                TutorialHelper.SetInfoBoxMessage(false);
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(false);
                this.isTutorialPause = false;
                break;
            case Tutorial3Steps.RIDING_WHILE_DRINKING_FINISHED:
                this.MainCyclist.Heartbeat = 60;
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_3_TEXT_8", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT", "90");
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(false);
                this.isTutorialPause = true;
                break;
            case Tutorial3Steps.MESSAGE_ABOUT_RESTOCK_ZONE:
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_3_TEXT_9", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(false);
                this.isTutorialPause = true;
                break;
            case Tutorial3Steps.GOING_TO_RESTOCK_ZONE:
                TutorialHelper.SetInfoBoxMessage(false);
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(true);
                this.isTutorialPause = false;
                break;
            case Tutorial3Steps.REACHED_RESTOCK_ZONE:
                TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_3_TEXT_10", "ID_TUTORIAL_INFO_BOX_BUTTON_FINISH");
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(false);
                this.isTutorialPause = true;
                break;
            case Tutorial3Steps.RIDING_OFF:
                TutorialHelper.SetInfoBoxMessage(false);
                this.MainCyclist.SelectionIndicator.gameObject.SetActive(true);
                this.isTutorialPause = false;
                // Arms the three-second fade, which UpdateCyclists starts only once RIDING_OFF
                // gives way to FADE_OUT.
                this.fadeOutTimer = 3;
                break;
        }
    }

    /// <summary>
    /// Turns off every glow any step can enable: the cyclist box glow and the attack, water and gel
    /// buttons.
    /// </summary>
    private void DisableAllGlowing()
    {
        this.MainCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(false);
        GameplayUI.Instance.ActionWheelUI.AttackButtonGlow.gameObject.SetActive(false);
        GameplayUI.Instance.ActionWheelUI.WaterButtonGlow.gameObject.SetActive(false);
        GameplayUI.Instance.ActionWheelUI.GelButtonGlow.gameObject.SetActive(false);
    }

    protected override void InstantiateCyclistsAndTeams()
    {
        //Instantiates the cyclists in the scene

        GameObject CyclistsRoot = new GameObject("Cyclists");

        // The player team is always added first, then the opponent team; the indices 0 and 1
        // passed to CreateCyclistObject follow that order.
        Team PlayerTeam = new Team(Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam);
        this.Adapter.Teams.Add(PlayerTeam);

        CyclistData c1Data = PlayerTeam.data.Cyclists.Find(c => c.StaticData.Type == CyclistType.CLIMBER);
        this.MainCyclist = this.CreateCyclistObject(c1Data, CyclistsRoot, 0, c1Data.TeamData.IsPlayerTeam);
        PlayerTeam.AddCyclist(this.MainCyclist);
        // The main cyclist is registered as the controller's player leader, so code elsewhere that
        // looks up the leader gets this cyclist.
        GameplayController.Instance.PlayerLeader = this.MainCyclist;

        // Takes the first tour team that is not the player's and uses its first cyclist, so the
        // list order in the saved state decides the rival.
        Team OpponentTeam = new Team(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourTeams.Find(t => !t.IsPlayerTeam));
        this.Adapter.Teams.Add(OpponentTeam);

        CyclistData c2Data = OpponentTeam.data.Cyclists[0];
        this.OponnentCyclist = this.CreateCyclistObject(c2Data, CyclistsRoot, 1, c2Data.TeamData.IsPlayerTeam);
        OpponentTeam.AddCyclist(this.OponnentCyclist);
    }

    protected override void SetStartPositionOfCyclists()
    {
        this.MainCyclist.SetStartPosition(false);
        this.OponnentCyclist.SetStartPosition(false);

        // Starts three road-element widths into the map; the rival then sits at twice the helper's
        // offset from that point.
        this.MainCyclist.Position = new Vector2(MapHelpers.RoadElementWidthInSceneValues * 3, 0f);
        this.OponnentCyclist.Position = this.MainCyclist.Position + (TutorialHelper.GetCloseAlmostOnScreenPosition() * 2);
    }

    /// <summary>
    /// Only the two tutorial cyclists can be found; any other id returns null, and tryFindInactives
    /// has no effect.
    /// </summary>
    public override Cyclist GetCyclistById(int id, bool tryFindInactives = false)
    {
        if (id == this.MainCyclist.AssignedId)
            return this.MainCyclist;
        else if (id == this.OponnentCyclist.AssignedId)
            return this.OponnentCyclist;
        else
            return null;
    }

    public override Cyclist GetCyclistByData(CyclistData data)
    {
        // Matches by comparing data with == against each cyclist's data; anything else returns
        // null.
        if (data == this.MainCyclist.data)
            return this.MainCyclist;
        else if (data == this.OponnentCyclist.data)
            return this.OponnentCyclist;
        else
            return null;
    }

    protected override void UpdateCyclists()
    {
        //Updates the cyclists

        if (!this.isTutorialPause)
        {
            // The two cyclists are simulated only outside tutorial pauses, but the lines after
            // this block run every frame regardless.
            this.MainCyclist.UpdateCyclist(false);
            this.OponnentCyclist.UpdateCyclist(false);
        }

        this.MainCyclist.ShowAnimations(true);
        this.OponnentCyclist.ShowAnimations(true);
        this.MainCyclist.PauseAnimation(this.isTutorialPause);
        this.OponnentCyclist.PauseAnimation(this.isTutorialPause);
        // Re-applied every frame, together with the lanes and cooldowns below, so nothing in the
        // simulation can finish the cyclists or move them from lanes 8 and 10.
        this.MainCyclist.Finished = false;
        this.OponnentCyclist.Finished = false;

        int lane = 8;
        this.MainCyclist.RoadLane = lane;
        this.OponnentCyclist.RoadLane = lane + 2;

        // Pinning both cooldowns every frame means they never run down during this tutorial.
        this.MainCyclist.ConsumableGelRequestCooldownTimer = 180;
        this.MainCyclist.WaterBottleRequestCooldownTimer = 90;

        if (this.Step == Tutorial3Steps.RIDING_ATTACKING)
        {
            // Extra forward push during the attack: one third of the slope velocity influence per
            // second, on top of the normal update.
            this.MainCyclist.Position += (this.MainCyclist.VelocitySlopesInfluence / 3f) * Time.deltaTime;
            // Heartbeat climbs 6 per second up to 140; energy drains 10000/15, about 667 per
            // second, down to 3000. From 10000 that floor is reached after 10.5 s.
            this.MainCyclist.Heartbeat = Mathf.Min(140, this.MainCyclist.Heartbeat + (6f * Time.deltaTime));
            this.MainCyclist.VirtualEnergy = Mathf.Max(3000, this.MainCyclist.VirtualEnergy - ((10000f / 15f) * Time.deltaTime));


            // Ends the attack early once the cyclist is within 25 tiles of the restock gate; for
            // example, with the gate at tile 100, tile 76 triggers it because 76 + 25 = 101 > 100.
            if (this.MainCyclist.GetCurrentTile() + 25 > this.RestockGateData.StaticData.TilePosition)
                this.MainCyclist.State = CyclistState.GetDefaultState(this.MainCyclist);

            // The step advances as soon as the cyclist's action is no longer ATTACK, whether the
            // player ended it or the line above replaced the state.
            if (this.MainCyclist.State.Action != CyclistActionType.ATTACK)
                this.JumpToNextTutorialStep();
        }
        else if (Step == Tutorial3Steps.RIDING_WHILE_EATING)
        {
            // A negative eating timer is the cue that eating is over; the drinking branch below
            // uses the same test on the water timer.
            if (this.MainCyclist.ConsumableGelEatingTimer < 0)
                this.JumpToNextTutorialStep();
        }
        else if (Step == Tutorial3Steps.RIDING_WHILE_DRINKING)
        {
            if (this.MainCyclist.WaterBottleDrinkingTimer < 0)
                this.JumpToNextTutorialStep();
        }
        else if (Step == Tutorial3Steps.GOING_TO_RESTOCK_ZONE)
        {
            if (this.MainCyclist.GetCurrentTile() >= this.RestockGateData.StaticData.TilePosition)
                this.JumpToNextTutorialStep();
        }
        else if (Step == Tutorial3Steps.RIDING_OFF)
        {
            // RIDING_OFF lasts until the cyclist passes the map's full length in scene units, and
            // then the fade starts.
            if (this.MainCyclist.Position.x >= this.Adapter.Map.LengthInSceneValue)
                this.JumpToNextTutorialStep();
        }
        else if (Step == Tutorial3Steps.FADE_OUT && fadeOutTimer > 0)
        {
            GameplayUI.Instance.BlackFade.gameObject.SetActive(true);
            // Alpha rises linearly as the timer falls: 0 at 3 s, 0.5 at 1.5 s, close to 1 at the
            // end. Once the timer reaches zero, the outer check stops the branch, so StageFinished
            // runs once.
            GameplayUI.Instance.BlackFade.alpha = 1 - (fadeOutTimer / 3);
            fadeOutTimer -= Time.deltaTime;
            if (fadeOutTimer <= 0)
                this.StageFinished();
        }

        //
        //Sometimes the opponent goes out of the screen, so bring him more to the center
        //
        if (!(this.OponnentCyclist.State is CyclistSlowPaceState) && !(this.OponnentCyclist.State is CyclistRideAlongState))
            this.OponnentCyclist.State = CyclistState.GetDefaultState(this.OponnentCyclist);
    }

    protected override void SetSceneToLoadAfterStageFinished()
    {
        // After the stage ends, the Tour scene is loaded and opened on its StageScreen subscreen.
        Globals.SUBSCREEN_TO_LOAD = "StageScreen";
        Globals.SCENE_TO_LOAD = "Tour";
    }

    protected override IEnumerator StageFinished()
    {
        //Update tutorial in player data

        if (Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId == this.Adapter.Map.EtapeData.StaticData.EtapeId - 1)
            Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId++;

        // Both player and single-player state are saved before Quit, so the progress update is
        // stored.
        Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
        Singleton<GameDataManager>.Instance.SingleplayerStateData.SaveDynamicData();

        this.Quit();

        return null;
    }

    /// <summary>
    /// This and the empty overrides that follow switch off base race features (messages, groups,
    /// names, ranking, objectives, challenges, end-of-state energy, jerseys) that a two-cyclist
    /// tutorial does not use.
    /// </summary>
    protected override void UpdateMessages()
    {
        return;
    }

    protected override void UpdateGroups()
    {
        return;
    }

    protected override void UpdateShownCyclistNames()
    {
        return;
    }

    protected override void UpdateVirtualYellowRanking(bool force)
    {
        return;
    }

    /// <summary>
    /// Left empty so no tour objective is evaluated for this tutorial run.
    /// </summary>
    protected override void HandlingTourObjectives()
    {
        return;
    }

    protected override void HandlingChallenges()
    {
        return;
    }

    protected override void HandlingEnergyAtStateEnd()
    {
        return;
    }

    /// <summary>
    /// Left empty, so jersey handling never runs for the two tutorial cyclists.
    /// </summary>
    protected override void HandlingCyclistJerseys()
    {
        return;
    }

    /// <summary>
    /// The declaration order matches the order JumpToNextTutorialStep follows.
    /// </summary>
    public enum Tutorial3Steps
    {
        WELCOME_MESSAGE,
        WAITING_TO_OPEN_ACTION_WHEEL_TO_ATTACK,
        WAITING_TO_CHOSE_ATTACK_ACTION,
        RIDING_ATTACKING,
        MESSAGE_ABOUT_RESTOCK_ACTIONS,
        WAITING_TO_OPEN_ACTION_WHEEL_TO_EAT,
        WAITING_TO_CHOSE_EAT_ACTION,
        RIDING_WHILE_EATING,
        RIDING_WHILE_EATING_FINISHED,
        WAITING_TO_OPEN_ACTION_WHEEL_TO_DRINK,
        WAITING_TO_CHOSE_DRINK_ACTION,
        RIDING_WHILE_DRINKING,
        RIDING_WHILE_DRINKING_FINISHED,
        MESSAGE_ABOUT_RESTOCK_ZONE,
        GOING_TO_RESTOCK_ZONE,
        REACHED_RESTOCK_ZONE,
        RIDING_OFF,
        FADE_OUT,
        IMPORTANT_TIP, // a step of an earlier version of the tutorial, never reached
        /// <summary>
        /// Set apart from the sequential values so the initial state cannot be mistaken for a real
        /// step.
        /// </summary>
        NONE = 1000
    }
}
