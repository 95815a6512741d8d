/*
 * Answers product data and purchases each from a coroutine after responseDelay seconds, holding
 * the state at Loading or Purchasing until then. Products carry only catalog prices, and every
 * purchase ends with an error, so isSuccess is false.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using PlayFab.ClientModels;

/// <summary>
/// Simulated store for debug builds and tests: products are priced from the catalog and a
/// purchase answers after a short delay. No money is taken, so every purchase is declined.
/// </summary>
public class StoreManagerTest : StoreManager {

	/// <summary>
	/// Seconds that both coroutines wait before answering.
	/// </summary>
	public float responseDelay = 0.5f;

	public override void requestProductData(CatalogItem[] iaps, Action<string, List<StoreProduct>> completionHandler)
	{
		base.requestProductData(iaps, completionHandler);
		currentState = State.Loading;
		StartCoroutine(AnswerProductData());
	}

	IEnumerator AnswerProductData()
	{
		yield return new WaitForSeconds(responseDelay);

		storeProducts.Clear();
		foreach (CatalogItem item in catalogItems)
		{
			storeProducts.Add(new StoreProduct(item));
		}
		DebugLog("{0} test products", storeProducts.Count);
		SignalProductDataUpdated(null);
	}

	public override void purchaseConsumableProduct(string purchaseId, Action<StorePurchaseResult> completionHandler)
	{
		base.purchaseConsumableProduct(purchaseId, completionHandler);
		currentState = State.Purchasing;
		StartCoroutine(AnswerPurchase(StoreProductWithItemId(purchaseId)));
	}

	IEnumerator AnswerPurchase(StoreProduct product)
	{
		yield return new WaitForSeconds(responseDelay);

		StorePurchaseResult result = new StorePurchaseResult { storeProduct = product };
		// An unknown id gets its own message. Both branches set ErrorMessage, so the log line
		// always shows the error.
		if (product == null)
		{
			result.ErrorMessage = "Unknown product";
		}
		else
		{
			result.ErrorMessage = "Payment declined by the test store";
		}
		DebugLog("Test purchase of {0}: {1}", product == null ? "?" : product.productId, result.isSuccess ? "approved" : result.ErrorMessage);

		// Set before signalling, so the completion handler sees the store Ready.
		currentState = State.Ready;
		SignalPurchaseComplete(result);
	}

	public override void restoreCompletedTransactions(Action<StorePurchaseResult> completionHandler)
	{
		purchaseRestorationAction = completionHandler;
		purchaseRestorationAction(new StorePurchaseResult());
	}
}
