using UnityEngine;
using UnityEngine.Events;

namespace Zalnorel.Backgammon
{
    /// <summary>
    /// Class for the board home.
    /// </summary>
	public class Home : BoardPosition
    {
        #region Events
        [SerializeField] private UnityEvent OnAddChecker;
        #endregion

        #region Variables
        [Header("Configuration")]
		[SerializeField] private Player.PlayerColor player;

		[Header("References")]
		[SerializeField] private Board board;

		[Header("Components")]
		[SerializeField] private GameObject highlight;
		[SerializeField] GameObject[] storedCheckers;

		#region Overrides
		public override Player.PlayerColor OccupyingPlayer	{ get { return player; } }
		protected override Board Board						{ get { return board; } }
		#endregion

		#endregion

		#region Monobehaviour Methods
		private void Start()
        {
			EnableHighlight(false);
		}
		#endregion

		#region Member Methods
		/// <summary>
		/// NumOfCheckers is the next free slot. With three borne off, the checker flies to slot 3,
		/// the fourth.
		/// </summary>
		public override Vector3 GetNewCheckerPosition(Player.PlayerColor player) { return storedCheckers[NumOfCheckers].transform.position; }

		public override void AddChecker(Checker checker)
		{
			base.AddChecker(checker);
			OnAddChecker.Invoke();
			// base.AddChecker has already raised the count, so CheckerArrived shows slot
			// NumOfCheckers - 1.
			CheckerArrived(checker);
		}

		public override Checker RemoveChecker()
		{
			NumOfCheckers--;

			Checker checker = checkers.Pop();

			ArrengeCheckers();

			checker.gameObject.SetActive(true);
			// After the decrement, NumOfCheckers indexes the slot that was just vacated.
			storedCheckers[NumOfCheckers].gameObject.SetActive(false);

			return checker;
		}

		public override void SpawnCheckers(Player.PlayerColor color, int quantity, Checker prefab)
		{
			for (int i = 0; i < quantity; i++)
			{
				storedCheckers[i].gameObject.SetActive(true);
			}

			// Sets the count directly and pushes no checkers onto the stack.
			NumOfCheckers = quantity;

			ArrengeCheckers();
		}

		public override void EnableHighlight(bool enabled)
		{
			if (highlight == null)
				return;

			highlight.SetActive(enabled);
		}

		#endregion
		#region Checkers
		private void CheckerArrived(Checker checker)
        {
			checker.gameObject.SetActive(false);
			storedCheckers[NumOfCheckers - 1].gameObject.SetActive(true);
		}
        #endregion
    }
}
