/*
 * Shows the challenges as reusable ChallengesItem rows: unclaimed ones here, or claimed ones in
 * ChallangesCompletedSubPanel. Update refreshes only while the main panel's alpha is above 0.5.
 * When ForceUpdate is set or data has been saved since the last refresh, it either rebuilds rows
 * over several frames with PopulateList or rebinds existing rows with UpdateChallengesRowsData. A
 * claim schedules UpdateChallenges two seconds later, and while that call is pending, Update and
 * OnEnable hold refreshes back. Each frame, Update also deactivates shown rows that are far from
 * the panel's position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;


public class ChallengesSubpanel : MonoBehaviour
{
    public UIScrollView ScrollViewParent;
    public ChallengesSubpanel OtherChallangesPanel;
    public ChallengesPanel MainChallengesPanel;
    public BoxCollider ClaimingBlockage;
    public UIPanel Panel;
    public UIGrid Grid;
    public GameObject ItemPrefabObject;
    public UIProgressBar ProgressBar;
    public UILabel ProgressBarLabel;

    public LoadingBar LoadingBar;

    /// <summary>
    /// Rows are only ever added, never removed; index i pairs with the i-th challenge after sorting
    /// achieved ones first.
    /// </summary>
    private List<ChallengesItem> ChallangeItems = new List<ChallengesItem>();
    public bool ForceUpdate = true;
    /// <summary>
    /// Vertical spacing in local units between rows placed by UpdateChallengesRowsData.
    /// </summary>
    private float cellHeight = 150;

    private float LastTimeChallengesUpdated;
    private bool populatingList;

    void Start()
    {


    }

    void Update()
    {
        if (this.MainChallengesPanel.PanelReference.alpha > 0.5f)
        {
            // Refreshes when forced, or when the last save is newer than the stored refresh stamp.
            if (this.ForceUpdate || this.LastTimeChallengesUpdated < Singleton<GameDataManager>.Instance.PlayerStateData.LastTimeDataSaved)
            {
        
                if (!IsInvoking("UpdateChallenges"))
                {
                    this.ForceUpdate = false;
                    this.LastTimeChallengesUpdated = Time.realtimeSinceStartup;
                    // A count mismatch means rows must be created; otherwise existing rows are
                    // only rebound.
                    if (this.ChallangeItems.Count != Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.ChallengesList.Count)
                    {
                        StartCoroutine(this.PopulateList());
                    }
                    else
                    {
                        this.UpdateChallengesRowsData();
                    }
                }
            }

            if (!populatingList)
            {
                foreach (ChallengesItem item in ChallangeItems)
                {
                    if (!item.Hidden)
                    {
                        // Culls rows more than two screen heights from the panel's y. For example,
                        // with Screen.height 1000 and panel y 0, a row at y -2500 is hidden and
                        // one at -1500 is shown.
                        if (-item.transform.localPosition.y + Screen.height * 2 < Panel.transform.localPosition.y || -item.transform.localPosition.y > Panel.transform.localPosition.y + Screen.height * 2)
                        {
                            item.gameObject.SetActive(false);
                        }
                        else
                        {
                            item.gameObject.SetActive(true);
                        }

                    }
                }
            }
        }
    }

    void OnEnable()
    {
        // Forces a refresh on enable unless a claim's delayed refresh is still pending.
        if (!IsInvoking("UpdateChallenges"))
        {
            this.ForceUpdate = true;
        }
    }

    void OnDisable()
    {

    }

    private IEnumerator PopulateList()
    {
        this.LoadingBar.LoadingBarSprite.fillAmount = 0;
        this.ClaimingBlockage.gameObject.SetActive(false);

        // OrderBy on !IsAchieved puts achieved challenges first, since false sorts before true,
        // and keeps the list order within each group.
        var challenges = Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.ChallengesList.OrderBy(c => !c.IsAchieved()).ToList();
        if (this.ChallangeItems.Count != challenges.Count)
        {
            // Waits one frame before the loading bar appears.
            yield return 0;

            LoadingBar.gameObject.SetActive(true);
            populatingList = true;

            this.LoadingBar.LoadingBarSprite.fillAmount = 0.15f;
            yield return 0;

            for (int i = 0; i < challenges.Count; i++)
            {
                Challenge challenge = challenges[i];
                // Reuses an existing row at this index, or instantiates a new one from the prefab.
                ChallengesItem item = this.ChallangeItems.Count > i ? this.ChallangeItems[i] : (Instantiate(this.ItemPrefabObject) as GameObject).GetComponent<ChallengesItem>();
                item.transform.parent = this.Grid.transform;
                item.transform.localScale = Vector3.one;
                // Parks the row far below until UpdateChallengesRowsData gives it its place.
                item.transform.localPosition = new Vector3(0, -3000, 0);
                
                if (this.ChallangeItems.Count <= i)
                {
                    this.ChallangeItems.Add(item);
                }
                item.SetChallangeData(challenge);
                item.ChallengesSubpanel = this;

                UIWidget widget = item.gameObject.GetComponent<UIWidget>();
                // Anchoring both edges to this subpanel with zero offset stretches the row to the
                // subpanel's width.
                widget.leftAnchor.target = this.transform;
                widget.leftAnchor.absolute = 0;
                widget.rightAnchor.target = this.transform;
                widget.rightAnchor.absolute = 0;

                // Every 25th row (0, 25, 50…) updates the bar and yields a frame; for example, at
                // i 50 of 100 the bar shows 0.5.
                if (i % 25 == 0)
                {
                    this.LoadingBar.LoadingBarSprite.fillAmount = (float)i / (float)challenges.Count;
                    yield return 0; 
                }
            }
        }

        this.UpdateChallengesRowsData();
        this.LoadingBar.LoadingBarSprite.fillAmount = 1;
        
        LoadingBar.gameObject.SetActive(false);
        this.ClaimingBlockage.gameObject.SetActive(false);
    }


    private void UpdateChallengesRowsData()
    {
        // The type decides the filter: the completed panel shows claimed challenges, and the base
        // panel shows unclaimed ones.
        bool isCompleted = this is ChallangesCompletedSubPanel;
        var challenges = Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.ChallengesList.OrderBy(c => !c.IsAchieved()).ToList();


        // Loop through root items
        int toggledIndex = 0;
        // Stops at the shorter of the row list and the challenge list.
        for (int i = 0; i < this.ChallangeItems.Count && i < challenges.Count; i++)
        {

            // Setup root items
            ChallengesItem root = this.ChallangeItems[i];

            if( challenges[i].IsClaimed() != isCompleted)
            {
                root.gameObject.SetActive(false);
                root.Hidden = true;
            }else
            {
                root.gameObject.SetActive(true);
                root.Hidden = false;
                toggledIndex++;
            }

            // Hidden rows are also placed, at the last shown row's slot. For example, with claimed
            // flags false, true, false on the challenges panel: row 0 sits at -150 without
            // background, row 1 is hidden at -150, and row 2 sits at -300 with background, giving
            // alternating stripes.
            root.transform.localPosition = new Vector3(0, toggledIndex * -cellHeight, 0);
            root.Background.enabled = toggledIndex % 2 == 0;

            root.SetChallangeData(challenges[i]);

            // Rows past the tenth shown one are switched off here, but Update's culling pass turns
            // non-hidden rows within range back on.
            if(toggledIndex > 10)
            {
                root.gameObject.SetActive(false);
            }
        }

        this.ScrollViewParent.ResetPosition();
        this.ScrollViewParent.UpdateScrollbars(true);
        this.Panel.Refresh();

        if (this.ProgressBar != null && ProgressBarLabel != null)
        {
            // Achieved over all challenges. For example, 12 of 40 gives 0.3 and the label "12/40 "
            // followed by the localized text in upper case.
            int sucessfullChallenges = challenges.FindAll(c => c.IsAchieved()).Count;
            ProgressBar.value =  (float)sucessfullChallenges / (float)challenges.Count;
            ProgressBarLabel.text = sucessfullChallenges + "/" + challenges.Count + " " + Localization.Localize("ID_CHALLENGES_COMPLETED").ToUpper();
        }


        this.populatingList = false;

        this.LoadingBar.gameObject.SetActive(false);
        this.ClaimingBlockage.gameObject.SetActive(false);

        // Sets the scroll view's local y to 400 after ResetPosition and the scrollbar update.
        ScrollViewParent.transform.localPosition = new Vector3(ScrollViewParent.transform.localPosition.x, 400, ScrollViewParent.transform.localPosition.z);
    }

    public void OnArrowClick()
    {
        Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);

        this.OtherChallangesPanel.ForceUpdate = true;
        this.ForceUpdate = true;

        String flurryId = this is ChallangesCompletedSubPanel ? "nav_challenges_completed" : "nav_challenges";

        // 3 for the completed panel, otherwise 5. The VisitedPanels entry for that index is read
        // after PanelVisited updates it.
        int flurryType = this is ChallangesCompletedSubPanel ? 3 : (this is ChallengesSubpanel) ? 5 : 0;

        Singleton<FlurryDataHelper>.Instance.PanelVisited(flurryType);
        Dictionary<string, string> args = new Dictionary<string, string>();
        args = FlurryDataHelper.AddParam(args, "stage_tour_ID");
        args.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[flurryType].ToString());
        FlurryPluginManager.LogEvent(flurryId, args);

    }

    public void InvokeUpdateChallenges()
    {
        // Each call schedules another UpdateChallenges two seconds out.
        Invoke("UpdateChallenges", 2);
    }
    public void UpdateChallenges()
    {
        // While a later scheduled call remains, this one returns, so several quick claims lead to
        // one save and one refresh after the last.
        if (IsInvoking("UpdateChallenges"))
        {
            return;
        }

        Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
        this.ForceUpdate = true;
        ChallengesPanel.Instance.UpdateBadge();
    }

   
}
