using System.Linq;
using System.Collections.Generic;

namespace Zalnorel.Backgammon
{
	/// <summary>
	/// One player's route, 26 entries long. Index 0 is the prison, 1–24 are the points in moving
	/// order, and 25 is the home.
	/// </summary>
	public class BoardPath
	{
		private Player.PlayerColor player;
		private List<BoardPosition> path;

		public BoardPath(Board board, Player.PlayerColor player)
		{
			this.player = player;

			int pathSize = 26;
			this.path = new List<BoardPosition>(pathSize);
			this.path.Add(board.GetPrison(player));

			// White walks Point1 to Point24 and black walks Point24 to Point1, so each path index
			// means the same progress for both colors.
			if (player == Player.PlayerColor.WHITE)
			{
				for (int i = 0; i < 24; i++)
					this.path.Add(board.GetPoint((BoardPosition.PositionId)i));
			}
			else if (player == Player.PlayerColor.BLACK)
			{
				for (int i = 23; i >= 0; i--)
					this.path.Add(board.GetPoint((BoardPosition.PositionId)i));
			}

			this.path.Add(board.GetHome(player));
		}

		public List<ReachablePosition> GetReachablePositions(BoardPosition origin, List<Die> dice)
		{
			List<ReachablePosition> result = new List<ReachablePosition>(2);

			for (int i = 0, count = dice.Count; i < count; i++)
			{
				// Find the current BoardPosition of the Checker
				int index = path.IndexOf(origin);

				// Add the Move to the dice and verify if it is over-bound
				int moveTo = index + dice[i].Value;

				// Different case for the wild die, have several options depending on the roll
				if ( dice[i].Value == 7)
                {
					// Go through each value of the wild die and add the correct one
					for ( int m = 0; m < 6; m++ )
                    {
						moveTo = index + (m+1);

						if (moveTo < path.Count)
						{
							BoardPosition pointCase = path[moveTo];

							// Check movement availability
							if (IsMovementAllowed(origin, pointCase, m + 1))
							{
								result.Add(new ReachablePosition(pointCase, dice[i]));
							}
						}
						else if (Distance(origin, path[path.Count - 1]) < m + 1)
						{

							// case if the position is a home
							BoardPosition pointCase = path[path.Count - 1];

							// Check movement availability
							if (IsMovementAllowed(origin, pointCase, m + 1))
							{
								result.Add(new ReachablePosition(pointCase, dice[i]));
							}

						}
					}
                }
				// All other cases in Backgammon
                else
                {
					if (moveTo < path.Count)
					{
						BoardPosition pointCase = path[moveTo];

						// Check movement availability
						if (IsMovementAllowed(origin, pointCase, dice[i]))
						{
							result.Add(new ReachablePosition(pointCase, dice[i]));
						}
					}
					else if (Distance(origin, path[path.Count - 1]) < dice[i].Value)
					{

						// case if the position is a home
						BoardPosition pointCase = path[path.Count - 1];

						// Check movement availability
						if (IsMovementAllowed(origin, pointCase, dice[i]))
						{
							result.Add(new ReachablePosition(pointCase, dice[i]));
						}

					}
				}
			}
			
			return result;
		}

		// Sum all the pip values of the intire baord and return the result.
		public int CalculatePipCount()
		{
			int pipCount = 0;

			for (int i = 0, count = path.Count; i < count; i++)
			{
				if (path[i].OccupyingPlayer == player)
				{
					// A checker's pips are 25 minus its index: 25 on the bar, 24 on white's
					// Point1, 0 in home.
					pipCount += path[i].OccupyingCheckersAmount * (count - 1 - i);
				}
			}

			return pipCount;
		}

		// Check if all the checkers are on the last quadrant of the board.
		public bool AllPlayerCheckersAtHomeQuadrant()
		{
			// A checker on the bar fails the test at once.
			if (this.path[0].OccupyingCheckersAmount > 0)
				return false;

			// 3 * 26 / 4 is 19 in integer division, so indices 19–25 cover the last six points
			// plus home. Home always reports its owner, so borne-off checkers count toward the 15.
			int count = 0, lastQuadrant = (3 * path.Count / 4);
			for (int i = lastQuadrant, sCount = path.Count; i < sCount; i++)
			{
				if (path[i].OccupyingPlayer == player)
				{
					count += path[i].OccupyingCheckersAmount;
				}
			}

			return count == 15;
		}

		public int GetFurthestDistanceToBearOff()
        {

			for (int i = 0, count = path.Count; i < count; i++)
			{

				//Check for the first index that has a checker of the players color

				if (path[i].OccupyingPlayer == player && path[i].OccupyingCheckersAmount > 0)
				{
					// This returns 25 minus the index, so a checker on the bar gives 25. It
					// returns 0 when nothing of this color is found.
					return (count - i)-1 ;
				}
			}

			return 0;
		}

		private bool IsMovementAllowed(BoardPosition from, BoardPosition to, Die die)
		{
			if(to is Point)
            {
				// A point is allowed when it is the player's own stack, or when it holds at most
				// one checker: empty, or a single one that gets hit.
				if (to.OccupyingPlayer == player || to.OccupyingCheckersAmount <= 1)
					return true;
			}
            else if (to is Home)
            {
				if (!AllPlayerCheckersAtHomeQuadrant())
					return false;

				int distance = Distance(from, to);

				if (distance == die.Value)
					return true;
				else if (distance < die.Value)
					return IsPositionFurthestFromHome(from);
			}

			return false;
		}

		private bool IsMovementAllowed(BoardPosition from, BoardPosition to, int dieValue)
		{
			if (to is Point)
			{
				if (to.OccupyingPlayer == player || to.OccupyingCheckersAmount <= 1)
					return true;
			}
			else if (to is Home)
			{
				if (!AllPlayerCheckersAtHomeQuadrant())
					return false;

				int distance = Distance(from, to);

				if (distance == dieValue)
					return true;
				else if (distance < dieValue)
					return IsPositionFurthestFromHome(from);
			}

			return false;
		}

		private bool IsPositionFurthestFromHome(BoardPosition position)
		{
			int pIndex = path.IndexOf(position);

			// Any own checker on an earlier index, the bar included, blocks bearing off with a
			// larger die.
			for (int i = 0; i < pIndex; i++)
			{
				if (path[i].OccupyingPlayer == player && path[i].OccupyingCheckersAmount > 0)
					return false;
			}

			return true;
		}

		private int Distance(BoardPosition positionA, BoardPosition positionB)	{ return UnityEngine.Mathf.Abs(path.IndexOf(positionA) - path.IndexOf(positionB));	}
	}
}
