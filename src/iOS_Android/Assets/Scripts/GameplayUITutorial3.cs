/*
 * Adapts the generic gameplay UI to the third tutorial by hiding the ranking, groups, map, pause
 * and fast-forward controls and showing one always-selected box for the tutorial's main cyclist.
 * Clicks on the info-box button, the cyclist box and the action wheel call JumpToNextTutorialStep,
 * and the last two do so only while the tutorial is at the step waiting for that input. Tutorial
 * is looked up on every access by casting GameplayController's adaptee, so it is null whenever
 * another handler is active.
 */
using System.Linq;

using UnityEngine;

public class GameplayUITutorial3 : GameplayUIGeneric {
	public GameplayUITutorial3 ( GameplayUI proxy ) : base ( proxy ) {}
	
	private GameplayControllerHandlerTutorial3 Tutorial {
		get {
			return GameplayController.Instance.GetAdaptee ( ) as GameplayControllerHandlerTutorial3;
		}
	}
	
	public override void Start ( ) {
		base.Start ( );
		
		Proxy.RankingButton.gameObject.SetActive ( false );
		Proxy.InGameHUD.ButtonGroups.gameObject.SetActive ( false );
		Proxy.InGameHUD.ButtonMap.gameObject.SetActive ( false );
		Proxy.PauseButton.SetActive ( false );
		Proxy.FastForwardingButton.SetActive ( false );
		MinimapViewShouldChange ( Proxy.InGameHUD.Minimap, Proxy.InGameHUD.ButtonGroups );
	}
	
	public override void Update ( ) {
		base.Update ( );
		
		// Runs every frame, so any deselection of the only box is undone on the next Update.
		if ( !CyclistBoxes[0].Selected ) {
			CyclistBoxes[0].BoxSlot = 0;
			CyclistBoxes[0].Select ( true );
		}
	}
	
	public override void InfoBoxButtonClick ( ) {
		Tutorial.JumpToNextTutorialStep ( );
	}
	
	public override void SomeActionWheelButtonClicked ( ) {
		if (
			Tutorial.Step == GameplayControllerHandlerTutorial3.Tutorial3Steps.WAITING_TO_CHOSE_ATTACK_ACTION ||
			Tutorial.Step == GameplayControllerHandlerTutorial3.Tutorial3Steps.WAITING_TO_CHOSE_EAT_ACTION ||
			Tutorial.Step == GameplayControllerHandlerTutorial3.Tutorial3Steps.WAITING_TO_CHOSE_DRINK_ACTION
		) {
			Tutorial.JumpToNextTutorialStep ( );
		}
	}
	
	protected override void CreateCyclistBoxes ( ) {
		// Only one box is created, so index 0 used throughout this class is always the main
		// cyclist's box.
		CyclistBoxes.Add ( CreateCyclistBox ( Tutorial.MainCyclist ) );
		
		CyclistBoxes[0].BoxSlot = 0;
		CyclistBoxes[0].Select ( false );
		CyclistBoxes[0].SetEnergyBarFull ( );
	}
	
	public override void CyclistBoxClicked ( CyclistBox cyclistBox ) {
		if (
			Tutorial.Step == GameplayControllerHandlerTutorial3.Tutorial3Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_ATTACK ||
			Tutorial.Step == GameplayControllerHandlerTutorial3.Tutorial3Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_EAT ||
			Tutorial.Step == GameplayControllerHandlerTutorial3.Tutorial3Steps.WAITING_TO_OPEN_ACTION_WHEEL_TO_DRINK
		) {
			// An unselected box goes through the base click handler twice (here and below), and a
			// selected one goes through it once.
			if ( !cyclistBox.Selected ) {
				base.CyclistBoxClicked ( cyclistBox );
			}
			
			base.CyclistBoxClicked ( cyclistBox );
			Tutorial.JumpToNextTutorialStep ( );
		}
	}
	
	/// <summary>
	/// These empty overrides switch off the base behaviour for box updates, intermediate rankings
	/// and info-box taps in this tutorial.
	/// </summary>
	protected override void UpdateCyclistBoxes ( ) {}
	
	public override void ShowIntermediateRanking ( ) {}
	
	public override void InfoBoxTapped ( ) {}
	
	/// <summary>
	/// The base is not called: the map is always shown whatever the groups toggle holds, with start
	/// and end labels hidden and gates, leader icon and camera marker visible.
	/// </summary>
	public override void MinimapViewShouldChange ( MiniMap minimap, UIToggle buttonGroups ) {
		minimap.ShowMap ( );
		minimap.LabelStart.gameObject.SetActive ( false );
		minimap.LabelEnd.gameObject.SetActive ( false );
		minimap.ParentGates.gameObject.SetActive ( true );
		minimap.LeaderIcon.gameObject.SetActive ( true );
		minimap.CameraMarker.gameObject.SetActive ( true );
	}
}
