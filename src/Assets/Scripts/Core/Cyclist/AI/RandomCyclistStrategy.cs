/*
 * Fires a random attack or sprint each time a countdown set by reactiveness runs out.
 */
using UnityEngine;
using System;

public class RandomCyclistStrategy : CyclistStrategy
{
	private float timerControl;
	
	private float reactingTime;

	public RandomCyclistStrategy(CyclistNPC c):base (c)
	{
		// Clamped into 0..9, so reactingTime falls between 20 and 40 seconds; for example,
		// Reactiveness 7 gives 3 - 1 = 2, or about 24.4 seconds.
		float reactivenessNormalized  = Math.Min(10, Math.Max(1, 10 - c.data.StaticData.Reactiveness)) - 1;
		
		reactingTime = reactivenessNormalized * 2.2222223f + 20;
		
		timerControl = reactingTime;
	}
	
	public override void Update ()
	{
		this.timerControl -= Time.deltaTime;
		if(this.timerControl < 0)
		{
			// Adding rather than resetting keeps any overshoot from this frame.
			this.timerControl += reactingTime;
			TakeAction();
		}
	}
	
	public override void TakeAction()
	{
		// The integer Range excludes 3, so each branch has a one-in-two chance.
		if(UnityEngine.Random.Range(1, 3) < 2)
		{
			cyclist.State = new CyclistAttackState();
		}
		else
		{
			cyclist.State = new CyclistSprintState();
		}
	}
}
