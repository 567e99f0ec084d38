/// <summary>
/// The steps of the TourMap scene while it loads the race.
/// </summary>
public enum TourMapSceneState
{
	STARTING,
	LOADING,
	LOADED,
	WAITING_FOR_FRAMES,
	WAITING_FOR_PLAYER
}
