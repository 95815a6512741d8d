/*
 * Tracks each location's goal counters for the player and measures them against the title's goal
 * configuration. GetGoals loads the saved scores as JSON from PlayFab user data and raises
 * OnGoalsLoaded. Update adds one game's statistics, decides mastery and saves the whole list back.
 * After PlayFab reloads the user data, it reports the old and new progress to User.GoalUpdated.
 * Each location's goals form an ordered list of key/target pairs, and the current goal is the
 * first one whose target is not yet reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Zalnorel.Backgammon.Goals
{
    public class PlayerGoals
    {
        public event EventHandler OnGoalsLoaded;

        public bool GoalsLoaded { get; private set; }

        const string userDataKey = "LocationGoals";
        User user;
        /// <summary>
        /// Read from title data at the start of GetGoals. GetGoalsInfo iterates this list, so goal
        /// lookups need GetGoals to have been called first.
        /// </summary>
        List<LocationInfo> locationsInfo;
        /// <summary>
        /// Indexed in parallel with locationsInfo: the goals for locationsInfo[i] are goalsInfo[i].
        /// </summary>
        List<LocationGoalsInfo> goalsInfo;

        /// <summary>
        /// Null until the user data arrives. JsonProperty lets Newtonsoft include this private
        /// field when serializing.
        /// </summary>
        [JsonProperty]
        List<LocationScores> userLocationScores;

        public PlayerGoals(User user)
        {
            GoalsLoaded = false;
            this.user = user;
        }

        public void GetGoals()
        {
            locationsInfo = PlayFabManager.TitleData.locationsInfo;
            goalsInfo = PlayFabManager.TitleData.locationsGoalsInfo;

            PlayFabManager.GetUserData((GetUserDataResult result) =>
            {
                // A player with no saved goals starts with an empty list rather than null, which
                // lets Update add new locations.
                if (result.Data.ContainsKey(userDataKey))
                {
                    string jsonString = result.Data[userDataKey].Value;
                    userLocationScores = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LocationScores>>(jsonString);
                }
                else
                {
                    userLocationScores = new List<LocationScores>();
                }
                GoalsLoaded = true;
                OnGoalsLoaded?.Invoke(this, null);
            });
        }

        public float ProgressionFor(string locationId)
        {
            if (!GoalsLoaded)
            {
                Debug.LogWarning("Goals not loaded");
                return 0f;
            }
            LocationScores userLocationScore = GetLocationScore(locationId);
            if (userLocationScore == null)
                return 0f;

            LocationGoalsInfo goallocationScore = GetGoalsInfo(locationId);
            if (goallocationScore == null)
                return 0f;

            // Each goal is an equal share of progress. With 3 goals, current index 1, target 10
            // and score 5, the result is 1/3 + 1/3 × 0.5 = 0.5. When every goal is met, the index
            // stays at the last goal and progress reaches 1.
            float keyProgress = 1f / goallocationScore.goals.Length;
            int keyIndex = GetCurrentGoalIndex(locationId);
            int goalKey = userLocationScore.GetScore(goallocationScore.goals[keyIndex].Key);
            float progressPart = Mathf.Min((float)goalKey / goallocationScore.goals[keyIndex].Value, 1f);

            return Mathf.Min(keyProgress * keyIndex + keyProgress * progressPart, 1f);
        }

        LocationGoalsInfo GetGoalsInfo(string locationId)
        {
            string value;
            int i = 0;
            foreach (var info in locationsInfo)
            {
                value = info.locationID;
                if (value == locationId)
                {
                    // Returns the entry at the position of the first matching location, or null
                    // for an unknown location.
                    return goalsInfo[i];
                }
                i++;
            }
            return null;
        }

        internal int RemainingForNextKey(string locationId)
        {
            if (!GoalsLoaded)
            {
                Debug.LogWarning("Goals not loaded");
                return 0;
            }
            LocationScores userLocationScore = GetLocationScore(locationId);
            if (userLocationScore == null)
                return 0;

            LocationGoalsInfo goallocationScore = GetGoalsInfo(locationId);
            if (goallocationScore == null)
                return 0;

            // Returns what is left on the first unmet goal. With goals win 3 and hit 10 and scores
            // 3 and 4, the first goal is met and 6 is returned. Once all goals are met, the result
            // is 0.
            for (int i = 0, n = goallocationScore.goals.Length; i < n; ++i)
            {
                int goalKey = userLocationScore.GetScore(goallocationScore.goals[i].Key);
                if (goallocationScore.goals[i].Value > goalKey)
                    return goallocationScore.goals[i].Value - goalKey;
            }
            return 0;
        }

        public int NumberOfGoalsFor(Location location)
        {
            return NumberOfGoalsFor(location.levelID);
        }

        public int NumberOfGoalsFor(string locationId)
        {
            LocationGoalsInfo goallocationScore = GetGoalsInfo(locationId);
            if (goallocationScore == null)
            {
                return 0;
            }

            return goallocationScore.goals.Length;
        }


        public void Update(string locationId, int moved, int hit, int recovered, int blocked, bool win)
        {
            // A win counts as one victory, anything else as one defeat.
            if (win)
                Update(locationId, moved, hit, recovered, blocked, 1, 0);
            else
                Update(locationId, moved, hit, recovered, blocked, 0, 1);
        }

        public void Update(string locationId, int moved, int hit, int recovered, int blocked, int win, int defeat)
        {
            // Captured before the counters change so the callback can report the difference. It is
            // 0 while goals are not loaded.
            float oldProgression = ProgressionFor(locationId);

            LocationScores level = GetLocationScore(locationId);
            if (level == null)
            {
                level = new LocationScores(locationId);
                // Adding needs userLocationScores, which is assigned only after GetGoals has
                // received the user data.
                userLocationScores.Add(level);
            }
            level.Moves += moved;
            level.Captures += hit;

            level.Recoveries += recovered;
            level.Blocks += blocked;

            level.Victories += win;
            level.Defeats += defeat;

            // Once a location is mastered this block is skipped, so the analytics event is logged
            // only on the game that first completes every goal.
            if (!level.mastered)
            {
                level.mastered = ShouldMasterLocationWithNewScore(locationId, level);

                if (level.mastered)
                {
                    AnalyticsManager.Log_LocationMastery_Achieved(locationId, level.Victories);
                }
            }

            // The whole list is saved under one key, replacing the stored JSON.
            var userData = new Dictionary<string, string> { { userDataKey, userLocationScores.ToJson() } };
            PlayFabManager.SetUserData(userData, () =>
            {
                PlayFabManager.ReloadUserData((string r) =>
                {
                    // Progress is recomputed from the in-memory scores after both the save and the
                    // reload have completed.
                    float currentProgress = ProgressionFor(locationId);
                    user.GoalUpdated(currentProgress, oldProgression, locationId);
                });
            });
        }

        internal int CurrentGoalScore(string locationId)
        {
            LocationScores level = GetLocationScore(locationId);
            if (level == null)
                return 0;

            LocationGoalsInfo goallocationScore = GetGoalsInfo(locationId);
            if (goallocationScore == null)
                return 0;

            // GetGoalsInfo has already succeeded here, so the key passed is a real goal key and
            // not the fallback string.
            return level.GetScore(GetCurrentGoalKey(locationId));
        }

        public int TargetedScoreForCurrentGoal(string locationId)
        {
            LocationGoalsInfo goallocationScore = GetGoalsInfo(locationId);
            if (goallocationScore == null)
                return 0;
            // With no saved scores for the location, the current index is 0, which gives the first
            // goal's target.
            return goallocationScore.goals[GetCurrentGoalIndex(locationId)].Value;
        }

        public int ScoreForCurrentGoal(string locationId)
        {
            LocationGoalsInfo goallocationScore = GetGoalsInfo(locationId);
            if (goallocationScore == null)
                return 0;
            // Returns the target of the last goal in the list, whatever the player's progress.
            return goallocationScore.goals[goallocationScore.goals.Length-1].Value;
        }

        public string GetCurrentGoalKey(string locationId)
        {
            LocationGoalsInfo goallocationScore = GetGoalsInfo(locationId);
            // Callers get this placeholder, not null, when the location has no goal configuration.
            if (goallocationScore == null)
                return "Not found";
            return goallocationScore.goals[GetCurrentGoalIndex(locationId)].Key;
        }

        public bool GetLocationMastered(string locationId)
        {
            LocationScores level = GetLocationScore(locationId);
            if (level == null)
                return false;
            return level.mastered;
        }

        private LocationScores GetLocationScore(string locationId)
        {
            if (userLocationScores == null)
                return null;

            foreach (LocationScores location in userLocationScores)
            {
                if (location.LocationId == locationId)
                {
                    return location;
                }
            }

            return null;
        }

        private int GetCurrentGoalIndex (string locationId)
        {
            LocationScores level = GetLocationScore(locationId);
            if (level == null)
                return 0;

            LocationGoalsInfo locationGoals = GetGoalsInfo(locationId);
            if (locationGoals == null)
                return 0;

            var goals = locationGoals.goals;
            for (int i = 0, n = goals.Length; i < n; ++i)
                if (goals[i].Value > level.GetScore(goals[i].Key))
                    return i;
            // When all goals are met, the last index is kept, so callers can still index into
            // goals.
            return goals.Length - 1;

        }

        private bool ShouldMasterLocationWithNewScore(string locationId, LocationScores level)
        {
            LocationGoalsInfo goalLocation = GetGoalsInfo(locationId);
            if (goalLocation == null)
                return false;

            var goals = goalLocation.goals;
            // Every goal must be met. Targets 3 and 10 with scores 3 and 10 master the location,
            // and any score below its target prevents mastery.
            for (int i = 0, n = NumberOfGoalsFor(locationId); i < n; ++i)
                if (level.GetScore(goals[i].Key) < goals[i].Value)
                    return false;
            return true;
        }
    }
}
