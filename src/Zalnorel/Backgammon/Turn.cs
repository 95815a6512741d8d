/*
 * Tracks whose turn it is among the players array and counts rounds. SetFirstPlayer or
 * SetSavedGamePlayer records the starting player and starts that player's turn; NextTurn then
 * schedules a switch to the next index after intervalBeforeTurnChange. currentTurn goes up only
 * when the turn lands on the starting player, so it counts rounds, not single turns.
 */
using UnityEngine;

namespace Zalnorel.Backgammon
{
    public class Turn : MonoBehaviour
    {
        [Header("Scene References")]
        public Player[] players;
        public System.Action<int> OnTurnEnd;
        /// <summary>
        /// -1 means no turn has started; CurrentPlayer then returns null, so no player passes its
        /// own turn check.
        /// </summary>
        private int currentPlayer = -1;

        [Header("Configurations")]
        public float intervalBeforeTurnChange = 1.5f;

        [HideInInspector]
        public int currentTurn = 0;

        public int startedPlayerIndex;

        [HideInInspector]
        public int rolledInitiatives;

        /// <summary>
        /// True only for the turn started by SetFirstPlayer or SetSavedGamePlayer with the default
        /// argument; cleared on every switch.
        /// </summary>
        public bool First { get; private set; }

        public void NextTurn()
        {
            WaitToStartNextTurn(intervalBeforeTurnChange);
        }

        public Player CurrentPlayer()
        {
            if (currentPlayer == -1)
            {
                return null;
            }
            return players[currentPlayer];
        }

        public void SetFirstPlayer(int playerIndex, bool First = true)
        {
            startedPlayerIndex = (playerIndex);
            currentPlayer = (playerIndex);
            this.First = First;

            StartPlayersTurn();
        }

        public void SetSavedGamePlayer(int playerIndex, bool First = true)
        {
            startedPlayerIndex = (playerIndex);
            currentPlayer = (playerIndex);
            this.First = First;

            StartPlayersTurn();
        }

        public void SetFirstPlayer(Player.PlayerColor color, bool First = true)
        {
            int playerIndex = 0;
            // The loop does not stop at a match, so the last player of that color wins, and index
            // 0 is used if none matches.
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].Color == color)
                {
                    playerIndex = i;
                }
            }

            SetFirstPlayer(playerIndex, First);
        }

        public void SetSavedGamePlayerTurn(Player.PlayerColor color, bool First = true)
        {
            int playerIndex = 0;
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].Color == color)
                {
                    playerIndex = i;
                }
            }

            SetSavedGamePlayer(playerIndex, First);
        }

        void SelectNextPlayer()
        {
            // Wraps around; with two players index 1 goes back to 0.
            currentPlayer = (currentPlayer + 1) % players.Length;
        }

        void WaitToStartNextTurn(float seconds)
        {
            // Each call schedules its own delayed switch, found by method name.
            Invoke("StartNextPlayerTurn", seconds);
        }

        void StartNextPlayerTurn()
        {
            First = false;
            SelectNextPlayer();
            StartPlayersTurn();

            if (OnTurnEnd != null)
            {
                // The count has already been updated for the new turn. Example with starter 0:
                // switching to player 1 in round 1 passes 0, and switching back raises currentTurn
                // to 2 and passes 1.
                OnTurnEnd(currentTurn - 1);
            }
        }

        void StartPlayersTurn()
        {
            if (startedPlayerIndex == currentPlayer)
            {
                //Tutorial Reference
                currentTurn++;
                //Tutorial End
            }

            players[currentPlayer].StartTurn();
        }
    }
}
