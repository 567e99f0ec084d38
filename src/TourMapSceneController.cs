/*
 * Runs a loading screen as a state machine in Update. It starts an additive load of the Gameplay
 * scene and waits for it, then waits for GameplayController to report it is ready. It then lets
 * half a second of real time pass at a slowed time scale before enabling the panel's button. Each
 * phase fills one third of the progress bar. ActivateScene restores normal time, removes this
 * loader and starts the game.
 */
using UnityEngine;

public class TourMapSceneController : MonoBehaviour
{
	public static TourMapSceneController Instance = null;

	TourMapSceneState state;

	public UIRoot UIRoot;
	public LoadingPanel LoadingPanel;
	public AsyncOperation LoadAsync;

	float totalTimeWaitingFrames;
	float lastTimeChecked;
	float TIME_WAITING_FRAMES = 0.5f;

	#region basic callbacks
	void Start()
	{
		Instance = this;
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		Singleton<Controller>.Instance.Init();
		
		FlurryPluginManager.ShowBannerAd();

		state = TourMapSceneState.STARTING;
	}

	void OnDestroy()
	{
		Instance = null;
	}
	#endregion

	#region update functions
	void Update()
	{
		if(state == TourMapSceneState.STARTING)
		{
			state = TourMapSceneState.LOADING;

			LoadAsync = Application.LoadLevelAdditiveAsync("Gameplay");  
		}
		else if(state == TourMapSceneState.LOADING)
		{
			if(LoadAsync.isDone)
			{
				state = TourMapSceneState.LOADED;

				LoadingPanel.UpdateProgressValue(0.33f);
			}
			else
			{
				// Scaled into the first third of the bar: a load progress of 0.6 shows as 0.2.
				LoadingPanel.UpdateProgressValue(LoadAsync.progress / 3f);
			}
		}
		else if(state == TourMapSceneState.LOADED)
		{
			float progress = GameplayController.Instance.GetStartingProgress();

			if(progress == 1f)
			{
				// Time is slowed rather than stopped here. The wait below uses
				// realtimeSinceStartup, which timeScale does not affect.
				Time.timeScale = 0.1f;
				lastTimeChecked = Time.realtimeSinceStartup;

				state = TourMapSceneState.WAITING_FOR_FRAMES;

				LoadingPanel.UpdateProgressValue(0.66f);
			}
			else
			{
				LoadingPanel.UpdateProgressValue(0.33f + (progress / 3f));
			}

		}
		else if(state == TourMapSceneState.WAITING_FOR_FRAMES)
		{
			float currentTime = Time.realtimeSinceStartup;

			float deltaTime = currentTime - lastTimeChecked;
			totalTimeWaitingFrames += deltaTime;
			lastTimeChecked += deltaTime;

			if(totalTimeWaitingFrames >= TIME_WAITING_FRAMES)
			{
				Time.timeScale = 0.0001f;

				state = TourMapSceneState.WAITING_FOR_PLAYER;

				LoadingPanel.UpdateProgressValue(1f);
				LoadingPanel.ActivateButton();
			}
			else
			{
				LoadingPanel.UpdateProgressValue(0.66f + (totalTimeWaitingFrames / TIME_WAITING_FRAMES / 3f));
			}
		}
	}
	#endregion

	public void ActivateScene()
	{
		Time.timeScale = 1f;

		Singleton<SoundManager>.Instance.PlaySound("VALID", false);

		LoadingPanel.gameObject.SetActive(false);
		gameObject.SetActive(false);
		
		FlurryPluginManager.RemoveBannerAd();

		Destroy(gameObject);

		GameplayController.Instance.StartGame();

		Resources.UnloadUnusedAssets();
	}
}
