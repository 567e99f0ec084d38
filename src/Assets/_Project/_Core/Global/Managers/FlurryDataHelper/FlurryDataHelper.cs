/*
 * Collects play and purchase statistics, saves each one under a "FLURRY_"-prefixed key, and
 * reports them as Flurry analytics events. LoadAllStatistics runs once to read the saved values,
 * count a new play day and open the session. After that, property setters save their value on
 * every assignment, while plain fields are saved only where a method saves them explicitly. A
 * sessionActive flag pairs start_session and end_session, so pause, resume and quit never log two
 * starts or two ends in a row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class FlurryDataHelper : Singleton<FlurryDataHelper>
{
    // indices in VisitedPanels of the "nav_" events (by the event's name in alphabetical order; the same event, the same index)
    public static class Panels
    {
        public const int BACK_OUTTOUR = 1;
        public const int OUTTOUR_CREDITS = 6;
        public const int OUTTOUR_PLAY = 12;
        public const int SHOP_FROM_OUTTOUR = 13;
        public const int OUTTOUR_OPTIONS = 15;
        public const int OUTTOUR_PARTNERS = 16;
        public const int OUTTOUR_RESTARTTOUR = 24;
        /// <summary>
        /// Reuses the StagesPlayedEvent value, so this entry shares VisitedPanels slot 43 with
        /// nav_multi_login.
        /// </summary>
        public const int OUTTOUR_MULTIPLAYER = (int)StagesPlayedEvent.nav_multi_login;
    }

    /// <summary>
    /// OUTGAME and SHOP alias Panels constants, so a visit recorded under either name lands in the
    /// same VisitedPanels slot.
    /// </summary>
    public static class VisitedPanel
    {
        public const int OUTGAME = Panels.BACK_OUTTOUR;
        public const int MY_BIKES = 2;
        public const int CHALLENGES = 5;
        public const int SHOP = Panels.SHOP_FROM_OUTTOUR;
        public const int RANKING = 18;
        public const int STAGES = 29;
        public const int MY_TEAM = 30;
    }

    public static class Panel
    {
        public const int ETAPE_DETAIL = 28;
    }

    /// <summary>
    /// These values continue the same index space as the constants above, up to 46, so every one
    /// fits the 47-slot VisitedPanels array; casting one to int gives its slot.
    /// </summary>
    public enum StagesPlayedEvent
    {
        end_session_multi = 33,
        end_of_tournament = 34,
        tournament_expired = 35,
        purchase_playpass = 36,
        nav_multi_fbconnect = 37,
        nav_multi_fb_success = 38,
        out_of_playpass = 39,
        play_easy = 40,
        play_medium = 41,
        play_hard = 42,
        nav_multi_login = 43,
        nav_multi_leaderboard = 44,
        nav_multi_prizes = 45,
        nav_multi_main = 46,
    }

    private int _StagesPlayed;

    /// <summary>
    /// Every assignment, including ++, writes the new count to storage at once; LoadAllStatistics
    /// sets the backing field instead, so loading writes nothing back.
    /// </summary>
    public int StagesPlayed
    {
        get
        {
            return _StagesPlayed;
        }
        set
        {
            _StagesPlayed = value;

            SaveStatistic("StagesPlayed", "" + _StagesPlayed);
        }
    }

    private int _InAppBoughtCount;

    public int InAppBoughtCount
    {
        get
        {
            return _InAppBoughtCount;
        }
        set
        {
            _InAppBoughtCount = value;
            SaveStatistic("InAppBoughtCount", "" + InAppBoughtCount);
        }
    }

    /// <summary>
    /// Set to 0 on each load, never saved, and reported only in end_session.
    /// </summary>
    public int StagesPlayedThisSession;

    /// <summary>
    /// Written and saved only by SetLastStageBest, as 1-based places.
    /// </summary>
    public int LastStageBest;
    public int OverallBest;

    /// <summary>
    /// DaysPlayed is saved by the LastPlayedDate setter when the calendar day changes, not by
    /// assignments to the field itself.
    /// </summary>
    public int DaysPlayed;
    public int DaysPlayedSinceLastSession;

    private bool _IAPBought;

    public bool IAPBought
    {
        get
        {
            return _IAPBought;
        }
        set
        {
            _IAPBought = value;
            // Stored as "True" or "False", which LoadStatisticBool reads back.
            SaveStatistic("IAPBought", "" + _IAPBought);
        }
    }

    private DateTime _LastPlayedDate;
    public DateTime LastPlayedDate
    {
        get
        {
            return _LastPlayedDate;
        }
        set
        {
            // Only a change of calendar day counts: if the stored date is Monday, a Tuesday 08:00
            // value adds one day, and a later Tuesday value adds nothing.
            if (value.Date != _LastPlayedDate.Date)
            {
                DaysPlayed++;
                SaveStatistic("DaysPlayed", DaysPlayed.ToString());
            }
            _LastPlayedDate = value;

            // Saved as a long date string, so the time of day is lost; when reloaded, the value is
            // midnight of that day, parsed with the current culture.
            SaveStatistic("LastPlayedDate", _LastPlayedDate.ToLongDateString());
        }
    }

    private bool _FirstTourFinished;

    public bool FirstTourFinished
    {
        get
        {
            return _FirstTourFinished;
        }
        set
        {
            _FirstTourFinished = value;
            SaveStatistic("FirstTourFinished", "" + _FirstTourFinished);
        }
    }


    private int _TourChallengesAcquired;

    public int TourChallengesAcquired
    {
        get
        {
            return _TourChallengesAcquired;
        }
        set
        {
            _TourChallengesAcquired = value;
            SaveStatistic("TourChallengesAcquired", "" + _TourChallengesAcquired);
        }
    }

    private int _TourObjectivesAcquired;

    public int TourObjectivesAcquired
    {
        get
        {
            return _TourObjectivesAcquired;
        }
        set
        {
            _TourObjectivesAcquired = value;
            SaveStatistic("TourObjectivesAcquired", "" + _TourObjectivesAcquired);
        }
    }

    public bool HasPlayedMulti;
    public string FirstUpgardeAfterIAP;
    public int StageChallengesAcquired;
    public int StageObjectivesAcquired;


    public int WaterBottlesUsed;
    public int FoodUsed;

    /// <summary>
    /// Each slot holds -2 for never visited, the stage count at the first visit, or -1 once visited
    /// again; see PanelVisited.
    /// </summary>
    public int[] VisitedPanels = new int[47];


    public bool AddedEnergyToCyclist;

    /// <summary>
    /// isLoaded lets LoadAllStatistics run only once; sessionActive is true between a logged
    /// start_session and the next end_session.
    /// </summary>
    private bool isLoaded;
    private bool sessionActive;

    /// <summary>
    /// Sized from GameDataManager when this object is built, so that singleton must be usable by
    /// then; there is one slot per normal stage.
    /// </summary>
    public float[] InfoTimes = new float[Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes()];
    /// <summary>
    /// Filled by SetEnergyLocks and read by GetEnergyConsumption.
    /// </summary>
    public Dictionary<Cyclist, float> StartEnergiesOfCyclists = new Dictionary<Cyclist, float>();

    public void LoadAllStatistics()
    {
        if (isLoaded == false)
        {
            // Set first, so every later call does nothing.
            isLoaded = true;
            // Backing fields are assigned directly so the setters do not save each loaded value
            // back.
            _StagesPlayed = LoadStatisticInt("StagesPlayed");
            _InAppBoughtCount = LoadStatisticInt("InAppBoughtCount");
            _TourObjectivesAcquired = LoadStatisticInt("TourObjectivesAcquired");
            _TourChallengesAcquired = LoadStatisticInt("TourChallengesAcquired");


            // DaysPlayed must be loaded before the LastPlayedDate setter below, which may
            // increment it and then saves the result.
            DaysPlayed = LoadStatisticInt("DaysPlayed");
            _LastPlayedDate = LoadStatisticDateTime("LastPlayedDate");
            // Computed from the stored date before it is replaced. Example: saved Monday (read
            // back as Monday 00:00) and now Wednesday 10:00 gives 2 days 10 hours, so 2. With
            // nothing saved, the loader returns now and the result is 0. Math.Abs keeps the value
            // positive if the clock went backwards.
            DaysPlayedSinceLastSession = Math.Abs((DateTime.Now - _LastPlayedDate).Days);

            // Goes through the setter, which bumps and saves DaysPlayed on a new day. On a first
            // launch the loaded date is already today, so DaysPlayed stays 0.
            LastPlayedDate = DateTime.Now;

            LastStageBest = LoadStatisticInt("LastStageBest");
            OverallBest = LoadStatisticInt("OverallBest");

            _FirstTourFinished = LoadStatisticBool("FirstTourFinished");
            _IAPBought = LoadStatisticBool("IAPBought");
            FirstUpgardeAfterIAP = LoadStatisticString("FirstUpgardeAfterIAP");

            StagesPlayedThisSession = 0;

            LoadVisitedPanels();

            // Start_session therefore fires once, right after loading, with the freshly loaded
            // values.
            SendStartSessionEvent();

        }
    }

    void SaveStatistic(string key, string value)
    {
        SaveHelper.SaveData("FLURRY_" + key, value);
    }

    int LoadStatisticInt(string key)
    {
        string savedValue = SaveHelper.LoadData("FLURRY_" + key);
        // A missing value reads as 0; a non-numeric stored string makes int.Parse throw.
        return string.IsNullOrEmpty(savedValue) ? 0 : int.Parse(savedValue);
    }

    bool LoadStatisticBool(string key)
    {
        string savedValue = SaveHelper.LoadData("FLURRY_" + key);
        // Only "1" or the exact text "True" reads as true; "False", "true" or anything else reads
        // as false.
        return string.IsNullOrEmpty(savedValue) ? false : (savedValue == "1" || savedValue == "True") ? true : false;
    }

    string LoadStatisticString(string key)
    {
        string savedValue = SaveHelper.LoadData("FLURRY_" + key);
        // A missing or empty value reads as "0".
        if (string.IsNullOrEmpty(savedValue))
            return "0";
        else
            return savedValue;
    }

    DateTime LoadStatisticDateTime(string key)
    {
        string savedValue = SaveHelper.LoadData("FLURRY_" + key);
        DateTime parsed;
        // A missing or unparseable date falls back to the current time, so day counting sees no
        // gap.
        return DateTime.TryParse(savedValue, out parsed) ? parsed : DateTime.Now;
    }

    void LoadVisitedPanels()
    {
        // Expected format: the slot values joined by '|', as written by PanelVisited.
        string savedValue = SaveHelper.LoadData("FLURRY_VisitedPanels");

        if (string.IsNullOrEmpty(savedValue))
        {
            // Nothing saved means no panel has been visited yet, so every slot starts at -2.
            for (int i = 0; i < VisitedPanels.Length; i++)
            {
                VisitedPanels[i] = -2;
            }
        }
        else
        {
            string[] panels = savedValue.Split('|');

            for (int i = 0; i < panels.Length; i++)
            {
                VisitedPanels[i] = Int32.Parse(panels[i]);
            }

        }
    }

    /// <summary>
    /// Each slot moves one way: -2 becomes the current stage count, any other value becomes -1, and
    /// -1 returns early without saving. Example: slot 13 at -2 with 3 stages played becomes 3, and
    /// the next call sets it to -1. After a change, the whole array is serialized and saved.
    /// </summary>
    public void PanelVisited(int index)
    {
        if (VisitedPanels[index] == -1)
            return;

        if (VisitedPanels[index] == -2)
        {
            VisitedPanels[index] = _StagesPlayed;
        }
        else
        {
            VisitedPanels[index] = -1;
        }

        string value = string.Empty;

        for (int i = 0; i < VisitedPanels.Length; i++)
        {
            value = value + VisitedPanels[i].ToString() + "|";
        }

        // Drops the trailing '|'; the array has 47 entries, so the string is never empty here.
        value = value.Substring(0, value.Length - 1);

        SaveHelper.SaveData("FLURRY_VisitedPanels", value);
    }


    /// <summary>
    /// Over all player cyclists, positions 0, 2, 4 and 6 become g, p, w and y when any cyclist
    /// wears the green, polka, white or yellow jersey. Example: one cyclist in yellow and another
    /// in green gives "g_0_0_y".
    /// </summary>
    public string GetJerseysMatrix()
    {
        string value = "0_0_0_0";

        StringBuilder sb = new StringBuilder(value);

        foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
        {
            if (c.data.IsYellowJersey == true)
            {
                sb[6] = 'y';
            }

            if (c.data.IsWhiteJersey == true)
            {
                sb[4] = 'w';
            }

            if (c.data.IsPolkaJersey == true)
            {
                sb[2] = 'p';
            }

            if (c.data.IsGreenJersey == true)
            {
                sb[0] = 'g';
            }
        }

        value = sb.ToString();

        return value;
    }

    /// <summary>
    /// Sums, per player cyclist, the drop from the SetEnergyLocks value to VirtualEnergy, divided
    /// by 1000 and rounded. Example: 50000 down to 38400 gives 11.6, which rounds to 12. Every
    /// current player cyclist needs an entry, or the dictionary lookup throws.
    /// </summary>
    public int GetEnergyConsumption()
    {
        int value = 0;

        foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
        {
            value = value + Mathf.RoundToInt((StartEnergiesOfCyclists[c] - c.VirtualEnergy) / 1000);
        }

        return value;
    }

    public void SetEnergyLocks()
    {
        // Cleared first so cyclists from an earlier stage leave no entries; Add would throw on a
        // cyclist already present.
        StartEnergiesOfCyclists.Clear();
        foreach (Cyclist c in GameplayController.Instance.PlayerCyclists)
        {
            StartEnergiesOfCyclists.Add(c, c.CurrentStageEnergyLimitLock);
        }
    }

    public void ResetInfoTimes()
    {
        for (int i = 0; i < InfoTimes.Length; i++)
        {
            InfoTimes[i] = 0;
        }
    }

    /// <summary>
    /// Takes the smallest index held by any CyclistPlayer across the four classification arrays as
    /// the overall place, and the smallest index in Cyclists as the stage place, then stores both
    /// 1-based. Example: a player at index 2 in yellow and 0 in green gives OverallBest 1. With no
    /// player found, 200 remains and 201 is saved.
    /// </summary>
    public void SetLastStageBest()
    {
        int bestGlobalRanking = 200;
        int bestStageRanking = 200;

        for (int i = 0; i < Singleton<StatisticsHelper>.Instance.YellowRanking.Length; i++)
        {
            if (Singleton<StatisticsHelper>.Instance.YellowRanking[i] is CyclistPlayer)
            {
                if (bestGlobalRanking > i)
                {
                    bestGlobalRanking = i;
                }
            }
        }

        for (int i = 0; i < Singleton<StatisticsHelper>.Instance.GreenRanking.Length; i++)
        {
            if (Singleton<StatisticsHelper>.Instance.GreenRanking[i] is CyclistPlayer)
            {
                if (bestGlobalRanking > i)
                {
                    bestGlobalRanking = i;
                }
            }
        }

        for (int i = 0; i < Singleton<StatisticsHelper>.Instance.PolkaRanking.Length; i++)
        {
            if (Singleton<StatisticsHelper>.Instance.PolkaRanking[i] is CyclistPlayer)
            {
                if (bestGlobalRanking > i)
                {
                    bestGlobalRanking = i;
                }
            }
        }

        for (int i = 0; i < Singleton<StatisticsHelper>.Instance.WhiteRanking.Length; i++)
        {
            if (Singleton<StatisticsHelper>.Instance.WhiteRanking[i] is CyclistPlayer)
            {
                if (bestGlobalRanking > i)
                {
                    bestGlobalRanking = i;
                }
            }
        }

        for (int i = 0; i < GameplayController.Instance.Cyclists.Count; i++)
        {
            if (GameplayController.Instance.Cyclists[i] is CyclistPlayer)
            {
                if (bestStageRanking > i)
                {
                    bestStageRanking = i;
                }
            }
        }

        OverallBest = bestGlobalRanking + 1;
        LastStageBest = bestStageRanking + 1;

        SaveStatistic("LastStageBest", "" + LastStageBest);
        SaveStatistic("OverallBest", "" + OverallBest);
    }

    public void SendStartSessionEvent()
    {
        // Logs only when no session is open, then marks one open; called from LoadAllStatistics
        // and on resume.
        if (sessionActive == false)
        {
            Dictionary<string, string> flurryData = new Dictionary<string, string>();
            flurryData.Add("days_since_last_session", DaysPlayedSinceLastSession.ToString());
            flurryData.Add("days_played", DaysPlayed.ToString());
            flurryData.Add("place_last_stage_best", LastStageBest.ToString());
            flurryData.Add("place_overall_best", OverallBest.ToString());
            // stages_left is 0 before a tour starts, else the normal stage count minus
            // (CurrentEtapeId - 5); with 21 stages and CurrentEtapeId 7 that is 19.
            flurryData.Add("stages_left", ((Singleton<GameDataManager>.Instance.SingleplayerStateData.TourStarted == false) ? 0 : Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes() - (Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 4 - 1)).ToString());
            flurryData.Add("stages_played", StagesPlayed.ToString());
            FlurryPluginManager.LogEvent("start_session", flurryData);

            sessionActive = true;
        }
    }

    public void SendEndSessionEvent()
    {
        // Does nothing unless SendStartSessionEvent opened a session.
        if (sessionActive == true)
        {
            Dictionary<string, string> flurryData = new Dictionary<string, string>();
            flurryData.Add("days_played", DaysPlayed.ToString());
            flurryData.Add("place_last_stage_best", LastStageBest.ToString());
            flurryData.Add("place_overall_best", OverallBest.ToString());
            flurryData.Add("stages_left", ((Singleton<GameDataManager>.Instance.SingleplayerStateData.TourStarted == false) ? 0 : Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes() - (Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 4 - 1)).ToString());
            flurryData.Add("stages_played", StagesPlayed.ToString());
            flurryData.Add("stages_played_session", StagesPlayedThisSession.ToString());
            FlurryPluginManager.LogEvent("end_session", flurryData);

            if (HasPlayedMulti == true)
            {
                // Runs before the value is read: on the first multiplayer session end, the slot
                // takes the stage count, and afterwards it is -1. That value is sent as
                // stages_played_till_first_time.
                PanelVisited((int)StagesPlayedEvent.end_session_multi);

                flurryData = new Dictionary<string, string>();
                flurryData.Add("stages_played_till_first_time", VisitedPanels[(int)StagesPlayedEvent.end_session_multi].ToString());
                if (Singleton<GameDataManager>.Instance.MultiplayerStateData.ParticipationInitialized == true)
                {
                    flurryData.Add("nb_participation", Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentParticipation.ToString());
                }
                else
                {
                    // -1 marks participation data not yet initialized; rank and score below use -1
                    // the same way when no rank exists.
                    flurryData.Add("nb_participation", "-1");
                }

                if (Singleton<BelviniaManager>.Instance.UserTournamentRank != null)
                {
                    flurryData.Add("current_rank", Singleton<BelviniaManager>.Instance.UserTournamentRank.Rank.ToString());
                    flurryData.Add("multi_score", Singleton<BelviniaManager>.Instance.UserTournamentRank.Score.ToString());
                }
                else
                {
                    flurryData.Add("current_rank", "-1");
                    flurryData.Add("multi_score", "-1");
                }
                flurryData.Add("bike_level", Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeLevel(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData).ToString());

                FlurryPluginManager.LogEvent("end_session_multi", flurryData);
            }

            sessionActive = false;
        }
    }

    public void SetFirstBoughtBikePartAfterIAP(BikePartType type, int level)
    {
        // Acts only while SuccessfulPurchase has set IAPBought, then clears it, so only the first
        // part bought after each purchase is logged. The ID is the lowercased type name, an
        // underscore and the level, so level 3 gives "<type>_3".
        if (IAPBought == true)
        {
            FirstUpgardeAfterIAP = type.ToString().ToLower() + "_" + level.ToString();

            Dictionary<string, string> flurryData = new Dictionary<string, string>();

            flurryData.Add("upgrade_ID", FirstUpgardeAfterIAP);

            FlurryPluginManager.LogEvent("purchase_first_after_IAP", flurryData);

            SaveStatistic("FirstUpgardeAfterIAP", FirstUpgardeAfterIAP);

            IAPBought = false;
        }
    }

    public void SuccessfulPurchase(string purchaseIdentifier)
    {
        Dictionary<string, string> flurryData = new Dictionary<string, string>();

        flurryData.Add("days_played", Singleton<FlurryDataHelper>.Instance.DaysPlayed.ToString());
        flurryData.Add("IAP_ID", purchaseIdentifier);
        flurryData.Add("place_last_stage_best", Singleton<FlurryDataHelper>.Instance.LastStageBest.ToString());
        flurryData.Add("place_overall_best", Singleton<FlurryDataHelper>.Instance.OverallBest.ToString());
        flurryData = AddParam(flurryData, "stage_tour_ID");
        flurryData.Add("stages_played", Singleton<FlurryDataHelper>.Instance.StagesPlayed.ToString());

        // InAppBoughtCount still holds the count before this purchase: 0 logs IAP_purchase_first,
        // otherwise IAP_purchase with times_paid, so the third purchase sends "2".
        if (Singleton<FlurryDataHelper>.Instance.InAppBoughtCount == 0)
        {
            //eka
            FlurryPluginManager.LogEvent("IAP_purchase_first", flurryData);
        }
        else
        {
            //toka ja yli
            flurryData.Add("times_paid", Singleton<FlurryDataHelper>.Instance.InAppBoughtCount.ToString());
            FlurryPluginManager.LogEvent("IAP_purchase", flurryData);
        }

        // Both setters save at once; setting IAPBought arms SetFirstBoughtBikePartAfterIAP.
        Singleton<FlurryDataHelper>.Instance.InAppBoughtCount++;
        Singleton<FlurryDataHelper>.Instance.IAPBought = true;
    }

    /// <summary>
    /// Pausing closes the session and resuming opens a new one with current values; thanks to
    /// sessionActive, a second pause or resume in a row logs nothing.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            SendEndSessionEvent();
        }
        else
        {
            SendStartSessionEvent();
        }
    }

    public void OnApplicationQuit()
    {
        SendEndSessionEvent();
    }

    /// <summary>
    /// Handles only "stage_tour_ID"; any other name returns the dictionary unchanged. The value is
    /// "0" unless single-player data exists and a team is created, then "tourStage_" plus
    /// CurrentEtapeId - 4, so 7 gives "tourStage_3". Add throws if the key is already present.
    /// </summary>
    public static Dictionary<string, string> AddParam(Dictionary<string, string> paramsDictionary, string paramName)
    {
        if (paramName.Equals("stage_tour_ID"))
        {
            string paramValue = "0";

            if (Singleton<GameDataManager>.Instance.SingleplayerStateData != null)
            {

                if (Singleton<GameDataManager>.Instance.SingleplayerStateData.TeamCreated)
                {
                    paramValue = "tourStage_" + (Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 4).ToString();
                }
            }
            paramsDictionary.Add("stage_tour_ID", paramValue);
        }


        return paramsDictionary;
    }
}
