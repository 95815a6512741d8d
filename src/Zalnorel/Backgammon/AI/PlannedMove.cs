namespace Zalnorel.Backgammon.AI
{
    /// <summary>
    /// One checker move of a scripted play: the AI taps origin, then destiny.
    /// </summary>
    [System.Serializable]
    public class PlannedMove
    {
        public BoardPosition.PositionId origin;
        public BoardPosition.PositionId destiny;
    }
}
