/*
 * Lets a tutorial button act on the board for a chosen player. OnClick has that player interact
 * with the configured point, while OnClickDelayed does this only once and later sets a tutorial
 * animator trigger. Awake resolves the board and the Player whose color matches.
 */
namespace Zalnorel.Backgammon.Tutorial
{    
    using System.Collections;
    using UnityEngine;
    using Zalnorel.Backgammon.AI;    

    public class TutorialUserInteractButton : MonoBehaviour
    {
        [Header("Configuration")]
        public Player.PlayerColor player;

        public BoardPosition.PositionId click;

        [Tooltip("If left blank, will search the scene for a Board object.")]
        public Board board;

        [Tooltip("Used only for delayed animator calls")]
        [SerializeField]
        private Animator tutorialAnimator;
        [SerializeField]
        private string tutorialTrigger;

        private Player playerObj;

        private bool clicked = false;

        void Awake()
        {
            if (board == null)
            {
                board = FindObjectOfType<Board>();
            }

            Turn t = FindObjectOfType<Turn>();
            // If several players share the color, the last one wins. If none matches, playerObj
            // stays null.
            for (int i = 0, l = t.players.Length; i < l; ++i)
            {
                if (t.players[i].Color == player)
                {
                    playerObj = t.players[i];
                }
            }
        }

        public void OnClick()
        {
            playerObj.InteractWithPoint(board.GetPoint(click));
        }

        public void OnClickDelayed(float seconds)
        {
            // Only the first delayed click acts, while OnClick itself has no such guard.
            if(clicked)
            {
                return;
            }

            clicked = true;
            OnClick();

            StartCoroutine(TriggerDelay(seconds));
        }

        IEnumerator TriggerDelay(float _seconds)
        {
            yield return new WaitForSeconds(_seconds);

            TutorialSetTrigger();
        }

        void TutorialSetTrigger()
        {
            // The trigger is optional, and with no animator assigned nothing happens.
            if (tutorialAnimator != null)
                tutorialAnimator.SetTrigger(tutorialTrigger);
        }
    }
}
