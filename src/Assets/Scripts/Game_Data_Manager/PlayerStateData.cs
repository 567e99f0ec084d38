/*
 * Keeps the player's profile: money, owned jerseys and cyclists, custom cyclist names, audio and
 * notification settings, tutorial progress and rate-app prompt state. It all goes into one
 * MiniJSON string under "PlayerStateData". The constructor creates ChallengeManager and BikeData.
 * BikeData is nested inside the JSON, while ChallengeManager saves and loads on its own at the end
 * of SaveDynamicData and LoadDynamicData. Other code sets SaveStateNextUpdate to ask for a
 * deferred save, which Update carries out once no stage is in progress. LoadDynamicData needs
 * GameDataManager's static cyclist and jersey data to be ready, because it seeds names, grants
 * free items and picks the fallback team jersey from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerStateData
{
  private const string PLAYER_STATE_SAVE_TAG = "PlayerStateData";

  public int Money;

  public bool MusicOn = true;

  public bool SoundOn = true;

  public bool PushNotificationsOn = true;

  public bool FreeFacebookCoinsClaimed;

  public List<int> BoughtJerseysIds = new List<int>();

  public List<int> BoughtCyclistsIds = new List<int>();

  public Dictionary<int, string> CyclistNames = new Dictionary<int, string>();

  public ChallengeManager ChallengeManager;

  public bool IngameTutorialStagesSkipped;

  public bool UsedDrinkAtLeastOnce;

  public bool UsedGelAtLeastOnce;

  public BikeData BikeData;

  public string PlayerDefinedTeamName;

  public Nationality PlayerDefinedTeamNationality = Nationality.QUESTIONMARK;

  public JerseyStaticData PlayerDefinedTeamJersey;

  public bool OutgameTutorialOutTourFinished;

  public OutTourController.TutorialOutTour_States OutgameTutorialOutTourCurrentStep;

  public bool OutgameTutorialRestDayFeatureFinished;

  public bool OutgameTutorialRestDayMoneyReceived;

  public bool OutgameTutorialRestDaySpecialCaseChosen;

  public MenuController.TutorialTour_States OutgameTutorialInTourCurrentStep;

  public bool OutgameTutorialBikeFinished;

  public bool OutgameTutorialChallengesFinished;

  public bool OutgameTutorialEnergyDistributionFinished;

  public bool OutgameTutorialRankingsFinished;

  public bool OutgameTutorialMultiplayerInviteFinished;

  public bool OutgameTutorialMultiplayerFinished;

  public bool OutgameTutorialEtapeDetailsFinished;

  public bool OutgameTutorialEndOfTourFinished;

  /// <summary>
  /// Starts true, so cyclist replacements stay locked until a loaded save says otherwise.
  /// </summary>
  public bool CyclistReplacementsLockedBecauseOfOutgameTutorial = true;

  /// <summary>
  /// A save request, consumed by Update.
  /// </summary>
  public bool SaveStateNextUpdate;

  /// <summary>
  /// Time.realtimeSinceStartup at the last save.
  /// </summary>
  public float LastTimeDataSaved;

  public bool RateAppPopupShownAfterStage10;

  public bool RateAppPopupShownAfterTour;

  public bool RateAppPopupShownAfter15thLaunch;

  public int RateAppPopupLaunchCount;

  public bool RateAppPopupGameRated;

  public PlayerStateData()
  {
    ChallengeManager = new ChallengeManager();
    BikeData = new BikeData();
    // A localized default name, replaced when a save is loaded.
    PlayerDefinedTeamName = Localization.Localize("ID_TEAM_CUSTOMIZABLE_NEW_NAME");
    Reset();
  }

  public void Update()
  {
    if (!SaveStateNextUpdate)
    {
      return;
    }
    // While a GameplayController exists and its stage is unfinished, the save waits and the flag
    // stays set, so a later Update tries again. With no controller, the save goes ahead at once.
    if (GameplayController.Instance != null)
    {
      if (!GameplayController.Instance.EtapeFinished)
      {
        return;
      }
    }
    SaveStateNextUpdate = false;
    // Challenges are checked first so that their results go into this same save.
    ChallengeManager.CheckChallengesRelatedToChallenges();
    SaveDynamicData();
  }

  public void SaveDynamicData()
  {
    LastTimeDataSaved = Time.realtimeSinceStartup;
    Hashtable hashtable = new Hashtable();
    // Every value is stored as a string. Some booleans are written as "1"/"0" and read back with
    // int.Parse, while the tutorial and rate-app flags use bool's "True"/"False" and are read back
    // with bool.Parse, so each key must keep its encoding.
    hashtable["Money"] = string.Empty + Money;
    hashtable["FreeFacebookCoinsClaimed"] = (FreeFacebookCoinsClaimed ? "1" : "0");
    // Lists are flattened into a count plus indexed keys: jerseys [5, 9] become
    // BoughtJerseysIds_count "2", BoughtJerseysIds_0 "5" and BoughtJerseysIds_1 "9".
    hashtable["BoughtJerseysIds_count"] = string.Empty + BoughtJerseysIds.Count;
    for (int i = 0; i < BoughtJerseysIds.Count; i++)
    {
      hashtable["BoughtJerseysIds_" + i] = string.Empty + BoughtJerseysIds[i];
    }
    hashtable["BoughtCyclistsIds_count"] = string.Empty + BoughtCyclistsIds.Count;
    for (int j = 0; j < BoughtCyclistsIds.Count; j++)
    {
      hashtable["BoughtCyclistsIds_" + j] = string.Empty + BoughtCyclistsIds[j];
    }
    // A name is written for every static cyclist. The dictionary indexer throws
    // KeyNotFoundException for any id that LoadDynamicData has not seeded, so a load must come
    // before the first save.
    for (int k = 0; k < Singleton<GameDataManager>.Instance.CyclistsStaticDataList.Count; k++)
    {
      int cyclistId = Singleton<GameDataManager>.Instance.CyclistsStaticDataList[k].CyclistId;
      hashtable["NewCyclistNames_id" + cyclistId] = CyclistNames[cyclistId];
    }
    hashtable["MusicOn"] = ((!MusicOn) ? string.Empty + 0 : string.Empty + 1);
    hashtable["SoundOn"] = ((!SoundOn) ? string.Empty + 0 : string.Empty + 1);
    hashtable["PushNotificationsOn"] = ((!PushNotificationsOn) ? string.Empty + 0 : string.Empty + 1);
    hashtable["TutorialSkipped"] = (IngameTutorialStagesSkipped ? "1" : "0");
    hashtable["UsedDrinkAtLeastOnce"] = (UsedDrinkAtLeastOnce ? "1" : "0");
    hashtable["UsedGelAtLeastOnce"] = (UsedGelAtLeastOnce ? "1" : "0");
    hashtable["BikeData"] = BikeData.SaveToJson();
    hashtable["PlayerDefinedTeamName"] = PlayerDefinedTeamName;
    hashtable["PlayerDefinedTeamNationality"] = string.Empty + (int)PlayerDefinedTeamNationality;
    // A missing jersey is saved as id 1000, the same id LoadDynamicData falls back to.
    hashtable["PlayerDefinedTeamJersey"] = string.Empty + ((PlayerDefinedTeamJersey != null) ? PlayerDefinedTeamJersey.JerseyDataId : 1000);
    hashtable["OutgameTutorialOutTourFinished"] = string.Empty + OutgameTutorialOutTourFinished;
    // Enums are saved by name and read back with a case-insensitive Enum.Parse.
    hashtable["OutgameTutorialOutTourCurrentStep"] = string.Empty + OutgameTutorialOutTourCurrentStep.ToString();
    hashtable["OutgameTutorialRestDaySpecialCaseChosen"] = string.Empty + OutgameTutorialRestDaySpecialCaseChosen;
    hashtable["OutgameTutorialRestDayFeatureFinished"] = string.Empty + OutgameTutorialRestDayFeatureFinished;
    hashtable["OutgameTutorialInTourCurrentStep"] = string.Empty + OutgameTutorialInTourCurrentStep.ToString();
    hashtable["CyclistReplacementsLockedBecauseOfOutgameTutorial"] = string.Empty + CyclistReplacementsLockedBecauseOfOutgameTutorial;
    hashtable["OutgameTutorialRestDayMoneyReceived"] = string.Empty + OutgameTutorialRestDayMoneyReceived;
    hashtable["OutgameTutorialBikeFinished"] = string.Empty + OutgameTutorialBikeFinished;
    hashtable["OutgameTutorialChallengesFinished"] = string.Empty + OutgameTutorialChallengesFinished;
    hashtable["OutgameTutorialEnergyDistributionFinished"] = string.Empty + OutgameTutorialEnergyDistributionFinished;
    hashtable["OutgameTutorialRankingsFinished"] = string.Empty + OutgameTutorialRankingsFinished;
    hashtable["OutgameTutorialMultiplayerInviteFinished"] = string.Empty + OutgameTutorialMultiplayerInviteFinished;
    hashtable["OutgameTutorialMultiplayerFinished"] = string.Empty + OutgameTutorialMultiplayerFinished;
    hashtable["OutgameTutorialEtapeDetailsFinished"] = string.Empty + OutgameTutorialEtapeDetailsFinished;
    hashtable["OutgameTutorialEndOfTourFinished"] = string.Empty + OutgameTutorialEndOfTourFinished;
    hashtable["RateAppPopupShownAfterStage10"] = string.Empty + RateAppPopupShownAfterStage10;
    hashtable["RateAppPopupShownAfterTour"] = string.Empty + RateAppPopupShownAfterTour;
    hashtable["RateAppPopupShownAfter15thLaunch"] = string.Empty + RateAppPopupShownAfter15thLaunch;
    hashtable["RateAppPopupLaunchCount"] = string.Empty + RateAppPopupLaunchCount;
    hashtable["RateAppPopupGameRated"] = string.Empty + RateAppPopupGameRated;
    string data = MiniJSON.JsonEncode(hashtable);
    SaveHelper.SaveData("PlayerStateData", data);
    // ChallengeManager writes its own save after this one.
    ChallengeManager.SaveDynamicData();
  }

  public void LoadDynamicData()
  {
    string data = SaveHelper.LoadData("PlayerStateData");
    // Names are seeded from the static FullName before the save is read. Every cyclist then has an
    // entry, even with no save or with keys missing.
    for (int i = 0; i < Singleton<GameDataManager>.Instance.CyclistsStaticDataList.Count; i++)
    {
      int cyclistId = Singleton<GameDataManager>.Instance.CyclistsStaticDataList[i].CyclistId;
      CyclistNames[cyclistId] = Singleton<GameDataManager>.Instance.CyclistsStaticDataList[i].FullName;
    }
    // With no save, the fields keep their constructor defaults, and the free items and fallback
    // jersey below still apply.
    if (data != null)
    {
      Hashtable hashtable = (Hashtable)MiniJSON.JsonDecode(data);
      Money = int.Parse((string)hashtable["Money"]);
      // "1" means true and any other number means false. A missing key or text that is not a
      // number throws.
      FreeFacebookCoinsClaimed = ((int.Parse((string)hashtable["FreeFacebookCoinsClaimed"]) == 1) ? true : false);
      // The lists are cleared first, so loading twice does not add duplicates.
      BoughtJerseysIds.Clear();
      int boughtJerseysCount = int.Parse((string)hashtable["BoughtJerseysIds_count"]);
      for (int j = 0; j < boughtJerseysCount; j++)
      {
        BoughtJerseysIds.Add(int.Parse((string)hashtable["BoughtJerseysIds_" + j]));
      }
      BoughtCyclistsIds.Clear();
      int boughtCyclistsCount = int.Parse((string)hashtable["BoughtCyclistsIds_count"]);
      for (int k = 0; k < boughtCyclistsCount; k++)
      {
        BoughtCyclistsIds.Add(int.Parse((string)hashtable["BoughtCyclistsIds_" + k]));
      }
      for (int l = 0; l < Singleton<GameDataManager>.Instance.CyclistsStaticDataList.Count; l++)
      {
        int cyclistId = Singleton<GameDataManager>.Instance.CyclistsStaticDataList[l].CyclistId;
        string key = "NewCyclistNames_id" + cyclistId;
        // Only names found in the save override the static ones.
        if (hashtable.ContainsKey(key))
        {
          CyclistNames[cyclistId] = (string)hashtable[key];
        }
      }
      MusicOn = ((int.Parse((string)hashtable["MusicOn"]) == 1) ? true : false);
      SoundOn = ((int.Parse((string)hashtable["SoundOn"]) == 1) ? true : false);
      // A missing PushNotificationsOn defaults to true. Required keys read without a ContainsKey
      // check pass null to int.Parse or bool.Parse, which throws ArgumentNullException.
      PushNotificationsOn = (!hashtable.ContainsKey("PushNotificationsOn") || int.Parse((string)hashtable["PushNotificationsOn"]) == 1);
      IngameTutorialStagesSkipped = ((int.Parse((string)hashtable["TutorialSkipped"]) == 1) ? true : false);
      UsedDrinkAtLeastOnce = ((int.Parse((string)hashtable["UsedDrinkAtLeastOnce"]) == 1) ? true : false);
      UsedGelAtLeastOnce = ((int.Parse((string)hashtable["UsedGelAtLeastOnce"]) == 1) ? true : false);
      BikeData.LoadFromJson((string)hashtable["BikeData"]);
      PlayerDefinedTeamName = (string)hashtable["PlayerDefinedTeamName"];
      PlayerDefinedTeamNationality = (Nationality)int.Parse((string)hashtable["PlayerDefinedTeamNationality"]);
      int teamJerseyId = int.Parse((string)hashtable["PlayerDefinedTeamJersey"]);
      // A jersey id not found in the static dictionary gives null, which is replaced with jersey
      // 1000 at the end of the load.
      PlayerDefinedTeamJersey = ((!Singleton<GameDataManager>.Instance.JerseysStaticDataDictionary.ContainsKey(teamJerseyId)) ? null : Singleton<GameDataManager>.Instance.JerseysStaticDataDictionary[teamJerseyId]);
      OutgameTutorialOutTourFinished = bool.Parse((string)hashtable["OutgameTutorialOutTourFinished"]);
      // Parsing ignores case. The cast through int and back gives the same enum value.
      OutgameTutorialOutTourCurrentStep = (OutTourController.TutorialOutTour_States)(int)Enum.Parse(typeof(OutTourController.TutorialOutTour_States), (string)hashtable["OutgameTutorialOutTourCurrentStep"], true);
      OutgameTutorialRestDaySpecialCaseChosen = bool.Parse((string)hashtable["OutgameTutorialRestDaySpecialCaseChosen"]);
      OutgameTutorialRestDayFeatureFinished = bool.Parse((string)hashtable["OutgameTutorialRestDayFeatureFinished"]);
      OutgameTutorialInTourCurrentStep = (MenuController.TutorialTour_States)(int)Enum.Parse(typeof(MenuController.TutorialTour_States), (string)hashtable["OutgameTutorialInTourCurrentStep"], true);
      CyclistReplacementsLockedBecauseOfOutgameTutorial = bool.Parse((string)hashtable["CyclistReplacementsLockedBecauseOfOutgameTutorial"]);
      OutgameTutorialRestDayMoneyReceived = bool.Parse((string)hashtable["OutgameTutorialRestDayMoneyReceived"]);
      OutgameTutorialBikeFinished = bool.Parse((string)hashtable["OutgameTutorialBikeFinished"]);
      OutgameTutorialChallengesFinished = bool.Parse((string)hashtable["OutgameTutorialChallengesFinished"]);
      OutgameTutorialEnergyDistributionFinished = bool.Parse((string)hashtable["OutgameTutorialEnergyDistributionFinished"]);
      OutgameTutorialRankingsFinished = bool.Parse((string)hashtable["OutgameTutorialRankingsFinished"]);
      OutgameTutorialMultiplayerInviteFinished = bool.Parse((string)hashtable["OutgameTutorialMultiplayerInviteFinished"]);
      OutgameTutorialMultiplayerFinished = bool.Parse((string)hashtable["OutgameTutorialMultiplayerFinished"]);
      OutgameTutorialEtapeDetailsFinished = bool.Parse((string)hashtable["OutgameTutorialEtapeDetailsFinished"]);
      OutgameTutorialEndOfTourFinished = bool.Parse((string)hashtable["OutgameTutorialEndOfTourFinished"]);
      // These rate-app keys are optional: when absent, they load as false, or 0 for the launch
      // count.
      RateAppPopupShownAfterStage10 = (hashtable.ContainsKey("RateAppPopupShownAfterStage10") ? bool.Parse((string)hashtable["RateAppPopupShownAfterStage10"]) : false);
      RateAppPopupShownAfterTour = (hashtable.ContainsKey("RateAppPopupShownAfterTour") ? bool.Parse((string)hashtable["RateAppPopupShownAfterTour"]) : false);
      RateAppPopupShownAfter15thLaunch = (hashtable.ContainsKey("RateAppPopupShownAfter15thLaunch") ? bool.Parse((string)hashtable["RateAppPopupShownAfter15thLaunch"]) : false);
      RateAppPopupLaunchCount = (hashtable.ContainsKey("RateAppPopupLaunchCount") ? int.Parse((string)hashtable["RateAppPopupLaunchCount"]) : 0);
      RateAppPopupGameRated = (hashtable.ContainsKey("RateAppPopupGameRated") ? bool.Parse((string)hashtable["RateAppPopupGameRated"]) : false);
    }
    // ChallengeManager loads whether or not a player save exists.
    ChallengeManager.LoadDynamicData();
    for (int m = 0; m < Singleton<GameDataManager>.Instance.CyclistsStaticDataList.Count; m++)
    {
      // Every cyclist or jersey whose cost is zero or less is added as owned if it is not already
      // listed, so free items are owned even on a fresh save.
      if (Singleton<GameDataManager>.Instance.CyclistsStaticDataList[m].Cost <= 0)
      {
        int cyclistId = Singleton<GameDataManager>.Instance.CyclistsStaticDataList[m].CyclistId;
        if (!BoughtCyclistsIds.Contains(cyclistId))
        {
          BoughtCyclistsIds.Add(cyclistId);
        }
      }
    }
    foreach (JerseyStaticData jersey in Singleton<GameDataManager>.Instance.JerseysStaticDataDictionary.Values)
    {
      if (jersey.Cost <= 0)
      {
        int jerseyDataId = jersey.JerseyDataId;
        if (!BoughtJerseysIds.Contains(jerseyDataId))
        {
          BoughtJerseysIds.Add(jerseyDataId);
        }
      }
    }
    if (PlayerDefinedTeamJersey == null)
    {
      // Fallback team jersey. The indexer throws if the static dictionary has no id 1000.
      PlayerDefinedTeamJersey = Singleton<GameDataManager>.Instance.JerseysStaticDataDictionary[1000];
    }
  }

  public void Reset()
  {
  }
}
