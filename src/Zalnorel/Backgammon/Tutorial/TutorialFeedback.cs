/*
 * Plays a feedback animation when a chosen turn ends during the tutorial. Awake turns the object
 * off outside the tutorial. While enabled, it listens to the turn manager's OnTurnEnd and sets the
 * animator trigger when the ended turn equals turnEndToShow.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using UnityEngine;
    using UnityEngine.Events;
    using Zalnorel.Backgammon.AI;

    public class TutorialFeedback : MonoBehaviour
    {
        [Header("Scene References")]
        [SerializeField]
        private Turn turnManager;

        [Header("Components")]
        [SerializeField]
        private Animator feedbackAnimator;

        [Header("Configuration")]
        [SerializeField]
        private int turnEndToShow = 7;

        [SerializeField]
        private string animatorTrigger = "Show";        

        /// <summary>
        /// Reset runs in the editor when the component is added or reset, and fills the references
        /// automatically.
        /// </summary>
        private void Reset()
        {
            turnManager = FindObjectOfType<Turn>();
            feedbackAnimator = GetComponent<Animator>();
        }

        private void Awake()
        {
            if(!TutorialManager.activateTutorial)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            turnManager.OnTurnEnd += OnTurnEnd;
        }

        private void OnDisable()
        {
            turnManager.OnTurnEnd -= OnTurnEnd;
        }

        /// <summary>
        /// Deactivating also runs OnDisable, which unsubscribes from OnTurnEnd.
        /// </summary>
        public void OnHideAnimationOver()
        {
            gameObject.SetActive(false);
        }

        private void OnTurnEnd(int turn)
        {
            if (turn == turnEndToShow)
            {
                feedbackAnimator.SetTrigger(animatorTrigger);
            }
        }
    }
}
