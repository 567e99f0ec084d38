/*
 * Sets up the settings screen: the music, sound and push switches start from the saved player
 * state, and a Facebook section shows the logged-in, logged-out or logged-out-with-reward panel.
 * Login goes through BelviniaManager.InitAndLogin with LoginCompleted and LoginError as callbacks,
 * and logout goes through Logout with its own pair. isFirstLogin carries the reward offer from
 * Start to LoginCompleted, which grants 10000 coins once. Error popups use this panel as their
 * delegate, so dismissing them hides the loading indicator.
 */
using UnityEngine;

public class SettingsPanel : MonoBehaviour, ConfirmationPopupDelegate
{
	public SettingsToggle MusicToggle;	
	public SettingsToggle SoundToggle;
	public SettingsToggle PushToggle;

	public UIPanel FB_LoggedIn;
	public UIPanel FB_LoggedOut;
	public UIPanel FB_LoggedOutWithReward;
	
	public UILabel FB_LoggedIn_Label;
	public UITexture FB_LoggedIn_ProfilePhoto;
	
	public UILabel FB_LoggedOut_LabelCoins;
	
	public UIPanel BlockPanel;
	public UILabel LabelCoins;
	public Camera ButtonsCamera;
	
	/// <summary>
	/// True only while the reward panel is offered; the first completed login clears it so the
	/// coins are paid once.
	/// </summary>
	private bool isFirstLogin;
	
	void Start() 
	{
		MusicToggle.SetButton(Singleton<GameDataManager>.Instance.PlayerStateData.MusicOn, ButtonsCamera);
		SoundToggle.SetButton(Singleton<GameDataManager>.Instance.PlayerStateData.SoundOn, ButtonsCamera);
		PushToggle.SetButton(Singleton<GameDataManager>.Instance.PlayerStateData.PushNotificationsOn, ButtonsCamera);
		
		// When this label is not assigned, the whole Facebook section is skipped.
		if (FB_LoggedOut_LabelCoins != null)
		{
			FB_LoggedOut_LabelCoins.text = "" + 10000 + " " + Localization.instance.Get("ID_FB_COIN_REWARD_2");
			
			if(FB.IsLoggedIn)
			{
				// We will authenticate IMMEDIATELY to belvinia
                isFirstLogin = false;
                // The user is already logged in to Facebook, so the backend login runs at once
                // with no coin reward.
                Singleton<BelviniaManager>.Instance.InitAndLogin(LoginCompleted, LoginError, false);
            }
			else
			{
				// We don't know the user is properly logged to Belvinia so let's check this
				if(Singleton<BelviniaManager>.Instance.IsFirstAccess)
				{
                    isFirstLogin = true;
                    FB_LoggedOutWithReward.gameObject.SetActive(true);
				}
				else
				{
                    FB_LoggedOut.gameObject.SetActive(true);
				}
			}
		}
	}

	public void LoginButtonPressed()
	{
		if (OutTourView.Instance != null)
		{
			OutTourView.Instance.InfiniteLoading.SetActive(true);
		}
		
		Singleton<BelviniaManager>.Instance.InitAndLogin(LoginCompleted, LoginError, false);
	}
	
	public void LoginCompleted()
	{
		FB_LoggedIn.gameObject.SetActive(true);
		// The label shows the localized prefix, a line break, then the Facebook user name.
		FB_LoggedIn_Label.text = Localization.instance.Get("ID_FB_LOGGED_AS") + "\n" + Singleton<FacebookManager>.Instance.GetUserName();
		FB_LoggedIn_ProfilePhoto.mainTexture = Singleton<FacebookManager>.Instance.GetProfilePicture();
		
		FB_LoggedOutWithReward.gameObject.SetActive(false);
		FB_LoggedOut.gameObject.SetActive(false);

        if (isFirstLogin)
        {
            isFirstLogin = false;
	        Singleton<GameDataManager>.Instance.PlayerStateData.Money += 10000;
			Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
			
			// Let's update the displayed number
			LabelCoins.text = Singleton<GameDataManager>.Instance.PlayerStateData.Money.ToString();
        }
        
        if (OutTourView.Instance != null)
        {
            OutTourView.Instance.InfiniteLoading.SetActive(false);
        }
	}
	
	public void LoginError(string error)
	{
		Debug.Log("Login error");

		// An empty error string only clears the loading indicator and the block panel, with no
		// popup; any other text shows a connection error.
		if (error == string.Empty)
		{
			if (OutTourView.Instance != null)
			{
				OutTourView.Instance.InfiniteLoading.SetActive(false);
			}
			if (BlockPanel != null)
			{
				BlockPanel.gameObject.SetActive(false);
			}
		}
		else
		{
			if(ConfirmationPopup.Instance != null)
			{
				ConfirmationPopup.Instance.ShowError(Localization.instance.Get("ID_CONNECTION_ERROR"), Localization.instance.Get("ID_CHECK_INTERNET"), this);
			}
		}
	}
	
	public void LogoutButtonPressed()
	{
		OutTourView.Instance.InfiniteLoading.SetActive(true);
		Singleton<BelviniaManager>.Instance.Logout(LogoutComplete, LogoutError);
	}
	
	/// <summary>
	/// Called when the error popup closes, whatever the answer, to hide the loading indicator left
	/// on by the failed request.
	/// </summary>
	public void popupDismissedWithConfirmation(bool confirmed)
	{
		if(OutTourView.Instance != null)
		{
			OutTourView.Instance.InfiniteLoading.SetActive(false);
		}
	}
	
	public void LogoutComplete()
	{
		FB_LoggedIn.gameObject.SetActive(false);
		FB_LoggedOutWithReward.gameObject.SetActive(false);
		FB_LoggedOut.gameObject.SetActive(true);
		
		if(OutTourView.Instance != null)
		{
			OutTourView.Instance.InfiniteLoading.SetActive(false);
		}
	}
	
	public void LogoutError(string error)
	{
		if (error == string.Empty)
		{
			BlockPanel.gameObject.SetActive(false);
		}
		else
		{
			ConfirmationPopup.Instance.ShowError(Localization.instance.Get("ID_CONNECTION_ERROR"), Localization.instance.Get("ID_CHECK_INTERNET"), this);
		}
	}
}
