// Stand-in for the AppsFlyer attribution SDK (static AppsFlyer class): no service here, so settings,
// events and receipts are accepted and go nowhere.
using System.Collections.Generic;

public class AppsFlyer
{
	public static void init(string devKey)
	{
	}

	public static void setAppID(string appId)
	{
	}

	public static void setIsDebug(bool isDebug)
	{
	}

	public static void getConversionData()
	{
	}

	public static void trackAppLaunch()
	{
	}

	public static void createValidateInAppListener(string objectName, string callbackMethod, string callbackFailedMethod)
	{
	}

	public static void loadConversionData(string objectName, string callbackMethod, string callbackFailedMethod)
	{
	}

	public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams)
	{
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
	}
}
