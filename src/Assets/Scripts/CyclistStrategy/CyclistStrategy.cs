/*
 * Abstract NPC strategy base keeping the CyclistNPC that Update and TakeAction act on.
 */
using UnityEngine;
  
public abstract class CyclistStrategy {
	protected CyclistNPC cyclist;
	
	public abstract void Update();
	public abstract void TakeAction();
	
	public CyclistStrategy(CyclistNPC c) {
		cyclist = c;
	}
}
