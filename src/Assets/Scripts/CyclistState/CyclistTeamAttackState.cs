/*
 * Leader side of a team attack: entering starts the TEAM_ATTACK action, then switches each
 * eligible teammate into CyclistTeamAttackSupporterState, links it back to this leader and numbers
 * the supporters from the front. A teammate is eligible when it is in neither team-attack state,
 * is within CYCLIST_TEAM_ATTACK_RANGE in x, and its support action is possible;
 * CanLaunchTeamAttack applies the same test without changing anything. Each update drops
 * supporters that left their state, refreshes the shared acceleration they read, renumbers them
 * and ends the attack once none remain.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class CyclistTeamAttackState : CyclistState {
	
	public List<Cyclist> Supporters = new List<Cyclist>();
	/// <summary>
	/// Starts at the TEAM_ATTACK default x acceleration; UpdateState overwrites it every tick.
	/// </summary>
	public Vector2 TeamAttackAcceleration = new Vector2(GameDataManager.Instance.ActionStaticDataArray[(int)CyclistActionType.TEAM_ATTACK].AccelerationDefault[0],0);
	
	public CyclistTeamAttackState() {  }
	
	public override bool IsStatePossible(Cyclist cyclistReference) {
		if (IsActionPossible(cyclistReference, CyclistActionType.TEAM_ATTACK) && CanLaunchTeamAttack(cyclistReference))
			return true;
		else
			return false;
	}

	public override void OnEnterState(Cyclist cyclistReference) {
		base.OnEnterState(cyclistReference, CyclistActionType.TEAM_ATTACK);
		LaunchTeamAttack();
	}

	public override void UpdateState() {
		Supporters.RemoveAll(c => !(c.State is CyclistTeamAttackSupporterState));
		TeamAttackAcceleration = Cyclist.CalculateAcceleration(true);
		// Renumbering after removals keeps slots contiguous: supporters 1, 2, 3 with number 2 gone
		// become 1, 2.
		int i = 1;
		foreach (Cyclist sup in Supporters) {
			if (sup.State is CyclistTeamAttackSupporterState)
				(sup.State as CyclistTeamAttackSupporterState).SupporterNumber = i++;
		}

		// With no supporters left, the callback moves the cyclist to the default state, yet
		// base.UpdateState still runs on this object afterwards.
		if (Supporters.Count <= 0)
			Callback (CallbackType.ACTION_FINISHED, CyclistActionType.TEAM_ATTACK);
		base.UpdateState();
	}

	public override void Callback(CallbackType type, object param) {
		base.Callback(type, param);
	}

	public override void OnExitState() {
		base.OnExitState();
	}

	public static bool CanLaunchTeamAttack(Cyclist cyclistReference) {
		foreach (CyclistData teammateData in cyclistReference.Team.data.Cyclists) {			
			if (teammateData != cyclistReference.data) {
				Cyclist teammate = cyclistReference.Team.Cyclists.Find(c => c.data == teammateData);
				if (teammate != null && !(teammate.State is CyclistTeamAttackState) && !(teammate.State is CyclistTeamAttackSupporterState)) {
					if (Mathf.Abs(cyclistReference.Position.x - teammate.Position.x) < Globals.CYCLIST_TEAM_ATTACK_RANGE && teammate.PossibleActions [(int)CyclistActionType.TEAM_ATTACK_SUPPORT].IsPossible ()) {
						return true;
					}
				}
			}
		}
		return false;
	}
	
	public bool LaunchTeamAttack() {
		foreach (CyclistData teammateData in Cyclist.data.TeamData.Cyclists) {
			if (teammateData != Cyclist.data) {
				Cyclist teammate = Cyclist.Team.Cyclists.Find(c => c.data == teammateData);
				if (teammate != null && !(teammate.State is CyclistTeamAttackState) && !(teammate.State is CyclistTeamAttackSupporterState)) {
					if (Mathf.Abs(Cyclist.Position.x - teammate.Position.x) < Globals.CYCLIST_TEAM_ATTACK_RANGE && teammate.PossibleActions [(int)CyclistActionType.TEAM_ATTACK_SUPPORT].IsPossible ()) {
						teammate.State = new CyclistTeamAttackSupporterState ();
						(teammate.State as CyclistTeamAttackSupporterState).TriggeringTeamAttackTeammate = Cyclist;
						Supporters.Add (teammate);
					}
				}
			}
		}
		// Sorting by descending x gives number 1 to the most forward supporter, who then takes the
		// slot closest behind the leader.
		Supporters = Supporters.OrderByDescending(c => c.Position.x).ToList();
		int i = 1;
		foreach (Cyclist sup in Supporters) {
			(sup.State as CyclistTeamAttackSupporterState).SupporterNumber = i++;
		}
		return Supporters.Count > 0;
	}
}
