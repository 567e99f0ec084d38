/*
 * Fills one shared panel with the details of a single stage. LoadEtapeDetails logs an analytics
 * event and reloads the gates list. It then reads the stage's static data to choose a category
 * icon, label color and localized type text, and fills the stage title, the gates list's polka and
 * sprint point totals, and the date labels. After the first load, Update adds real elapsed time
 * into a per-stage timer slot every frame. Awake publishes the object through Instance and
 * OnDestroy clears it, so callers such as EtapePanel reach it only while it exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class EtapeDetailPanel : MonoBehaviour
{
    /// <summary>
    /// Null until Awake runs and again after OnDestroy, so callers that go through it need the
    /// panel object to be alive.
    /// </summary>
    public static EtapeDetailPanel Instance;
    
    public GatesDetailsList GatesList;
    
    public UILabel stageLabel;
    public UILabel dayLabel;
    public UILabel dateLabel;
    public UILabel etapeTypeLabel;
    public UILabel redPoints;
    public UILabel greenPoints;

    public UISprite categoryIcon;
    public UISprite mapBackground;
    public Transform categoryIcons;
    
    public UIButton help;

    /// <summary>
    /// 1-based stage id of the loaded stage; it indexes EtapeStaticDataList as id - 1 and the timer
    /// array as id - 5.
    /// </summary>
    private int etapeID;
    /// <summary>
    /// Stays false until LoadEtapeDetails finishes, so Update never indexes the timer array with
    /// the default id 0, which would be slot -5.
    /// </summary>
    private bool isLoaded;
    
    private void Awake()
    {
        Instance = this;
    }

    private void Update() 
    {
        if (isLoaded)
        {
            // Stage id 5 maps to timer slot 0; any loaded id below 5 would give a negative index
            // and throw.
            Singleton<FlurryDataHelper>.Instance.InfoTimes[etapeID - 5] += RealTime.deltaTime;
        }
    }

    private void OnDisable()
    {
        if (MenuController.Instance != null)
        {
            // Reports the help-screen tutorial step whenever the panel is hidden; guarded because
            // the menu controller instance may be null.
            MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.MSG_TOPOLOGY_HELP_SCREEN);
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }
    
    /// <summary>
    /// Only makes the panel visible; its contents come from LoadEtapeDetails, which can run before
    /// or after this.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void LoadEtapeDetails(int etapeId)
    {
        // Flurry stuff!
        Singleton<FlurryDataHelper>.Instance.PanelVisited((int)FlurryDataHelper.Panel.ETAPE_DETAIL);

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters = FlurryDataHelper.AddParam(parameters, "stage_tour_ID");
        // Reads the visit count that PanelVisited updated just above, so those two calls must stay
        // in this order.
        parameters.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[(int)FlurryDataHelper.Panel.ETAPE_DETAIL].ToString());
        // Tour stage labels subtract 4 from the id, so id 5 becomes "tourStage1"; the map sprite
        // name below uses the same offset.
        parameters.Add("watched_stage_tour_ID", "tourStage" + (etapeId - 4).ToString());
        FlurryPluginManager.LogEvent("nav_stage_details", parameters);

        etapeID = etapeId;    
        // Unloading first clears the gates of the previously shown stage; the point totals read
        // further down are only valid after LoadEtapeGates.
        GatesList.Unload();
        GatesList.LoadEtapeGates(etapeId);
        // The list is 0-based and ids are 1-based, so stage 5 reads index 4.
        EtapeStaticData data = Singleton<GameDataManager>.Instance.EtapeStaticDataList[etapeId - 1];
        mapBackground.spriteName = (etapeId - 4).ToString();

        // City environment is checked first, so a city time trial shows the pavement icon, not the
        // clock.
        if (data.EnvironmentType == (int)EnvironmentType.ETAPE_ENVIRONMENT_TYPE_CITY)
        {
            SetCategoryIcon("bruk");
            categoryIcon.aspectRatio = 1.72f;
            etapeTypeLabel.color = new Color(0.95f, 0.59f, 0.07f, 1f);
            etapeTypeLabel.text = Localization.instance.Get("ID_ETAPE_DETAILS_PAVEMENT");
        }
        else if (data.Type == EtapeType.ETAPE_TIME_TRIAL || data.Type == EtapeType.ETAPE_TEAM_TIME_TRIAL)
        {
            SetCategoryIcon("clock");
            categoryIcon.aspectRatio = 0.83f;
            etapeTypeLabel.color = Color.red;
            // The time trial case gets its own text; every other value reaching this branch is the
            // team time trial.
            etapeTypeLabel.text = Localization.instance.Get(data.Type == EtapeType.ETAPE_TIME_TRIAL
                    ? "ID_ETAPE_DETAILS_TIME_TRIAL"
                    : "ID_ETAPE_DETAILS_TEAM_TIME_TRIAL");
        }
        else
        {
            // Any finish type not listed falls through to the same icon, ratio and text as flat.
            switch (data.FinishType)
		    {
		    case EtapeFinishType.ETAPE_FINISH_FLAT:
                SetCategoryIcon("road");
                categoryIcon.aspectRatio = 1.63f;
			    etapeTypeLabel.color = new Color(0.4f, 0.59f, 0.59f, 1f);
			    etapeTypeLabel.text = Localization.instance.Get("ID_ETAPE_DETAILS_FLAT");
			    break;
                    
		    case EtapeFinishType.ETAPE_FINISH_MEDIUM_MOUNTAIN:
                SetCategoryIcon("plant");
                categoryIcon.aspectRatio = 5.06f;
			    etapeTypeLabel.color = new Color(0.2f, 0.59f, 0.4f, 1f);
			    etapeTypeLabel.text = Localization.instance.Get("ID_ETAPE_DETAILS_BUMPY");
			    break;
                    
		    case EtapeFinishType.ETAPE_FINISH_HIGH_MOUNTAIN:
                SetCategoryIcon("mountains");
                categoryIcon.aspectRatio = 2.34f;
			    etapeTypeLabel.color = new Color(0.59f, 0.4f, 0.2f, 1f);
			    etapeTypeLabel.text = Localization.instance.Get("ID_ETAPE_DETAILS_MOUNTAIN");
			    break;
			
			default:
                SetCategoryIcon("road");
                categoryIcon.aspectRatio = 1.63f;
			    etapeTypeLabel.color = new Color(0.4f, 0.59f, 0.59f, 1f);
			    etapeTypeLabel.text = Localization.instance.Get("ID_ETAPE_DETAILS_FLAT");
			    break;
            }
        }

        // Get/set race label
        string raceTypeTitle = string.Empty;
        // Tutorials are numbered by EtapeId and other stages by EtapeTourId, e.g. "Stage 3" for
        // tour stage 3.
        switch( data.Type )
        {
            case EtapeType.ETAPE_TUTORIAL:
                raceTypeTitle = Localization.instance.Get("ID_ETAPE_DETAILS_TUTORIAL");
                raceTypeTitle += " " + data.EtapeId;
                break;
            default:
                raceTypeTitle = Localization.instance.Get("ID_ETAPE_DETAILS_STAGE");
                raceTypeTitle += " " + data.EtapeTourId;
                break;
        }
        
        stageLabel.text = raceTypeTitle;
        
        redPoints.text = GatesList.PolkaPoints.ToString();
        greenPoints.text = GatesList.SprintPoints.ToString();
        
        // A zero field means no date; the label then keeps whatever text it already held.
        if (data.DayOfTheWeek != 0) 
        {
            dayLabel.text = Helpers.GetLocalizedDayOfWeek(data.DayOfTheWeek);
        }
        if (data.Month != 0) 
        {
            dateLabel.text = Helpers.GetLocalizedMonth(data.Month) + " " + data.DayOfTheMonth;
        }
        
        // Starts the per-frame timer in Update for this stage.
        isLoaded = true;
    }
    
    /// <summary>
    /// Shows the child of categoryIcons whose name matches exactly and hides all the others; if no
    /// name matches, every icon is hidden.
    /// </summary>
    void SetCategoryIcon(string name)
    {
        foreach (Transform t in categoryIcons)
        {
            if (t.name == name)
            {
                t.gameObject.SetActive(true);
            }
            else
            {
                t.gameObject.SetActive(false);
            }
        }
    }
}
