/*
 * Request and response shapes for loading startup data. The request lists catalog version strings.
 * The response holds an array of entries, each pairing a catalog version with a PlayFab
 * GetCatalogItemsResult.
 */
using Newtonsoft.Json;
using PlayFab.ClientModels;

[JsonObject(MemberSerialization.OptIn)]
public class LoadStartupDataRequest
{
    [JsonProperty]
    public string[] catalogVersions;
}

[JsonObject(MemberSerialization.OptIn)]
public class LoadStartupDataResult
{
    [JsonProperty]
    public CachedCatalogItemResult[] catalogs;
}

[JsonObject(MemberSerialization.OptIn)]
public class CachedCatalogItemResult
{
    [JsonProperty]
    public string CatalogVersion;
    [JsonProperty]
    public GetCatalogItemsResult Result;
}
