/*
 * Plain data for one team: names, nationality, jersey, default bike upgrade, its leader, and a
 * cyclist list that starts empty.
 */
using System.Collections.Generic;

public class TeamStaticData
{
    public int TeamId;
    public string FullName;
    public string ShortName;
    public string CodeName;
    public Nationality Nationality;
    public JerseyStaticData JerseyStaticData;
    public int DefaultBikeUpgrade;

    public CyclistStaticData LeaderCyclistStaticData;
    public List<CyclistStaticData> CyclistsStaticDataList = new List<CyclistStaticData>();
}
