/*
 * Base of the per-cyclist state machine: each state holds its Cyclist and one current action, and
 * routes action changes and updates through the cyclist's PossibleActions array indexed by
 * CyclistActionType. OnEnterState must run first because it stores the cyclist that the Action
 * setter and UpdateState read. The setter swaps actions only when the new one is possible. Outside
 * the tutorial, or under its fourth handler, it also tells correlated attack-type actions that one
 * has started. When the current action finishes or stops being possible, UpdateState's callback
 * moves the cyclist to the ride-along state.
 */
using UnityEngine;

public abstract class CyclistState
{
	
	private CyclistActionType _action = CyclistActionType.RIDE_ALONG;
	protected Cyclist Cyclist;
	
	protected CyclistState ()
	{
		
	}

	/// <summary>
	///   Property mainly used for transition checking it will activate the action
	///   The method also should ensure, that method is possible and transaction is 
	///   viable.
	///   
	///   Every derivative class should at minimum check this method, before allowing transition
	/// </summary>
	public CyclistActionType Action {
		get { return _action; }
		set {
			// If the requested action is not possible, the setter returns with the old action
			// still set, so callers cannot assume the assignment took effect. On the first call
			// from OnEnterState, _action still holds its initial RIDE_ALONG, so that entry's
			// EndAction runs before the new action starts.
			if (IsActionPossible(Cyclist, value)) {
				Cyclist.PossibleActions[(int)_action].EndAction();
				_action = value;
				Cyclist.PossibleActions[(int)_action].StartAction();

				if (!GameplayController.Instance.IsTutorial || GameplayController.Instance.IsTutorial && GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial4) {
		
					if (_action == CyclistActionType.TEAM_ATTACK) {
						Cyclist.TeamAttackCounter++;
						
						CyclistStaticActionData asdata = GameDataManager.Instance.ActionStaticDataArray[(int)CyclistActionType.TEAM_ATTACK];
						// The support action is told the full team-attack span: its action time
						// plus its cooldown for the cyclist's current average road type, both read
						// from the TEAM_ATTACK static data.
						Cyclist.PossibleActions[(int)CyclistActionType.TEAM_ATTACK_SUPPORT].CorrelatedActionStarted (asdata.GetActionTime (Cyclist.GetCurrentAverageRoadType (), Cyclist) + asdata.GetActionCooldownTime (Cyclist.GetCurrentAverageRoadType (), Cyclist));
					}
		        
					// ATTACK, TEAM_ATTACK and SPRINT each notify the other two with -1;
					// TEAM_ATTACK also triggers the support notification above.
					if (_action == CyclistActionType.ATTACK) {
						Cyclist.PossibleActions[(int)CyclistActionType.TEAM_ATTACK].CorrelatedActionStarted (-1);
						Cyclist.PossibleActions[(int)CyclistActionType.SPRINT].CorrelatedActionStarted (-1);
					}
		        
					if (_action == CyclistActionType.TEAM_ATTACK) {
						Cyclist.PossibleActions[(int)CyclistActionType.ATTACK].CorrelatedActionStarted (-1);
						Cyclist.PossibleActions[(int)CyclistActionType.SPRINT].CorrelatedActionStarted (-1);
					}
		        
					if (_action == CyclistActionType.SPRINT) {
						Cyclist.PossibleActions[(int)CyclistActionType.TEAM_ATTACK].CorrelatedActionStarted (-1);
						Cyclist.PossibleActions[(int)CyclistActionType.ATTACK].CorrelatedActionStarted (-1);
					}
				}
			}
		}
	}

	/// <summary>
	///   Check using CyclistActionType if state should allow transfer or not
	/// </summary>
	public static bool IsActionPossible (Cyclist cyclistReference, CyclistActionType action)
	{
		return cyclistReference.PossibleActions [(int)action].IsPossible ();
	}

	public abstract bool IsStatePossible (Cyclist cyclistReference);

	public virtual void OnEnterState (Cyclist cyclistReference)
	{
		OnEnterState (cyclistReference, CyclistActionType.RIDE_ALONG);
	}

	public virtual void OnEnterState (Cyclist cyclistReference, CyclistActionType action)
	{
		Cyclist = cyclistReference;
		Action = action;
    
	}

	public virtual void UpdateState ()
	{
		foreach (var possibleAction in Cyclist.PossibleActions) {
			if (possibleAction == null)
				continue;

			possibleAction.Update ();

			// Every non-null action is updated each tick, but only the one matching the current
			// Action can end the state.
			if (possibleAction.Action == Action) {
				if (possibleAction.IsFinished () || !possibleAction.IsStillPossible ()) {
					Callback (CallbackType.ACTION_FINISHED, Action);
				}
			}
		}
	}

	public virtual void Callback (CallbackType type, object param)
	{
		switch (type) {
		// Cyclist.State receives whatever GetDefaultState returns, which is null when the
		// ride-along state reports itself impossible.
		case CallbackType.ACTION_FINISHED:
			//make transition to default state
			Cyclist.State = GetDefaultState (Cyclist);
			break;
		default:
			break;
		}
	}

	public virtual void OnExitState ()
	{
		Cyclist.PossibleActions [(int)Action].EndAction ();
	}

	public virtual bool IsPreparingToAttack ()
	{
		return false;
	}

	/// <summary>
	/// These factories build a fresh state and return it only if its IsStatePossible passes;
	/// GetAlwaysPossibleState skips the check.
	/// </summary>
	public static CyclistState GetFastPaceIfPossible (Cyclist cyclistReference)
	{
		CyclistFastPaceState newClass = new CyclistFastPaceState ();
		if (newClass.IsStatePossible (cyclistReference))
			return newClass;
		else
			return null;
	}

	public static CyclistState GetDefaultState (Cyclist cyclistReference)
	{
		CyclistRideAlongState newClass = new CyclistRideAlongState ();
		if (newClass.IsStatePossible (cyclistReference))
			return newClass;
		else
			return null;
	}

	public static CyclistState GetAlwaysPossibleState (Cyclist cyclistReference)
	{
		return new CyclistSlowPaceState ();
	}
}
