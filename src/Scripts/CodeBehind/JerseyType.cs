/// <summary>
/// The jersey a rider wears. TEAM to WHITE index the minimap's group sprites (gray, red, yellow, green, white).
/// </summary>
public enum JerseyType
{
	TEAM = 0,
	POLKA = 1,
	YELLOW = 2,
	GREEN = 3,
	WHITE = 4,
	NONE = 5,
	UNKNOWN = 6
}
