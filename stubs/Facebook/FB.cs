// Stand-in for the Facebook Unity SDK (FB, FBResult, the delegates, Facebook.HttpMethod): a sign-in service with one
// local user, the one of the settings FB_USER_ID and FB_USER_NAME. Login always succeeds; API answers "/me" with that
// user, friend lists are empty and a picture request answers the address of a blank picture. Answers come at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod
	{
		GET
	}
}

public delegate void InitDelegate();

public delegate void HideUnityDelegate(bool isUnityShown);

public delegate void FacebookDelegate(FBResult result);

public partial class FBResult
{
	public readonly string Text;
	public readonly string Error;

	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}
}

public static partial class FB
{
	// A 1x1 transparent PNG.
	const string BlankPicture = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

	// The login is kept on the device, as the SDK keeps its access token apart from the game's saves: it lasts until
	// Logout, across restarts of the game and the game's reset of its saved data.
	static bool loggedIn
	{
		get { return File.Exists(SessionFile); }
		set
		{
			if (value)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(SessionFile));
				File.WriteAllText(SessionFile, LocalUserId);
			}
			else if (File.Exists(SessionFile))
				File.Delete(SessionFile);
		}
	}

	static string SessionFile
	{
		get { return Path.Combine(Application.persistentDataPath, "Facebook", "session"); }
	}

	public static bool IsLoggedIn
	{
		get { return loggedIn; }
	}

	public static string UserId
	{
		get { return loggedIn ? LocalUserId : string.Empty; }
	}

	public static string AccessToken
	{
		get { return loggedIn ? "local-access-token-" + LocalUserId : string.Empty; }
	}

	public static string AppId
	{
		get { return "000000000000000"; }
	}

	static string LocalUserId
	{
		get { return Setting("FB_USER_ID", "100000000000001"); }
	}

	static string LocalUserName
	{
		get { return Setting("FB_USER_NAME", "Local Player"); }
	}

	static string Setting(string name, string fallback)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? fallback : value;
	}

	// No Facebook screen ever covers the game, so onHideUnity is never called.
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
	{
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		loggedIn = true;
		Debug.Log("FB.Login: " + LocalUserName + " (" + LocalUserId + ")");
		Hashtable answer = new Hashtable();
		answer["is_logged_in"] = true;
		answer["user_id"] = UserId;
		answer["access_token"] = AccessToken;
		if (callback != null)
			callback(new FBResult(MiniJSON.JsonEncode(answer), null));
	}

	public static void Logout()
	{
		loggedIn = false;
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback)
	{
		FBResult result;
		string path = query.Split('?')[0].Trim('/');
		string[] parts = path.Split('/');
		bool me = parts[0] == "me" || parts[0] == LocalUserId;
		Hashtable answer = new Hashtable();
		if (!loggedIn)
			result = new FBResult(null, "Not logged in");
		else if (parts.Length == 1 && me)
		{
			answer["id"] = LocalUserId;
			answer["name"] = LocalUserName;
			result = new FBResult(MiniJSON.JsonEncode(answer), null);
		}
		else if (parts.Length == 2 && me && parts[1] == "friends")
		{
			answer["data"] = new ArrayList();
			result = new FBResult(MiniJSON.JsonEncode(answer), null);
		}
		else if (parts.Length == 2 && parts[1] == "picture")
		{
			string file = Path.Combine(Application.persistentDataPath, "fb_blank_picture.png");
			if (!File.Exists(file))
				File.WriteAllBytes(file, Convert.FromBase64String(BlankPicture));
			Hashtable data = new Hashtable();
			data["url"] = new Uri(file).AbsoluteUri;
			data["is_silhouette"] = true;
			answer["data"] = data;
			result = new FBResult(MiniJSON.JsonEncode(answer), null);
		}
		else
			result = new FBResult(null, "Unknown path: " + query);
		if (callback != null)
			callback(result);
	}

	// There are no friends to ask: the request dialog is cancelled.
	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		if (callback != null)
			callback(new FBResult("{\"cancelled\":true}", null));
	}
}
