/*
 * Follower side of a team attack: while the linked leader is still in CyclistTeamAttackState, the
 * supporter reads the leader's shared acceleration and each update eases its x toward a slot
 * behind the leader. Once the leader leaves that state, or none is linked, it falls back to the
 * TEAM_ATTACK_SUPPORT default acceleration and finishes its action.
 */
using UnityEngine;

public class CyclistTeamAttackSupporterState : CyclistState {
	public Vector2 TeamAttackAcceleration {
		get {
			if (TriggeringTeamAttackTeammate != null && TriggeringTeamAttackTeammate.State is CyclistTeamAttackState)
				return (TriggeringTeamAttackTeammate.State as CyclistTeamAttackState).TeamAttackAcceleration;
			else
				return new Vector2(GameDataManager.Instance.ActionStaticDataArray[(int)CyclistActionType.TEAM_ATTACK_SUPPORT].AccelerationDefault[0], 0);
		}
	}
	
	public Cyclist TriggeringTeamAttackTeammate;
	public int SupporterNumber = 0;
	
	public CyclistTeamAttackSupporterState() { }
	
	
	public override bool IsStatePossible(Cyclist cyclistReference) {
		if (IsActionPossible(cyclistReference, CyclistActionType.TEAM_ATTACK_SUPPORT))
			return true;
		else
			return false;
	}

	public override void OnEnterState(Cyclist cyclistReference) {
		base.OnEnterState(cyclistReference, CyclistActionType.TEAM_ATTACK_SUPPORT);
	}

	public override void UpdateState() {
		if (TriggeringTeamAttackTeammate != null && TriggeringTeamAttackTeammate.State is CyclistTeamAttackState) {

			//Make sure you are in the right spot
			Vector2 spotToBe = new Vector2(Cyclist.Position.x + (TriggeringTeamAttackTeammate.Position.x - SupporterNumber * 4 - Cyclist.Position.x) * Time.deltaTime / 5, 0);

			// The target closes a fifth of the gap per second toward the point SupporterNumber*4
			// behind the leader. For example, x=100, leader at 120, number 2, dt 0.02 gives 100 +
			// (112-100)*0.02/5 = 100.048; y is forced to 0.
			Cyclist.Position = spotToBe;
		} else {
			Callback(CallbackType.ACTION_FINISHED, CyclistActionType.TEAM_ATTACK_SUPPORT);
		}
		base.UpdateState();
	}

	public override void Callback(CallbackType type, object param) {
		base.Callback(type, param);
	}

	public override void OnExitState() {
		base.OnExitState();
	}
}
