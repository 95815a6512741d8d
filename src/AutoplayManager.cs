/*
 * Offers and toggles automatic play for the white player. Once the board reports every white
 * checker in the last quadrant and no captures left, an event announces that autoplay can start.
 * Activating swaps white's brain to the target configuration and starts its turn. Stopping is
 * deferred: a request only sets a flag, and a later check applies it by restoring the human brain.
 */
using Zalnorel.Backgammon.AI;
using UnityEngine;
using UnityEngine.Events;
using Zalnorel.Backgammon.Tutorial;

public class AutoplayManager : MonoBehaviour {

    [Header("Configs")]
    [SerializeField] private bool disabled;

    [Header("References")]
    [SerializeField] private Zalnorel.Backgammon.Board board;
    [SerializeField] private Zalnorel.Backgammon.Player whitePlayer;
    [SerializeField] private PlayerBrainConfiguration humanBrain;
    [SerializeField] private PlayerBrainConfiguration targetBrain;

    [Header("Events")]
    [SerializeField] private UnityEvent OnAutoplayAvailable;

    private bool stopRequested;

    public void CheckAutoplayAvailable() {
        if (disabled || TutorialManager.activateTutorial) return;

        if (
            board.AreAllCheckersOnLastQuadrant(Zalnorel.Backgammon.Player.PlayerColor.WHITE) && 
            board.CheckIfNoMoreCaptures() 
        ) {
            OnAutoplayAvailable.Invoke();
        }
    }

    public void CheckStopRequest() {
        // The flag is cleared even when autoplay was already off, so one request causes at most
        // one switch back.
        if (stopRequested) {
            DeactivateAutoplay();
            stopRequested = false;
        }
    }

    public void RequestStopAutoplay() {
        stopRequested = true;
    }

    public void ActivateAutoplay() {
        // This guard keeps a second activation from restarting white's turn.
        if (whitePlayer.GetAutoplay()) 
            return;

        whitePlayer.SetAutoplay(true);
        whitePlayer.SetupBrain(targetBrain);
        whitePlayer.StartTurn();
    }

    private void DeactivateAutoplay() {
        if (!whitePlayer.GetAutoplay())
            return;

        whitePlayer.SetAutoplay(false);
        whitePlayer.SetupBrain(humanBrain);
    }

}
