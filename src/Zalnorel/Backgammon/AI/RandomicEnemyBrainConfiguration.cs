/*
 * Asset settings for the random-move opponent: base delays in seconds, two A/B multiplier sets
 * chosen by test cohort, and two probabilities.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.AI {

    [CreateAssetMenu(menuName = "AI/Randomic Brain", fileName = "New RandomicBrain")]
    public class RandomicEnemyBrainConfiguration : PlayerBrainConfiguration {

        public float initiativeRollDelay;
        public float timeBetweenActions = 1.5f;
        public float timeBetweenMovesAndRolls = 0.1f;
        public float timeToAnswerDoublingChallenge = 1f;

        [Space(5f)]
        [Header("================================================")]
        [Header("AB Tests Config")]
        public ABTimeConfig testA_TimeMultiplier;
        public ABTimeConfig testB_TimeMultiplier;

        /// <summary>
        /// These probabilities run from 0 to 1 and are compared against Random.value, so a value of
        /// 0 never offers or accepts a double.
        /// </summary>
        [Range(0, 1)]
        public float percentageToDouble;
        [Range(0, 1)]
        public float percentageToAcceptDouble;


        public override PlayerBrain GetBrain() {
            return new RandomicEnemyBrain();
        }

    }

}
