using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds all static game data and the three save-state objects. Load fills them once per run.
/// </summary>
public class GameDataManager : Singleton<GameDataManager> {

	//IMPORTANT!!! Everytime you change the dynamic data structure change this value!
	//This should only be for serious changes in the structure (i.e.: not add data types, that will typically work just fine).
	//This is used specially when the new update had breaken changes, and the older data should not be available, so users receive a fresh start
	private const string CURRENT_DYNAMIC_DATA_VERSION = "24";

	//This data is the same no matter the track
	public BikeStaticData BikeStaticData;
	public Dictionary<int, JerseyStaticData> JerseysStaticDataDictionary;
	public Dictionary<int, TeamStaticData> TeamsStaticDataDictionary;
	public List<CyclistStaticData> CyclistsStaticDataList;
	public List<EtapeStaticData> EtapeStaticDataList;
	
	public List<TournamentStaticData> TournamentsStaticDataList;
	public List<TournamentFakePlayerStaticData> TournamentsFakePlayerList;
	
	//This stuff is NOT from json, but they are from .cs file with constant values, so performance is increased
	//(no need of parse double and int)
	public CyclistStaticActionData[] ActionStaticDataArray; //Logic for cyclists actions, as speedGain, energyPercentageSpent, etc
	public int[][] GapOverPelotonStaticParameters; //how the gap between cyclists and peloton is created, depending on terrain
	
	public List<TourObjectiveStaticData> AllTourObjectivesStaticDataList;
	public List<ChallengeStaticData> AllChallengesStaticDataList;
	
	//The player save data. This save data is used no matter the track. Tournament specific stuff is inside SingleplayerStateData
	public PlayerStateData PlayerStateData;
	public SingleplayerStateData SingleplayerStateData;
	public MultiplayerStateData MultiplayerStateData;

	//global control variables
	private bool isDataLoaded = false;
	private int numberOfTutorialEtapes = -1;
	private int numberOfNormalEtapes = -1;
	
	protected GameDataManager() : base() {		
		this.PlayerStateData = new PlayerStateData();
		this.MultiplayerStateData = new MultiplayerStateData();
		this.SingleplayerStateData = new SingleplayerStateData();		
	}
	
	public void Load() {
		Application.targetFrameRate = 60;
		
		// Load static and saved data of the game, as well as create the data singletons
	   	if (!this.isDataLoaded) {
			// The flag is set before any loading, so later calls never reload, even if a step
			// below throws.
			this.isDataLoaded = true;
			
			//Need to update server time from the phone, so if the player plays offline and then goes online, 
			//he won't be able to cheat the system by using daily rewards whenever he wants
			ServerTime.Update();

			string version = SaveHelper.LoadDataVersion();
			// Any stored version other than the constant wipes every save. This must happen before
			// LoadDynamicData reads the files.
			if (!CURRENT_DYNAMIC_DATA_VERSION.Equals(version)) {
				SaveHelper.ResetAllSavedData();
				SaveHelper.SaveDataVersion(CURRENT_DYNAMIC_DATA_VERSION);
			}
			
			LoadStaticData();
			LoadDynamicData();

			Cyclist.LoadPhysicsCache(); //Cache cyclist physics from file - docs say this take some time, but not seem to.
			Map.LoadRoadTiltCache(); //Cache map friction from file			

			//Start Flurry session!
			FlurryPluginManager.StartSession();
			Singleton<FlurryDataHelper>.Instance.LoadAllStatistics();

            Singleton<FacebookManager>.Instance.Init();
			
			//Count the launches for the rate the app popup
			GameDataManager.Instance.PlayerStateData.RateAppPopupLaunchCount++;
		}
	}

    private void LoadStaticData()
    {
		this.BikeStaticData = SaveHelper.LoadStaticBikeData();
		this.JerseysStaticDataDictionary = SaveHelper.LoadStaticJerseysData();
		// Order matters: teams are built from the jerseys dictionary, and cyclists from the teams
		// dictionary.
		this.TeamsStaticDataDictionary = SaveHelper.LoadStaticTeamsData(this.JerseysStaticDataDictionary);
		this.CyclistsStaticDataList = SaveHelper.LoadStaticCyclistsData(this.TeamsStaticDataDictionary);
		this.EtapeStaticDataList = SaveHelper.LoadStaticEtapesData();
		this.TournamentsStaticDataList = SaveHelper.LoadStaticTournamentsData();
		this.TournamentsFakePlayerList = SaveHelper.LoadStaticTournamentsFakePlayersData();
		
		this.ActionStaticDataArray = SaveHelper.LoadStaticCyclistLogicData();
		this.GapOverPelotonStaticParameters = SaveHelper.LoadStaticGapOverPelotonParametersData();
		
		this.AllTourObjectivesStaticDataList = SaveHelper.LoadAllStaticTourObjectivesData();
        this.AllChallengesStaticDataList = SaveHelper.LoadStaticChallengesData();
    }
	
	private void LoadDynamicData() {
		this.PlayerStateData.LoadDynamicData();
		this.MultiplayerStateData.LoadDynamicData();
		this.SingleplayerStateData.LoadDynamicData();
	}
	
	// Update is called once per frame
	private void Update () {		
		this.PlayerStateData.Update();
		this.SingleplayerStateData.Update();
		this.MultiplayerStateData.Update();
	}
	
	private void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			// Server time is invalidated on pause and refreshed on resume only when it isn't
			// already updated.
			ServerTime.InvalidateServerTime();
		} else {
			if (!ServerTime.IsUpdated)
				ServerTime.Update();
		}
	}
	
	/**
	 * Reset the player data, with no cache and all the dynamic data from file removed
	 */
	public void ResetAllData() {
		//Reset all files
		SaveHelper.ResetAllSavedData();
		
		//Reset cache
		this.PlayerStateData.Reset();
		// The old objects are reset before being replaced. LoadDynamicData then reads the emptied
		// files.
		this.SingleplayerStateData.Reset();
		this.MultiplayerStateData.Reset();
		
		//Create new data object
		this.PlayerStateData = new PlayerStateData();
		this.SingleplayerStateData = new SingleplayerStateData();	
		this.MultiplayerStateData = new MultiplayerStateData();
		
		//Load from files the dynamic data again (will be empty, since we resetted the saved data files)
		this.LoadDynamicData();
	}

	/*
	 * Reset all singleplayer player's data, but keep persistent data (currency and bought items)
	 */
	public void ResetTourData() {
		// Only singleplayer state is cleared, and it is saved at once.
		this.SingleplayerStateData.Reset();

		this.SingleplayerStateData.SaveDynamicData();
	}

	public int GetNumberOfTutorialEtapes() {
		// -1 means not counted yet. The count is taken once, so EtapeStaticDataList must be loaded
		// before the first call and later changes to it are not seen.
		if (this.numberOfTutorialEtapes < 0) {
			this.numberOfTutorialEtapes = 0;

			foreach (EtapeStaticData eTapeData in this.EtapeStaticDataList) {
				if (eTapeData.Type == EtapeType.ETAPE_TUTORIAL) {
					this.numberOfTutorialEtapes++;
				}
			}
		}
		return this.numberOfTutorialEtapes;
	}

	public int GetNumberOfNormalEtapes() {
		if (this.numberOfNormalEtapes < 0) {
			this.numberOfNormalEtapes = 0;
			
			foreach (EtapeStaticData eTapeData in this.EtapeStaticDataList) {
				// Time trials and team time trials count as normal stages.
				if (eTapeData.Type == EtapeType.ETAPE_NORMAL || eTapeData.Type == EtapeType.ETAPE_TIME_TRIAL || 
					eTapeData.Type == EtapeType.ETAPE_TEAM_TIME_TRIAL) {
					this.numberOfNormalEtapes++;
				}
			}
		}
		return this.numberOfNormalEtapes;
	}
	
	/// <summary>
	/// Each point raises the lowest cyclist below 10000 by 1000, capped at 10000. Returns the
	/// points left over. Example: energies 9500 and 9800 with 3 points become 10000 and 10000, and
	/// 1 point is returned.
	/// </summary>
	public static int AutoAssignCyclistEnergy(TeamData teamData, int energyPoints, TeamPanel teamPanel = null) {
		CyclistData teammateWithLowestEnergy = null;
		// The loop ends when no points are left, or when no cyclist is below 10000 (a null cyclist
		// leaves the points unchanged).
		do {
			teammateWithLowestEnergy = GameDataManager.GetTeammateWithLowestAndNotFullEnergy(teamData);
			energyPoints = GameDataManager.AddEnergyForCyclist(
				teammateWithLowestEnergy, energyPoints, teamPanel);
		} while (teammateWithLowestEnergy != null && energyPoints > 0);

		return energyPoints;
	}
	
	private static CyclistData GetTeammateWithLowestAndNotFullEnergy(TeamData teamData) {
		// Starting at 10000 with a strict comparison means a full cyclist is never picked. An
		// empty or full team returns null.
		float lowestEnergyFound = 10000f;
		CyclistData teammateWithLowestEnergy = null;
		foreach(CyclistData cyclistData in teamData.Cyclists)	{
			if (lowestEnergyFound > cyclistData.Energy) {
				teammateWithLowestEnergy = cyclistData;
				lowestEnergyFound = cyclistData.Energy;
			}
		}
		return teammateWithLowestEnergy;
	}
	
	public static int AddEnergyForCyclist(CyclistData cyclistData, int energyPoints, TeamPanel teamPanel, bool clickedOnCyclistCard = false) {
		// No points, a null cyclist or full energy returns energyPoints unchanged.
		if (energyPoints > 0 && cyclistData != null && cyclistData.Energy != 10000f) {
			cyclistData.Energy = UnityEngine.Mathf.Min(cyclistData.Energy + 1000f, 10000f);
			energyPoints--;
			
			//Update the interface, but not animates the player cyclists
			//Animation is not done to ReDiStribution mode nor for Cyclists that are out of the player's team
			if (cyclistData.TeamData != null && cyclistData.TeamData.IsPlayerTeam && teamPanel != null) {
				teamPanel.CreateEnergyDistributionAnimation(energyPoints, cyclistData, clickedOnCyclistCard);
			}
		}
		
		return energyPoints;
	}
	
	public bool BuyCyclist(CyclistStaticData data, bool save = true) {
		if (data != null) {
			// A cost of zero or less is free and skips the money check.
			if (data.Cost <= 0 || this.PlayerStateData.Money >= data.Cost) {
				//Verify if the cyclist id is already assigned (if he is bought already)
				if (!this.PlayerStateData.BoughtCyclistsIds.Contains(data.CyclistId)) {
                    this.PlayerStateData.BoughtCyclistsIds.Add(data.CyclistId);
					this.PlayerStateData.ChallengeManager.CheckChallengesRelatedToBuyingCyclists(data);
					if (this.SingleplayerStateData != null && this.SingleplayerStateData.TourStarted) {
						// Marks that the roster changed during a started tour. This is set only
						// when the cyclist is newly added.
						this.SingleplayerStateData.AnyCyclistBoughtAfterTourStarted = true;
					}
				}

				// Only paid purchases change money and save here. A free one is not saved by this
				// method.
				if (data.Cost > 0) {
					this.PlayerStateData.Money = this.PlayerStateData.Money - data.Cost;
					if (save) {
						this.PlayerStateData.SaveDynamicData();
					}
				}
				
				
				return true;
			}
		}
		
		return false;
	}
	
	public bool BuyJersey(JerseyStaticData data, bool save = true) {
		if (data != null) {
			// Same rules as BuyCyclist: free when the cost is zero or less, and the id is stored
			// once.
			if (data.Cost <= 0 || this.PlayerStateData.Money >= data.Cost) {
				//Verify if the jersey id is already assigned (if it is bought already)
				if (!this.PlayerStateData.BoughtJerseysIds.Contains(data.JerseyDataId)) {
                    this.PlayerStateData.BoughtJerseysIds.Add(data.JerseyDataId);
				}
				if (data.Cost > 0) {
					this.PlayerStateData.Money = this.PlayerStateData.Money - data.Cost;
					if (save) {
						this.PlayerStateData.SaveDynamicData();
					}
				}
				
				return true;
			}
		}
		
		return false;
	}	
}
