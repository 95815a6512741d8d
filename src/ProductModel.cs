/*
 * Value type for one store product, built from a catalog item, sorted by price and showing a price
 * string resolved on first read. Being a struct, each copy keeps its own cached display price.
 */
using UnityEngine;
using PlayFab.ClientModels;
using System.Collections.Generic;
using Zalnorel.Backgammon.Store;

public struct ProductModel : System.IComparable<ProductModel>
{
    public string name;
    public string description;
    public uint price;
    public string id;
    public bool useCoins;
    public bool isBundle;
    public bool onSale;
    public int discount;
    public int amount;
    public string[] tags;
    public List<string> collection;
    public uint bundleCoins;
    public PlayFab.ClientModels.CatalogItem CatalogRef;

    private string displayPrice;
    public string DisplayPrice
    {
        get
        {
            // When the cache is empty, coin products show "0", and others take the localized price
            // string from Purchaser's store controller by id. The result is cached only in the
            // copy whose getter ran.
            if (string.IsNullOrEmpty(displayPrice))
            {
                if (useCoins)
                {
                    displayPrice = "0";
                }
                else
                {
                    // Get the localized IAP price. The Unity IAP will handle this
                    displayPrice = Purchaser.Instance.myStoreController.products.WithID(this.id).metadata.localizedPriceString;
                }
            }
            return displayPrice;

        }
        set
        {
            displayPrice = value;
        }
    }
    public int CompareTo(ProductModel other)
    {
        // Compares the raw price only, ignoring currency, so a 100-coin item sorts after a 99
        // real-money one.
        return this.price.CompareTo(other.price);
    }

    public ItemProductFlags flags;
    public ItemProductImage image;


    public bool IsRealMoneyPurchase
    {
        get
        {
            // True whenever an "RM" key exists, whatever its value and regardless of useCoins.
            return CatalogRef != null && CatalogRef.VirtualCurrencyPrices != null && CatalogRef.VirtualCurrencyPrices.ContainsKey("RM");
        }
    }



}
