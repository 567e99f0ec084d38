/*
 * Runs the generic gameplay UI, except that Start shows the fast-forward button that the base
 * hides.
 */
using UnityEngine;

public class GameplayUINormal : GameplayUIGeneric
{	
	
	public GameplayUINormal (GameplayUI proxy) : base(proxy)
		
	{
		
	}
	#region ***STATUS***

	public override void Start ()
		
	{
		base.Start();
		Proxy.FastForwardingButton.SetActive(true);
	}
	#endregion
	
}
