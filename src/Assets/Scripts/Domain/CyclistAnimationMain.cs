/*
 * Body animation layer; Start loads its LWF asset from LWF/.
 */
using UnityEngine;
using LWF;

public class CyclistAnimationMain : CyclistAnimationGeneric
{
	public CyclistAnimationMain()
	{
	}
	
	public override void Start()
	{
		base.Start();
		Load("LWF/TdF_Biker_All_body", "LWF/");
	}
}
