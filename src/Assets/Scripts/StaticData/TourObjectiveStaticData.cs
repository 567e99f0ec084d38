/*
 * Plain data for one tour objective: its kind, targets, stage number, text id, cash reward and
 * required team value.
 */
using System;

public class TourObjectiveStaticData
{
    public int ID;
    public PlayerObjectiveCategory Category;
    public PlayerObjectiveEvent ObjectiveEvent;
    public PlayerObjectiveType Type;
    public int ValidationNumber;
    public int EtapeNumber;
    public string LocalizationID;
    public int CashReward;
    public float MinimumTeamValue;


}
