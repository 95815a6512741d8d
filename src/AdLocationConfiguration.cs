/*
 * Defines a ScriptableObject asset, loaded by name from a Resources folder, that holds separate
 * Android and iOS lists of interstitial and rewarded ad locations, each pairing a lookup id with
 * an ad unit id.
 */
using System;
using UnityEngine;

#pragma warning disable

[CreateAssetMenu(fileName = "adNetworkConfiguration", menuName = "Configs/Ad Network Configuration", order = 1)]
public class AdNetworkConfiguration : ScriptableObject {
	public Ads android = new Ads();
	public Ads iOS = new Ads();

	public static AdNetworkConfiguration Get() {
		return Resources.Load<AdNetworkConfiguration>("adNetworkConfiguration");
	}
}

[Serializable]
public class Ads {
	public AdLocation[] interstitialAds = new AdLocation[0];
	public AdLocation[] rewardedVideoAds = new AdLocation[0];
}

[Serializable]
public class AdLocation {
	public string id;
	public string adUnitId;
}
