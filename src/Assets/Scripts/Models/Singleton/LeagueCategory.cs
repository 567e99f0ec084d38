/// <summary>
/// The league of a rider, a jersey or a tournament difficulty (the data files write 1 to 3).
/// The jerseys' leagues carry the older names of the same three leagues.
/// </summary>
public enum LeagueCategory
{
	BRONZE = 1,
	SILVER = 2,
	GOLD = 3,

	SEMI_PRO = BRONZE,
	PRO = SILVER,
	PRO_TOUR = GOLD
}
