namespace Zalnorel.Backgammon.AI
{
    /// <summary>
    /// The die values of one scripted roll, passed as forced values to Dice.RollDice.
    /// </summary>
    [System.Serializable]
    public class RiggedRoll
    {
        public int[] values;
    }
}
