/// <summary>
/// The filter of the rider and jersey shops.
/// </summary>
public enum ShopFilteringType
{
	ALL = 0,
	GOLD,
	SILVER,
	BRONZE,
	OWNED
}
