namespace Zalnorel.Backgammon.Persistence
{
    /// <summary>
    /// Difficulty of a daily goal. Saved by name, so the names must not change.
    /// </summary>
    public enum GoalDifficulty
    {
        easy,
        medium,
        hard
    }
}
