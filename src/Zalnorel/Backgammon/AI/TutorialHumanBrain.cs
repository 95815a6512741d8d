/*
 * Human brain with scripted dice for the tutorial. Setup copies a fixed initiative value and a
 * list of rigged rolls from a TutorialHumanBrainConfiguration. RollDice hands out those rolls in
 * order and falls back to GetDiceRolls once the list is used up, so Setup must run before any
 * roll.
 */
namespace Zalnorel.Backgammon.AI
{   
    using System.Collections.Generic;
    using UnityEngine;

    public class TutorialHumanBrain : HumanBrain
    {
        private int initiativeRoll;

        private RiggedRoll[] rolls;

        private int usedRolls = 0;

        public override void Setup(PlayerBrainConfiguration configuration)
        {
            base.Setup(configuration);

            // The as-cast gives null for any other configuration type, and the next line would
            // then throw.
            var configurationCasting = configuration as TutorialHumanBrainConfiguration;

            this.initiativeRoll = configurationCasting.initiativeRoll;
            this.rolls = configurationCasting.rolls;
        }

        public override void RollInitiativeDie()
        {
            this.initiativeDice.RollInitiative(this.initiativeRoll);
        }

        public override void RollDice()
        {
            // usedRolls advances once per roll. With three rigged rolls, the fourth and later
            // calls use GetDiceRolls.
            if (usedRolls < rolls.Length)
            {
                dice.RollDice(rolls[usedRolls].values, true);
                usedRolls++;
            }
            else
            {
                dice.RollDice(this.GetDiceRolls(), true);
            }
        }

        private int[] GetDiceRolls()
        {
            int[] values = new int[2];
            
            if (board.GetPrison(this.player.Color).OccupyingCheckersAmount > 0)
            {
                List<int> diceOptions = new List<int>() { 1, 2, 3, 4, 5, 6 };
                // With checkers in prison the two values always differ. If the first is 4, the
                // list becomes 1, 2, 3, 5, 6 before the second pick.
                values[0] = diceOptions[Random.Range(0, diceOptions.Count)];
                diceOptions.Remove(values[0]);
                values[1] = diceOptions[Random.Range(0, diceOptions.Count)];
            }
            else if (board.GetPipCount(Player.PlayerColor.WHITE) > board.GetPipCount(Player.PlayerColor.BLACK) ||
                     board.AreAllCheckersOnLastQuadrant(this.player.Color))
            {
                // Random.Range with int bounds excludes the upper bound, so this gives a double
                // from 1 to 6.
                values[0] = Random.Range(1, 7);
                values[1] = values[0];
            }
            // When neither branch applies, both values stay 0 as initialized.
            return values;
        }
    }
}
