// Stand-in for the AppsFlyer attribution SDK (static AppsFlyer class): no service here, it records
// what it is told (settings and events) in Calls and Events.
using System.Collections.Generic;

public class AppsFlyer
{
	/// <summary>Every call made, as "name(arguments)".</summary>
	public static readonly List<string> Calls = new List<string>();

	/// <summary>Every tracked rich event with its values.</summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public static string DevKey { get; private set; }
	public static string AppId { get; private set; }
	public static bool IsDebug { get; private set; }

	public static void init(string devKey)
	{
		DevKey = devKey;
		Calls.Add("init(" + devKey + ")");
	}

	public static void setAppID(string appId)
	{
		AppId = appId;
		Calls.Add("setAppID(" + appId + ")");
	}

	public static void setIsDebug(bool isDebug)
	{
		IsDebug = isDebug;
		Calls.Add("setIsDebug(" + isDebug + ")");
	}

	public static void getConversionData()
	{
		Calls.Add("getConversionData()");
	}

	public static void trackAppLaunch()
	{
		Calls.Add("trackAppLaunch()");
	}

	public static void createValidateInAppListener(string objectName, string callbackMethod, string callbackFailedMethod)
	{
		Calls.Add("createValidateInAppListener(" + objectName + ")");
	}

	public static void loadConversionData(string objectName, string callbackMethod, string callbackFailedMethod)
	{
		Calls.Add("loadConversionData(" + objectName + ")");
	}

	public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams)
	{
		Calls.Add("validateReceipt(" + price + " " + currency + ")");
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, new Dictionary<string, string>(eventValues)));
		Calls.Add("trackRichEvent(" + eventName + ")");
	}
}
