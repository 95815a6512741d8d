/*
 * JSON shapes for the daily login bonus: an array of first prizes, each a force flag with a prize
 * string, and an array of weekly setups, each an id with an array of prize strings.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class DailyLoginBonusConfig
{
    [JsonProperty]
    public FirstDRBPrizeConfig[] firstDRBPrizes;
    [JsonProperty]
    public WeeklySetupConfig[] weeklyDRBSetups;
}

[JsonObject(MemberSerialization.OptIn)]
public class FirstDRBPrizeConfig
{
    [JsonProperty]
    public bool forcePrize;
    [JsonProperty]
    public string prize;
}

[JsonObject(MemberSerialization.OptIn)]
public class WeeklySetupConfig
{
    [JsonProperty]
    public string id;
    [JsonProperty]
    public string[] prizes;
}
