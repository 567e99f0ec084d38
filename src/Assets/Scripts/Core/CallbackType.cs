/// <summary>
/// Identifies callback kinds; ACTION_FINISHED is explicitly zero, so it equals the enum's default
/// value.
/// </summary>
public enum CallbackType{
    ACTION_FINISHED = 0
}
