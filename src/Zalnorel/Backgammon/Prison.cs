/*
 * The bar area that holds checkers of a single serialized color, packed with a gap that shrinks as
 * the count grows. Taking a checker out counts as a recovery in the owning player's match status.
 */
using UnityEngine;

namespace Zalnorel.Backgammon
{
	public class Prison : BoardPosition
	{
		[SerializeField] private Player.PlayerColor player;
		[SerializeField] private Board board;
		[SerializeField] private Player playerObj;

		public override Player.PlayerColor OccupyingPlayer { get { return player; } }
		protected override Board Board { get { return board; } }

        protected float spaceBetweenCheckers = 0.18f;
		
		/// <summary>
		/// Places the next checker at origin plus NumOfCheckers times the gap for the new count;
		/// with 2 held, the gap for 3 is 0.12, so the result is origin + 0.24.
		/// </summary>
		public override Vector3 GetNewCheckerPosition(Player.PlayerColor player)
		{
			var direction = Vector3.forward;
			if (transform.rotation.eulerAngles.y > 90)
			{
				direction = Vector3.back;
			}

			var space = GetSpaceBetweenCheckers(NumOfCheckers+1);
			return this.transform.position - direction * space + (NumOfCheckers+1) * direction * space;
		}

		public override Checker RemoveChecker()
		{
			// The recovery is counted before the base removal runs.
			playerObj.MatchStatus().checkersRecovered++;
			return base.RemoveChecker();
		}

		protected override void ArrengeCheckers()
		{
			var position = new Vector3();
			var direction = Vector3.forward;
			if (transform.rotation.eulerAngles.y > 90)
			{
				direction = Vector3.back;
			}

			// The field is overwritten on every arrange, so its 0.18 initial value is never used
			// for layout.
			UpdateSpaceBetweenCheckersValue();
			var checkArray = this.checkers.ToArray();

			// Starts one gap behind the origin so the first step lands on it; with 3 checkers,
			// this gives offsets 0, 0.12 and 0.24.
			position = this.transform.position - direction * GetSpaceBetweenCheckers(NumOfCheckers);
			for (int i = checkArray.Length-1; i >= 0; i--)
			{
				position += direction * spaceBetweenCheckers;
				checkArray[i].MoveTo(position);
				checkArray[i].SetSpriteOrderInLayer(checkArray.Length-i-1);
			}
		}
		
		/// <summary>
		/// Unlike Point, this places every checker at once using the serialized color rather than
		/// color, then lays them out a single time.
		/// </summary>
		public override void SpawnCheckers (Player.PlayerColor color, int quantity, Checker prefab)
		{
			for (var i = 0; i < quantity; i++) {
				checkers.Push (Checker.PlaceChecker (prefab, player, this));
			}
			NumOfCheckers = quantity;
			ArrengeCheckers ();
		}

		private void UpdateSpaceBetweenCheckersValue()
		{
			spaceBetweenCheckers = GetSpaceBetweenCheckers(NumOfCheckers);
		}

		public void Arrange () {
			ArrengeCheckers();
		}

		private float GetSpaceBetweenCheckers(int amountOfCheckers)
		{
			// One checker needs no gap. Any count of five or more, and zero, falls to the default
			// 0.05.
			switch (amountOfCheckers)
			{
				case 1:
					return 0;
				case 2:
					return 0.15f;
				case 3:
					return 0.12f;
				case 4:
					return 0.08f;
				default:
					return 0.05f;
			}
		}
	}
}
