/*
 * Rolls the two board dice and reports when their animations finish. A roll is either fresh,
 * through RollDiceCoroutine, or a restore of saved rolls and used rolls, through
 * RollSavedDiceCoroutine. Each die reports the end of its animation through OnDieRollAnimationEnd,
 * which counts these reports and then either raises onRolled or adds a duplicate of every die on
 * doubles and waits for a second round. Before each roll, the table side, height and animation
 * variation of each die are drafted at random or from the current player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zalnorel.Backgammon.Locations;
using Zalnorel.Backgammon.UI;

namespace Zalnorel.Backgammon
{
	public class Dice : MonoBehaviour {
		[SerializeField] private Die[] dice;
		
		[SerializeField] private ScreenManager screenManager;
		[SerializeField] private UnityEvent onDiceTossed;
		public UnityEvent onRolled;
		[SerializeField] private UnityEvent onDoubleValuesWhite;
		[SerializeField] private UnityEvent onDoubleValuesBlack;

		private List<Die> rolledDice = new List<Die>();
		public List<Die> RolledDice { get { return rolledDice; } }
		private List<Die> usedDice = new List<Die>();
		public List<Die> UsedDice { get { return usedDice; } }

		private bool allowDoubles;
		private bool allowUIInterface;

		private int rolledAnimationsOver = 0;

		private Queue<int> savedRolls;
		private Queue<int> usedSavedRolls;
		public bool HasSavedRolls {
			get{
				return (savedRolls != null && savedRolls.Count > 0) || (usedSavedRolls != null && usedSavedRolls.Count > 0);
			}
		}

		[SerializeField] private Turn turnManager;

		private void Start()
		{
			DraftPositionsForFirstPlayer();
		}

		public static int[] GetDiceValues (List<Die> dice) {
			var tosses = new int[dice.Count];
			for (int i = 0; i < dice.Count; i++) {
				tosses[i] = dice[i].Value;
			}
			return tosses;
		}

		/// <summary>
		/// Compares every die with dice[1], so the array needs at least two dice.
		/// </summary>
		public bool HasDoubleValues () {
			var doubleValue = dice[1].Value;

			foreach (var die in dice) {
				if (die.Value != doubleValue) {
					return false;
				}
			}
			return true;
		}

		public virtual void RollDice () {
			allowUIInterface = true;
			
			// Saved rolls go first, marked unused, and used ones follow. Both queues are drained
			// here, so the next call rolls fresh dice.
			if (HasSavedRolls) {
				int[] rolls = new int[savedRolls.Count + usedSavedRolls.Count];
				bool[] used = new bool[savedRolls.Count + usedSavedRolls.Count];
				int currSaved = savedRolls.Count;
				int i = 0;
				while (savedRolls.Count > 0) {
					rolls[i] = savedRolls.Dequeue();
					used[i] = false;
					i++;
				}
				while (usedSavedRolls.Count > 0) {
					rolls[i] = usedSavedRolls.Dequeue();
					used[i] = true;
					i++;
				}

				StartCoroutine(RollSavedDiceCoroutine(rolls, used));
			} else {
				StartCoroutine(RollDiceCoroutine(new int[2]));
			}
		}

		/// <summary>
		/// Public entry for callers that choose the values; values needs at least two entries,
		/// because RollDiceCoroutine always indexes two.
		/// </summary>
		public void RollDice (int[] values, bool allowDoubles = true) {
			StartCoroutine(RollDiceCoroutine(values, allowDoubles));
		}

		public void RerollDice () {
			StartCoroutine(RollDiceCoroutine(new int[2], true, 0, 2f));
		}

		public void RollDoubleSix()
		{
			allowUIInterface = false;
			StartCoroutine(RollDiceCoroutine(new int[]{6, 6}, true, 0, 2f));
		}

		public void RollWildDice()
		{
			StartCoroutine(RollDiceCoroutine(new int[]{7, 7}, false, 0, 2f));
		}

		/// <summary>
		/// Rebuilds rolledDice from the base dice only, dropping any duplicates added for doubles.
		/// </summary>
		public void UpdateRolledDice()
		{
			rolledDice = new List<Die>(2);
			for (int i = 0; i < dice.Length; i++) {
				rolledDice.Add(dice[i]);
			}
		}

		/// <summary>
		/// With two dice, a normal roll raises onRolled at count 2. On doubles with allowDoubles
		/// set, the duplicates are appended at count 2 and a color-specific event fires (white also
		/// shows the double-dice panel), and onRolled waits until the count reaches 4.
		/// </summary>
		public void OnDieRollAnimationEnd ()
		{
			rolledAnimationsOver++;

			if (rolledAnimationsOver == (2 * dice.Length)) {
				onRolled.Invoke();
			} else if (rolledAnimationsOver == dice.Length) {
				if (allowDoubles && HasDoubleValues ()) {
					for (int i = 0; i < dice.Length; i++) {
						rolledDice.Add (dice [i].Duplicate);
					}
					if (turnManager.CurrentPlayer().Color == Player.PlayerColor.BLACK) {
						onDoubleValuesBlack.Invoke ();
					} else {
						screenManager.Show ("Panel DoubleDice");
						onDoubleValuesWhite.Invoke ();
					}
				} else {
					onRolled.Invoke ();
				}
			}
		}

		/// <summary>
		/// Replaces any earlier saved queues; RollDice consumes them on its next call.
		/// </summary>
		public void AddSavedRolls (int[] rolls, int[] used) {
			usedSavedRolls = new Queue<int>(used.Length);
			savedRolls = new Queue<int>(rolls.Length);
			for (int i = 0, length = rolls.Length; i < length; i++) {
				savedRolls.Enqueue(rolls[i]);
			}
			for (int i = 0, length = used.Length; i < length; i++) {
				usedSavedRolls.Enqueue(used[i]);
			}
		}

		/// <summary>
		/// Sets values directly with no animation and no events, so OnDieRollAnimationEnd is not
		/// triggered; values must not be longer than dice.
		/// </summary>
		public void RollArtificialDice (int[] values) {
			rolledDice = new List<Die>(2);
			for (int i = 0; i < values.Length; i++) {
				dice[i].SetForcedValue(values[i]);
				rolledDice.Add(dice[i]);
			}
		}

		protected IEnumerator RollDiceCoroutine (int[] values, bool allowDoubles = true, float interval = 0, float delay = 0) {
			// usedDice is cleared before the delay, so during that wait it is already empty while
			// rolledDice still holds the previous roll.
			usedDice = new List<Die>();

			yield return new WaitForSeconds(delay);
			DraftSideAreaAndVariationForAllDice();

			this.allowDoubles = allowDoubles;
			rolledAnimationsOver = 0;
			rolledDice = new List<Die>(2);
			for (int i = 0; i < 2; i++) {
				dice[i].Roll(values[i]);
				rolledDice.Add(dice[i]);
				yield return new WaitForSeconds(interval);
			}

			onDiceTossed.Invoke();
		}

		protected IEnumerator RollSavedDiceCoroutine (int[] values, bool[] used, float interval = 0) {
			DraftSideAreaAndVariationForAllDice();

			// Doubles are turned off so that a restored double, whose duplicates are already in
			// values, is not duplicated again when the animations end.
			allowDoubles = false;
			rolledAnimationsOver = 0;
			rolledDice = new List<Die>();
			usedDice = new List<Die>();
			for (int i = 0, length = values.Length; i < length; i++) {
				try {
					// Values past the second come from the duplicates of the first two dice, so at
					// most four rolls can be restored.
					var die = i < 2 ? dice[i] : dice[i - 2].Duplicate;
					die.gameObject.SetActive(true);
					die.Roll(values[i], true);
					if (used[i]) {
						die.GetComponent<DieVisual>().SetAsUsed();
						usedDice.Add(die);
					} else {
						rolledDice.Add(die);
					}
				} catch (Exception e) {
					Debug.LogError ("Error in RollSavedDiceCoroutine. " + e);
				}

				yield return new WaitForSeconds(interval);
			}

			onDiceTossed.Invoke();
		}

		private void DraftSideAreaAndVariationForAllDice()
		{
			Die.Side side = Die.Side.Left;

			// Black rolls on the left and any other current player on the right; with no turn
			// manager or current player, the side is a coin flip.
			if( turnManager && turnManager.CurrentPlayer() )
				side = turnManager.CurrentPlayer().Color == Player.PlayerColor.BLACK ? Die.Side.Left : Die.Side.Right;
			else
				side = UnityEngine.Random.value <= 0.5f ? Die.Side.Left : Die.Side.Right;

			var heightArray = new Die.Height[2] {Die.Height.Up, Die.Height.Down};

			var variationArray = new string[2];

			// Random.Range with ints excludes the maximum, so Range(1, 3) yields 1 or 2 and
			// Range(1, 2) yields only 1. This gives Common1/2 at 50%, Uncommon1/2 at 35%, and
			// Uncommon1 at 15%.
			for (var i = 0; i < 2; i++)
			{
				var degree = UnityEngine.Random.Range(0f, 1f);
				if (degree <= 0.5f)
				{
					var variationNumber = UnityEngine.Random.Range(1, 3);
					variationArray[i] = Die.Variation.Common.ToString () + variationNumber.ToString ();
				}
				else if (degree > 0.5f && degree <= 0.85f)
				{
					var variationNumber = UnityEngine.Random.Range(1, 3);
					variationArray[i] = Die.Variation.Uncommon.ToString () + variationNumber.ToString ();
				}
				else
				{
					var variationNumber = UnityEngine.Random.Range(1, 2);
					variationArray[i] = Die.Variation.Uncommon.ToString () + variationNumber.ToString ();
				}
			}

			// The height and variation arrays hold two entries, so this loop needs dice.Length of
			// at most 2.
			for( int i = 0; i < dice.Length; ++i )
			{
				var die = dice[i];
				die.SetSide(side);
				die.variation = variationArray[i];
				die.SetHeight( heightArray[i] );
			}
		}

		/// <summary>
		/// For the opening roll, the drafted side is overridden so the first die sits left and the
		/// second right, both with the "Initiative" variation.
		/// </summary>
		private void DraftPositionsForFirstPlayer()
		{
			DraftSideAreaAndVariationForAllDice();

			var sides = new[] {Die.Side.Left, Die.Side.Right};

			for(int i = 0;i < dice.Length; ++i)
			{
				var d = dice[i];
				d.side = sides[i];
				d.variation = "Initiative";
			}
		}
	}
}
