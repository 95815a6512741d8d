/*
 * Wraps a PlayFab store response. It exposes the store id, catalog version and item list as
 * read-only properties, plus a filtered list of the items priced in "RM".
 */
using PlayFab.ClientModels;
using System.Collections.Generic;

public class PlayfabStore
{
    private GetStoreItemsResult storeDefinition;

    /// <summary>
    /// A null definition is accepted here, but every property then throws when read.
    /// </summary>
    public PlayfabStore(GetStoreItemsResult storeDefinition)
    {
        this.storeDefinition = storeDefinition;
    }

    public string storeId
    {
        get { return storeDefinition.StoreId; }
    }

    public string catalogVersion
    {
        get { return storeDefinition.CatalogVersion; }
    }

    /// <summary>
    /// Returns the wrapped store's own list rather than a copy, so changes to it change the store.
    /// </summary>
    public List<StoreItem> items
    {
        get { return storeDefinition.Store; }
    }

    /// <summary>
    /// Builds a new list on every read. It keeps store order and includes only items whose
    /// VirtualCurrencyPrices has an "RM" key. An item with a null price map throws.
    /// </summary>
    public List<StoreItem> RealMoneyItems
    {
        get {
            List<StoreItem> result = new List<StoreItem>();
            for(int i = 0; i < storeDefinition.Store.Count; i++)
            {
                var item = storeDefinition.Store[i];
                if(item.VirtualCurrencyPrices.ContainsKey("RM"))
                {
                    result.Add(item);
                }
            }
            return result;
        }
    }
}
