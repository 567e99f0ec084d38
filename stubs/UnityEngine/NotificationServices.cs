// Stand-in for the Unity engine (UnityEngine): the device's local notifications (NotificationServices, LocalNotification).
// No device here: the scheduled notifications are kept (message, time) and each call is logged.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class LocalNotification
	{
		public string alertBody { get; set; }
		public DateTime fireDate { get; set; }
	}

	public static class NotificationServices
	{
		internal static readonly List<LocalNotification> scheduled = new List<LocalNotification>();

		public static LocalNotification[] scheduledLocalNotifications
		{
			get { return scheduled.ToArray(); }
		}

		public static void ScheduleLocalNotification(LocalNotification notification)
		{
			Debug.Log("NotificationServices.ScheduleLocalNotification " + notification.fireDate.ToString("yyyy-MM-dd HH:mm") + ": " + notification.alertBody);
			scheduled.Add(notification);
		}

		// Clears the notifications already delivered (none are kept here); the scheduled ones stay.
		public static void ClearLocalNotifications()
		{
			Debug.Log("NotificationServices.ClearLocalNotifications");
		}

		public static void CancelAllLocalNotifications()
		{
			Debug.Log("NotificationServices.CancelAllLocalNotifications");
			scheduled.Clear();
		}
	}
}
