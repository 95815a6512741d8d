// Stand-in for the MoPub ads SDK for Unity: MoPubManager's static events, which the SDK raises when
// the SDK starts, an ad loads, shows, rewards or closes, or the consent dialog loads. Raised here
// by the MoPubAndroid stand-in on later frames.
using System;

public class MoPubManager
{
	public static event Action<string> OnSdkInitializedEvent;
	public static event Action OnConsentDialogLoadedEvent;

	public static event Action<string> OnInterstitialLoadedEvent;
	public static event Action<string, string> OnInterstitialFailedEvent;
	public static event Action<string> OnInterstitialShownEvent;
	/// <summary>
	/// Nothing in this stub raises this event or the other expired, load-failed and
	/// leaving-application events; the SDK raises them when an ad is clicked, expires, fails to
	/// load or sends the user out of the app.
	/// </summary>
	public static event Action<string> OnInterstitialClickedEvent;
	public static event Action<string> OnInterstitialDismissedEvent;
	public static event Action<string> OnInterstitialExpiredEvent;

	public static event Action<string> OnRewardedVideoLoadedEvent;
	public static event Action<string, string> OnRewardedVideoFailedEvent;
	public static event Action<string> OnRewardedVideoExpiredEvent;
	public static event Action<string> OnRewardedVideoShownEvent;
	public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
	/// <summary>Ad unit id, reward label, reward amount.</summary>
	public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
	public static event Action<string> OnRewardedVideoClosedEvent;
	public static event Action<string> OnRewardedVideoLeavingApplicationEvent;

	internal static void SdkInitialized(string adUnitId) { if (OnSdkInitializedEvent != null) OnSdkInitializedEvent(adUnitId); }
	internal static void ConsentDialogLoaded() { if (OnConsentDialogLoadedEvent != null) OnConsentDialogLoadedEvent(); }
	internal static void InterstitialLoaded(string adUnitId) { if (OnInterstitialLoadedEvent != null) OnInterstitialLoadedEvent(adUnitId); }
	internal static void InterstitialFailed(string adUnitId, string error) { if (OnInterstitialFailedEvent != null) OnInterstitialFailedEvent(adUnitId, error); }
	internal static void InterstitialShown(string adUnitId) { if (OnInterstitialShownEvent != null) OnInterstitialShownEvent(adUnitId); }
	internal static void InterstitialDismissed(string adUnitId) { if (OnInterstitialDismissedEvent != null) OnInterstitialDismissedEvent(adUnitId); }
	internal static void RewardedVideoLoaded(string adUnitId) { if (OnRewardedVideoLoadedEvent != null) OnRewardedVideoLoadedEvent(adUnitId); }
	internal static void RewardedVideoShown(string adUnitId) { if (OnRewardedVideoShownEvent != null) OnRewardedVideoShownEvent(adUnitId); }
	internal static void RewardedVideoFailedToPlay(string adUnitId, string error) { if (OnRewardedVideoFailedToPlayEvent != null) OnRewardedVideoFailedToPlayEvent(adUnitId, error); }
	internal static void RewardedVideoReceivedReward(string adUnitId, string label, float amount) { if (OnRewardedVideoReceivedRewardEvent != null) OnRewardedVideoReceivedRewardEvent(adUnitId, label, amount); }
	internal static void RewardedVideoClosed(string adUnitId) { if (OnRewardedVideoClosedEvent != null) OnRewardedVideoClosedEvent(adUnitId); }
}
