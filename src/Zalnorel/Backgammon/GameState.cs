namespace Zalnorel.Backgammon
{
    /// <summary>
    /// Stage of the match as Board.CurrentGameState reads it. BearingOff: a checker is already in a
    /// home. NoMoreCaptures: the rear checkers have passed each other, so no hit is possible.
    /// Other: contact is still possible. Normal is never returned by the board.
    /// </summary>
    public enum GameState
    {
        Normal,
        BearingOff,
        NoMoreCaptures,
        Other
    }
}
