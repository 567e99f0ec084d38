/*
 * A single tour objective: a piece of static data plus the progress of the player's run, which is
 * whether it was achieved, claimed and shown, and the stage chosen for bonus objectives. The
 * manager passes race events to ShouldAchieveForEvent, which checks rankings, jerseys, stage
 * results or gate crossings against ValidationNumber. After an objective is marked achieved, Claim
 * pays its cash reward once. Achieved, Claimed, Shown and the chosen stage are saved and loaded as
 * string fields in a small JSON object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TourObjective
{
    public TourObjectiveStaticData TourObjectiveStaticData;
    public bool Achieved = false;
	/// <summary>
	/// Private, so it can only change through Claim, SetNotClaimed, Reset and LoadFromJson.
	/// </summary>
	bool Claimed;
    public bool Shown = false;

    /// <summary>
    /// Only read for BONUS objectives, where it is set when objectives are assigned.
    /// </summary>
    public int ChosenEtapeNumber = 0;

    public TourObjective(TourObjectiveStaticData data)
    {
        TourObjectiveStaticData = data;
    }

    /// <summary>
    /// Bonus objectives use the stage picked when objectives were assigned. All other objectives
    /// use the stage fixed in static data.
    /// </summary>
    public int EtapeNumber
    {
        get
        {
            if (TourObjectiveStaticData.Category == PlayerObjectiveCategory.BONUS)
            {
                return ChosenEtapeNumber;
            }
            else
            {
                return TourObjectiveStaticData.EtapeNumber;
            }
        }
    }

    public string LocalizedTitle
    {
        get
        {
            // Each "%d" in the localized text becomes the stage number. For example, with stage 4,
            // "Win stage %d" reads "Win stage 4".
            return Localization.Localize(TourObjectiveStaticData.LocalizationID).Replace("%d", EtapeNumber.ToString());
        }
    }

    /// <summary>
    /// Returns false unless evt matches the objective's event. Ranking checks compare a 0-based
    /// position with ValidationNumber, so ValidationNumber 3 means positions 0, 1 and 2 pass, which
    /// is the top three.
    /// </summary>
    public bool ShouldAchieveForEvent(PlayerObjectiveEvent evt, CyclistData cyclistData, int justFinishedEtape = -1, EtapeGateType justPassedGateType = EtapeGateType.NONE, int rank = -1)
    {
        if (evt == TourObjectiveStaticData.ObjectiveEvent)
        {
            switch (TourObjectiveStaticData.Type)
            {
                case PlayerObjectiveType.WIN_YELLOW:
                    // Yellow ranking sorts by total time, lowest first. Polka and green sort by
                    // points, highest first.
                    List<CyclistData> sortedCyclists = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderBy(c => c.TotalTime).ToList();
                    return (sortedCyclists.IndexOf(cyclistData) < TourObjectiveStaticData.ValidationNumber);
                case PlayerObjectiveType.WIN_POLKA:
                    List<CyclistData> sortedCyclistsPolkaPoints = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => c.PolkaPoints).ToList();
                    return (sortedCyclistsPolkaPoints.IndexOf(cyclistData) < TourObjectiveStaticData.ValidationNumber);
                case PlayerObjectiveType.WIN_GREEN:
                    List<CyclistData> sortedCyclistsGreenPoints = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => c.GreenPoints).ToList();
                    return (sortedCyclistsGreenPoints.IndexOf(cyclistData) < TourObjectiveStaticData.ValidationNumber);
                case PlayerObjectiveType.WIN_WHITE:
                    // Only riders aged 25 or younger count for white, and the rider must be among
                    // them to pass.
                    List<CyclistData> sortedCyclistsFiltered = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.FindAll(c => c.StaticData.Age <= 25);
                    List<CyclistData> sortedCyclistsWhite = sortedCyclistsFiltered.OrderBy(c => c.TotalTime).ToList();
                    return (sortedCyclistsWhite.Contains(cyclistData) && sortedCyclistsWhite.IndexOf(cyclistData) < TourObjectiveStaticData.ValidationNumber);
                    
                case PlayerObjectiveType.DEFEND_YELLOW:
                    // Defend objectives only count after stage 1 and while a race is running. The
                    // in-race rider must have had the jersey flag and must still hold the jersey
                    // on its data. In all other cases they fall through to false.
                    if (justFinishedEtape > 1 && GameplayController.Instance != null)
                    {
                        Cyclist c = GameplayController.Instance.GetCyclistByData(cyclistData);
                        if (c.data == cyclistData)
                        {
                            return (c.HadYellowJersey && cyclistData.IsYellowJersey);
                        }
                    }
                    break;
                case PlayerObjectiveType.DEFEND_POLKA:
                    if (justFinishedEtape > 1 && GameplayController.Instance != null)
                    {
                        Cyclist c = GameplayController.Instance.GetCyclistByData(cyclistData);
                        if (c.data == cyclistData)
                        {
                            return (c.HadPolkaJersey && cyclistData.IsPolkaJersey);
                        }
                    }
                    break;
                case PlayerObjectiveType.DEFEND_GREEN:
                    if (justFinishedEtape > 1 && GameplayController.Instance != null)
                    {
                        Cyclist c = GameplayController.Instance.GetCyclistByData(cyclistData);
                        if (c.data == cyclistData)
                        {
                            return (c.HadGreenJersey && cyclistData.IsGreenJersey);
                        }
                    }
                    break;
                case PlayerObjectiveType.DEFEND_WHITE:
                    if (justFinishedEtape > 1 && GameplayController.Instance != null)
                    {
                        Cyclist c = GameplayController.Instance.GetCyclistByData(cyclistData);
                        if (c.data == cyclistData)
                        {
                            return (c.HadWhiteJersey && cyclistData.IsWhiteJersey);
                        }
                    }
                    break;

                case PlayerObjectiveType.WIN_ETAPE:
                    // rank is compared like a 0-based position, so with ValidationNumber 1 only
                    // rank 0 passes.
                    return (justFinishedEtape == EtapeNumber && rank < TourObjectiveStaticData.ValidationNumber);
                case PlayerObjectiveType.CROSS_HC:
					return (justPassedGateType == EtapeGateType.GATE_TYPE_POLKA_HC && rank < TourObjectiveStaticData.ValidationNumber);
                case PlayerObjectiveType.CROSS_CAT1:
					// An HC climb also counts as a category 1 crossing.
					return ((justPassedGateType == EtapeGateType.GATE_TYPE_POLKA_1 || justPassedGateType == EtapeGateType.GATE_TYPE_POLKA_HC) && rank < TourObjectiveStaticData.ValidationNumber);
                case PlayerObjectiveType.WIN_TEAM:
                    // Teams are ranked by total time, lowest first, and the rider's team must
                    // place within ValidationNumber.
                    List<TeamData> sortedTeams = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourTeams.OrderBy(t => t.TotalTime()).ToList();
                    return (sortedTeams.IndexOf(cyclistData.TeamData) < TourObjectiveStaticData.ValidationNumber);
            }
        }

        return false;
    }

    /// <summary>
    /// Pays out only once per objective, and only after it is achieved. Set dontSavePlayerData when
    /// the caller saves the player data itself.
    /// </summary>
    public void Claim(bool dontSavePlayerData = false)
    {
        if (!Claimed)
        {
            if (Achieved)
            {
			    Claimed = true;
                Singleton<GameDataManager>.Instance.PlayerStateData.Money += TourObjectiveStaticData.CashReward;
                if (!dontSavePlayerData)
                {
				    Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
			    }
            }
        }
    }

	/// <summary>
	/// Lets Claim pay out again the next time it is called.
	/// </summary>
	public void SetNotClaimed()
	{
		Claimed = false;
	}
	
    /// <summary>
    /// The "EtapeNumber" key holds ChosenEtapeNumber, not the stage from static data. Throws if any
    /// of the four keys is missing.
    /// </summary>
    public void LoadFromJson(string json)
    {
        Hashtable hash = (Hashtable)MiniJSON.JsonDecode(json);

        Achieved = bool.Parse((string)hash["Achieved"]);
		Claimed = bool.Parse((string)hash["Claimed"]);
        Shown = bool.Parse((string)hash["Shown"]);

        ChosenEtapeNumber = int.Parse((string)hash["EtapeNumber"]);
    }

    public string SaveToJson()
    {
        Hashtable hash = new Hashtable();

        hash["Achieved"] = "" + Achieved;
		hash["Claimed"] = "" + Claimed;
        hash["Shown"] = "" + Shown;
        hash["EtapeNumber"] = "" + ChosenEtapeNumber;

        return MiniJSON.JsonEncode(hash);
    }

    /// <summary>
    /// Clears the three flags but keeps ChosenEtapeNumber.
    /// </summary>
    public void Reset()
    {
        Achieved = false;
		Claimed = false;
        Shown = false;
    }
}
