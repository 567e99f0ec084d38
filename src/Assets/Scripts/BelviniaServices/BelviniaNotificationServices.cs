/*
 * Fetches the current account's notifications and turns the JSON reply into Notification objects.
 * GetNotifications builds a query table and hands it to ServiceManager.ProcessRequest as a GET.
 * Its success delegate passes the reply text to ToNotificationEventArgs, which decodes the
 * "response" array field by field. A reply that fails to decode is logged and comes back as an
 * unsuccessful NotificationEventArgs holding the raw text, so onSuccess is invoked in that case
 * too.
 */
using System;
using System.Collections;

/// <summary>
/// Provides access to Belvinia notification services.
/// </summary>
public class BelviniaNotificationServices
{
	/// <summary>
	/// Converts data to notification event arguments.
	/// </summary>
	private static NotificationEventArgs ToNotificationEventArgs(string data)
	{
		// A null hashtable, or a missing or non-array "response", gives a null that throws on use
		// and lands in the catch.
		try
		{
			// Parse.
			Hashtable hashtable = MiniJSON.JsonDecode(data) as Hashtable;

			ArrayList responseArrayList = hashtable["response"] as ArrayList;

			// An empty "response" array yields zero notifications, still marked successful.
			Notification[] notifications = new Notification[responseArrayList.Count];

			// Decode.
			for (int i = 0; i < responseArrayList.Count; i++)
			{
				Hashtable notificationHT = responseArrayList[i] as Hashtable;

				Notification notification = new Notification();
				notification.NotificationID = ServiceManager.Instance.DecodeString(notificationHT, "notification_id");
				notification.NotificationType = ServiceManager.Instance.DecodeString(notificationHT, "notification_type");
				notification.SenderID = ServiceManager.Instance.DecodeString(notificationHT, "sender_id");
				notification.Payload = ServiceManager.Instance.DecodeString(notificationHT, "payload");
				notification.CreationTime = ServiceManager.Instance.DecodeString(notificationHT, "creation_time");
				notification.UpdateTime = ServiceManager.Instance.DecodeString(notificationHT, "update_time");
				notification.IsUnread = ServiceManager.Instance.DecodeBool(notificationHT, "is_unread");

				notifications[i] = notification;
			}

			// Return
			return new NotificationEventArgs(notifications, true);
		}
		catch (Exception e)
		{
			Assets.Scripts.Tools.Utils.Log(e.Message);
		}

		// Reached only after an exception; returns the undecoded text flagged false.
		return new NotificationEventArgs(data, false);
	}

	/// <summary>
	/// Gets the notifications for the current player account.
	/// </summary>
	public static void GetNotifications(NotificationEventHandler onSuccess, BelviNiaEventHandler onError,
		int offset = 0, int limit = 20, bool include_read = false, bool mark_read = false)
	{
		// Build Request.
		string requestURI = "/notification";

		Hashtable hashtable = new Hashtable();

		// Offset 0 or negative is left out of the query.
		if (offset > 0)
		{
			hashtable.Add("offset", offset.ToString());
		}
		// Limit is clamped, so 250 becomes 100; 0 or negative sends no limit at all.
		if (limit > 100)
		{
			limit = 100;
		}
		if (limit > 0)
		{
			hashtable.Add("limit", limit.ToString());
		}
		// The flags go as bool.ToString() text, "True" or "False".
		hashtable.Add("include_read", include_read.ToString());
		hashtable.Add("mark_read", mark_read.ToString());

		ServiceManager.Instance.ProcessRequest(
			delegate (object s, BelviNiaEventArgs e)
			{
				if (onSuccess != null)
				{
					// The reply's string form is treated as the JSON body.
					onSuccess.Invoke(s, ToNotificationEventArgs(e.ToString()));
				}
			}, onError, requestURI, hashtable, true, "GET");
	}
}
