// Stand-in for the OneSignal push-notification SDK, 2.x builder form (OneSignal.StartInit(id)
// .EndInit(), OneSignal.SendTags): no service here, it records the app id and the tags it is sent.
using System.Collections.Generic;

public class OneSignal
{
	/// <summary>The app id given to the last StartInit(...).EndInit().</summary>
	public static string AppId { get; private set; }

	public static bool IsInitialized { get; private set; }

	/// <summary>Every tag sent so far, the latest value per key.</summary>
	public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();

	public static UnityBuilder StartInit(string appId)
	{
		return new UnityBuilder(appId);
	}

	public static void SendTags(IDictionary<string, string> tags)
	{
		foreach (var tag in tags)
		{
			Tags[tag.Key] = tag.Value;
		}
	}

	public class UnityBuilder
	{
		readonly string appId;

		internal UnityBuilder(string appId)
		{
			this.appId = appId;
		}

		public void EndInit()
		{
			AppId = appId;
			IsInitialized = true;
		}
	}
}
