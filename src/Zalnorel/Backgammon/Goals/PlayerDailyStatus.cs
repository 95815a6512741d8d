/*
 * Serializable running totals per type. Add creates an entry on first use and sums after that, so
 * adding 2 and then 3 to the same type leaves 5.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Zalnorel.Backgammon.Goals
{
	[System.Serializable]
	public class PlayerDailyStatus
	{
		public Dictionary<string, int> status;

		public PlayerDailyStatus()
		{
			status = new Dictionary<string, int>();
		}

		internal void Add(string type, int amount)
		{
			if (status.ContainsKey (type))
				status[type] += amount;
			else
				status.Add (type, amount);
		}
	}
}
