/// <summary>
/// The places of a team's riders at the start, used as their assigned ids.
/// </summary>
public enum startPositionOrder
{
	LEADER = 0,
	DOMESTIQUE_1 = 1,
	DOMESTIQUE_2 = 2
}
