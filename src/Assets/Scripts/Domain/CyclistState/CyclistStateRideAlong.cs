/*
 * Ride-along behaviour. The state is possible when RIDE_ALONG passes
 * CyclistState.IsActionPossible, and entering it hands RIDE_ALONG to the base state, which does
 * all of the updating.
 */
using UnityEngine;

public class CyclistRideAlongState : CyclistState
{
	public CyclistRideAlongState()
	{
	}

	#region CyclistState Implementation
	public override bool IsStatePossible(Cyclist cyclistReference)
	{
		if (CyclistState.IsActionPossible(cyclistReference, CyclistActionType.RIDE_ALONG))
			return true;

		return false;
	}

	public override void OnEnterState(Cyclist cyclistReference)
	{
		base.OnEnterState(cyclistReference, CyclistActionType.RIDE_ALONG);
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
