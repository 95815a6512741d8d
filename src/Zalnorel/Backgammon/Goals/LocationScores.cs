/*
 * Serializable per-location counters, stored as an array of key/value Score entries. Named
 * properties map onto the string keys, and a flag records mastery.
 */
using System;
namespace Zalnorel.Backgammon.Goals
{
	[Serializable]
	public class LocationScores
	{
		public bool mastered;
		[UnityEngine.SerializeField]
		string locationId;
		[UnityEngine.SerializeField]
		Score[] scores;

		public LocationScores(string locationId)
		{
			this.locationId = locationId;
			// Only these six keys are stored. SetScore silently ignores any other key, so a new
			// counter needs an entry here before its setter does anything.
			scores = new[]{
				new Score("win"),
				new Score("defeat"),
				new Score("hit"),
				new Score("move"),
				new Score("recover"),
				new Score("block")
			};
		}

		public string LocationId { get { return locationId; } }

		public int Victories { get { return GetScore("win"); } set { SetScore("win", value); } }
		public int Defeats { get { return GetScore("defeat"); } set { SetScore("defeat", value); } }
		public int PlayedGames { get { return GetScore("play"); } }

		public int Captures { get { return GetScore("hit"); } set { SetScore("hit", value); } }
		public int Moves { get { return GetScore("move"); } set { SetScore("move", value); } }
		public int Recoveries { get { return GetScore("recover"); } set { SetScore("recover", value); } }
		public int Blocks { get { return GetScore("block"); } set { SetScore("block", value); } }

		public int GetScore(string key) {
			// Games played is derived, not stored: 3 wins and 2 defeats give 5.
			if (key == "play") return GetScore("win") + GetScore("defeat");
			for (int i = 0, length = scores.Length; i < length; ++i)
				if (scores[i].Key == key)
					return scores[i].Value;
			// A key without an entry reads as 0.
			return 0;
		}
		void SetScore(string key, int value) {
			for (int i = 0, length = scores.Length; i < length; ++i)
				if (scores[i].Key == key) {
					scores[i].Value = value;
					return;
				}
		}
	}
}
