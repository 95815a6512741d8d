/*
 * Keeps the persisted daily goal state, stored as one JSON string in PlayFab user data, and the
 * rules that change it. Setup must run before goals are created, since new goals take their
 * amounts, weights and fixed sequence from title data config, and LoadData must finish before most
 * other calls, which read the loaded DailyGoalsInfo. Slots are refilled first from the configured
 * fixed goals in order, then with random goals whose difficulty rotates medium, hard, easy.
 * Completed goals are gathered into a prize bar that wraps at 100 and flags a prize until that
 * flag is cleared.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Zalnorel.Backgammon.Persistence
{
    [System.Serializable]
    public class DailyGoalsData
    {
        /// <summary>
        /// User data key the whole DailyGoalsInfo is read from and written to.
        /// </summary>
        private const string userDataKey = "DailyGoals";
        /// <summary>
        /// Static, so all instances share it and a later LoadData replaces the callback of an
        /// earlier one still waiting.
        /// </summary>
        private static Action loadDataCallback;
        private DailyGoalsInfo dailyGoalsInfo;

        /// <summary>
        /// Filled by Setup from title data; SetNewGoal and the helpers it calls read it.
        /// </summary>
        private DailyGoalsConfig config;

        public DailyGoalsData()
        {

        }

        public void Setup()
        {
            config = PlayFabManager.TitleData.dailyGoalsConfig;
        }

        public void LoadData(Action callback)
        {
            loadDataCallback = callback;
            PlayFabManager.GetUserData(DataLoaded);
        }

        /// <summary>
        /// A missing key and a value that deserializes to null both give a fresh DailyGoalsInfo,
        /// whose three null slots CheckFillNewGoals then lists for refill.
        /// </summary>
        private void DataLoaded(GetUserDataResult result)
        {
            if (result.Data.ContainsKey(userDataKey))
            {
                string dataString = result.Data[userDataKey].Value;
                dailyGoalsInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<DailyGoalsInfo>(dataString);
                if (dailyGoalsInfo == null)
                {
                    dailyGoalsInfo = new DailyGoalsInfo();
                }
            }
            else
            {
                dailyGoalsInfo = new DailyGoalsInfo();
            }

            if (loadDataCallback != null)
                loadDataCallback();
        }

        /// <summary>
        /// Sends the full state every time under the same key DataLoaded reads.
        /// </summary>
        public void SaveData()
        {
            Dictionary<string, string> userData = new Dictionary<string, string>
            {
                { userDataKey, dailyGoalsInfo.ToJson()}
            };
            PlayFabManager.SetUserData(userData);
            Debug.Log("Saving Daily Login Data " + dailyGoalsInfo.ToJson());
        }

        public DailyGoalsInfo GetData()
        {
            return dailyGoalsInfo;
        }

        /// <summary>
        /// Returns the stored array itself, so callers share its slots.
        /// </summary>
        public DailyGoal[] GetCurrentDailyGoals()
        {
            return dailyGoalsInfo.currentDailyGoals;
        }

        /// <summary>
        /// Returns None for an index CheckIndex rejects.
        /// </summary>
        public GoalState GetGoalState(int index)
        {
            if (!CheckIndex(index))
            {
                return GoalState.None;
            }

            return dailyGoalsInfo.currentDailyGoals[index].state;
        }

        /// <summary>
        /// Progress is capped at the target: with current 4, target 5 and amount 3 the goal ends at
        /// 5 and the cap is logged.
        /// </summary>
        public void IncrementGoal(int index, int amount = 1)
        {
            if (!CheckIndex(index))
            {
                return;
            }

            if (dailyGoalsInfo.currentDailyGoals[index].currentAmount + amount <= dailyGoalsInfo.currentDailyGoals[index].targetAmount)
            {
                dailyGoalsInfo.currentDailyGoals[index].currentAmount = dailyGoalsInfo.currentDailyGoals[index].currentAmount + amount;
            }
            else
            {
                dailyGoalsInfo.currentDailyGoals[index].currentAmount = dailyGoalsInfo.currentDailyGoals[index].targetAmount;
                Debug.Log("Goal Target Amount already maxed for goal of index " + index);
            }
        }

        public void IncrementFixedGoalsGathered(int amount = 1)
        {
            dailyGoalsInfo.fixedGoalsGathered += amount;
        }

        /// <summary>
        /// Completion means progress exactly equals the target, which IncrementGoal's cap makes
        /// reachable. The result is true whenever that holds, but the state change, analytics call
        /// and completed-count increment happen only on the step from Active, so a second call on
        /// the same goal counts nothing.
        /// </summary>
        public bool CheckGoalCompleted(int index)
        {
            if (!CheckIndex(index))
            {
                return false;
            }

            if (dailyGoalsInfo.currentDailyGoals[index].targetAmount == dailyGoalsInfo.currentDailyGoals[index].currentAmount)
            {
                if (dailyGoalsInfo.currentDailyGoals[index].state == GoalState.Active)
                {
                    dailyGoalsInfo.currentDailyGoals[index].state = GoalState.Completed;
                    AnalyticsManager.Log_DailyGoal_Completed(dailyGoalsInfo.currentDailyGoals[index].type);
                    LocalUserSettings.dailyGoalNumberCompleted++;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gathers completed goals in slot order until the prize bar fills. Once one goal sets
        /// prizeReadyToCollect, GatherGoal refuses the rest, which stay Completed for a later pass.
        /// The state is saved even when nothing was gathered.
        /// </summary>
        public List<int> CheckGoalsToGather()
        {
            if (dailyGoalsInfo.prizeReadyToCollect)
            {
                return null;
            }

            List<int> gatheredGoals = new List<int>();

            for (int i = 0; i < dailyGoalsInfo.currentDailyGoals.Length; i++)
            {
                if (dailyGoalsInfo.currentDailyGoals[i] != null && dailyGoalsInfo.currentDailyGoals[i].state == GoalState.Completed)
                {
                    if (GatherGoal(i))
                    {
                        gatheredGoals.Add(i);
                    }
                }
            }

            SaveData();

            return gatheredGoals;
        }

        /// <summary>
        /// Refuses while a prize is waiting; otherwise adds the goal's share to the prize bar,
        /// which also marks it Gathered.
        /// </summary>
        private bool GatherGoal(int index)
        {
            if (dailyGoalsInfo.prizeReadyToCollect)
            {
                return false;
            }

            AddToPrizeBar(index);
            return true;
        }

        /// <summary>
        /// Decides which slots to replace and replaces them. Empty or None slots are always
        /// replaced. A fixed goal is kept until it has been gathered. A random goal is replaced
        /// while Active or Gathered but kept while Completed, so it can still be gathered. With
        /// fill false the slots are only listed.
        /// </summary>
        public List<int> CheckFillNewGoals(bool fill = true)
        {
            List<int> indexChanged = new List<int>();

            for (int i = 0; i < dailyGoalsInfo.currentDailyGoals.Length; i++)
            {
                if(dailyGoalsInfo.currentDailyGoals[i] == null || dailyGoalsInfo.currentDailyGoals[i].state == GoalState.None)
                {
                    indexChanged.Add(i);
                }
                else if (dailyGoalsInfo.currentDailyGoals[i].isFixed)
                {
                    if (dailyGoalsInfo.currentDailyGoals[i].state == GoalState.Gathered)
                    {
                        indexChanged.Add(i);
                    }
                    else
                    {
                        //Do Nothing
                    }
                }
                else
                {
                    if (dailyGoalsInfo.currentDailyGoals[i].state == GoalState.Active || dailyGoalsInfo.currentDailyGoals[i].state == GoalState.Gathered)
                    {
                        indexChanged.Add(i);
                    }
                    else
                    {
                        //Do Nothing
                    }
                }
            }

            // Slots are filled in ascending order, so with fixed goals pending the lowest listed
            // slot gets the earliest fixed goal. Saving happens only when fill is set and a slot
            // changed.
            if (fill && indexChanged.Count > 0)
            {
                for (int j = 0; j < indexChanged.Count; j++)
                {
                    SetNewGoal(indexChanged[j]);
                }

                SaveData();
            }

            return indexChanged;
        }

        /// <summary>
        /// Fixed goals come first, in config order, until fixedGoalsGathered reaches their count;
        /// that counter advances when a fixed goal is handed out, not when it is gathered. With two
        /// fixed goals and three empty slots, slots 0 and 1 get them and slot 2 gets a random goal.
        /// </summary>
        public void SetNewGoal( int index)
        {
            if (!CheckIndex(index))
            {
                return;
            }

            if (dailyGoalsInfo.fixedGoalsGathered < config.fixedGoals.Length)
            {
                dailyGoalsInfo.currentDailyGoals[index] = GetNextFixedGoal();
            }
            else
            {
                dailyGoalsInfo.currentDailyGoals[index] = GetRandomGoal();
            }

            Debug.Log("Setting new Goal - " + dailyGoalsInfo.currentDailyGoals[index].type);
            AnalyticsManager.Log_DailyGoal_Started(dailyGoalsInfo.currentDailyGoals[index].type);
        }

        /// <summary>
        /// Reads the config entry at the current counter before advancing it; reversing the two
        /// steps would skip an entry.
        /// </summary>
        private DailyGoal GetNextFixedGoal()
        {
            FixedGoals goal = config.fixedGoals[dailyGoalsInfo.fixedGoalsGathered];
            IncrementFixedGoalsGathered();

            DailyGoal newGoal = new DailyGoal()
            {
                state = GoalState.Active,
                difficulty = goal.difficulty,
                type = goal.type,
                typeId = GetGoalTypeFromString(goal.type),
                location = goal.location,
                targetAmount = goal.targetAmount,
                currentAmount = 0,
                isFixed = true
            };

            return newGoal;
        }

        /// <summary>
        /// casualWeights and types are parallel arrays, so position i of each must describe the
        /// same goal type. useDouble6, useWildDice and playMastered are not among them, so only
        /// fixed goals can have those types.
        /// </summary>
        private DailyGoal GetRandomGoal()
        {
            int[] casualWeights = { config.casualWeight.block, config.casualWeight.hit, config.casualWeight.lucky, config.casualWeight.play, config.casualWeight.roll1, config.casualWeight.roll2, config.casualWeight.roll3, config.casualWeight.roll4, config.casualWeight.roll5, config.casualWeight.roll6, config.casualWeight.safePlays, config.casualWeight.win };
            string[] types = { "block", "hit", "lucky", "play", "roll1", "roll2", "roll3", "roll4", "roll5", "roll6", "safePlays", "win" };

            int typeIndex = GetRandomWeightedIndex(casualWeights);
            // Difficulty is chosen first because both the amount and the location depend on it.
            GoalDifficulty difficulty = ChooseNextDifficulty();
            int amount = GetTargetAmount(difficulty, GetGoalTypeFromString(types[typeIndex]));
            int location = GetLocationAssociated(difficulty);

            DailyGoal newGoal = new DailyGoal()
            {
                state = GoalState.Active,
                difficulty = difficulty.ToString(),
                type = types[typeIndex],
                typeId = GetGoalTypeFromString(types[typeIndex]),
                location = location,
                targetAmount = amount,
                currentAmount = 0,
                isFixed = false
            };

            return newGoal;
        }

        /// <summary>
        /// Returns 0 if location has not been associated.
        /// Otherwise, returns index for location.
        /// </summary>
        /// <param name="difficulty"></param>
        /// <returns></returns>
        private int GetLocationAssociated(GoalDifficulty difficulty)
        {
            // Only easy goals may get a location; medium and hard return this 0. A chosen value
            // runs from 1 to the number of unlocked locations, and is 0 when none are unlocked.
            int location = 0;
            if (difficulty == GoalDifficulty.easy)
            {
                // The draw covers 0..99 and the comparison is exclusive. A configured 30 therefore
                // accepts 30 of the 100 outcomes.
                int chance = UnityEngine.Random.Range(0, 100);
                if (chance < config.locationAssociationChance)
                {
                    List<Location> nextLocations = LocationGoalManager.Instance.allLocations;
                    int usableLocations = 0;
                    for (int i = 0; i < nextLocations.Count; i++)
                    {
                        if (!nextLocations[i].Locked)
                        {
                            usableLocations++;
                        }
                    }
                    if (usableLocations > 0)
                    {
                        return UnityEngine.Random.Range(1, usableLocations + 1);
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }

            return location;
        }

        /// <summary>
        /// Select an index from the range of values supplied,
        /// respecting the weighting of the selection
        /// </summary>
        /// <param name="weights">weighting of each array element (>= 0, not all 0)</param>
        /// <returns>index of weights array) to select</returns>
        public int GetRandomWeightedIndex(int[] weights)
        {
            // Get the total sum of all the weights.
            int weightSum = 0;
            // Each step draws from 0 to the remaining sum, exclusive. It stops at the current
            // index if the draw is below that index's weight, otherwise it removes that weight and
            // moves on.
            for (int i = 0; i < weights.Length; i++)
            {
                weightSum += weights[i];
            }
            // Continuing {2,1,1}: on draws 2 or 3 the sum drops to 2 and the next draw, over 0..1,
            // picks index 1 on 0; otherwise index 2 is returned, giving shares of 2, 1 and 1 out
            // of 4. A zero weight before the last index can never win a draw, so it is passed
            // over.
            int index = 0;         // begin with index #0
            // The last index is returned without a draw. For weights {2,1,1}, the first step picks
            // index 0 on draws 0 or 1 out of 0..3.
            int lastIndex = weights.Length - 1;
            // Begin traversing the weights list...
            while (index < lastIndex)
            {
                // See if the next weight is chosen...
                if (UnityEngine.Random.Range(0, weightSum) < weights[index])
                    return index;
                else       // Otherwise move past index weight.
                    weightSum -= weights[index++];
            }
            // Nothing found, return last one.
            return index;
        }

        /// <summary>
        /// The difficulty picks the config table and the type picks its field. An unrecognised
        /// difficulty uses the easy table, and a type with no case, such as useDouble6, uses the
        /// play amount.
        /// </summary>
        public int GetTargetAmount(GoalDifficulty difficulty, GoalType type)
        {
            GoalConfig goalTypeConfig;
            switch (difficulty)
            {
                case GoalDifficulty.easy:
                    goalTypeConfig = config.easyGoals;
                    break;
                case GoalDifficulty.medium:
                    goalTypeConfig = config.mediumGoals;
                    break;
                case GoalDifficulty.hard:
                    goalTypeConfig = config.hardGoals;
                    break;
                default:
                    goalTypeConfig = config.easyGoals;
                    break;
            }

            switch (type)
            {
                case GoalType.play:
                    return goalTypeConfig.play;
                case GoalType.win:
                    return goalTypeConfig.win;
                case GoalType.hit:
                    return goalTypeConfig.hit;
                case GoalType.safePlays:
                    return goalTypeConfig.safePlays;
                case GoalType.lucky:
                    return goalTypeConfig.lucky;
                case GoalType.block:
                    return goalTypeConfig.block;
                case GoalType.roll1:
                    return goalTypeConfig.roll1;
                case GoalType.roll2:
                    return goalTypeConfig.roll2;
                case GoalType.roll3:
                    return goalTypeConfig.roll3;
                case GoalType.roll4:
                    return goalTypeConfig.roll4;
                case GoalType.roll5:
                    return goalTypeConfig.roll5;
                case GoalType.roll6:
                    return goalTypeConfig.roll6;
                default:
                    return goalTypeConfig.play;
            }
        }

        /// <summary>
        /// Rotates through the stored lastDifficulty: 0 gives medium, 1 hard and 2 easy, each
        /// advancing the stored value, so a fresh record hands out medium first. Any other stored
        /// value gives easy and is left unchanged.
        /// </summary>
        private GoalDifficulty ChooseNextDifficulty()
        {
            if(dailyGoalsInfo.lastDifficulty == 0)
            {
                dailyGoalsInfo.lastDifficulty += 1;
                return GoalDifficulty.medium;
            }
            else if (dailyGoalsInfo.lastDifficulty == 1)
            {
                dailyGoalsInfo.lastDifficulty += 1;
                return GoalDifficulty.hard;
            }
            else if (dailyGoalsInfo.lastDifficulty == 2)
            {
                dailyGoalsInfo.lastDifficulty = 0;
                return GoalDifficulty.easy;
            }

            return GoalDifficulty.easy;
        }

        /// <summary>
        /// Adds the goal's difficulty share and wraps at 100 keeping the remainder: at 80, an added
        /// 30 leaves 10 and flags a prize. The goal becomes Gathered in both cases.
        /// </summary>
        public void AddToPrizeBar(int index)
        {
            if (!CheckIndex(index))
            {
                return;
            }

            int oldPercentage = dailyGoalsInfo.prizeBarPercentage;
            int amountToAdd = GetAmountToAddBasedOnDifficulty(index);

            if(dailyGoalsInfo.prizeBarPercentage + amountToAdd >= 100)
            {
                dailyGoalsInfo.prizeBarPercentage = dailyGoalsInfo.prizeBarPercentage + amountToAdd - 100;
                dailyGoalsInfo.prizeReadyToCollect = true;
            }
            else
            {
                dailyGoalsInfo.prizeBarPercentage += amountToAdd;
            }

            dailyGoalsInfo.currentDailyGoals[index].state = GoalState.Gathered;
        }

        public int GetCurrentPrizeBarPercentage()
        {
            return dailyGoalsInfo.prizeBarPercentage;
        }

        public bool GetPrizeReadyToCollect()
        {
            return dailyGoalsInfo.prizeReadyToCollect;
        }

        /// <summary>
        /// Saves at once, unlike IncrementGoal and AddToPrizeBar.
        /// </summary>
        public void SetPrizeReadyToCollect(bool value)
        {
            dailyGoalsInfo.prizeReadyToCollect = value;
            SaveData();
        }

        /// <summary>
        /// Compares the stored difficulty string to the enum names with case-sensitive equality;
        /// any other spelling, such as a fixed goal's config value in different case, earns the
        /// easy share.
        /// </summary>
        private int GetAmountToAddBasedOnDifficulty(int index)
        {
            string difficulty = dailyGoalsInfo.currentDailyGoals[index].difficulty;

            if(difficulty == GoalDifficulty.easy.ToString())
            {
                return config.prizeBoxGoalPercentage.easy;
            }
            else if (difficulty == GoalDifficulty.medium.ToString())
            {
                return config.prizeBoxGoalPercentage.medium;
            }
            else if (difficulty == GoalDifficulty.hard.ToString())
            {
                return config.prizeBoxGoalPercentage.hard;
            }
            else
            {
                return config.prizeBoxGoalPercentage.easy;
            }
        }

        /// <summary>
        /// Rejects, with a logged error, an index at or past the slot array length.
        /// </summary>
        private bool CheckIndex(int index)
        {
            if (index >= dailyGoalsInfo.currentDailyGoals.Length)
            {
                Debug.LogError("Daily Goals Index out of range for Current Daily Goals - Index: " + index);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Case-insensitive, so a config type "Win" still parses; a name matching no GoalType makes
        /// Enum.Parse throw.
        /// </summary>
        private GoalType GetGoalTypeFromString(string type)
        {
            return (GoalType)System.Enum.Parse(typeof(GoalType), type, true);
        }
    }

    /// <summary>
    /// Opt-in serialization: only fields marked JsonProperty are written and read. A new record
    /// starts with three null slots, lastDifficulty 0, a prize bar at 0 and no fixed goals issued.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DailyGoalsInfo
    {
        [JsonProperty]
        public DailyGoal[] currentDailyGoals = new DailyGoal[3];
        [JsonProperty]
        public int lastDifficulty;
        [JsonProperty]
        public bool prizeReadyToCollect;
        [JsonProperty]
        public int prizeBarPercentage;
        /// <summary>
        /// Counts fixed goals handed out so far and indexes the next one in config.
        /// </summary>
        [JsonProperty]
        public int fixedGoalsGathered;
    }

    /// <summary>
    /// typeId repeats type as an enum, while the manager matches progress against the type string.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DailyGoal
    {
        [JsonProperty]
        public GoalState state;
        [JsonProperty]
        public string difficulty;
        [JsonProperty]
        public string type;
        [JsonProperty]
        public GoalType typeId;
        /// <summary>
        /// 0 for no location, otherwise a 1-based position in LocationGoalManager's allLocations.
        /// </summary>
        [JsonProperty]
        public int location;
        [JsonProperty]
        public int targetAmount;
        [JsonProperty]
        public int currentAmount;
        [JsonProperty]
        public bool isFixed;
    }
}
