/*
 * Moves a cyclist toward a requested GroupPositioning within its group. On entry, and then every 2
 * seconds of accumulated time, it uses FAST_PACE when behind the target and RIDE_ALONG when ahead.
 * It returns to the default state once the position matches.
 */
using UnityEngine;

public class CyclistRepositionInPelotonState : CyclistState
{
	private static float ACTION_UPDATE_INTERVAL = 2.0f;
	private float UpdateTimer;
	private GroupPositioning desiredPosition;

	public CyclistRepositionInPelotonState(GroupPositioning p)
	{
		desiredPosition = p;
	}

	#region CyclistState Implementation
	/// <summary>
	/// Any position that is not behind the target, including already being there, is checked
	/// against RIDE_ALONG.
	/// </summary>
	public override bool IsStatePossible(Cyclist cyclistReference)
	{
		GroupPositioning position = cyclistReference.GetGroupPositioning();

		// cyclist is behind
		if (position < desiredPosition) {
			return CyclistState.IsActionPossible(cyclistReference, CyclistActionType.FAST_PACE);
		}

		return CyclistState.IsActionPossible(cyclistReference, CyclistActionType.RIDE_ALONG);
	}

	public override void OnEnterState(Cyclist cyclistReference)
	{
		Cyclist = cyclistReference;
		UpdateTimer = ACTION_UPDATE_INTERVAL;

		ChooseAction();
	}

	/// <summary>
	/// The requested action is ignored; this state picks its own action from the cyclist's
	/// position.
	/// </summary>
	public override void OnEnterState(Cyclist cyclistReference, CyclistActionType action)
	{
		OnEnterState(cyclistReference);
	}

	public override void UpdateState()
	{
		base.UpdateState();
		UpdateTimer -= Cyclist.TimeAccumulator;
		if (UpdateTimer <= 0)
		{
			// Adding the interval rather than resetting it keeps the cadence steady: a timer at
			// -0.3 becomes 1.7.
			UpdateTimer += ACTION_UPDATE_INTERVAL;

			ChooseAction();
		}
	}

	private void ChooseAction()
	{
		GroupPositioning position = Cyclist.GetGroupPositioning();

	
		if (position == desiredPosition) {
			if (Globals.AI_DEBUG) {
				Singleton<AIDebugManager>.Instance.AddMessage(this.Cyclist.AssignedId, "Command Finished");
			}
			// Replacing Cyclist.State from inside this state ends the reposition command.
			Cyclist.State = CyclistState.GetDefaultState(Cyclist);
		} else if (position < desiredPosition) {
			Action = CyclistActionType.FAST_PACE;
		} else {
			Action = CyclistActionType.RIDE_ALONG;
		}
	}

	public override void Callback(CallbackType type, object param)
	{
	}

	public override void OnExitState()
	{
	}
    /// <summary>
    /// The cyclist counts as preparing to attack only while heading for FRONT or AHEAD.
    /// </summary>
    public override bool IsPreparingToAttack()
    {
        return ((desiredPosition == GroupPositioning.FRONT) || (desiredPosition == GroupPositioning.AHEAD));
    }
    #endregion
}
