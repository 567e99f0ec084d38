using System;
using System.Collections;

/// <summary>
/// Provides access to Belvinia push notification services.
/// </summary>
public class PushNotificationServices
{

	/// <summary>
	/// Converts data to push notification registration event arguments.
	/// </summary>
	private static PushNotificationRegistrationEventArgs ToPushNotificationRegistrationEventArgs(string data)
	{
		try
		{
			// Parse.
			Hashtable hashtable = MiniJSON.JsonDecode(data) as Hashtable;

			// Here the response is expected to be a single object, not an array.
			Hashtable responseHashtable = hashtable["response"] as Hashtable;

			// Decode.
			if (responseHashtable.ContainsKey("id"))
			{
				return new PushNotificationRegistrationEventArgs(responseHashtable["id"].ToString(), true, null);
			}

			return new PushNotificationRegistrationEventArgs(false, data);
		}
		catch (Exception e)
		{
			// Logs the whole exception, including the stack trace, not only the message.
			Assets.Scripts.Tools.Utils.Log(e.ToString());
		}

		return new PushNotificationRegistrationEventArgs(false, data);
	}

	/// <summary>
	/// Registers the specified platform & channels.
	/// </summary>
	/// <param name="onSuccess">On successful.</param>
	/// <param name="onError">On error.</param>
	/// <param name="platform">Platform - iOS, Android, or N (normal).</param>
	/// <param name="channels">Channels - channel names.</param>
	/// <param name="locale">Locale - single locale.</param>
	public static void Registration(PushNotificationRegistrationEventHandler onSuccess, BelviNiaEventHandler onError,
		string platform, string[] channels, string locale)
	{
		// Build Request.
		string requestURI = "/push/registration";

		Hashtable hashtable = new Hashtable();

		ArrayList channelArray = new ArrayList();
		// A null channel name still adds an empty entry, so the list keeps one entry per element
		// of channels. A null channels array throws.
		for (int i = 0; i < channels.Length; i++)
		{
			Hashtable channelHashtable = new Hashtable();
			if (channels[i] != null)
			{
				channelHashtable.Add("channel", channels[i]);
			}

			channelArray.Add(channelHashtable);
		}

		// platform and locale are added even when null.
		hashtable.Add("platform", platform);
		hashtable.Add("locale", locale);
		hashtable.Add("channels", channelArray);

		ServiceManager.Instance.ProcessRequest(
			delegate (object s, BelviNiaEventArgs e)
			{
				if (onSuccess != null)
				{
					onSuccess.Invoke(s, ToPushNotificationRegistrationEventArgs(e.ToString()));
				}
			}, onError, requestURI, hashtable, true, "POST");
	}
}
