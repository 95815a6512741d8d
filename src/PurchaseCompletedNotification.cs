/*
 * Builds the payload for the "purchaseCompleted" notification and posts it through
 * NotificationManager. Catalog-item purchases are posted at once with quantity 1. Store-item
 * purchases first fetch the matching catalog item from PlayFabManager and post from that callback,
 * so the payload carries both StoreItem and CatalogItem.
 */
using UnityEngine;
using PlayFab.ClientModels;

public class PurchaseCompletedNotification {
    public const string id = "purchaseCompleted";
    public string Source;
    public string Trigger;
    public string StoreId;
    public string CatalogId;
    public int Quantity;
    public StoreItem StoreItem;
    public CatalogItem CatalogItem;

    public bool IsRealMoneyPurchase
    {
        get
        {
            // CatalogItem is checked first, so when both are set the store item's prices are
            // ignored. A real-currency price list counts when it has any entry, and a virtual
            // price counts only under the "RM" key.
            if(CatalogItem != null)
                return (CatalogItem.RealCurrencyPrices != null && CatalogItem.RealCurrencyPrices.Count > 0) || (CatalogItem.VirtualCurrencyPrices != null && CatalogItem.VirtualCurrencyPrices.ContainsKey("RM"));
            else if(StoreItem != null)
                return (StoreItem.RealCurrencyPrices != null && StoreItem.RealCurrencyPrices.Count > 0) || (StoreItem.VirtualCurrencyPrices != null && StoreItem.VirtualCurrencyPrices.ContainsKey("RM"));
            else
                return false;
        }
    }

	public static void Post(string source, string trigger, string storeId, int quantity, StoreItem storeItem)
    {
        // Passes a null sender to the six-argument overload.
        Post(null, source, trigger, storeId, quantity, storeItem);
	}

    public static void Post(object sender, string source, string trigger, CatalogItem catalogItem)
    {
        NotificationManager.PostNotification(
            sender:sender, 
            id:id,
            data:new PurchaseCompletedNotification() { 
                Source = source,
                Trigger = trigger,
                CatalogId = catalogItem.CatalogVersion,
                Quantity = 1,
                CatalogItem = catalogItem
                });
    }

    public static void Post(object sender, string source, string trigger, string storeId, int quantity, StoreItem storeItem)
    {
        // Nothing is posted until GetCatalogItem invokes this delegate, and the payload holds
        // whatever catalog item it hands back.
        PlayFabManager.GetCatalogItem(storeItem.ItemId, delegate(CatalogItem catalogItem) { 
            NotificationManager.PostNotification(
            sender:sender,
            id: id,
            data: new PurchaseCompletedNotification()
            {
                Source = source,
                Trigger = trigger,
                StoreId = storeId,
                Quantity = quantity,
                StoreItem = storeItem,
                CatalogItem = catalogItem
            }); 
        });
    }
}
