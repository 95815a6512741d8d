/*
 * One joined A/B test entry as read from JSON: an integer bucket, a cohort string and a value kept
 * as a string.
 */
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class JoinedABTests
{
    [JsonProperty]
    public int bucket;
    [JsonProperty]
    public string cohort;
    [JsonProperty]
    public string value;
}
