/*
 * Adapts the gameplay UI to time trials. The ranking button is disabled, intermediate rankings do
 * nothing, and the minimap is locked to map view with its groups toggle hidden.
 */
using UnityEngine;

public class GameplayUITimetrial : GameplayUIGeneric
{

	public GameplayUITimetrial (GameplayUI proxy) : base(proxy)
		
	{
		
	}

	#region ***STATUS***
	
	public override void Start ()
		
	{
		base.Start();
		Proxy.RankingButton.isEnabled = false;

		MinimapViewShouldChange(Proxy.InGameHUD.Minimap, Proxy.InGameHUD.ButtonGroups);
		Proxy.InGameHUD.ButtonGroups.gameObject.SetActive(false);

	}
	

	
	#endregion
	
	#region ***STATUS - RANKING***
	
	public override void ShowIntermediateRanking ()
		
	{
		//nothing in time trials
	}
	#endregion

	#region ***CYCLIST BOXES***
	
	protected override void CreateCyclistBoxes ()
	{
		// A solo time trial gets a single selected box for Cyclists[0]; a team time trial uses the
		// leader-first boxes.
		if(GameplayController.Instance.IsTeamTimeTrial)
		{
			base.CreateCyclistBoxes();
		}
		else
		{
			CyclistBoxes.Add(CreateCyclistBox(GameplayController.Instance.Cyclists[0]));
			CyclistBoxes[0].Select(true);
		}
	}
	
	
	
	public override void CyclistBoxClicked (CyclistBox cyclistBox)
	{
		// In a solo time trial the single box ignores clicks.
		if(GameplayController.Instance.IsTimeTrial && !GameplayController.Instance.IsTeamTimeTrial)
		{
			return;
		}
		
		base.CyclistBoxClicked (cyclistBox);
	}
	
	#endregion
	


	#region ***IN-GAME HUD***
	
	
	public override void MinimapViewShouldChange (MiniMap minimap, UIToggle buttonGroups)
	{
	
		minimap.ShowMap();
		
	}
	#endregion
}
