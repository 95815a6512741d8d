/// <summary>
/// Plain per-match counters, all starting at zero. Player adds one to movesBlocked on each
/// out-of-moves call.
/// </summary>
public class PlayerMatchStatus
{
    /// <summary>
    /// How many checkers did the player moved
    /// </summary>
    public int checkersMoved = 0;

    /// <summary>
    /// How many checkers did the player recover from Normal or Teleported moves
    /// </summary>
    public int checkersRecovered = 0;

    /// <summary>
    /// How many times the player played a Normal move and produced a blot
    /// </summary>
    public int blotHit = 0;

    /// <summary>
    /// How many times the player played a move and his player was BLOCKED and the turn went to the other player
    /// </summary>
    public int movesBlocked = 0;
}
