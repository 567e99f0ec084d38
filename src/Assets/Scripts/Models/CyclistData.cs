/*
 * Holds one cyclist's mutable race state (energy, accumulated time, points, jersey flags and
 * per-stage counters) alongside references to its static definition and team. SaveToJson and
 * LoadFromJson round-trip the mutable fields as strings and store the static definition by id
 * only, re-resolving it through GameDataManager on load. The stat getters scale static parameters
 * by the stored energy or, in the static variants, by a live cyclist's VirtualEnergy. The
 * time-trial skill adds a cached bike term. IsLeader and IsTeammate compare team data by
 * reference.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Globalization;

public class CyclistData {
	public CyclistStaticData StaticData;
	public TeamData TeamData;

	//Attributes that usually won't change while game is running
	private float bikeParamForTimeTrial = -1f;
	
	/// <summary>
	/// 10000 is full energy; the stat getters divide by it to get a 0..1 factor.
	/// </summary>
	public float Energy = 10000f;
	public float TotalTime = 0;
	
	public int GreenPoints = 0;
	public int PolkaPoints = 0;
	
	public JerseyType JerseyType = JerseyType.TEAM;
	public bool IsYellowJersey = false;
	public bool IsPolkaJersey = false;
	public bool IsGreenJersey = false;
	public bool IsWhiteJersey = false;

	//Statistics
	public int EtapesWon = 0;
	public int StagesCountThatHadYellowJersey = 0;
	public int StagesCountThatHadGreenJersey = 0;
	public int StagesCountThatHadPolkaJersey = 0;
	public int StagesCountThatHadWhiteJersey = 0;
	
	public CyclistData(CyclistStaticData data, TeamData teamData) {		
		this.StaticData = data;
		this.TeamData = teamData;
	}

	/**
	 * Save the dynamic attributes to json
	 */
	public string SaveToJson() {
		Hashtable hashtable = new Hashtable();
		
		// Floats use the invariant culture so the saved text keeps a '.' decimal separator on any
		// device locale, matching the parse in LoadFromJson.
		hashtable["Energy"] = "" + this.Energy.ToString(NumberFormatInfo.InvariantInfo);
		hashtable["TotalTime"] = "" + this.TotalTime.ToString(NumberFormatInfo.InvariantInfo);
		
		hashtable["GreenPoints"] = "" + this.GreenPoints;
		hashtable["PolkaPoints"] = "" + this.PolkaPoints;
		
		hashtable["JerseyType"] = "" + (int)this.JerseyType;
		// Booleans are written as True or False, which bool.Parse reads back.
		hashtable["IsYellowJersey"] = "" + this.IsYellowJersey;
		hashtable["IsPolkaJersey"] = "" + this.IsPolkaJersey;
		hashtable["IsGreenJersey"] = "" + this.IsGreenJersey;
		hashtable["IsWhiteJersey"] = "" + this.IsWhiteJersey;
		
		hashtable["EtapesWon"] = "" + this.EtapesWon;
		hashtable["StagesCountThatHadYellowJersey"] = "" + this.StagesCountThatHadYellowJersey;
		hashtable["StagesCountThatHadGreenJersey"] = "" + this.StagesCountThatHadGreenJersey;
		hashtable["StagesCountThatHadPolkaJersey"] = "" + this.StagesCountThatHadPolkaJersey;
		hashtable["StagesCountThatHadWhiteJersey"] = "" + this.StagesCountThatHadWhiteJersey;
		
		// Only the static id is saved; TeamData is neither saved nor restored by this class.
		hashtable["StaticData"] = "" + this.StaticData.CyclistId;
		
		return MiniJSON.JsonEncode(hashtable);
	}
	
	/**
	 * Load the dynamic attributes from json
	 */
	public void LoadFromJson(String json) {
		// A null string leaves every field unchanged. Every key written by SaveToJson must be
		// present, because parsing a missing value throws.
		if (json != null) {
			Hashtable hashtable = (Hashtable)MiniJSON.JsonDecode(json);
			
			this.Energy = float.Parse((string)hashtable["Energy"], NumberFormatInfo.InvariantInfo);
			this.TotalTime = float.Parse((string)hashtable["TotalTime"], NumberFormatInfo.InvariantInfo);
			
			this.GreenPoints = int.Parse((string)hashtable["GreenPoints"]);
			this.PolkaPoints = int.Parse((string)hashtable["PolkaPoints"]);
			
			this.JerseyType = (JerseyType) int.Parse((string)hashtable["JerseyType"]);
			this.IsYellowJersey = bool.Parse((string)hashtable["IsYellowJersey"]);
			this.IsPolkaJersey = bool.Parse((string)hashtable["IsPolkaJersey"]);
			this.IsGreenJersey = bool.Parse((string)hashtable["IsGreenJersey"]);
			this.IsWhiteJersey = bool.Parse((string)hashtable["IsWhiteJersey"]);
			
			this.EtapesWon = int.Parse((string)hashtable["EtapesWon"]);
			this.StagesCountThatHadYellowJersey = int.Parse((string)hashtable["StagesCountThatHadYellowJersey"]);
			this.StagesCountThatHadGreenJersey = int.Parse((string)hashtable["StagesCountThatHadGreenJersey"]);
			this.StagesCountThatHadPolkaJersey = int.Parse((string)hashtable["StagesCountThatHadPolkaJersey"]);
			this.StagesCountThatHadWhiteJersey = int.Parse((string)hashtable["StagesCountThatHadWhiteJersey"]);
			
			int cyclistId = int.Parse((string)hashtable["StaticData"]);
			// Re-resolves the definition by id through List.Find, which yields null when no static
			// cyclist has that id.
			this.StaticData = Singleton<GameDataManager>.Instance.CyclistsStaticDataList.Find(delegate(CyclistStaticData c) {
				return (c.CyclistId == cyclistId);
			});
		}
	}

	/// <summary>
	/// Restores the same defaults as the field initializers. StaticData, TeamData and the cached
	/// bike term are kept.
	/// </summary>
	public void Reset() {
		this.Energy = 10000f;
		this.TotalTime = 0;

		this.PolkaPoints = 0;
		this.GreenPoints = 0;

		this.JerseyType = JerseyType.TEAM;
		this.IsYellowJersey = false;
		this.IsPolkaJersey = false;
		this.IsGreenJersey = false;
		this.IsWhiteJersey = false;

		this.EtapesWon = 0;
		this.StagesCountThatHadYellowJersey = 0;
		this.StagesCountThatHadGreenJersey = 0;
		this.StagesCountThatHadPolkaJersey = 0;
		this.StagesCountThatHadWhiteJersey = 0;
	}
	
	
	/**
	 * Get some stats values influenced by cyclist energy
	 */

	public int GetStaminaParamInfluencedByEnergy() {
		// Scales by energy and rounds up. StaminaParam 8 with energy 4500 gives 3.6, returned as
		// 4; energy 0 gives 0. The three getters below follow the same rule.
		return (Mathf.CeilToInt((float)StaticData.StaminaParam * this.Energy / 10000f));
	}
	
	public int GetSpeedParamInfluencedByEnergy() {
		return (Mathf.CeilToInt((float)StaticData.SpeedParam * this.Energy / 10000f));
	}
	
	public int GetCardioParamInfluencedByEnergy() {
		return (Mathf.CeilToInt((float)StaticData.CardioParam * this.Energy / 10000f));
	}
	
	public int GetStrengthParamInfluencedByEnergy() {
		return (Mathf.CeilToInt((float)StaticData.StrengthParam * this.Energy / 10000f));
	}
	
	
	
	/**
	 * Get some stats values influenced by cyclist energy ingame (the Cyclist energy changes after a while)
	 */
	public static int GetStaminaParamIngame(Cyclist c) {
		// Same scaling as above, but uses the live cyclist's VirtualEnergy instead of the saved
		// Energy.
		return (Mathf.CeilToInt((float)c.data.StaticData.StaminaParam * 
					(float)c.VirtualEnergy / 10000f));
	}
	
	public static int GetSpeedParamIngame(Cyclist c) {
		return (Mathf.CeilToInt((float)c.data.StaticData.SpeedParam * 
					(float)c.VirtualEnergy / 10000f));
	}
	
	public static int GetCardioParamIngame(Cyclist c) {
		return (Mathf.CeilToInt((float)c.data.StaticData.CardioParam * 
					(float)c.VirtualEnergy / 10000f));
	}
	
	public static int GetStrengthParamIngame(Cyclist c) {
		return (Mathf.CeilToInt((float)c.data.StaticData.StrengthParam * 
					(float)c.VirtualEnergy / 10000f));
	}

	
	/**
	 * Get the skill for Time trial
	 */
	public float GetTimeTrialSkill(bool forceRacalculation = false) {
		// The bike term is computed once and then reused. A later bike upgrade only shows up when
		// forceRacalculation is true.
		if (this.bikeParamForTimeTrial < 0 || forceRacalculation) {
			this.bikeParamForTimeTrial = 1f;
			
			// For the player team the term is the average of the current bike category levels.
			// Other teams with static data use their DefaultBikeUpgrade, and any remaining case
			// uses 1.
			if (this.TeamData != null && this.TeamData.IsPlayerTeam) {
				int[] bikeCategoryLevels = Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevels();
				this.bikeParamForTimeTrial = 0;
				foreach (int level in bikeCategoryLevels) {
					this.bikeParamForTimeTrial += level;
				}
				this.bikeParamForTimeTrial = this.bikeParamForTimeTrial / ((float)bikeCategoryLevels.Length);
			} else if (this.TeamData != null && this.TeamData.StaticData != null) {
				this.bikeParamForTimeTrial = this.TeamData.StaticData.DefaultBikeUpgrade;
			}
		}
		// Speed counts four times. Speed 8, stamina 6, strength 5 and bike levels 2, 3, 4 (average
		// 3) give 32 + 6 + 5 + 3 = 46.
		return (((float)StaticData.SpeedParam * 4) + ((float)StaticData.StaminaParam)
				+ ((float)StaticData.StrengthParam) + this.bikeParamForTimeTrial);
	}
	
	//Get the skill for Time trial ingame (the Cyclist energy changes after a while)
	public static float GetTimeTrialSkillIngame(Cyclist c) {
		// Uses the energy-scaled, rounded-up parameters and has no bike term.
		return ((float) GetSpeedParamIngame(c) * 4 + (float) GetStaminaParamIngame(c) + (float) GetStrengthParamIngame(c));
	}

	public static float TimeTrialMaxSkill() {		
		return 60f;
	}
	
	/**
	 * Verify if this cyclist is a team leader or not.
	 * this.TeamData must have a Team static attributed and cyclists must have the TeamStaticData's leader too,
	 * otherwise the first cyclist in the array will be considered the team's leader
	 */
	public bool IsLeader() {
		// Without team data the cyclist is never a leader. Both comparisons below are reference
		// comparisons.
		if (TeamData != null) {
			if (TeamData.StaticData != null)
				return TeamData.StaticData.LeaderCyclistStaticData == StaticData;
			else
				return TeamData.Cyclists[0] == this;
		}
		
		return false;
	}
	
	/**
	 *  Verify if the cyclist passed as parameter is a teammate of this cyclist 
	 **/
	public bool IsTeammate(Cyclist cyclist) {
		return this.IsTeammate(cyclist.data);
	}
	
	public bool IsTeammate(CyclistData cyclistData) {
		// The checks run in order. No own team gives false; two player-team cyclists are always
		// teammates; a multiplayer team checks whether the other data object is in its list;
		// otherwise the static team objects are compared by reference.
		if (TeamData == null) return false;
		
		//If both are player's cyclists, they are teammates
		if (TeamData.IsPlayerTeam && cyclistData.TeamData.IsPlayerTeam)
			return true;
		
		if (TeamData.IsMultiplayer) {
			return TeamData.Cyclists.Contains(cyclistData);
		}
		
		//Otherwise, if the team they belong to is the same, they are teammates
		if (TeamData.StaticData != null)
			return TeamData.StaticData == cyclistData.TeamData.StaticData;
		
		// Reached when none of the checks above applies, such as a non-multiplayer team without
		// static data.
		return false;
	}
}
