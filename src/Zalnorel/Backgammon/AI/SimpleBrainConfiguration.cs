/*
 * Asset holding the three delays, in seconds, that SimpleBrain copies in Setup. GetBrain returns a
 * new SimpleBrain each time.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.AI {
    
    [CreateAssetMenu(menuName = "AI/Simple Brain", fileName = "New SimpleBrain")]
    public class SimpleBrainConfiguration : PlayerBrainConfiguration {

        /// <summary>
        /// Delays in seconds.
        /// </summary>
        [Header("Configuration")]
        public float initiativeRollDelay;
        public float timeBetweenActions;
        /// <summary>
        /// Wait before the double is accepted.
        /// </summary>
        public float timeToAnswerDoublingChallenge;

        public override PlayerBrain GetBrain() {
            return new SimpleBrain();
        }

    }

}
