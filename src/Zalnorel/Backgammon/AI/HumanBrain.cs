/*
 * Brain for a locally controlled player. Most callbacks just forward to player events or toggle
 * input, so the UI drives play. After the board unlocks, it ends the turn when no dice remain.
 * When dice remain but no move is valid, it fires an out-of-moves event and then ends the turn one
 * second later through a coroutine.
 */
using System.Collections;
using UnityEngine;
using System;

namespace Zalnorel.Backgammon.AI {

    public class HumanBrain : PlayerBrain {

        /// <summary>
        /// Human play needs no configured values.
        /// </summary>
        public override void Setup(PlayerBrainConfiguration configuration) {}

        public override void AskForInitiative() {
            player.CallRollInitiativeEvent();
        }

        public override void CanInteract() {
            player.CallCanInteractEvent();
        }

        protected override void StartMovingCheckers() {
            player.EnableInput();
        }

        public override void BoardUnlocked() {
            // A count of zero means no rolled dice are left to use.
            if (player.RolledDice.Count == 0) {
                player.CallDoneEvent();
            } else if (!board.HasValidMoves(player.Color, player.RolledDice)) {
                player.CallOutOfMovesEventNotFinishTurn();
                player.StartCoroutine(DelayedFunctionCall(CallDone, 1f));
            } else {
                player.EnableInput();
            }
        }

        public override void EndTurn() {
            turnManager.NextTurn();
            player.DisableInput();
        }

        public override void ChallengedForDouble() {
            player.CallChallengedEvent();
        }

        public override void ChallengeAcceptedByOpponent() {}
        
        private void CallDone() {
            player.CallDoneEvent();
        }
        
        private IEnumerator DelayedFunctionCall(Action function, float delay) {
            yield return new WaitForSeconds(delay);
            function();
        }

    }
}
