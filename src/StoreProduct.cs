using System.Globalization;
using PlayFab.ClientModels;

/// <summary>
/// A real-money product of the platform store, keyed to its PlayFab catalog item. Until the
/// platform store answers, the price is the catalog's "RM" price, which PlayFab keeps in US cents.
/// </summary>
public class StoreProduct {

	public CatalogItem catalogItem;
	public string productId;
	public string storeId;
	public string priceString;
	public float price;
	public string currencyCode;

	public StoreProduct(CatalogItem catalogItem)
	{
		this.catalogItem = catalogItem;
		// The platform product ids are the catalog item ids (see Purchaser.Initialize).
		productId = catalogItem.ItemId;
		storeId = catalogItem.ItemId;
		currencyCode = "USD";

		uint cents = 0;
		if (catalogItem.VirtualCurrencyPrices != null)
			catalogItem.VirtualCurrencyPrices.TryGetValue("RM", out cents);
		price = cents / 100f;
		priceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
	}
}
