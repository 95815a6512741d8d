/*
 * Data classes filled from JSON by Newtonsoft.Json. Each class uses opt-in serialization, so only
 * fields marked JsonProperty are read or written. DefaultSettings pairs one ABTestDefinition per
 * named A/B test with two lists of integer levels.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class DefaultSettings
{
    [JsonProperty]
    public ABTests abTests;

    [JsonProperty]
    public LevelEvents levelEvents;
}

[JsonObject(MemberSerialization.OptIn)]
public class ABTests
{
    [JsonProperty]
    public ABTestDefinition mastery;
    [JsonProperty]
    public ABTestDefinition unlockTable;
    [JsonProperty]
    public ABTestDefinition offerTable;
    [JsonProperty]
    public ABTestDefinition ftueAllowSkip;
    [JsonProperty]
    public ABTestDefinition gameOverShowPlayAgain;
    [JsonProperty]
    public ABTestDefinition ftueCharacter;
    [JsonProperty]
    public ABTestDefinition ftuePlayerImageSet;
    [JsonProperty]
    public ABTestDefinition ftueBuyinId;
    [JsonProperty]
    public ABTestDefinition configVariant;
    [JsonProperty]
    public ABTestDefinition currencyDripTable;
}

[JsonObject(MemberSerialization.OptIn)]
public class ABTestDefinition
{
    [JsonProperty]
    public string name;
    /// <summary>
    /// The JSON key is "default", which is a C# keyword, so the field takes another name. Because
    /// it is typed object, it accepts any JSON value: a number or string arrives as a primitive,
    /// and a nested object stays a JSON token.
    /// </summary>
    [JsonProperty("default")]
    public object defaultValue;
}

[JsonObject(MemberSerialization.OptIn)]
public class LevelEvents
{
    [JsonProperty]
    public List<int> appsFlyerLevels;

    [JsonProperty]
    public List<int> facebookLevels;
}
