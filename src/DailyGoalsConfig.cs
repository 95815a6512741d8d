/*
 * JSON shapes for the daily goals configuration: integer percentages per difficulty, an integer
 * chance, an array of fixed goals and five GoalConfig blocks. When loaded through
 * TitleData.ParseNormalData, any conversion failure anywhere inside leaves the whole config null,
 * not just the bad field.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class DailyGoalsConfig
{
    [JsonProperty]
    public PrizeBoxGoalsPercentage prizeBoxGoalPercentage;
    [JsonProperty]
    public int locationAssociationChance;
    [JsonProperty]
    public FixedGoals[] fixedGoals;
    [JsonProperty]
	public GoalConfig easyGoals;
    [JsonProperty]
    public GoalConfig mediumGoals;
    [JsonProperty]
    public GoalConfig hardGoals;
    [JsonProperty]
    public GoalConfig casualWeight;
    [JsonProperty]
    public GoalConfig challengingWeight;
}

[JsonObject(MemberSerialization.OptIn)]
public class PrizeBoxGoalsPercentage
{
    [JsonProperty]
    public int hard;
    [JsonProperty]
    public int medium;
    [JsonProperty]
    public int easy;
}

[JsonObject(MemberSerialization.OptIn)]
public class FixedGoals
{
    [JsonProperty]
    public string type;
    [JsonProperty]
    public int location;
    [JsonProperty]
    public int targetAmount;
    /// <summary>
    /// A plain string, so any value in the JSON is kept as written, with no check against a fixed
    /// set.
    /// </summary>
    [JsonProperty]
    public string difficulty;
}
