/*
 * Keeps the single-player tour state and writes it all as one JSON record under a fixed save tag.
 * The state covers progress counters, the player's team, up to 22 tour teams, per-stage data and
 * an objectives manager. Scalars are stored as strings and parsed back, lists are flattened into
 * numbered keys, and each stage and team serializes itself into a nested JSON string. Loading
 * first makes sure the stage and team lists exist, because it fills existing entries by index
 * rather than creating them. InitializeWithTeam starts a new tour: it resets, rebuilds the teams
 * around the player's choice, assigns objectives and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SingleplayerStateData
{
    private const string SINGLEPLAYER_STATE_SAVE_TAG = "SingleplayerStateData";

    // Dynamically changing data
    public bool TourStarted = false;
    /// <summary>
    /// These defaults are the values Reset restores, except CurrentTutorialId, which Reset does not
    /// touch.
    /// </summary>
    public int CurrentEtapeId = 5;
    public int SelectedEtapeId = 0;
    public int CurrentTutorialId = 0;
    public bool RestDayEnabled = false;
    public int EnergyPointsAvailable = 0;
    /// <summary>
    /// Starts at 3 for a custom team; InitializeWithTeam sets it to 0 when a predefined team is
    /// chosen.
    /// </summary>
    public int ReplacementsCounter = 3;
    public bool AnyCyclistBoughtAfterTourStarted = false;

    public List<int> ReplacedCyclistsIds = new List<int>();
    public bool IsCustomizableTeamSelected = true;

    public List<EtapeData> EtapesDataList = new List<EtapeData>();
    public List<TeamData> TourTeams = new List<TeamData>();
    /// <summary>
    /// Lazy cache behind TourCyclists; null means the next read rebuilds it from TourTeams.
    /// </summary>
    public List<CyclistData> _tourCyclists;
    public TourObjectivesManager TourObjectivesManager;

    /// <summary>
    /// True only when a player team exists with at least five cyclists.
    /// </summary>
    public bool TeamCreated
    {
        get { return PlayerTeam != null && PlayerTeam.Cyclists != null && PlayerTeam.Cyclists.Count >= 5; }
    }

    /// <summary>
    /// Within this class only InitializeWithTeam and LoadDynamicData assign it.
    /// </summary>
    public TeamData PlayerTeam { get; private set; }

    /// <summary>
    /// Built on first read by appending each team's cyclists in TourTeams order, so team 0's riders
    /// come first. The list is a copy taken at build time, so later team changes are not reflected
    /// until Reset or LoadDynamicData drops it.
    /// </summary>
    public List<CyclistData> TourCyclists
    {
        get
        {
            if (_tourCyclists == null)
            {
                _tourCyclists = new List<CyclistData>();
                foreach (TeamData team in TourTeams)
                {
                    _tourCyclists.AddRange(team.Cyclists);
                }
            }
            return _tourCyclists;
        }
    }


    public SingleplayerStateData()
    {
        TourObjectivesManager = new TourObjectivesManager();

    }

    /// <summary>
    /// Key names written here must match the ones LoadDynamicData reads.
    /// </summary>
    public void SaveDynamicData()
    {
        Hashtable hashtable = new Hashtable();

        // Bools are stored as the strings True or False and ints as decimal text, so Load can
        // parse each one back with bool.Parse or int.Parse.
        hashtable["TourStarted"] = ""+TourStarted;
        hashtable["CurrentEtapeId"] = "" + CurrentEtapeId;
        hashtable["SelectedEtapeId"] = "" + SelectedEtapeId;
        hashtable["CurrentTutorialId"] = "" + CurrentTutorialId;
        hashtable["RestDayEnabled"] = "" + RestDayEnabled;
        hashtable["EnergyPointsAvailable"] = "" + EnergyPointsAvailable;
        hashtable["ReplacementsCounter"] = "" + ReplacementsCounter;
        hashtable["AnyCyclistBoughtAfterTourStarted"] = "" + AnyCyclistBoughtAfterTourStarted;

        // The count key tells Load how many numbered keys to read; for example, ids [4, 9] are
        // written as ReplacedCyclistsIds0=4 and ReplacedCyclistsIds1=9, with a count of 2.
        hashtable["ReplacedCyclistsIdsCount"] = "" + ReplacedCyclistsIds.Count;
        for (int i = 0; i < ReplacedCyclistsIds.Count; i++)
        {
            hashtable["ReplacedCyclistsIds" + i] = "" + ReplacedCyclistsIds[i];
        }

        hashtable["IsCustomizableTeamSelected"] = "" + IsCustomizableTeamSelected;
        // Stages and teams are stored by list position, so Load can only restore them into lists
        // with the same order and length.
        for (int i = 0; i < EtapesDataList.Count; i++)
        {
            hashtable["EtapeInfo_" + i] = EtapesDataList[i].SaveToJson();
        }
        for (int i = 0; i < TourTeams.Count; i++)
        {
            hashtable["TeamInfo_" + i] = TourTeams[i].SaveToJson();
        }

        string data = MiniJSON.JsonEncode(hashtable);
        SaveHelper.SaveData(SINGLEPLAYER_STATE_SAVE_TAG, data);

        // Objectives keep their own record, saved after the main one.
        TourObjectivesManager.SaveDynamicData();
    }

    public void LoadDynamicData()
    {
        // Ensures the stage and team lists have entries, because the loops below only fill entries
        // that already exist.
        InitIfNeeded();

        string jsonData = SaveHelper.LoadData(SINGLEPLAYER_STATE_SAVE_TAG);
        // With no saved record the fields keep their current values; only the cyclist cache and
        // the objectives are refreshed.
        if (jsonData != null)
        {
            Hashtable hashtable = (Hashtable)MiniJSON.JsonDecode(jsonData);
            // Each key read here must be present: a missing key gives null, which int.Parse and
            // bool.Parse reject with an exception.
            TourStarted = bool.Parse((string)hashtable["TourStarted"]);
            CurrentEtapeId = int.Parse((string)hashtable["CurrentEtapeId"]);
            SelectedEtapeId = int.Parse((string)hashtable["SelectedEtapeId"]);
            CurrentTutorialId = int.Parse((string)hashtable["CurrentTutorialId"]);
            RestDayEnabled = bool.Parse((string)hashtable["RestDayEnabled"]);
            EnergyPointsAvailable = int.Parse((string)hashtable["EnergyPointsAvailable"]);
            ReplacementsCounter = int.Parse((string)hashtable["ReplacementsCounter"]);
            AnyCyclistBoughtAfterTourStarted = bool.Parse((string)hashtable["AnyCyclistBoughtAfterTourStarted"]);

            ReplacedCyclistsIds = new List<int>();
            int count = int.Parse((string)hashtable["ReplacedCyclistsIdsCount"]);
            for (int i = 0; i < count; i++)
            {
                ReplacedCyclistsIds.Add(int.Parse((string)hashtable["ReplacedCyclistsIds" + i]));
            }

            IsCustomizableTeamSelected = bool.Parse((string)hashtable["IsCustomizableTeamSelected"]);
            // These loops run over the current list lengths, not over how many entries were saved.
            for (int i = 0; i < EtapesDataList.Count; i++)
            {
                EtapesDataList[i].LoadFromJson((string)hashtable["EtapeInfo_" + i]);
            }
            for (int i = 0; i < TourTeams.Count; i++)
            {
                TourTeams[i].LoadFromJson((string)hashtable["TeamInfo_" + i]);
            }
            // The first loaded team flagged as the player's, or null if no team has the flag.
            PlayerTeam = TourTeams.Find(t => t.IsPlayerTeam);
        }

        // Clearing before dropping also empties the list for any caller still holding it;
        // TourCyclists then rebuilds from the loaded teams.
        if (_tourCyclists != null)
            _tourCyclists.Clear();
        _tourCyclists = null;

        TourObjectivesManager.LoadDynamicData();
    }

    /// <summary>
    /// Restores the tour counters and resets each stage and team in place; the lists keep their
    /// entries, and PlayerTeam is left as it is.
    /// </summary>
    public void Reset()
    {
        TourStarted = false;
        CurrentEtapeId = 5;
        SelectedEtapeId = 0;
        RestDayEnabled = false;
        EnergyPointsAvailable = 0;
        ReplacementsCounter = 3;
        AnyCyclistBoughtAfterTourStarted = false;

        ReplacedCyclistsIds = new List<int>();
        IsCustomizableTeamSelected = true;

        foreach (EtapeData etapeData in EtapesDataList)
        {
            etapeData.Reset();
        }
        foreach (TeamData teamData in TourTeams)
        {
            teamData.Reset();
        }

        if (_tourCyclists != null)
            _tourCyclists.Clear();
        _tourCyclists = null;
    }

    /// <summary>
    /// Fills empty lists only: one stage entry per static stage and 22 placeholder teams without
    /// static data, ready for LoadDynamicData to fill by index.
    /// </summary>
    private void InitIfNeeded()
    {
        if (EtapesDataList.Count <= 0)
        {
            foreach (EtapeStaticData etapeStaticData in Singleton<GameDataManager>.Instance.EtapeStaticDataList)
            {
                EtapesDataList.Add(new EtapeData(etapeStaticData));
            }
        }

        if (TourTeams.Count <= 0)
        {
            for (int i = 0; i < 22; i++)
            {
                TourTeams.Add(new TeamData(null, false, false));
            }
        }

    }

    public void Update()
    {

    }

    /// <summary>
    /// Starts a new tour. A team with static data becomes a fresh player copy with no replacements;
    /// null or a team without static data gives an empty custom team with 3 replacements.
    /// </summary>
    public void InitializeWithTeam(TeamData teamData)
    {
        Reset();
        // Reset kept the old teams in the list, so they are removed before the new line-up is
        // built.
        TourTeams.Clear();

        // An id of -1 matches no team, so for a custom player team no static team is skipped.
        int selectedTeamId = -1;
        if (teamData != null && teamData.StaticData != null)
        {
            PlayerTeam = new TeamData(teamData.StaticData, true, false);
            selectedTeamId = teamData.StaticData.TeamId;
            IsCustomizableTeamSelected = false;
            ReplacementsCounter = 0;
        }
        else
        {
            PlayerTeam = new TeamData(null, true, false);
            IsCustomizableTeamSelected = true;
            ReplacementsCounter = 3;
        }
        TourTeams.Add(PlayerTeam);

        // Other static teams are added in the order Values yields them until 22 are present,
        // skipping the player's team; for example, with 30 static teams the player's team plus the
        // first 21 others form the line-up.
        foreach (TeamStaticData teamStaticData in Singleton<GameDataManager>.Instance.TeamsStaticDataDictionary.Values)
        {
            if (teamStaticData.TeamId != selectedTeamId && TourTeams.Count < 22)
            {
                TourTeams.Add(new TeamData(teamStaticData, false, false));
            }
        }

        TourObjectivesManager.AssignTourObjectives();

        TourStarted = true;
        // The new tour is written immediately, including its freshly assigned objectives.
        SaveDynamicData();
    }
}
