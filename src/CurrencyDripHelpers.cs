/*
 * Two response shapes for collecting a currency drip. Each has an error string, an item instance
 * and a map from currency code to unsigned amount. A non-null error marks the response as failed.
 * IsError has no JsonProperty, so it is computed and never serialized.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;

[JsonObject(MemberSerialization.OptIn)]
public class CollectCurrencyDripResult
{
    [JsonProperty]
    public string error;
    [JsonProperty]
    public ItemInstance NewCurrencyDrip;
    [JsonProperty]
    public Dictionary<string, uint> VirtualCurrencies;

    public bool IsError => error != null;
}

[JsonObject(MemberSerialization.OptIn)]
public class CollectCurrencyDripCVAResult
{
    [JsonProperty]
    public string error;
    [JsonProperty]
    public ItemInstance UpdatedCurrencyDrip;
    [JsonProperty]
    public Dictionary<string, uint> VirtualCurrencies;

    public bool IsError => error != null;
}
