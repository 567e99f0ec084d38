/*
 * Runs the tournament screen. It has three tabs (rewards, ranking, play) and a shop, shows one
 * UIPanel at a time, keeps the currency label in step with the player's money, and handles back
 * navigation. A static Instance is set in Start and cleared in OnDestroy. isProcessing guards
 * against repeated taps: each handler sets it before acting, and SetCurrentPanel or UnlockButtons
 * clears it. Tab handlers log an analytics event with participation count and rank before
 * switching. Back returns from the shop to the saved PreviousPanel, moves from matchmaking back to
 * difficulty selection, or fades out and loads the Loading scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TournamentOverView : MonoBehaviour
{
    public static TournamentOverView Instance;

    public UIToggle RewardsToggle;
    public UIToggle RankingToggle;
    public UIToggle PlayToggle;

    public UIPanel RewardsPanel;
    public UIPanel TournamentRankingPanel;
    public UIPanel PlayPanel;
    public UIPanel ShopPanel;

    public UIPanel CurrentPanel;
    public UIPanel PreviousPanel;

    public UILabel CurrencyLabel;

    public GameObject TopUI;
    public GameObject BottomUI;
    public GameObject background;
    public GameObject InfiniteLoading;
    public UIButton helpButton;
    public GlowAnimation StageButtonAnim;

    /// <summary>
    /// Shared by the rewards and play handlers: the first selection through either is silent. The
    /// ranking tab keeps its own flag.
    /// </summary>
    private bool isPlayedFirstTime = true;
    private bool isTeamPlayedFirstTime = true;

    private bool isProcessing;
    /// <summary>
    /// Starts at -1 so the first Update writes the label, unless Money is exactly -1.
    /// </summary>
    private int currencyLabelValue = -1;
    private static Action agr;

    public void UnlockButtons()
    {
        this.isProcessing = false;
    }

    public void Start()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void Update()
    {
        // The label text is rebuilt only when the money value changes, not every frame.
        if (this.currencyLabelValue != GameDataManager.Instance.PlayerStateData.Money)
        {
            CurrencyLabel.text = GameDataManager.Instance.PlayerStateData.Money.ToString();
            this.currencyLabelValue = GameDataManager.Instance.PlayerStateData.Money;
        }


        NotificationManager.Instance.DequeueNotifications();
        // Escape is ignored while help is shown. Both branches call BackClicked, so the tutorial
        // check does not change what Escape does.
        if (Input.GetKeyUp(KeyCode.Escape) && !HelpController.Instance.HelpEnabled)
        {
            if (TournamentController.Instance != null && TournamentController.Instance.IsOutgameTutorialRunning)
            {
                BackClicked();
            }
            else
            {
                BackClicked();
            }
        }

        // The help button appears on exactly the panels that ShowHelp has a page for: play during
        // difficulty selection, ranking and rewards.
        if (CurrentPanel == PlayPanel && TournamentPlayPanel.Instance.DifficultySelection.activeSelf)
        {
            helpButton.gameObject.SetActive(true);
        }
        else if (CurrentPanel == TournamentRankingPanel)
        {
            helpButton.gameObject.SetActive(true);
        }
        else if (CurrentPanel == RewardsPanel)
        {
            helpButton.gameObject.SetActive(true);
        }
        else
        {
            helpButton.gameObject.SetActive(false);
        }
    }

    public void RewardsClicked()
    {
        if (this.isProcessing)
        {
            return;
        }
        // Acts only when the toggle is now on, so the call for a tab being switched off does
        // nothing.
        if (RewardsToggle.value)
        {
            this.isProcessing = true;
            if (!this.isPlayedFirstTime)
            {
                SoundManager.Instance.PlaySound("MENU_SELECT");
            }
            this.isPlayedFirstTime = false;

            // Records this visit before reading VisitedPanels[45] for the event parameter.
            FlurryDataHelper.Instance.PanelVisited(45);
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("stages_played_till_first_time", FlurryDataHelper.Instance.VisitedPanels[45].ToString());
            dictionary.Add("nb_participations", GameDataManager.Instance.MultiplayerStateData.TournamentParticipation.ToString());
            // Rank and score are sent only when the user already has a tournament rank.
            if (BelviniaManager.Instance.UserTournamentRank != null)
            {
                dictionary.Add("current_rank", BelviniaManager.Instance.UserTournamentRank.Rank.ToString());
                dictionary.Add("multi_score", BelviniaManager.Instance.UserTournamentRank.Score.ToString());
            }
            // After the event, the rewards panel's play button is hidden before switching to that
            // panel.
            FlurryPluginManager.LogEvent("nav_multi_prizes", dictionary);
            ((RewardsPanel)RewardsPanel.GetComponent(typeof(RewardsPanel))).DisplayPlayButton = false;
            SetCurrentPanel(RewardsPanel);
        }
    }

    public void RankingClicked()
    {
        if (this.isProcessing)
        {
            return;
        }
        if (RankingToggle.value)
        {
            this.isProcessing = true;
            if (!this.isTeamPlayedFirstTime)
            {
                SoundManager.Instance.PlaySound("MENU_SELECT");
            }
            this.isTeamPlayedFirstTime = false;

            FlurryDataHelper.Instance.PanelVisited(44);
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("stages_played_till_first_time", FlurryDataHelper.Instance.VisitedPanels[44].ToString());
            dictionary.Add("nb_participations", GameDataManager.Instance.MultiplayerStateData.TournamentParticipation.ToString());
            if (BelviniaManager.Instance.UserTournamentRank != null)
            {
                dictionary.Add("current_rank", BelviniaManager.Instance.UserTournamentRank.Rank.ToString());
                dictionary.Add("multi_score", BelviniaManager.Instance.UserTournamentRank.Score.ToString());
            }
            FlurryPluginManager.LogEvent("nav_multi_leaderboard", dictionary);
            SetCurrentPanel(TournamentRankingPanel);
        }
    }

    public void PlayClicked()
    {
        if (this.isProcessing)
        {
            return;
        }

        if (PlayToggle.value)
        {
            this.isProcessing = true;
            if (!this.isPlayedFirstTime)
            {
                SoundManager.Instance.PlaySound("MENU_SELECT");
            }
            this.isPlayedFirstTime = false;

            FlurryDataHelper.Instance.PanelVisited(46);
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("stages_played_till_first_time", FlurryDataHelper.Instance.VisitedPanels[46].ToString());
            dictionary.Add("nb_participations", GameDataManager.Instance.MultiplayerStateData.TournamentParticipation.ToString());
            if (BelviniaManager.Instance.UserTournamentRank != null)
            {
                dictionary.Add("current_rank", BelviniaManager.Instance.UserTournamentRank.Rank.ToString());
                dictionary.Add("multi_score", BelviniaManager.Instance.UserTournamentRank.Score.ToString());
            }
            FlurryPluginManager.LogEvent("nav_multi_main", dictionary);
            SetCurrentPanel(PlayPanel);
        }
    }

    public void ShopClicked()
    {
        // Checked before the guard so a second shop tap returns early. Otherwise PreviousPanel
        // would become the shop itself, and Back could not leave it.
        if (CurrentPanel == this.ShopPanel)
        {
            return;
        }
        if (this.isProcessing)
        {
            return;
        }
        this.isProcessing = true;

        FlurryDataHelper.Instance.PanelVisited(13);
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary = FlurryDataHelper.AddParam(dictionary, "stage_tour_ID");
        dictionary.Add("stages_played_till_first_time", FlurryDataHelper.Instance.VisitedPanels[13].ToString());
        FlurryPluginManager.LogEvent("nav_more_currency", dictionary);

        // A failed store connection shows a notice and resets the flag, but the shop still opens.
        if (InAppManager.Instance.ConnectionFailed)
        {
            NotificationManager.Instance.ShowNotificationFailure(Localization.Localize("SHOP_FAIL_TITLE"), Localization.Localize("SHOP_FAIL_DESCRIPTION"));
            InAppManager.Instance.ResetConnectionFailed();
        }
        SoundManager.Instance.PlaySound("MENU_SELECT");
        ((ShopPanel)this.ShopPanel.gameObject.GetComponent(typeof(ShopPanel))).LoadShop();
        // The bottom bar is hidden while the shop is up. BackClicked restores it unless the
        // matchmaking panel is showing.
        this.BottomUI.SetActive(false);
        // Saved before switching so BackClicked can return to this panel.
        this.PreviousPanel = this.CurrentPanel;
        SetCurrentPanel(this.ShopPanel);
    }

    public void BackClicked()
    {
        if (this.isProcessing)
        {
            return;
        }
        this.isProcessing = true;
        SoundManager.Instance.PlaySound("MENU_SELECT");
        if (CurrentPanel == ShopPanel)
        {
            if (!TournamentPlayPanel.Instance.TournamentMatchmakingPanel.gameObject.activeSelf)
            {
                BottomUI.SetActive(true);
            }
            SetCurrentPanel(this.PreviousPanel);
        }
        else if (CurrentPanel == PlayPanel && TournamentPlayPanel.Instance.TournamentMatchmakingPanel.gameObject.activeSelf)
        {
            // Leaving matchmaking clears the chosen tournament and shows difficulty selection
            // again within the same panel. Because SetCurrentPanel is not called, isProcessing
            // must be cleared here.
            GameDataManager.Instance.MultiplayerStateData.TournamentPlayed = null;
            TournamentPlayPanel.Instance.EnableDifficultySelection();
            BottomUI.SetActive(true);
            isProcessing = false;
        }
        else
        {
            // Leaving the scene: isProcessing stays true, so no further input is handled during
            // the fade. The Loading scene then reads SCENE_TO_LOAD to continue to "OutTour".
            NotificationManager.Instance.ClearNotificationQueue();
            Globals.SCENE_TO_LOAD = "OutTour";
            UIHelper.FadePanels(TournamentController.Instance.MainPanel, null, 3f, null, delegate
            {
                SceneRedirector.LoadScene("Loading");
            });
        }
    }

    public void SetCurrentPanel(UIPanel thisPanel)
    {
        // On the first call there is no current panel to deactivate.
        if (this.CurrentPanel != null)
        {
            NGUITools.SetActive(this.CurrentPanel.gameObject, false);
        }
        // Any background dim is removed on every panel switch.
        DimBackground(false);

        this.CurrentPanel = thisPanel;
        // Alpha is forced to 1 so the new panel is fully visible whatever alpha it held before.
        this.CurrentPanel.alpha = 1;
        NGUITools.SetActive(this.CurrentPanel.gameObject, true);

        // Clearing the guard here ends the tap lock that the click handlers set.
        this.isProcessing = false;
    }

    private void DimBackground(bool enable)
    {
        if (enable)
        {
            // A zero duration applies the colour at once: 0.3 grey when dimmed, white when not.
            TweenColor.Begin(this.background, 0, new Color(0.3f, 0.3f, 0.3f));
        }
        else
        {
            TweenColor.Begin(this.background, 0, new Color(1, 1, 1));
        }
    }

    public void ShowHelpFirstTime()
    {
        // Automatic help is skipped when a subscreen is queued to load.
        if (Globals.SUBSCREEN_TO_LOAD != null)
        {
            return;
        }
        this.ShowHelp();
    }

    public void ShowHelp()
    {
        SoundManager.Instance.PlaySound("MENU_SELECT");
        // Help pages map as follows: difficulty selection 0, ranking 3, rewards 4. Other panels
        // show nothing.
        if (CurrentPanel == PlayPanel && TournamentPlayPanel.Instance.DifficultySelection.activeSelf)
        {
            HelpController.Instance.ShowPanel(0);
        }
        else if (CurrentPanel == TournamentRankingPanel)
        {
            HelpController.Instance.ShowPanel(3);
        }
        else if (CurrentPanel == RewardsPanel)
        {
            HelpController.Instance.ShowPanel(4);
        }
    }
}
