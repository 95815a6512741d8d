/*
 * Serializable snapshot of a backgammon game (board, turn, rolled and used dice, location, AI id,
 * doubling cube state), plus read-only queries over its board for pip counts, imprisoned and
 * delivered counts, home-quadrant checks and exposed single checkers. The constructors either
 * build a fresh starting board, load a named test setup, or capture live Board, Turn and Die
 * objects, and GameLoader turns the result into JSON. Points are indexed 0–23; as the pip and
 * quadrant loops show, white travels toward 23 with home 18–23 and black toward 0 with home 0–5.
 */
using System;
using Zalnorel.Backgammon.Persistence;

namespace Zalnorel.Backgammon.Persistence
{
    [Serializable]
    public class GameData
    {
        /// <summary>
        /// Whose turn it is: NONE in the default constructor, otherwise taken from the Turn's
        /// current player or from the test setup.
        /// </summary>
        public Player.PlayerColor currentPlayerTurn;
        /// <summary>
        /// Rolled die values as produced by Dice.GetDiceValues; stays null in the default
        /// constructor and when the four-argument constructor gets no rolled dice list.
        /// </summary>
        public int[] dice;
        public int[] usedDice;
        public BoardData board;
        public string locationId;
        /// <summary>
        /// Brain id of the AI opponent, set only by the six-argument constructor (GameLoader passes
        /// AiPlayer.GetBrainId()).
        /// </summary>
        public int lastAI;
        /// <summary>
        /// Doubling cube value, set to 1 by most constructors; GameLoader overwrites it with
        /// doublingCube.doublingCubeValue before saving.
        /// </summary>
        public int doubleDice;

        /// <summary>
        /// The doubling cube's lastPlayerBet, filled in by GameLoader.SaveGame; no constructor sets
        /// it.
        /// </summary>
        public Player.PlayerColor lastPlayerBet;

        /// <summary>
        /// Fresh game: starting board layout, no current player and no dice yet.
        /// </summary>
        public GameData()
        {
            doubleDice = 1;
            currentPlayerTurn = Player.PlayerColor.NONE;
            dice = null;
            board = BoardData.GetStartingConfiguration();
        }

        /// <summary>
        /// BoardData.GetTestConfiguration fills board, current player and dice through out
        /// parameters for the named test board, and usedDice starts as an empty array rather than
        /// null.
        /// </summary>
        public GameData(string testBoardName)
        {
            doubleDice = 1;
            usedDice = new int[0];
            BoardData.GetTestConfiguration(testBoardName, out board, out currentPlayerTurn, out dice);
        }

        public GameData(Board board, Turn turnManager, System.Collections.Generic.List<Die> rolledDice)
        {
            doubleDice = 1;
            this.board = new BoardData(board);
            currentPlayerTurn = turnManager.CurrentPlayer().Color;
            dice = Dice.GetDiceValues(rolledDice);
        }

        /// <summary>
        /// Same capture as the previous constructor plus the location; a null rolledDice list
        /// leaves dice null instead of being passed to Dice.GetDiceValues.
        /// </summary>
        public GameData(Board board, Turn turnManager, System.Collections.Generic.List<Die> rolledDice, string locationId)
        {
            doubleDice = 1;
            this.board = new BoardData(board);
            currentPlayerTurn = turnManager.CurrentPlayer().Color;
            if (rolledDice != null) dice = Dice.GetDiceValues(rolledDice);
            this.locationId = locationId;
        }

        /// <summary>
        /// Full capture used by GameLoader.SaveGame: board, turn, rolled and used dice, location
        /// and AI brain id.
        /// </summary>
        public GameData(Board board, Turn turnManager, System.Collections.Generic.List<Die> rolledDice, System.Collections.Generic.List<Die> usedDice, string locationId, int lastAi)
        {
            doubleDice = 1;
            this.board = new BoardData(board);
            currentPlayerTurn = turnManager.CurrentPlayer().Color;
            dice = Dice.GetDiceValues(rolledDice);
            this.locationId = locationId;
            this.usedDice = Dice.GetDiceValues(usedDice);
            lastAI = lastAi;
        }

        /// <summary>
        /// Builds a new BoardData from the source board and gives dice its own array via
        /// Array.Copy, so writes to the new dice array do not touch data.dice; only board, turn and
        /// dice are taken from data.
        /// </summary>
        public GameData(GameData data)
        {
            board = new BoardData(data.board);
            currentPlayerTurn = data.currentPlayerTurn;
            if (data.dice != null)
            {
                dice = new int[data.dice.Length];
                Array.Copy(data.dice, dice, data.dice.Length);
            }
        }

        /// <summary>
        /// Sums checkers times remaining distance over every point the player holds, plus 25 per
        /// imprisoned checker. Example: white with 2 checkers on point 18 and 1 imprisoned gives 25
        /// + 2*6 = 37; black with 3 on point 4 gives 3*5 = 15. Any other colour matches neither
        /// branch and gives 0.
        /// </summary>
        public int GetPipCount(Player.PlayerColor player)
        {
            int count = GetImprisionedCheckers(player) * 25;
            for (int i = 0; i < 24; i++)
            {
                if (board.colorArray[i] == player)
                {
                    if (player == Player.PlayerColor.WHITE)
                    {
                        count += board.amountArray[i] * (24 - i); // white moves towards point 23, so points count down from 24
                    }
                    else if (player == Player.PlayerColor.BLACK) {
                        count += board.amountArray[i] * (i+1);// point 0 to 23, so each point should correspond to its number
                    }
                }

            }
            return count;
        }

        /// <summary>
        /// Returns the board's imprisoned count for white or black; any other value, such as NONE,
        /// gives 0.
        /// </summary>
        public int GetImprisionedCheckers(Player.PlayerColor player)
        {
            if (player == Player.PlayerColor.WHITE)
            {
                return board.ImprisionedWhiteCheckers;
            }
            else if (player == Player.PlayerColor.BLACK)
            {
                return board.ImprisionedBlackCheckers;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Delivered count for white or black, 0 for any other value.
        /// </summary>
        public int GetDeliveredCheckers(Player.PlayerColor player)
        {
            if (player == Player.PlayerColor.WHITE)
            {
                return board.DeliveredWhiteCheckers;
            }
            else if (player == Player.PlayerColor.BLACK)
            {
                return board.DeliveredBlackCheckers;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// True when the player has nothing imprisoned and no checker outside its home quadrant:
        /// white must have none on points 0–17, black none on 6–23. Other colours skip both loops
        /// and get true.
        /// </summary>
        public bool AllPlayerCheckersOnLastQuadrant(Player.PlayerColor player)
        {
            if (GetImprisionedCheckers(player) > 0)
            {
                return false;
            }

            if (player == Player.PlayerColor.WHITE)
            {
                for (int i = 0, lastLocation = 18; i < lastLocation; i++)
                {
                    if (board.colorArray[i] == player)
                    {
                        return false;
                    }
                }
            }

            if (player == Player.PlayerColor.BLACK)
            {
                for (int i = 6; i < 24; i++)
                {
                    if (board.colorArray[i] == player)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks whether the given point holds its owner's rearmost checkers: nothing imprisoned,
        /// and no white checker on a lower-indexed point (for white) or no black checker on a
        /// higher-indexed one (for black). Example: white on points 5 and 12 gives true for 5 and
        /// false for 12.
        /// </summary>
        public bool IsPointFurthestFromHome(BoardPosition.PositionId position)
        {
            if (GetImprisionedCheckers(board.colorArray[(int)position]) > 0)
            {
                return false;
            }

            if (board.colorArray[(int)position] == Player.PlayerColor.WHITE)
            {
                for (int i = 0, lastLocation = (int)position; i < lastLocation; i++)
                {
                    if (board.colorArray[i] == board.colorArray[(int)position])
                    {
                        return false;
                    }
                }
            }

            if (board.colorArray[(int)position] == Player.PlayerColor.BLACK)
            {
                for (int i = (int)position + 1; i < 24; i++)
                {
                    if (board.colorArray[i] == board.colorArray[(int)position])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Counts home-quadrant points the player holds with two or more checkers (white 18–23,
        /// black 0–5). Example: white with 2 on 18, 3 on 20 and 1 on 22 gives 2.
        /// </summary>
        public int GetBlockedEndZoneCount(Player.PlayerColor player)
        {
            int blockedPoints = 0;

            if (player == Player.PlayerColor.WHITE)
            {
                for (int i = 18, lastHome = 23; i <= lastHome; i++)
                {
                    if (board.colorArray[i] == player && board.amountArray[i] > 1)
                    {
                        blockedPoints++;
                    }
                }
            }
            else if (player == Player.PlayerColor.BLACK)
            {
                for (int i = 0, lastHome = 5; i <= lastHome; i++)
                {
                    if (board.colorArray[i] == player && board.amountArray[i] > 1)
                    {
                        blockedPoints++;
                    }
                }
            }

            return blockedPoints;
        }

        /// <summary>
        /// Scans the home quadrant from the opponent's side (white from 23 down to 18, black from 0
        /// up to 5); a flag turns on if the opponent has a checker imprisoned or once an opponent
        /// checker is met in the scan, and then stays on, and only single own checkers seen while
        /// it is on are counted. Example: black on 22 with single white checkers on 23 and 20 gives
        /// 1, because 23 is scanned before the black checker.
        /// </summary>
        public int GetVulnerableEndPoints(Player.PlayerColor player)
        {
            int count = 0;
            bool vulnerable = false;

            if (player == Player.PlayerColor.WHITE)
            {
                if (board.ImprisionedBlackCheckers > 0)
                {
                    vulnerable = true;
                }
                for (int i = 23; i >= 18; i--)
                {
                    if (board.colorArray[i] == Player.PlayerColor.BLACK && board.amountArray[i] >= 1)
                    {
                        vulnerable = true;
                    }
                    if (vulnerable && board.colorArray[i] == player && board.amountArray[i] == 1)
                    {
                        count++;
                    }
                }
            }
            else
            {
                // Mirror case for black and any non-white value: white checkers are the threat and
                // the scan runs upward from point 0.
                if (board.ImprisionedWhiteCheckers > 0)
                {
                    vulnerable = true;
                }
                for (int i = 0; i < 6; i++)
                {
                    if (board.colorArray[i] == Player.PlayerColor.WHITE && board.amountArray[i] >= 1)
                    {
                        vulnerable = true;
                    }
                    if (vulnerable && board.colorArray[i] == player && board.amountArray[i] == 1)
                    {
                        count++;
                    }
                }
            }

            return count;

        }

        /// <summary>
        /// Runs the same scan as GetVulnerableEndPoints but only reports whether such a single
        /// checker exists, so it equals GetVulnerableEndPoints(player) &gt; 0.
        /// </summary>
        public bool IsEndPointVulnerable(Player.PlayerColor player)
        {
            bool vulnerable = false;
            bool foundVulnerablePoint = false;

            if (player == Player.PlayerColor.WHITE)
            {
                if (board.ImprisionedBlackCheckers > 0)
                {
                    vulnerable = true;
                }
                for (int i = 23; i >= 18; i--)
                {
                    if (board.colorArray[i] == Player.PlayerColor.BLACK && board.amountArray[i] >= 1)
                    {
                        vulnerable = true;
                    }
                    if (vulnerable && board.colorArray[i] == player && board.amountArray[i] == 1)
                    {
                        foundVulnerablePoint = true;
                    }
                }
            }
            else
            {
                if (board.ImprisionedWhiteCheckers > 0)
                {
                    vulnerable = true;
                }
                for (int i = 0; i < 6; i++)
                {
                    if (board.colorArray[i] == Player.PlayerColor.WHITE && board.amountArray[i] >= 1)
                    {
                        vulnerable = true;
                    }
                    if (vulnerable && board.colorArray[i] == player && board.amountArray[i] == 1)
                    {
                        foundVulnerablePoint = true;
                    }
                }
            }

            return foundVulnerablePoint;

        }
    }
}
