/*
 * Declares records read from JSON with opt-in members. An AI setup has an id, a flag for the
 * opening move table and a set of luck chances. The luck record splits its chances into notBearing
 * and bearing groups. Contact details and location entries with localization keys, sprites and
 * asset bundles are also declared here.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class AIConfiguration
{
	[JsonProperty]
	public int id;
	[JsonProperty]
	public bool useOpeningMoveTable;
	[JsonProperty]
	public LuckConfiguration luckChances;
}

[JsonObject(MemberSerialization.OptIn)]
public class ContactUsInfo
{
    [JsonProperty]
	public string url;
	[JsonProperty]
	public string tags;
	[JsonProperty]
	public string categoryFilter;
}

[JsonObject(MemberSerialization.OptIn)]
public class LuckConfiguration
{
	[JsonProperty]
	public float notBearing_RollTwoSets;
	[JsonProperty]
	public float notBearing_SingleReroll;
	[JsonProperty]
	public float notBearing_GuaranteedDoubles;
	[JsonProperty]
	public float bearing_RollTwoSets;
	[JsonProperty]
	public float bearing_GuaranteedDoubles;
}

[JsonObject(MemberSerialization.OptIn)]
public class LocationEntry
{
    [JsonProperty]
	public string name;
	[JsonProperty]
	public string nameLocKey;
	[JsonProperty]
	public string buyinSprite;
	[JsonProperty]
	public string assetBundle;
}
