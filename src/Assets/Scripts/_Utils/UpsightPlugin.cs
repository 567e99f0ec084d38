/*
 * Wraps Upsight. Init runs once per instance: it reports an app open and registers for push only
 * if the player enabled it. Every resume reports another app open.
 */
using UnityEngine;

public class UpsightPluginManager : Singleton<UpsightPluginManager> {
    private bool initialized = false;
    
    public void Init() {
        if (!initialized) {
            Upsight.init("YOUR_UPSIGHT_APP_TOKEN", "YOUR_UPSIGHT_APP_SECRET", "YOUR_GCM_SENDER_ID");
            Upsight.requestAppOpen();
            if (Singleton<GameDataManager>.Instance.PlayerStateData.PushNotificationsOn) {
                Upsight.registerForPushNotifications();
            }
            initialized = true;
        }
    }
	
	private void OnApplicationPause(bool pauseStatus) {
		if (!pauseStatus) {
			Upsight.requestAppOpen();
		}
	}
	
	/// <summary>
	/// While the setting is on, registration happens once per saved "RemoteNotifications" flag.
	/// Turning it off deregisters and deletes the flag, so re-enabling registers again.
	/// </summary>
	public void RegisterAgainIfNeededForPushNotifications() {
		if (Singleton<GameDataManager>.Instance.PlayerStateData.PushNotificationsOn) {
			if (!SaveHelper.HasSavedData("RemoteNotifications"))
			{
				Upsight.registerForPushNotifications();
				SaveHelper.SaveData("RemoteNotifications");
			}
		}
		else {
			Upsight.deregisterForPushNotifications();
			SaveHelper.DeleteData("RemoteNotifications");
		}
	}
}
