/*
 * Click handler that resumes the paused tutorial AI through
 * TutorialBrainConfiguration.UnpauseTutorialAI.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using UnityEngine;
    using UnityEngine.UI;
    using Zalnorel.Backgammon.AI;

    public class TutorialUnpauseAIButton : MonoBehaviour
    {
        public void OnClick()
        {
            TutorialBrainConfiguration.UnpauseTutorialAI();
        }
    }
}
