/*
 * A named integer counter used by LocationScores. The KEY constants match the keys it stores,
 * except KEY_GAMES, which has no stored entry and is computed from wins plus defeats.
 */
using System;

namespace Zalnorel.Backgammon.Goals {
	[Serializable]
	public class Score {
		public const string KEY_VICTORIES = "win";
		public const string KEY_DEFEATS = "defeat";
		public const string KEY_GAMES = "play";

		public const string KEY_CAPTURES = "hit";
		public const string KEY_MOVES = "move";
		public const string KEY_RECOVERIES = "recover";
		public const string KEY_BLOCKS = "block";

		[UnityEngine.SerializeField]
		string key;
		[UnityEngine.SerializeField]
		int value;

		public Score(string key) {
			this.key = key;
		}

		public string Key { get { return key; } }
		public int Value { get { return value; } set { this.value = value; } }
	}
}
