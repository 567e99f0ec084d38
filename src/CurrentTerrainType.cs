/// <summary>
/// The columns of the cyclist logic data's energy, heartbeat and acceleration blocks, which index the cyclist
/// action data's arrays by road type: each equals the MapRoadType of the same place.
/// </summary>
public static class CurrentTerrainType
{
	public const int FLAT = (int) MapRoadType.FLAT;
	public const int HILL = (int) MapRoadType.LIGHT_ASC;
	public const int DESCENDING_SUMMIT = (int) MapRoadType.LIGHT_DESC;
	public const int ASCENDING_SUMMIT = (int) MapRoadType.HARD_ASC;
	public const int WIND = (int) MapRoadType.HARD_DESC;
}
