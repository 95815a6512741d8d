/*
 * A board point that stacks one color's checkers along its local facing, compressing the gap so
 * the stack never spans more than maxDistanceToLastChecker. It remembers the occupying color,
 * which is set when checkers are added or spawned and cleared to NONE when the point empties.
 * GetNewCheckerPosition predicts where the next checker will land, using the same spacing that
 * ArrengeCheckers uses to lay the stack out again.
 */
using System.Collections;
using UnityEngine;

namespace Zalnorel.Backgammon
{
	public class Point : BoardPosition
	{
		[Header("Components")]
		[SerializeField] private GameObject highlight;

		private Player.PlayerColor player;
		private Board board;

		public override Player.PlayerColor OccupyingPlayer { get { return player; } }
		protected override Board Board { get { return board; } }

		protected float defaultSpaceBetweenCheckers = 0.25f;
		protected float maxDistanceToLastChecker = 0.6f;

		private void Start () {
			board = GetComponentInParent<Board>();
			EnableHighlight(false);
		}

		/// <summary>
		/// An opponent's checker lands on the point's origin. Otherwise the result reduces to
		/// origin plus NumOfCheckers times the spacing: with 2 checkers, the spacing for 3 is 0.25,
		/// giving origin + 0.5 along direction.
		/// </summary>
		public override Vector3 GetNewCheckerPosition(Player.PlayerColor player)
		{
			if (player != this.OccupyingPlayer)
			{
				return this.transform.position;
			}

			var direction = Vector3.forward;
			// Points rotated more than 90° about Y stack toward world back instead of forward.
			if (transform.rotation.eulerAngles.y > 90)
			{
				direction = Vector3.back;
			}

			var space = GetSpaceBetweenCheckers(NumOfCheckers+1);
			return this.transform.position - direction * space + (NumOfCheckers+1) * direction * space;
		}

		protected override void ArrengeCheckers()
		{
			var position = new Vector3();
			var direction = Vector3.forward;
			if (transform.rotation.eulerAngles.y > 90)
			{
				direction = Vector3.back;
			}
			var checkArray = this.checkers.ToArray();

			// Starting one step behind the origin lets the first step in the loop land exactly on
			// it: the last array element sits at the origin, and element 0 sits furthest out with
			// the highest sprite order.
			position = this.transform.position - direction * GetSpaceBetweenCheckers(checkArray.Length);
			for (int i = checkArray.Length-1; i >= 0; i--)
			{
				position += direction * GetSpaceBetweenCheckers(checkArray.Length);
				checkArray[i].MoveTo(position);

				// Each checker faces opposite to the point's local Y rotation.
				checkArray[i].transform.localRotation = Quaternion.Euler(new Vector3(0, this.transform.localRotation.eulerAngles.y - 180, 0));
				checkArray[i].SetSpriteOrderInLayer(checkArray.Length-i-1);
			}
		}

		public override void AddChecker(Checker checker)
		{
			base.AddChecker(checker);
			// The owner follows the last checker added, so a capture that lands a checker here
			// changes ownership.
			player = checker.player;
		}

		public override Checker RemoveChecker()
		{
			var check = base.RemoveChecker();
			CheckEmpty();
			return check;
		}

		/// <summary>
		/// The owner is set at once, but NumOfCheckers is set only after the 0.1 s paced placement
		/// ends, so the count is stale during the spawn.
		/// </summary>
		public override void SpawnCheckers (Player.PlayerColor color, int quantity, Checker prefab)
		{
			player = color;
			StartCoroutine(CheckerPlacement(color, quantity, prefab));
		}

		private IEnumerator CheckerPlacement (Player.PlayerColor color, int quantity, Checker prefab)
		{
			for (var i = 0; i < quantity; i++) {
				checkers.Push (Checker.PlaceChecker (prefab, player, this));
				ArrengeCheckers ();
				yield return new WaitForSeconds (.1f);
			}
			NumOfCheckers = quantity;
		}

		public override bool IsAvailable (Player.PlayerColor player)
		{
			// Open to its owner, to anyone when empty, and to anyone when it holds one checker or
			// none.
			return this.player == player || this.player == Player.PlayerColor.NONE || NumOfCheckers <= 1;
		}

		public override void EnableHighlight (bool enabled) {
			if (highlight == null) {
				return;
			}
			highlight.SetActive (enabled);
		}

		/// <summary>
		/// Reads the last child transform as the top checker, so this depends on the checkers being
		/// the point's last children. The z change affects only the local copy.
		/// </summary>
		public virtual Vector3 GetNextPosValue () {
			if (NumOfCheckers == 1) {
				return transform.position;
			}
			var position = new Vector3();
			var lastChecker = transform.GetChild(transform.childCount - 1).transform.position;
			if (transform.rotation.eulerAngles.y > 90)
			{
				position = new Vector3(lastChecker.x, lastChecker.y, lastChecker.z -= GetSpaceBetweenCheckers(NumOfCheckers));;
			} else {
				position = new Vector3(lastChecker.x, lastChecker.y, lastChecker.z += GetSpaceBetweenCheckers(NumOfCheckers));
			}
			return position;
		}

		private void CheckEmpty()
		{
			if (NumOfCheckers <= 0)
			{
				player = Player.PlayerColor.NONE;
			}
		}

		/// <summary>
		/// For n checkers, the gap is 0.25 unless n-1 gaps would exceed 0.6: n=3 keeps 0.25 for a
		/// 0.5 span, while n=5 gives 0.6/4 = 0.15. For n of 1 or 0 the product is not positive, so
		/// 0.25 is used and there is no division by zero.
		/// </summary>
		private float GetSpaceBetweenCheckers(int amountOfCheckers)
		{
			var spaceBetweenCheckers = defaultSpaceBetweenCheckers;
			if ((amountOfCheckers - 1) * defaultSpaceBetweenCheckers > maxDistanceToLastChecker)
			{
				spaceBetweenCheckers = maxDistanceToLastChecker / (amountOfCheckers - 1);
			}

			return spaceBetweenCheckers;
		}
	}
}
