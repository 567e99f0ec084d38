/// <summary>
/// The environments of the stages (stages data, column 11) that the screens tell apart: the cobbled one,
/// whose stages show the pavement icon and text.
/// </summary>
public enum EnvironmentType
{
	ENV_COBBLESTONE = 6,
	ETAPE_ENVIRONMENT_TYPE_CITY = ENV_COBBLESTONE
}
