/*
 * Fills the race header labels from the selected stage's data once at Start and refreshes the race
 * clock every frame. It also passes minimap toggle changes on to GameplayUI.
 */
using UnityEngine;
using System;

public class IngameHUD : MonoBehaviour
{
	public MiniMap		Minimap;
	public UILabel		LabelTime;
	public UILabel		LabelStage;		// La 0/a 0
	public UILabel		LabelStart;		// Toulon
	public UILabel		LabelEnd;		// Pellegrin
	public UILabel		LabelLength;	// 123 km
	public UIToggle		ButtonMap;
	public UIToggle		ButtonGroups;
	public UISprite		ButtonMapGlow;
	public UISprite		ButtonGroupsGlow;
	
	private void Start ( )
	{
		// Selected stage ids are 1-based, hence the -1. The multiplayer id also indexes the
		// singleplayer EtapesDataList.
		EtapeData etapeData =  Singleton<GameDataManager>.Instance.SingleplayerStateData.EtapesDataList[ ( GameplayController.Instance.IsMultiplayer ?  Singleton<GameDataManager>.Instance.MultiplayerStateData.SelectedEtapeId - 1 : Singleton<GameDataManager>.Instance.SingleplayerStateData.SelectedEtapeId - 1 )];
	
		LabelStart.text = etapeData.StaticData.StartCity.ToUpper ( );
		LabelEnd.text = etapeData.StaticData.EndCity.ToUpper ( );
		// The distance is converted by the helper and rounded up; 122.3 becomes "123" followed by
		// the localized suffix.
		LabelLength.text = Mathf.CeilToInt ( Helpers.KilometersInMilesIfNecessary ( etapeData.StaticData.DistanceKM ) ).ToString ( "0." ) + Localization.Localize ( "ID_DISTANCE_SUFFIX" );
		
		if ( GameplayController.Instance.IsMultiplayer ) {
			LabelStage.text = Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentPlayed.Name;
		} else if ( GameplayController.Instance.IsTutorial ) {
			// Tutorial 4 has its own localized name; the other tutorials show the generic tutorial
			// label followed by a space and the stage id.
			LabelStage.text = etapeData.StaticData.EtapeId == 4 ? Localization.Localize ( "ID_TUTORIAL_4_NAME" ) : Localization.Localize ( "ID_TUTORIAL" ) + " " + etapeData.StaticData.EtapeId;
		} else {
			// The replace runs after ToUpper, so it matches the placeholder in its uppercase form
			// "%D".
			LabelStage.text = Localization.Localize ( "ID_INGAME_DETAILS_STAGE" ).ToUpper ( ).Replace ( "%D", etapeData.StaticData.EtapeTourId.ToString ( ) );
		}
		
		if( GameplayController.Instance.IsTimeTrial )
		{
			// Time trials start with the map toggle on and the groups toggle off.
			ButtonMap.value = true;
			ButtonGroups.value = false;
		}
	}
	
	private void Update ( )
	{
		if ( GameplayController.Instance.EtapeFinished ) {
			LabelTime.text = "--:--:--";
		} else {
			float	raceTime = GameplayController.Instance.GetCurrentRaceTime ( );
			TimeSpan	t = TimeSpan.FromSeconds ( raceTime );
			// Hours are not padded, and TimeSpan.Hours leaves out whole days; 3725 s shows as
			// "1:02:05".
			string	newTimeText = string.Format ( "{0}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds );
			
			LabelTime.text = newTimeText;
			
			// Once the two end times differ by more than one second the clock turns yellow, and
			// nothing here sets it back.
			if ( Mathf.Abs ( GameplayController.Instance.EndTime - GameplayController.Instance.TimeaOfFirstRiderFinished ) > 1.0f )
			{
				LabelTime.color = Color.yellow;
			}
		}
	}
	
	public void MinimapViewShouldChange ( )
	{
		if(GameplayUI.Instance != null)
		{
			GameplayUI.Instance.MinimapViewShouldChange ( Minimap, ButtonGroups );
		}
	}
}
