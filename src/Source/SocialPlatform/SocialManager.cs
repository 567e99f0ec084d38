/*
 * Wraps Google Play Games behind Unity's Social API for sign-in, leaderboards and achievements.
 * Start configures and activates the Play Games platform, making it Social.Active, and immediately
 * tries a silent sign-in; ProcessAuthentication stores the local user only when that succeeds.
 * Score and achievement reports turn game values into platform ids through
 * SocialLeaderboardsAndAchievementsIDs. They are skipped when the stored user is null or no id
 * exists. OnGameCenterButtonClick and UpdateGameCenterButton drive one UI button that signs in,
 * opens achievements or opens a leaderboard, depending on sign-in state and arguments.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;


public class SocialManager : Singleton<SocialManager> 
{
    /// <summary>
    /// Set only by a successful ProcessAuthentication and never cleared here. The report methods
    /// use it as their sign-in gate, while IsLoggedIn asks the platform directly.
    /// </summary>
    private ILocalUser User;

    public SocialManager()
    { 
    }

    void Start()
    {
        Helpers.DebugLog("SocialManager --- Started.");

        // Uses the default configuration; it is initialized before Activate so the activated
        // platform uses it.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        // A silent attempt at startup, so no sign-in screen appears; a later Auth() from the
        // button allows the interactive flow.
        Auth(true);
    }

    public void Init()
    {
        Helpers.DebugLog("SocialManager --- Created.");
    }

    public void Auth(bool silent = false)
    {
        Helpers.DebugLog("SocialManager --- Auth.");

        if (Social.Active is PlayGamesPlatform)
        {
            ((PlayGamesPlatform)Social.Active).Authenticate(ProcessAuthentication, silent);
        }
    }

    void ProcessAuthentication(bool success)
    {
        if (success)
        {
            Helpers.DebugLog("SocialManager --- Authenticated social platform.");
            User = Social.localUser;
        }
        else
        {
            Helpers.DebugLog("SocialManager --- Failed to authenticate social platform.");
        }
    }

#region LEADERBOARDS

    public void ShowLeaderboard(JerseyType type = JerseyType.UNKNOWN, /* for stages */ int stageId = -1)
    {
        string leaderboardId = SocialLeaderboardsAndAchievementsIDs.GetLeaderboardId(type, stageId);

        // There are three outcomes. A known id on Play Games opens that specific board. A known id
        // on any other platform opens the generic leaderboard list. A null id, for example for
        // WHITE or the default arguments, also opens the generic list.
        if (leaderboardId != null)
        {
            if (Social.Active is PlayGamesPlatform)
            {
                ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI(leaderboardId);
                Helpers.DebugLog("SocialManager --- Showing leaderboard UI - " + leaderboardId);
            }
            else
            {
                Social.ShowLeaderboardUI();
                Helpers.DebugLog("SocialManager --- Showing generic leaderboard UI - because GooglePlay is not available");
            
            }
        }
        else
        {
            Social.ShowLeaderboardUI();
            Helpers.DebugLog("SocialManager --- Showing generic leaderboard UI.");
        }
    }

    public void ReportLeaderboardScore(long score, JerseyType type = JerseyType.UNKNOWN, /* for stages */ int stageId = -1)
    {
        if (User != null)
        {
            string leaderboardId = SocialLeaderboardsAndAchievementsIDs.GetLeaderboardId(type, stageId);
            if (leaderboardId != null)
            {
                // The score is reported asynchronously, and the callback only logs the result, so
                // a failed submission is not retried.
                Social.ReportScore(score, leaderboardId, ReportLeaderboardScoreCallback);
                Helpers.DebugLog("SocialManager --- Reporting leaderboard score, score: " + score.ToString("0.0000") + ", on leaderboard: " + leaderboardId);
            }
            else
            {
                Helpers.DebugLog("SocialManager --- Couldnt report leaderboard score because leaderboardId is NULL - JerseyType: " + type.ToString()
                    + ", stageId: " + stageId.ToString());
            }
        }
        else
        {
            Helpers.DebugLog("SocialManager --- Couldnt report leaderboard score because user is not logged in.");
        }
    }

    private void ReportLeaderboardScoreCallback(bool result)
    {
        if (result)
        {
            Helpers.DebugLog("SocialManager --- Successfully reported leaderboard score.");
        }
        else
        {
            Helpers.DebugLog("SocialManager --- Failed to report leaderboard score.");
        }
    }

    void SubmitScoreSucceeded(string leaderboardId)
    {
        Helpers.DebugLog("SocialManager -- SubmitScoreSucceeded " + leaderboardId);
    }

    void SubmitScoreFailed(string leaderboardId, string error)
    {
        Helpers.DebugLog("SocialManager -- SubmitScoreFailed " + leaderboardId + " " + error);
    }

#endregion

    public void ShowAchievements()
    {
        Helpers.DebugLog("SocialManager --- Showing achievement UI.");
        Social.ShowAchievementsUI();
    }

    public void ReportAchievement(ChallengeType challengeType)
    {
        if (User != null)
        {
            string achievementId = SocialLeaderboardsAndAchievementsIDs.GetAchievementId(challengeType);

            if (achievementId != null)
            {
                // 100 percent progress unlocks the achievement outright; no partial progress is
                // tracked here.
                Social.ReportProgress(achievementId, 100.0f, ReportAchievementCallback);
                Helpers.DebugLog("SocialManager --- Reported achievement with id: " + achievementId);
            }
            else
            {
                Helpers.DebugLog("SocialManager --- Couldnt report achievement because there is a problem with achievements - id: " +
                                (achievementId == null ? "NULL" : achievementId));
            }
        }
        else
        {
            Helpers.DebugLog("SocialManager --- Couldnt report achievement because user is not logged in.");
        }
    }

    private void ReportAchievementCallback(bool result)
    {
        if (result)
        {
            Helpers.DebugLog("SocialManager --- Successfully reported achievement progress.");
        }
        else
        {
            Helpers.DebugLog("SocialManager --- Failed to report achievement.");
        }
    }

    void UpdateAchievementSucceeded(string achievementId)
    {
        Helpers.DebugLog("SocialManager --- Successfully reported achievement progress: " + achievementId);
    }

    void UpdateAchievementFailed(string achievementId, string error)
    {
        Helpers.DebugLog("SocialManager --- Failed to report achievement: " + achievementId + " " + error);
    }

    public void OnGameCenterButtonClick(JerseyType type = JerseyType.UNKNOWN, /* for stages */ int stageId = -1)
    {
        // flurry
        Singleton<FlurryDataHelper>.Instance.PanelVisited(9);

        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams = FlurryDataHelper.AddParam(eventParams, "stage_tour_ID");
        // This value is read after PanelVisited(9) has been recorded above.
        eventParams.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[9].ToString());
        FlurryPluginManager.LogEvent("nav_game_center", eventParams);

        bool isLoggedIn = IsLoggedIn();

        // When signed out, the click only starts an interactive sign-in, and the user must click
        // again to see achievements or a leaderboard.
        if (!isLoggedIn)
        {
            Helpers.DebugLog("SocialManager --- Button clicked but not loged int, trying to Authenticate.");

            Auth();
        }
        else if (type == JerseyType.UNKNOWN && stageId == -1)
        {
            Helpers.DebugLog("SocialManager --- Button clicked - to show achievements.");

            // show all achievements
            ShowAchievements();
        }
        else
        {
            Helpers.DebugLog("SocialManager --- Button clicked - to show leaderboards.");

            // show leaderboards
            ShowLeaderboard(type, stageId);
        }
    }

    /// <summary>
    /// Called with the caller's stored timer; it returns the new value, which the caller stores
    /// back. Example: with 0.01 left and a 0.016 s frame, the timer becomes -0.006, so the button
    /// is refreshed and 5.0 is returned.
    /// </summary>
    public static float UpdateGameCenterButton(bool enabled, UISprite buttonSprite, GameObject button, float updateTimer, bool achievement = false)
    {
        // delay
        updateTimer -= Time.deltaTime;
        if (updateTimer <= 0)
        {
            // While the sprite's grandparent is inactive the timer is not reset. It keeps falling
            // below zero, and this check repeats on every call until the panel is shown.
            if (buttonSprite.parent.parent.gameObject.activeSelf && buttonSprite.parent.parent.gameObject.activeInHierarchy)
            {
                updateTimer = 5.0f;

                bool isLoggedIn = IsLoggedIn();
                button.SetActive(enabled);
                // When signed out, the sign-in icon is shown; otherwise the achievement flag picks
                // the achievements icon or the leaderboards icon.
                buttonSprite.spriteName = !isLoggedIn ? "googlePlayGamesSingInIcon" : (achievement ? "googlePlayGamesAchievementsIcon" : "googlePlayGamesLeaderboardsIcon");
            }
        }

        return updateTimer;
    }

    public static bool IsLoggedIn()
    {
        bool isSignedIn = Singleton<SocialManager>.Instance.User != null;

        // The result depends only on Play Games authentication, so it is false whenever another
        // platform is active.
        isSignedIn = (Social.Active is PlayGamesPlatform && ((PlayGamesPlatform)Social.Active).IsAuthenticated()) ? true : false;

        return isSignedIn;
    }
}
