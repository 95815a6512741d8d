using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Reads prices, unlock data and rewards out of PlayFab store items and container results.
/// </summary>
public static class StoreItemExtensions
{
    /// <summary>
    /// Price of the given quantity in the item's virtual currency; real money ("RM") is used only
    /// when the item has no other price.
    /// </summary>
    public static VirtualCurrencyPrice CostForQuantity(this StoreItem item, int quantity)
    {
        VirtualCurrencyPrice cost = null;
        foreach (KeyValuePair<string, uint> price in item.VirtualCurrencyPrices)
        {
            if (cost == null || cost.currency == "RM")
            {
                cost = new VirtualCurrencyPrice { currency = price.Key, amount = (int)price.Value * quantity };
            }
        }
        return cost;
    }

    /// <summary>
    /// The item's custom data read as unlock data; null when the item has none.
    /// </summary>
    public static UnlockCustomData UnlockCustomData(this StoreItem item)
    {
        if (item.CustomData == null)
            return null;
        string json = item.CustomData as string ?? JsonConvert.SerializeObject(item.CustomData);
        return JsonConvert.DeserializeObject<UnlockCustomData>(json);
    }

    /// <summary>
    /// The currencies and item instances granted by opening a container.
    /// </summary>
    public static Rewards GetRewards(this UnlockContainerItemResult result)
    {
        Rewards rewards = Rewards.Parse(result.VirtualCurrency ?? new Dictionary<string, uint>());
        if (result.GrantedItems != null)
        {
            rewards.itemInstanceIds = new string[result.GrantedItems.Count];
            for (int i = 0; i < result.GrantedItems.Count; i++)
                rewards.itemInstanceIds[i] = result.GrantedItems[i].ItemInstanceId;
        }
        return rewards;
    }
}
