/// <summary>
/// What a tour objective asks for (objectives data, column 3).
/// </summary>
public enum PlayerObjectiveType
{
	WIN_YELLOW = 0,
	WIN_POLKA = 1,
	WIN_GREEN = 2,
	WIN_WHITE = 3,
	DEFEND_YELLOW = 4,
	DEFEND_POLKA = 5,
	DEFEND_GREEN = 6,
	DEFEND_WHITE = 7,
	WIN_ETAPE = 8,
	CROSS_HC = 9,
	CROSS_CAT1 = 10,
	WIN_TEAM = 11
}
