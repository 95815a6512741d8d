namespace Zalnorel.Backgammon.Persistence
{
    /// <summary>
    /// Progress of a daily goal slot. Saved as an int, so the order must not change.
    /// </summary>
    public enum GoalState
    {
        None = 0,
        Active,
        Completed,
        Gathered
    }
}
