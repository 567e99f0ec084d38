/*
 * Entry panel for the multiplayer tournament from the out-of-tournament screen. It logs in through
 * BelviniaManager, fetches tournament info, waits for any tournament file download, then loads the
 * Tournament scene through Loading. processing blocks repeated login attempts and is cleared on
 * errors, popup dismissal, or just after the info request is made. isFirstLogin marks a first
 * access, which earns a one-off 10000 money grant shown by the Reward labels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TournamentPanel : MonoBehaviour, ConfirmationPopupDelegate
{
    public UILabel LabelReward1;
    public UILabel LabelReward2;
    public GameObject Reward;

    private bool processing = false;
    private bool isFirstLogin;
    
    private List<BelviniaLeaderboardValue> leaderboard;

    private void Start()
    {
        LabelReward1.text = Localization.instance.Get("ID_FB_COIN_REWARD_1") + ":";
        // The 10000 shown here matches the money granted in LoginCompleted.
        LabelReward2.text = 10000 + " " + Localization.instance.Get("ID_FB_COIN_REWARD_2");
        // Reward is shown only on a first access without a login. When already logged in, its
        // active state is left as it was.
        if (BelviniaManager.Instance.IsLogged)
        {
            isFirstLogin = false;
        }
        else if (BelviniaManager.Instance.IsFirstAccess)
        {
            isFirstLogin = true;
            Reward.SetActive(true);
        }
        else
        {
            Reward.SetActive(false);
        }
    }

    private void OnEnable()
    {
        if (OutTourController.Instance != null)
        {
            // Tells the out-of-tournament tutorial that the multiplayer message step has been
            // reached.
            OutTourController.Instance.VerifyTutorialAction(OutTourController.TutorialOutTour_States.MULTIPLAYER_MSG);
        }
    }

    public void ContinueButtonClicked()
    {
        if (processing)
        {
            return;
        }
        processing = true;
        SoundManager.Instance.PlaySound("VALID");
    }

    private void GoToTournamentScene()
    {
        Globals.SCENE_TO_LOAD = "Tournament";
        SceneRedirector.LoadScene("Loading");
    }

    public void OnCloseClick()
    {
        if (OutTourView.Instance != null)
        {
            OutTourView.Instance.SetCurrentPanel(OutTourView.Instance.OutTourPlayPanel);
        }
    }

    public void LoginButtonClicked()
    {
        if (processing)
        {
            return;
        }

        FlurryDataHelper.Instance.PanelVisited(37);
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("stages_played_till_first_time", FlurryDataHelper.Instance.VisitedPanels[37].ToString());
        FlurryPluginManager.LogEvent("nav_multi_fbconnect", dictionary);
        // The loading overlay stays up until the flow ends in a scene load, an error or a popup
        // dismissal.
        OutTourView.Instance.InfiniteLoading.SetActive(true);
        processing = true;
        BelviniaManager.Instance.InitAndLogin(LoginCompleted, LoginError, false);
    } 

    public void PlayButtonClicked()
    {
        Helpers.DebugLog("TournamentPanel::PlayButtonClicked - processing: " + processing.ToString());
        // Entering through Play clears isFirstLogin, so the 10000 grant is not paid, then follows
        // the normal login path.
        isFirstLogin = false;
        LoginButtonClicked();
    }

    private void LoginCompleted()
    {
        // On success, the callback either waits for a pending file or goes straight to the scene.
        // Failures go to LoginError.
        BelviniaManager.Instance.GetTournamentInfo(() =>
        {
            Helpers.DebugLog("TournamentPanel::LoginCompleted - GetTournamentInfo successed");

            // The flag is cleared after paying, so a second pass through LoginCompleted after a
            // download does not pay again.
            if (isFirstLogin)
            {
                isFirstLogin = false;
                GameDataManager.Instance.PlayerStateData.Money += 10000;
                GameDataManager.Instance.PlayerStateData.SaveDynamicData();
            }
            // A non-empty FileURL means a tournament file is still downloading. The coroutine
            // polls until it is cleared.
            if (!string.IsNullOrEmpty(BelviniaManager.Instance.FileURL))
            {
                Coroutiner.StartCoroutine(WaitForTournamentFileDownload());
            }
            else
            {
                if (OutTourView.Instance != null)
                {
                    OutTourView.Instance.InfiniteLoading.SetActive(false);
                }
                FlurryDataHelper.Instance.PanelVisited(38);
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("stages_played_till_first_time", FlurryDataHelper.Instance.VisitedPanels[38].ToString());
                FlurryPluginManager.LogEvent("nav_multi_fb_success", dictionary);
                GoToTournamentScene();
            }
        }, LoginError);
        // processing is cleared right after the request call, not inside the callback.
        processing = false;
    }

    private IEnumerator WaitForTournamentFileDownload()
    {
        // Waits at least one frame, then one more per frame while FileURL is non-empty.
        yield return null;
        while (!string.IsNullOrEmpty(BelviniaManager.Instance.FileURL))
        {
            yield return null;
        }
        Helpers.DebugLog("TournamentPanel::WaitForTournamentFileDownload - DONE");
        // Resets tournament progress and reloads static tournament data from save. If any
        // tournament is present, LoginCompleted runs again and requests info once more.
        GameDataManager.Instance.MultiplayerStateData.ResetTournament();
        GameDataManager.Instance.TournamentsStaticDataList = SaveHelper.LoadStaticTournamentsData();
        if (GameDataManager.Instance.TournamentsStaticDataList.Count > 0)
        {
            OutTourView.Instance.InfiniteLoading.SetActive(false);
            this.LoginCompleted();
        }
        else
        {
            // An empty tournament list is treated as a login failure with a non-empty message, so
            // the error popup appears.
            LoginError("Invalid file");
        }
    }

    private void LoginError(string error)
    {
        Debug.Log("TournamentPanel::LoginError, error: " + error);
        processing = false;
        if (OutTourView.Instance != null && OutTourView.Instance.InfiniteLoading != null)
        {
            OutTourView.Instance.InfiniteLoading.SetActive(false);
            // The popup appears only for a non-empty message and only when the overlay exists. An
            // empty message fails silently.
            if (error != string.Empty)
            {
                ConfirmationPopup.Instance.ShowError(Localization.instance.Get("ID_CONNECTION_ERROR"),
                                                     Localization.instance.Get("ID_CHECK_INTERNET"),
                                                     null);
            }
        }
        if (error == string.Empty)
        {
            processing = false;
        }
    }

    public void popupDismissedWithConfirmation(bool confirmed)
    {
        // Closing the popup hides the overlay and unlocks the buttons for another attempt.
        OutTourView.Instance.InfiniteLoading.SetActive(false);
        processing = false;
    }
}
