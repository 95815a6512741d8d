/*
 * Assigns the player to A/B test buckets and hands each test's value to game code. Test
 * definitions come from PlayFab title data. A bucket is taken, in order, from the player's PlayFab
 * joined-test record, then the locally saved bucket, then a random draw, and each chosen bucket is
 * saved locally and reported as a "PlayerJoinedABTest" event. The public getters go through Get,
 * which falls back to the title-data default when a test is missing or its value is unusable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class ABTestManager : MonoBehaviour {

    public ABTestManager () {
    }
    static ABTests defaults {
        get {
            return PlayFabManager.TitleData.defaults.abTests;
        }
    }

    public static string GetUnlockTableIdentifier() {
        return Get(defaults.unlockTable.name, (string)defaults.unlockTable.defaultValue);
    }

    public static string MasteryCohort() {
        return Get(defaults.mastery.name, (string)defaults.mastery.defaultValue);
    }

    public static string GetOffersTableIdentifier() {
        return Get(defaults.offerTable.name, (string)defaults.offerTable.defaultValue);
    }

    /// <summary>
    /// The stored default is converted to an int, and the result counts as on only when it equals
    /// 1. A test value of 2, or an unparseable value falling back to a default of 0, both give
    /// false.
    /// </summary>
    public static bool FTUEAllowSkipButton () {
        return Get(defaults.ftueAllowSkip.name, Convert.ToInt32(defaults.ftueAllowSkip.defaultValue)) == 1;
    }

    public static bool GameOverShowPlayAgain () {
        return Get(defaults.gameOverShowPlayAgain.name, Convert.ToInt32(defaults.gameOverShowPlayAgain.defaultValue)) == 1;
    }

    public static int FTUEUseAlternateCharacter () {
        return Get(defaults.ftueCharacter.name, Convert.ToInt32(defaults.ftueCharacter.defaultValue));
    }

    public static int  FTUEPlayerImageSet() {
        return Get(defaults.ftuePlayerImageSet.name, Convert.ToInt32(defaults.ftuePlayerImageSet.defaultValue));
    }

    public static string FTUEBuyinId() {
        return Get(defaults.ftueBuyinId.name, (string)defaults.ftueBuyinId.defaultValue);
    }

    public static string configVariant() {
        return Get(defaults.configVariant.name, (string)defaults.configVariant.defaultValue);
    }

    public static string GetCurrencyDripTable() {
        return Get(defaults.currencyDripTable.name, (string)defaults.currencyDripTable.defaultValue);
    }

    void Awake () {
        DontDestroyOnLoad(gameObject);
    }

    void Start () {
        // Tests are resolved only after sign-in, because the test list and the joined-test record
        // both come from PlayFab.
        NotificationManager.AddObserver ("playfabLogin", (Notification n) => {
            LoadTests ();
        });
    }

    void LoadTests () {
        // Load the new list of ABTests
        ABTest[] chosenTest = tests;
        foreach (ABTest item in chosenTest) {
            GetTestValue(item.name);
        }

        // Report if we're in a test and the test has ended from under us
        List<string> PlayerLeftABTestCache = new List<string>();
        if (PlayFabManager.JoinedABTests != null && PlayFabManager.JoinedABTests.Count > 0) {
            foreach (var testEntry in PlayFabManager.JoinedABTests) {
                ABTest testFound = Array.Find (chosenTest, t => t.name == testEntry.Key);
                if (testFound == null) {
                    PlayerLeftABTestCache.Add (testEntry.Key);
                }
            }
        }
        for (int i=0; i < PlayerLeftABTestCache.Count; i++) {
            PlayFabManager.LogEvent ("PlayerLeftABTest", new Dictionary<string, object> () {
                {"TestName", PlayerLeftABTestCache[i] }
            });
        }
    }

    /// <summary>
    /// The raw value is turned into text and parsed, so both numbers and numeric strings work. A
    /// null or unparseable value such as "abc" returns defaultValue and logs that it did.
    /// </summary>
    static int Get(string key, int defaultValue) {
        object value = GetTestValue(key);
        int finalValue;
        if (value != null && Int32.TryParse(value.ToString(), out finalValue)) {
            return finalValue;
        }
        Debug.LogFormat("Using default value '{0}' for test '{1}'", defaultValue, key);
        return defaultValue;
    }

    /// <summary>
    /// Only a non-empty string is used; a non-string value, null or "" falls back to defaultValue.
    /// </summary>
    static string Get(string key, string defaultValue) {
        string value = GetTestValue(key) as string;
        if (!String.IsNullOrEmpty(value)) {
            return value;
        }
        Debug.LogFormat("Using default value {0} for test {1}", defaultValue, key);
        return defaultValue;
    }

    /// <summary>
    /// Builds name:value pairs such as "unlockTable:A, FTUE_Allow_Skip:True, " with a trailing ", "
    /// after the last pair. Reading it goes through the getters, so it can assign buckets for tests
    /// not joined yet.
    /// </summary>
    public static string TestReport {
        get {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("{0}:{1}, ", "unlockTable", GetUnlockTableIdentifier());

            builder.AppendFormat("{0}:{1}, ", "FTUE_Allow_Skip", FTUEAllowSkipButton());

            builder.AppendFormat("{0}:{1}, ", "FTUE_AlternateCharacter", FTUEUseAlternateCharacter());

            builder.AppendFormat("{0}:{1}, ", "FTUE_BUYIN_ID", FTUEBuyinId());

            builder.AppendFormat("{0}:{1}, ", "FTUE_PlayerImageSet", FTUEPlayerImageSet());

		    builder.AppendFormat ("{0}:{1}, ", "configVariant", configVariant ());

            return builder.ToString();
        }
    }

    // --------------------------------------------------------------------------
    // TESTS CODE
    //
    // --------------------------------------------------------------------------
    public static ABTest[] tests {
        get {
            if (PlayFabManager.TitleData == null) {
                Debug.LogError("Attempted to get tests before playfab data was loaded");
                return null;
            }
            return PlayFabManager.TitleData.abTests;
        }
    }

    static int BucketForTest(ABTest test) {
        int bucketIndex = -1;

        Dictionary<string, JoinedABTests> testData = PlayFabManager.JoinedABTests;

        // A PlayFab record with bucket >= 0 wins. If that record lacks a cohort or value, the join
        // is recorded again from the test definition. A complete record skips both later checks
        // and is returned as is.
        if (testData.ContainsKey (test.name)) {
            bucketIndex = testData [test.name].bucket;

            if (bucketIndex >= 0) {
                if (string.IsNullOrEmpty (testData [test.name].cohort) ||
                    string.IsNullOrEmpty (testData [test.name].value)) {
                    string cohortName = test.NameForBucket (bucketIndex);
                    object value = test.ValueForBucket (bucketIndex);
                    SetTestBucket (test.name, bucketIndex, cohortName, value);
                    return bucketIndex;
                }
            }
        }

        // With no PlayFab record, the locally saved bucket is used and reported through
        // SetTestBucket on each call. A PlayFab bucket below -1 skips this step and goes straight
        // to the random draw.
        if (bucketIndex == -1) {
            bucketIndex = LocalUserSettings.GetTestBucket (test.name);
            if (bucketIndex != -1 ) {
                string cohortName = test.NameForBucket (bucketIndex);
                object value = test.ValueForBucket (bucketIndex);
                SetTestBucket (test.name, bucketIndex, cohortName, value);
            }
        }

        if (bucketIndex < 0) {
            if (!test.newUsersOnly || (test.newUsersOnly && SessionManager.IsFirstSession)) {
                // Random.Range with int bounds excludes the upper bound, so with 3 buckets the
                // draw is 0, 1 or 2. Only this fresh assignment logs an analytics test start.
                bucketIndex = UnityEngine.Random.Range (0, test.NumberOfBuckets);
                string cohortName = test.NameForBucket (bucketIndex);
                object value = test.ValueForBucket (bucketIndex);
                AnalyticsManager.Log_ABTestStart (test.name, cohortName);
                SetTestBucket (test.name, bucketIndex, cohortName, value);
            }
        }

        return bucketIndex;
    }

    static void SetTestBucket(string name, int bucketIndex, string cohort, object value) {
        LocalUserSettings.SetTestBucket (name, bucketIndex);
        PlayFabManager.LogEvent ("PlayerJoinedABTest", new Dictionary<string, object> {
            {"Name", name },
            {"Bucket", bucketIndex },
            {"Cohort", cohort },
            {"Value", value },
        });
    }

    /// <summary>
    /// Linear search by exact name. The miss is logged only when the list exists.
    /// </summary>
    static ABTest TestNamed(string name) {
        ABTest[] tests = ABTestManager.tests;
        if (tests == null) {
            return null;
        }

        foreach (ABTest test in tests) {
            if (test.name == name) {
                return test;
            }
        }

        Debug.LogFormat("Did not find test {0}", name);

        return null;
    }

    static object GetTestValue(string testName) {
        ABTest test = TestNamed(testName);

        if (test != null) {
            return test.ValueForBucket(BucketForTest(test));
        }

        return null;
    }
}
