// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK.GameAnalytics): no service here, it
// records the calls it is given in Calls.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		/// <summary>Every call made, in order (e.g. "Initialize").</summary>
		public static readonly List<string> Calls = new List<string>();

		public static bool IsInitialized { get; private set; }

		public static void Initialize()
		{
			IsInitialized = true;
			Calls.Add("Initialize");
		}
	}
}
