/*
 * Wraps the Flurry analytics and ads plugin in static calls. StartSession loads or creates a
 * persistent user ID before opening the analytics session. The other methods forward plain and
 * timed events and show or remove a bottom banner under one fixed placement name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Prime31;


public static class FlurryPluginManager
{
	public static void StartSession()
	{
		string flurryUserID = SaveHelper.LoadData("FlurryUserID");

		if (string.IsNullOrEmpty(flurryUserID))
		{
            // Made once: milliseconds since the Unix epoch by local DateTime.Now, an underscore,
            // then a random integer from 0 to 99999999. It is saved, so later launches reuse the
            // same ID.
            flurryUserID = ((DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString() + "_" + UnityEngine.Random.Range(0,100000000);
            SaveHelper.SaveData("FlurryUserID", flurryUserID);
		}

		FlurryAnalytics.setUserID(flurryUserID);
        FlurryAnalytics.startSession("YOUR_FLURRY_API_KEY", Globals.DEBUG_BUILD);

        FlurryAds.enableAds(Globals.DEBUG_BUILD);

	}
	
	public static void LogEvent(string evt)
	{
        FlurryAnalytics.logEvent(evt);
	}
	
	public static void LogEvent(string evt, Dictionary<string, string> parameters)
	{
        FlurryAnalytics.logEvent(evt, parameters);
	}
	
	public static void StartTimedEvent(string evt)
	{
        FlurryAnalytics.logEvent(evt, true);
	}
	
	public static void StopTimedEvent(string evt)
	{
        FlurryAnalytics.endTimedEvent(evt);
	}

	public static void ShowBannerAd()
	{
		Debug.Log("ShowBannerAd - Android");
        FlurryAds.displayAd("LOADING_BANNER", FlurryAdPlacement.BannerBottom, 3500);
	}

	public static void RemoveBannerAd()
	{
		Debug.Log("RemoveBannerAd - Android");
        FlurryAds.removeAd("LOADING_BANNER");
	}
}
