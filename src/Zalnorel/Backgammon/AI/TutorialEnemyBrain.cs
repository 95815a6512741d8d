namespace Zalnorel.Backgammon.AI
{
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Enemy brain whose dice follow the configured rigged sequence, then random rolls once it runs
    /// out. While the tutorial is guided it pauses after each roll, before moving, until the
    /// tutorial unpauses it.
    /// </summary>
    public class TutorialEnemyBrain : EnemyBrain
    {
        private int initiativeRoll;

        private RiggedRoll[] rolls;

        private int usedRolls = 0;

        private bool guided = true;

        public override void Setup(PlayerBrainConfiguration configuration)
        {
            base.Setup(configuration);

            // The configuration must be a TutorialBrainConfiguration; any other type leaves the
            // cast null.
            var configurationCasting = configuration as TutorialBrainConfiguration;

            this.initiativeRoll = configurationCasting.initiativeRoll;
            this.rolls = configurationCasting.rolls;
        }

        public override void RollInitiativeDie()
        {
            this.initiativeDice.RollInitiative(this.initiativeRoll);
        }

        public override void RollDice()
        {
            // Each rigged roll is used once, in array order.
            if (rolls != null && usedRolls < rolls.Length)
            {
                dice.RollDice(rolls[usedRolls].values, true);
                usedRolls++;
            }
            else
            {
                base.RollDice();
            }
        }

        protected override void StartMovingCheckers()
        {
            if (guided && TutorialBrainConfiguration.Pause())
            {
                player.StartCoroutine(ContinueWhenUnpaused(() => base.StartMovingCheckers()));
            }
            else
            {
                base.StartMovingCheckers();
            }
        }

        /// <summary>
        /// Once the guided part is over the AI no longer pauses, and a pause in progress is
        /// released.
        /// </summary>
        public override void EndGuidedTurorial()
        {
            guided = false;
            TutorialBrainConfiguration.UnpauseTutorialAI();
        }

        private IEnumerator ContinueWhenUnpaused(Action next)
        {
            while (TutorialBrainConfiguration.IsPaused)
            {
                yield return null;
            }
            next();
        }
    }
}
