/*
 * Computer opponent that plays random legal moves after configured delays. Setup copies its timing
 * from the configuration, scaled by the A/B multiplier set for the cohort, along with
 * probabilities for doubling and for accepting doubles. Each action is scheduled as a coroutine on
 * the player, so play advances through callbacks: a roll leads to a move, and each board unlock
 * leads to another move or ends the turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zalnorel.Backgammon.AI {

    public class RandomicEnemyBrain : PlayerBrain {

        private float initiativeRollDelay;
        private float timeBetweenActions;
        private float timeBetweenMovesAndRolls;
        private float timeToAnswerDoublingChallenge;

        private float percentageToDouble;
        private float percentageToAcceptDouble;
        

        public override void Setup(PlayerBrainConfiguration configuration) {
            RandomicEnemyBrainConfiguration brainConfig = configuration as RandomicEnemyBrainConfiguration;
            ABTimeConfig timeABConfig;

            // Cohort 0 uses set A and any other value uses set B. Moves and rolls are scaled by
            // one multiplier and other actions by another; for example, timeBetweenActions 1.5
            // with allElse 2 gives 3 seconds.
            if (SimpleABTestManager.GetSpeedLevelTestCohord() == 0) {
                timeABConfig = brainConfig.testA_TimeMultiplier;
            }
            else {
                timeABConfig = brainConfig.testB_TimeMultiplier;
            }

            timeBetweenMovesAndRolls = brainConfig.timeBetweenMovesAndRolls * timeABConfig.rollAndCheckerMove;
            timeBetweenActions = brainConfig.timeBetweenActions * timeABConfig.allElse;
            timeToAnswerDoublingChallenge = brainConfig.timeToAnswerDoublingChallenge * timeABConfig.allElse;
            // The initiative delay and the probabilities are copied unscaled.
            initiativeRollDelay = brainConfig.initiativeRollDelay;
            percentageToDouble = brainConfig.percentageToDouble;
            percentageToAcceptDouble = brainConfig.percentageToAcceptDouble;

        }

        public override void AskForInitiative() {
            player.StartCoroutine(DelayedFunctionCall(RollInitiativeDie, initiativeRollDelay));
        }

        public override void BoardUnlocked() {
            // With no dice left or no legal move, it announces it is done and passes the turn at
            // once, without any delay.
            if (player.RolledDice.Count == 0 || !board.HasValidMoves(player.Color, player.RolledDice)) {
                player.CallDoneEvent();
                EndTurn();
            } else {
                player.StartCoroutine(DelayedFunctionCall(MoveChecker, timeBetweenActions));
            }
        }

        public override void CanInteract() {
            // Offering a double replaces rolling for this interaction.
            if (DecideDoubleRequest()) {
                player.doublingCube.RequestDoubleCube(player.Color);
            }
            else {
                player.StartCoroutine(DelayedFunctionCall(RollDice, timeBetweenMovesAndRolls));
            }
        }

        public override void EndTurn() {
            turnManager.NextTurn();
        }

        public override void ChallengedForDouble() {
            player.StartCoroutine(DelayedFunctionCall(AnswerDoublingChallenge, timeToAnswerDoublingChallenge));
        }

        private void AnswerDoublingChallenge() {
            // Random.value lies between 0 and 1, so a percentageToAcceptDouble of 0.3 accepts
            // about 30 percent of challenges.
            if (Random.value < percentageToAcceptDouble) {
                player.CallAcceptChallengeEvent();
            }
            else {
                player.CallRejectChallengeEvent();
            }
        }

        protected override void StartMovingCheckers() {
            player.StartCoroutine(DelayedFunctionCall(MoveChecker, timeBetweenMovesAndRolls));
        }

        private IEnumerator DelayedFunctionCall(System.Action function, float delay) {
            yield return new WaitForSeconds(delay);
            function();
        }

        protected virtual void MoveChecker() {
            // Picks a random starting position and, if that start has no reachable target, removes
            // it and draws again until one does. The move is then two interactions: selecting the
            // start, then a random reachable target.
            List<BoardPosition> startingPositions = board.GetAvailableStartingPositions(player.Color);
            // The integer Random.Range excludes its upper bound, so the index stays within the
            // list.
            int startingPosIndex = Random.Range(0, startingPositions.Count);
            List<ReachablePosition> reachablePositions = board.GetReachablePositionsFrom(startingPositions[startingPosIndex], player.Color, player.RolledDice);

            while (reachablePositions.Count == 0) {
                startingPositions.RemoveAt(startingPosIndex);
                startingPosIndex = Random.Range(0, startingPositions.Count);
                reachablePositions = board.GetReachablePositionsFrom(startingPositions[startingPosIndex], player.Color, player.RolledDice);
            }

            player.InteractWithPoint(startingPositions[startingPosIndex]);
            player.InteractWithPoint(reachablePositions[Random.Range(0, reachablePositions.Count)].position);
        }

        protected virtual bool DecideDoubleRequest() {
            // No double is offered when the cube is unavailable to this color, whatever the
            // probability.
            if (!player.doublingCube.CheckIfDoubleAvailable(player.Color)) {
                return false;
            }

            return Random.value < percentageToDouble;
        }
    }

}
