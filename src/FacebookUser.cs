using Newtonsoft.Json;

/// <summary>
/// The signed-in Facebook user, as the Graph API's /me answers it.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class FacebookUser : FacebookObject
{
    [JsonProperty] public string first_name;
}
