using UnityEngine;

/// <summary>
/// One action a cyclist can run. Tracks the remaining run time and the cooldown, and caches the two
/// possibility checks so they are re-evaluated at most once per second of game time.
/// </summary>
public class CyclistAction
{
	public const int SPRINT = 1, TEAM_ATTACK = 2, ATTACK = 3, SLOW_PACE = 6; // the action wheel's ids (TutorialHelper.EnableActionWheel)
	public Cyclist Cyclist;
	private bool isNPCCyclist;

	public CyclistActionType Action;

	private float actionLimitsUpdateTimer = 0.0f;
	private float actionTimer;		// the amount of time left remaining on the action
	private float actionCooldownTimer;	// the amount of time currently left on the cooldown timer

	private bool IsPossibleCache = true;
	private bool IsStillPossibleCache = true;
	/// <summary>
	/// Random start values spread the first re-evaluation over 0–2 s, so cyclists created together
	/// don't all recompute on the same frame.
	/// </summary>
	private float IsPossibleCacheTimer = Random.Range(0.0f, 2.0f);
	private float IsStillPossibleCacheTimer = Random.Range(0.0f, 2.0f);


	public float CurrentActionTime = 1.0f;		// caching these values is important because the user could
	public float CurrentActionCooldownTime = 1.0f;	// switch choices while the action is still happening


	public CyclistAction(CyclistActionType action, Cyclist cyclist)
	{
		Action = action;
		actionTimer = 0;
		actionCooldownTimer = 0;
		Cyclist = cyclist;
		isNPCCyclist = (Cyclist != null && Cyclist is CyclistNPC);
	}

	public float ActionTime {
		get {
			return actionTimer;
		}
	}

	public float CooldownTime {
		get {
			return actionCooldownTimer;
		}
	}

	public float ActionTimePercentage {
		// Update never clamps actionTimer, so this keeps falling below 0 after the action ends.
		get { return actionTimer / CurrentActionTime; }
	}

	public float ActionCooldownTimePercentage {
		get { return actionCooldownTimer / CurrentActionCooldownTime; }
	}

	public void Update()
	{
		// All timers run in game time. At fast-forward speed 4, one real second removes 4 s from
		// each timer.
		float timeDelta = Time.deltaTime * GameplayController.Instance.GetFastForwardingSpeed();

		actionTimer -= timeDelta;
		actionCooldownTimer -= timeDelta;

		actionLimitsUpdateTimer -= timeDelta;
		IsPossibleCacheTimer -= timeDelta;
		IsStillPossibleCacheTimer -= timeDelta;

		// Limits are checked once per second, not every frame. A sprint is also ended as soon as
		// the road under the cyclist is HARD_ASC.
		if (actionLimitsUpdateTimer <= 0.0f)
		{
			// check if the player is still allowed to keep this action, otherwise end it right away
			if (!IsStillPossible()) {
				EndAction();
			}
			if (Action == CyclistActionType.SPRINT && Cyclist.GetCurrentRoadType() == MapRoadType.HARD_ASC) {
				EndAction();
			}

			actionLimitsUpdateTimer = 1.0f;
		}
	}

	public void StartAction()
	{
		// start the Action and cooldown timers for this Action
		actionTimer = Singleton<GameDataManager>.Instance.ActionStaticDataArray[(int)Action].GetActionTime(Cyclist.GetCurrentAverageRoadType(), Cyclist);
		// The cooldown also starts here, together with the run time, not when the action ends.
		SetupCooldownTimer();

		if (GameplayController.Instance.IsTutorial && GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial2 && Action == CyclistActionType.ATTACK)
			actionTimer = 5.0f;

		// cache the current action and cooldown times
		CurrentActionTime = actionTimer;
		CurrentActionCooldownTime = actionCooldownTimer;
	}

	/// <summary>
	/// A positive cooldownTime is used as given, with no run time or team attack extra added. The
	/// default of -1 reads the cooldown from static data.
	/// </summary>
	private void SetupCooldownTimer(float cooldownTime = -1) {
		if (cooldownTime > 0) {
			actionCooldownTimer = cooldownTime;
		} else {
			actionCooldownTimer = Singleton<GameDataManager>.Instance.ActionStaticDataArray[(int)Action].GetActionCooldownTime(Cyclist.GetCurrentAverageRoadType(), Cyclist);

			// For the other actions the cooldown counts from the action start, so the run time is
			// added. An 8 s run with a 10 s cooldown gives 18 s.
			if (Action != CyclistActionType.SLOW_PACE
				&& Action != CyclistActionType.RIDE_ALONG
				&& Action != CyclistActionType.FAST_PACE
				&& Action != CyclistActionType.TEAM_ATTACK_SUPPORT)
			{
				// make the action cooldown be valid until the action timer finishes
				actionCooldownTimer += Singleton<GameDataManager>.Instance.ActionStaticDataArray[(int)Action].GetActionTime(Cyclist.GetCurrentAverageRoadType(), Cyclist);
			}

			if (Action == CyclistActionType.TEAM_ATTACK) {
				// Each counted team attack adds 5 s. A TeamAttackCounter of 2 adds 10 s.
				actionCooldownTimer += 5 * Cyclist.TeamAttackCounter;
			}
		}
	}

	/// <summary>
	/// Restarts only the cooldown. The run timer and the cached times are left as they are.
	/// </summary>
	public void CorrelatedActionStarted(float cooldownTime = -1) {
		SetupCooldownTimer(cooldownTime);
	}

	public void EndAction()
	{
		actionTimer = 0.0f;
	}

	public bool IsFinished()
	{
		// Also true before StartAction, because actionTimer starts at 0.
		if (actionTimer <= 0.0f)
			return true;

		return false;
	}

	public bool IsPossible()
	{
		// Between refreshes the cached result is returned, even if the cooldown has ended in the
		// meantime.
		if (IsPossibleCacheTimer <= 0) {
			IsPossibleCacheTimer = 1.0f;

			GameplayController gameplayController = GameplayController.Instance;

			CyclistStaticActionData actionData = Singleton<GameDataManager>.Instance.ActionStaticDataArray[(int)Action];
			bool reachedCooldown = actionCooldownTimer > 0.0f;
			bool reachedMaxHeartbeat = (actionData.GetMaximumHeartbeat() <= Cyclist.Heartbeat);
			// The gate check applies only to NPCs on offensive or fast pace actions.
			bool badGateAhead = (IsOffensive(Action) || Action == CyclistActionType.FAST_PACE) && Cyclist is CyclistNPC && GameplayController.Instance.Map.HasInvalidGateAhead((CyclistNPC)Cyclist);

			if (Globals.AI_DEBUG) {
				if (IsOffensive(Action) || Action == CyclistActionType.FAST_PACE) {
					if (!Cyclist.data.TeamData.IsPlayerTeam) {
						if (reachedCooldown) {
							Singleton<AIDebugManager>.Instance.AddMessage(Cyclist.AssignedId, "Cannot Perform => Cooldown Timer");
						} else if (reachedMaxHeartbeat) {
							Singleton<AIDebugManager>.Instance.AddMessage(Cyclist.AssignedId, "Cannot Perform => High Heartbeat");
						} else if (badGateAhead) {
							Singleton<AIDebugManager>.Instance.AddMessage(Cyclist.AssignedId, "Cannot Perform => Bad Gate Ahead");
						}
					}
				}
			}

			// check if this action is valid, either for cooldown or max heartbeat
			// also check the Action timer to be sure you can start a new Action once the
			// current Action ends (because the cooldown time sometimes is much longer
			// than the Action timer)
			if ((actionTimer <= 0.0f || !IsOffensive(Action))
				&& !reachedCooldown
				&& !reachedMaxHeartbeat
				&& !badGateAhead)
			{
				IsPossibleCache = true;
			}
			// during the tutorial, ignore cooldown/heartbeat constraints
			else if (gameplayController.IsTutorial && !(gameplayController.GetAdaptee() is GameplayControllerHandlerTutorial4))	{
				IsPossibleCache = true;
			}
			else {
				IsPossibleCache = false;
			}
		}

		return IsPossibleCache;
	}

	public bool IsStillPossible()
	{
		if (IsStillPossibleCacheTimer <= 0) {
			IsStillPossibleCacheTimer = 1.0f;
			CyclistStaticActionData actionData = Singleton<GameDataManager>.Instance.ActionStaticDataArray[(int)Action];

			// a player's sprint stays valid above the heartbeat limit until the QTE has circled twice
			if (actionData.GetMaximumHeartbeat() <= Cyclist.Heartbeat && !isNPCCyclist
				&& Action == CyclistActionType.SPRINT && (Cyclist as CyclistPlayer).QTE.FullStateCircledCounter < 2) {
				IsStillPossibleCache = true;
			} else if (actionData.GetMaximumHeartbeat() > Cyclist.Heartbeat) {
				IsStillPossibleCache = true;
			}
			// NPCs can hold their actions for longer
			else if (IsOffensive(Action) && isNPCCyclist && ActionTimePercentage > 0.5f) {
				IsStillPossibleCache = true;
			}
			else {
				// allow sprint and attack within the last 25 tiles of the stage
				if (Action == CyclistActionType.SPRINT || Action == CyclistActionType.ATTACK) {
					// On a 300-tile map this holds from tile 276 onward.
					if (Cyclist.GetCurrentTile() + 25 > GameplayController.Instance.Map.LengthInTiles) {
						IsStillPossibleCache = true;
						// Returning early keeps the final branch from overwriting this result.
						return IsStillPossibleCache;
					}
				}

				// allow sprint and attack within the 25 tiles before the first Green Gate
				if (Action == CyclistActionType.SPRINT || Action == CyclistActionType.ATTACK) {
					// With the first green gate at tile 100, tiles 76–100 qualify.
					if (GameplayController.Instance.Map.GreenGates != null && GameplayController.Instance.Map.GreenGates.Count > 0
						&& Cyclist.GetCurrentTile() + 25 > GameplayController.Instance.Map.GreenGates[0].Data.StaticData.TilePosition
						&& Cyclist.GetCurrentTile() <= GameplayController.Instance.Map.GreenGates[0].Data.StaticData.TilePosition)
					{
						IsStillPossibleCache = true;
						return IsStillPossibleCache;
					}
				}

				// during the tutorial, keep sprints and still running actions going
				if (GameplayController.Instance.IsTutorial && !(GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial4)) {
					if (Action == CyclistActionType.SPRINT) {
						IsStillPossibleCache = true;
					}
					else if (actionTimer > 0.0f) {
						IsStillPossibleCache = true;
					}
				} else {
					IsStillPossibleCache = false;
				}
			}
		}

		return IsStillPossibleCache;
	}

	/// <summary>
	/// Offensive actions can't be restarted while they run (IsPossible), and only NPCs may hold
	/// them past the heartbeat limit.
	/// </summary>
	public static bool IsOffensive(CyclistActionType action)
	{
		return (action == CyclistActionType.SPRINT || action == CyclistActionType.ATTACK || action == CyclistActionType.TEAM_ATTACK || action == CyclistActionType.TEAM_ATTACK_SUPPORT);
	}
}
