/*
 * Asset settings for the enemy brain: difficulty, delays in seconds between its actions, an
 * opening move set, A/B time multipliers and a debug switch. A serializable doubling decision
 * pairs a cube value with a percentage limit from 0 to 100.
 */
using Random = UnityEngine.Random;
using UnityEngine;
using System;

namespace Zalnorel.Backgammon.AI {
    [CreateAssetMenu(menuName = "AI/Enemy Brain", fileName = "New EnemyBrain")]
    public class EnemyBrainConfiguration : PlayerBrainConfiguration {

        [Header("Configuration")]
        public EnemyBrain.Difficulty difficulty;
        public float initiativeRollDelay = 1f;
        public OpeningMoveConfig openingMoveConfig;
        public float timeBetweenActions = 1.5f;
        public float timeBetweenMovesAndRolls = 0.1f;
        public float timeToAnswerDoublingChallenge = 1f;

        [Tooltip("How many seconds the AI will wait before attempting to move again.")]
        public float patience = 5f;

        [Space(5f)]
        [Header("================================================")]
        [Header("AB Tests Config")]
        public ABTimeConfig testA_TimeMultiplier;
        public ABTimeConfig testB_TimeMultiplier;

        [Space(5f)]
        [Header("Debug")]
        public bool debug;

        /// <summary>
        /// Each call returns a new instance, so brains built from one asset share no runtime state.
        /// </summary>
        public override PlayerBrain GetBrain() {
            return new EnemyBrain();
        }

    }

    [System.Serializable]
    public class DoublingCubeDecision {
        public int doublingValue;

        [Range(0, 100)]
        public int percentageDifferenceLimit;
    }

}
