/*
 * Describes a pretend tournament opponent: a name, jersey, nationality and five rider ids.
 * GetTeamValue looks up those riders and scores the team with the same formula as
 * TeamData.GetValue, halving the sum of speed, cardio, stamina and strength, and caches the
 * result.
 */
using UnityEngine;

public class TournamentFakePlayerStaticData
{
    public int Type;
    public string Name;
    public int JerseyId;
    public Nationality Nationality;
    public int Cyclist1Id;
    public int Cyclist2Id;
    public int Cyclist3Id;
    public int Cyclist4Id;
    public int Cyclist5Id;

    /// <summary>
    /// -1 means "not computed yet". The cache is never cleared.
    /// </summary>
    float teamValueCache = -1;
    public float GetTeamValue()
    {
        if (teamValueCache < 0)
        {
            teamValueCache = 0;

            CyclistStaticData c1 = Singleton<GameDataManager>.Instance.CyclistsStaticDataList.Find(c => { return c.CyclistId == Cyclist1Id; });
            CyclistStaticData c2 = Singleton<GameDataManager>.Instance.CyclistsStaticDataList.Find(c => { return c.CyclistId == Cyclist2Id; });
            CyclistStaticData c3 = Singleton<GameDataManager>.Instance.CyclistsStaticDataList.Find(c => { return c.CyclistId == Cyclist3Id; });
            CyclistStaticData c4 = Singleton<GameDataManager>.Instance.CyclistsStaticDataList.Find(c => { return c.CyclistId == Cyclist4Id; });
            CyclistStaticData c5 = Singleton<GameDataManager>.Instance.CyclistsStaticDataList.Find(c => { return c.CyclistId == Cyclist5Id; });
            // If any id is missing, the sum stays 0 and an assert fires. The result, 0, is then
            // cached, and because it is not negative it is never computed again.
            if (c1 != null && c2 != null && c3 != null && c4 != null && c5 != null)
            {
                teamValueCache += c1.SpeedParam + c1.CardioParam + c1.StaminaParam + c1.StrengthParam;
                teamValueCache += c2.SpeedParam + c2.CardioParam + c2.StaminaParam + c2.StrengthParam;
                teamValueCache += c3.SpeedParam + c3.CardioParam + c3.StaminaParam + c3.StrengthParam;
                teamValueCache += c4.SpeedParam + c4.CardioParam + c4.StaminaParam + c4.StrengthParam;
                teamValueCache += c5.SpeedParam + c5.CardioParam + c5.StaminaParam + c5.StrengthParam;
            }
            else
            {
                Helpers.AssertError(false, "TournamentFakePlayerStaticData::GetTeamValue - couldnt found one or more cyclists!(" + Cyclist1Id + (c1 != null ? "-OK" : "-NULL") + ")(" + Cyclist2Id + (c2 != null ? "-OK" : "-NULL") + ")(" + Cyclist3Id + (c3 != null ? "-OK" : "-NULL") + ")(" + Cyclist4Id + (c4 != null ? "-OK" : "-NULL") + ")(" + Cyclist5Id + (c5 != null ? "-OK" : "-NULL") + ")");
            }
            // Dividing by 20 and then multiplying by 10 halves the sum. For example, 900 gives
            // 450.
            teamValueCache = teamValueCache / 20;
            teamValueCache = teamValueCache * 10;
        }
        return teamValueCache;
    }
}
