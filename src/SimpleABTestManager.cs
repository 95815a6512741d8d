/*
 * Assigns each named test a cohort index once, keeps it in PlayerPrefs under a "sabt."-prefixed
 * key, and returns the stored index on later calls. The fixed getters wrap particular tests with
 * their cohort lists.
 */
using System;
using UnityEngine;

public class SimpleABTestManager {

    public static string GetPrefsKey(string testName)
    {
        return "sabt." + testName;
    }

    public static int GetInt(string testName, params string[] cohortNames)
    {
        var prefsKey = GetPrefsKey(testName);
        int choice;

        if (PlayerPrefs.HasKey(prefsKey))
        {
            choice = PlayerPrefs.GetInt(prefsKey);

            Debug.LogFormat("ABTestManager: Loading existing bucket: {0}", cohortNames[choice]);
        }
        else
        {
            // The int overload of Random.Range excludes its upper bound, so with three names the
            // index is 0, 1 or 2. The test start goes to analytics only on this first assignment.
            choice = UnityEngine.Random.Range(0, cohortNames.Length);

            Debug.LogFormat("ABTestManager: Assigning new bucket: {0}", cohortNames[choice]);

            PlayerPrefs.SetInt(prefsKey, choice);
            AnalyticsManager.Log_ABTestStart(testName, cohortNames[choice]);
        }

        return choice;
    }

    public static bool GetBool(string testName, params string[] cohortNames)
    {
        if (cohortNames == null)
        {
            throw new ArgumentException("Missing or invalid cohortNames");
        }

        // True only for the second cohort name; any other index gives false.
        return GetInt(testName, cohortNames) == 1;
    }

    public static int GetSpeedLevelTestCohord()
    {
        return 0;
    }

    public static int GetLocationsTestCohord()
    {
        // Stored indexes point into this array, so its order decides which cohort a saved player
        // falls in.
        var cohortNames = new string[] { "A", "B", "C" };

        return GetInt("Initial_Locations", cohortNames);
    }

    public static int GetTutorialTestCohort()
    {
        var cohortNames = new string[] { "A", "B", "C", "D" };

        return GetInt("Default_Difficulty", cohortNames);
    }

    public static int GetDailyLoginBonusCohort()
    {
        var cohortNames = new string[] { "A", "B", "C" };

        return GetInt("DailyLoginBonus", cohortNames);
    }

}
