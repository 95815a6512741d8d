// Stand-in for the game's PlayFab cloud script: the server-side functions that ExecuteCloudScript
// reaches, each doing the plainest thing its name and its caller imply on the stored account.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        const string DripItemId = "currency.drip";

        static readonly Dictionary<string, Func<PlayFabAccount, JObject, object>> functions = new Dictionary<string, Func<PlayFabAccount, JObject, object>>
        {
            { "onLevelUpdated", OnLevelUpdated },
            { "checkDailyLoginBonus", CheckDailyLoginBonus },
            { "dailyBonusStarted", DailyBonusStarted },
            { "getTotalDaysDailyBonusFinished", GetTotalDaysDailyBonusFinished },
            { "checkDailyGoals", CheckDailyGoals },
            { "dailyGoalsFilled", DailyGoalsFilled },
            { "evaluateRandomResultTable", EvaluateRandomResultTable },
            { "grantDailyLoginBonus", GrantDailyLoginBonus },
            { "collectCurrencyDrip", CollectCurrencyDrip },
            { "collectCurrencyDripCVA", CollectCurrencyDripCVA },
            { "collectVideoReward", CollectVideoReward },
            { "collectFacebookReward", CollectFacebookReward },
            { "grantFacebookOffer", GrantFacebookOffer },
            { "grantOffer", GrantOffer },
            { "sendTestNotification", SendTestNotification },
        };

        public static ExecuteCloudScriptResult ExecuteCloudScript(PlayFabAccount account, ExecuteCloudScriptRequest request)
        {
            var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName };
            Func<PlayFabAccount, JObject, object> function;
            if (request.FunctionName == null || !functions.TryGetValue(request.FunctionName, out function))
            {
                result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No function named " + request.FunctionName };
                return result;
            }
            JObject args = request.FunctionParameter == null ? new JObject() : JObject.FromObject(request.FunctionParameter);
            try
            {
                object value = function(account, args);
                result.FunctionResult = value == null ? null : JToken.FromObject(value);
            }
            catch (PlayFabServerException e)
            {
                // A PlayFabServerException becomes an error named by its code, and any other
                // exception is not caught and goes to the caller; the PlayFab service reports an
                // error thrown by a function as a JavascriptException error in the result.
                result.Error = new ScriptExecutionError { Error = e.Code.ToString(), Message = e.Message };
            }
            return result;
        }

        /// <summary>A new account's currency drip can be collected at once.</summary>
        static void AccountCreated(PlayFabAccount account)
        {
            var drip = account.Inventory.FirstOrDefault(i => i.ItemId == DripItemId);
            if (drip != null)
                SetDripTime(drip, Now, false);
        }

        static void JoinedABTest(PlayFabAccount account, Dictionary<string, object> body)
        {
            UserDataRecord record;
            JObject joined = account.UserData.TryGetValue("joinedABTests", out record) ? JObject.Parse(record.Value) : new JObject();
            joined[Convert.ToString(body["Name"])] = new JObject
            {
                { "bucket", Convert.ToInt32(body["Bucket"]) },
                { "cohort", body.ContainsKey("Cohort") ? Convert.ToString(body["Cohort"]) : null },
                { "value", body.ContainsKey("Value") && body["Value"] != null ? Convert.ToString(body["Value"], CultureInfo.InvariantCulture) : null }
            };
            account.UserData["joinedABTests"] = new UserDataRecord { Value = joined.ToString(Newtonsoft.Json.Formatting.None) };
        }

        static DateTime? GetTime(PlayFabAccount account, string key)
        {
            string value;
            if (!account.InternalData.TryGetValue(key, out value))
                return null;
            return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        static void SetTime(PlayFabAccount account, string key, DateTime time)
        {
            account.InternalData[key] = time.ToString("o", CultureInfo.InvariantCulture);
        }

        static List<ItemInstance> Grant(PlayFabAccount account, string itemId)
        {
            var granted = new List<ItemInstance>();
            GrantItem(account, FindItem(null, itemId), granted);
            return granted;
        }

        static Dictionary<string, uint> Currencies(CatalogItem item)
        {
            return item.Bundle != null && item.Bundle.BundledVirtualCurrencies != null
                ? new Dictionary<string, uint>(item.Bundle.BundledVirtualCurrencies) : new Dictionary<string, uint>();
        }

        /// <summary>Grants a prize for every level reached (levelup.N, else levelup.prize) and lists them.</summary>
        static object OnLevelUpdated(PlayFabAccount account, JObject args)
        {
            int level = (int?)args["level"] ?? 0;
            int oldLevel = (int?)args["oldLevel"] ?? level;
            var items = new List<string>();
            account.Statistics["Level"] = level;
            for (int reached = oldLevel + 1; reached <= level; reached++)
            {
                string id = Catalog(null).Any(i => i.ItemId == "levelup." + reached) ? "levelup." + reached : "levelup.prize";
                if (!Catalog(null).Any(i => i.ItemId == id))
                    continue;
                Grant(account, id);
                items.Add(id);
            }
            return new { items = items };
        }

        /// <summary>Available once per calendar day (UTC): the first check of a day says so and records it.</summary>
        static object CheckDailyLoginBonus(PlayFabAccount account, JObject args)
        {
            DateTime now = Now;
            DateTime? last = GetTime(account, "lastDailyLoginBonus");
            bool available = !last.HasValue || last.Value.Date < now.Date;
            if (available)
                SetTime(account, "lastDailyLoginBonus", now);
            return new { available = available };
        }

        static object DailyBonusStarted(PlayFabAccount account, JObject args)
        {
            SetTime(account, "dailyBonusStarted", Now);
            return new { started = account.InternalData["dailyBonusStarted"] };
        }

        /// <summary>Calendar days from the start of the current daily bonus run to now, counting both ends.</summary>
        static object GetTotalDaysDailyBonusFinished(PlayFabAccount account, JObject args)
        {
            DateTime? started = GetTime(account, "dailyBonusStarted");
            if (!started.HasValue)
                throw new PlayFabServerException(PlayFabErrorCode.InvalidParams, "The daily bonus was never started");
            return new { days = (int)(Now.Date - started.Value.Date).TotalDays + 1 };
        }

        /// <summary>Milliseconds since the daily goals were last filled (since the epoch if never).</summary>
        static object CheckDailyGoals(PlayFabAccount account, JObject args)
        {
            DateTime last = GetTime(account, "dailyGoalsFilled") ?? new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return new { elapsed = (long)(Now - last).TotalMilliseconds };
        }

        static object DailyGoalsFilled(PlayFabAccount account, JObject args)
        {
            SetTime(account, "dailyGoalsFilled", Now);
            return new { filled = account.InternalData["dailyGoalsFilled"] };
        }

        static object EvaluateRandomResultTable(PlayFabAccount account, JObject args)
        {
            return new { ResultItemId = EvaluateTable((string)args["tableId"]) };
        }

        static object GrantDailyLoginBonus(PlayFabAccount account, JObject args)
        {
            string itemId = (string)args["itemId"];
            Grant(account, itemId);
            return new { itemId = itemId };
        }

        /// <summary>The drip item of the player's level (and cohort): the highest level not above the LV balance.</summary>
        static CatalogItem DripAmountItem(PlayFabAccount account, string cohort)
        {
            int level = Balance(account, "LV");
            CatalogItem found = null;
            int foundLevel = int.MinValue;
            foreach (var item in Catalog(null).Where(i => i.ItemClass == "CurrencyDrip" && i.CustomData != null))
            {
                var data = JObject.Parse(item.CustomData);
                int itemLevel = (int?)data["level"] ?? 0;
                if ((cohort == null || (string)data["cohort"] == cohort) && itemLevel <= level && itemLevel > foundLevel)
                {
                    found = item;
                    foundLevel = itemLevel;
                }
            }
            if (found == null)
                throw new PlayFabServerException(PlayFabErrorCode.ItemNotFound, "No currency drip for level " + level);
            return found;
        }

        static void SetDripTime(ItemInstance drip, DateTime availableDate, bool cvaDisabled)
        {
            drip.CustomData = new Dictionary<string, string>
            {
                { "availableDate", availableDate.ToString("o", CultureInfo.InvariantCulture) },
                { "cvaDisabled", cvaDisabled ? "true" : "false" }
            };
        }

        /// <summary>
        /// Credits the drip's currencies and starts the next cooldown; refused (error in the result)
        /// while the cooldown runs, unless <paramref name="early"/> (the watched-video path, once per cooldown).
        /// </summary>
        static Dictionary<string, object> CollectDrip(PlayFabAccount account, JObject args, bool early, string itemKey)
        {
            var drip = account.Inventory.FirstOrDefault(i => i.ItemInstanceId == (string)args["itemInstanceId"] && i.ItemId == DripItemId);
            if (drip == null)
                return new Dictionary<string, object> { { "error", "Currency drip not found" } };
            DateTime now = Now;
            DateTime available = drip.CustomData != null && drip.CustomData.ContainsKey("availableDate")
                ? DateTime.Parse(drip.CustomData["availableDate"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime() : now;
            bool cvaDisabled = drip.CustomData != null && drip.CustomData.ContainsKey("cvaDisabled") && drip.CustomData["cvaDisabled"] == "true";
            if (!early && available > now)
                return new Dictionary<string, object> { { "error", "Currency drip is not available yet" } };
            if (early && cvaDisabled)
                return new Dictionary<string, object> { { "error", "The video reward was already collected in this cooldown" } };

            var item = DripAmountItem(account, (string)args["cohort"]);
            var amounts = Currencies(item);
            foreach (var pair in amounts)
                AddCurrency(account, pair.Key, (int)pair.Value);
            int minutes = (int?)JObject.Parse(item.CustomData)["cooldownMinutes"] ?? 240;
            SetDripTime(drip, now.AddMinutes(minutes), early);
            return new Dictionary<string, object>
            {
                { "error", null },
                { itemKey, Copy(drip) },
                { "VirtualCurrencies", amounts }
            };
        }

        static object CollectCurrencyDrip(PlayFabAccount account, JObject args)
        {
            return CollectDrip(account, args, false, "NewCurrencyDrip");
        }

        static object CollectCurrencyDripCVA(PlayFabAccount account, JObject args)
        {
            return CollectDrip(account, args, true, "UpdatedCurrencyDrip");
        }

        static object CollectVideoReward(PlayFabAccount account, JObject args)
        {
            var item = FindItem(null, Settings.VideoRewardItem);
            foreach (var pair in Currencies(item))
                AddCurrency(account, pair.Key, (int)pair.Value);
            return new Dictionary<string, object> { { "error", null }, { "VirtualCurrencies", Currencies(item) } };
        }

        /// <summary>
        /// The Facebook reward is granted once per account linked to Facebook; an unlinked account and
        /// later calls answer a null reward.
        /// </summary>
        static object CollectFacebookReward(PlayFabAccount account, JObject args)
        {
            if (GetTime(account, "facebookRewardCollected").HasValue || !LoadState().FacebookIds.ContainsValue(account.PlayFabId))
                return new Dictionary<string, object> { { "reward", null } };
            var item = FindItem(null, Settings.FacebookRewardItem);
            Grant(account, item.ItemId);
            SetTime(account, "facebookRewardCollected", Now);
            return new Dictionary<string, object> { { "reward", Copy(item) } };
        }

        static object GrantFacebookOffer(PlayFabAccount account, JObject args)
        {
            bool doubleSix = (bool?)args["doubleSix"] ?? false;
            string itemId = doubleSix ? Settings.FacebookRewardItem + ".double6" : Settings.FacebookRewardItem;
            var granted = Grant(account, itemId);
            return new Dictionary<string, object> { { "error", null }, { "items", granted.Select(i => i.ItemId).ToList() } };
        }

        /// <summary>Puts an offer (an "Offer" item, timed by its usage period) into the inventory, one at a time.</summary>
        static object GrantOffer(PlayFabAccount account, JObject args)
        {
            string offerId = (string)args["offerId"];
            var item = Catalog(null).FirstOrDefault(i => i.ItemId == offerId);
            if (item == null || item.ItemClass != "Offer")
                return new Dictionary<string, object> { { "error", "No offer named " + offerId } };
            RemoveExpired(account);
            if (account.Inventory.Any(i => i.ItemId == offerId))
                return new Dictionary<string, object> { { "error", "Offer " + offerId + " is already active" } };
            var granted = Grant(account, offerId);
            return new Dictionary<string, object> { { "error", null }, { "items", granted.Select(i => i.ItemInstanceId).ToList() } };
        }

        static object SendTestNotification(PlayFabAccount account, JObject args)
        {
            WriteEvent(account, new WriteClientPlayerEventRequest { EventName = "test_push_notification_sent", Body = new Dictionary<string, object>() });
            return new { sent = true };
        }
    }
}
