/*
 * Represents one AI objective as a type, a minimum cyclist value and a list of extra
 * preconditions. It also decides whether a given cyclist qualifies for it.
 */
using System.Collections.Generic;

public class AIObjective
{
	private AIObjectiveType	type;
	private int 			minCyclistValor;
	private List<AIPreCondition> preConditions = new List<AIPreCondition>();
	
	public AIObjective(AIObjectiveType type, int minCyclistValor)
	{
		this.type = type;
		this.minCyclistValor = minCyclistValor;
	}
	
	public AIObjectiveType Type
	{
		get { return this.type; }
	}
	
	public int MinCyclistValor
	{
		get { return this.minCyclistValor; }
	}
	
	public void AddPreCondition(AIPreCondition preCondition)
	{
		this.preConditions.Add(preCondition);
	}
	
	/// <summary>
	/// A cyclist below the minimum value fails before any precondition runs. Otherwise the
	/// preconditions run in the order they were added, and the first one that fails returns false.
	/// With no preconditions, only the threshold decides.
	/// </summary>
	public bool IsPossible(Cyclist c)
	{
        if (c.data.StaticData.CyclistValue < minCyclistValor)
        {
            return false;
        }

	    foreach(AIPreCondition preCondition in this.preConditions)
		{
			if(!preCondition.Validate(c, this))
			{
				return false;
			}
		}
		
		return true;
	}
}
