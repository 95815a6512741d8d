namespace Zalnorel.Backgammon.Persistence
{
    /// <summary>
    /// Kind of daily goal. Saved as an int and matched by name against the goal config, so names
    /// and order must not change.
    /// </summary>
    public enum GoalType
    {
        play,
        playMastered,
        win,
        hit,
        safePlays,
        lucky,
        block,
        roll1,
        roll2,
        roll3,
        roll4,
        roll5,
        roll6,
        useDouble6,
        useWildDice
    }
}
