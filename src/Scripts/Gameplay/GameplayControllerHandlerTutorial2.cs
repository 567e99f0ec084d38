/*
 * Runs a scripted, three-rider tutorial stage as a step machine on top of the generic gameplay
 * handler. Start strips the map of gates and the finishing line. InstantiateCyclistsAndTeams
 * creates the main rider and a teammate from the player team, plus one opponent. Each step is
 * entered through SetupStep, which sets the info box, glows and selection indicators and the
 * isTutorialPause flag. JumpToNextTutorialStep picks the step that follows the current one. Update
 * and UpdateCyclists call it on timers or position checks; any other step stays put until some
 * other caller invokes it. The last step fades to black and calls StageFinished, which saves
 * progress and quits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Handles the gameplay for Stage 2 (regular) Tutorial.
/// </summary>
public class GameplayControllerHandlerTutorial2 : GameplayControllerHandlerGeneric
{
	public enum Tutorial2Steps
	{
		WELCOME_MESSAGE,
		WAITING_TO_OPEN_ACTION_WHEEL_TO_ATTACK,
		WAITING_TO_CHOSE_ATTACK_ACTION,
		RIDING_ATTACKING,
		REACHING_TEAMMATE,
		WAITING_TO_OPEN_ACTION_WHEEL_TO_TEAM_ATTACK,
		WAITING_TO_CHOSE_TEAM_ATTACK_ACTION,
		RIDING_TEAM_ATTACKING,
		WAITING_TO_OPEN_ACTION_WHEEL_TO_SLOW_PACE,
		WAITING_TO_CHOSE_SLOW_PACE_ACTION,
		RIDING_SLOW_PACE,
		WAITING_TO_OPEN_ACTION_WHEEL_TO_SPRINT,
		WAITING_TO_CHOSE_SPRINT_ACTION,
		QTE_1,
		QTE_WAITING_FOR_1_TAP,
		QTE_2,
		QTE_WAITING_FOR_2_TAP,
		QTE_3,
		QTE_WAITING_FOR_3_TAP,
		QTE_4,
		QTE_WAITING_FOR_4_TAP,
		QTE_NORMAL,
		MESSAGE_TEASE_NEXT_TUTORIAL,
		RIDING_OFF,
		FADE_OUT,
		AVOID_BARRIERS, RIGHT_COLLTOUR, GEL_TAKE, // steps of an earlier version of the tutorial, never reached
		NONE = 1000
	}
	/// <summary>
	/// Current step. It starts at NONE, which Update leaves after the first five-second countdown
	/// of stepGenericTimer.
	/// </summary>
	public Tutorial2Steps Step = Tutorial2Steps.NONE;

	public Cyclist MainCyclist;
	public Cyclist TeammateCyclist;
	public Cyclist OponnentCyclist;

	/// <summary>
	/// Countdown in seconds that Update decreases. When it crosses zero, it advances only from NONE
	/// or RIDING_SLOW_PACE; at any other step it just expires. RIDING_SLOW_PACE resets it to 5.
	/// </summary>
	float stepGenericTimer = 5f;
	/// <summary>
	/// Seconds left in the fade; -1 until FADE_OUT sets it to 3.
	/// </summary>
	float fadeOutTimer = -1f;

	/// <summary>
	/// When true, cyclists are not updated, their animations are paused and EndTime stops
	/// accumulating.
	/// </summary>
	bool isTutorialPause = false;

	/// <summary>
	/// Cleared at the end of every SetupStep, so only a tap made while a QTE_n step is current lets
	/// JumpToNextTutorialStep skip that step's waiting step.
	/// </summary>
	public bool QTEButtonTappedEarly = false;


	public GameplayControllerHandlerTutorial2(GameplayController proxy) : base(proxy)
	{
	}

	public override void Start()
	{
		// Base start runs first; the gate lists it leaves are emptied below.
		base.Start();
		SetStartPositionOfCyclists();
		StartingProgress = 0.9f;

		// Each rider gets 10000 virtual energy, the level that RIDING_TEAM_ATTACKING later drains
		// toward 7500.
		MainCyclist.VirtualEnergy = 10000f;
		TeammateCyclist.VirtualEnergy = 10000f;
		OponnentCyclist.VirtualEnergy = 10000f;

		// Each gate's GameObject is destroyed before the lists are cleared, so no list keeps a
		// reference to a destroyed gate.
		foreach (Gate gate in Adapter.Map.Gates)
		{
			MonoBehaviour.Destroy(gate.gameObject);
		}
		Adapter.Map.Gates.Clear();
		Adapter.Map.PolkaGates.Clear();
		Adapter.Map.GreenGates.Clear();
		Adapter.Map.LastGateData = null;

		Adapter.Map.FinishingLine = null;

		StartingProgress = 1f;
	}


	public override void Update()
    {
		// Simulation work runs only when not paused, but the step countdown below runs every frame
		// regardless.
		if (!IsPaused())
        {
            // Lists are kept sorted by descending local x, so index 0 is the rider furthest ahead.
            Adapter.Cyclists = Adapter.Cyclists.OrderByDescending(c => c.transform.localPosition.x).ToList();
            Adapter.PlayerCyclists = Adapter.PlayerCyclists.OrderByDescending(c => c.transform.localPosition.x).ToList();

            foreach (Group group in GameplayController.Instance.Groups)
            {
                group.UpdateLaneInfo();
            }
            UpdateCyclists();
            UpdateSounds();

            // EndTime grows by frame time scaled by the fast-forward speed, and is frozen during
            // tutorial pauses.
            Adapter.EndTime += (isTutorialPause == true) ? 0f : Time.deltaTime * Adapter.GetFastForwardingSpeed();
        }

        if (stepGenericTimer > 0f)
		{
			stepGenericTimer -= Time.deltaTime;
			if (stepGenericTimer <= 0f)
			{
				if (Step == Tutorial2Steps.NONE || Step == Tutorial2Steps.RIDING_SLOW_PACE)
				{
					JumpToNextTutorialStep();
				}
			}
		}
	}


	/// <summary>
	/// Maps each step to its successor. FADE_OUT and the enum values listed after it have no case,
	/// so calls made there change nothing. Every QTE_n step goes to its waiting step, unless
	/// QTEButtonTappedEarly is set; then it skips straight to the next QTE step. For example, QTE_2
	/// with an early tap goes to QTE_3 and bypasses QTE_WAITING_FOR_2_TAP.
	/// </summary>
	public void JumpToNextTutorialStep()
	{
		switch (Step)
		{
			case Tutorial2Steps.NONE:						SetupStep(Tutorial2Steps.WELCOME_MESSAGE); break;
			case Tutorial2Steps.WELCOME_MESSAGE:			SetupStep(Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_ATTACK); break;
			case Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_ATTACK:		SetupStep(Tutorial2Steps.WAITING_TO_CHOSE_ATTACK_ACTION); break;
			case Tutorial2Steps.WAITING_TO_CHOSE_ATTACK_ACTION:	SetupStep(Tutorial2Steps.RIDING_ATTACKING); break;
			case Tutorial2Steps.RIDING_ATTACKING:			SetupStep(Tutorial2Steps.REACHING_TEAMMATE); break;
			case Tutorial2Steps.REACHING_TEAMMATE:			SetupStep(Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_TEAM_ATTACK); break;
			case Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_TEAM_ATTACK:SetupStep(Tutorial2Steps.WAITING_TO_CHOSE_TEAM_ATTACK_ACTION); break;
			case Tutorial2Steps.WAITING_TO_CHOSE_TEAM_ATTACK_ACTION:SetupStep(Tutorial2Steps.RIDING_TEAM_ATTACKING); break;
			case Tutorial2Steps.RIDING_TEAM_ATTACKING:		SetupStep(Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SLOW_PACE); break;
			case Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SLOW_PACE:	SetupStep(Tutorial2Steps.WAITING_TO_CHOSE_SLOW_PACE_ACTION); break;
			case Tutorial2Steps.WAITING_TO_CHOSE_SLOW_PACE_ACTION:SetupStep(Tutorial2Steps.RIDING_SLOW_PACE); break;
			case Tutorial2Steps.RIDING_SLOW_PACE:			SetupStep(Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SPRINT); break;
			case Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SPRINT:		SetupStep(Tutorial2Steps.WAITING_TO_CHOSE_SPRINT_ACTION); break;
			case Tutorial2Steps.WAITING_TO_CHOSE_SPRINT_ACTION:	SetupStep(Tutorial2Steps.QTE_1); break;
			case Tutorial2Steps.QTE_1:
				if (!QTEButtonTappedEarly)
					SetupStep(Tutorial2Steps.QTE_WAITING_FOR_1_TAP);
				else
					SetupStep(Tutorial2Steps.QTE_2);
				break;
			case Tutorial2Steps.QTE_WAITING_FOR_1_TAP:		SetupStep(Tutorial2Steps.QTE_2); break;
			case Tutorial2Steps.QTE_2:
				if (!QTEButtonTappedEarly)
					SetupStep(Tutorial2Steps.QTE_WAITING_FOR_2_TAP);
				else
					SetupStep(Tutorial2Steps.QTE_3);
				break;
			case Tutorial2Steps.QTE_WAITING_FOR_2_TAP:		SetupStep(Tutorial2Steps.QTE_3); break;
			case Tutorial2Steps.QTE_3:
				if (!QTEButtonTappedEarly)
					SetupStep(Tutorial2Steps.QTE_WAITING_FOR_3_TAP);
				else
					SetupStep(Tutorial2Steps.QTE_4);
			break;
			case Tutorial2Steps.QTE_WAITING_FOR_3_TAP:		SetupStep(Tutorial2Steps.QTE_4); break;
			case Tutorial2Steps.QTE_4:
				if (!QTEButtonTappedEarly)
					SetupStep(Tutorial2Steps.QTE_WAITING_FOR_4_TAP);
				else
					SetupStep(Tutorial2Steps.QTE_NORMAL);
				break;
			case Tutorial2Steps.QTE_WAITING_FOR_4_TAP:		SetupStep(Tutorial2Steps.QTE_NORMAL); break;
			case Tutorial2Steps.QTE_NORMAL:					SetupStep(Tutorial2Steps.MESSAGE_TEASE_NEXT_TUTORIAL); break;
			case Tutorial2Steps.MESSAGE_TEASE_NEXT_TUTORIAL:SetupStep(Tutorial2Steps.RIDING_OFF); break;
			case Tutorial2Steps.RIDING_OFF:					SetupStep(Tutorial2Steps.FADE_OUT); break;
		}
	}


	/// <summary>
	/// Enters a step: clears all glows, stores the step, then applies that step's UI and rider
	/// changes. Each case sets isTutorialPause. Steps waiting for player input pause the riders,
	/// and riding steps let them move.
	/// </summary>
	void SetupStep(Tutorial2Steps step)
	{
		// Done before the switch so that only the glow lit by the new step's case remains on.
		DisableAllGlowing();
		Step = step;

		switch (step)
		{
			case Tutorial2Steps.WELCOME_MESSAGE:
				TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_2_TEXT_1", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
				MainCyclist.SelectionIndicator.SetActive(false);
				isTutorialPause = true;
				break;
			case Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_ATTACK:
				TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_2_TEXT_2", null);
				MainCyclist.SelectionIndicator.SetActive(false);
				isTutorialPause = true;
				MainCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(true);
				break;
			case Tutorial2Steps.WAITING_TO_CHOSE_ATTACK_ACTION:
				TutorialHelper.SetInfoBoxMessage(false, null, null);
				MainCyclist.SelectionIndicator.SetActive(true);
				// The wheel is opened with ATTACK as the target action. Sprint, team attack, eat
				// and drink are hidden, and slow pace, ride along and fast pace stay visible.
				TutorialHelper.EnableActionWheel(CyclistAction.ATTACK, visibleSprint:false, visibleTeamAttack:false, visibleAttack:true, visibleEat:false, visibleDrink:false, visibleSlowPace:true, visibleRideAlong:true, visibleFastPace:true);
				isTutorialPause = true;
				GameplayUI.Instance.ActionWheelUI.AttackButtonGlow.gameObject.SetActive(true);
				break;
			case Tutorial2Steps.RIDING_ATTACKING:
				TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_2_TEXT_3", null);
				MainCyclist.SelectionIndicator.SetActive(false);
				isTutorialPause = false;

				// The teammate is placed a helper-given distance ahead of the main rider.
				// UpdateCyclists then moves the main rider until it passes the teammate in x.
				TeammateCyclist.Position = MainCyclist.Position + TutorialHelper.GetCloseAlmostOnScreenPosition();
				TeammateCyclist.RoadLane = 15;
				break;
			case Tutorial2Steps.REACHING_TEAMMATE:
				TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_2_TEXT_4", "ID_TUTORIAL_INFO_BOX_BUTTON_NEXT");
				MainCyclist.SelectionIndicator.SetActive(false);
				// The main rider is switched to ride-along before the team-attack part begins.
				MainCyclist.State = new CyclistRideAlongState();
				isTutorialPause = true;
				break;
			case Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_TEAM_ATTACK:
				TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_2_TEXT_5", null);
				MainCyclist.SelectionIndicator.SetActive(false);
				isTutorialPause = true;
				MainCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(true);
				break;
			case Tutorial2Steps.WAITING_TO_CHOSE_TEAM_ATTACK_ACTION:
				TutorialHelper.SetInfoBoxMessage(false, null, null);
				MainCyclist.SelectionIndicator.SetActive(true);
				TutorialHelper.EnableActionWheel(CyclistAction.TEAM_ATTACK, visibleSprint:false, visibleTeamAttack:true, visibleAttack:true, visibleEat:false, visibleDrink:false, visibleSlowPace:true, visibleRideAlong:true, visibleFastPace:true);
				isTutorialPause = true;
				GameplayUI.Instance.ActionWheelUI.TeamAttackButtonGlow.gameObject.SetActive(true);
				break;
			case Tutorial2Steps.RIDING_TEAM_ATTACKING:
				TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_2_TEXT_6", null);
				MainCyclist.SelectionIndicator.SetActive(false);
				isTutorialPause = false;

				// The opponent is placed ahead so the teammate has someone to overtake. Passing it
				// in x ends RIDING_TEAM_ATTACKING.
				OponnentCyclist.Position = MainCyclist.Position + TutorialHelper.GetCloseAlmostOnScreenPosition();
				OponnentCyclist.RoadLane = 15;

				break;
			case Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SLOW_PACE:
				// Heartbeat is set to 110 so the slow-pace step has something to bring down.
				MainCyclist.Heartbeat = 110f;
				TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_2_TEXT_7", null);
				MainCyclist.SelectionIndicator.SetActive(false);
				isTutorialPause = true;
				MainCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(true);
				break;
			case Tutorial2Steps.WAITING_TO_CHOSE_SLOW_PACE_ACTION:
				TutorialHelper.SetInfoBoxMessage(false, null, null);
				MainCyclist.SelectionIndicator.SetActive(true);
				TutorialHelper.EnableActionWheel(CyclistAction.SLOW_PACE, visibleSprint:false, visibleTeamAttack:true, visibleAttack:true, visibleEat:false, visibleDrink:false, visibleSlowPace:true, visibleRideAlong:true, visibleFastPace:true);
				isTutorialPause = true;
				GameplayUI.Instance.ActionWheelUI.SlowPaceButtonGlow.gameObject.SetActive(true);
				break;
			case Tutorial2Steps.RIDING_SLOW_PACE:
				TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_2_TEXT_8", null);
				MainCyclist.SelectionIndicator.SetActive(false);
				isTutorialPause = false;
				// Restarts the countdown, so this step advances after 5 seconds without input. At
				// 15 per second, heartbeat falls from 110 to its floor of 60 in about 3.3 seconds
				// of that time.
				stepGenericTimer = 5f;
				break;
			case Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SPRINT:
				// From here the sprint lessons target the teammate, whose box is selected and
				// glowing instead of the main rider's.
				MainCyclist.Heartbeat = 60f;
				TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_2_TEXT_9", null);
				MainCyclist.SelectionIndicator.SetActive(false);
				TeammateCyclist.SelectionIndicator.SetActive(false);
				TeammateCyclist.CyclistBoxUI.Select(true);
				isTutorialPause = true;
				TeammateCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(true);
				break;
			case Tutorial2Steps.WAITING_TO_CHOSE_SPRINT_ACTION:
				TutorialHelper.SetInfoBoxMessage(false, null, null);
				MainCyclist.SelectionIndicator.SetActive(false);
				TeammateCyclist.SelectionIndicator.SetActive(true);
				TutorialHelper.EnableActionWheel(CyclistAction.SPRINT, visibleSprint:true, visibleTeamAttack:true, visibleAttack:true, visibleEat:false, visibleDrink:false, visibleSlowPace:true, visibleRideAlong:true, visibleFastPace:true);
				isTutorialPause = true;
				GameplayUI.Instance.ActionWheelUI.SprintButtonGlow.gameObject.SetActive(true);
				break;
			case Tutorial2Steps.QTE_1:
				TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_2_TEXT_10", null);
				TeammateCyclist.SelectionIndicator.SetActive(false);
				isTutorialPause = false;
				break;
			case Tutorial2Steps.QTE_WAITING_FOR_1_TAP:
				isTutorialPause = true;
				GameplayUI.Instance.QTEUI.RightButtonGlow.gameObject.SetActive(true);
				break;
			case Tutorial2Steps.QTE_2:
				isTutorialPause = false;
				break;
			case Tutorial2Steps.QTE_WAITING_FOR_2_TAP:
				GameplayUI.Instance.QTEUI.LeftButtonGlow.gameObject.SetActive(true);
				isTutorialPause = true;
				break;
			case Tutorial2Steps.QTE_3:
				// The teammate's heartbeat is raised to 120 before the second pair of QTE taps.
				TeammateCyclist.Heartbeat = 120f;
				TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_2_TEXT_11", null);
				TeammateCyclist.SelectionIndicator.SetActive(false);
				isTutorialPause = false;
				break;
			case Tutorial2Steps.QTE_WAITING_FOR_3_TAP:
				GameplayUI.Instance.QTEUI.RightButtonGlow.gameObject.SetActive(true);
				isTutorialPause = true;
				break;
			case Tutorial2Steps.QTE_4:
				isTutorialPause = false;
				break;
			case Tutorial2Steps.QTE_WAITING_FOR_4_TAP:
				GameplayUI.Instance.QTEUI.LeftButtonGlow.gameObject.SetActive(true);
				isTutorialPause = true;
				break;
			case Tutorial2Steps.QTE_NORMAL:
				isTutorialPause = false;
				break;
			case Tutorial2Steps.MESSAGE_TEASE_NEXT_TUTORIAL:
				// Pushes the QTE UI far up out of view without deactivating its GameObject.
				GameplayUI.Instance.QTEUI.gameObject.transform.localPosition = new Vector3(0f, 99999f, 0f);
				TutorialHelper.SetInfoBoxMessage(true, "ID_TUTORIAL_2_TEXT_12", "ID_TUTORIAL_INFO_BOX_BUTTON_FINISH");
				TeammateCyclist.SelectionIndicator.SetActive(false);
				isTutorialPause = true;
				break;
			case Tutorial2Steps.RIDING_OFF:
				TutorialHelper.SetInfoBoxMessage(false, null, null);
				TeammateCyclist.SelectionIndicator.SetActive(true);
				isTutorialPause = false;
				break;
			case Tutorial2Steps.FADE_OUT:
				TutorialHelper.SetInfoBoxMessage(false, null, null);
				TeammateCyclist.SelectionIndicator.SetActive(true);
				isTutorialPause = false;
				// Starts the 3-second fade that UpdateCyclists runs down.
				fadeOutTimer = 3f;
				break;
		}
		QTEButtonTappedEarly = false;
	}


	/// <summary>
	/// Turns off every glow any step can light: both cyclist boxes, four action-wheel buttons and
	/// two QTE buttons. The teammate's box UI is null-checked here; the main rider's is not.
	/// </summary>
	void DisableAllGlowing()
	{
		MainCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(false);
		if (TeammateCyclist.CyclistBoxUI != null)
			TeammateCyclist.CyclistBoxUI.GlowOpened.gameObject.SetActive(false);
		GameplayUI.Instance.ActionWheelUI.AttackButtonGlow.gameObject.SetActive(false);
		GameplayUI.Instance.ActionWheelUI.TeamAttackButtonGlow.gameObject.SetActive(false);
		GameplayUI.Instance.ActionWheelUI.SlowPaceButtonGlow.gameObject.SetActive(false);
		GameplayUI.Instance.ActionWheelUI.SprintButtonGlow.gameObject.SetActive(false);
		GameplayUI.Instance.QTEUI.LeftButtonGlow.gameObject.SetActive(false);
		GameplayUI.Instance.QTEUI.RightButtonGlow.gameObject.SetActive(false);
	}


	#region Cyclists

	/// <summary>
	/// Builds two teams and exactly three riders, stored in the main, teammate and opponent fields
	/// that the rest of the class uses directly.
	/// </summary>
	protected override void InstantiateCyclistsAndTeams()
	{
		GameObject CyclistsHolder = new GameObject("Cyclists");

		Team team = new Team(Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam);
		Adapter.Teams.Add(team);

		// The main rider is the player team's leader.
		CyclistData cyclistData = team.data.Cyclists.Find(c => c.IsLeader());
		MainCyclist = CreateCyclistObject(cyclistData, CyclistsHolder, (int)startPositionOrder.LEADER, cyclistData.TeamData.IsPlayerTeam);
		team.AddCyclist(MainCyclist);
		
		
		// Find returns null when nothing matches, so a non-leader sprinter is preferred, with any
		// non-leader as the fallback.
		cyclistData = team.data.Cyclists.Find(c => !c.IsLeader() && c.StaticData.Type == CyclistType.SPRINTER) ?? team.data.Cyclists.Find(c => !c.IsLeader());
		TeammateCyclist = CreateCyclistObject(cyclistData, CyclistsHolder, (int)startPositionOrder.DOMESTIQUE_1, cyclistData.TeamData.IsPlayerTeam);
		team.AddCyclist(TeammateCyclist);


		// The opponent is the first rider of the first tour team that is not the player's.
		team = new Team(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourTeams.Find(t => !t.IsPlayerTeam));
		Adapter.Teams.Add(team);

		cyclistData = team.data.Cyclists[0];
		OponnentCyclist = CreateCyclistObject(cyclistData, CyclistsHolder, (int)startPositionOrder.DOMESTIQUE_2, cyclistData.TeamData.IsPlayerTeam);
		team.AddCyclist(OponnentCyclist);
	}

	protected override void SetStartPositionOfCyclists()
	{
		MainCyclist.SetStartPosition();
		TeammateCyclist.SetStartPosition();
		OponnentCyclist.SetStartPosition();

		// The main rider starts at the origin and both others start a far-away offset from it.
		// Later steps bring them close one at a time.
		MainCyclist.Position = new Vector2(0f, 0f);
		TeammateCyclist.Position = MainCyclist.Position + TutorialHelper.GetFarAwayPosition();
		OponnentCyclist.Position = MainCyclist.Position + TutorialHelper.GetFarAwayPosition();
	}


	/// <summary>
	/// Only the three tutorial riders are searched; tryFindInactives is ignored, and an unmatched
	/// id returns null.
	/// </summary>
	public override Cyclist GetCyclistById(int id, bool tryFindInactives = false)
	{
		if (id == MainCyclist.AssignedId)
			return MainCyclist;
		if (id == TeammateCyclist.AssignedId)
			return TeammateCyclist;
		if (id == OponnentCyclist.AssignedId)
			return OponnentCyclist;
		return null;
	}

	/// <summary>
	/// Compares the given data with each rider's data using ==, and returns null when none matches.
	/// </summary>
	public override Cyclist GetCyclistByData(CyclistData data)
	{
		if (data == MainCyclist.data)
			return MainCyclist;
		if (data == TeammateCyclist.data)
			return TeammateCyclist;
		if (data == OponnentCyclist.data)
			return OponnentCyclist;
		return null;
	}

	/// <summary>
	/// Runs every unpaused frame. It advances riders only outside tutorial pauses, but re-applies
	/// animation, lane and Finished settings every frame. It then runs the position or timer check
	/// for the current riding step, which may call JumpToNextTutorialStep.
	/// </summary>
	protected override void UpdateCyclists()
	{
		if (isTutorialPause == false)
		{
			MainCyclist.UpdateCyclist();
			TeammateCyclist.UpdateCyclist();
			OponnentCyclist.UpdateCyclist();
		}

		MainCyclist.ShowAnimations(true);
		TeammateCyclist.ShowAnimations(true);
		OponnentCyclist.ShowAnimations(true);

		MainCyclist.PauseAnimation(isTutorialPause);
		TeammateCyclist.PauseAnimation(isTutorialPause);
		OponnentCyclist.PauseAnimation(isTutorialPause);

		// Cleared every frame so no rider is ever marked as finished during the tutorial.
		MainCyclist.Finished = false;
		TeammateCyclist.Finished = false;
		OponnentCyclist.Finished = false;


		// Lanes are forced each frame: main in 8, opponent in 10, teammate in 6. During
		// RIDING_TEAM_ATTACKING the teammate shares lane 8 with the main rider.
		int tutorialLane = 8;
		MainCyclist.RoadLane = tutorialLane;
		TeammateCyclist.RoadLane = Step == Tutorial2Steps.RIDING_TEAM_ATTACKING ? tutorialLane : tutorialLane-2;
		OponnentCyclist.RoadLane = tutorialLane+2;

		if (Step == Tutorial2Steps.RIDING_ATTACKING)
		{
			// On top of its normal update, the main rider gains a quarter of its slope velocity
			// times frame time, so it closes on the teammate faster.
			MainCyclist.Position = MainCyclist.Position + MainCyclist.VelocitySlopesInfluence / 4 * Time.deltaTime;
			TeammateCyclist.Trail.gameObject.SetActive(true);
			// Green trail colour with full opacity, given as RGB components out of 255.
			TeammateCyclist.Trail.color = new Color(27f/255f, 180f/255f, 51f/255f, 1f);
			if (MainCyclist.Position.x > TeammateCyclist.Position.x)
			{
				JumpToNextTutorialStep();
			}

			// Re-applied every frame, so the opponent stays far away until RIDING_TEAM_ATTACKING
			// places it.
			OponnentCyclist.Position = MainCyclist.Position + TutorialHelper.GetFarAwayPosition();
		}
		else if (Step == Tutorial2Steps.RIDING_TEAM_ATTACKING)
		{
			// Heartbeat climbs 15 per second up to 110, and energy drains 250 per second down to
			// 7500. Starting from 10000, energy hits the floor after 10 seconds.
			MainCyclist.Heartbeat = Mathf.Min(110f, MainCyclist.Heartbeat + 15f*Time.deltaTime);
			MainCyclist.VirtualEnergy = Mathf.Max(7500f, MainCyclist.VirtualEnergy - 250f*Time.deltaTime);
			if (TeammateCyclist.Position.x > OponnentCyclist.Position.x)
			{
				JumpToNextTutorialStep();
			}
		}
		else if (Step == Tutorial2Steps.RIDING_SLOW_PACE)
		{
			MainCyclist.Heartbeat = Mathf.Max(60f, MainCyclist.Heartbeat - 15f*Time.deltaTime);
		}
		else if (Step == Tutorial2Steps.QTE_NORMAL)
		{
			// Ends the QTE part when the teammate is within the last 10 tiles. On a 200-tile map,
			// that means once its tile exceeds 190.
			if (TeammateCyclist.GetCurrentTile() > Adapter.Map.LengthInTiles - 10)
			{
				JumpToNextTutorialStep();
			}
		}
		else if (Step == Tutorial2Steps.RIDING_OFF)
		{
			// The teammate must reach the map's full length in scene units before the fade starts.
			if (TeammateCyclist.Position.x >= Adapter.Map.LengthInSceneValue)
			{
				JumpToNextTutorialStep();
			}
		}
		else if (Step == Tutorial2Steps.FADE_OUT)
		{
			if (fadeOutTimer > 0f)
			{
				GameplayUI.Instance.BlackFade.gameObject.SetActive(true);
				// Alpha rises linearly as the timer runs down. With 1.5 seconds left it is 0.5,
				// and it reaches about 1 when the timer hits zero.
				GameplayUI.Instance.BlackFade.alpha = 1f - fadeOutTimer / 3f;
				fadeOutTimer -= Time.deltaTime;
				if (fadeOutTimer <= 0f)
				{
					// StageFinished contains no yield, so calling it runs its body at once. Once
					// fadeOutTimer drops to zero or below, this block stops running, so the call
					// happens once.
					StageFinished();
				}
			}
		}

		// Unless it is in ride-along, the opponent is reset to its default state every frame.
		if (OponnentCyclist.State is CyclistRideAlongState == false)
			OponnentCyclist.State = CyclistState.GetDefaultState(OponnentCyclist);
	}

	#endregion Cyclists


	#region Handling parts

	protected override void SetSceneToLoadAfterStageFinished()
	{
		// After the tutorial, the game returns to the Tour scene with its StageScreen subscreen.
		Globals.SUBSCREEN_TO_LOAD = "StageScreen";
		Globals.SCENE_TO_LOAD = "Tour";
	}

	/// <summary>
	/// Logic after stage ended.
	/// </summary>
	protected override IEnumerator StageFinished()
	{
		// Progress advances only when this stage's id is exactly one above the stored tutorial id.
		// For example, stored id 1 and stage id 2 gives 2. Replaying an earlier tutorial leaves
		// the stored id unchanged.
		if (Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId == Adapter.Map.EtapeData.StaticData.EtapeId - 1)
		{
			Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId++;
		}
		// Both player data and single-player data are saved before Quit.
		Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
		Singleton<GameDataManager>.Instance.SingleplayerStateData.SaveDynamicData();

		Quit();

		return null;
	}

	/// <summary>
	/// These generic per-frame and end-of-stage handlers have no work in this tutorial, so they are
	/// left empty.
	/// </summary>
	protected override void UpdateMessages() { }
	protected override void UpdateGroups() { }
	protected override void UpdateShownCyclistNames() { }
	protected override void UpdateVirtualYellowRanking(bool force) { }
	protected override void HandlingTourObjectives() { }
	protected override void HandlingChallenges() { }
	protected override void HandlingEnergyAtStateEnd() { }
	protected override void HandlingCyclistJerseys() { }

	#endregion
}
