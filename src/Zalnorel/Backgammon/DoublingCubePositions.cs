namespace Zalnorel.Backgammon
{
    /// <summary>
    /// Where the doubling cube stands: Resting before the first offer, Center while offered, Top
    /// and Bottom with the player who owns it.
    /// </summary>
    public enum DoublingCubePositions
    {
        Resting,
        Center,
        Top,
        Bottom
    }
}
