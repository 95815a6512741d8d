/*
 * Routes purchases down three paths: special offers and real-money items go through the platform
 * store via StoreManager, and virtual-currency items are bought directly with PlayFab. Each path
 * reports once through an Action<PurchaseResult> built from PurchaseResult's factory members:
 * success carrying the catalog bundle, cancelled, in progress, or a typed error. After a
 * successful purchase the code looks up the catalog item, logs analytics on the real-money paths
 * and posts PurchaseCompletedNotification. Start requests real-money product data each time the
 * "playfabLogin" notification fires. StoreIdentifier maps short store codes to platform checks.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System;
using PlayFab;
using PlayFab.ClientModels;
using Newtonsoft.Json;

/// In-App Purchase Manager
public class PurchaseManager : MonoBehaviour
{
	public const string SpecialOfferPurchaseNotification = "PurchaseManager.SpecialOfferPurchaseNotification";
	private const string HasLoggedPreviousPurchaseKey = "pm:hasLoggedPreviousPurchase";
	public bool debugMode;
	/// <summary>
	/// Assigned by every Awake, so the latest instance wins. It is the sender for posted purchase
	/// notifications.
	/// </summary>
	private static PurchaseManager sharedManager = null;

	void Awake()
	{
		sharedManager = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		Debug.Log("Loading purchases...");
		StoreManager.sharedManager.debugMode = debugMode;
		// Product data is requested only after login, with the PlayFab real-money catalog as
		// input. Errors are only logged.
		NotificationManager.AddObserver("playfabLogin", (n) => {
			PlayFabManager.GetRealMoneyCatalogItems((items) => {
				StoreManager.sharedManager.requestProductData(items, (string error, List<StoreProduct> products) => {
					if(error != null) {
						Debug.LogError("Error loading purchases: " + error);
					}
				});
			});
		});
	}

	private static void DumpProducts(List<StoreProduct> products) {
		Debug.Log(JsonConvert.SerializeObject(products));
	}

	public static List<string> PurchasedItems {
		get {
			return PlayFabManager.PurchasedItems;
		}
	}

	public static string PreviousPurchaseId() {
		string id = null;
		var items = PurchasedItems;
		if(items.Count > 0) {
			// The last entry in PurchasedItems counts as the previous purchase, and the result is
			// null when the list is empty.
			id = items[items.Count-1];
		}
		return id;
	}

	/// Returns true if the previous purchase has been logged,
	/// automatically returns true unless HasLoggedPreviousPurchase is set to false
	public static bool HasLoggedPreviousPurchase {
		get {
			// A missing key reads as true, so nothing is pending until a purchase stores false.
			if(PlayerPrefs.HasKey(HasLoggedPreviousPurchaseKey)) {
				return PlayerPrefs.GetInt(HasLoggedPreviousPurchaseKey) != 0;
			}

			return true;
		}

		set {
			PlayerPrefs.SetInt(HasLoggedPreviousPurchaseKey, value ? 1 : 0);
		}
	}

	/// Make a purchase via PlayFab's special offers
	public static void MakeSpecialOfferPurchase(string triggerId, ItemInstance offerItem, OfferCustomData customData, Action<PurchaseResult> handler)
	{
		if (StoreManager.IsStoreAvailable)
		{
			// The platform product is found by the offer's purchaseItem, not by the offer
			// instance's own item id.
			StoreProduct sp = StoreManager.GetStoreProduct(customData.purchaseItem);
			Action<StorePurchaseResult> callback = (result) =>
			{
				// Checks run in order: cancelled, asynchronous, success, then any other failure.
				if (result.isCancelled)
				{
					handler(PurchaseResult.UserCancelled);
				}
				else if (result.isAsynchronous)
				{
					handler(PurchaseResult.InProgress);
				}
				else if (result.isSuccess)
				{
					// Earn the bundle that the player purchased
					PlayFabManager.GetCatalogItem(customData.purchaseItem, (PlayFab.ClientModels.CatalogItem catalogItem) =>
					{
						// Marks the new purchase as not yet logged before the offer is consumed.
						HasLoggedPreviousPurchase = false;

						var consumeItemRequest = new ConsumeItemRequest();
						consumeItemRequest.ConsumeCount = 1;
						consumeItemRequest.ItemInstanceId = offerItem.ItemInstanceId;
						
						// One unit of the offer instance is consumed. A consume error is only
						// logged, and the flow still reloads and reports success.
						PlayFabManager.ConsumeItem(consumeItemRequest, (consumeResult, error) => {
							if(error != null) {
								Debug.LogErrorFormat("Failed to consume offer: {0}", error.ErrorMessage);
							}
							

							// Analytics, notifications and the handler run only inside the reload
							// callback, after consumption was attempted.
							PlayFabManager.ReloadInventory ((s) =>{
								AnalyticsManager.LogPurchase(sp, "Offer", triggerId);
								AnalyticsManager.Log_Offer_Purchased(offerItem, customData, triggerId);
								AnalyticsManager.LogHealthEvent("PurchaseManager_Purchase", "result", "success", "success", customData.purchaseItem);

								// Post Notification
								PurchaseCompletedNotification.Post(sharedManager, "Offer", triggerId, catalogItem);
								NotificationManager.PostNotification(null, SpecialOfferPurchaseNotification, offerItem);
								
								// Return Result
								handler(PurchaseResult.Success(catalogItem.Bundle));
							});
						});
						
					});
				}
				else
				{
					AnalyticsManager.LogHealthEvent("PurchaseManager_Purchase", "result", "failed", "error", result.ErrorMessage);
					// Any other store failure is reported as InvalidIdentifier, carrying the
					// store's message.
					handler(new PurchaseResult(PurchaseResult.Error.InvalidIdentifier, result.ErrorMessage));
				}
			};
			
			// The callback is built first. With no product, the handler gets ItemUnavailable and
			// no purchase starts.
			if (sp == null)
			{
				handler(PurchaseResult.ItemUnavailable);
			}
			else
			{
				StoreManager.sharedManager.purchaseConsumableProduct(customData.purchaseItem, callback);
			}
		}
		else
		{
			handler(PurchaseResult.ItemUnavailable);
		}
	}

	/// Make a purchase for an item that can be bought for real money
	public static void MakeRealMoneyPurchase(string storeId, StoreItem storeItem, string source, string trigger, Action<PurchaseResult> handler)
	{
		if (StoreManager.IsStoreAvailable)
		{
			StoreProduct sp = StoreManager.GetStoreProduct(storeItem.ItemId);
			Action<StorePurchaseResult> callback = (result) =>
			{
				if (result.isCancelled)
				{
					handler(PurchaseResult.UserCancelled);
				}
				else if (result.isAsynchronous)
				{
					handler(PurchaseResult.InProgress);
				}
				else if (result.isSuccess)
				{
					// Report purchase back to PlayFab
					PlayFabManager.GetCatalogItem(storeItem.ItemId, (PlayFab.ClientModels.CatalogItem catalogItem) =>
					{
						// Unlike the offer path, nothing is consumed and the inventory is not
						// reloaded before the handler.
						HasLoggedPreviousPurchase = false;
						AnalyticsManager.LogPurchase(sp, source, trigger);
						AnalyticsManager.LogHealthEvent("PurchaseManager_Purchase", "result", "success", "success", storeItem.ItemId);
						
						// Post Notification
						PurchaseCompletedNotification.Post(sharedManager, source, trigger, storeId, 1, storeItem);
						
						// Return Result
						handler(PurchaseResult.Success(catalogItem.Bundle));
					});
				}
				else
				{
					AnalyticsManager.LogHealthEvent("PurchaseManager_Purchase", "result", "failed", "error", result.ErrorMessage);
					handler(new PurchaseResult(PurchaseResult.Error.InvalidIdentifier, result.ErrorMessage));
				}
			};

			if (sp == null)
			{
				handler(PurchaseResult.ItemUnavailable);
			}
			else
			{
				StoreManager.sharedManager.purchaseConsumableProduct(storeItem.ItemId, callback);
			}
		}
		else
		{
			handler(PurchaseResult.ItemUnavailable);
		}
	}

	/// Retrieve a store item for a given product id,
	/// this is used for directly clicked purchase items such as from slides
	private static void GetStoreItem(string storeId, string itemId, Action<StoreItem, PlayFabError> handler)
	{
		// Load the item from the store table
		PlayFabManager.GetStore(storeId, (store, error) => {
			StoreItem storeItem = null;
			if (error == null)
			{
				// The loop does not stop at a match, so with duplicate ids the last one wins.
				for (int i = 0; i < store.items.Count; i++)
				{
					if (store.items[i].ItemId == itemId)
					{
						storeItem = store.items[i];
					}
				}
			}

			// storeItem stays null when the id is absent or the request failed.
			handler(storeItem, error);
		});
	}

	public static void Purchase(string storeId, string itemId, string source, string trigger, Action<PurchaseResult> handler)
	{
		GetStoreItem(storeId, itemId, (storeItem, error) => {
			if(error == null && storeItem != null) {
				Purchase(storeId, storeItem, source, trigger, handler);
			} else {
				// A missing item without a PlayFab error maps to ItemUnavailable. A PlayFab error
				// is converted by FromError.
				handler(error == null ? PurchaseResult.ItemUnavailable : PurchaseResult.FromError(error));
			}
		});
	}

	public static void Purchase(string storeId, StoreItem storeItem, string source, string trigger, Action<PurchaseResult> handler)
	{
		Purchase(storeId, storeItem, 1, source, trigger, handler);
	}

	public static void Purchase(string storeId, StoreItem storeItem, int quantity, string source, string trigger, Action<PurchaseResult> handler)
	{
		// Funds are checked locally before any network call, so a shortfall never reaches PlayFab.
		if (!CurrencyManager.HasSufficientFunds(storeItem, quantity))
		{
			handler(PurchaseResult.InsufficentFunds);
			return;
		}

		// Get the cost of the item
		VirtualCurrencyPrice cost = storeItem.CostForQuantity(quantity);

		// Make the purchase
		PlayFabManager.PurchaseItem(quantity, storeItem.ItemId, storeId, cost, (items, error) =>
		{
			// Purchase occurred successfully
			if (error == null)
			{
				// Get the catalog item
				PlayFabManager.GetCatalogItem(storeItem.ItemId, (PlayFab.ClientModels.CatalogItem catalogItem) =>
				{
					// Return the result
					handler(PurchaseResult.Success(catalogItem.Bundle));

					// Post notification
					PurchaseCompletedNotification.Post(sharedManager, source, trigger, storeId, quantity, storeItem);
				});
			}
			else // An error occurred during purchase
			{
				handler(PurchaseResult.FromError(error));
			}
		});
	}

	/// Retrieves a catalog item by id, only looks in the default catalog
	public static PlayFab.ClientModels.CatalogItem GetCatalogItem(string id)
	{
		return PlayFabManager.GetItemFromDefaultCatalog(id);
	}

	/// Returns true if an item is currently discounted
	public static bool IsDiscountedItem(PlayFab.ClientModels.CatalogItem item)
	{
		if (item != null && item.Tags != null)
		{
			return item.Tags.Contains("Discounted");
		}

		return false;
	}

	/// Gets a formatted string for the cost of an item with real money
	public static string GetReadMoneyCost(PlayFab.ClientModels.CatalogItem item)
	{
		StoreProduct sp = StoreManager.GetStoreProduct(item.ItemId);
		return sp.priceString;
	}

	/// Gets promotional text for an item, if there is any
	public static string GetItemPromoText(PlayFab.ClientModels.CatalogItem item)
	{
		string result = null;
		if (item.CustomData != null)
		{
			// Promo text comes from the parsed custom data. It is null when the item has no custom
			// data.
			CatalogItemCustomData customData = CatalogItemCustomData.Parse(item.CustomData);
			result = customData.promo;
		}
		return result;
	}
}

public class PurchaseResult
{
	public enum Error {
		Unknown,
		None,
		InvalidIdentifier,
		NotSupported,
		InsuffientFunds,
		Unavailable,

		HttpServerDown,
		HttpClientError,
		HttpUnknown,

		PfAccountBanned,
		PfUnknown
	};

	public string ErrorMessage;
	/// <summary>
	/// Defaults to None, so the cancelled, in-progress and success factories count as non-errors.
	/// </summary>
	public Error ErrorType = Error.None;
	public bool isCancelled;
	public bool inProgress;
	public PlayFab.ClientModels.CatalogItemBundleInfo bundleInfo;
	public PlayFabError playFabError;

	/// <summary>
	/// Private, so outside code builds results through the factory members or the typed
	/// constructor.
	/// </summary>
	PurchaseResult() {

	}

	public PurchaseResult(Error type, string message) 
	{
		this.ErrorType = type;
		this.ErrorMessage = message;
	}

	public bool isError {
		get {
			return ErrorType != Error.None;
		}
	}

	public bool isSuccess {
		get {
			// A cancelled result has no error but still is not a success. The same holds for an
			// in-progress result.
			return !isError && !isCancelled && !inProgress;
		}
	}

	static PurchaseResult.Error ErrorFromPlayFabError(PlayFabError error)
	{
		PurchaseResult.Error errorType = Error.Unknown;

		// The HTTP code is checked first: 503 gives HttpServerDown, 404 gives HttpClientError and
		// 302 gives HttpUnknown. Only a 200 consults the PlayFab code, mapping AccountBanned to
		// PfAccountBanned and everything else to PfUnknown.
		if (error.HttpCode != 200) {
			if (error.HttpCode >= 500) {
				errorType = Error.HttpServerDown;
			} else if (error.HttpCode >= 400) {
				errorType = Error.HttpClientError;
			} else {
				errorType = Error.HttpUnknown;
			}
		} else {
			switch (error.Error) {
			case PlayFabErrorCode.AccountBanned:
				errorType = Error.PfAccountBanned;
				break;
			default:
				errorType = Error.PfUnknown;
				break;
			}
		}

		return errorType;
	}

	static public PurchaseResult InvalidIdentifier
	{
		get
		{
			return new PurchaseResult(Error.InvalidIdentifier, "Product identifier not found");
		}
	}

	static public PurchaseResult NotSupported
	{
		get
		{
			// Built with the InvalidIdentifier error type.
			return new PurchaseResult(Error.InvalidIdentifier, "This feature is not not currently supported");
		}
	}

	static public PurchaseResult InsufficentFunds
	{
		get
		{
			return new PurchaseResult(Error.InsuffientFunds, "You have insufficient funds");
		}
	}

	static public PurchaseResult ItemUnavailable
	{
		get
		{
			return new PurchaseResult(Error.Unavailable, "The product you selected is currently unavailable");
		}
	}

	static public PurchaseResult UserCancelled
	{
		get
		{
			return new PurchaseResult
			{
				isCancelled = true
			};
		}
	}

	static public PurchaseResult InProgress
	{
		get
		{
			return new PurchaseResult
			{
				inProgress = true
			};
		}
	}

	static public PurchaseResult FromError(PlayFabError error)
	{
		return new PurchaseResult
		{
			playFabError = error,
			ErrorMessage = error.ErrorMessage,
			ErrorType = ErrorFromPlayFabError(error)
		};
	}

	static public PurchaseResult Success(CatalogItemBundleInfo info)
	{
		return new PurchaseResult
		{
			bundleInfo = info
		};
	}
}

/// Stores display the cost of items differently depending on what system they
/// are selling in. This class holds the name of each of these systems as well as
/// a convience function for checking which one of these each store is using to price
/// it's items.
[JsonObject(MemberSerialization.OptIn)]
public class StoreIdentifier
{
	[JsonProperty]
	public string store;
	[JsonProperty]
	public string id;

	public bool IsAmazon
	{
		get
		{
			// Codes are compared exactly and case-sensitively. IsIOS and IsMac test the same code,
			// so they are true together.
			return store == "amzn";
		}
	}
	public bool IsGoogle
	{
		get
		{
			return store == "goog";
		}
	}
	public bool IsIOS
	{
		get
		{
			return store == "aapl";
		}
	}
	public bool IsMac
	{
		get
		{
			return store == "aapl";
		}
	}
	public bool IsWindows
	{
		get
		{
			return store == "wind";
		}
	}
	public bool IsFacebook
	{
		get
		{
			return store == "face";
		}
	}
}
