/*
 * Steers a cyclist back to the middle of the peloton. On entry, and then every 2 seconds of
 * accumulated time, it reads the cyclist's position in GameplayController's Peloton. It uses
 * FAST_PACE when the cyclist is behind the middle and SLOW_PACE when ahead, and switches to the
 * default state once the cyclist is in the middle.
 */
using UnityEngine;

public class CyclistRegroupState : CyclistState
{
	private static float ACTION_UPDATE_INTERVAL = 2.0f;
	private float UpdateTimer;

	public CyclistRegroupState()
	{
	}

	#region CyclistState Implementation
	/// <summary>
	/// Unlike ChooseAction, this check treats being in the middle as being ahead, so that case is
	/// checked against SLOW_PACE.
	/// </summary>
	public override bool IsStatePossible(Cyclist cyclistReference)
	{
		Group group = GameplayController.Instance.Peloton;
		GroupPositioning position = group.PositioningForCyclist(cyclistReference);

		// cyclist is behind
		if (position < GroupPositioning.MIDDLE) {
			return CyclistState.IsActionPossible(cyclistReference, CyclistActionType.FAST_PACE);
		}

		// cyclist is ahead
		return CyclistState.IsActionPossible(cyclistReference, CyclistActionType.SLOW_PACE);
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
			// Adding the interval rather than resetting it carries any overshoot forward, so
			// checks stay about 2 seconds apart.
			UpdateTimer += ACTION_UPDATE_INTERVAL;

			ChooseAction();
		}
	}

	private void ChooseAction()
	{
		Group group = GameplayController.Instance.Peloton;
		GroupPositioning position = group.PositioningForCyclist(Cyclist);


		if (position == GroupPositioning.MIDDLE) {
			if (Globals.AI_DEBUG) {
				Singleton<AIDebugManager>.Instance.AddMessage(this.Cyclist.AssignedId, "Command Finished");
			}
			// Assigning Cyclist.State here ends the regroup command.
			Cyclist.State = CyclistState.GetDefaultState(Cyclist);
		} else if (position < GroupPositioning.MIDDLE) {
			Action = CyclistActionType.FAST_PACE;
		} else {
			Action = CyclistActionType.SLOW_PACE;
		}
	}

	public override void Callback(CallbackType type, object param)
	{
	}

	public override void OnExitState()
	{
	}
	#endregion
}
