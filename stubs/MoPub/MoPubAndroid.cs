// Stand-in for the MoPub ads SDK for Unity: MoPubBase (SDK configuration, networks, mediation
// settings) and MoPubAndroid (SDK start, ad requests and shows, consent). No ad network here: the
// SDK starts, every requested ad loads, and a shown ad plays at once: shown, then (rewarded ads)
// the reward of RewardAmount, then closed/dismissed, each on a later frame through
// UnityEngine.Engine.Post. Consent: GDPR does not apply.
using System.Collections.Generic;
using UnityEngine;

public class MoPubBase
{
	public enum RewardedNetwork
	{
		AdColony,
		AdMob,
		AppLovin,
		Chartboost,
		Facebook
	}

	public struct SdkConfiguration
	{
		public string AdUnitId;
		public RewardedNetwork[] NetworksToInit;
	}

	/// <summary>Settings handed to one mediated network with a rewarded ad request.</summary>
	public class MediationSetting : Dictionary<string, object>
	{
		public class AdColony : MediationSetting
		{
		}

		public class Chartboost : MediationSetting
		{
		}
	}
}

public class MoPubAndroid : MoPubBase
{
	/// <summary>The amount a rewarded ad grants.</summary>
	const float RewardAmount = 1f;

	static bool sdkInitialized;
	static readonly HashSet<string> interstitialsLoaded = new HashSet<string>();
	static readonly HashSet<string> rewardedLoaded = new HashSet<string>();

	/// <summary>Null until the SDK has started; then false (GDPR does not apply here).</summary>
	public static bool? IsGdprApplicable
	{
		get { return sdkInitialized ? (bool?)false : null; }
	}

	public static bool ShouldShowConsentDialog
	{
		get { return false; }
	}

	public static void InitializeSdk(SdkConfiguration configuration)
	{
		Engine.Post(() => {
			sdkInitialized = true;
			MoPubManager.SdkInitialized(configuration.AdUnitId);
		});
	}

	public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds)
	{
	}

	public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
	{
	}

	public static void LoadConsentDialog()
	{
		Engine.Post(MoPubManager.ConsentDialogLoaded);
	}

	public static void ShowConsentDialog()
	{
	}

	public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "")
	{
		Engine.Post(() => {
			interstitialsLoaded.Add(adUnitId);
			MoPubManager.InterstitialLoaded(adUnitId);
		});
	}

	public static void ShowInterstitialAd(string adUnitId)
	{
		if (!interstitialsLoaded.Remove(adUnitId))
		{
			Engine.Post(() => MoPubManager.InterstitialFailed(adUnitId, "No ad loaded for this ad unit"));
			return;
		}
		Engine.Post(() => {
			MoPubManager.InterstitialShown(adUnitId);
			Engine.Post(() => MoPubManager.InterstitialDismissed(adUnitId));
		});
	}

	public static void RequestRewardedVideo(string adUnitId, List<MediationSetting> mediationSettings = null, string keywords = null, string userDataKeywords = null)
	{
		Engine.Post(() => {
			rewardedLoaded.Add(adUnitId);
			MoPubManager.RewardedVideoLoaded(adUnitId);
		});
	}

	public static bool HasRewardedVideo(string adUnitId)
	{
		return rewardedLoaded.Contains(adUnitId);
	}

	public static void ShowRewardedVideo(string adUnitId, string customData = null)
	{
		if (!rewardedLoaded.Remove(adUnitId))
		{
			Engine.Post(() => MoPubManager.RewardedVideoFailedToPlay(adUnitId, "No ad loaded for this ad unit"));
			return;
		}
		Engine.Post(() => {
			MoPubManager.RewardedVideoShown(adUnitId);
			Engine.Post(() => {
				MoPubManager.RewardedVideoReceivedReward(adUnitId, "", RewardAmount);
				Engine.Post(() => MoPubManager.RewardedVideoClosed(adUnitId));
			});
		});
	}
}
