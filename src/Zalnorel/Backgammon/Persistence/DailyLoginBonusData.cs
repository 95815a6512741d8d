/*
 * Keeps the player's daily login bonus progress as one static instance, loaded from and saved to
 * PlayFab user data as JSON under a single key. LoadData requests the data, and DataLoaded
 * replaces the instance and then calls the stored callback; until then Instance hands out a
 * default object. Each public mutator changes the progress and ends with a save, always acting on
 * the static instance rather than on the object it is called on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zalnorel.Backgammon.Persistence;
using Newtonsoft.Json;
using PlayFab.ClientModels;

namespace Zalnorel.Backgammon.Persistence
{
    [System.Serializable]
    public class DailyLoginBonusData
    {
        private const string userDataKey = "DailyLoginBonus";
        private const string firstDRBSetup = "DRB_First";

        private static DailyLoginBonusData instance;

        /// <summary>
        /// Only one callback is kept; a second LoadData before the first response replaces it.
        /// </summary>
        private static Action loadDataCallback;

        /// <summary>
        /// [JsonProperty] lets Newtonsoft fill this private field when DataLoaded deserializes.
        /// </summary>
        [JsonProperty]
        private DailyLoginBonusInfo dailyLoginBonusInfo;

        // Getters / Setters

        public static DailyLoginBonusData Instance
        {
            // Before LoadData has finished, the first read stores a default object (day 0, no
            // setup), which the methods then use until LoadData replaces it.
            get
            {
                if (instance == null)
                {
                    return instance = new DailyLoginBonusData();
                }
                else
                {
                    return instance;
                }
            }
            set
            {
                instance = value;
            }
        }

        public static void LoadData(Action callback)
        {
            loadDataCallback = callback;
            PlayFabManager.GetUserData(DataLoaded);

        }

        private static void DataLoaded(GetUserDataResult result)
        {
            if (result.Data.ContainsKey(userDataKey))
            {
                string json = result.Data[userDataKey].Value;

                instance = JsonConvert.DeserializeObject<DailyLoginBonusData>(json);
            }
            else
            {
                // With no stored entry the player starts from a fresh default object.
                instance = new DailyLoginBonusData();
            }

            // The callback runs after instance is replaced, so it reads the loaded data.
            if (loadDataCallback != null)
            {
                loadDataCallback();
            }
        }

        private void SaveData()
        {
            var saveDictionary = new Dictionary<string, string>();

            // The whole static instance is written under one key each time.
            saveDictionary.Add(userDataKey, ToJsonExtensions.ToJson(instance));

            PlayFabManager.SetUserData(saveDictionary);
        }

        public DailyLoginBonusInfo GetData()
        {
            return instance.dailyLoginBonusInfo;
        }

        public void IncrementCurrentDay()
        {
            // Days run from 0 to 7: at 6 a call moves to 7, and the next call starts a new week at
            // 0 through FinishWeeklySetup.
            if (instance.dailyLoginBonusInfo.currentDay == 7)
            {
                FinishWeeklySetup();
            }
            else
            {
                instance.dailyLoginBonusInfo.currentDay++;
            }

            // Saves after either branch; the week-end branch has already saved inside
            // FinishWeeklySetup.
            SaveData();
        }

        public void AlternateVariance()
        {
            instance.dailyLoginBonusInfo.alternanceValue = !instance.dailyLoginBonusInfo.alternanceValue;
            SaveData();
        }

        private void FinishWeeklySetup()
        {
            // The day is reset before the nested saves below, so each of them already stores day
            // 0.
            instance.dailyLoginBonusInfo.currentDay = 0;

            if(instance.dailyLoginBonusInfo.currentSetup == firstDRBSetup)
            {
                SetFirstExperienceDone();
            }

            AlternateVariance();
            // Logs the setup that just finished, since currentSetup is not changed here.
            AnalyticsManager.Log_DailyBonus_Completed(instance.dailyLoginBonusInfo.currentSetup);

        }

        public void SetFirstSetup()
        {
            instance.dailyLoginBonusInfo.currentSetup = firstDRBSetup;
            // Both setup methods log the start and then save.
            AnalyticsManager.Log_DailyBonus_Started(instance.dailyLoginBonusInfo.currentSetup);
            SaveData();
        }

        public void SetCurrentSetup (string setupID)
        {
            instance.dailyLoginBonusInfo.currentSetup = setupID;
            AnalyticsManager.Log_DailyBonus_Started(instance.dailyLoginBonusInfo.currentSetup);
            SaveData();
        }

        private void SetFirstExperienceDone()
        {
            instance.dailyLoginBonusInfo.firstExperienceDone = true;
            SaveData();
        }
    }

    [System.Serializable]
    public struct DailyLoginBonusInfo
    {
        public int currentDay;
        public string currentSetup;
        public bool firstExperienceDone;
        public bool alternanceValue;

        public DailyLoginBonusInfo(int _currentDay, string _currentSetup, bool _firstExperienceDone, bool _alternanceValue)
        {
            currentDay = _currentDay;
            currentSetup = _currentSetup;
            firstExperienceDone = _firstExperienceDone;
            alternanceValue = _alternanceValue;

        }
    }
}
