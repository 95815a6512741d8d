/*
 * Serves prices and purchases through Purchaser, the Unity IAP wrapper. requestProductData waits
 * for Purchaser to initialize if needed, then builds one StoreProduct per catalog item with the
 * platform's localized price. A purchase subscribes to Purchaser's success and failure events, and
 * FinishPurchase unsubscribes them, returns to Ready and signals the result for pendingProduct.
 */
using UnityEngine.Purchasing;

using System;
using System.Collections.Generic;

using PlayFab.ClientModels;
using Zalnorel.Backgammon.Store;

/// <summary>
/// Device store: prices and purchases go through Purchaser (Unity IAP). Product data is answered
/// once Purchaser has initialized, so the prices are the platform's localized ones.
/// </summary>
public class StoreManagerDefault : StoreManager {

	/// <summary>
	/// Product of the purchase in progress, read by both event handlers and cleared once the result
	/// is signalled.
	/// </summary>
	StoreProduct pendingProduct;

	protected override bool IsAvailable {
		get { return Purchaser.IsInitialized; }
	}

	public override void requestProductData(CatalogItem[] iaps, Action<string, List<StoreProduct>> completionHandler)
	{
		base.requestProductData(iaps, completionHandler);
		currentState = State.Loading;

		if (Purchaser.IsInitialized)
		{
			OnPurchaserInitialized();
		}
		else
		{
			// Removing before adding keeps repeated requests before initialization from
			// subscribing twice, which would rebuild the list and signal twice.
			Purchaser.PurchaserInitialized -= OnPurchaserInitialized;
			Purchaser.PurchaserInitialized += OnPurchaserInitialized;
		}
	}

	void OnPurchaserInitialized()
	{
		// Unsubscribed so a later initialization does not rebuild the list unasked.
		Purchaser.PurchaserInitialized -= OnPurchaserInitialized;

		storeProducts.Clear();
		foreach (CatalogItem item in catalogItems)
		{
			StoreProduct product = new StoreProduct(item);
			Product iap = Purchaser.Instance.myStoreController.products.WithID(item.ItemId);
			// An item the platform store lacks keeps the catalog "RM" price set by the
			// StoreProduct constructor.
			if (iap != null)
			{
				product.priceString = iap.metadata.localizedPriceString;
				product.price = (float)iap.metadata.localizedPrice;
				product.currencyCode = iap.metadata.isoCurrencyCode;
			}
			storeProducts.Add(product);
		}

		DebugLog("{0} products from the platform store", storeProducts.Count);
		SignalProductDataUpdated(null);
	}

	public override void purchaseConsumableProduct(string purchaseId, Action<StorePurchaseResult> completionHandler)
	{
		base.purchaseConsumableProduct(purchaseId, completionHandler);

		pendingProduct = StoreProductWithItemId(purchaseId);
		// Fails before the state changes or events are subscribed, so nothing needs undoing.
		if (!Purchaser.IsInitialized)
		{
			SignalPurchaseComplete(new StorePurchaseResult { storeProduct = pendingProduct, ErrorMessage = "The store is not initialized" });
			return;
		}

		currentState = State.Purchasing;
		// Removed again in FinishPurchase, so each outcome reaches only the waiting purchase.
		Purchaser.PurchaseSuccedded += OnPurchaseSucceeded;
		Purchaser.PurchaseFailed += OnPurchaseFailed;
		Purchaser.Instance.TryToBuy(new ProductModel { id = purchaseId });
	}

	void OnPurchaseSucceeded()
	{
		FinishPurchase(new StorePurchaseResult { storeProduct = pendingProduct });
	}

	void OnPurchaseFailed()
	{
		FinishPurchase(new StorePurchaseResult { storeProduct = pendingProduct, ErrorMessage = "The purchase failed" });
	}

	void FinishPurchase(StorePurchaseResult result)
	{
		Purchaser.PurchaseSuccedded -= OnPurchaseSucceeded;
		Purchaser.PurchaseFailed -= OnPurchaseFailed;
		currentState = State.Ready;
		pendingProduct = null;
		SignalPurchaseComplete(result);
	}

	/// <summary>
	/// Every product is consumable, so there is nothing to restore.
	/// </summary>
	public override void restoreCompletedTransactions(Action<StorePurchaseResult> completionHandler)
	{
		// The empty result has no error, so it reads as a success.
		purchaseRestorationAction = completionHandler;
		purchaseRestorationAction(new StorePurchaseResult());
	}

	void OnDestroy()
	{
		Purchaser.PurchaserInitialized -= OnPurchaserInitialized;
		Purchaser.PurchaseSuccedded -= OnPurchaseSucceeded;
		Purchaser.PurchaseFailed -= OnPurchaseFailed;
	}
}
