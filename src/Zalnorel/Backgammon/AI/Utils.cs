/*
 * Counts the board indexes 0 to 23 where the given color has exactly one checker; single checkers
 * at indexes 3 and 7 give 2.
 */
using Zalnorel.Backgammon.Persistence;

namespace Zalnorel.Backgammon.AI {
    public class Utils {
        public static int GetBluntCount(BoardData board, Player.PlayerColor player) {
            int count = 0;

            for (int i = 0; i < 24; i++) {
                if (board.colorArray[i] == player && board.amountArray[i] == 1) {
                    count ++;
                }
            }
            return count;
        }
    }
}
