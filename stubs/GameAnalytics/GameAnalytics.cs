// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK.GameAnalytics): no service here, so
// Initialize is accepted and does nothing.
namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static void Initialize()
		{
		}
	}
}
