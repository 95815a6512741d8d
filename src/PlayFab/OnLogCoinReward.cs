/*
 * Result of logging a coin reward: a currency code, a balance change and a balance. Both numbers
 * are signed ints, so a negative change can be represented.
 */
using Newtonsoft.Json;

namespace PlayFab
{
    [JsonObject(MemberSerialization.OptIn)]
    public class OnLogCoinReward
    {
        [JsonProperty]
        public string VirtualCurrency;
        [JsonProperty]
        public int BalanceChange;
        [JsonProperty]
        public int Balance;
    }
}
