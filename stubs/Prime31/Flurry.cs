// Stand-in for Prime31's Flurry plugin for Android (FlurryAnalytics, FlurryAds, FlurryAdPlacement, FlurryAndroidManager).
// Analytics events are logged. No ad is ever available: fetching ads for a space raises
// adNotAvailableForSpaceEvent at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public enum FlurryAdPlacement
	{
		FullScreen,
		BannerBottom
	}

	public static partial class FlurryAnalytics
	{
		public static void setUserID(string userId)
		{
			Debug.Log("FlurryAnalytics.setUserID " + userId);
		}

		public static void startSession(string apiKey, bool enableTestAds)
		{
			// The key and the test-ads flag are ignored here, and no session is started; the real
			// plugin starts a Flurry session with the key.
			Debug.Log("FlurryAnalytics.startSession");
		}

		public static void logEvent(string eventName)
		{
			logEvent(eventName, new Dictionary<string, string>());
		}

		public static void logEvent(string eventName, Dictionary<string, string> parameters)
		{
			string text = string.Empty;
			foreach (KeyValuePair<string, string> parameter in parameters)
				text += " " + parameter.Key + "=" + parameter.Value;
			Debug.Log("FlurryAnalytics.logEvent " + eventName + text);
		}

		public static void logEvent(string eventName, bool isTimed)
		{
			// isTimed is ignored here, so the event is logged as an untimed one; the real plugin
			// starts a timed event that endTimedEvent later closes.
			logEvent(eventName);
		}

		public static void endTimedEvent(string eventName)
		{
			Debug.Log("FlurryAnalytics.endTimedEvent " + eventName);
		}
	}

	public static partial class FlurryAds
	{
		public static void enableAds(bool enableTestAds)
		{
		}

		public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement adSize)
		{
			Debug.Log("FlurryAds.fetchAdsForSpace " + adSpace + ": no ad available");
			if (FlurryAndroidManager.adNotAvailableForSpaceEvent != null)
				FlurryAndroidManager.adNotAvailableForSpaceEvent(adSpace);
		}

		// There is never an ad to show.
		public static void displayAd(string adSpace, FlurryAdPlacement adSize, long timeout)
		{
		}

		public static void removeAd(string adSpace)
		{
		}
	}

	public static partial class FlurryAndroidManager
	{
		public static Action<string> spaceDidReceiveAdEvent;
		public static Action<string> adNotAvailableForSpaceEvent;
		public static Action<string> spaceDidFailToReceiveAdEvent;
		public static Action<string> onAdClosedEvent;
		public static Action<string> onAdClickedEvent;
		public static Action<string> onApplicationExitEvent;
		public static Action<string> onRenderFailedEvent;
	}
}
