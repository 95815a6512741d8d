/*
 * Result of logging a level up, with the same three fields as OnLogCoinReward: a currency code, a
 * signed balance change and a balance.
 */
using Newtonsoft.Json;

namespace PlayFab
{
    [JsonObject(MemberSerialization.OptIn)]
    public class OnLogLevelUpResult
    {
        [JsonProperty]
        public string VirtualCurrency;
        [JsonProperty]
        public int BalanceChange;
        [JsonProperty]
        public int Balance;
    }
}
