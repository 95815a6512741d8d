using System;
using Newtonsoft.Json;

namespace Zalnorel.Backgammon.Goals
{
    //This represents the information about a single location the player has
    public class LocationInfo : IComparable<LocationInfo>
    {
        /// <summary>
        /// This is used to sort elements by their level.
        /// </summary>
        /// <param name="other">Object we compare to</param>
        public int CompareTo(LocationInfo other)
        {
            // Orders by level only, so infos can be sorted before their levels are copied onto
            // locations.
            return level.CompareTo(other.level);
        }
        /// <summary>
        /// Copied onto Location.UnlockLevel by LocationGoalManager.
        /// </summary>
        [JsonProperty] public int level;
        [JsonProperty] public ABTestLocationConfig ABTestLocationConfig;
        [JsonProperty] public int goalIndex;
        /// <summary>
        /// Matched against Location.levelID.
        /// </summary>
        [JsonProperty] public string locationID;

        public string CurrentLocation { get { return locationID; } }
   }

    public class ABTestLocationConfig
    {
        [JsonProperty] public string A;
        [JsonProperty] public string B;
        [JsonProperty] public string C;
    }

}
