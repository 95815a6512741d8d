/*
 * Opt-in JSON model, so only the two fields marked JsonProperty are serialized.
 */
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class OfflineFTUE
{
	[JsonProperty]
	public WinType winType;
	[JsonProperty]
	public int baseVictoryValue;
}
