// Stand-in for the Upsight plugin (Upsight: content requests and push notifications): plain, each call is logged.
using UnityEngine;

public static partial class Upsight
{
	public static void init(string appToken, string appSecret, string gcmProjectNumber)
	{
		Debug.Log("Upsight.init");
	}

	public static void requestAppOpen()
	{
		Debug.Log("Upsight.requestAppOpen");
	}

	public static void registerForPushNotifications()
	{
		Debug.Log("Upsight.registerForPushNotifications");
	}

	public static void deregisterForPushNotifications()
	{
		Debug.Log("Upsight.deregisterForPushNotifications");
	}
}
