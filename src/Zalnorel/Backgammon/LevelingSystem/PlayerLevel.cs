/*
 * Tracks a player's level and the experience gained toward the next one, and announces level-ups
 * and prizes through two events. GrantExperience adds the amount and then runs CheckLevelUp, which
 * may raise the level several times. Each step reads the level's requirement from the requiredXP
 * table in the PlayFab title data. When the level goes up, a cloud script is run. Its result is
 * parsed for prize item IDs, and any bundle among them is reported through onPrizeGiven before
 * onLevelChanged fires. SetLevel must run before the first grant, or requiredExperience keeps its
 * constructor value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

namespace Zalnorel.Backgammon.LevelingSystem
{
    /// <summary>
    /// Holds player level and experience. Send messages when changed.
    /// </summary>
    [System.Serializable]
    public class PlayerLevel
    {
        public delegate void OnLevelChanged(int newLevel);
        public event OnLevelChanged onLevelChanged;

        public delegate void OnPrizeGiven(string prizeBundleID);
        public event OnPrizeGiven onPrizeGiven;
        
        /// <summary>
        /// requiredExperience starts at 9999 and changes only when SetLevel, SetRequiredExperience
        /// or a level-up fetches it from the title data.
        /// </summary>
        public PlayerLevel()
        {
            level = 1;
            currentExperience = 0;
            requiredExperience = 9999;
        }

        [SerializeField] private int level;
        [SerializeField] private int currentExperience;
        [SerializeField] private int requiredExperience;
        static Action<PlayFabError> OnPlayFabError;

        public int Level { get { return level; } }
        public int CurrentExperience { get { return currentExperience; } }
        public int RequiredExperience { get { return requiredExperience; } }

        /// <summary>
        /// This is the fraction of the current level that is done. For example, 450 of 900 gives
        /// 0.5.
        /// </summary>
        public float Progression { get { return (float)currentExperience / (float)requiredExperience; } }

        /// <summary>
        /// The amount is added first. If RequiredExperience is zero or less, the method then throws
        /// before any level-up check or log event.
        /// </summary>
        public void GrantExperience(int amount)
        {
            var experience = 0;
            experience += amount;
            currentExperience += experience;

            var currentLevel = level;
            if (RequiredExperience <= 0)
            {
                throw new ArgumentException("RequiredExperience cannot be " + RequiredExperience, "RequiredExperience");
            }

            CheckLevelUp(currentLevel);

            PlayFabManager.LogEvent("Experience_Gained", new Dictionary<string, object>() { { "CurrentExperience", CurrentExperience } });
        }

        private void CheckLevelUp(int oldLevel)
        {
            // Each pass pays off the current level's requirement and loads the next one. For
            // example, 1000 experience against requirements of 300 and then 500 gives two
            // level-ups with 200 left over. The int.MaxValue returned past the end of the table
            // ends the loop.
            while (CurrentExperience >= RequiredExperience)
            {
                currentExperience -= RequiredExperience;
                level++;

                SetRequiredExperience();
            }

			// The cloud script runs only if at least one level was gained. Analytics and
			// onLevelChanged run only in the success callback and report the final level; an error
			// is only logged.
			if (level > oldLevel)
            {
                PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
                {
                    GeneratePlayStreamEvent = true,
                    FunctionName = "onLevelUpdated",
                    FunctionParameter = new { level, oldLevel }
                },
                result =>
                {
                    if (!(result is null) && !(result.FunctionResult is null))
                    {
                        try
                        {
                            var resultString = result.FunctionResult.ToString();
                            // A parse failure is caught here, so the analytics event and the level
                            // notification below still run.
                            var prizeResults = JsonUtility.FromJson<PrizeResult>(resultString);
                            LevelUpPrizeChecks(prizeResults);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Error getting results for onLevelUpdated" + e);
                        }
                    }

                    // Send analytics event.
                    AnalyticsManager.LogFacebookEvent("Levels Achieved", null, new Dictionary<string, object>() { { "Level", level } });

                    // Notify subscribers.
                    if (onLevelChanged != null)
                    {
                        onLevelChanged.Invoke(level);
                    }
                },
                error =>
                {
                    Debug.LogError(error.ErrorMessage);
                });
            }
        }

        /// <summary>
        /// Each item ID is looked up in the catalog, and the last one that is a bundle wins.
        /// onPrizeGiven fires whenever items is non-empty, with an empty ID if none of the items is
        /// a bundle.
        /// </summary>
        private void LevelUpPrizeChecks(PrizeResult results)
        {
            string prizeBundleID = string.Empty;
            if (!(results is null) && !(results.items is null) && results.items.Length > 0)
            {
                for (int i = 0; i < results.items.Length; i++)
                {
                    var products = PlayFabCatalog.Instance.GetProducts(new[] { results.items[i] });
                    if (products.Count == 0)
                        continue;
                    if (products[0].isBundle)
                    {
                        prizeBundleID = results.items[i];
                    }
                }
                
                if (onPrizeGiven != null)
                {
                    onPrizeGiven.Invoke(prizeBundleID);
                }
            }
        }

        /// <summary>
        /// The lookup indexes requiredXP by the level field, and a field value of 0 is first raised
        /// to 1. At or past the end of the table it returns int.MaxValue.
        /// </summary>
        private int RequiredExperienceForLevel(int level)
        {
            var titleData = PlayFabManager.TitleData;
            var config = titleData.levelConfig;

            if (this.level == 0)
            {
                this.level = 1;
            }

            if (this.level < config.requiredXP.Length)
            {
                return (config.requiredXP[this.level]);
            }
            else
            {
                return int.MaxValue;
            }
        }

        /// <summary>
        /// This sets the value directly, with no level-up check and no event.
        /// </summary>
        internal void SetExperience(int value)
        {
            currentExperience = value;
        }

        /// <summary>
        /// The level is stored before the lookup because RequiredExperienceForLevel reads the
        /// field.
        /// </summary>
        internal void SetLevel(int value)
        {
            level = value;
            requiredExperience = RequiredExperienceForLevel(level);
        }

        internal void SetRequiredExperience()
        {
            requiredExperience = RequiredExperienceForLevel(level);
        }
    }

    /// <summary>
    /// This is the shape of the onLevelUpdated result as parsed by JsonUtility. items holds the IDs
    /// checked against the catalog.
    /// </summary>
    internal class PrizeResult
    {
        public string[] items = new string[0];
    }
}
