/*
 * Loads the scene named in Globals.SCENE_TO_LOAD, or "OutTour" when none is set, and fills a
 * progress bar as it loads. When the shared interstitial flag is set, Start holds scene activation
 * and asks Flurry for a full-screen ad. The ad callbacks or a ten-second timeout in Update then
 * release activation. AdFailedOrDismissed and AdAvailable remove the handlers Start attached, and
 * setting timeoutTimer to zero ends Update's countdown. Start clears the flag as soon as it
 * requests an ad, so each time the flag is set gives one request.
 */
using System;
using Prime31;
using UnityEngine;

public class LoadingController : MonoBehaviour
{
	private const float AD_LOADING_TIMEOUT = 10f;

	public AsyncOperation LoadAsync;

	public UISprite LoadingBar;

	private float timeoutTimer = AD_LOADING_TIMEOUT;

	private void Start()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
		Globals.SCENE_TO_LOAD = ((Globals.SCENE_TO_LOAD != null) ? Globals.SCENE_TO_LOAD : "OutTour");
		Singleton<Controller>.Instance.Init();
		LoadingBar.fillAmount = 0f;
		LoadAsync = Application.LoadLevelAsync(Globals.SCENE_TO_LOAD);
		if (ShouldDisplayFullscreenAd())
		{
			Globals.DISPLAY_INTERSTICIAL_ADVERTISEMENT = false;
			// Holding activation stops the new scene from replacing this one while the ad is
			// fetched and shown, and Unity then stops reporting progress at 0.9.
			LoadAsync.allowSceneActivation = false;
			timeoutTimer = AD_LOADING_TIMEOUT;
			FlurryPluginManager.StartSession();
			FlurryAndroidManager.adNotAvailableForSpaceEvent += AdFailedOrDismissed;
			FlurryAndroidManager.onAdClosedEvent += AdFailedOrDismissed;
			FlurryAndroidManager.onApplicationExitEvent += AdFailedOrDismissed;
			FlurryAndroidManager.onRenderFailedEvent += AdFailedOrDismissed;
			FlurryAndroidManager.spaceDidFailToReceiveAdEvent += AdFailedOrDismissed;
			FlurryAndroidManager.onAdClickedEvent += AdFailedOrDismissed;
			FlurryAndroidManager.spaceDidReceiveAdEvent += AdAvailable;
			FlurryAds.fetchAdsForSpace("END_ETAPE_INTERSTICIAL", FlurryAdPlacement.FullScreen);
			Debug.Log("CALLING: Prime31.FlurryAds.fetchAdsForSpace(\"END_ETAPE_INTERSTICIAL\", Prime31.FlurryAdPlacement.FullScreen)");
		}
		else
		{
			LoadAsync.allowSceneActivation = true;
			// A zero timer makes Update skip its countdown, since no ad is awaited.
			timeoutTimer = 0f;
			Helpers.DebugLog("Decided to not display any advertisement.");
		}
	}

	private void Update()
	{
		if (LoadAsync != null)
		{
			if (LoadAsync.isDone)
			{
				if (LoadingBar != null)
				{
					LoadingBar.fillAmount = 1f;
				}
			}
			else
			{
				// Progress is scaled so that 0.9 fills the bar: 0.45 gives 0.5, and 0.9 gives a
				// full bar.
				LoadingBar.fillAmount = LoadAsync.progress / 0.9f;
			}
		}
		// The countdown starts only when loading has reached the point where it waits for
		// activation, and only while an ad is still awaited, so the scene activates no later than
		// ten seconds after that point.
		if ((LoadAsync.isDone || LoadAsync.progress >= 0.9f) && timeoutTimer > 0f)
		{
			timeoutTimer -= Time.deltaTime;
			if (timeoutTimer <= 0f)
			{
				LoadAsync.allowSceneActivation = true;
				timeoutTimer = 0f;
				Helpers.DebugLog("Advertisement loading timeout!");
				AdFailedOrDismissed("END_ETAPE_INTERSTICIAL - called after timeout");
			}
		}
	}

	private bool ShouldDisplayFullscreenAd()
	{
		// The first loading screen never shows an ad, whatever the flag held.
		if (!Globals.FIRST_LOADING_DONE)
		{
			Globals.DISPLAY_INTERSTICIAL_ADVERTISEMENT = false;
			Globals.FIRST_LOADING_DONE = true;
		}
		if (Globals.DISPLAY_INTERSTICIAL_ADVERTISEMENT)
		{
			Globals.DISPLAY_INTERSTICIAL_ADVERTISEMENT = true;
		}
		return Globals.DISPLAY_INTERSTICIAL_ADVERTISEMENT;
	}

	public void AdFailedOrDismissed(string space)
	{
		Helpers.DebugLog("AdFailedOrDismissed, space: " + space);
		FlurryAndroidManager.adNotAvailableForSpaceEvent -= AdFailedOrDismissed;
		FlurryAndroidManager.onAdClosedEvent -= AdFailedOrDismissed;
		FlurryAndroidManager.onApplicationExitEvent -= AdFailedOrDismissed;
		FlurryAndroidManager.onRenderFailedEvent -= AdFailedOrDismissed;
		FlurryAndroidManager.spaceDidFailToReceiveAdEvent -= AdFailedOrDismissed;
		FlurryAndroidManager.onAdClickedEvent -= AdFailedOrDismissed;
		FlurryAds.removeAd("END_ETAPE_INTERSTICIAL");
		LoadAsync.allowSceneActivation = true;
		timeoutTimer = 0f;
	}

	public void AdAvailable(string space)
	{
		Helpers.DebugLog("AdAvailable, space: " + space);
		if (space.Equals("END_ETAPE_INTERSTICIAL"))
		{
			// Only the receive handler is removed here. The close and failure handlers stay
			// attached so that dismissing the shown ad releases scene activation through
			// AdFailedOrDismissed.
			FlurryAndroidManager.spaceDidReceiveAdEvent -= AdAvailable;
			FlurryAds.displayAd("END_ETAPE_INTERSTICIAL", FlurryAdPlacement.FullScreen, 4000L);
			return;
		}
		// An ad received for any other space ends the wait and lets the scene activate at once.
		LoadAsync.allowSceneActivation = true;
		timeoutTimer = 0f;
		FlurryAndroidManager.spaceDidReceiveAdEvent -= AdAvailable;
		FlurryAndroidManager.adNotAvailableForSpaceEvent -= AdFailedOrDismissed;
		FlurryAndroidManager.onAdClosedEvent -= AdFailedOrDismissed;
		FlurryAndroidManager.onApplicationExitEvent -= AdFailedOrDismissed;
		FlurryAndroidManager.onRenderFailedEvent -= AdFailedOrDismissed;
		FlurryAndroidManager.spaceDidFailToReceiveAdEvent -= AdFailedOrDismissed;
		FlurryAndroidManager.onAdClickedEvent -= AdFailedOrDismissed;
		FlurryAds.removeAd("END_ETAPE_INTERSTICIAL");
	}
}
