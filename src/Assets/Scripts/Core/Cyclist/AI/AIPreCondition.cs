/*
 * Wraps a delegate that decides, for a given cyclist and objective, whether one condition holds.
 */
using System;
using UnityEngine;




public class AIPreCondition {
	
	public Func<Cyclist, AIObjective, bool> Validation;

	public AIPreCondition (Func<Cyclist, AIObjective, bool> validationMethod)
    {
        this.Validation = validationMethod;
    }

	public bool Validate(Cyclist cyclist, AIObjective objective)
	{
		return this.Validation(cyclist, objective);
	}
}
