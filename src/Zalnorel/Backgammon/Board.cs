using System.Collections.Generic;
using UnityEngine;
using Zalnorel.Backgammon.Persistence;
using System.Collections;
using UnityEngine.Events;
using Zalnorel.Backgammon.Tutorial;
using System;

namespace Zalnorel.Backgammon
{
	/// <summary>
	/// Owns every position on the board, keyed by PositionId, and runs checker moves. A move locks
	/// the board until every moving checker has landed.
	/// </summary>
	public class Board : MonoBehaviour
	{
		#region Variables
		public bool usedWildDice { get; set; }

		[Header("Configuration")]
		public LockEvent OnLocked;

		// Local
		[SerializeField] private Checker checkerPrefab;
		[SerializeField] UnityEvent OnMovingCheckersStart;
		[SerializeField] UnityEvent OnMovingCheckersEnd;

		[Header("Components")]
		[SerializeField] Prison whitePrison;
		[SerializeField] Prison blackPrison;
		[SerializeField] Home whiteHome;
		[SerializeField] Home blackHome;
		[SerializeField] Player whitePlayer;
		[SerializeField] Player blackPlayer;

		#region Private
		private Dictionary<BoardPosition.PositionId, BoardPosition> boardPositions;

		private BoardPath whitePath, blackPath;
		private Dictionary<Checker, BoardPosition> movingCheckers;

		private bool locked;

		private List<Checker> highlightedCheckers;
		#endregion

		/// <summary>
		/// OnLocked fires only when the value actually changes. Setting the same value twice raises
		/// no event.
		/// </summary>
		public bool Locked
		{
			get { return locked; }
			private set
			{
				if (locked != value)
				{
					locked = value;
					OnLocked.Invoke(locked);
				}
			}
		}

		private Dictionary<Checker, BoardPosition> MovingCheckers
		{
			get
			{
				if (movingCheckers == null)
					movingCheckers = new Dictionary<Checker, BoardPosition>();
				return movingCheckers;
			}
		}

		private float matchStartTime;
		#endregion

		#region Events
		public System.EventHandler<OnCaputuredEventArgs> onCaptured;
		#endregion

		#region Board Initialization
		/// <summary>
		/// Called when a game is loaded to initialize the board with the correct positions of the checkers.
		/// </summary>
		public void StartGame(GameData game)
		{
			// Each child BoardPosition must have a distinct Id, because Dictionary.Add throws on a
			// duplicate key.
			boardPositions = new Dictionary<BoardPosition.PositionId, BoardPosition>();

			BoardPosition[] positions = GetComponentsInChildren<BoardPosition>();

			for (int i = 0; i < positions.Length; i++)
				boardPositions.Add(positions[i].Id, positions[i]);

			// BoardPath reads prisons, points and homes through GetPrison, GetPoint and GetHome.
			// It must therefore be built after boardPositions is filled.
			whitePath = new BoardPath(this, Player.PlayerColor.WHITE);
			blackPath = new BoardPath(this, Player.PlayerColor.BLACK);

			// Spawning runs as a coroutine, so matchStartTime is taken before any checker appears.
			StartCoroutine(SpawnCheckers(game.board));

			matchStartTime = GetTimeFromStartup();
		}
		#endregion


		#region Board Interactions
		/// <summary>
		/// Spawns the checkers based on the received data.
		/// </summary>
		public IEnumerator SpawnCheckers(BoardData data)
		{
			// All white stacks are spawned first, then there is a 0.5 s pause, then all black
			// stacks.
			foreach (KeyValuePair<BoardPosition.PositionId, BoardPosition> kvp in boardPositions)
			{
				// The PositionId value indexes the data arrays, so they need an entry for every Id
				// present among the children.
				int index = (int)kvp.Key;

				if (data.amountArray[index] > 0 && data.colorArray[index] == Player.PlayerColor.WHITE)
				{
					kvp.Value.SpawnCheckers(data.colorArray[index], data.amountArray[index], checkerPrefab);
					// The wait is 0.03 s per checker, so a stack of 5 waits 0.15 s.
					yield return new WaitForSeconds(data.amountArray[index] * 0.03f);
				}
			}

			yield return new WaitForSeconds(0.5f);

			foreach (KeyValuePair<BoardPosition.PositionId, BoardPosition> kvp in boardPositions)
			{
				int index = (int)kvp.Key;

				if (data.amountArray[index] > 0 && data.colorArray[index] == Player.PlayerColor.BLACK)
				{
					kvp.Value.SpawnCheckers(data.colorArray[index], data.amountArray[index], checkerPrefab);
					yield return new WaitForSeconds(data.amountArray[index] * 0.03f);
				}
			}
		}


		/// <summary>
		/// Finds and highlights all board spots reachable from a starting position based on a roll of two dice.
		/// </summary>
		public void HighlightPossiblePositions( BoardPosition Position, Player.PlayerColor color, List<Die> dice )
		{
			HighlightReachablePositions(Position, color, dice);
		}

		/// <summary>
		/// Disable all the board position highlights.
		/// </summary>
		public void HidePossiblePoints()
		{
			foreach (KeyValuePair<BoardPosition.PositionId, BoardPosition> kvp in boardPositions)
				kvp.Value.EnableHighlight(false);
		}

		public List<ReachablePosition> GetReachablePositionsFrom(BoardPosition origin, Player.PlayerColor player, List<Die> dice)
        {
			// The lock check only logs. The query still runs and returns its result.
			if(Locked)
            {
				UnityEngine.Debug.LogError("Avoid interacting with the board while the board is locked!");
            }
			return GetPath(player).GetReachablePositions(origin, dice);
        }

		/// <summary>
		/// Finds if a specific position on the board can receive a certain player's checker.
		/// </summary>
		public bool IsPointAvailable(BoardPosition position, Player.PlayerColor color)
        {
			if (Locked)
			{
				UnityEngine.Debug.LogError("Avoid interacting with the board while the board is locked!");
			}
			return position.IsAvailable(color);
		}

			/// <summary>
			/// Moves a checker from one position to another.
			/// </summary>
		public bool MoveChecker(BoardPosition from, BoardPosition to, bool ignoreLock = false, bool teleport = false)
		{
			// ignoreLock lets ExecuteCapture send the hit checker to the bar while the attacking
			// move still holds the lock.
			if (Locked && !ignoreLock)
			{
				Debug.LogError("Trying to move a checker while the board is locked");
				return false;
			}

			// The checker leaves its origin at once. It joins the target only in
			// CheckerMovementOver, after its animation ends.
			Checker checker = from.RemoveChecker();

			foreach (KeyValuePair<BoardPosition.PositionId, BoardPosition> kvp in boardPositions)
			{
				BoardPosition point = kvp.Value;

				if (point.Id != BoardPosition.PositionId.BlackHome && 
					point.Id != BoardPosition.PositionId.BlackPrison && 
					point.Id != BoardPosition.PositionId.WhiteHome && 
					point.Id != BoardPosition.PositionId.WhitePrison &&
					point.NumOfCheckers < 2 &&
					point != from)
				{
					break;
				}
			}

			if (from.Id == BoardPosition.PositionId.WhitePrison)
			{
				AnalyticsManager.Log_GD_LocationGoal_Revival();
			}

			checker.Select();
			// A checker can be keyed only once. Moving the same checker again before it lands
			// makes Dictionary.Add throw.
			MovingCheckers.Add(checker, to);
			Locked = true;

			// The slot is asked for before the checker is added, so it is the target's next free
			// slot.
			checker.MoveTo(to.GetNewCheckerPosition(checker.player), CheckerReachedTarget, teleport);
			OnMovingCheckersStart.Invoke();
			return true;
		}
		#endregion

		#region AI
		/// <summary>
		/// Return a list of all available checkers from the desired player.
		/// </summary>
		/// <returns></returns>
		public List<BoardPosition> GetAvailableStartingPositions(Player.PlayerColor player)
		{
			if (Locked)
			{
				UnityEngine.Debug.LogError("Avoid interacting with the board while the board is locked!");
			}
			List<BoardPosition> startingPositions = new List<BoardPosition>();
			//Check if player has checkers on its prison.
			if (GetPrison(player).OccupyingCheckersAmount > 0)
			{
				startingPositions.Add(GetPrison(player));
				return startingPositions;
			}

			foreach (KeyValuePair<BoardPosition.PositionId, BoardPosition> kvp in boardPositions)
			{
				BoardPosition position = kvp.Value;

				if (position.OccupyingPlayer == player && position.OccupyingCheckersAmount > 0)
				{
					startingPositions.Add(position);
				}
			}
			return startingPositions;
		}

		/// <summary>
		/// Checks if the player has any valid moves based on a roll of two dice.
		/// </summary>
		public bool HasValidMoves(Player.PlayerColor player, List<Die> dice)
        {
			try
            {
				bool valid = false;

				if (highlightedCheckers == null)
					highlightedCheckers = new List<Checker>();

				List<BoardPosition> startPositon = GetAvailableStartingPositions(player);

				for (int i = 0, count = startPositon.Count; i < count; i++)
				{
					if (GetReachablePositionsFrom(startPositon[i], player, dice).Count > 0)
					{
						// Only white checkers get the can-move highlight; black moves are only
						// counted. Highlights build up until HideCheckersHighlights runs, which
						// happens when each move ends.
						if (player == Player.PlayerColor.WHITE)
						{
							if (startPositon[i].PickFirstChecker() != null)
							{
								startPositon[i].PickFirstChecker().EnableCanMoveHighlight(true);
								highlightedCheckers.Add(startPositon[i].PickFirstChecker());
							}
						}

						valid = true;
					}
				}

				return valid;
			}
            catch ( Exception e)
            {
				// Any exception is logged and reported as no valid moves, not rethrown.
				UnityEngine.Debug.LogError("Has Valid Moves Error - Message: " + e.Message + " Stack: " + e.StackTrace + " Full: " + e.ToString());

				return false;
            }
		}

		/// <summary>
		/// Return an array of all the BoardPositions on the baord.
		/// </summary>
		public BoardPosition[] GetBoardPositions()
        {
			BoardPosition[] positions = new BoardPosition[boardPositions.Count];
			boardPositions.Values.CopyTo(positions, 0);

			return positions;
		}

		/// <summary>
		/// Returns if it's possible to move a checker from one position to another based on both dice values.
		/// </summary>
		public bool CanGo(BoardPosition from, BoardPosition to, List<Die> dice, out Die usedDie)
		{
			if (Locked)
			{
				UnityEngine.Debug.LogError("Avoid interacting with the board while the board is locked!");
			}
			usedDie = null;
			List<ReachablePosition> reachablePositions = GetReachablePositionsFrom(from, from.OccupyingPlayer, dice);

			for (int i = 0, count = reachablePositions.Count; i < count; i++)
			{
				if (to == reachablePositions[i].position)
				{
					// The first matching entry decides the die. The same position can be listed
					// once per die, or once per wild value.
					usedDie = reachablePositions[i].die;
					return IsPointAvailable(to, from.OccupyingPlayer);
				}
			}

			return false;
		}

		/// <summary>
		/// Return the player's prison.
		/// </summary>
		public Prison GetPrison(Player.PlayerColor player)
		{
			if (player == Player.PlayerColor.WHITE)
				return whitePrison;

			if (player == Player.PlayerColor.BLACK)
				return blackPrison;

			return null;
		}

		public bool CheckBackgammonCondition(Player.PlayerColor winner)
        {
			// This is a backgammon when the loser has borne off no checker and still has one on the
			// bar, or on a point of the winner's home board. That is Point19–24 when white wins and
			// Point1–6 when black wins.
			if (winner == Player.PlayerColor.WHITE)
            {
				if (GetHome(Player.PlayerColor.BLACK).OccupyingCheckersAmount > 0)
				{
					return false;
				}
				else if (GetPrison(Player.PlayerColor.BLACK).OccupyingCheckersAmount > 0)
				{
					return true;
				}
				else if(boardPositions[BoardPosition.PositionId.Point19].OccupyingPlayer == Player.PlayerColor.BLACK ||
					boardPositions[BoardPosition.PositionId.Point20].OccupyingPlayer == Player.PlayerColor.BLACK ||
					boardPositions[BoardPosition.PositionId.Point21].OccupyingPlayer == Player.PlayerColor.BLACK ||
					boardPositions[BoardPosition.PositionId.Point22].OccupyingPlayer == Player.PlayerColor.BLACK ||
					boardPositions[BoardPosition.PositionId.Point23].OccupyingPlayer == Player.PlayerColor.BLACK ||
					boardPositions[BoardPosition.PositionId.Point24].OccupyingPlayer == Player.PlayerColor.BLACK)
                {
					return true;
                }

				return false;
            }
            else if (winner == Player.PlayerColor.BLACK)
            {
				if (GetHome(Player.PlayerColor.WHITE).OccupyingCheckersAmount > 0)
				{
					return false;
				}
				else if (GetPrison(Player.PlayerColor.WHITE).OccupyingCheckersAmount > 0)
				{
					return true;
				}
				else if (boardPositions[BoardPosition.PositionId.Point1].OccupyingPlayer == Player.PlayerColor.WHITE ||
					boardPositions[BoardPosition.PositionId.Point2].OccupyingPlayer == Player.PlayerColor.WHITE ||
					boardPositions[BoardPosition.PositionId.Point3].OccupyingPlayer == Player.PlayerColor.WHITE ||
					boardPositions[BoardPosition.PositionId.Point4].OccupyingPlayer == Player.PlayerColor.WHITE ||
					boardPositions[BoardPosition.PositionId.Point5].OccupyingPlayer == Player.PlayerColor.WHITE ||
					boardPositions[BoardPosition.PositionId.Point6].OccupyingPlayer == Player.PlayerColor.WHITE)
				{
					return true;
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// Return the player's home.
		/// </summary>
		public Home GetHome(Player.PlayerColor player)
		{
			if (player == Player.PlayerColor.WHITE)
				return whiteHome;

			if (player == Player.PlayerColor.BLACK)
				return blackHome;

			return null;
		}

		/// <summary>
		/// Return a specific point on the board.
		/// </summary>
		public BoardPosition GetPoint(BoardPosition.PositionId pointId)	{ return boardPositions[pointId];	}

		/// <summary>
		/// Find how many pips are left for a certain player to move all it's checkers.
		/// </summary>
		public int GetPipCount(Player.PlayerColor player)
		{
			if (Locked)
			{
				UnityEngine.Debug.LogError("Avoid interacting with the board while the board is locked!");
			}
			return GetPath(player).CalculatePipCount();
		}

		/// <summary>
		/// Return the difference between both players pip counts.
		/// </summary>
		public int GetPipMargin()
		{
			// A positive value means white has more pips to go, e.g. 167 − 150 = 17.
			return GetPath(Player.PlayerColor.WHITE).CalculatePipCount() - GetPath(Player.PlayerColor.BLACK).CalculatePipCount();
		}
		/// <summary>
		/// Return the ratio between both players pip counts.
		/// </summary>
		public float GetPipPercentageDiff()
		{
			float whitePips = GetPath(Player.PlayerColor.WHITE).CalculatePipCount();
			float blackPips = GetPath(Player.PlayerColor.BLACK).CalculatePipCount();

			// A value above 1 means black has more pips left, e.g. 150 / 120 = 1.25.
			return (blackPips / whitePips);
		}

		/// <summary>
		/// Check if all the player's checkers are on its inner quadrant.
		/// </summary>
		public bool AreAllCheckersOnLastQuadrant(Player.PlayerColor player)										{ return GetPath(player).AllPlayerCheckersAtHomeQuadrant();			}

		public int GetFurthestCheckerDistanceToBearOff(Player.PlayerColor player)
        {
			return GetPath(player).GetFurthestDistanceToBearOff();
        }

		public void HideCheckersHighlights()
        {
			if(highlightedCheckers != null && highlightedCheckers.Count > 0)
            {
				foreach (Checker c in highlightedCheckers)
				{
					c.EnableCanMoveHighlight(false);
				}

				highlightedCheckers.Clear();
			}
        }
        #endregion

        #region Board Events
        // Highlights Points
        private void HighlightReachablePositions(BoardPosition position, Player.PlayerColor player, List<Die> dice, bool high = true)
		{
			List<ReachablePosition> reachablePositions = GetReachablePositionsFrom(position, player, dice);

			for (int i = 0, count = reachablePositions.Count; i < count; i++)
				reachablePositions[i].position.EnableHighlight(true);
		}

		#region Captures
		// This method handles a checker's arrival to its target.
		private void CheckerReachedTarget(Checker checker)
		{
			BoardPosition target = MovingCheckers[checker];

			// Check if target has enemy checker on it.
			if ( target.OccupyingPlayer != checker.player && target.OccupyingCheckersAmount == 1)
			{
				checker.Deselect();
				checker.CaptureEnemy(ExecuteCapture);
			}
			else
				CheckerMovementOver(checker);
		}
		
		// The action after handling caputre animation and stepping back.
		private void ExecuteCapture(Checker checker)
		{
			BoardPosition target = MovingCheckers[checker];

			// Move the captured checker to the bar.
			Checker enemy = target.PickFirstChecker();
			enemy.Select();
			// The enemy is registered as moving before the attacker's move finishes, so
			// MovingCheckers never empties in between. The board stays locked until the hit
			// checker reaches the bar. The prison color is read while the target still holds only
			// the enemy.
			MoveChecker(target, GetPrison(target.OccupyingPlayer), true);

			// let the checker position after moving.
			CheckerMovementOver(checker, false);

			// Call Captured Event
			if(onCaptured != null)
            {
				onCaptured(this, new OnCaputuredEventArgs(checker.player));
            }

			if (checker.player == Player.PlayerColor.WHITE)
			{
				AnalyticsManager.Log_GD_Location_CheckerHit();
			}
		}

		private void CheckerMovementOver(Checker checker, bool deselect = true)
		{
			// Put the checker on the checker position.
			MovingCheckers[checker].AddChecker(checker);
			MovingCheckers.Remove(checker);
            HideCheckersHighlights();

            if (deselect)
				checker.Deselect();

			// If done case, then unlock the board.
			if (MovingCheckers.Count == 0)
			{
				Locked = false;
				OnMovingCheckersEnd.Invoke();
			}
		}

		#region Helpers
		public bool HasMovingCheckers()
        {
			if (MovingCheckers.Count > 0)
				return true;
			else
				return false;
        }

		private BoardPath GetPath(Player.PlayerColor player)
		{
			if (player == Player.PlayerColor.WHITE)
				return whitePath;
			
			if (player == Player.PlayerColor.BLACK)
				return blackPath;

			return null;
		}
		#endregion
		#endregion
		#endregion
		/// <summary>
		/// The result starts as NORMAL. It is raised to GAMMON when the opponent has borne off no
		/// checker. BACKGAMMON overrides both.
		/// </summary>
		public WinType GetWinType(Player.PlayerColor color)
		{
			WinType type = WinType.NORMAL;
			//Has Gammon
			if (color == Player.PlayerColor.WHITE)
			{
				if (GetHome(Player.PlayerColor.BLACK).OccupyingCheckersAmount == 0)
					type = WinType.GAMMON;
			}
			else
			{
				if (GetHome(Player.PlayerColor.WHITE).OccupyingCheckersAmount == 0)
					type = WinType.GAMMON;
			}

			//Has Backgammon
			if (CheckBackgammonCondition(color))
				type = WinType.BACKGAMMON;

			return type;
		}

        private static float GetTimeFromStartup()
        {
			float timeFromStartup = UnityEngine.Time.time;
			// This rounds to a tenth of a second, e.g. 12.37 becomes 12.4.
			float startDuration = UnityEngine.Mathf.RoundToInt(timeFromStartup * 10) / 10f;

			return startDuration;
		}

		public float GetMatchStartTime()
        {
			return matchStartTime;
        }

		public GameState CurrentGameState()
        {
            // A checker in either home means BearingOff, whatever the rest of the board looks
            // like.
            if (blackHome.OccupyingCheckersAmount > 0 || whiteHome.OccupyingCheckersAmount > 0)
            {
				//Player is going for the Bear off time to win
				return GameState.BearingOff;
            }
            else
            {
				int playerFurthestDistance = whitePath.GetFurthestDistanceToBearOff();
				int enemyFurthestDistance = blackPath.GetFurthestDistanceToBearOff();

                // The two distances are 25 minus white's rearmost point and black's rearmost point
                // number. A sum of 24 or less means the rear checkers have passed each other. For
                // example, white rearmost on Point13 (12) and black rearmost on Point12 (12) give
                // 24.
                if (playerFurthestDistance + enemyFurthestDistance <= 24)
                {
                    //Player has no hits possible, but wont bear off next turn
                    return GameState.NoMoreCaptures;
                }
                else
                {
					//It's Just a normal game then...
					return GameState.Other;
                }
            }
        }

		public bool CheckIfNoMoreCaptures()
		{
			int playerFurthestDistance = whitePath.GetFurthestDistanceToBearOff();
			int enemyFurthestDistance = blackPath.GetFurthestDistanceToBearOff();

            // This uses the same passed-each-other test as CurrentGameState, but without the home
            // check.
            if (playerFurthestDistance + enemyFurthestDistance <= 24)
            {
                //Player has no hits possible, but won't bear off next turn
                return true;
            }
			else
            {
				return false;
            }

		}
	}

	public class OnCaputuredEventArgs : System.EventArgs
    {
		public Player.PlayerColor color;
		public OnCaputuredEventArgs(Player.PlayerColor color)
        {
			this.color = color;
        }
    }

    /// <summary>
    /// Pairs a destination with the die that reaches it. For a wild die, this is the wild die
    /// itself, not the value it stood for.
    /// </summary>
    public struct ReachablePosition
    {
		public BoardPosition position;
		public Die die;

        public ReachablePosition(BoardPosition position, Die die)
        {
			this.position = position;
			this.die = die;
		}
    }

	[System.Serializable]
	public class LockEvent : UnityEvent<bool> { }
}
