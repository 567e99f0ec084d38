/*
 * Gameplay UI for the second tutorial, with a main cyclist and a teammate. The teammate's box
 * appears only once the tutorial reaches the attack steps. Box taps, action wheel picks, info box
 * buttons and QTE events each advance the tutorial controller only in the steps that wait for
 * them. As in the first tutorial, the HUD is trimmed, boxes are not reordered, and the minimap
 * shows a simplified map.
 */
using UnityEngine;

public class GameplayUITutorial2 : GameplayUIGeneric
{	
	private GameplayControllerHandlerTutorial2 Tutorial
	{
		get
		{
			// Looked up again on every access; it is null if the adaptee is not the second
			// tutorial handler.
			return GameplayController.Instance.GetAdaptee() as GameplayControllerHandlerTutorial2; 
		}
	}
	
	public GameplayUITutorial2 (GameplayUI proxy) : base(proxy)
		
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

	#region ***MAIN UPDATE***
	
	public override void Update ()
	{
		// The overridden UpdateCyclistBoxes does nothing, so base.Update changes no box slot or
		// visibility here.
		base.Update();

		// Relies on the step enum order, since every step from WAITING_TO_CHOSE_ATTACK_ACTION
		// onward shows the teammate box and NONE hides it. It needs the two boxes built by Start,
		// and the slot is forced back to 1 every frame.
		CyclistBoxes[1].gameObject.SetActive(Tutorial.Step >= GameplayControllerHandlerTutorial2.Tutorial2Steps.WAITING_TO_CHOSE_ATTACK_ACTION && Tutorial.Step != GameplayControllerHandlerTutorial2.Tutorial2Steps.NONE);
		CyclistBoxes[1].BoxSlot = 1;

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
		
		if(Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.WAITING_TO_CHOSE_ATTACK_ACTION||
		   Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.WAITING_TO_CHOSE_TEAM_ATTACK_ACTION ||
		   Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.WAITING_TO_CHOSE_SLOW_PACE_ACTION ||
		   Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.WAITING_TO_CHOSE_SPRINT_ACTION
		   )
		{
			Tutorial.JumpToNextTutorialStep();
		}
	}
	
	#endregion
	
	#region ***CYCLIST BOXES***
	
	protected override void CreateCyclistBoxes ()
		
	{
		// Box 0 is the main cyclist, selected in slot 0. Box 1 is the teammate in slot 1, starting
		// deselected and hidden until Update shows it.
		CyclistBoxes.Add(CreateCyclistBox(Tutorial.MainCyclist));
		CyclistBoxes[0].BoxSlot = 0;
		CyclistBoxes[0].Select(true);
		
		CyclistBoxes[0].SetEnergyBarFull();

		CyclistBoxes.Add(CreateCyclistBox(Tutorial.TeammateCyclist));
		CyclistBoxes[1].BoxSlot = 1;
		CyclistBoxes[1].Select(false);
		
		CyclistBoxes[1].SetEnergyBarFull();
		CyclistBoxes[1].gameObject.SetActive(false);
		
	}
	
	
	
	public override void CyclistBoxClicked (CyclistBox cyclistBox)
	{
		
		// A tap counts only while a step waits for the action wheel to open.
		if(Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_ATTACK || 
		   Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_TEAM_ATTACK ||
		   Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SLOW_PACE || 
		   Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SPRINT)
		{
			
			// The leader's box is accepted in every such step except the sprint step, where only a
			// non-leader box is accepted. For example, tapping the leader at
			// WAITING_TO_OPEN_ACTION_WHEEL_TO_SPRINT does nothing.
			if((cyclistBox.Cyclist.data.IsLeader() && Tutorial.Step != GameplayControllerHandlerTutorial2.Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SPRINT) ||
			   (!cyclistBox.Cyclist.data.IsLeader() && Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_SPRINT))
			{
				base.CyclistBoxClicked (cyclistBox);
				Tutorial.JumpToNextTutorialStep();
			}
		}
		
	}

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
		
		minimap.ShowMap();
		minimap.LabelStart.gameObject.SetActive(false);
		minimap.LabelEnd.gameObject.SetActive(false);
		minimap.ParentGates.gameObject.SetActive(true);
		minimap.LeaderIcon.gameObject.SetActive(true);
		minimap.CameraMarker.gameObject.SetActive(true);
		
	}
	#endregion


	#region ***QTE***

	public override void QTEButtonClicked ()

	{
		// A tap during a QTE_n step sets QTEButtonTappedEarly without advancing.
		if(Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.QTE_1 ||
		   Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.QTE_2 ||
		   Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.QTE_3 ||
		   Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.QTE_4)
		{
			Tutorial.QTEButtonTappedEarly = true;
		}

		// A tap during a step waiting for a QTE tap advances the tutorial.
		if(		Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.QTE_WAITING_FOR_1_TAP ||
		        Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.QTE_WAITING_FOR_2_TAP ||
		        Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.QTE_WAITING_FOR_3_TAP ||
		   		Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.QTE_WAITING_FOR_4_TAP)
		{
			Tutorial.JumpToNextTutorialStep();
		}
	}

	
	public override void QTEReachedSide ()
		
	{
		// Reaching the side during a QTE_n step moves the tutorial on; in any other step it is
		// ignored.
		if(Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.QTE_1 ||
		   Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.QTE_2 ||
		   Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.QTE_3 ||
		   Tutorial.Step == GameplayControllerHandlerTutorial2.Tutorial2Steps.QTE_4)
		{
			Tutorial.JumpToNextTutorialStep();
		}

	}
	#endregion
	
	
}
