/*
 * Shapes for events returned by a cloud script call. Each event has a name, an optional integer
 * value, a list of target strings and a map of named parameters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    [JsonObject(MemberSerialization.OptIn)]
    public class EventsToRecordResult
    {
        [JsonProperty]
        public List<EventToRecord> events;

        /// <summary>
        /// Turns FunctionResult into text with ToString and parses it again, so this relies on that
        /// text being the JSON. A null FunctionResult throws a NullReferenceException before
        /// parsing starts.
        /// </summary>
        public static EventsToRecordResult FromResult(ExecuteCloudScriptResult result)
        {
            return JsonConvert.DeserializeObject<EventsToRecordResult>(result.FunctionResult.ToString());
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class EventToRecord
    {
        [JsonProperty]
        public string eventName;
        /// <summary>
        /// Nullable, so an event whose JSON has no value keeps null rather than 0.
        /// </summary>
        [JsonProperty]
        public int? value;
        [JsonProperty]
        public List<string> targets;
        [JsonProperty]
        public Dictionary<string, object> parameters;
    }
}
