/// <summary>
/// The priority of a message of the race's info box.
/// </summary>
public enum InfoSpeechesPriority
{
	INFO_MESSAGE,
	IMPORTANT_INFO_MESSAGE
}
