/*
 * Deterministic computer opponent. After each configured delay it rolls, then plays the first
 * legal move it finds, and it accepts every doubling challenge. Actions run as coroutines on the
 * player. Each board unlock either schedules the next move or, when no dice or no legal move is
 * left, announces it is done and passes the turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zalnorel.Backgammon.AI {
    
    public class SimpleBrain : PlayerBrain {

        private float initiativeRollDelay;
        private float timeBetweenActions;
        private float timeToAnswerDoublingChallenge;
        

        /// <summary>
        /// No A/B scaling applies here; the delays are used exactly as configured.
        /// </summary>
        public override void Setup(PlayerBrainConfiguration configuration) {
            SimpleBrainConfiguration brainConfig = configuration as SimpleBrainConfiguration;
            initiativeRollDelay = brainConfig.initiativeRollDelay;
            timeBetweenActions = brainConfig.timeBetweenActions;
            timeToAnswerDoublingChallenge = brainConfig.timeToAnswerDoublingChallenge;
        }

        public override void AskForInitiative() {
            player.StartCoroutine(DelayedFunctionCall(RollInitiativeDie, initiativeRollDelay));
        }

        /// <summary>
        /// It never offers a double, so every interaction leads to a roll.
        /// </summary>
        public override void CanInteract() {
            player.StartCoroutine(DelayedFunctionCall(RollDice, timeBetweenActions));
        }
        
        protected override void StartMovingCheckers() {
            player.StartCoroutine(DelayedFunctionCall(MoveChecker, timeBetweenActions));
        }

        public override void BoardUnlocked() {
            if (player.RolledDice.Count == 0 || !board.HasValidMoves(player.Color, player.RolledDice)) {
                player.CallDoneEvent();
                EndTurn();
            } else {
                player.StartCoroutine(DelayedFunctionCall(MoveChecker, timeBetweenActions));
            }
        }

        public override void EndTurn() {
            turnManager.NextTurn();
        }

        public override void ChallengedForDouble() {
            player.StartCoroutine(DelayedFunctionCall(player.CallAcceptChallengeEvent, timeToAnswerDoublingChallenge));
        }

        protected virtual void MoveChecker() {
            List<BoardPosition> startingPositions = board.GetAvailableStartingPositions(player.Color);
            // Scans the starts in the order the board returns them and plays the first start that
            // has a reachable target, moving to that start's first target. If no start has one,
            // nothing is played.
            for (int i = 0, iC = startingPositions.Count; i < iC; i++) {
                List<ReachablePosition> reachablePositions = board.GetReachablePositionsFrom(startingPositions[i], player.Color, player.RolledDice);
                if (reachablePositions.Count > 0) {
                    player.InteractWithPoint(startingPositions[i]);
                    // A move takes two interactions: selecting the checker, then its destination.
                    player.InteractWithPoint(reachablePositions[0].position);
                    break;
                }
            }
        }

        private IEnumerator DelayedFunctionCall(System.Action function, float delay) {
            yield return new WaitForSeconds(delay);
            function();
        }

    }
}
