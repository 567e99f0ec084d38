/*
 * Drives a ranking screen that shows cyclists or teams ordered by one of several jersey
 * classifications, by team, or by the current stage, either as a scrolling list or as a podium.
 * The toggle handlers and the Show* entry points set the visible state, and all of them end in
 * Reload. Reload reads whichever toggle is on and hands a freshly sorted collection to RankingList
 * or RankingPodium. Reload cannot run until the list reports its cells created; until then it sets
 * a flag that Update polls, so the first real load can happen on a later frame. Sorting draws on
 * stored tour data, live StatisticsHelper rankings, or live rankings padded with inactive riders,
 * depending on gameplay state and the performance setting.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RankingPanel : MonoBehaviour
{
    //UI Objects
    public UIToggle YellowToggle;
    public UIToggle GreenToggle;
    public UIToggle PolkaToggle;
    public UIToggle WhiteToggle;
    public UIToggle TeamToggle;

    public UIToggle StageRankingToggle;

    public UILabel TitleLabel;
    public UILabel TimeOrPointsLabel;

    public UIToggle SelectionToggle;
    public UIToggle PodiumToggle;

    public GameObject ContinueButton;
    public GameObject BackButton;

    public GameObject PodiumView;

    public GameObject RankingList;
    public GameObject TopCell;
    public GameObject RankingBackground;

    public UISprite BackgroundSprite;

    public UIAtlas TourAtlas;
    public UIAtlas PodiumAtlas;

    public RankingList Ranking;
    public RankingPodium RankingPodium;

    public bool DisplayPodium;

    /// <summary>
    /// True shows the whole field; it becomes false while the selection toggle is on, and it is
    /// passed to every Ranking.Load* call. Awake sets it true, and afterwards only
    /// SelectionButtonClicked changes it.
    /// </summary>
    private bool displayAll;
    /// <summary>
    /// Set when Reload is requested before Ranking has built its cells. Update clears it and reruns
    /// Reload once CellsCreated turns true, so an early request is retried rather than dropped.
    /// </summary>
    private bool delayReload;

    public UIButton GameCenterButton;
    public UISprite GameCenterButtonSprite;
    /// <summary>
    /// Timer state owned by SocialManager.UpdateGameCenterButton: each frame the current value goes
    /// in and the returned value is stored back, so it carries across frames.
    /// </summary>
    float GameCenterUpdateTimer;

    /// <summary>
    /// Each flag starts false, so the matching handler stays silent on its first call, which sets
    /// the flag, and plays the select sound on later calls.
    /// </summary>
    public bool StageRankingFirstTimeSound = false;
    public bool SelectionFirstTimeSound = false;
    public bool PodiumFirstTimeSound = false;
    public bool YellowFirstTimeSound = false;

    public UIPanel FBRankingPanel;
    public UIPanel TournamentResultsPanel;

    [HideInInspector]
    public InfoBox TutorialInfoBox;

    public GameObject Tutorial_FullScreenBlockage;
    public GameObject Tutorial_OnlyTeammatesButton;
    public GameObject Tutorial_TeammatesButtonGlow;
    public GameObject Tutorial_ContinueButtonGlow;

	
	/// <summary>
	/// Awake runs before OnEnable, so displayAll is true and the header label is resolved before
	/// the first Reload. The inspector value of TimeOrPointsLabel is replaced by the label at
	/// RankingTopCell/TimeContainer/TimeLabel; if any step of that path is missing, FindChild
	/// returns null and the chain throws.
	/// </summary>
	void Awake() {
        displayAll = true;
        TimeOrPointsLabel = gameObject.transform.FindChild("RankingTopCell").FindChild("TimeContainer").FindChild("TimeLabel").GetComponent<UILabel>();
    }
	
	// Use this for initialization
	void Start () 
	{
        if (GameCenterButton != null)
        {
            GameCenterButtonSprite = GameCenterButton.GetComponent<UISprite>();
        }

        // Outside a gameplay scene there is no GameplayController, so the rankings tutorial is not
        // started.
        if (GameplayController.Instance != null)
            GameplayController.Instance.StartRankingsTutorial();

        if (Tutorial_TeammatesButtonGlow != null)
        {
            // PingPong makes the glow animation play forward and then backward repeatedly instead
            // of stopping at its end.
            Tutorial_TeammatesButtonGlow.GetComponent<Animation>().wrapMode = WrapMode.PingPong;
        }

        if (Tutorial_ContinueButtonGlow != null)
        {
            Tutorial_ContinueButtonGlow.GetComponent<Animation>().wrapMode = WrapMode.PingPong;
        }
		
	}

    void OnEnable()
    {
        // Every activation reloads; if the list is not ready yet, this only arms the deferred
        // reload.
        Reload();
    }
	
	// Update is called once per frame
	void Update () 
    {
        // The flag is cleared before Reload is called, and this condition guarantees the cells
        // exist, so the deferred reload runs once per request.
        if (delayReload && Ranking.CellsCreated)
        {
            delayReload = false;
            Reload();
        }

        if (GameCenterButton != null)
        {
            // The button sprite and object are refreshed through SocialManager, which returns the
            // next timer value.
            GameCenterUpdateTimer = SocialManager.UpdateGameCenterButton(true, GameCenterButtonSprite, GameCenterButton.gameObject, GameCenterUpdateTimer, false);
        }
        
    }

    /// <summary>
    /// End-of-stage view for single player: Continue replaces Back, and the stage toggle is
    /// selected before reloading so that the stage result is what gets loaded.
    /// </summary>
    public void ShowEndRanking()
    {
        TitleLabel.text = Localization.Localize("ID_RANKINGS_STAGE_FINAL_RANKINGS").ToUpper();
        BackButton.SetActive(false);
        ContinueButton.SetActive(true);
        StageRankingToggle.value = true;

        Reload();
    }

    public void ShowIntermediateRanking()
    {
        TitleLabel.text = Localization.Localize("ID_RANKINGS_CURRENT_RANKINGS").ToUpper();
        BackButton.SetActive(true);
        ContinueButton.SetActive(false);
        StageRankingToggle.value = true;

        Reload();
    }

    /// <summary>
    /// Multiplayer views hide the stage toggle and select the yellow classification instead.
    /// </summary>
    public void ShowMultiplayerIntermediateRanking()
    {
        Helpers.DebugLog("ShowMultiplayerIntermediateRanking");
        TitleLabel.text = Localization.Localize("ID_RANKINGS_CURRENT_RANKINGS").ToUpper();
        BackButton.SetActive(true);
        ContinueButton.SetActive(false);
        StageRankingToggle.gameObject.SetActive(false);
        YellowToggle.value = true;

        Reload();
    }

    public void ShowMultiplayerEndRanking()
    {
        Helpers.DebugLog("ShowMultiplayerEndRanking");
        TitleLabel.text = Localization.Localize("ID_RANKINGS_STAGE_FINAL_RANKINGS").ToUpper();
        BackButton.SetActive(false);
        ContinueButton.SetActive(true);
        StageRankingToggle.gameObject.SetActive(false);
        YellowToggle.value = true;

        Reload();
    }

    /// <summary>
    /// Rebuilds the shown ranking from the first toggle found on, checked in the order yellow,
    /// green, polka, white, team, stage; if none is on, nothing is loaded. The 10000f factor in the
    /// sort keys scales every key by the same positive amount, so the ranking still follows the
    /// unscaled values.
    /// </summary>
    public void Reload()
    {
        if (!Ranking.CellsCreated)
        {
            delayReload = true;
            return;
        }
        
        // Podium mode reads only the stored tour data, whatever the gameplay state. It returns
        // before the list header label is touched.
        if (PodiumToggle != null && PodiumToggle.value)
        {
            if (YellowToggle.value)
            {
                    // The yellow podium orders stored tour riders by ascending TotalTime, so the
                    // lowest total time takes first place.
                    RankingPodium.SetCyclistRanking(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderBy(c => c.TotalTime * 10000f).ToList(), JerseyType.YELLOW);
                
            }
            else if (GreenToggle.value)
            {
                    // The green and polka keys add 1/(TotalTime+1) to the points as a tie-break.
                    // At 50 points, a total time of 99 gives 50.01 and a time of 199 gives 50.005,
                    // so in descending order the faster of two riders with equal points ranks
                    // first. For positive times the added term stays below 1.
                    RankingPodium.SetCyclistRanking(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => (c.GreenPoints + 1f / (c.TotalTime + 1f)) * 10000f).ToList(), JerseyType.GREEN);
                
            }
            else if (PolkaToggle.value)
            {
                    RankingPodium.SetCyclistRanking(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => (c.PolkaPoints + 1f / (c.TotalTime + 1f)) * 10000f).ToList(), JerseyType.POLKA);
                
            }
            else if (WhiteToggle.value)
            {
                    // The white classification keeps only riders whose StaticData.Age is under 26,
                    // then orders them by ascending total time.
                    RankingPodium.SetCyclistRanking(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.Where(cyclist => cyclist.StaticData.Age < 26).OrderBy(cyclist => cyclist.TotalTime * 10000f).ToList(), JerseyType.WHITE);
                
            }
            else if (TeamToggle != null && TeamToggle.value)
            {
                    // Teams on the podium are ordered by ascending TotalTime(), computed for each
                    // team.
                    RankingPodium.SetTeamRanking(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourTeams.OrderBy(team => team.TotalTime() * 10000f).ToList());
                
            }
            
            return;
        }
        
        if (YellowToggle.value)
        {
            // The header reads as an estimated time while a stage is still running, and as a plain
            // time otherwise, including when no GameplayController exists.
            TimeOrPointsLabel.text = Localization.Localize(GameplayController.Instance != null && !GameplayController.Instance.EtapeFinished ? "ID_RANKINGS_ESTIM_TIME" : "ID_RANKINGS_TIME");
            // Stored tour totals are used when there is no gameplay, in time trials, or once a
            // single-player stage has finished. A live multiplayer stage or an unfinished stage
            // reads the StatisticsHelper rankings instead.
            if (GameplayController.Instance == null || GameplayController.Instance.IsTimeTrial || (GameplayController.Instance.EtapeFinished && !GameplayController.Instance.IsMultiplayer))
                Ranking.LoadYellowRanking(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderBy(c => c.TotalTime * 10000f).ToList(), displayAll);
            else if (!Singleton<Controller>.Instance.ShouldOptimizePerformance)
            {
                Ranking.LoadYellowRanking(Singleton<StatisticsHelper>.Instance.YellowRanking, displayAll);
            }
            else
            {
                // With ShouldOptimizePerformance set, the live ranking is copied into a new list
                // and extended with every non-player team's inactive riders. Their values are
                // first refreshed by CalculateValuesForInactives, and the whole set is then
                // re-sorted by VirtualTotalTime. The copy leaves the StatisticsHelper list
                // unchanged.
                List<Cyclist> inactives = new List<Cyclist>(Singleton<StatisticsHelper>.Instance.YellowRanking);
                foreach (Team team in GameplayController.Instance.Teams)
                {
                    if (!team.data.IsPlayerTeam)
                    {
                        team.CalculateValuesForInactives();
                        foreach (Cyclist inactive in team.InactiveCyclists)
                            inactives.Add(inactive);
                    }
                }
                Ranking.LoadYellowRanking(inactives.OrderBy(c => c.VirtualTotalTime * 10000f).ToArray(), displayAll);
            }
        }
        else if (GreenToggle.value)
        {
            TimeOrPointsLabel.text = Localization.Localize("ID_RANKINGS_POINTS");
            if (GameplayController.Instance == null || GameplayController.Instance.IsTimeTrial || (GameplayController.Instance.EtapeFinished && !GameplayController.Instance.IsMultiplayer))
                Ranking.LoadGreenRanking(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => (c.GreenPoints + 1f / (c.TotalTime + 1f)) * 10000f).ToList(), displayAll);
            else if (!Singleton<Controller>.Instance.ShouldOptimizePerformance)
            {
                Ranking.LoadGreenRanking(Singleton<StatisticsHelper>.Instance.GreenRanking, displayAll);
            }
            else
            {
                List<Cyclist> inactives = new List<Cyclist>(Singleton<StatisticsHelper>.Instance.GreenRanking);
                foreach (Team team in GameplayController.Instance.Teams)
                {
                    if (!team.data.IsPlayerTeam)
                    {
                        foreach (Cyclist inactive in team.InactiveCyclists)
                            inactives.Add(inactive);
                    }
                }
                // Uses the same tie-break as the stored green ordering, built here from
                // VirtualGreenPoints and the rider's stored data TotalTime.
                Ranking.LoadGreenRanking(inactives.OrderByDescending(c => (c.VirtualGreenPoints + 1f / (c.data.TotalTime + 1f)) * 10000f).ToArray(), displayAll);
            }
        }
        else if (PolkaToggle.value)
        {
            TimeOrPointsLabel.text = Localization.Localize("ID_RANKINGS_POINTS");
            if (GameplayController.Instance == null || GameplayController.Instance.IsTimeTrial || (GameplayController.Instance.EtapeFinished && !GameplayController.Instance.IsMultiplayer))
                Ranking.LoadPolkaRanking(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => (c.PolkaPoints + 1f / (c.TotalTime + 1f)) * 10000f).ToList(), displayAll);
            else if (!Singleton<Controller>.Instance.ShouldOptimizePerformance)
            {
                Ranking.LoadPolkaRanking(Singleton<StatisticsHelper>.Instance.PolkaRanking, displayAll);
            }
            else
            {
                List<Cyclist> inactives = new List<Cyclist>(Singleton<StatisticsHelper>.Instance.PolkaRanking);
                foreach (Team team in GameplayController.Instance.Teams)
                {
                    if (!team.data.IsPlayerTeam)
                    {
                        foreach (Cyclist inactive in team.InactiveCyclists)
                            inactives.Add(inactive);
                    }
                }
                // Polka counterpart of the green merge, keyed on VirtualPolkaPoints with the same
                // time tie-break.
                Ranking.LoadPolkaRanking(inactives.OrderByDescending(c => (c.VirtualPolkaPoints + 1f / (c.data.TotalTime + 1f)) * 10000f).ToArray(), displayAll);
            }
        }
        else if (WhiteToggle.value)
        {
            TimeOrPointsLabel.text = Localization.Localize(GameplayController.Instance != null && !GameplayController.Instance.EtapeFinished ? "ID_RANKINGS_ESTIM_TIME" : "ID_RANKINGS_TIME");
            if (GameplayController.Instance == null || GameplayController.Instance.IsTimeTrial || (GameplayController.Instance.EtapeFinished && !GameplayController.Instance.IsMultiplayer))
                Ranking.LoadWhiteRanking(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.Where(cyclist => cyclist.StaticData.Age < 26).OrderBy(cyclist => cyclist.TotalTime * 10000f).ToList(), displayAll);
            else if (!Singleton<Controller>.Instance.ShouldOptimizePerformance)
            {
                Ranking.LoadWhiteRanking(Singleton<StatisticsHelper>.Instance.WhiteRanking, displayAll);
            }
            else
            {
                List<Cyclist> inactives = new List<Cyclist>(Singleton<StatisticsHelper>.Instance.WhiteRanking);
                foreach (Team team in GameplayController.Instance.Teams)
                {
                    if (!team.data.IsPlayerTeam)
                    {
                        team.CalculateValuesForInactives();
                        // Only inactive riders aged 25 or under join the merged white list.
                        foreach (Cyclist inactive in team.InactiveCyclists)
                            if (inactive.data.StaticData.Age <= 25)
                                inactives.Add(inactive);
                    }
                }
                Ranking.LoadWhiteRanking(inactives.OrderBy(c => c.VirtualTotalTime * 10000f).ToArray(), displayAll);
            }
        }
        else if (TeamToggle != null && TeamToggle.value)
        {
            TimeOrPointsLabel.text = Localization.Localize(GameplayController.Instance != null && !GameplayController.Instance.EtapeFinished ? "ID_RANKINGS_ESTIM_TIME" : "ID_RANKINGS_TIME");
                // The team list ignores gameplay state and sorts the stored tour teams by
                // ascending TotalTime().
                Ranking.LoadTeamRanking(Singleton<GameDataManager>.Instance.SingleplayerStateData.TourTeams.OrderBy(team => team.TotalTime()).ToList(), displayAll);
        }

        else if (StageRankingToggle != null && StageRankingToggle.value)
        { 
            // A finished stage shows the results recorded at the map's last gate; an unfinished
            // stage shows live positions under a distance header.
            if (GameplayController.Instance.EtapeFinished)
            {
                TimeOrPointsLabel.text = Localization.Localize("ID_RANKINGS_TIME");
                Ranking.LoadStageRanking(GameplayController.Instance.Map.LastGateData, displayAll);
            }
            else
            {
                TimeOrPointsLabel.text = Localization.Localize("ID_RANKINGS_DISTANCE");
                if (!Singleton<Controller>.Instance.ShouldOptimizePerformance)
                {
                    Ranking.LoadIntermediateStageRanking(GameplayController.Instance.Cyclists, displayAll);
                }
                else
                {
                    List<Cyclist> cyclists = new List<Cyclist>(GameplayController.Instance.Cyclists);
                    foreach (Team team in GameplayController.Instance.Teams)
                    {
                        if (!team.data.IsPlayerTeam)
                        {
                            team.CalculateValuesForInactives();
                            foreach (Cyclist inactive in team.InactiveCyclists)
                                cyclists.Add(inactive);
                        }
                    }
                    // Riders, including the appended inactive ones, are ordered by descending
                    // Position.x, so the largest x value comes first.
                    Ranking.LoadIntermediateStageRanking(cyclists.OrderByDescending(c => c.Position.x).ToList(), displayAll);
                }
            }
        }
    }

    /// <summary>
    /// Each tab handler acts only while its toggle is on; a call while the toggle is off does
    /// nothing.
    /// </summary>
    public void YellowRankClicked()
    {
        if (YellowToggle.value)
        {
            if (GameplayController.Instance == null)
            {
                // Outside gameplay, the first yellow selection is silent and later ones play the
                // sound; inside gameplay, the sound plays every time.
                if (YellowFirstTimeSound)
                    Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");

                YellowFirstTimeSound = true;
            }
            else
            {
                Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
            }

            // Index 23 is marked here and read back below for the stages_played_till_first_time
            // parameter; each tab handler uses its own index.
            Singleton<FlurryDataHelper>.Instance.PanelVisited(23);

            Dictionary<string, string> Parameters = new Dictionary<string, string>();
            // filter_used is podium when the podium toggle is on, but team wins whenever the
            // selection toggle is also on because it is checked second. It stays none when neither
            // toggle is on.
            string filter_used = "none";
            if (PodiumToggle != null && PodiumToggle.value)
                filter_used = "podium";
            if (SelectionToggle != null && SelectionToggle.value)
                filter_used = "team";
            Parameters.Add("filter_used", filter_used);
            // AddParam returns the dictionary used from here on, so its result replaces
            // Parameters.
            Parameters = FlurryDataHelper.AddParam(Parameters, "stage_tour_ID");
            Parameters.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[23].ToString());
            FlurryPluginManager.LogEvent("nav_ranking_yellow", Parameters);

            Reload();
        }
    }

    /// <summary>
    /// Green counterpart of YellowRankClicked; it always plays the sound and uses analytics index
    /// 19.
    /// </summary>
    public void GreenRankClicked()
    {
        if (GreenToggle.value)
        {
            Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
            
            Singleton<FlurryDataHelper>.Instance.PanelVisited(19);

            Dictionary<string, string> Parameters = new Dictionary<string, string>();
            string filter_used = "none";
            if (PodiumToggle != null && PodiumToggle.value)
                filter_used = "podium";
            if (SelectionToggle != null && SelectionToggle.value)
                filter_used = "team";
            Parameters.Add("filter_used", filter_used);
            Parameters = FlurryDataHelper.AddParam(Parameters, "stage_tour_ID");
            Parameters.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[19].ToString());
            FlurryPluginManager.LogEvent("nav_ranking_green", Parameters);

            Reload();
        }
    }

    /// <summary>
    /// Polka tab handler, using analytics index 20.
    /// </summary>
    public void PolkaRankClicked()
    {
        if (PolkaToggle.value)
        {
            Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
            
            Singleton<FlurryDataHelper>.Instance.PanelVisited(20);

            Dictionary<string, string> Parameters = new Dictionary<string, string>();
            string filter_used = "none";
            if (PodiumToggle != null && PodiumToggle.value)
                filter_used = "podium";
            if (SelectionToggle != null && SelectionToggle.value)
                filter_used = "team";
            Parameters.Add("filter_used", filter_used);
            Parameters = FlurryDataHelper.AddParam(Parameters, "stage_tour_ID");
            Parameters.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[20].ToString());
            FlurryPluginManager.LogEvent("nav_ranking_polka", Parameters);

            Reload();
        }
    }

    /// <summary>
    /// White tab handler, using analytics index 22.
    /// </summary>
    public void WhiteRankClicked()
    {
        if (WhiteToggle.value)
        {
            Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
            
            Singleton<FlurryDataHelper>.Instance.PanelVisited(22);

            Dictionary<string, string> Parameters = new Dictionary<string, string>();
            string filter_used = "none";
            if (PodiumToggle != null && PodiumToggle.value)
                filter_used = "podium";
            if (SelectionToggle != null && SelectionToggle.value)
                filter_used = "team";
            Parameters.Add("filter_used", filter_used);
            Parameters = FlurryDataHelper.AddParam(Parameters, "stage_tour_ID");
            Parameters.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[22].ToString());
            FlurryPluginManager.LogEvent("nav_ranking_white", Parameters);


            Reload();
        }
    }

    /// <summary>
    /// Team tab handler, using analytics index 21.
    /// </summary>
    public void TeamRankClicked()
    {
        if (TeamToggle.value)
        {
            Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
            
            Singleton<FlurryDataHelper>.Instance.PanelVisited(21);

            Dictionary<string, string> Parameters = new Dictionary<string, string>();
            string filter_used = "none";
            if (PodiumToggle != null && PodiumToggle.value)
                filter_used = "podium";
            if (SelectionToggle != null && SelectionToggle.value)
                filter_used = "team";
            Parameters.Add("filter_used", filter_used);
            Parameters = FlurryDataHelper.AddParam(Parameters, "stage_tour_ID");
            Parameters.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[21].ToString());
            FlurryPluginManager.LogEvent("nav_ranking_team", Parameters);

            Reload();
        }
    }


    /// <summary>
    /// The first stage-ranking selection is silent; later ones play the sound only during gameplay.
    /// </summary>
    public void StageRankingClicked()
    {
        if (StageRankingToggle.value)
        {
            if (GameplayController.Instance != null && StageRankingFirstTimeSound)
                Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");

            StageRankingFirstTimeSound = true;

            Reload();
        }
    }

    public void TriggerSelectionToggle()

    { 
        // Inverts the selection toggle's current state through UIToggle.Set.
        SelectionToggle.Set(!SelectionToggle.value);
    }
	
    public void SelectionButtonClicked()
    {
        if (GameplayController.Instance != null && SelectionFirstTimeSound)
            Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");

        SelectionFirstTimeSound = true;

        // The selection toggle being on means a filtered list, so displayAll is its inverse, and
        // the reload uses the new value.
        displayAll = !SelectionToggle.value;
        Reload();

        // The team-filter tutorial step is reported only in gameplay, after the list is reloaded.
        if (GameplayController.Instance != null)
            GameplayController.Instance.VerifyTutorialAction(GameplayController.TutorialRankings_States.INTERACT_TEAM_FILTER);

    }

    public void ContinueButtonClicked()
    {
        // The tutorial step is reported first, and only in gameplay.
        if(GameplayController.Instance != null)
            GameplayController.Instance.VerifyTutorialAction(GameplayController.TutorialRankings_States.INTERACT_RANKING_BUTTON);

        // Single player, or no gameplay at all, moves to FBRankingPanel. Multiplayer stops all
        // music with a 0.0f argument and opens TournamentResultsPanel. In both cases the next
        // panel is activated before this object is deactivated.
        if (GameplayController.Instance == null || !GameplayController.Instance.IsMultiplayer)
        {

            Singleton<SoundManager>.Instance.PlaySound("VALID");

            FBRankingPanel.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
        else
        {
            Singleton<SoundManager>.Instance.PlaySound("VALID");

            Singleton<SoundManager>.Instance.StopAllMusics(0.0f);
            TournamentResultsPanel.gameObject.SetActive(true);
            gameObject.SetActive(false);
            
        }
    }

    void GoToTourScene()
    {
        // Loads the Podium scene through the Loading scene when CurrentEtapeId minus 5 equals the
        // number of normal stages; for example, with 21 normal stages that happens at id 26. Any
        // other id loads Tour the same way, setting the interstitial advertisement flag first.
        if (Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 1 - 4 ==
            Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes())
        {
            Globals.SCENE_TO_LOAD = "Podium";
            SceneRedirector.LoadScene("Loading");
        }
        else
        {
            Globals.DISPLAY_INTERSTICIAL_ADVERTISEMENT = true;
            Globals.SCENE_TO_LOAD = "Tour";
            SceneRedirector.LoadScene("Loading");
        }
    }

    /// <summary>
    /// Switches between podium and list presentation. The podium view shows while the list, its top
    /// cell and its background hide, and the reverse happens when the toggle is off. Both atlases
    /// supply a sprite named bg, so only the atlas changes. Reload then takes the podium branch
    /// while the toggle is on.
    /// </summary>
    public void PodiumButtonClicked()
    {
        if (PodiumFirstTimeSound)
            Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");

        PodiumFirstTimeSound = true;

        DisplayPodium = PodiumToggle.value;

        PodiumView.SetActive(PodiumToggle.value);
        RankingList.SetActive(!PodiumToggle.value);
        TopCell.SetActive(!PodiumToggle.value);

        RankingBackground.SetActive(!PodiumToggle.value);

        if (PodiumToggle.value)
        {
            BackgroundSprite.atlas = PodiumAtlas;
            BackgroundSprite.spriteName = "bg";
        }
        else
        {
            BackgroundSprite.atlas = TourAtlas;
            BackgroundSprite.spriteName = "bg";
        }
        

        Reload();
    }

    public void SetPodiumBackground(bool isPodium)
    {
        // When no sprite was assigned, it is looked up as the Background child of this object's
        // parent; a missing child makes the chain throw.
        if (BackgroundSprite == null)
            BackgroundSprite = transform.parent.FindChild("Background").GetComponent<UISprite>();

        // Unlike PodiumButtonClicked, this only swaps the background atlas, and it also resets the
        // tint to white.
        if (isPodium)
        {
            BackgroundSprite.atlas = PodiumAtlas;
            BackgroundSprite.spriteName = "bg";
            BackgroundSprite.color = Color.white;
        }
        else
        {
            BackgroundSprite.atlas = TourAtlas;
            BackgroundSprite.spriteName = "bg";
            BackgroundSprite.color = Color.white;
        }
    }

    public void OnGameCenterButtonClick()
    {
        // Maps the selected tab to a jersey type for SocialManager. The value stays YELLOW when no
        // toggle is on, and -1 is passed as the second argument.
        JerseyType activeJersey = JerseyType.YELLOW;
        if (YellowToggle.value)
            activeJersey = JerseyType.YELLOW;
        else if (GreenToggle.value)
            activeJersey = JerseyType.GREEN;
        else if (PolkaToggle.value)
            activeJersey = JerseyType.POLKA;
        else if (WhiteToggle.value)
            activeJersey = JerseyType.YELLOW;
        else if (TeamToggle != null && TeamToggle.value)
            activeJersey = JerseyType.TEAM;
        
        Singleton<SocialManager>.Instance.OnGameCenterButtonClick(activeJersey, -1);
    }
}
