/*
 * JSON shapes for unlock data and its rewards. Rewards.Parse builds a Rewards from the currency
 * contents of a PlayFab catalog item, taking them from a bundle or else from a container.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UnlockCustomData
    {
        /// <summary>
        /// The JSON key for the level is the single letter "l".
        /// </summary>
        [JsonProperty(PropertyName = "l")]
        public int level;
        [JsonProperty]
        public int XP;
        [JsonProperty]
        public Rewards rewards;
    }
}

[JsonObject(MemberSerialization.OptIn)]
public class Rewards
{
    [JsonProperty]
    public string league;
    [JsonProperty]
    public string buyin;
    [JsonProperty]
    public uint XP;
    [JsonProperty]
    public uint LV;
    [JsonProperty]
    public uint SC;
    [JsonProperty]
    public uint HC;

    /// <summary>
    /// Has no JsonProperty, so under opt-in serialization it is never read from or written to JSON.
    /// </summary>
    public string[] itemInstanceIds;

    /// <summary>
    /// Copies only the codes SC, XP, HC and LV. Other codes are ignored, and missing ones stay 0.
    /// For example, {SC: 500, GEM: 3} yields SC 500 with XP, HC and LV at 0, while league and buyin
    /// stay null. A null map throws from ContainsKey.
    /// </summary>
    public static Rewards Parse(Dictionary<string, uint> virtualCurrencies)
    {
        var rewards = new Rewards();
        if (virtualCurrencies.ContainsKey("SC"))
            rewards.SC = virtualCurrencies["SC"];
        if (virtualCurrencies.ContainsKey("XP"))
            rewards.XP = virtualCurrencies["XP"];
        if (virtualCurrencies.ContainsKey("HC"))
            rewards.HC = virtualCurrencies["HC"];
        if (virtualCurrencies.ContainsKey("LV"))
            rewards.LV = virtualCurrencies["LV"];
        return rewards;
    }

    /// <summary>
    /// A bundle wins: its currencies are used even if the item also has a container. A null
    /// currency map becomes an empty one and gives an all-zero Rewards. A null item, or an item
    /// with neither a bundle nor a container, returns null, so callers must check.
    /// </summary>
    public static Rewards Parse(CatalogItem catalogItem)
    {
        if (catalogItem != null)
        {
            if (catalogItem.Bundle != null)
                return Parse(catalogItem.Bundle.BundledVirtualCurrencies ?? new Dictionary<string, uint>());
            else if (catalogItem.Container != null)
                return Parse(catalogItem.Container.VirtualCurrencyContents ?? new Dictionary<string, uint>());
        }
        return null;
    }
}
