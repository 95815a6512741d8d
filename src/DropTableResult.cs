/*
 * Derives from PlayFabResultCommon, so it can serve as a PlayFab result type such as the T of
 * WaitForPlayFabRequest. It adds one result item id.
 */
using Newtonsoft.Json;
using PlayFab.ClientModels;
using PlayFab.SharedModels;

[JsonObject(MemberSerialization.OptIn)]
public class DropTableResult : PlayFabResultCommon
{
    [JsonProperty]
    public string ResultItemId;
}
