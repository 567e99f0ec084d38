/*
 * Attack behaviour. The state is possible when ATTACK passes CyclistState.IsActionPossible, and
 * entering it hands ATTACK to the base state, which does all of the updating.
 */
using UnityEngine;

public class CyclistAttackState : CyclistState
{
	public CyclistAttackState()
	{
	}

	#region CyclistState Implementation
	public override bool IsStatePossible(Cyclist cyclistReference)
	{
		if (CyclistState.IsActionPossible(cyclistReference, CyclistActionType.ATTACK))
			return true;

		return false;
	}

	public override void OnEnterState(Cyclist cyclistReference)
	{
		base.OnEnterState(cyclistReference, CyclistActionType.ATTACK);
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
