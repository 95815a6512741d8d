/*
 * Builds, once per run, a map from configuration ids to ad unit ids for the current store build,
 * plus lists of every configured interstitial and rewarded ad unit. Google Play and iOS builds
 * read their half of the AdNetworkConfiguration asset; any other build gets two fixed map entries
 * and empty zone lists. AdManager reads ad units through GetValue and the properties below.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/* MoPub Ad Zones
 * Set these zone identifiers in the AdLocationConfiguration.
 */
class MoPubConfiguration {

	const string INTERSTITIAL_GAME = "INTERSTITIAL_GAME";
	const string CURRENCY_DRIP_CVA = "CURRENCY_DRIP_CVA";

	static Dictionary<string, string> identifiers = new Dictionary<string, string>();
	static List<string> interstitialIdentifiers = new List<string>();
	static List<string> rewardedIdentifiers = new List<string>();

	/// <summary>
	/// Runs once, before the first member access, so every later read sees the same results.
	/// </summary>
	static MoPubConfiguration() {
		AdNetworkConfiguration networkConfig = AdNetworkConfiguration.Get(); 

		identifiers = new Dictionary<string, string>();
		Ads configuration = null;

		if (SystemInfoManager.IsGooglePlay) {
			configuration = networkConfig.android;
		}
		else if (SystemInfoManager.IsBuildIOS) {
			configuration = networkConfig.iOS;
		}

		// no ad config found, preload default android identifiers
		if(configuration == null) {
			// These defaults fill only the map, so AllInterstitialZones and AllRewardedZones stay
			// empty.
			identifiers = new Dictionary<string, string>() {
				{ INTERSTITIAL_GAME, "YOUR_INTERSTITIAL_AD_UNIT_ID"},
				{ CURRENCY_DRIP_CVA, "YOUR_REWARDED_AD_UNIT_ID"},
			};

		} else {
			// preload interstitial ads
			for (int i = 0; i < configuration.interstitialAds.Length; i++) {
				var ad = configuration.interstitialAds[i];
				// Interstitial ids starting with "TEST_" are skipped outside debug builds;
				// rewarded ids are not filtered.
				if (ad.id.StartsWith("TEST_", StringComparison.InvariantCulture) && !DebugManager.IsDebug) { continue; }
				// A repeated id keeps its last ad unit in the map, but every ad unit is still
				// added to its zone list.
				identifiers[ad.id] = ad.adUnitId;
				interstitialIdentifiers.Add(ad.adUnitId);
			}

			// preload rewarded video ads
			for (int j = 0; j < configuration.rewardedVideoAds.Length; j++) {
				var ad = configuration.rewardedVideoAds[j];
				identifiers[ad.id] = ad.adUnitId;
				rewardedIdentifiers.Add(ad.adUnitId);
			}
		}

		Debug.Log("[AdManager] MoPubConfiguration: " + JsonConvert.SerializeObject(identifiers));
	}

	/// <summary>
	/// Returns null for an unknown id.
	/// </summary>
	public static string GetValue(string id) {
		string identifier = null;
		if (identifiers != null) {
			identifiers.TryGetValue(id, out identifier);
		}
		return identifier;
	}

	public static string GameInterstitial {
		get {
			return GetValue(INTERSTITIAL_GAME);
		}
	}

	public static string CurrencyDripCVA {
		get {
			return GetValue(CURRENCY_DRIP_CVA);
		}
	}

	public static string[] AllInterstitialZones {
		get {
			return interstitialIdentifiers.ToArray();
		}
	}

	public static string[] AllRewardedZones {
		get {
			return rewardedIdentifiers.ToArray();
		}
	}

	/// <summary>
	/// Zones are to be preloaded after viewing an ad in that zone
	/// </summary>
	public static string[] AutoLoadRewardedZones {
		get {
			// Builds a new array on each read, holding the CurrencyDrip ad unit when one is
			// configured.
			var rewardedIdentifiers = new List<string>();
			if (CurrencyDripCVA != null) {
				rewardedIdentifiers.Add(CurrencyDripCVA);
			}
			return rewardedIdentifiers.ToArray();
		}
	}
}
