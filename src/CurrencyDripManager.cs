/*
 * Singleton MonoBehaviour that tracks the player's timed currency drip and its optional
 * rewarded-video bonus, and exposes them through static members. Once both ad initialization and
 * PlayFab login have fired, Initialize loads the drip from inventory. Assigning the drip starts a
 * catalog lookup that fills in the amount and calls UpdateState, which derives the state from the
 * remaining time and ad availability and posts StateUpdatedNotification when it changes. Update
 * polls the timer while waiting. Collect and ShowCVA replace the held item with the server's
 * updated one, which restarts that lookup.
 */
using UnityEngine;
using System;
using PlayFab;
using PlayFab.ClientModels;
using Newtonsoft.Json;

public class CurrencyDripManager : MonoBehaviour {
	public enum State {
		Unknown,
		Available,
		AvailableCVA,
		Cooldown,
	}
		
	public const string StateUpdatedNotification = "CurrencyDripManager.StateUpdatedNotification";

	/// <summary>
	/// Set in Awake, and every static member reads through it, so those members need a manager to
	/// have woken; TimeToAvailable and SoftCurrencyAmount also need a drip item to be held.
	/// </summary>
	private static CurrencyDripManager sharedManager;

	private State state;

	public static State CurrentState {
		get {
			return sharedManager.state;
		}
	}

	public static TimeSpan TimeToAvailable {
		get {
			return sharedManager.currencyDripItem.TimeToAvailable;
		}
	}

	public static uint SoftCurrencyAmount {
		get {
			return sharedManager.currencyDripItem.SoftCurrencyAmount;
		}
	}

	private CurrencyDripInventoryItem _currencyDripItem;

	private CurrencyDripInventoryItem currencyDripItem {
		get {
			return _currencyDripItem;
		}
		// Assigning a non-null item starts an asynchronous catalog lookup that fills in
		// SoftCurrencyAmount and then recomputes the state, so the amount reads as zero until that
		// callback runs, and stays zero when no catalog item matches.
		set {
			_currencyDripItem = value;
			if (value == null) {
				return;
			}
			GetCurrencyDripItem(delegate(CurrencyDripCatalogItem item) {
				if (item != null) {
					_currencyDripItem.SoftCurrencyAmount = item.SoftCurrency;
				}
				UpdateState();
			});
		}
	}
	private void GetCurrencyDripItem(Action<CurrencyDripCatalogItem> handler) {
		PlayFabManager.GetCatalog(delegate(CatalogItem[] catalogItems) {
			CurrencyDripCatalogItem foundItem = null;
			catalogItems.each(delegate(CatalogItem catalogItem) {
				if (catalogItem.ItemClass == "CurrencyDrip") {
					CurrencyDripCatalogItem currencyDripItem = new CurrencyDripCatalogItem(catalogItem);
					var cohort = ABTestManager.GetCurrencyDripTable();
					// Keeps only items for the player's A/B cohort at or below their level and
					// prefers the highest level: with player level 7 and items at levels 1, 5 and
					// 10, level 5 wins, and on a tie the first one seen stays.
					if (currencyDripItem.customData != null && currencyDripItem.customData.cohort == cohort && currencyDripItem.customData.level <= ProgressionManager.Level) {
						if (foundItem == null) {
							foundItem = currencyDripItem;
						} else if (foundItem.customData.level < currencyDripItem.customData.level) {
							foundItem = currencyDripItem;
						}
					}
				}
			});

			// The handler runs even when nothing matched, and then receives null.
			handler(foundItem);
		});
	}


	void Awake () {
		sharedManager = this;
		DontDestroyOnLoad(gameObject);

		AdManager.onInitialized += OnAdManagerInitialized;
		PlayFabManager.onLogin += OnPlayFabLogin;
	}
	void OnDestroy() {
		AdManager.onInitialized -= OnAdManagerInitialized;
		PlayFabManager.onLogin -= OnPlayFabLogin;
	}

	private bool playFabReady = false;
	private bool adManagerReady = false;

	void OnAdManagerInitialized() {
		adManagerReady = true;
		Initialize();
	}
	void OnPlayFabLogin() {
		playFabReady = true;
		Initialize();
	}

	private void Initialize() {
		// Both events must have arrived, in either order, before the drip is loaded.
		if (!playFabReady || !adManagerReady) {
			return;
		}

		Debug.Log("CDM: Initialize");
		currencyDripItem = GetCurrencyDrip();

		// CurrentState here may not yet reflect the new item, because the state is set by the
		// catalog callback that the assignment above starts; a fresh manager still reads Unknown.
		if (CurrentState == State.Cooldown && currencyDripItem.CVAEnabled) {
			Debug.Log("CDM: Requesting video");
			AdManager.LoadRewardedVideo(AdManager.RewardedAdLocation.CurrencyDrip);
		}

		NotificationManager.AddObserver("pfm:inventoryUpdated", delegate(Notification n) {
			// Only fills in the drip when none is held yet, such as when it first shows up in
			// inventory.
			if (currencyDripItem == null) {
				Debug.Log("CDM: Inventory updated");

				currencyDripItem = GetCurrencyDrip();
			}
		});
		NotificationManager.AddObserver("rewardedVideoAvailable", delegate(Notification n) {
			AdManager.RewardedAdLocation location = (AdManager.RewardedAdLocation)n.data;
			if(location == AdManager.RewardedAdLocation.CurrencyDrip) {
				Debug.Log("CDM: RewardedVideo Available");
				UpdateState();
			}
		});
		NotificationManager.AddObserver("LocalNotificationManager.ScheduleNotification", delegate(Notification n) {
			if (currencyDripItem == null) {
				return;
			}
			// The local notification is scheduled only while a cooldown remains, and it fires when
			// the drip becomes available.
			if (TimeToAvailable.TotalSeconds <= 0) {
				return;
			}
			string amount = currencyDripItem.SoftCurrencyAmount.ToStringC();
			string body = LocalizationManager.GetLocalizedString("STRING_CURRENCYDRIP_NOTIFICATION", amount);
			LocalNotificationManager.CreateNotification(TimeToAvailable, body, body, body);
		});
	}

	private void UpdateState() {
		Debug.LogFormat("CDM: UpdateState ({0})", state);
		State prevState = state;

		// With time remaining, the state is AvailableCVA when a video is ready and Cooldown
		// otherwise; with no time remaining it is Available, whatever the ads are doing.
		if (currencyDripItem.TimeToAvailable.TotalSeconds > 0) {
			if (AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip)) {
				state = State.AvailableCVA;
			}
			else {
				state = State.Cooldown;

				// Requesting a video during cooldown lets a later rewardedVideoAvailable
				// notification move the state to AvailableCVA.
				if(currencyDripItem.CVAEnabled) {
					Debug.Log("CDM: CVAEnabled: Requesting new Ad");
					AdManager.LoadRewardedVideo(AdManager.RewardedAdLocation.CurrencyDrip);
				}
			}
		}
		else {
			state = State.Available;
		}

		// Observers are notified only when the state really changes, so repeated calls with the
		// same outcome post nothing.
		if (prevState != state) {
			Debug.LogFormat("CDM: state updated ({0})", state);
			NotificationManager.PostNotification(StateUpdatedNotification);
		}
	}

	void Update() {
		// The Available state is not polled; only the two waiting states are rechecked each frame
		// until the timer reaches zero.
		if (state == State.Cooldown || state == State.AvailableCVA) {
			if(currencyDripItem.TimeToAvailable.TotalSeconds <= 0) {
				UpdateState();
			}
		}
	}

	private CurrencyDripInventoryItem GetCurrencyDrip() {
		CurrencyDripInventoryItem result = null;
		// Returns null when the drip is not in inventory.
		ItemInstance itemInstance = PlayFabDataStore.InventoryItemForId("currency.drip");

		if (itemInstance != null) {
			result = new CurrencyDripInventoryItem(itemInstance);
		}

		return result;
	}

	[JsonObject]
	private class CurrencyDripCatalogItem {
		public CatalogItem catalogItem;
		public CurrencyDripCatalogItemCustomData customData;  

		public CurrencyDripCatalogItem(CatalogItem catalogItem) {
			this.catalogItem = catalogItem;
			// Without custom data, customData stays null, and GetCurrencyDripItem skips such
			// items.
			if (catalogItem.CustomData != null) {
				this.customData = CurrencyDripCatalogItemCustomData.Parse(catalogItem.CustomData);
			}
		}

		public uint SoftCurrency {
			get {
				// Reads the SC amount from the item's bundle.
				return catalogItem.Bundle.BundledVirtualCurrencies["SC"];
			}
		}
	}

	/// <summary>
	/// Opt-in serialization limits parsing to level and cohort, and other JSON keys are ignored.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	private class CurrencyDripCatalogItemCustomData {
		[JsonProperty]
		public int level;
        [JsonProperty]
        public string cohort;

        public static CurrencyDripCatalogItemCustomData Parse(string json) {
			return JsonConvert.DeserializeObject<CurrencyDripCatalogItemCustomData>(json);
		}
	}

    public static void Collect(Action<Rewards> handler) {
		// On a PlayFab or script error the failure is only logged, and the handler is never
		// called.
		PlayFabManager.CollectCurrencyDrip(sharedManager.currencyDripItem.itemInstance.ItemInstanceId, delegate(CollectCurrencyDripResult result, PlayFabError error) {
			if (error != null) {
				Debug.LogError(error);
			}
			else if (result.IsError) {
				Debug.LogError(result.error);
			}
			else {
				AnalyticsManager.Log_CurrencyDrip_Collection("MainMenu");
				LocalUserSettings.LastCVACollectionSession = SessionManager.SessionCount;
				LocalUserSettings.LastCVACollectionMMSession = LocalUserSettings.MainMenuSessionCount;
				// Replacing the item with the server's new one restarts the catalog lookup and
				// state update in the setter.
				sharedManager.currencyDripItem = new CurrencyDripInventoryItem(result.NewCurrencyDrip);
				handler(Rewards.Parse(result.VirtualCurrencies));
				PlayFabManager.ReloadInventory(null);
			}
		});
	}

    public static void ShowCVA(Action<Rewards> handler) {
		Debug.Log("CDM: ShowCVA");
		AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip, delegate(string error, int amount) {
			if (error == null) {
				var overlay = ActivityOverlay.Show(null);

				Debug.Log("CDM: CollectCurrencyDripCVA");
				PlayFabManager.CollectCurrencyDripCVA(sharedManager.currencyDripItem.itemInstance.ItemInstanceId, delegate(CollectCurrencyDripCVAResult result, PlayFabError collectError) {
					// The overlay is dismissed before either outcome is handled.
					overlay.Dismiss();

					if (collectError == null && !result.IsError) {
						Debug.Log("CDM.ShowCVA: Rewarding CVA");
						var rewards = Rewards.Parse(result.VirtualCurrencies);
						sharedManager.currencyDripItem = new CurrencyDripInventoryItem(result.UpdatedCurrencyDrip);
						AnalyticsManager.Log_CurrencyDripCVA_Collection("MainMenu", true);
						handler(rewards);
						PlayFabManager.ReloadInventory(null);
					} else {
						if (collectError != null) {
							Debug.LogErrorFormat("CDM.ShowCVA: playfab error: {0}", collectError.ErrorMessage);
						}
						else {
							Debug.LogErrorFormat("CDM.ShowCVA: cloudscript error: {0}", result.error);
						}
						AnalyticsManager.Log_CurrencyDripCVA_Collection("MainMenu", false);
						// Both failure paths here, and a failed ad in the outer branch, report to
						// the handler with null.
						handler(null);
					}
				});
			} else {
				Debug.LogErrorFormat("CDM.ShowCVA: ShowIncentivizedAd Failed: {0}", error);
				handler(null);
			}
		});
	}
}
