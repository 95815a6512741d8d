/*
 * Central tutorial switch whose static activateTutorial and guidedTutorial flags are read by other
 * tutorial components. Awake shows the tutorial canvas only when activateTutorial is set, and in
 * that case starts guided mode and listens for AI pauses. OnDestroy unsubscribes and always clears
 * activateTutorial, so it must be set again before this component wakes in a later scene.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.Events;
    using Zalnorel.Backgammon.AI;

    public class TutorialManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject tutorialCanvasB;
        /// <summary>
        /// Awake copies the serialized canvas into this field, which the other methods use.
        /// </summary>
        private GameObject tutorialCanvas;

        public static bool activateTutorial;
        public static bool guidedTutorial;
        
        public UnityEvent OnGuidedTutorialStart;
        public UnityEvent OnGuidedTutorialEnd;

        public UnityEvent OnABQuestionOn;
        public UnityEvent OnABQuestionOff;
        public float timeBeforeContinueQuestionOff;
        public UnityEvent OnABQuestionOffContinue;


        public Animator tutorialAnimator;

        void Awake()
        {
            tutorialCanvas = tutorialCanvasB;

            tutorialCanvas.SetActive(activateTutorial);

            if (activateTutorial)
            {
                TutorialBrainConfiguration.OnPause += OnAIPaused;

                OnGuidedTutorialStart.Invoke();
                guidedTutorial = true;
            }
        }
        public void ShowSkipPanelAsNeeded()
        {
            guidedTutorial = true;
            OnABQuestionOff.Invoke();
            StartCoroutine(DelayQuestionOffContinuation());
        }
        public void CallQuestionOff()
        {
            guidedTutorial = true;
            OnABQuestionOff.Invoke();
            StartCoroutine(DelayQuestionOffContinuation());
        }
        /// <summary>
        /// Waits timeBeforeContinueQuestionOff seconds, then raises OnABQuestionOffContinue. The
        /// wait stops if this component is destroyed first.
        /// </summary>
        IEnumerator DelayQuestionOffContinuation()
        {
            yield return new WaitForSeconds(timeBeforeContinueQuestionOff);
            OnABQuestionOffContinue.Invoke();
      }
        
        void OnDestroy()
        {
            if (activateTutorial)
            {
                TutorialBrainConfiguration.OnPause -= OnAIPaused;

                // guidedTutorial is cleared only when the tutorial was active, but
                // activateTutorial is cleared in every case.
                guidedTutorial = false;
            }
            activateTutorial = false;
        }

        private void OnAIPaused()
        {
            // Pauses that arrive while the canvas is inactive are released at once, so the AI
            // keeps playing when no tutorial is shown.
            if (!tutorialCanvas.activeSelf)
            {
                TutorialBrainConfiguration.UnpauseTutorialAI();
            }
        }

        public void OnTutorialGuided(bool guided)
        {
            guidedTutorial = guided;

            if(guided)
            {
                OnGuidedTutorialStart.Invoke();
            }
            else
            {
                OnGuidedTutorialEnd.Invoke();
            }
        }
    }
}
