/*
 * A deserialized response whose only opt-in field holds a PlayFab catalog item as the reward.
 */
using PlayFab.ClientModels;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class CollectFacebookRewardResult
{
    [JsonProperty]
    public CatalogItem reward;
}
