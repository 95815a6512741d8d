using Newtonsoft.Json;

namespace Zalnorel.Backgammon.Goals
{
    //This is the class that holds all the information about a location, so we can deserialize it from the JSON Received.
    public class LocationGoalsInfo
    {
        /// <summary>
        /// Filled by Newtonsoft.Json. It stays null when the key is absent.
        /// </summary>
        [JsonProperty]
        public Score[] goals;
    }
}
