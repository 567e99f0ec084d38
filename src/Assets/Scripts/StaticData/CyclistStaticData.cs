/// <summary>
/// Fixed attributes of one rider: identity, nationality, four performance parameters, value and
/// cost, rider type, owning team and league.
/// </summary>
public class CyclistStaticData
{
    public int CyclistId;
    public string FullName;
    public string ShortName;
    public int Age;
    public Nationality Nationality;

    public float StaminaParam;
    public float SpeedParam;
    public float CardioParam;
    public float StrengthParam;
    public int CyclistValue;
    public int Reactiveness;

    public int Cost;

    public CyclistType Type;
    public TeamStaticData TeamStaticData;

    public int CyclistOverallValue;
    public LeagueCategory LeagueLevel;
}
