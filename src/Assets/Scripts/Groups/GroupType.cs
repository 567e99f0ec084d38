/// <summary>
/// The kind of a group of riders in the race.
/// </summary>
public enum GroupType
{
	UNKNOWN,
	PELOTON,	// the largest group
	ECHAPE,		// the first group, ahead of the peloton
	FOLLOWERS,	// the other groups ahead of the peloton
	LAGGERS		// the groups behind the peloton
}
