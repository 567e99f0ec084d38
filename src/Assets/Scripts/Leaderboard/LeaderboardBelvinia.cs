/// <summary>
/// Plain data holders for leaderboard entries: a user pairing a FacebookUser with an ID, plus
/// score, rank, team and cyclist details.
/// </summary>
public class BelviniaUser
{
    public FacebookUser FBUser;
    public string ID;
}

public class BelviniaLeaderboardValue
{
    public BelviniaUser User;
    public string Name;
    public long Score;
    public long Rank;
    public string TeamName;
    public float TeamValue;
    public int JerseyId;
    public int NationalityId;
    public int[] TeamCyclistsIds;
    public int[] BikeLevels;
}
