/// <summary>
/// The category of a tour objective (objectives data, column 1).
/// </summary>
public enum PlayerObjectiveCategory
{
	PRIMARY = 0,
	SECONDARY = 1,
	BONUS = 2
}
