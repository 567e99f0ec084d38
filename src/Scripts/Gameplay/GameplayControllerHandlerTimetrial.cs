/*
 * Specializes the generic gameplay handler for solo and team time-trial stages, in which only the
 * player's team is spawned. In a team time trial every team member is created, leaders first; in a
 * solo trial only the rider with the highest summed cardio, stamina, speed and strength is
 * created. When the stage ends, StageFinished first calls HandleTimeTrial, then picks the next
 * scene, and only then runs the base finish routine. HandleTimeTrial rebuilds each gate's times
 * and ranking by merging the real riders' recorded times with times generated from every absent
 * tour cyclist's time-trial skill, then carries energy back to the player's team. The jersey,
 * objective and challenge overrides rank the whole tour field by total time or points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameplayControllerHandlerTimetrial : GameplayControllerHandlerGeneric
{
    public GameplayControllerHandlerTimetrial(GameplayController proxy) : base(proxy)
    {
    }

    public override void Start()
    {
        base.Start();

        SetStartPositionOfCyclists();
        // Assigned after base.Start, so it replaces any value base.Start set.
        StartingProgress = 1.0f;
    }

    public override void Update()
    {
        base.Update();
    }

    protected override void InstantiateCyclistsAndTeams()
    {
        GameObject cyclists = new GameObject("Cyclists");

        //In Time Trial only the player's team will spawn
        Team team = new Team(Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam);
        Adapter.Teams.Add(team);

        if (GameplayController.Instance.IsTeamTimeTrial)
        {
            //CREATING CYCLISTS IN TEAM TIME TRIAL
            int currentCycslitIndex = 0;

            // Descending on a bool puts leaders (true) first; OrderBy is stable, so the others
            // keep their roster order and the leader gets index 0.
            List<CyclistData> teamCyclists = Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists
                .OrderByDescending(c => c.IsLeader()).ToList();
            foreach (CyclistData cyclistData in teamCyclists)
            {
                // Post-increment hands out indexes 0, 1, 2… in the sorted order.
                Cyclist cyclist = this.CreateCyclistObject(cyclistData, cyclists, currentCycslitIndex++, cyclistData.TeamData.IsPlayerTeam);
                team.AddCyclist(cyclist);
            }
        }
        else
        {
            //CREATING CYCLISTS IN TIME TRIAL
            CyclistData bestCyclistData = team.data.Cyclists.OrderByDescending(c => c.StaticData.CardioParam + c.StaticData.StaminaParam +
                                                                                c.StaticData.SpeedParam + c.StaticData.StrengthParam).ToList()[0];
            // Highest sum of the four stats wins, e.g. 70+60+80+50=260 beats 250; ties keep roster
            // order, and an empty team makes [0] throw.
            Cyclist bestCyclist = this.CreateCyclistObject(bestCyclistData, cyclists, 0, bestCyclistData.TeamData.IsPlayerTeam);
            team.AddCyclist(bestCyclist);

            // Only the solo branch sets PlayerLeader here.
            GameplayController.Instance.PlayerLeader = bestCyclist;
        }
    }

    //Groups don't matter in Time Trial
    protected override void UpdateGroups()
    {
        // Only a solo time trial skips grouping; a team time trial still runs the base grouping.
        if (Adapter.IsTimeTrial && !Adapter.IsTeamTimeTrial)
            return;

        base.UpdateGroups();
    }

    protected override void UpdateShownCyclistNames()
    {
        //Nothing
    }

    protected override void UpdateVirtualYellowRanking(bool force)
    {
        //Nothing
    }

    protected override void SetStartPositionOfCyclists()
    {
        for (int i = 0; i < Adapter.Cyclists.Count; i++)
        {
            Adapter.Cyclists[i].SetStartPosition(false);
        }
    }

    /// <summary>
    /// Looks the id up directly as an array index, and returns the entry only if it exists and its
    /// AssignedId matches. Otherwise it logs an error and returns null. tryFindInactives is not
    /// used.
    /// </summary>
    public override Cyclist GetCyclistById(int id, bool tryFindInactives = false)
    {
        //Single / Team TT
        if (CyclistsOrderedById != null && CyclistsOrderedById.Length > id &&
            CyclistsOrderedById[id] != null && CyclistsOrderedById[id].AssignedId == id)
        {
            return CyclistsOrderedById[id];
        }
        else
        {
            Debug.LogError("Time trial not having more cyclists! (id: " + id + ", CyclistsOrderedById.Lenght: " + CyclistsOrderedById.Length);
            return null;
        }
    }

    protected override void SetSceneToLoadAfterStageFinished()
    {
        // While the summed bike levels are below the total maximum, the player is routed to the
        // bike screen after the tour scene; once fully upgraded, no subscreen is set.
        if (Singleton<GameDataManager>.Instance.BikeStaticData.GetSumOfAllLevels(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData) < Singleton<GameDataManager>.Instance.BikeStaticData.GetTotalMaximumLevel())
            Globals.SUBSCREEN_TO_LOAD = "BikeScreen";
        else
            Globals.SUBSCREEN_TO_LOAD = null;

        Globals.SCENE_TO_LOAD = "Tour";
    }

    protected override IEnumerator StageFinished()
    {
        // Gate data is rewritten here before the base finish routine runs, so anything the base
        // routine reads from the gates sees the merged field.
        HandleTimeTrial();

        SetSceneToLoadAfterStageFinished();

        yield return Coroutiner.StartCoroutine(base.StageFinished());
    }


    #region Jerseys

    protected override void HandlingCyclistJerseys()
    {
        // Every tour cyclist is first reset to the team jersey, so below only the winners carry a
        // flag.
        foreach (CyclistData cyclistData in Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists)
        {
            cyclistData.JerseyType = JerseyType.TEAM;
            cyclistData.IsYellowJersey = false;
            cyclistData.IsPolkaJersey = false;
            cyclistData.IsGreenJersey = false;
            cyclistData.IsWhiteJersey = false;
        }

        // White goes to the fastest rider by total time among those under 26; if nobody is under
        // 26, [0] throws.
        CyclistData youngestCyclist = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.Where(cyclist => cyclist.StaticData.Age < 26)
            .OrderBy(cyclist => cyclist.TotalTime).ToList()[0];
        youngestCyclist.IsWhiteJersey = true;
        youngestCyclist.JerseyType = JerseyType.WHITE;

        // The same rider can win several jerseys. All of their flags stay true, but JerseyType
        // keeps the last one assigned, in the order white, green, polka, yellow.
        CyclistData mostGreenPointsCyclist = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => c.GreenPoints)
            .ToList().ToList()[0];
        mostGreenPointsCyclist.IsGreenJersey = true;
        mostGreenPointsCyclist.JerseyType = JerseyType.GREEN;

        CyclistData mostPolkaPointsCyclist = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => c.PolkaPoints)
            .ToList()[0];
        mostPolkaPointsCyclist.IsPolkaJersey = true;
        mostPolkaPointsCyclist.JerseyType = JerseyType.POLKA;

        CyclistData bestMainTimeCyclist = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderBy(c => c.TotalTime)
            .ToList()[0];
        bestMainTimeCyclist.IsYellowJersey = true;
        bestMainTimeCyclist.JerseyType = JerseyType.YELLOW;
    }

    #endregion

    protected override void HandlingTourObjectives()
    {
        // The stage rank is the rider's position in the last gate's ranking; IndexOf gives -1 if
        // the rider is absent.
        for (int i = 0; i < Adapter.Cyclists.Count; i++)
        {
            Singleton<GameDataManager>.Instance.SingleplayerStateData.TourObjectivesManager.VerifyObjectiveTrigger(
                PlayerObjectiveEvent.FINISH_ETAPE,
                Adapter.Cyclists[i].data,
                Adapter.Map.EtapeData.StaticData.EtapeTourId,
                EtapeGateType.NONE,
                Adapter.Map.LastGateData.Ranking.IndexOf(Adapter.Cyclists[i].AssignedId)
            );
        }

        // Only the final normal stage also fires FINISH_TOUR, ranked by position in total-time
        // order.
        if (Adapter.Map.EtapeData.StaticData.EtapeTourId == Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes())
        {
            for (int i = 0; i < Adapter.Cyclists.Count; i++)
            {
                Singleton<GameDataManager>.Instance.SingleplayerStateData.TourObjectivesManager.VerifyObjectiveTrigger(
                    PlayerObjectiveEvent.FINISH_TOUR,
                    Adapter.Cyclists[i].data,
                    Adapter.Map.EtapeData.StaticData.EtapeTourId,
                    EtapeGateType.NONE,
                    Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderBy(c => c.TotalTime).ToList().IndexOf(Adapter.Cyclists[i].data)
                );
            }
        }
    }

    protected override void HandlingChallenges()
    {
        if (Adapter.Map.EtapeData.StaticData.Type == EtapeType.ETAPE_TEAM_TIME_TRIAL)
        {
            Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.CheckChallengesRelatedToFinishingStageForWholeTeam(this);
        }
        else //ETAPE_TIME_TRIAL
        {
            // In a solo trial the single spawned rider is at index 0.
            Cyclist playerCyclist = Adapter.Cyclists[0];
            CyclistData playerCyclistData = playerCyclist.data;

            int rankIndex = Adapter.Map.LastGateData.Ranking.IndexOf(playerCyclist.AssignedId);
            // A rider missing from the ranking gets int.MaxValue, so it counts as worse than any
            // real rank; the same mapping is applied to each rank below.
            rankIndex = rankIndex < 0 ? int.MaxValue : rankIndex;

            int tourRankIndex = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderBy(c => c.TotalTime).ToList().IndexOf(playerCyclistData);
            tourRankIndex = tourRankIndex < 0 ? int.MaxValue : tourRankIndex;

            int polkaRankIndex = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => c.PolkaPoints).ToList().IndexOf(playerCyclistData);
            polkaRankIndex = polkaRankIndex < 0 ? int.MaxValue : polkaRankIndex;

            int greenRankIndex = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => c.GreenPoints).ToList().IndexOf(playerCyclistData);
            greenRankIndex = greenRankIndex < 0 ? int.MaxValue : greenRankIndex;

            // Young-rider standing here uses age at most 25.
            int whiteRankIndex = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.Where(c => c.StaticData.Age <= 25).OrderBy(c => c.TotalTime).ToList().IndexOf(playerCyclistData);
            whiteRankIndex = whiteRankIndex < 0 ? int.MaxValue : whiteRankIndex;

            HandleSingleCyclistChallenges(playerCyclistData, tourRankIndex, polkaRankIndex, greenRankIndex, whiteRankIndex, rankIndex);
        }
    }

    #region Time Trial

    static public void HandleTimeTrial()
    {
        // The field is ordered by GetTimeTrialSkill(true); the first and last entries then set the
        // skill range used at every gate.
        List<CyclistData> sortedCyclists = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending
            (cyclistData => cyclistData.GetTimeTrialSkill(true)).ToList<CyclistData>();

        bool teamTimeTrial = GameplayController.Instance.IsTeamTimeTrial;

        for (int i = 0; i < GameplayController.Instance.Cyclists.Count; i++)
        {
            // Virtual points are zeroed so the HandleGate calls below rebuild them from scratch.
            GameplayController.Instance.Cyclists[i].VirtualGreenPoints = 0;
            GameplayController.Instance.Cyclists[i].VirtualPolkaPoints = 0;
        }

        foreach (EtapeGateData gateData in GameplayController.Instance.Map.EtapeData.EtapeGateDataDictionary.Values)
        {
            // Stage 1 allows 15 to 18.75 minutes over the full length, other stages 27 to 29
            // minutes, each scaled by the gate's share of the map. For example, a gate at tile 500
            // of 1000 on stage 3 gives best 810 s and worst 870 s.
            float bestTime = (GameplayController.Instance.Map.EtapeData.StaticData.EtapeTourId == 1 ? 15 * 60 : 27 * 60) * ((float)gateData.StaticData.TilePosition / (float)GameplayController.Instance.Map.LengthInTiles);
            float worstTime = (GameplayController.Instance.Map.EtapeData.StaticData.EtapeTourId == 1 ? 18.75f * 60 : 29 * 60) * ((float)gateData.StaticData.TilePosition / (float)GameplayController.Instance.Map.LengthInTiles);

            List<GeneratedTime> generatedTimes = new List<GeneratedTime>();
            for (int j = 0; j < gateData.CyclistsTime.Count; j++)
            {
                // Recorded times pair with Ranking by index: CyclistsTime[j] belongs to the rider
                // whose AssignedId is Ranking[j].
                generatedTimes.Add(new GeneratedTime(gateData.CyclistsTime[j], GameplayController.Instance.Cyclists.Find(c => c.AssignedId == gateData.Ranking[j]).data));
            }

            float totalRange = sortedCyclists[0].GetTimeTrialSkill(false) - sortedCyclists[sortedCyclists.Count - 1].GetTimeTrialSkill(false);
            foreach (CyclistData cyclistData in sortedCyclists)
            {
                // Only tour cyclists not present in the scene get a generated time.
                if (!(GameplayController.Instance.Cyclists.Find(c => c.data == cyclistData) != null))
                {
                    // The strongest rider maps to 0 and the weakest to 1. With skills 80 and 40, a
                    // rider at 60 gets 0.5, so 840 s in the example above, then ±30 s of random
                    // noise.
                    float cyclistRange = (sortedCyclists[0].GetTimeTrialSkill(false) - cyclistData.GetTimeTrialSkill(false)) / totalRange;
                    float timeValue = bestTime + (worstTime - bestTime) * cyclistRange;
                    timeValue = Random.Range(timeValue - 30.0f, timeValue + 30.0f);

                    generatedTimes.Add(new GeneratedTime(timeValue, cyclistData));
                }
            }

            if (teamTimeTrial)
            {
                // Every rider of a team is set to that team's slowest time, so teams finish as
                // one.
                for (int i = 0; i < generatedTimes.Count; i++)
                {
                    TeamData teamData = generatedTimes[i].CyclistData.TeamData;

                    float maximumTime = 0;
                    for (int j = 0; j < teamData.Cyclists.Count; j++)
                    {
                        GeneratedTime result = generatedTimes.Find(g => g.CyclistData == teamData.Cyclists[j]);
                        if (maximumTime < result.TimeValue)
                            maximumTime = result.TimeValue;
                    }

                    for (int j = 0; j < teamData.Cyclists.Count; j++)
                    {
                        // Find returns the list's own GeneratedTime object, a class instance, so
                        // this assignment updates the stored entry.
                        generatedTimes.Find(g => g.CyclistData == teamData.Cyclists[j]).TimeValue = maximumTime;
                    }
                }
            }

            // Ascending order puts the fastest first, and the gate lists are rebuilt in that
            // order.
            generatedTimes = generatedTimes.OrderBy(gt => gt.TimeValue).ToList();

            // Both lists are cleared and refilled by HandleGate, one call per generated time.
            gateData.CyclistsTime.Clear();
            gateData.Ranking.Clear();

            foreach (GeneratedTime gt in generatedTimes)
            {
                int ranking = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.IndexOf(gt.CyclistData);
                // All entries go through the first scene rider's HandleGate. The value passed as
                // ranking is the cyclist's index in TourCyclists, not their place at this gate.
                GameplayController.Instance.Cyclists[0].HandleGate(gateData, gt.TimeValue, gt.CyclistData, ranking);
            }
        }

        if (teamTimeTrial)
        {
            for (int i = 0; i < GameplayController.Instance.Cyclists.Count; i++)
            {
                // In a team trial, each scene rider's virtual energy becomes their stored energy.
                GameplayController.Instance.Cyclists[i].data.Energy = GameplayController.Instance.Cyclists[i].VirtualEnergy;
            }
        }
        else
        {
            // In a solo trial, the energy the lone rider used is subtracted from every team member
            // and clamped to 0..10000. For example, stored 6000 and virtual 4500 give a difference
            // of 1500, so a teammate at 9000 drops to 7500.
            float playerEnergyDifference = GameplayController.Instance.Cyclists[0].data.Energy - GameplayController.Instance.Cyclists[0].VirtualEnergy;

            foreach (CyclistData cyclistData in Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists)
            {
                cyclistData.Energy = Mathf.Max(Mathf.Min(cyclistData.Energy - playerEnergyDifference,
                                                               10000f), 0);
            }
        }
    }

    /// <summary>
    /// Pairs a time with its cyclist; being a reference type lets the team-time pass change entries
    /// in place.
    /// </summary>
    private class GeneratedTime
    {
        public float TimeValue;
        public CyclistData CyclistData;

        public GeneratedTime(float _time, CyclistData _cyclistData)
        {
            TimeValue = _time;
            CyclistData = _cyclistData;
        }
    }

    #endregion
}
