/*
 * Schedules, clears and cancels device local notifications through Unity's NotificationServices,
 * as a singleton. ScheduleAllNotifications queues a fixed set of localized messages at set times
 * and skips any time already past. RescheduleAllNotifications gates that on the player's push
 * setting and a saved "LocalNotifications" flag, so the set is queued once until the flag is
 * deleted. Resuming the app clears delivered notifications.
 */
using UnityEngine;
using System;

public class LocalNotificationManager : Singleton<LocalNotificationManager> {

	public void ScheduleLocalNotification(string message, TimeSpan delayToLaunch) {
	}

	public void ScheduleLocalNotification(string message, DateTime timeToLaunch) {
		NotificationServices.ScheduleLocalNotification(new LocalNotification { alertBody = message, fireDate = timeToLaunch });
	}
	
	public void ClearLocalNotifications() {
		NotificationServices.ClearLocalNotifications();
	}
	
	public void CancelLocalNotifications() {
		NotificationServices.CancelAllLocalNotifications();
	}
	
	#region Application Pause
	
	/// <summary>
	/// Unity calls this on both pause and resume. Only resume (pause false) clears notifications,
	/// and scheduled ones stay in place.
	/// </summary>
	public  void OnApplicationPause( bool pause ) {
		if( !pause ) {
			ClearLocalNotifications();
		}
	}
	
	#endregion
	
	/// <summary>
	/// Each time is compared with DateTime.Now before scheduling, so a later call queues only the
	/// ones still ahead. Debug builds also queue test messages.
	/// </summary>
	public void ScheduleAllNotifications() {
		if (Globals.DEBUG_BUILD) {
			if (DateTime.Now < new DateTime(2015, 6, 8, 15, 0, 0)) {
				ScheduleLocalNotification("Test local notification 1", new DateTime(2015, 6, 8, 15, 0, 0));
			}
			if (DateTime.Now < new DateTime(2015, 6, 9, 15, 5, 0)) {
				ScheduleLocalNotification("Test local notification 2", new DateTime(2015, 6, 9, 15, 5, 0));
			}
			if (DateTime.Now < new DateTime(2015, 6, 10, 15, 10, 0)) {
				ScheduleLocalNotification("Test local notification 3", new DateTime(2015, 6, 10, 15, 10, 0));
			}
		}
		
		if (DateTime.Now < new DateTime(2015, 7, 1, 8, 0, 0)) {
			ScheduleLocalNotification(Localization.Localize("ID_LOCAL_PUSH_01_07"), new DateTime(2015, 7, 1, 8, 0, 0));
		}
		if (DateTime.Now < new DateTime(2015, 7, 3, 8, 0, 0)) {
			ScheduleLocalNotification(Localization.Localize("ID_LOCAL_PUSH_03_07"), new DateTime(2015, 7, 3, 8, 0, 0));
		}
		if (DateTime.Now < new DateTime(2015, 7, 4, 11, 0, 0)) {
			ScheduleLocalNotification(Localization.Localize("ID_LOCAL_PUSH_04_07"), new DateTime(2015, 7, 4, 11, 0, 0));
		}
		if (DateTime.Now < new DateTime(2015, 7, 14, 11, 0, 0)) {
			ScheduleLocalNotification(Localization.Localize("ID_LOCAL_PUSH_14_07"), new DateTime(2015, 7, 14, 11, 0, 0));
		}
		if (DateTime.Now < new DateTime(2015, 7, 16, 11, 0, 0)) {
			ScheduleLocalNotification(Localization.Localize("ID_LOCAL_PUSH_16_07"), new DateTime(2015, 7, 16, 11, 0, 0));
		}
		if (DateTime.Now < new DateTime(2015, 7, 25, 11, 0, 0)) {
			ScheduleLocalNotification(Localization.Localize("ID_LOCAL_PUSH_25_07"), new DateTime(2015, 7, 25, 11, 0, 0));
		}
		if (DateTime.Now < new DateTime(2015, 7, 26, 11, 0, 0)) {
			ScheduleLocalNotification(Localization.Localize("ID_LOCAL_PUSH_26_07"), new DateTime(2015, 7, 26, 11, 0, 0));
		}
		if (DateTime.Now < new DateTime(2015, 8, 2, 11, 0, 0)) {
			ScheduleLocalNotification(Localization.Localize("ID_LOCAL_PUSH_02_08"), new DateTime(2015, 8, 2, 11, 0, 0));
		}
		
		// Queues a monthly reminder on day 27 at 11:00 across ten years. The first year starts at
		// month 8 and later years at month 1, which gives 5 + 9 × 12 = 113 candidate times before
		// the past-time check.
		for (int i = 0; i < 10; i++) {
			for (int month = (i == 0) ? 8 : 1; month <= 12; month++) {
				if (DateTime.Now < new DateTime(2015 + i, month, 27, 11, 0, 0)) {
					ScheduleLocalNotification(Localization.Localize("ID_LOCAL_PUSH_27_XX"), new DateTime(2015 + i, month, 27, 11, 0, 0));
				}
			}
		}
	}

	public void RescheduleAllNotifications() {
		if (Singleton<GameDataManager>.Instance.PlayerStateData.PushNotificationsOn) {
			// The saved flag stops repeated calls from cancelling and re-queuing the whole set.
			// Cancelling first keeps an earlier schedule from being doubled.
			if (!SaveHelper.HasSavedData("LocalNotifications")) {
				Singleton<LocalNotificationManager>.Instance.CancelLocalNotifications();
				Singleton<LocalNotificationManager>.Instance.ScheduleAllNotifications();
				SaveHelper.SaveData("LocalNotifications");
			}
		}
		else {
			// Cancel removes pending notifications and Clear removes delivered ones. Deleting the
			// flag makes the set get scheduled again once the setting is turned back on.
			Singleton<LocalNotificationManager>.Instance.CancelLocalNotifications();
			Singleton<LocalNotificationManager>.Instance.ClearLocalNotifications();
			SaveHelper.DeleteData("LocalNotifications");
		}
	}
}
