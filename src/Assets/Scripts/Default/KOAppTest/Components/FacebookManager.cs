/*
 * Wraps the FB SDK in one shared manager that handles initialization, login, logout, loading the
 * friend list with photos, and app-request invites. A private state field decides which public
 * calls are accepted, and the asynchronous SDK callbacks return it to INITIALIZED when a step
 * finishes or fails. Login completes only after two separate requests succeed, one for profile
 * info and one for the profile photo. Two flags track them, so either may arrive first. Friend
 * photos load one at a time, each picture callback starting the next, and the player is appended
 * last.
 */
using UnityEngine;
using System.Collections;
using Facebook;
using Facebook.MiniJSON;
using System.Collections.Generic;

/// <summary>
/// Holder for one user; Photo is filled only after its picture loads, or copied from the cached
/// profile texture for the player's own entry.
/// </summary>
public class FacebookUser
{
    public string ID;
    public string Name;
    public Texture Photo;
}

public class FacebookManager : Singleton<FacebookManager>
{
    /// <summary>
    /// Init needs NOT_INITIALIZED, Login accepts NOT_INITIALIZED or INITIALIZED, and GetFriends and
    /// Logout need INITIALIZED; the other values mark an SDK call in flight.
    /// </summary>
    private enum FacebookManagerState
    {
        NOT_INITIALIZED = 0,
        INITIALIZING,
        INITIALIZED,
        LOGGING_IN,
        LOGGING_OUT,
        RETRIEVING_FRIENDS
    }

    public delegate void Callback();
    public delegate void ErrorCallback(string error);
    public delegate void FriendsCallback(List<FacebookUser> friends);
    public delegate void LoadPictureCallback(Texture texture);

    private FacebookManagerState state = FacebookManagerState.NOT_INITIALIZED;
    /// <summary>
    /// Becomes non-null once the info request returns and is cleared by Logout; IsLoggedIn and the
    /// user getters key off it rather than the SDK session. It holds at most a "name" entry.
    /// </summary>
    private Dictionary<string, string> profile = null;
    private Texture profileTexture = null;

    private Callback loginCallback = null;
    private ErrorCallback loginErrorCallback = null;
    private Callback logoutCallback;
    private FriendsCallback friendsCallback = null;
    private ErrorCallback friendsErrorCallback = null;

    /// <summary>
    /// Each login callback sets its own flag, and whichever callback arrives second sees the other
    /// flag set and completes the login.
    /// </summary>
    private bool hasLoadedProfileInfo = false;
    private bool hasLoadedProfilePhoto = false;

    /// <summary>
    /// The list stays null until loaded. Once set, GetFriends returns it without a new request
    /// until Logout clears it.
    /// </summary>
    private List<FacebookUser> friends = null;
    /// <summary>
    /// Recipient list for invites, filled alongside friends and excluding the player.
    /// </summary>
    private string[] friendIds = null;
    /// <summary>
    /// Index of the friend whose picture is being fetched in the sequential photo chain.
    /// </summary>
    private int friendPhotosRequestControl = 0;

    private Callback inviteFriendsCallback = null;

    public bool IsLoggedIn
    {
        get
        {
			return profile != null;
        }
    }

    public void Init()
    {
        if (state != FacebookManagerState.NOT_INITIALIZED)
            return;

        state = FacebookManagerState.INITIALIZING;

        FB.Init(SetInit, OnHideUnity);
    }

    public void Login(Callback callback, ErrorCallback errorCallback)
    {
        // A busy state reports an error, yet still calls FB.Init with SetInit, so a completed init
        // moves the state to INITIALIZED.
        if (state != FacebookManagerState.NOT_INITIALIZED && state != FacebookManagerState.INITIALIZED)
        {
            if (errorCallback != null)
                errorCallback("Wrong state on FacebookManager");

            FB.Init(SetInit, OnHideUnity);

            return;
        }

        // These are stored before branching because the later asynchronous callbacks (SetLogin,
        // GetInfoCallback, MyPictureCallback) read them from the fields.
        loginErrorCallback = errorCallback;
        loginCallback = callback;

        if (state == FacebookManagerState.INITIALIZED)
        {   
            // A cached profile means login already finished, so success is reported immediately
            // with no SDK call.
            if (profile != null)
            {
                if (callback != null)
                    callback();
            }
            else
                Login();
        }
        else if (state == FacebookManagerState.NOT_INITIALIZED)
            InitAndLogin();
    }

    /// <summary>
    /// Runs synchronously: LOGGING_OUT holds only inside this call, all cached user data is dropped
    /// so the next GetFriends reloads, and the callback runs after the state is back to
    /// INITIALIZED.
    /// </summary>
    public void Logout(Callback callback)
    {
        if (state != FacebookManagerState.INITIALIZED)
            return;

        state = FacebookManagerState.LOGGING_OUT;
        logoutCallback = callback;

        FB.Logout();
        profile = null;
        profileTexture = null;
        hasLoadedProfileInfo = false;
        hasLoadedProfilePhoto = false;
        friends = null;
        friendIds = null;

        state = FacebookManagerState.INITIALIZED;

        if (logoutCallback != null)
            logoutCallback();
    }

    public void GetFriends(FriendsCallback callback, ErrorCallback errorCallback)
    {
        if (state != FacebookManagerState.INITIALIZED)
        {
            if (errorCallback != null)
                errorCallback("GetFriends : Wrong state on FacebookManager " + state.ToString());

            return;
        }

        friendsCallback = callback;
        friendsErrorCallback = errorCallback;
        
        // A cached list already contains the player's own entry, appended when it was loaded.
        if (friends != null)
        {
            if (friendsCallback != null)
                friendsCallback(friends);
        }
        else
            LoadFriends();
    }

    public string GetUserName()
    {
        if (profile == null)
            return string.Empty;

        return profile["name"];
    }

    /// <summary>
    /// Returns the SDK's id, but only once a profile is cached.
    /// </summary>
    public string GetUserId()
    {
        if (profile == null)
            return string.Empty;

        return FB.UserId;
    }

    public string GetAppId()
    {
        if (state != FacebookManagerState.INITIALIZED)
            return string.Empty;

        return FB.AppId;
    }

    public string GetAccessToken()
    {
        if (profile == null)
            return string.Empty;

        return FB.AccessToken;
    }

    public Texture GetProfilePicture()
    {
        return profileTexture;
    }

    public void InviteFriends(Callback callback)
    {
        // When not logged in, the callback runs at once and no request is sent.
        if (IsLoggedIn == false)
        {
            if (callback != null)
                callback();
        }
        else
        {
            inviteFriendsCallback = callback;

            string message = Localization.instance.Get("ID_FB_INVITE_MSG");
            string title = Localization.instance.Get("ID_FB_INVITE_TITLE");
            // friendIds stays null until GetFriends has loaded the list.
            FB.AppRequest(message, null, null, friendIds, null, string.Empty, title, FriendCallback);
        }
    }

    /// <summary>
    /// Ignores the result, so the caller's callback runs whatever the request outcome.
    /// </summary>
    private void FriendCallback(FBResult result)
    {
        if (inviteFriendsCallback != null)
            inviteFriendsCallback();
    }

    private void SetInit()
    {
        state = FacebookManagerState.INITIALIZED;
    }

    private void InitAndLogin()
    {
        if (state != FacebookManagerState.NOT_INITIALIZED)
            return;

        state = FacebookManagerState.INITIALIZING;

        FB.Init(SetInitAndLogin, OnHideUnity);
    }

    private void SetInitAndLogin()
    {
		// Both branches end INITIALIZED; an existing SDK session skips the login dialog and goes
		// straight to fetching profile data.
		if (FB.IsLoggedIn)
		{
			state = FacebookManagerState.INITIALIZED;
			OnLoggedIn();
		}
		else if (!FB.IsLoggedIn)
		{
			state = FacebookManagerState.INITIALIZED;
			Login();
		}
    }

    private void Login()
    {
        state = FacebookManagerState.LOGGING_IN;


        if (FB.IsLoggedIn)
		{
			OnLoggedIn();
		}
		else
		{
			// Requests the email and user_friends permissions; SetLogin receives the outcome.
			FB.Login("email,user_friends", SetLogin);
		}
    }

    private void SetLogin(FBResult result)
    {
        if (FB.IsLoggedIn)
			OnLoggedIn();
        else
        {
            // The reset to INITIALIZED sits inside the null check, so it happens only when an
            // error callback was supplied.
            if (loginErrorCallback != null)
            {
                state = FacebookManagerState.INITIALIZED;

                loginErrorCallback(result.Error);
            }
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        // When the SDK hides the game, it is paused through GameplayController if one exists,
        // otherwise time is frozen; regaining focus reverses this.
        if (!isGameShown)
        {
            // pause the game - we will need to hide
            if (GameplayController.Instance != null)
                GameplayController.Instance.Pause(true);
            else
                Time.timeScale = 0;
        }
        else
        {
            // start the game back up - we're getting focus again
            if (GameplayController.Instance != null)
                GameplayController.Instance.Pause(false);
            else
                Time.timeScale = 1;
        }
    }

    private void LoadFriends()
    {
        state = FacebookManagerState.RETRIEVING_FRIENDS;

        FB.API("/me/friends", HttpMethod.GET, GetFriendsCallback);
    }

    private void GetFriendsCallback(FBResult response)
    {
        if (response.Error != null)
        {
            state = FacebookManagerState.INITIALIZED;

            if (friendsErrorCallback != null)
                friendsErrorCallback(response.Error);
        }
        else
        {
            // Expects a top-level object whose "data" array holds objects with "id" and "name".
            Dictionary<string, object> data = Json.Deserialize(response.Text) as Dictionary<string, object>;

            object valueId = null;
            if (data.TryGetValue("data", out valueId))
            {
                List<object> arrayOfItems = (List<object>)valueId;

                friends = new List<FacebookUser>();

                // Sized from the response, so it always matches the friend count before the player
                // is appended.
                friendIds = new string[arrayOfItems.Count];
                int idsIndex = 0;

                foreach (Dictionary<string, object> item in arrayOfItems)
                {
                    FacebookUser friend = new FacebookUser();

                    friend.ID = (string)item["id"];
                    friend.Name = (string)item["name"];

                    friends.Add(friend);

                    friendIds[idsIndex++] = friend.ID;
                }

                // Starts the picture chain at index 0; GetFriendsPictureCallback continues it.
                if (friends.Count > 0)
                {
                    friendPhotosRequestControl = 0;
                    LoadPicture(GetPictureURL(friends[0].ID, 128, 128), GetFriendsPictureCallback);
                }
                else
                {
                    // With no friends, the result is a list holding only the player.
                    IncludeUserOnFriendList();

                    state = FacebookManagerState.INITIALIZED;

                    if (friendsCallback != null)
                        friendsCallback(friends);
                }
            }
            else
            {
                state = FacebookManagerState.INITIALIZED;

                if (friendsErrorCallback != null)
                    friendsErrorCallback("Response Wrong Format");
            }
        }
    }

    /// <summary>
    /// Appends the player last, so friends.Count is friendIds.Length + 1; the photo is the cached
    /// profile texture.
    /// </summary>
    private void IncludeUserOnFriendList()
    {
        //Add the user itself 
        FacebookUser me = new FacebookUser();
        me.ID = GetUserId();
        me.Name = GetUserName();
        me.Photo = GetProfilePicture();

        friends.Add(me);
    }

    private void GetFriendsPictureCallback(Texture texture)
    {
        // A failed picture aborts the chain, but friends is already non-null, so a later
        // GetFriends returns this partial list without the player entry.
        if (texture == null)
        {
            state = FacebookManagerState.INITIALIZED;

            if (friendsErrorCallback != null)
                friendsErrorCallback("Picture request failed");
        }
        else
        {
            // With three friends, indexes 0, 1 and 2 load in turn; when the counter reaches 3 it
            // equals Count, the player is appended and the callback fires.
            friends[friendPhotosRequestControl].Photo = texture;
            friendPhotosRequestControl++;
            if (friendPhotosRequestControl < friends.Count)
                LoadPicture(GetPictureURL(friends[friendPhotosRequestControl].ID, 128, 128), GetFriendsPictureCallback);
            else
            {
                IncludeUserOnFriendList();

                state = FacebookManagerState.INITIALIZED;

                if (friendsCallback != null)
                    friendsCallback(friends);
            }
        }
    }

    /// <summary>
    /// Both requests run concurrently, and login finishes in whichever of their callbacks arrives
    /// second.
    /// </summary>
    private void OnLoggedIn()
    {
        // request user info from facebook
        FB.API("/me?fields=id,name", HttpMethod.GET, GetInfoCallback);

        // request user photo from facebook
        LoadPicture(GetPictureURL("me", 128, 128), MyPictureCallback);
    }

    private void GetInfoCallback(FBResult result)
    {
        if (result.Error != null)
        {
            state = FacebookManagerState.INITIALIZED;

            if (loginErrorCallback != null)
                loginErrorCallback(result.Error);
        }

        else
        {
            // The profile is stored even if the photo later fails, so IsLoggedIn turns true from
            // here.
            profile = DeserializeJSONProfile(result.Text);
            hasLoadedProfileInfo = true;

            //Try to set login as done in case we already got the picture
            if (hasLoadedProfilePhoto)
            {
                state = FacebookManagerState.INITIALIZED;

                if (loginCallback != null)
                    loginCallback();
            }
        }
    }

    private void MyPictureCallback(Texture texture)
    {
        if (texture == null)
        {
            state = FacebookManagerState.INITIALIZED;

            if (loginErrorCallback != null)
                loginErrorCallback("Picture request failed");
        }
        else
        {
            profileTexture = texture;
            hasLoadedProfilePhoto = true;

            //Try to set login as done in case we already got the info
            if (hasLoadedProfileInfo)
            {
                state = FacebookManagerState.INITIALIZED;

                if (loginCallback != null)
                    loginCallback();
            }
        }
    }

    /// <summary>
    /// Keeps only "name"; a response without it still yields an empty, non-null dictionary.
    /// </summary>
    private Dictionary<string, string> DeserializeJSONProfile(string response)
    {
        var dictionary = Json.Deserialize(response) as Dictionary<string, object>;
        object nameH = null;

        Dictionary<string, string> retorno = new Dictionary<string, string>();
        if (dictionary.TryGetValue("name", out nameH))
        {
            retorno["name"] = (string)nameH;
        }
        return retorno;
    }


    /// <summary>
    /// GetPictureURL("me", 128, 128) yields
    /// "/me/picture?g&amp;width=128&amp;height=128&amp;redirect=false".
    /// </summary>
    private string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
    {
        string url = string.Format("/{0}/picture", facebookID);
        string query = width != null ? "&width=" + width.ToString() : string.Empty;
        query += height != null ? "&height=" + height.ToString() : string.Empty;
        query += type != null ? "&type=" + type : string.Empty;
        query += "&redirect=false";

        // Always true, because the redirect parameter is appended unconditionally.
        if (query != string.Empty)
            url = url + ("?g" + query);

        return url;
	}

    /// <summary>
    /// Coroutine that waits for the WWW download to finish before passing its texture on.
    /// </summary>
    private IEnumerator LoadPictureEnumerator(string url, LoadPictureCallback callback)
    {
        WWW www = new WWW(url);
        yield return www;

        if (callback != null)
            callback(www.texture);
    }
	
    private void LoadPicture(string url, LoadPictureCallback callback)
    {
        // Two steps: the API call with redirect=false returns JSON holding the image address, then
        // that address is downloaded. An API error passes null, which callers treat as failure.
        FB.API(url, HttpMethod.GET, result => 
    	{
	       if (result.Error != null)
	       {
	           if (callback != null)
	               callback(null);
	           return;
	       }
			
	       var urlPicture = DeserializePictureURLString(result.Text);   
           StartCoroutine(LoadPictureEnumerator(urlPicture, callback));
        });
    }

    private string DeserializePictureURLString(string response)
	{
	    return DeserializePictureURLObject(Json.Deserialize(response));
	}

	/// <summary>
	/// Expects {"data":{"url":...}}; a missing url returns null.
	/// </summary>
	private string DeserializePictureURLObject(object pictureObj)
	{
	    var picture = (Dictionary<string, object>)(((Dictionary<string, object>)pictureObj)["data"]);
        object urlH = null;
        if (picture.TryGetValue("url", out urlH))
        {
            return (string)(urlH);
        }
        return null;
   	}
	
}
