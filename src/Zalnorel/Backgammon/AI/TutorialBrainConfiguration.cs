namespace Zalnorel.Backgammon.AI
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Asset that builds the tutorial's opponent: an enemy brain with a fixed initiative roll and
    /// rigged rolls, which pauses during the guided tutorial until UnpauseTutorialAI is called.
    /// </summary>
    [CreateAssetMenu(menuName = "AI/Tutorial Brain", fileName = "New TutorialBrain")]
    public class TutorialBrainConfiguration : EnemyBrainConfiguration
    {
        /// <summary>
        /// Raised each time the tutorial AI stops to wait; a listener resumes it through
        /// UnpauseTutorialAI.
        /// </summary>
        public static event Action OnPause;

        private static bool paused;

        [Header("Tutorial")]
        [Range(1, 6)]
        public int initiativeRoll;

        public RiggedRoll[] rolls;

        public override PlayerBrain GetBrain()
        {
            return new TutorialEnemyBrain();
        }

        public static void UnpauseTutorialAI()
        {
            paused = false;
        }

        internal static bool IsPaused
        {
            get { return paused; }
        }

        /// <summary>
        /// The flag is set before the event, so a listener may unpause at once. With no listener
        /// nothing could resume the AI, so it does not pause and false is returned.
        /// </summary>
        internal static bool Pause()
        {
            if (OnPause == null)
            {
                return false;
            }

            paused = true;
            OnPause();
            return true;
        }
    }
}
