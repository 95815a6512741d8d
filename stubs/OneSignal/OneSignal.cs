// Stand-in for the OneSignal push-notification SDK, 2.x builder form (OneSignal.StartInit(id)
// .EndInit(), OneSignal.SendTags): no service here, so the set-up and the tags are accepted and go
// nowhere.
using System.Collections.Generic;

public class OneSignal
{
	public static UnityBuilder StartInit(string appId)
	{
		return new UnityBuilder();
	}

	public static void SendTags(IDictionary<string, string> tags)
	{
	}

	public class UnityBuilder
	{
		internal UnityBuilder()
		{
		}

		public void EndInit()
		{
		}
	}
}
