/*
 * Generates the legal checker moves for one player from a GameData snapshot, and builds the board
 * that results from each one. GetAvailableMoves is the entry point. It returns nothing when no
 * dice remain, allows only re-entry moves while the player has imprisoned checkers, and otherwise
 * scans every point with GetValidMovesFromPoint. Each candidate goes through the private
 * constructor, which records the mover, the endpoints, the index of the die used and whether an
 * opposing checker is hit. The constructor then computes ResultingGameState at once. GetOriginPip
 * and GetDestinyPip give the endpoints as pip counts from the mover's side.
 */
using System.Collections.Generic;
using UnityEngine;
using Zalnorel.Backgammon.Persistence;

namespace Zalnorel.Backgammon.AI {
    public class Move {
        
        public Player.PlayerColor MovingPlayer { get; private set; }
        public BoardPosition.PositionId Origin { get; private set; }
        public BoardPosition.PositionId Destiny { get; private set; }
        public bool CaptureBlot { get; private set; }
        /// <summary>
        /// Holds the position of the die within the dice array, not its face value; every caller
        /// passes its loop index here.
        /// </summary>
        public int DieUsed { get; private set; }
        public GameData PreviousGameState { get; private set; }
        public GameData ResultingGameState { get; private set; }
        public int Score { get; set; }

        /// <summary>
        /// The mover's colour is read from the origin, so the origin must hold one of the mover's
        /// checkers, or be the mover's prison slot.
        /// </summary>
        private Move(GameData game, BoardPosition.PositionId origin, BoardPosition.PositionId destiny, int dieValue) {
            this.MovingPlayer = game.board.colorArray[(int)origin];
            this.Origin = origin;
            this.Destiny = destiny;
            this.DieUsed = dieValue;
            // Any colour at the destination other than NONE or the mover's counts as a hit. The
            // generators only allow this when the destination holds at most one checker.
            if(game.board.colorArray[(int)destiny] != Player.PlayerColor.NONE && game.board.colorArray[(int)destiny] != game.board.colorArray[(int)origin]) {
                this.CaptureBlot = true;
            } else {
                this.CaptureBlot = false;
            }
            this.PreviousGameState = game;
            this.ResultingGameState = CalculateGameStateAfterMove();
        }

        public static List<Move> GetAvailableMoves(GameData game, Player.PlayerColor player) {
            List<Move> allPossibleMoves = new List<Move>();

            // Returning here matters: each move removes one die, and an empty dice array would
            // make that new array's length negative.
            if(game.dice.Length == 0) {
                return allPossibleMoves;
            }

            // While any checker is imprisoned, only re-entry moves are offered, even for dice that
            // a re-entry cannot use.
            if(game.GetImprisionedCheckers(player) > 0) {
                allPossibleMoves.AddRange(GetValidMovesFromPrison(game, player));
            } else {
                for(BoardPosition.PositionId point = BoardPosition.PositionId.Point1; point <= BoardPosition.PositionId.Point24; point++) {
                    allPossibleMoves.AddRange(GetValidMovesFromPoint(game, point, player));
                }
            }

            return allPossibleMoves;
        }

        private static List<Move> GetValidMovesFromPrison(GameData game, Player.PlayerColor player) {
            List<Move> allPossibleMoves = new List<Move>();

            if(Player.GetMovementDirection(player) == Player.PlayerMovementDirection.UP) {
                for(int i = 0, n = game.dice.Length; i < n; i++) {
                    // Entry starts from index 0 for this direction: a die of 4 enters at index 3.
                    int destiny = game.dice[i] - 1;
                    // The point is open when it holds the player's own checkers or at most one
                    // checker of any colour.
                    if(game.board.colorArray[destiny] == player || game.board.amountArray[destiny] <= 1) {
                        allPossibleMoves.Add(new Move(game, BoardData.GetPrisonPosition(player), (BoardPosition.PositionId)destiny, i));
                    }
                }
            } else {
                for(int i = 0, n = game.dice.Length; i < n; i++) {
                    // Entry starts from index 23 for this direction: a die of 4 gives 24 - 4 = 20.
                    int destiny = 24 - game.dice[i];
                    if(game.board.colorArray[destiny] == player || game.board.amountArray[destiny] <= 1) {
                        allPossibleMoves.Add(new Move(game, BoardData.GetPrisonPosition(player), (BoardPosition.PositionId)destiny, i));
                    }
                }
            }
                
            return allPossibleMoves;
        }

        private static List<Move> GetValidMovesFromPoint(GameData game, BoardPosition.PositionId point, Player.PlayerColor player) {
            List<Move> allPossibleMoves = new List<Move>();

            if(game.board.colorArray[(int)point] != player) {
                return allPossibleMoves;
            }
            
            for(int i = 0, n = game.dice.Length; i < n; i++) {
                // The direction's integer value scales the die. For example, with a step of +1,
                // index 21 and a die of 3 give 24.
                int destiny = (int)point + (int)Player.GetMovementDirection(player) * game.dice[i];

                if(destiny > -1 && destiny < 24) {
                    if(game.board.colorArray[destiny] == player || game.board.amountArray[destiny] <= 1) {
                        allPossibleMoves.Add(new Move(game, point, (BoardPosition.PositionId)destiny, i));
                    }
                } else {
                    // A destination off the board can only be used for bearing off, and only once
                    // all of the player's checkers are in the last quadrant.
                    if(game.AllPlayerCheckersOnLastQuadrant(player)) {
                        // A die that lands exactly one step past the board edge bears off.
                        if(destiny == -1 || destiny == 24) {
                            allPossibleMoves.Add(new Move(game, point, BoardData.GetHomePosition(player), i));
                        } else if(game.IsPointFurthestFromHome(point)) {
                            allPossibleMoves.Add(new Move(game, point, BoardData.GetHomePosition(player), i));
                        }
                    }
                }
            }

            return allPossibleMoves;
        }

        /// <summary>
        /// Index 0 is pip 24 for white and pip 1 for black. Other colours give 0.
        /// </summary>
        public int GetOriginPip() {
            if (MovingPlayer == Player.PlayerColor.WHITE) {
                return 24 - (int)Origin;
            } else if (MovingPlayer == Player.PlayerColor.BLACK) {
                return (int)Origin + 1;
            }
            return 0;
        }

        public int GetDestinyPip() {
            if (MovingPlayer == Player.PlayerColor.WHITE) {
                // Reaching home counts as pip 0 for the mover.
                if(Destiny == BoardPosition.PositionId.WhiteHome) {
                    return 0;
                }
                return 24 - (int)Destiny;
            } else if (MovingPlayer == Player.PlayerColor.BLACK) {
                if(Destiny == BoardPosition.PositionId.BlackHome) {
                    return 0;
                }
                return (int)Destiny + 1;
            }
            return 0;
        }

        private GameData CalculateGameStateAfterMove() {
            // Every change below is made on this new GameData built from the previous state.
            // ResultingGameState is computed from the previous state, not written back into it.
            GameData resultingGameState = new GameData(PreviousGameState);

            if(CaptureBlot) {
                // Captures must be applied before the colour at Destiny is overwritten below,
                // because the prison slot is chosen from the captured piece's colour still stored
                // there. The slot takes that colour too, as an emptied slot has none.
                resultingGameState.board.amountArray[(int)Destiny] = 0;
                resultingGameState.board.amountArray[(int)BoardData.GetPrisonPosition(resultingGameState.board.colorArray[(int)Destiny])]++;
                resultingGameState.board.colorArray[(int)BoardData.GetPrisonPosition(resultingGameState.board.colorArray[(int)Destiny])] = resultingGameState.board.colorArray[(int)Destiny];
            }

            resultingGameState.board.colorArray[(int)Destiny] = resultingGameState.board.colorArray[(int)Origin];
            resultingGameState.board.amountArray[(int)Destiny]++;
            resultingGameState.board.amountArray[(int)Origin]--;

            // An emptied point loses its colour, so a later capture test does not mistake it for
            // an occupied point.
            if(resultingGameState.board.amountArray[(int)Origin] == 0) {
                resultingGameState.board.colorArray[(int)Origin] = Player.PlayerColor.NONE;
            }

            // Removes the used die and shifts later dice down: for dice [5,2,6] with DieUsed 1,
            // the result is [5,6].
            resultingGameState.dice = new int[PreviousGameState.dice.Length - 1];

            if(resultingGameState.dice.Length > 0) {
                for(int i = 0, n = resultingGameState.dice.Length; i < n; i++) {
                    if(i >= DieUsed) {
                        resultingGameState.dice[i] = PreviousGameState.dice[i + 1];
                    } else {
                        resultingGameState.dice[i] = PreviousGameState.dice[i];
                    }
                }
            }

            return resultingGameState;
        }
    }
}
