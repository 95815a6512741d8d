/*
 * Decides who moves first. Players roll one at a time, and each value arrives through DieRolled.
 * Once both values are in, the higher roll wins and is passed to Turn.SetFirstPlayer after
 * resultDelay. A tie clears both values and starts again with the first player.
 */
using System.Collections;
using UnityEngine;

namespace Zalnorel.Backgammon
{
    [RequireComponent(typeof(Turn))]
    public class Initiative : MonoBehaviour
    {
        [Header("Configuration")]
        public float resultDelay;
        private Turn turn;
        private int currentPlayerRollingInitiative;
        /// <summary>
        /// True only between AskForInitiative and a decided result; rolls outside that window are
        /// ignored.
        /// </summary>
        private bool rollingInitiative;
        private Player[] players = new Player[2];
        private int[] initiativeValues = new int[2];

        private void Awake()
        {
            turn = GetComponent<Turn>();
            // Uses Turn's player array, replacing the initial two-slot array.
            players = turn.players;
        }

        public void AskForInitiative()
        {
            rollingInitiative = true;
            players[currentPlayerRollingInitiative].AskForInitiative();
        }

        public void DieRolled(int value)
        {
            if (rollingInitiative == false)
                return;

            // Stores the roll, advances to the next player, then checks for a winner. If there is
            // none, the player at currentPlayerRollingInitiative is asked, which after a tie is
            // index 0 again.
            initiativeValues[currentPlayerRollingInitiative] = value;
            currentPlayerRollingInitiative++;
            int playerWithInitiativeIndex = GetPlayerIndexWithHigherInitiative();

            if (playerWithInitiativeIndex > -1)
            {
                StartCoroutine(SetFirstPlayer(playerWithInitiativeIndex));
            }
            else
            {
                players[currentPlayerRollingInitiative].AskForInitiative();
            }
        }

        /// <summary>
        /// If any player value is 0 or there is a tie, return -1
        /// </summary>
        private int GetPlayerIndexWithHigherInitiative()
        {
            // Walks the values in order: an unrolled 0 ends the check, and a value equal to the
            // best so far is a tie. Example: {5, 0} gives -1 and asks player 1. {4, 4} resets the
            // values and the index to 0, so player 0 rolls again. {3, 6} returns 1.
            int higherValue = -1;
            int playerIndexWithHigherInitiative = -1;
            for (int i = 0, l = players.Length; i < l; i++)
            {
                if (initiativeValues[i] == 0)
                {
                    return -1;
                }
                if (initiativeValues[i] == higherValue)
                {
                    initiativeValues = new int[2];
                    currentPlayerRollingInitiative = 0;
                    return -1;
                }
                if (initiativeValues[i] > higherValue)
                {
                    higherValue = initiativeValues[i];
                    playerIndexWithHigherInitiative = i;
                }
            }

            return playerIndexWithHigherInitiative;
        }

        IEnumerator SetFirstPlayer(int player)
        {
            // Cleared before the delay so that rolls during the wait cannot change the result.
            rollingInitiative = false;
            yield return new WaitForSeconds(resultDelay);
            turn.SetFirstPlayer(player,true);
        }
    }
}
