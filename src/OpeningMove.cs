using Zalnorel.Backgammon.AI;

/// <summary>
/// The moves to play for one opening roll. diceSetID puts the larger die first, so 3 and 5 are
/// "53".
/// </summary>
[System.Serializable]
public class OpeningMove {
    public string diceSetID;
    public PlannedMove[] movesToBeExecuted;
}
