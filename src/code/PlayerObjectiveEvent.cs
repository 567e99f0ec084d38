/// <summary>
/// The event that checks a tour objective (objectives data, column 2).
/// </summary>
public enum PlayerObjectiveEvent
{
	CROSS_GATE = 0,
	FINISH_ETAPE = 1,
	FINISH_TOUR = 2
}
