/// <summary>
/// The road of a map tile. The first thirteen values are read from the map files (MapRoadType_TMXMapping);
/// the physics and the cyclist action data use the first five (flat, light and hard ascent and descent).
/// </summary>
public enum MapRoadType
{
	FLAT = 0,
	LIGHT_ASC = 1,
	LIGHT_DESC = 2,
	HARD_ASC = 3,
	HARD_DESC = 4,
	LIGHT_ASC_BEGIN = 5,
	LIGHT_ASC_END = 6,
	LIGHT_DESC_BEGIN = 7,
	LIGHT_DESC_END = 8,
	HARD_ASC_BEGIN = 9,
	HARD_ASC_END = 10,
	HARD_DESC_BEGIN = 11,
	HARD_DESC_END = 12,
	SPECIAL_FLAT_BRICKROAD = 13,
	SPECIAL_FLAT_BRICKROAD_BEGINING = 14,
	SPECIAL_FLAT_BRICKROAD_ENDING = 15
}
