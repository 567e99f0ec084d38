/// <summary>
/// The abilities whose terrain bonuses the cyclist logic data gives, in its rows' order. The value is the
/// CyclistType of the speciality that reads the bonus back (SPRINTER, BAROUDEUR, ROULEUR, CLIMBER).
/// </summary>
public enum CyclistAbilityParameter
{
	SPEED = 1,
	STAMINA = 2,
	CARDIO = 3,
	STRENGTH = 4
}
