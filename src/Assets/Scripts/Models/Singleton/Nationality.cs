/// <summary>
/// The countries of the riders, teams and stages. The value is the name of the country's flag sprite ("N", "N_big")
/// and the name, upper-cased, is its localization key. QUESTIONMARK is the flag of a team not given a country yet.
/// </summary>
public enum Nationality
{
	QUESTIONMARK = 0,
	FRANCE = 1,
	BELGIUM = 2,
	NETHERLANDS = 3,
	SPAIN = 4,
	ITALY = 5,
	GERMANY = 6,
	DENMARK = 7,
	NORWAY = 8,
	POLAND = 9,
	PORTUGAL = 10,
	GREAT_BRITAIN = 11,
	SWITZERLAND = 12,
	USA = 13,
	AUSTRALIA = 14,
	COLOMBIA = 15
}
