/*
 * Fast-pace behaviour. The state is possible when FAST_PACE passes CyclistState.IsActionPossible,
 * and entering it hands FAST_PACE to the base state, which does all of the updating.
 */
using UnityEngine;

public class CyclistFastPaceState : CyclistState
{
	public CyclistFastPaceState()
	{
	}

	#region CyclistState Implementation
	public override bool IsStatePossible(Cyclist cyclistReference)
	{
		if (CyclistState.IsActionPossible(cyclistReference, CyclistActionType.FAST_PACE))
			return true;

		return false;
	}

	public override void OnEnterState(Cyclist cyclistReference)
	{
		base.OnEnterState(cyclistReference, CyclistActionType.FAST_PACE);
	}

	public override void UpdateState()
	{
		base.UpdateState();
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
