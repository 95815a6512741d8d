/*
 * Routes the player's end-turn action. On listed turns of an active guided tutorial it raises
 * onTutorialEndTurn. Otherwise it raises onStandardEndTurn, plus OnDoUndoRequiredShow when doUndo
 * is inactive. Tracked tutorial turns are also logged to analytics, whichever event ran.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using UnityEngine;
    using UnityEngine.Events;
    using Zalnorel.Backgammon.AI;

    public class TutorialEndTurnProxy : MonoBehaviour
    {
        [Header("Configuration")]
        [SerializeField]
        private UnityEvent onStandardEndTurn;

        [SerializeField]
        private UnityEvent OnDoUndoRequiredShow;

        [SerializeField]
        private int[] tutorialTurnsToHideEndTurnButtons;

        [SerializeField]
        private UnityEvent onTutorialEndTurn;

        [SerializeField]
        private int[] tutorialTurnsToTrack;

        [Header("Scene References")]
        [SerializeField]
        private Turn turnManager;

        [SerializeField]
        private GameObject doUndo;        

        public void PlayerIsDone()
        {            
            int turn = turnManager.currentTurn;
            // All three conditions must hold, so an unguided or inactive tutorial always takes the
            // standard path.
            bool isTutorialTurn = TutorialManager.activateTutorial && tutorialTurnsToHideEndTurnButtons.Contains<int>(turn) && TutorialManager.guidedTutorial;

            if (isTutorialTurn)
            {
                onTutorialEndTurn.Invoke();
            }
            else
            {
                onStandardEndTurn.Invoke();

                // The show event is raised only while the doUndo object is not itself active.
                if(!doUndo.activeSelf)
                {
                    OnDoUndoRequiredShow.Invoke();
                }
            }

            if(TutorialManager.activateTutorial && tutorialTurnsToTrack.Contains<int>(turn))
            {
                AnalyticsManager.Log_FTUE_EndTurn(turn);
            }
        }
    }
}
