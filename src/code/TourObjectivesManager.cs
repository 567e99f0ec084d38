/*
 * Chooses and tracks the tour objectives for a single-player run, and keeps them under one save
 * key. AssignTourObjectives picks one primary and one secondary objective that match the team's
 * value band, plus three bonus objectives placed on separate stages that are not next to each
 * other, and then saves. During the race, VerifyObjectiveTrigger passes each event to every
 * objective that is not yet achieved and marks the ones that succeed as achieved and not yet
 * shown. ShouldShow reports whether any of those are still waiting to be displayed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Player Objectives
public class TourObjectivesManager
{
    /// <summary>
    /// The key passed to SaveHelper for saving and loading.
    /// </summary>
    private const string TOUR_OBJECTIVES_SAVE_TAG = "TourObjectivesInfo";

    public List<TourObjective> TourObjectives = new List<TourObjective>();
    
    public TourObjectivesManager()
    {

    }

    /// <summary>
    /// Each objective gets a slot by its list index, with its static ID and its own JSON, so
    /// LoadDynamicData can rebuild it.
    /// </summary>
    public void SaveDynamicData()
    {
        Hashtable hash = new Hashtable();

        for (int i = 0; i < TourObjectives.Count; i++)
        {
            hash["CurrentObjectiveId_" + i] = "" + TourObjectives[i].TourObjectiveStaticData.ID;
            hash["CurrentObjectiveInfo_" + i] = TourObjectives[i].SaveToJson();
        }

        string json = MiniJSON.JsonEncode(hash);
        SaveHelper.SaveData(TOUR_OBJECTIVES_SAVE_TAG, json);
    }

    /// <summary>
    /// Reads only slots 0 to 4 and skips empty ones. Each objective is rebuilt from its static ID
    /// before its saved progress is applied.
    /// </summary>
    public void LoadDynamicData()
    {
        TourObjectives.Clear();

        string json = SaveHelper.LoadData(TOUR_OBJECTIVES_SAVE_TAG);
        if (json != null)
        {
            Hashtable hash = (Hashtable)MiniJSON.JsonDecode(json);

            for (int i = 0; i < 5; i++)
            {
                object idHash = hash["CurrentObjectiveId_" + i];
                if (idHash != null)
                {
                    int chosenObjectiveId = int.Parse((string)idHash);
                    TourObjectiveStaticData chosenObjectiveStaticData = Singleton<GameDataManager>.Instance.AllTourObjectivesStaticDataList.Find(t => t.ID == chosenObjectiveId);
                    TourObjective chosenObjective = new TourObjective(chosenObjectiveStaticData);

                    string json2 = (string)hash["CurrentObjectiveInfo_" + i];
                    chosenObjective.LoadFromJson(json2);

                    TourObjectives.Add(chosenObjective);
                }
            }
        }
    }

    public void Reset()
    {
        TourObjectives.Clear();
    }
    
    public bool HasTourObjectives()
    {
        return TourObjectives.Count > 0;
    }    

    /// <summary>
    /// Rounds the team value down to a band: above 462 gives 462, above 416 gives 416, anything
    /// else gives 0. For example, a value of 450 picks band 416. Primary and secondary objectives
    /// are only taken if their MinimumTeamValue, rounded up, equals the band.
    /// </summary>
    public void AssignTourObjectives()
    {
        TourObjectives.Clear();
              
        float teamValue = Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.GetValue();          

        float teamValueObjectivesSelectionValue = 0;

        if (teamValue > 462)
        {
            teamValueObjectivesSelectionValue = 462;
        }
        else if (teamValue > 416)
        {
            teamValueObjectivesSelectionValue = 416;
        }

        List<TourObjectiveStaticData> primaries = Singleton<GameDataManager>.Instance.AllTourObjectivesStaticDataList.FindAll(p => (p.Category == PlayerObjectiveCategory.PRIMARY) && (Mathf.CeilToInt(p.MinimumTeamValue) == Mathf.CeilToInt(teamValueObjectivesSelectionValue)));
        List<TourObjectiveStaticData> secondaries = Singleton<GameDataManager>.Instance.AllTourObjectivesStaticDataList.FindAll(p => (p.Category == PlayerObjectiveCategory.SECONDARY) && (Mathf.CeilToInt(p.MinimumTeamValue) == Mathf.CeilToInt(teamValueObjectivesSelectionValue)));
        List<TourObjectiveStaticData> bonuses = Singleton<GameDataManager>.Instance.AllTourObjectivesStaticDataList.FindAll(p => p.Category == PlayerObjectiveCategory.BONUS);

        if (primaries != null && primaries.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, primaries.Count);
            TourObjective primary = new TourObjective(primaries[randomIndex]);
            TourObjectives.Add(primary);
        }

        if (secondaries != null && secondaries.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, secondaries.Count);
            TourObjective secondary = new TourObjective(secondaries[randomIndex]);
            TourObjectives.Add(secondary);
        }

        // Bonus objectives are only added if at least three exist. The first three in list order
        // are used, not a random pick.
        if (bonuses != null && bonuses.Count >= 3)
        {
            List<int> addedEtapes = new List<int>();

            // Stages already used by the primary or secondary objective cannot be picked for a
            // bonus.
            List<TourObjective> tourObjectivesForEtapes = TourObjectives.FindAll(p => p.EtapeNumber > 0);
						
			List<int> unavailableEtapeNumbers = new List<int>();
			foreach (TourObjective to in tourObjectivesForEtapes)
			{
				unavailableEtapeNumbers.Add(to.EtapeNumber);
			}

            for (int i = 0; i < 3; i++)
            {
                // The upper bound of the int Range is exclusive, so stages run from 1 up to one
                // less than the number of normal stages.
                int randomEtape = UnityEngine.Random.Range(1, (int)Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes());

				// Rejects a stage equal or next to a bonus stage already picked. For example, once
				// 5 is picked, 4, 5 and 6 are redrawn.
				while (unavailableEtapeNumbers.Contains(randomEtape) || addedEtapes.Contains(randomEtape) || addedEtapes.Contains(randomEtape + 1) || addedEtapes.Contains(randomEtape - 1))//object is already exist
				{
					randomEtape = UnityEngine.Random.Range(1, (int)Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes());
				}

                addedEtapes.Add(randomEtape);
            }

            // After sorting, the first bonus objective gets the earliest stage.
            addedEtapes.Sort();

            for (int i = 0; i < 3; i++)
            {
                TourObjective objective = new TourObjective(bonuses[i]);
                objective.ChosenEtapeNumber = addedEtapes[i];
                TourObjectives.Add(objective);
            }
        }

        SaveDynamicData();
    }

    public bool ShouldShow()
    {
        List<TourObjective> awaitingDisplay = TourObjectives.FindAll(p => (p.Achieved == true) && (p.Shown == false));
        return awaitingDisplay.Count > 0;
    }

    /// <summary>
    /// Works on a snapshot of the objectives not yet achieved, so an objective already achieved is
    /// never checked again. One event can complete several objectives.
    /// </summary>
    public void VerifyObjectiveTrigger(PlayerObjectiveEvent evt, CyclistData cyclistData, int justFinishedEtape = -1, EtapeGateType justPassedGateType = EtapeGateType.NONE, int rank = -1)
    {        
        if (TourObjectives != null && TourObjectives.Count > 0)
        {            
            List<TourObjective> unachievedObjectives = TourObjectives.FindAll(p => p.Achieved == false);

            foreach (TourObjective objective in unachievedObjectives)
            {
                if (objective.ShouldAchieveForEvent(evt, cyclistData, justFinishedEtape, justPassedGateType, rank))
                {
                    objective.Achieved = true;
                    // Clearing Shown queues the objective for ShouldShow.
                    objective.Shown = false;

                    Dictionary<string, string> eventParameters = new Dictionary<string, string>();
                    eventParameters.Add("objective_ID", objective.LocalizedTitle);
					// Both the TourObjectivesAcquired and StageObjectivesAcquired counters go up
					// by one for each objective achieved.
					Singleton<FlurryDataHelper>.Instance.TourObjectivesAcquired += 1;
					Singleton<FlurryDataHelper>.Instance.StageObjectivesAcquired += 1;

                    // check challenges to see if objectives were completed
                    Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.CheckChallengesRelatedToTourObjectives(TourObjectives);
                }
            }
        }
    }
}
