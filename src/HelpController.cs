/*
 * Runs a numbered set of in-game help overlays so that only one is shown at a time. ShowPanel
 * hides the current overlay, prepares the screen it explains through the static Instance fields of
 * other screens, then shows and highlights the chosen panel and dims the help button.
 * HideActivePanel undoes the highlights and the dimming. Panels report back through the Delegate
 * set in Start by calling PanelShouldDismiss, which moves on to the next panel of the same group.
 * The first visit to a panel marked isFirst logs an analytics event through FlurryPluginManager.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class HelpController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other scripts see null whenever no controller is
    /// alive.
    /// </summary>
    public static HelpController Instance;
    // the help panel that highlights the stage profile's gate poles
    public static class HighlightStates
    {
        /// <summary>
        /// Gives callers a name for a HelpPanelEnum value, so they can pass it through
        /// HighlightStates.
        /// </summary>
        public const int MAP = HelpPanelEnum.ETAPA_DETAILS;
    }

    /// <summary>
    /// Entries are found by position, and ShowPanel and HideActivePanel run special setup for fixed
    /// indices such as 0, 2, 4, 5, 6, 9, 10, 12, 13, 15, 16, 18 and 20. Null entries are allowed
    /// and are skipped.
    /// </summary>
    public List<HelpPanel> Panels = new List<HelpPanel>();

    private HelpPanel _activePanel;
    /// <summary>
    /// Kept after HideActivePanel clears _activePanel, so that the cleanup steps and
    /// PanelShouldDismiss still know which index was showing. It is -1 until the first panel is
    /// shown.
    /// </summary>
    private int _activeIndex = -1;

    public UIButton helpButton;
    /// <summary>
    /// Holds the help button's undimmed colour so that HideActivePanel can restore it.
    /// </summary>
    Color helpButtonColor;

    /// <summary>
    /// True from ShowPanel until HideActivePanel.
    /// </summary>
    public bool HelpEnabled { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Done in Start, after every Awake, so each panel in the list can call PanelShouldDismiss
        // on this controller.
        for (int i = 0; i < Panels.Count; ++i)
        {
            if (Panels[i] != null)
            {
                Panels[i].Delegate = this;
            }
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void ShowPanel(int index)
    {
        // Indices past the end, null entries and the panel already showing are ignored. The lower
        // bound is not checked, so index must be zero or more.
        if (index >= Panels.Count || Panels[index] == null || Panels[index] == _activePanel)
        {
            return;
        }

        // This must run before the colour is saved further down. It restores the button first, so
        // the saved colour is the undimmed one and repeated calls don't darken the button again
        // and again.
        HideActivePanel();
        // At most one of these setup branches runs, and GameplayUI takes precedence. For example,
        // index 12 during gameplay only calls ActivateButtons.
        if (GameplayUI.Instance != null)
        {
            GameplayUI.Instance.ActivateButtons(index);
        }
        else if (OutTourController.Instance != null && index == 0)
        {
            OutTourView.Instance.OutTourPlayPanel.GetComponent<OutTourPlayPanel>().OutTourMultiplayerButton.gameObject.SetActive(true);
        }
        else if (index == 12)
        {
                // Uses the bikes panel of TeamOverviewPanel if one exists and falls back to the
                // one on OutTourView.
                UIPanel panel = TeamOverviewPanel.Instance != null ? TeamOverviewPanel.Instance.BikesPanel : (OutTourView.Instance != null ? OutTourView.Instance.BikesPanel : null);
                if (panel != null)
                {
                    BikesUpgradePanel bikesUpgradePanel = panel.GetComponent<BikesUpgradePanel>();
                    bikesUpgradePanel.ClosePanelSelected(null);
                }
        }
        else if (index == 13)
        {
            UIPanel panel = TeamOverviewPanel.Instance != null ? TeamOverviewPanel.Instance.BikesPanel : (OutTourView.Instance != null ? OutTourView.Instance.BikesPanel : null);
            if (panel != null)
            {
                BikesUpgradePanel bikesUpgradePanel = panel.GetComponent<BikesUpgradePanel>();
                bikesUpgradePanel.BikeButtonPressed(bikesUpgradePanel.BikeButtons[0].gameObject);
            }
        }
        else if (index == 9)
        {
            // Unlike index 10, index 9 only looks at TeamOverviewPanel.
            UIPanel panel = TeamOverviewPanel.Instance != null ? TeamOverviewPanel.Instance.ChallengesPanel : null;
            if (panel != null)
            {
                ChallengesPanel challengesPanel = panel.GetComponent<ChallengesPanel>();
                challengesPanel.ObjectivesButton.GetComponent<UIToggle>().value = true;
            } 
        }
        else if (index == 10)
        {
            UIPanel panel = TeamOverviewPanel.Instance != null ? TeamOverviewPanel.Instance.ChallengesPanel : (OutTourView.Instance != null ? OutTourView.Instance.ChallengesPanel : null);
            if (panel != null)
            {
                ChallengesPanel challengesPanel = panel.GetComponent<ChallengesPanel>();
                challengesPanel.ChallengesButton.GetComponent<UIToggle>().value = true;        
            }
        }

        _activePanel = Panels[index];
        _activeIndex = index;
        _activePanel.gameObject.SetActive(true);
        _activePanel.Highlight(true);
        HelpEnabled = true;

        // This second chain is separate from the one above and runs even when GameplayUI exists.
        // Indices 5 and 6 both highlight team cards, and the flag is true only for 6.
        if (index == 5 || index == 6)
        {
            if (OutTourView.Instance != null)
            { 
                OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().HighlightCards(index == 6);
            }
            if (TeamOverviewPanel.Instance != null)
            {
                TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().HighlightCards(index == 6);
            }
        }
        else if (index == 18)
        {
            if (OutTourView.Instance != null)
            { 
                OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().JerseyShopPopup.HighlightForHelpScreen();
            }
        }
        else if (index == 15)
        {
            if (OutTourView.Instance != null)
            { 
                OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().CyclistShopPopup.HighlightForHelpScreen(false);
            }
            if (TeamOverviewPanel.Instance != null)
            {
                TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().CyclistShopPopup.HighlightForHelpScreen(false);
            }
        }
        else if (index == 16)
        {
            if (OutTourView.Instance != null)
            { 
                OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().CyclistShopPopup.HighlightForHelpScreen(true);
            }
            if (TeamOverviewPanel.Instance != null)
            {
                TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().CyclistShopPopup.HighlightForHelpScreen(true);
            }
        }
        else if (index == 20)
        {
            if (OutTourView.Instance != null)
            { 
                OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().FlagPickPopup.HighlightCards();
            }
        }
        else if (index == 4)
        {
            if (TeamOverviewPanel.Instance != null)
            {
                TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().HighlightCardsEnergyForHelpScreen();
            }
        }

        helpButtonColor = helpButton.defaultColor;
        // Scales RGB by 0.3 and keeps alpha. For example, white (1,1,1,1) becomes (0.3,0.3,0.3,1).
        helpButton.defaultColor = new Color(helpButtonColor.r * 0.3f, helpButtonColor.g * 0.3f, helpButtonColor.b * 0.3f, helpButtonColor.a);
        helpButton.UpdateColor(immediate: true, force: true);

        if (_activePanel.isFirst)
        {
            // Records visit 11 before the count is read, so the parameter below includes this
            // visit.
            Singleton<FlurryDataHelper>.Instance.PanelVisited(11);

            Dictionary<string, string> hashMap = new Dictionary<string, string>();
            hashMap = FlurryDataHelper.AddParam(hashMap, "stage_tour_ID");
            hashMap.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[11].ToString());
            // The current screen's name is lowercased and prefixed, so a panel named "Team" gives
            // "nav_team". Without either screen the value is "nav_actionwheel".
            if (OutTourView.Instance != null)
            {
                hashMap.Add("last_nav_event", "nav_" + OutTourView.Instance.GetCurrentPanel().name.ToLower());
            }
            else if (TeamOverviewPanel.Instance != null)
            {
                hashMap.Add("last_nav_event", "nav_" + TeamOverviewPanel.Instance.GetCurrentPanel().name.ToLower());
            }
            else
            {
                hashMap.Add("last_nav_event", "nav_actionwheel");
            }
            FlurryPluginManager.LogEvent("nav_help", hashMap);
        }
    }

    private void HideActivePanel()
    {
        if (_activePanel == null)
        {
            return;
        }
        
        // This is an else-if chain, so at most one popup is unhighlighted here, and OutTourView is
        // checked before TeamOverviewPanel.
        if (_activeIndex == 18 && OutTourView.Instance != null)
        {
            OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().JerseyShopPopup.UnhiglightForHelpScreen();
        }
        else if (_activeIndex == 15 && OutTourView.Instance != null)
        {
           OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().CyclistShopPopup.UnhiglightForHelpScreen(false);
        }
        else if (_activeIndex == 15 && TeamOverviewPanel.Instance != null)
        {
           TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().CyclistShopPopup.UnhiglightForHelpScreen(false);
        }
        else if (_activeIndex == 16 && OutTourView.Instance != null)
        {
           OutTourView.Instance.TeamPanel.GetComponent<TeamPanel>().CyclistShopPopup.UnhiglightForHelpScreen(true);
        }
        else if (_activeIndex == 16 && TeamOverviewPanel.Instance != null)
        {
           TeamOverviewPanel.Instance.TeamPanel.GetComponent<TeamPanel>().CyclistShopPopup.UnhiglightForHelpScreen(true);
        }

        _activePanel.Unhighlight();
        _activePanel.gameObject.SetActive(false);
        // Only the panel reference is cleared. _activeIndex stays set for the checks below and for
        // PanelShouldDismiss.
        _activePanel = null;
        HelpEnabled = false;

        helpButton.defaultColor = helpButtonColor;
        helpButton.UpdateColor(immediate: true, force: true);

        // During gameplay index 2 closes GameplayUI's help. Outside the tour, index 0 sets the
        // multiplayer button back to the tutorial-finished flag after ShowPanel forced it on.
        if (GameplayUI.Instance != null && _activeIndex == 2)
        {
            GameplayUI.Instance.HideHelp();
        }
        else if (OutTourController.Instance != null && _activeIndex == 0)
        {
            OutTourView.Instance.OutTourPlayPanel.GetComponent<OutTourPlayPanel>().OutTourMultiplayerButton.gameObject.SetActive(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished);
        }
    }


    /// <summary>
    /// Called by a panel when it closes. The next index is shown only if it exists and has the
    /// GroupIndex of the panel passed in, so neighbouring panels of one group play as a sequence.
    /// For example, closing panel 5 shows 6 if both share a group; otherwise help ends.
    /// </summary>
    public void PanelShouldDismiss(HelpPanel panel)
    {
        if (_activePanel == null)
        {
            return;
        }

        HideActivePanel();

        int nextIndex = _activeIndex + 1;        

        if (nextIndex < Panels.Count && Panels[nextIndex] != null
                               && Panels[nextIndex].GroupIndex == panel.GroupIndex)
        {
            ShowPanel(nextIndex);
        }
    }

    /// <summary>
    /// Adds the object to that panel's HighlightedItems. helpPanelIndex must be a valid list index,
    /// because it is not range-checked.
    /// </summary>
    public void AddItemToHighlight(GameObject gameObject, int helpPanelIndex)
    {
        if (Panels[helpPanelIndex] != null)
        {
            Panels[helpPanelIndex].HighlightedItems.Add(gameObject);
        }
    }
}
