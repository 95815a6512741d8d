/*
 * Listens to board lock changes while enabled, and each time the board unlocks, fires the animator
 * trigger and OnMovementOver.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TutorialWaitMovementOver : MonoBehaviour
    {
        [Header("Animator")]
        public string triggerName = "Slide";

        [Header("Scene References")]
        [Tooltip("If left blank, will search the scene for a Board object.")]
        public Board board;

        public Animator animator;

        public UnityEvent OnMovementOver;

        void Awake()
        {
            // A missing board is found in the scene before OnEnable subscribes to it.
            if (board == null)
            {
                board = FindObjectOfType<Board>();
            }
        }

        void OnEnable()
        {
            board.OnLocked.AddListener(OnBoardLocked);
        }

        void OnDisable()
        {
            board.OnLocked.RemoveListener(OnBoardLocked);
        }

        private void OnBoardLocked(bool locked)
        {
            // Only unlocking counts. Lock events carrying true are ignored, and every unlock
            // triggers again.
            if(!locked)
            {
                animator.SetTrigger(triggerName);
                OnMovementOver.Invoke();
            }
        }

    }

}
