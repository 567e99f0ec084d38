/// <summary>
/// The indices in HelpController.Panels of the Tour scene's help screens.
/// </summary>
public static class HelpPanelEnum
{
	public const int RANKING = 0;
	public const int TEAM = 4;
	public const int ETAPA_LIST = 7;
	public const int ETAPA_DETAILS = 8;
	public const int CHALLENGES = 9;
	public const int BIKE_PANEL = 12;
}
