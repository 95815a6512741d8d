/*
 * Relays each tutorial AI pause, signaled by TutorialBrainConfiguration.OnPause, to the onPause
 * UnityEvent while this component is enabled.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using UnityEngine;
    using UnityEngine.Events;
    using Zalnorel.Backgammon.AI;

    public class TutorialPauseAIListener : MonoBehaviour
    {
        public UnityEvent onPause;

        void OnEnable()
        {
            TutorialBrainConfiguration.OnPause += OnAIPaused;
        }

        void OnDisable()
        {
            TutorialBrainConfiguration.OnPause -= OnAIPaused;
        }

        private void OnAIPaused()
        {
            onPause.Invoke();
        }
    }
}
