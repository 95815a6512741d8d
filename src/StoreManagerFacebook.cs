/*
 * Builds one StoreProduct per catalog item from catalog prices and signals them at once, with no
 * platform query. A purchase needs a signed-in Facebook user and goes through canvas payment,
 * whose callback returns the store to Ready and copies cancellation and error onto the result.
 */
using System;
using System.Collections.Generic;

using Facebook.Unity;
using PlayFab.ClientModels;

/// <summary>
/// Web (Facebook canvas) store: products are priced from the catalog and purchases go through
/// Facebook canvas payments, which need a signed-in Facebook user.
/// </summary>
public class StoreManagerFacebook : StoreManager {

	public override void requestProductData(CatalogItem[] iaps, Action<string, List<StoreProduct>> completionHandler)
	{
		base.requestProductData(iaps, completionHandler);

		storeProducts.Clear();
		foreach (CatalogItem item in catalogItems)
		{
			storeProducts.Add(new StoreProduct(item));
		}
		SignalProductDataUpdated(null);
	}

	public override void purchaseConsumableProduct(string purchaseId, Action<StorePurchaseResult> completionHandler)
	{
		base.purchaseConsumableProduct(purchaseId, completionHandler);

		StoreProduct product = StoreProductWithItemId(purchaseId);
		if (!FacebookManager.IsSignedIn)
		{
			// Fails at once, leaving the state unchanged.
			SignalPurchaseComplete(new StorePurchaseResult { storeProduct = product, ErrorMessage = "Not signed in to Facebook" });
			return;
		}

		currentState = State.Purchasing;
		// Buys a quantity of 1. A null Error leaves ErrorMessage null, so an uncancelled payment
		// counts as a success.
		FB.Canvas.Pay(purchaseId, "purchaseitem", 1, callback: (IPayResult result) => {
			currentState = State.Ready;
			SignalPurchaseComplete(new StorePurchaseResult {
				storeProduct = product,
				isCancelled = result.Cancelled,
				ErrorMessage = result.Error
			});
		});
	}

	public override void restoreCompletedTransactions(Action<StorePurchaseResult> completionHandler)
	{
		purchaseRestorationAction = completionHandler;
		purchaseRestorationAction(new StorePurchaseResult());
	}
}
