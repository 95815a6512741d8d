/*
 * Turns a PlayFab store into a sorted list of products and passes it to a subclass, which builds
 * the panels. A subclass calls Init before it reads storesID, requests the store, and passes
 * OnStoreLoaded as the callback. OnStoreLoaded keeps the store and then calls CreatePanels.
 * ReloadInfo, run from CreatePanels, fills each product's image, flags and discount, then sorts
 * the list.
 */
#region

using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

#endregion

namespace Zalnorel.Backgammon.Store
{
    /// <summary>
    /// Shows the products of a PlayFab store as panels. The store lists which catalog items are on
    /// show and at what price; the catalog item's custom data gives the panel image and badges.
    /// </summary>
    public abstract class StoreDisplayBase : MonoBehaviour
    {
        [SerializeField] protected Transform conteiner;
        [SerializeField] protected StoreCheckout checkout;
        [SerializeField] protected GameObject panelToDisplay;

        protected Dictionary<ItemStoreType, string> storesID;
        protected PlayfabStore store;

        protected void Init()
        {
            // Init can run on every load, but the map is only built the first time.
            if (storesID != null)
                return;

            storesID = new Dictionary<ItemStoreType, string>
            {
                { ItemStoreType.PowerUps, "PowerUpStore" },
                { ItemStoreType.Coins, "CoinStore" },
                { ItemStoreType.Bundles, "BundleStore" },
                { ItemStoreType.NewPlayerOffer, "NewPlayerOfferStore" }
            };
        }

        protected virtual void OnStoreLoaded(PlayfabStore store, PlayFabError error)
        {
            // The loading indicator is dismissed before the error check, so it also closes when
            // the load fails.
            checkout.DismissLoading();

            if (error != null)
            {
                Debug.LogError(error.ErrorMessage);
                AnalyticsManager.LogError("Backgammon.Error.LoadStore", error.ErrorMessage);
                return;
            }

            // The store is kept before CreatePanels runs because Discount reads it; while it is
            // null, every discount is 0.
            this.store = store;
            CreatePanels(PlayFabCatalog.Instance.GetProducts(store.items.ToArray()));
        }

        /// <summary>
        /// Fills each product's discount, image and badges and orders the products by price.
        /// </summary>
        protected List<ProductModel> ReloadInfo(List<ProductModel> products)
        {
            List<ProductModel> result = new List<ProductModel>();

            foreach (ProductModel item in products)
            {
                ProductModel product = item;

                // A product with no catalog entry or no custom data keeps its current image and
                // flags.
                if (product.CatalogRef != null && !string.IsNullOrEmpty(product.CatalogRef.CustomData))
                {
                    ItemProductCustomData customData = JsonUtility.FromJson<ItemProductCustomData>(product.CatalogRef.CustomData);
                    product.image = customData.image;
                    product.flags = customData.flags;
                }

                product.discount = Discount(product);
                product.onSale = product.discount > 0;
                result.Add(product);
            }

            result.Sort();
            return result;
        }

        /// <summary>
        /// The store's price below the catalog's price, as a whole percentage of the catalog price.
        /// </summary>
        int Discount(ProductModel product)
        {
            if (store == null || product.CatalogRef == null || product.CatalogRef.VirtualCurrencyPrices == null)
                return 0;

            StoreItem storeItem = store.items.Find(i => i.ItemId == product.id);
            // useCoins picks which price key is compared in both the catalog and the store.
            string currency = product.useCoins ? "CO" : "RM";
            uint catalogPrice, storePrice;

            // The zero check avoids dividing by zero, and the >= check keeps the unsigned
            // subtraction below from wrapping around; a store price at or above the catalog price
            // means no sale.
            if (storeItem == null || storeItem.VirtualCurrencyPrices == null
                || !product.CatalogRef.VirtualCurrencyPrices.TryGetValue(currency, out catalogPrice)
                || !storeItem.VirtualCurrencyPrices.TryGetValue(currency, out storePrice)
                || catalogPrice == 0 || storePrice >= catalogPrice)
                return 0;

            // Example: catalog 300, store 199 gives 100 × 101 / 300 = 33.67, which rounds to 34.
            return (int)Math.Round(100.0 * (catalogPrice - storePrice) / catalogPrice);
        }

        protected abstract void CreatePanels(List<ProductModel> products);
    }
}
