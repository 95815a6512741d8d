/*
 * Moves a checker as an undoable command and keeps the caller's moved and hit counters in step
 * with the board.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.Commands
{
	public class MoveCommand : ICommand
	{
		private Board board;
		private BoardPosition origin;
		private BoardPosition destiny;
		private Player.PlayerColor capturedPiece;
		private Player caller;
		private bool teleportMove;

		public MoveCommand(Board board, BoardPosition origin, BoardPosition destiny, Player caller, bool teleport = false)
		{
			this.board = board;
			this.origin = origin;
			this.destiny = destiny;
			this.caller = caller;
			this.teleportMove = teleport;

			// Takes the destination's occupant only when it differs from the mover's; otherwise
			// the enum's default value is kept. A hit is counted only when the value is not NONE.
			if (destiny.OccupyingPlayer != origin.OccupyingPlayer) {
				capturedPiece = destiny.OccupyingPlayer;
			}
		}

		public void Execute()
		{
			this.board.MoveChecker(origin, destiny, false, teleportMove);
			caller.MatchStatus().checkersMoved += 1;
			if (capturedPiece != Player.PlayerColor.NONE)
			{
				caller.MatchStatus().blotHit += 1;
			}
		}

		public bool Undo()
		{
			// The mover goes back first so the destination is free before the captured checker
			// returns from its owner's prison; Undo returns false.
			this.board.MoveChecker(destiny, origin, true, false);
			caller.MatchStatus().checkersMoved -= 1;
			if (capturedPiece != Player.PlayerColor.NONE)
			{
				board.MoveChecker(board.GetPrison(capturedPiece), destiny, true, false);
				caller.MatchStatus().blotHit -= 1;
			}
			return false;
		}
	}
}
