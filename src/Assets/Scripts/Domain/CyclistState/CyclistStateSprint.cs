/*
 * Sprint behaviour. In individual time trials, and under the GameplayControllerHandlerTutorial2
 * tutorial handler, the state is always allowed and the base update is skipped. Elsewhere the
 * state needs SPRINT to pass CyclistState.IsActionPossible and updates through the base state.
 */
using UnityEngine;

public class CyclistSprintState : CyclistState
{
	public CyclistSprintState()
	{
	}

	#region CyclistState Implementation
	public override bool IsStatePossible(Cyclist cyclistReference)
	{
		if (CyclistState.IsActionPossible(cyclistReference, CyclistActionType.SPRINT)
			|| (GameplayController.Instance.IsTimeTrial && !GameplayController.Instance.IsTeamTimeTrial)
			|| (GameplayController.Instance.IsTutorial && GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial2))	// tutorial bypass cooldown and min heartbeat
			return true;

		return false;
	}

	public override void OnEnterState(Cyclist cyclistReference)
	{
		base.OnEnterState(cyclistReference, CyclistActionType.SPRINT);
	}

	public override void UpdateState()
	{
		// In those two modes the empty branch skips base.UpdateState, so the base per-frame update
		// does not run there.
		if ((GameplayController.Instance.IsTimeTrial && !GameplayController.Instance.IsTeamTimeTrial) || (GameplayController.Instance.IsTutorial && GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial2)) {}
		else
		{
			base.UpdateState();
		}
	}

	public override void Callback(CallbackType type, object param)
	{
		base.Callback(type, param);
	}

	public override void OnExitState()
	{
		base.OnExitState();
	}
	#endregion
}
