using UnityEngine.Purchasing;
using Zalnorel.Backgammon.Store;

/// <summary>
/// Receipt data of a completed Unity IAP purchase in the form receipt validation needs: the
/// Google Play purchase JSON and its signature, with the price paid.
/// </summary>
public class StoreReceipt {

	public string Receipt;
	public string Signature;
	public decimal purchasePrice;
	public string currencyCode;

	public StoreReceipt(Product product)
	{
		GooglePurchase purchase = GooglePurchase.FromJson(product.receipt);
		Receipt = purchase.PayloadData.json;
		Signature = purchase.PayloadData.signature;
		purchasePrice = product.metadata.localizedPrice;
		currencyCode = product.metadata.isoCurrencyCode;
	}
}
