/*
 * Keeps one persistent catalog object that asks PlayFabManager for the "Main" catalog, turns each
 * returned CatalogItem into a ProductModel and answers lookups by ID. Awake keeps the first
 * instance across scene loads and destroys later copies. On a successful reply, products are
 * appended, then onGotItens fires, HasItens is set and the stored callback runs. On an error it
 * only logs. Because conversion appends, a second load adds its products after the first load's
 * unless RefreshCatalog replaced the list first.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;
using System.Linq;
using System;
using System.Collections.ObjectModel;

/**************************************
 * 
 * PlayFabCatalog 
 * 
 * Handles Play Fabs catalog functions.
 *
 **************************************/
public class PlayFabCatalog : MonoBehaviour
{
    const string CATALOG_NAME = "Main";
    /// <summary>
    /// Set by the first Awake; null before that and again once that object is destroyed.
    /// </summary>
    private static PlayFabCatalog instance;
    public event Action onGotItens;

    /// <summary>
    /// Set only after a successful load and never reset, not even by RefreshCatalog.
    /// </summary>
    public bool HasItens { get; private set; }
    public static PlayFabCatalog Instance
    {
        get
        {
            return PlayFabCatalog.instance;
        }
    }

    List<ProductModel> products;
    /// <summary>
    /// Only the latest callback is kept: two GetCatalogItems calls before a reply make both replies
    /// run the second callback.
    /// </summary>
    Action onLoadCallback;
    public StoreConfigData storeConfigData;

    void Awake()
    {
        if (PlayFabCatalog.instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            PlayFabCatalog.instance = this;
            DontDestroyOnLoad(gameObject);
            products = new List<ProductModel>();
        }
    }

    void OnDestroy()
    {

        // A destroyed duplicate never became the instance, so this check keeps it from clearing
        // the live one.
        if (PlayFabCatalog.instance == this)
        {
            PlayFabCatalog.instance = null;
        }
    }

    public void RefreshCatalog()
    {
        // A new list is assigned rather than cleared, so a collection returned earlier by
        // GetAllProducts still wraps the old list and its old products.
        products = new List<ProductModel>();
    }

    public void GetCatalogItems(Action callback)
    {
        onLoadCallback = callback;
        PlayFabManager.GetCatalogItems(CATALOG_NAME, OnCatologRetrieved);
    }

    void OnCatologRetrieved(GetCatalogItemsResult result, PlayFab.PlayFabError error)
    {
        if (error != null)
        {
            Debug.LogError(error.ErrorMessage);
            // Returning here means HasItens stays unchanged and the caller's callback never runs
            // for a failed load.
            AnalyticsManager.LogError("Backgammon.Error.LoadCatalog", error.ErrorMessage);
            return;
        }

        // Convert the result declared as type CatalogItem to a Custom data ProductModel
        // so we can sort it.
        ConvetItensToModel(result);

        // Raised before HasItens is set, so a subscriber reading HasItens during the first load
        // still sees false.
        if (onGotItens != null)
            this.onGotItens();

        HasItens = true;

        if (onLoadCallback != null)
            onLoadCallback.Invoke();


    }

    void ConvetItensToModel(GetCatalogItemsResult result)
    {
        foreach (var item in result.Catalog)
        {
            products.Add(CreateProductAsModel(item));
        }
    }

    public ReadOnlyCollection<ProductModel> GetAllProducts()
    {
        // The wrapper is a live view of the current list, so later loads that append show up in
        // it.
        return products.AsReadOnly();
    }


    public List<ProductModel> GetProducts(params string[] ids)
    {
        // Results follow the order of ids, and each id adds every product with that id. Unknown
        // ids add nothing, and a repeated id adds its product twice. For example, ids ("b", "a")
        // return b's product, then a's.
        var productsResult = new List<ProductModel>();
        foreach (var id in ids)
        {
            foreach (var productItem in products)
            {
                if (productItem.id == id)
                    productsResult.Add(productItem);
            }
        }

        return productsResult;
    }

    public List<ProductModel> GetProducts(params StoreItem[] storeItem)
    {
        var ids = new string[storeItem.Length];
        for (int i = 0; i < storeItem.Length; i++)
        {
            ids[i] = storeItem[i].ItemId;
        }

        return (GetProducts(ids));
    }

    /// <summary>
    /// This method is just a work around to Play fabs lack of a usefull
    /// Custom structure when returning CatologItems.
    /// May not bee needed in future.
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private ProductModel CreateProductAsModel(CatalogItem item)
    {
        ProductModel product = new ProductModel();
        product.name = item.DisplayName;
        product.description = item.Description;
        product.tags = item.Tags.ToArray();
        product.CatalogRef = item;

        // A positive "CO" price wins. Otherwise a positive "RM" price is used. If neither is
        // positive, price stays 0 and useCoins false. Example: CO 0, RM 199 gives price 199 with
        // DisplayPrice left empty for the getter to fill.
        if (item.VirtualCurrencyPrices.ContainsKey("CO") && item.VirtualCurrencyPrices["CO"] > 0)
        {
            product.price = item.VirtualCurrencyPrices["CO"];
            product.useCoins = true;
            // Setting DisplayPrice here means the getter's fallback never runs for coin products.
            product.DisplayPrice = product.price.ToString();
        }
        else if (item.VirtualCurrencyPrices.ContainsKey("RM") && item.VirtualCurrencyPrices["RM"] > 0)
        {
            product.price = item.VirtualCurrencyPrices["RM"];
            product.useCoins = false;
        }
        product.id = item.ItemId;
        product.isBundle = item.Bundle != null;
        product.amount = 1;
        if (product.isBundle)
        {
            // Counts bundled item entries, so a bundle of three items gets amount 3; non-bundles
            // keep 1.
            product.amount = item.Bundle.BundledItems.Count;
            product.collection = item.Bundle.BundledItems;

            if (item.Bundle.BundledVirtualCurrencies != null)
            {
                uint bundleCoins;
                // If "CO" is absent, TryGetValue leaves bundleCoins at 0.
                item.Bundle.BundledVirtualCurrencies.TryGetValue("CO", out bundleCoins);
                product.bundleCoins = bundleCoins;
            }
        }

        return product;


    }
    /// <summary>
    /// Only used to parse CatalogItem Data
    /// </summary>
    internal class ItemCustomData
    {
        public int discount;
        public ItemProductImage image;
        public ItemProductFlags flags;
        public int xp;
    }
}
