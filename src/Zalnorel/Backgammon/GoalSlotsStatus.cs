namespace Zalnorel.Backgammon
{
    /// <summary>
    /// What DailyGoalsManager.CheckGoalRefillAvailability found in the daily goal slots.
    /// </summary>
    public enum GoalSlotsStatus
    {
        ReadyToRefill,
        HasFixedSlots,
        HasCompletedSlots
    }
}
