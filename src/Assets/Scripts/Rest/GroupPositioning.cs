
/// <summary>
/// Values rise from BEHIND at 1 to AHEAD at 5; UNKNOWN is zero, the default.
/// </summary>
public enum GroupPositioning {
    UNKNOWN = 0,
    BEHIND = 1,
    BACK = 2,
    MIDDLE = 3,
    FRONT = 4,
    AHEAD = 5
}
