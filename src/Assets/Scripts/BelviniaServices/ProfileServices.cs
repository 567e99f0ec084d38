/*
 * Reads and writes player profile sections. Profile holds a name and key/value properties.
 * ToProfileEventArgs decodes a reply's "response" array into Profile objects, logging any failure
 * and returning the raw text flagged unsuccessful. GetProfile and GetProfiles send GETs with their
 * parameters appended to the URI. GetProfile's reply is decoded, while GetProfiles hands the raw
 * reply to its handler. UpdateProfile turns Profiles into a list of tables, sends them as a PUT
 * via ProcessRequestArray and reports the result as a boolean.
 */
using System;
using System.Collections;

/// <summary>
/// Profile.
/// </summary>
public class Profile
{
	/// <summary>
	/// Gets or sets the name.
	/// </summary>
	/// <value>The name.</value>
	public string Name { get; set; }

	/// <summary>
	/// Gets or sets the properties.
	/// </summary>
	/// <value>The properties.</value>
	public KeyValue[] Properties { get; set; }

	public Profile()
	{
	}

	public Profile(string Name, KeyValue[] Properties)
	{
		this.Name = Name;
		this.Properties = Properties;
	}

	public override string ToString()
	{
		// Properties is an array, so it formats as its type name, not its entries.
		return string.Format("[Profile: Name={0}, Properties={1}]", Name, Properties);
	}
}

/// <summary>
/// Provides access to Belvinia profile services.
/// </summary>
public class ProfileServices
{

	#region ToProfileEventArgs

	/// <summary>
	/// Converts data to profile event arguments.
	/// </summary>
	private static ProfileEventArgs ToProfileEventArgs(string data)
	{
		try
		{
			// Parse.
			Hashtable hashtable = MiniJSON.JsonDecode(data) as Hashtable;

			// A missing or non-array "response" leaves null, and reading Count throws into the
			// catch.
			ArrayList responseArrayList = hashtable["response"] as ArrayList;

			Profile[] profile = new Profile[responseArrayList.Count];

			// Decode.
			for (int i = 0; i < responseArrayList.Count; i++)
			{
				Hashtable profileHT = responseArrayList[i] as Hashtable;

				Profile prf = new Profile();
				prf.Name = ServiceManager.Instance.DecodeString(profileHT, "name");
				// Each property entry is read from the keys "name" and "value".
				prf.Properties = ServiceManager.Instance.DecodeKeyValueArray(profileHT, "properties", "name", "value");

				profile[i] = prf;
			}

			// Return
			return new ProfileEventArgs(profile, true);
		}
		catch (Exception e)
		{
			Assets.Scripts.Tools.Utils.Log(e.Message);
		}

		// Reached only after an exception.
		return new ProfileEventArgs(data, false);
	}

	#endregion

	#region GetProfile

	/// <summary>
	/// Gets the profile data.
	/// </summary>
	public static void GetProfile(ProfileEventHandler onSuccess, BelviNiaEventHandler onError, string section_names)
	{
		// Build Request.
		string requestURI = "/profile?section_name=" + section_names;

		// section_names goes into the query as given, and no body is sent.
		ServiceManager.Instance.ProcessRequest(
			delegate (object s, BelviNiaEventArgs e)
			{
				if (onSuccess != null)
				{
					onSuccess.Invoke(s, ToProfileEventArgs(e.ToString()));
				}
			}, onError, requestURI, null, true, "GET");
	}
	#endregion

	#region GetProfiles

	/// <summary>
	/// Gets the profile data.
	/// </summary>
	public static void GetProfiles(BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError, string section_names,
		string[] accountIDs)
	{
		// Build Request.
		string requestURI = "/profiles/from/account_ids?section_names=" + section_names + "&account_ids=";

		// Every ID but the last gets a trailing comma, then the last is appended. For example,
		// ["a","b","c"] gives "a,b,c". An empty array leaves account_ids empty.
		for (int i = 0; i < accountIDs.Length - 1; i++)
		{
			requestURI += accountIDs[i] + ",";
		}
		if (accountIDs.Length > 0)
		{
			requestURI += accountIDs[accountIDs.Length - 1];
		}

		// The reply reaches onSuccess undecoded.
		ServiceManager.Instance.ProcessRequest(onSuccess, onError, requestURI, null, true, "GET");
	}
	#endregion

	#region UpdateProfile

	/// <summary>
	/// Updates the profile.
	/// </summary>
	public static void UpdateProfile(BooleanEventHandler onSuccess, BelviNiaEventHandler onError, Profile[] requests)
	{
		// Build Request.
		string requestURI = "/profile";

		ArrayList requestArray = new ArrayList();

		for (int i = 0; i < requests.Length; i++)
		{
			Hashtable hashtable = new Hashtable();
			// A null Name or Properties is left out, so each entry carries only the fields that
			// are set.
			if (requests[i].Name != null)
			{
				hashtable.Add("name", requests[i].Name);
			}
			if (requests[i].Properties != null)
			{
				// Properties are written with the same "name"/"value" keys that ToProfileEventArgs
				// reads.
				hashtable.Add("properties", ServiceManager.Instance.CreateKeyValueArrayList(requests[i].Properties, "name", "value"));
			}

			requestArray.Add(hashtable);
		}

		ServiceManager.Instance.ProcessRequestArray(
			delegate (object s, BelviNiaEventArgs e)
			{
				if (onSuccess != null)
				{
					// The reply text is reduced to a boolean result by ToBooleanEventArgs.
					onSuccess.Invoke(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
				}
			}, onError, requestURI, requestArray, true, "PUT", null);
	}

	#endregion
}
