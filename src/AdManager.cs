/*
 * Runs a single persistent MonoBehaviour that wraps the MoPub SDK for interstitial and rewarded
 * video ads, with static entry points that forward to that instance. Start wires SDK callbacks
 * into per-ad-unit loaded flags, a shared interstitial state and one pending completion handler
 * per ad kind, and defers SDK initialization until a PlayFab login event. Interstitials move
 * through request, load, show and then dismissal or failure, gated by display permission, session
 * count and a minimum spacing between shows. Rewarded videos are requested per location and report
 * a reward or an error to the stored handler. Game code learns of ad events through
 * NotificationManager posts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


#pragma warning disable
public class AdManager : MonoBehaviour
{
	private enum State
	{
		Initializing,
		RequestingAd,
		AdAvailable,
		AdComplete,
		AdFailed
	}

	public enum RewardedAdLocation
	{
		Unknown,
		CurrencyDrip,
		Test,
	}

	public const string InterstitialAdCompleted = "interstitialAdCompleted";
	public const string RewardedVideoDisplayed = "rewardedVideoDisplayed";
	public const string RewardedVideoCompleted = "rewardedVideoCompleted";
	public const string RewardedVideoDismissed = "rewardedVideoDismissed";
	public const string RewardedVideoAvailable = "rewardedVideoAvailable";

	public static event Action onInitialized;

	public bool debugMode;

	/// <summary>
	/// How long do we wait before showing the same ad again.
	/// </summary>
	public float minSecondsBetweenInterstitials = 15.0f;

	private static AdManager sharedManager;

	private State interstitialState;

	private float nextCheckTime = 0.0f;

	/// <summary>
	/// One pending callback for each ad kind; a new show overwrites the previous one.
	/// </summary>
	private System.Action interstitialCompletionHandler;
	private System.Action<string, int> incentivizedCompletionHandler;
	private List<string> rewardedVideosToPrepare;

	/// <summary>
	/// Static and keyed by ad unit; filled by interstitial events and read by
	/// Test_LoadInterstitial.
	/// </summary>
	private static Dictionary<string, bool> interstitialsLoaded = new Dictionary<string, bool>();

	/// <summary>
	/// Starts at DateTime.MinValue so the first spacing check in CanShowNewInterstitial always
	/// passes.
	/// </summary>
	DateTime lastDisplayTime = DateTime.MinValue;

	IEnumerator Start() {
        // Keeps one live instance: a second AdManager destroys its own GameObject and stops, while
        // the first survives scene loads.
        if (sharedManager != null) {
            Destroy(gameObject);
            yield break;
        }

        sharedManager = this;

        DontDestroyOnLoad(gameObject);

        // CurrencyDrip is mapped both ways only when a rewarded ad unit is configured for it;
        // otherwise IdentifierForLocation returns null and ShowIncentivizedAd reports "Invalid ad
        // location found".
        if (MoPubConfiguration.CurrencyDripCVA != null) {
            locationToAdUnit[AdManager.RewardedAdLocation.CurrencyDrip] = MoPubConfiguration.CurrencyDripCVA;
            adUnitToLocation[MoPubConfiguration.CurrencyDripCVA] = AdManager.RewardedAdLocation.CurrencyDrip;
        }

        DebugLog("Starting");
        MoPubManager.OnInterstitialClickedEvent += InterstitialClicked;
        MoPubManager.OnInterstitialDismissedEvent += InterstitialDismissed;
        MoPubManager.OnInterstitialExpiredEvent += InterstitialExpired;
        MoPubManager.OnInterstitialFailedEvent += InterstitialFailed;
        MoPubManager.OnInterstitialLoadedEvent += InterstitialLoaded;
        MoPubManager.OnInterstitialShownEvent += InterstitialShown;
        // The consent dialog loaded by CheckConsent is shown as soon as the SDK reports it ready.
        MoPubManager.OnConsentDialogLoadedEvent += () => {
            MoPubAndroid.ShowConsentDialog();
        };

        // Clearing the flag makes HasRewardedVideo false until a new load event; auto-reload units
        // request another video after two seconds through the coroutine below.
        MoPubManager.OnRewardedVideoClosedEvent += ((string adUnitId) => {
            DebugLog("RewardedVideoClosedEvent");

            loadedIncentivizedAds[adUnitId] = false;

            NotificationManager.PostNotification(RewardedVideoDismissed);

            if (IsAutoLoadRewardedAd(adUnitId)) {
                LoadRewardedVideo(adUnitId, 2.0f);
            }
        });

        MoPubManager.OnRewardedVideoExpiredEvent += ((string adUnitId) => {
            DebugLog("RewardedVideoExpiredEvent");
            loadedIncentivizedAds[adUnitId] = false;
        });

        MoPubManager.OnRewardedVideoFailedEvent += ((string adUnitId, string error) => {
            DebugLog("RewardedVideoFailedEvent: " + adUnitId);
            loadedIncentivizedAds[adUnitId] = false;
        });

        // The stored handler gets the SDK error and an amount of 0, then is cleared so it runs at
        // most once per show.
        MoPubManager.OnRewardedVideoFailedToPlayEvent += ((string adUnitId, string error) => {
            DebugLog("RewardedVideoFailedToPlayEvent");
            loadedIncentivizedAds[adUnitId] = false;

            if (incentivizedCompletionHandler != null) {
                incentivizedCompletionHandler(error, 0);
                incentivizedCompletionHandler = null;
            }
        });

        MoPubManager.OnRewardedVideoLeavingApplicationEvent += ((string adUnitId) => {
            DebugLog("RewardedVideoLeavingApplicationEvent");
            loadedIncentivizedAds[adUnitId] = false;
        });

        MoPubManager.OnRewardedVideoLoadedEvent += ((string adUnitId) => {
            DebugLog("RewardedVideoLoadedEvent: " + adUnitId);
            loadedIncentivizedAds[adUnitId] = true;
            // Ad units missing from adUnitToLocation are posted with RewardedAdLocation.Unknown.
            NotificationManager.PostNotification(this, RewardedVideoAvailable, LocationForIdentifier(adUnitId));
        });

        // The float amount is truncated for the handler, so 2.9 becomes 2, and a null error means
        // success; only this event, not the close event, completes a rewarded show successfully.
        MoPubManager.OnRewardedVideoReceivedRewardEvent += ((string rewardData, string currency, float amount) => {
            DebugLog("RewardedVideoReceivedRewardEvent");
            NotificationManager.PostNotification(RewardedVideoCompleted);

            if (incentivizedCompletionHandler != null) {
                incentivizedCompletionHandler(null, (int)amount);
                incentivizedCompletionHandler = null;
            }
        });

        MoPubManager.OnRewardedVideoShownEvent += ((string adUnitId) => {
            DebugLog("RewardedVideoShownEvent");
            NotificationManager.PostNotification(RewardedVideoDisplayed);

            // Sets the game clock back to normal speed (1.0) when the video appears.
            Time.timeScale = 1.0f;
        });

        PerformInitialSetup();

        // The login subscription is made one frame later; Initialize, and so SDK setup, runs only
        // from a login event raised after that point, and then raises onInitialized.
        yield return null;

        PlayFabManager.onLogin += () => {
            Debug.Log("PerformInitialSetup: onLogin");

            Initialize();

            if (onInitialized != null) {
                onInitialized();
            }
        };

    }

    /// <summary>
    /// Asks the Android networking class for its request queue with the application context, only
    /// to log it; each Java handle is disposed by its using block, and any exception from these
    /// calls is logged and swallowed so Start carries on.
    /// </summary>
    void PerformInitialSetup() {
        try {
            using (var networking = new AndroidJavaClass("com.mopub.network.Networking")) {
                using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                    using (var activity = player.GetStatic<AndroidJavaObject>("currentActivity")) {
                        using (var context = activity.Call<AndroidJavaObject>("getApplicationContext")) {
                            using (var requestQueue = networking.CallStatic<AndroidJavaObject>("getRequestQueue", context)) {
                                Debug.LogFormat("PerformInitialSetup: getRequestQueue: {0}", requestQueue);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e) {
			Debug.LogFormat("PerformInitialSetup: exception: {0}", e.Message);
            Debug.LogException(e);
        }
    }

    void OnDestroy() {
		// Only the registered instance clears the reference, so a duplicate destroyed in Start
		// leaves the live manager in place.
		if (sharedManager == this) {
			sharedManager = null;
		}
	}

    #region "Rewarded"

    // determines whether we should auto-preload new ads after showing an ad
    static bool IsAutoLoadRewardedAd(string adUnitId) {
        // Copies the zone array to use List.Contains; the list holds at most the CurrencyDrip ad
        // unit, so only that unit reloads automatically.
        var rewardVideos = new List<string>(MoPubConfiguration.AutoLoadRewardedZones);
        return rewardVideos.Contains(adUnitId);
    }

    #endregion

    /// <summary>
    /// The shared interstitialState does not record which unit loaded; interstitialsLoaded keeps
    /// the per-unit flag.
    /// </summary>
    public void InterstitialLoaded(string adUnitId) {
		interstitialState = AdManager.State.AdAvailable;
		DebugLog("Interstitial loaded");
		interstitialsLoaded[adUnitId] = true;
	}

	/// <summary>
	/// Marking AdFailed lets the re-request below pass the guard in _requestInterstitialAd; the
	/// request is unforced, so display permission and the first-session rule still apply.
	/// </summary>
	public void InterstitialExpired(string adUnitId) {
		DebugLog("Interstitial expired");
		interstitialState = AdManager.State.AdFailed;
		interstitialsLoaded[adUnitId] = false;
		PrepareInterstitial(false);
	}

	/// <summary>
	/// AdFailed lets _requestInterstitialAd ask again, since it refuses only while requesting or
	/// available. A show that fails still runs its completion handler, as a dismissal does.
	/// </summary>
	public void InterstitialFailed(string adUnitId, string error) {
		nextCheckTime = Time.time + 10.0f;
		interstitialState = AdManager.State.AdFailed;
		DebugLog("Interstitial failed");
		interstitialsLoaded[adUnitId] = false;

		if (interstitialCompletionHandler != null) {
			interstitialCompletionHandler();
			interstitialCompletionHandler = null;
		}
	}

	/// <summary>
	/// Keeps the screen awake during the ad until InterstitialDismissed restores the system
	/// setting; interstitialState is left unchanged here and moves on at dismissal or failure.
	/// </summary>
	public void InterstitialShown(string adUnitId) {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		DebugLog("Interstitial shown");
		interstitialsLoaded[adUnitId] = false;
	}

	public void InterstitialClicked(string adUnitId) {
		DebugLog("Interstitial clicked");
	}

	/// <summary>
	/// AdComplete lets the next _requestInterstitialAd go through; the completion handler runs
	/// before the InterstitialAdCompleted notification is posted.
	/// </summary>
	public void InterstitialDismissed(string adUnitId) {
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		DebugLog("Interstitial dismissed");
		nextCheckTime = Time.time + minSecondsBetweenInterstitials;
		interstitialState = AdManager.State.AdComplete;

		if (interstitialCompletionHandler != null) {
			interstitialCompletionHandler();
			interstitialCompletionHandler = null;
		}

		NotificationManager.PostNotification(InterstitialAdCompleted);
	}

	/// <summary>
	/// Prints only when a shared instance exists with debugMode on, while DebugLogFormat below
	/// always prints.
	/// </summary>
	static void DebugLog(string s) {
		if (sharedManager != null && sharedManager.debugMode) {
			Debug.Log("[AdManager] " + s);
		}
	}

	static void DebugLogFormat(string format, params object[] args) {
		Debug.LogFormat("[AdManager] " + format, args);
	}

	/// <summary>
	/// Shows the interstitial ad.
	/// </summary>
	/// <param name="completionHandler">Completion handler.</param>
	public static void ShowInterstitialAd(System.Action completionHandler) {
		ShowInterstitialAd(false, completionHandler);
	}

	/// <summary>
	/// Paths that do not reach the SDK call completionHandler at once without a null check, so
	/// callers must pass a handler; when an ad is shown it runs later, on dismissal or failure.
	/// </summary>
	public static void ShowInterstitialAd(bool force, System.Action completionHandler) {
		if (sharedManager != null) {
			if (CanShowNewInterstitial(force)) {
				DebugLog("Showing Interstitial Ads");
				sharedManager._ShowInterstitialAd(completionHandler);
			}
			else {
				completionHandler();
			}
		}
		else {
			DebugLog("Interstitial Ads not enabled");
			completionHandler();
		}
	}

	/// <summary>
	/// Returns null for a location with no configured ad unit; like the other static helpers here,
	/// it needs sharedManager to be set.
	/// </summary>
	static string IdentifierForLocation(AdManager.RewardedAdLocation location) {
		string id = null;
		sharedManager.locationToAdUnit.TryGetValue(location, out id);
		return id;
	}

	/// <summary>
	/// TryGetValue leaves the default enum value on a miss, which is Unknown, so unmapped ad units
	/// report Unknown.
	/// </summary>
	static RewardedAdLocation LocationForIdentifier(string adUnitId) {
		var location = RewardedAdLocation.Unknown;
		sharedManager.adUnitToLocation.TryGetValue(adUnitId, out location);
		return location;
	}

	/// <summary>
	/// In the editor no ad is shown and the handler gets a null error and amount 1. Otherwise the
	/// location must map to an ad unit whose loaded flag is set; the handler is then stored,
	/// replacing any earlier one, and completed by the reward or failed-to-play event.
	/// </summary>
	public static void ShowIncentivizedAd(RewardedAdLocation location, System.Action<string, int> completionHandler) {
		if (SystemInfoManager.IsRuntimeEditor) {
			completionHandler(null, 1);
			return;
		}

		var identifier = IdentifierForLocation(location);
		if (identifier == null) {
			Debug.LogError("[AdManager] Invalid ad location found");
			if (completionHandler != null) { completionHandler("Invalid ad location found", 0); }
			return;
		}

		if (!HasIncentivizedAd(identifier)) {
			Debug.Log("No incentivizied ad available");
			if (completionHandler != null) { completionHandler("No incentivizied ad available", 0); }
			return;
		}

		sharedManager.incentivizedCompletionHandler = completionHandler;
		DebugLog("Showing Incentivized");
		sharedManager.ShowRewardedVideo(identifier);
	}

	/// <summary>
	/// An unmapped location gives a null identifier, and HasRewardedVideo then throws
	/// ArgumentNullException instead of returning false.
	/// </summary>
	public static bool HasIncentivizedAd(RewardedAdLocation location) {
		var identifier = IdentifierForLocation(location);
		return sharedManager.HasRewardedVideo(identifier);
	}

	static bool HasIncentivizedAd(string identifier) {
		return sharedManager.HasRewardedVideo(identifier);
	}

	public static bool HasInterstitial() {
		// Reports only the shared state, so it stays true from load until dismissal or failure
		// even though InterstitialShown clears the per-unit flag.
		return sharedManager.interstitialState == State.AdAvailable;
	}

	///////////////////////////////////////////
	/// Native bridge
	///////////////////////////////////////////

	void Initialize() {
		DebugLog("Initialize");
		_initialize();
	}

	/// <summary>
	/// Prepares the interstitial.
	/// </summary>
	/// <param name="force">If set to <c>true</c>, allow in all contexts, independent of session state.</param>
	public static void PrepareInterstitial(bool force = false) {
		// Both gates are bypassed by force: ads must be allowed by AppController, and the session
		// count must exceed 1. For example, with ads allowed and SessionCount 1, an unforced call
		// only logs and returns.
		if (!AppController.AllowDisplayAds && !force) {
			DebugLog("PrepareInterstitial: Interstitials disabled by PlayerStateManager");
			return;
		}

		// skip interstitials during first session (onboarding)
		if (force || SessionManager.SessionCount > 1) {
			sharedManager._requestInterstitialAd();
		}
		else {
			Debug.Log("PrepareInterstitial: Skipping interstitial in session: " + SessionManager.SessionCount);
		}
	}

	/// <summary>
	/// Determines whether an interstitial can be show new return true.
	/// </summary>
	/// <returns><c>true</c> if this instance can show new; otherwise, <c>false</c>.</returns>
	static bool CanShowNewInterstitial(bool force = false) {
		// force bypasses both the AllowDisplayAds check and the spacing check, but never the need
		// for a loaded ad.
		if (AppController.AllowDisplayAds || force == true) {
			if (force == false) {
				// With minSecondsBetweenInterstitials at 15 and the last show 10 seconds ago,
				// timeDelta is 10, which is at most 15, so the method returns false.
				TimeSpan timeDiff = DateTime.UtcNow - sharedManager.lastDisplayTime;
				float timeDelta = (float)timeDiff.TotalSeconds;
				if (timeDelta <= sharedManager.minSecondsBetweenInterstitials) {
					DebugLog("Too soon to show new ad");
					return false;
				}
			}

			if (HasInterstitial() == false) {
				// A forced call with nothing loaded starts an unforced request and still returns
				// false, so the ad can only show on a later call.
				if (force == true) {
					PrepareInterstitial(false);
				}
				DebugLog("No display ads available");
				return false;
			}
		}
		else {
			DebugLog("Display ads disallowed");
			return false;
		}
		return true;
	}

	// the interstitial after SDK init: Invoke calls a method without parameters
	void PrepareInterstitial() {
		PrepareInterstitial(false);
	}

	// prepare all rewarded ads
	void PrepareRewardedVideos() {
		// Only CurrencyDrip is preloaded after SDK init.
		LoadRewardedVideo(RewardedAdLocation.CurrencyDrip);
	}

	/// <summary>
	/// Prepares rewarded videos.
	/// </summary>
	/// <param name="location">Location.</param>
	public static void LoadRewardedVideo(RewardedAdLocation location) {
		LoadRewardedVideos(location);
	}

	/// <summary>
	/// Locations without an ad unit are logged as errors and skipped; the rest are requested at
	/// once, and their loaded flags are set later by the loaded event.
	/// </summary>
	public static void LoadRewardedVideos(params RewardedAdLocation[] locations) {
		for (int i = 0; i < locations.Length; i++) {
			var identifier = IdentifierForLocation(locations[i]);

			if (identifier == null) {
				Debug.LogErrorFormat("[AdManager] Could not find rewarded video identifier for location: {0}", locations[i].ToString());
			}
			else {
				DebugLogFormat("Loading rewarded video ad unit: {0}", identifier);
				MoPubAndroid.RequestRewardedVideo(identifier, getMediationSettings());
			}
		}
	}

	void LoadRewardedVideo(string adUnitId, float delay) {
		StartCoroutine(LoadRewardedVideoCoroutine(adUnitId, delay));
	}

	/// <summary>
	/// The ad unit id is used directly, without the location map; the coroutine runs on this
	/// component, so it is dropped if the manager's GameObject is destroyed during the wait.
	/// </summary>
	IEnumerator LoadRewardedVideoCoroutine(string adUnitId, float delay) {
		yield return new WaitForSeconds(delay);
		MoPubAndroid.RequestRewardedVideo(adUnitId, getMediationSettings());

	}

	// TEST ADS
	public static bool Test_LoadInterstitial(string id) {
		// Returns true only once InterstitialLoaded has set the unit's flag; otherwise it resets
		// the flag, requests again and returns false, so callers poll. An id missing from the
		// configuration yields a null key, which the dictionary rejects with
		// ArgumentNullException.
		var adUnitId = MoPubConfiguration.GetValue(id);

		bool loaded = false;
		if (interstitialsLoaded.TryGetValue(adUnitId, out loaded) == true && loaded == true) {
			return true;
		}

		interstitialsLoaded[adUnitId] = false;
		MoPubAndroid.RequestInterstitialAd(adUnitId);
		return false;
	}

	public static void Test_ShowInterstitial(string id) {
		var adUnitId = MoPubConfiguration.GetValue(id);
		MoPubAndroid.ShowInterstitialAd(adUnitId);
	}

	/// <summary>
	/// Asks the SDK directly instead of loadedIncentivizedAds, and requests a load when none is
	/// ready.
	/// </summary>
	public static bool Test_LoadRewardedVideo(string id) {
		var adUnitId = MoPubConfiguration.GetValue(id);
		if (MoPubAndroid.HasRewardedVideo(adUnitId)) {
			return true;
		}

		MoPubAndroid.RequestRewardedVideo(adUnitId, getMediationSettings());
		return false;
	}

	public static void Test_ShowRewardedVideo(string id) {
		var adUnitId = MoPubConfiguration.GetValue(id);
		MoPubAndroid.ShowRewardedVideo(adUnitId);
	}

	///////////////////////////////////////////

	Dictionary<string, bool> loadedIncentivizedAds = new Dictionary<string, bool>();
	/// <summary>
	/// Inverse maps between locations and ad units, filled in Start; both must stay in step so load
	/// events post the right location.
	/// </summary>
	Dictionary<RewardedAdLocation, string> locationToAdUnit = new Dictionary<RewardedAdLocation, string>();
	Dictionary<string, RewardedAdLocation> adUnitToLocation = new Dictionary<string, RewardedAdLocation>();

	/// <summary>
	/// Reads the shared instance's flags, not this instance's; an ad unit never loaded returns
	/// false.
	/// </summary>
	bool HasRewardedVideo(string identifier) {

		if(identifier == null) {
			throw new ArgumentNullException("identifier");
		}

		bool loaded = false;
		sharedManager.loadedIncentivizedAds.TryGetValue(identifier, out loaded);
		return loaded;
	}

	void ShowRewardedVideo(string identifier) {
		MoPubAndroid.ShowRewardedVideo(identifier);
	}

	/// <summary>
	/// Builds a fresh list on each call: on iOS and Android it holds the adColonySettings entry
	/// with its pop-up or dialog options turned off, and on other platforms it is empty.
	/// </summary>
	static List<MoPubBase.MediationSetting> getMediationSettings() {
		var adColonySettings = new MoPubBase.MediationSetting.AdColony();
		var chartboostSettings = new MoPubBase.MediationSetting.Chartboost();

		var mediationSettings = new List<MoPubBase.MediationSetting>();
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			adColonySettings.Add("showPrePopup", false);
			adColonySettings.Add("showPostPopup", false);
			mediationSettings.Add(adColonySettings);
		}
		else if (Application.platform == RuntimePlatform.Android) {
			adColonySettings.Add("withConfirmationDialog", false);
			adColonySettings.Add("withResultsDialog", false);
			mediationSettings.Add(adColonySettings);
		}

		return mediationSettings;
	}

	/// <summary>
	/// Consent is re-checked each time the app resumes from pause.
	/// </summary>
	void OnApplicationPause(bool isPaused) {
		if (!isPaused) {
			CheckConsent();
		}
	}

	void CheckConsent() {
		// IsGdprApplicable is nullable, and while it is null nothing happens; the loaded dialog is
		// shown by the consent-loaded handler set in Start.
		if (MoPubAndroid.IsGdprApplicable != null) {
			if ((bool)MoPubAndroid.IsGdprApplicable && MoPubAndroid.ShouldShowConsentDialog) {
				MoPubAndroid.LoadConsentDialog();
			}
		}
	}

	void _initialize() {
		// Runs only on Android and iOS. The SDK is initialized with the first interstitial zone,
		// so at least one must be configured; an empty zone list throws IndexOutOfRangeException.
		if (SystemInfoManager.IsRuntimePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)) {

			// Init access to MoPub ads
			MoPubAndroid.InitializeSdk(configuration: new MoPubBase.SdkConfiguration {
				AdUnitId = MoPubConfiguration.AllInterstitialZones[0],
				NetworksToInit = new MoPubBase.RewardedNetwork[] {
	                MoPubBase.RewardedNetwork.AdColony,
	                MoPubBase.RewardedNetwork.AdMob,
	                MoPubBase.RewardedNetwork.AppLovin,
	                MoPubBase.RewardedNetwork.Chartboost,
		            MoPubBase.RewardedNetwork.Facebook,
				},
			});

			MoPubAndroid.LoadInterstitialPluginsForAdUnits(MoPubConfiguration.AllInterstitialZones);
			MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(MoPubConfiguration.AllRewardedZones);

			// Invoke finds methods by name, so the strings must match the parameterless
			// PrepareInterstitial and PrepareRewardedVideos; the interstitial request goes 0.1 s
			// after init and the rewarded one at 0.2 s.
			MoPubManager.OnSdkInitializedEvent += (adUnitID) => {
				CheckConsent();
				Debug.LogFormat("AllInterstitialZones: {0}", MoPubConfiguration.AllInterstitialZones.ToJson());
				Debug.LogFormat("AllRewardedZones: {0}", MoPubConfiguration.AllRewardedZones.ToJson());
				
				// request ad after init
				Invoke("PrepareInterstitial", 0.1f);
				Invoke("PrepareRewardedVideos", 0.2f);
			};
		}
	}

	void _requestInterstitialAd() {
		// Initializing, AdComplete and AdFailed allow a request, while AdAvailable and
		// RequestingAd return early, so repeated calls leave at most one outstanding request; only
		// the GameInterstitial unit is requested.
		if (interstitialState == State.AdAvailable || interstitialState == State.RequestingAd) {
			return;
		}

		DebugLog("Requesting Interstitial: " + MoPubConfiguration.GameInterstitial);
		interstitialState = State.RequestingAd;
		MoPubAndroid.RequestInterstitialAd(MoPubConfiguration.GameInterstitial);
	}

	void _ShowInterstitialAd(System.Action completionHandler) {
		// Both early exits call the handler at once, so it is never left pending when nothing is
		// shown.
		if (interstitialState != State.AdAvailable) {
			DebugLog("Skipping show: " + interstitialState);
			if (completionHandler != null) {
				completionHandler();
			}
			return;
		}

		if (!SystemInfoManager.IsRuntimePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)) {
			DebugLog("Skipping show: " + interstitialState);
			if (completionHandler != null) {
				completionHandler();
			}
			return;
		}

		// Each show replaces the stored handler. Only dismissal or a failure calls it.
		interstitialCompletionHandler = completionHandler;

		MoPubAndroid.ShowInterstitialAd(MoPubConfiguration.GameInterstitial);

		DebugLog("Setting lastDisplayTime");
		// The spacing in CanShowNewInterstitial is measured from this call, not from dismissal.
		lastDisplayTime = DateTime.UtcNow;
	}
}
