/*
 * Adapts the generic gameplay UI to the fourth tutorial and reveals the groups and map controls
 * step by step as the tutorial advances. While the step is NONE, Update re-sorts the player's
 * cyclist boxes by race position each frame and keeps both view buttons hidden. At
 * WAITING_TO_OPEN_GROUPS_VIEW both buttons are enabled, but the map button is parked off-screen.
 * At WAITING_TO_OPEN_MINIMAP it is moved back to the position recorded in Start. Button and box
 * clicks call JumpToNextTutorialStep only at the step that waits for them, and cyclist-box clicks
 * are ignored entirely during the steps listed in CyclistBoxClicked.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class GameplayUITutorial4 : GameplayUIGeneric {
	public GameplayUITutorial4 ( GameplayUI proxy ) : base ( proxy ) {}
	
	/// <summary>
	/// Holds the map button's layout position, captured in Start before anything moves it, so it
	/// can be restored after being parked off-screen.
	/// </summary>
	private Vector3				mapButtonPosition;
	
	private GameplayControllerHandlerTutorial4 Tutorial {
		get {
			return GameplayController.Instance.GetAdaptee ( ) as GameplayControllerHandlerTutorial4;
		}
	}
	
	public override void Start ( ) {
		base.Start ( );
		
		Proxy.RankingButton.gameObject.SetActive ( false );
		Proxy.PauseButton.SetActive ( false );
		Proxy.FastForwardingButton.SetActive ( false );
		mapButtonPosition = Proxy.InGameHUD.ButtonMap.transform.localPosition;
		MinimapViewShouldChange ( Proxy.InGameHUD.Minimap, Proxy.InGameHUD.ButtonGroups );
	}
	
	public override void Update ( ) {
		base.Update ( );
		
		if ( Tutorial.Step == GameplayControllerHandlerTutorial4.Tutorial4Steps.NONE ) {
			// Sorting by x descending gives slot 0 to the rider furthest along; with x values 30,
			// 50 and 10, the rider at 50 gets slot 0, the one at 30 slot 1 and the one at 10 slot
			// 2.
			List<Cyclist> sortedCyclists = GameplayController.Instance.PlayerCyclists.OrderByDescending ( c => c.Position.x ).ToList ( );
			int selectedBoxSlot = 0;
			
			foreach ( CyclistBox cyclistBox in CyclistBoxes ) {
				cyclistBox.BoxSlot = sortedCyclists.IndexOf ( cyclistBox.Cyclist );
				// Ends as the slot of the last selected box in the loop, or 0 if no box is
				// selected.
				selectedBoxSlot = ( cyclistBox.Selected ? cyclistBox.BoxSlot : selectedBoxSlot );
				cyclistBox.PositionBox ( cyclistBox.Selected );
			}
			
			GameplayUI.Instance.DeselectCyclistsBoxes ( selectedBoxSlot );
			GameplayUI.Instance.UpdateCyclistBoxesPositions ( selectedBoxSlot );
		}
		
		if ( Tutorial.Step == GameplayControllerHandlerTutorial4.Tutorial4Steps.NONE ) {
			Proxy.InGameHUD.ButtonGroups.gameObject.SetActive ( false );
			Proxy.InGameHUD.ButtonMap.gameObject.SetActive ( false );
		}
		
		if ( Tutorial.Step == GameplayControllerHandlerTutorial4.Tutorial4Steps.WAITING_TO_OPEN_GROUPS_VIEW ) {
			Proxy.InGameHUD.ButtonGroups.gameObject.SetActive ( true );
			Proxy.InGameHUD.ButtonMap.gameObject.SetActive ( true );
			// The map button stays active but is moved far outside the view, so only the groups
			// button can be pressed at this step.
			Proxy.InGameHUD.ButtonMap.transform.localPosition = new Vector3 ( 9999, 9999, 1 );
		}
		
		if ( Tutorial.Step == GameplayControllerHandlerTutorial4.Tutorial4Steps.WAITING_TO_OPEN_MINIMAP ) {
			// Restores the layout position saved in Start, making the map button reachable again.
			Proxy.InGameHUD.ButtonMap.transform.localPosition = mapButtonPosition;
		}
	}
	
	protected override void CreateCyclistBoxes ( ) {
		// The base builds the boxes first; every one of them is then shown with a full energy bar.
		base.CreateCyclistBoxes ( );
		
		foreach ( CyclistBox cyclistBox in CyclistBoxes ) {
			cyclistBox.SetEnergyBarFull ( );
		}
	}
	
	public override void InfoBoxButtonClick ( ) {
		Tutorial.JumpToNextTutorialStep ( );
	}
	
	public override void CyclistBoxClicked ( CyclistBox cyclistBox ) {
		// Box clicks do nothing during the intro, message, groups-view, peloton and minimap steps,
		// and also when Step holds the enum's zero default value.
		if (
			Tutorial.Step != GameplayControllerHandlerTutorial4.Tutorial4Steps.LAST_MESSAGE &&
			Tutorial.Step != GameplayControllerHandlerTutorial4.Tutorial4Steps.NONE &&
			Tutorial.Step != default ( GameplayControllerHandlerTutorial4.Tutorial4Steps ) &&
			Tutorial.Step != GameplayControllerHandlerTutorial4.Tutorial4Steps.WAITING_TO_OPEN_GROUPS_VIEW &&
			Tutorial.Step != GameplayControllerHandlerTutorial4.Tutorial4Steps.WAITING_TO_SWITCH_VIEW_TO_PELETON &&
			Tutorial.Step != GameplayControllerHandlerTutorial4.Tutorial4Steps.WAITING_TO_OPEN_MINIMAP
		) {
			base.CyclistBoxClicked ( cyclistBox );
			
			// At other allowed steps a click only runs the base handler; only this step also
			// advances the tutorial.
			if ( Tutorial.Step == GameplayControllerHandlerTutorial4.Tutorial4Steps.WAITING_TO_SWITCH_BACK_TO_PLAYER_RIDERS ) {
				Tutorial.JumpToNextTutorialStep ( );
			}
		}
	}
	
	public override void GroupsButtonClicked ( ) {
		// The base handler is not called, so outside this step the groups button has no effect.
		if ( Tutorial.Step == GameplayControllerHandlerTutorial4.Tutorial4Steps.WAITING_TO_OPEN_GROUPS_VIEW ) {
			Tutorial.JumpToNextTutorialStep ( );
		}
	}
	
	public override void MinimapButtonClicked ( ) {
		if ( Tutorial.Step == GameplayControllerHandlerTutorial4.Tutorial4Steps.WAITING_TO_OPEN_MINIMAP ) {
			Tutorial.JumpToNextTutorialStep ( );
		}
	}
	
	public override void InfoBoxTapped ( ) {}
	
	public override void MinimapViewShouldChange ( MiniMap minimap, UIToggle buttonGroups ) {
		// Keeps the base view switching, then hides the start and end labels.
		base.MinimapViewShouldChange ( minimap, buttonGroups );
		minimap.LabelStart.gameObject.SetActive ( false );
		minimap.LabelEnd.gameObject.SetActive ( false );
	}
}
