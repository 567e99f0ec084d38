/*
 * Jersey animation layer; Start loads its LWF asset from the LWF/ folder.
 */
using UnityEngine;
using LWF;

public class CyclistAnimationJersey : CyclistAnimationGeneric
{
	public CyclistAnimationJersey()
	{
	}
	
	public override void Start()
	{
		base.Start();
		Load("LWF/TdF_Biker_All_jersey", "LWF/");
	}
}
