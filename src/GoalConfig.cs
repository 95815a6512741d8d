/*
 * Holds twelve integer counters that Newtonsoft.Json reads from or writes to JSON, with no logic
 * of its own.
 */
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Opt-in mode means only members marked JsonProperty are serialized, so a new field without that
/// attribute is skipped.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class GoalConfig {
    // play
    // win
    // hit
    // safePlays
    // lucky
    // block
    // roll1
    // roll2
    // roll3
    // roll4
    // roll5
    // roll6

    [JsonProperty]
    public int play;

    /// <summary>
    /// A field missing from the JSON keeps its default of zero.
    /// </summary>
    [JsonProperty]
    public int win;

    [JsonProperty]
    public int hit;

    [JsonProperty]
    public int safePlays;

    [JsonProperty]
    public int lucky;

    [JsonProperty]
    public int block;

    [JsonProperty]
    public int roll1;

    [JsonProperty]
    public int roll2;

    [JsonProperty]
    public int roll3;

    [JsonProperty]
    public int roll4;

    [JsonProperty]
    public int roll5;

    [JsonProperty]
    public int roll6;
}
