/*
 * Abstract base for every place on the board that holds checkers. It keeps them on a stack, so the
 * last checker added is the one picked, moved or removed, with a separate counter beside it. One
 * selection is shared by all positions. Changing it clears the board's highlights, deselects the
 * old top checker and gives it back its can-move highlight, then selects the new top checker.
 * SetSelected then asks the board to highlight where that checker can go. AddChecker and
 * RemoveChecker update the counter and the stack together, then let the subclass lay out its
 * checkers again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Zalnorel.Backgammon
{
	public abstract class BoardPosition : MonoBehaviour
	{
		public enum PositionId { Point1, Point2, Point3, Point4, Point5, Point6, Point7, Point8, Point9, Point10, Point11, Point12, Point13, Point14, Point15, Point16, Point17, Point18, Point19, Point20, Point21, Point22, Point23, Point24, WhiteHome, BlackHome, WhitePrison, BlackPrison };

		#region Variables
		/// <summary>
		/// Static, so only one position on any board is selected at a time.
		/// </summary>
		private static BoardPosition selected;

		[SerializeField] UnityEvent onSelected;
		[SerializeField] UnityEvent onDeselected;

		[SerializeField] private PositionId id;
		#endregion

		public abstract Player.PlayerColor OccupyingPlayer { get; }
		protected Stack<Checker> checkers = new Stack<Checker>();
		#region Abstract
		public abstract Vector3 GetNewCheckerPosition(Player.PlayerColor player);
		protected abstract Board Board { get; }
		public int NumOfCheckers { get; protected set; }
		#endregion
		#region Member Methods

		public static BoardPosition Selected
		{
			get { return selected; }
			private set
			{
				try
				{
					if (selected != null)
					{
						selected.Board.HidePossiblePoints();
						Checker prevChecker = selected.PickFirstChecker();
						if (prevChecker != null && prevChecker.IsSelected)
						{
							prevChecker.EnableCanMoveHighlight(true);
							prevChecker.Deselect();
						}
					}

					selected = value;
					if (selected != null)
					{
						Checker newChecker = selected.PickFirstChecker();
						if (newChecker != null)
						{
							selected.PickFirstChecker().Select();
						}
					}
				}
				catch (System.Exception e)
				{
					Debug.LogError("Error setting Selected. " + e.ToString());
				}
				
			}		
		}

		public PositionId Id { get { return id; }}
		public int OccupyingCheckersAmount { get { return NumOfCheckers; } }

		public static void SetSelected(BoardPosition position, List<Die> dice)
		{
			// Selecting an empty position clears the selection instead. A null position also ends
			// up clearing it.
			if (position != null && position.NumOfCheckers == 0)
			{
				BoardPosition.Selected = null;
			}
			else
			{
				BoardPosition.Selected = position; 
			}

			if (Selected != null)
			{
				// At this point position and Selected are the same object, so the highlight starts
				// from the newly selected top checker.
				Selected.Board.HighlightPossiblePositions(position, position.OccupyingPlayer, dice);
			}
		}
		public static void DragStart()
        {
			if (selected != null && selected.PickFirstChecker() != null)
            {
				selected.PickFirstChecker().DragStart();
			}
		}

		public static void DragCancel()
        {
			if(selected != null && selected.PickFirstChecker() != null)
            {
				selected.PickFirstChecker().DragCancel();
            }
        }

		public virtual void AddChecker(Checker checker)
		{
			checker.Position = this;
			// Incremented before the push so NumOfCheckers already counts the new checker when
			// ArrengeCheckers runs.
			NumOfCheckers++;

			checkers.Push( checker);

			ArrengeCheckers();
		}

		public virtual void SpawnCheckers(Player.PlayerColor color, int quantity, Checker prefab)
		{
			Debug.LogErrorFormat("Hitting Empty SpawnCheckers: {0}", GetType().Name );
		}

		public virtual Checker RemoveChecker()
		{
			// Callers must make sure the position holds a checker, since Pop on an empty stack
			// throws.
			NumOfCheckers--;

			Checker checker = checkers.Pop();
			
			ArrengeCheckers();
			

			return checker;
		}

		/// <summary>
		/// Returns the most recently added checker, or null when the stack is empty.
		/// </summary>
		public virtual Checker PickFirstChecker()															{ if (checkers.Count > 0) {	return checkers.Peek();	} else { return null; }	}
		/// <summary>
		/// By default only a position already owned by that colour accepts the checker. Subclasses
		/// can override this.
		/// </summary>
		public virtual bool IsAvailable(Player.PlayerColor player)											{ return OccupyingPlayer == player; }
		public virtual void EnableHighlight(bool enabled)													{; }
		protected virtual void ArrengeCheckers()															{; }
		#endregion
	}
}
