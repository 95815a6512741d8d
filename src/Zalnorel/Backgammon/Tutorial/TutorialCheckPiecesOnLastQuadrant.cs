/*
 * Watches board lock changes. The first time the board unlocks on the configured player's turn
 * with all that player's checkers in the last quadrant, it fires an animator trigger and OnReady.
 * Awake fills in missing board and turn references before OnEnable subscribes to board.OnLocked.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TutorialCheckPiecesOnLastQuadrant : MonoBehaviour
    {
        [Header("Configuration")]
        public Player.PlayerColor player;
        [Header("Animator")]
        public string triggerName = "Slide";

        [Header("Scene References")]
        [Tooltip("If left blank, will search the scene for a Board object.")]
        public Board board;

        [Tooltip("If left blank, will search the scene for a Turn object.")]
        public Turn turnManager;

        public Animator animator;		

        public UnityEvent OnReady;

        private bool exhibited = false;

        void Awake()
        {
            // Missing references are found here because OnEnable, which follows Awake,
            // dereferences board.
            if (board == null)
            {
                board = FindObjectOfType<Board>();
            }

            if (turnManager == null)
            {
                turnManager = FindObjectOfType<Turn>();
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
            // Lock changes during the other player's turn are skipped.
            if (turnManager.CurrentPlayer().Color != player)
            {
                return;
            }
			
			// After one showing, later lock changes are ignored for the life of this component.
			if(exhibited){return; }
			
            /// check if is all player's checkers on last quadrant
            if (!locked && board.AreAllCheckersOnLastQuadrant(player))
            {
                exhibited = true;			
                animator.SetTrigger(triggerName);
                OnReady.Invoke();
            }				
        }
    }
}
