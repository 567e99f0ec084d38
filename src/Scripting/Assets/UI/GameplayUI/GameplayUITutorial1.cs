/*
 * Gameplay UI for the first tutorial. It strips the HUD to one box for the controlled cyclist and
 * a simplified minimap, and turns info box buttons, box taps and action wheel picks into step
 * advances on the tutorial controller. Each input is accepted only in the steps that wait for it.
 * Box reordering, intermediate rankings and info box taps are switched off.
 */
using UnityEngine;

public class GameplayUITutorial1 : GameplayUIGeneric
{	
	private GameplayControllerHandlerTutorial1 Tutorial
	{
		get
		{
			// Looked up again on every access; it is null if the controller's adaptee is not the
			// first tutorial handler.
			return GameplayController.Instance.GetAdaptee() as GameplayControllerHandlerTutorial1; 
		}
	}
	
	public GameplayUITutorial1 (GameplayUI proxy) : base(proxy)
		
	{
		
	}
	#region ***STATUS***

	public override void Start ()
		
	{
		base.Start();
		Proxy.RankingButton.gameObject.SetActive(false);
		Proxy.InGameHUD.ButtonGroups.gameObject.SetActive(false);
		Proxy.InGameHUD.ButtonMap.gameObject.SetActive(false);
		Proxy.PauseButton.gameObject.SetActive(false);
		Proxy.FastForwardingButton.SetActive(false);
		

		MinimapViewShouldChange(Proxy.InGameHUD.Minimap, Proxy.InGameHUD.ButtonGroups);

	}
	#endregion
	

	#region ***INFO BOX***

	public override void InfoBoxButtonClick ()
	{
		Tutorial.JumpToNextTutorialStep();
	}
	#endregion



	#region ***ACTION WHEEL***


	public override void SomeActionWheelButtonClicked ()
	{

		if(Tutorial.Step == GameplayControllerHandlerTutorial1.Tutorial1Steps.WAITING_TO_CHOSE_ACTION_WHEEL_ACTION ||
		   Tutorial.Step == GameplayControllerHandlerTutorial1.Tutorial1Steps.WAITING_TO_CHOSE_SLOW_PACE_ACTION ||
		   Tutorial.Step == GameplayControllerHandlerTutorial1.Tutorial1Steps.WAITING_TO_CHOSE_RIDE_ALONG_ACTION )
		{
			Tutorial.JumpToNextTutorialStep();
		}
	}
	#endregion

	#region ***CYCLIST BOXES***
	
	protected override void CreateCyclistBoxes ()
		
	{
		// Only the controlled cyclist gets a box, already selected and with a full energy bar.
		CyclistBoxes.Add(CreateCyclistBox(Tutorial.ControlledCyclist));
		CyclistBoxes[0].Select(true);
		
		CyclistBoxes[0].SetEnergyBarFull();
		
	}
	
	
	
	public override void CyclistBoxClicked (CyclistBox cyclistBox)
	{
		
		// Taps on the box count only while a step waits for the action wheel to open; the step
		// advances after the wheel opens.
		if(Tutorial.Step == GameplayControllerHandlerTutorial1.Tutorial1Steps.WAITING_FOR_USER_TAP_TO_OPEN_ACTION_WHEEL || 
		   Tutorial.Step == GameplayControllerHandlerTutorial1.Tutorial1Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SLOW_DOWN || 
		   Tutorial.Step == GameplayControllerHandlerTutorial1.Tutorial1Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_RIDE_ALONG )
		{
			base.CyclistBoxClicked (cyclistBox);
			Tutorial.JumpToNextTutorialStep();
		}
	
	}

	/// <summary>
	/// Leaves the single box where it was placed, with no reordering and no camera matching.
	/// </summary>
	protected override void UpdateCyclistBoxes ()
	{
		//nothing!
	}

	#endregion
	
	#region ***STATUS - RANKING***
	
	public override void ShowIntermediateRanking ()
		
	{
		//nothing in tutorial!
	}
	#endregion
	
	#region ***BAR***
	
	
	public override void InfoBoxTapped ()
	{
		//nothing in tutorial!
	}

	#endregion


	#region ***IN-GAME HUD***


	public override void MinimapViewShouldChange (MiniMap minimap, UIToggle buttonGroups)
	{

		// Shows the map with its start and end labels hidden and the gates, leader icon and camera
		// marker shown.
		minimap.ShowMap();
		minimap.LabelStart.gameObject.SetActive(false);
		minimap.LabelEnd.gameObject.SetActive(false);
		minimap.ParentGates.gameObject.SetActive(true);
		minimap.LeaderIcon.gameObject.SetActive(true);
		minimap.CameraMarker.gameObject.SetActive(true);

	}
	#endregion
}
