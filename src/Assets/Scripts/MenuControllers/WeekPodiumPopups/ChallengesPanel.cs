/*
 * Hosts the objectives, challenges and completed tabs, keeps the count badge for unclaimed
 * rewards, and drives the Game Center button. Tab switches requested from outside set a flag and
 * are applied in the next Update, which also forces the challenges subpanel to rebuild. Visibility
 * goes through the panel's alpha, which ChallengesSubpanel reads to decide whether to refresh. The
 * subpanels use the static Instance to refresh the badge after a claim.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengesPanel : MonoBehaviour
{
    public static ChallengesPanel Instance;

    public UIPanel PanelReference;
    public GameObject ObjectivesButton;
    public GameObject ChallengesButton;
    public GameObject CompletedButton;
    public UIToggle ObjectivesToggle;
    public UIToggle ChallengesToggle;
    public UIToggle CompletedToggle;
    public GameObject Buttons;
    public GameObject PodiumBottomBar;
    public GameObject ChallengesBadge;
    public UILabel ChallengesBadgeLabel;
    public UIButton GameCenterButton;
    public UISprite GameCenterButtonSprite;
    /// <summary>
    /// SocialManager.UpdateGameCenterButton returns this value each frame, and it is passed back in
    /// on the next frame.
    /// </summary>
    private float GameCenterUpdateTimer;

    public ChallengesSubpanel challengesSub;
    public ChallangesCompletedSubPanel completedSub;

    private bool setObjectivesTab;
    private bool setChallengeTab;


    void Start()
    {
        Instance = this;
        challengesSub.ForceUpdate = true;
        // The Game Center button must have a child named "Sprite" carrying a UISprite.
        GameCenterButtonSprite = GameCenterButton.transform.FindChild("Sprite").GetComponent<UISprite>();
        ChallengesToggle.value = true;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Update()
    {
        // Deferred switch: SetChallengeTab only raises the flag, and the toggle change and forced
        // rebuild happen here.
        if (setChallengeTab)
        {
            ChallengesButton.GetComponent<UIToggle>().value = true;
            challengesSub.ForceUpdate = true;
            setChallengeTab= false;
        }
        if (setObjectivesTab)
        {
            ObjectivesButton.GetComponent<UIToggle>().value= true;
            setObjectivesTab = false;
        }

        GameCenterUpdateTimer = SocialManager.UpdateGameCenterButton(true, GameCenterButtonSprite, GameCenterButton.gameObject, GameCenterUpdateTimer, true);
    }

    public void HideTourObjectives()
    {
        ObjectivesToggle.gameObject.SetActive(false);
        SetChallengeTab();
    }

    public void OnTogglePanels()
    {

        // Each active toggle refreshes the badge. Only the challenges tab reports the tutorial
        // step, and only the completed tab forces its subpanel to rebuild.
        if (ObjectivesToggle.value)
        {
            UpdateBadge();

        }
        if (ChallengesToggle.value)
        {
            UpdateBadge();

            if (MenuController.Instance != null) MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.GO_TO_CHALLENGES_TAB);
        }
        if (CompletedToggle.value)
        {
            UpdateBadge();
            completedSub.ForceUpdate = true;
        }
    }

    public void UpdateBadge()
    {
        // Counts challenges that are achieved but not yet claimed. For example, a count of 3 shows
        // "3", while 0 hides the badge and leaves the label as it was.
        int badgeCount = Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.ChallengesList.FindAll(c => c.IsAchieved() && !c.IsClaimed()).Count;

        if (badgeCount > 0)
        {
            ChallengesBadgeLabel.text = string.Empty + badgeCount;
            ChallengesBadge.SetActive(true);
        }
        else
        {
            ChallengesBadge.SetActive(false);
        }
    }

    /// <summary>
    /// Podium layout: full alpha, objectives tab selected, bottom bar shown and tab buttons hidden.
    /// </summary>
    public void SetPodiumMode()
    {
        this.gameObject.GetComponent<UIPanel>().alpha = 1;
        this.ObjectivesButton.GetComponent<UIToggle>().value = true;
        this.PodiumBottomBar.SetActive(true);
        this.Buttons.SetActive(false);
    }

    public void SetObjectivesTab()
    {
        // Starts transparent and fades in over 2 s; the tab itself switches on the next Update.
        this.gameObject.GetComponent<UIPanel>().alpha = 0;
        setObjectivesTab = true;
        TweenAlpha.Begin(gameObject, 2f, 1f);
    }

    public void SetChallengeTab()
    {
        this.gameObject.GetComponent<UIPanel>().alpha = 1;
        setChallengeTab = true;
    }

    public void OnGameCenterButtonClick()
    {
        Singleton<SocialManager>.Instance.OnGameCenterButtonClick(JerseyType.UNKNOWN, -1);
    }

    public void ChallengesOpened()
    {

    }

    public void ObjectivesOpened()
    {
        // PanelVisited must run before VisitedPanels[13] is read, because that entry is sent with
        // the event.
        Singleton<FlurryDataHelper>.Instance.PanelVisited(13);
        Dictionary<string, string> args = new Dictionary<string, string>();
        args = FlurryDataHelper.AddParam(args, "stage_tour_ID");
        args.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[13].ToString());
        FlurryPluginManager.LogEvent("nav_objectives", args);
    }

    public void CompletedOpened()
    {

    }

}
