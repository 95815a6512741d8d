/// <summary>
/// How a match ended. Stored as an int, so new values go at the end.
/// </summary>
public enum WinType {
    NORMAL,
    GAMMON,
    BACKGAMMON,
    LOST,
    VICTORY = NORMAL
}
