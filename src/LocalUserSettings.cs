/*
 * Persists per-device preferences and flags in Unity PlayerPrefs, each exposed as a static
 * property with a fixed key and a default for when the key is absent. Booleans are stored as the
 * ints 1 and 0 through SetBool and read back by GetBool, and strings come back as null when never
 * set. Key strings differ from property names in several places, and the key string is what is
 * actually stored, so changing a key abandons values already saved on devices.
 */
using UnityEngine;

public static class LocalUserSettings
{
    /// <summary>
    /// Returns null for an absent key rather than PlayerPrefs' own empty-string default, so callers
    /// can tell unset from empty.
    /// </summary>
    private static string GetString(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key);
        }

        return null;
    }

    private static bool GetBool(string key, bool defaultValue = false)
    {
        bool result = defaultValue;

        if (PlayerPrefs.HasKey(key))
        {
            // Any stored int other than 1 reads as false, so a key holding 2 counts as off.
            result = PlayerPrefs.GetInt(key) == 1 ? true : false;
        }

        return result;
    }

    private static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    /// <summary>
    /// Behaves the same as PlayerPrefs.GetInt with a default, and some properties below call that
    /// overload directly with the same effect.
    /// </summary>
    private static int GetInt(string key, int defaultValue = 0)
    {
        int result = defaultValue;

        if (PlayerPrefs.HasKey(key))
        {
            result = PlayerPrefs.GetInt(key);
        }

        return result;
    }

    private static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static bool usedDoubleXPLastGame
    {
        get { return GetBool("usedDoubleXPLastGame", false); }
        // Each setter writes to PlayerPrefs at once, so the getter returns the new value for the
        // rest of the session.
        set { SetBool("usedDoubleXPLastGame", value); }
    }

    public static string lastTimeDailyBonusGranted
    {
        get { return GetString("lastTimeDailyBonusGranted"); }
        // Stored as a raw string whose format is left to callers, and an absent key reads back as
        // null.
        set { PlayerPrefs.SetString("lastTimeDailyBonusGranted", value); }
    }

    public static string lastLaunchVersion
    {
        get { return GetString("lastLaunchVersion"); }
        set { PlayerPrefs.SetString("lastLaunchVersion", value); }
    }

    public static string reconnectInfo
    {
        get { return GetString("reconnectInfo"); }
        set { PlayerPrefs.SetString("reconnectInfo", value); }
    }

    public static bool HasRunFTUE
    {
        get { return GetBool("hasRunFTUE", false); }
        set { SetBool("hasRunFTUE", value); }
    }

    public static bool UsedDouble6
    {
        get { return GetBool("usedDouble6", false); }
        set { SetBool("usedDouble6", value); }
    }

    public static bool UsedWildDice
    {
        get { return GetBool("usedWildDice", false); }
        set { SetBool("usedWildDice", value); }
    }

    public static int dailyGoalNumberCompleted
    {
        get { return PlayerPrefs.GetInt("dailyGoalNumberCompleted", 0); }
        set { PlayerPrefs.SetInt("dailyGoalNumberCompleted", value); }
    }

    public static bool ShouldCheckVersion
    {
        get { return GetBool("shouldCheckVersion", false); }
        set { SetBool("shouldCheckVersion", value); }
    }

    public static bool FailPlayFabLogin
    {
        get { return GetBool("failPlayFabLogin", false); }
        set { SetBool("failPlayFabLogin", value); }
    }

    public static int LastFacebookLoginPromptSession
    {
        // Stored under the key LastFBLoginPromptSession rather than the property name, and reads 0
        // when the key is absent.
        get { return PlayerPrefs.GetInt("LastFBLoginPromptSession", 0); }
        set { PlayerPrefs.SetInt("LastFBLoginPromptSession", value); }
    }

	public static bool FTUEFacebookLoginDisplayed
	{
		get { return GetBool("FTUEFacebookLoginDisplayed", false); }
		set { SetBool("FTUEFacebookLoginDisplayed", value); }
	}

    public static bool HasLoggedIntoFacebook
    {
        get { return GetBool("HasLoggedIntoFacebook", false); }
        set { SetBool("HasLoggedIntoFacebook", value); }
    }

    public static int SFXVolumeLevel
    {
        // Volume defaults to 3 when the key is absent, and no range is enforced here, so any int
        // written is returned as is.
        get { return PlayerPrefs.GetInt("sfxVolumeLevel", 3); }
        set { PlayerPrefs.SetInt("sfxVolumeLevel", value); }
    }

    public static int MusicVolumeLevel
    {
        get { return PlayerPrefs.GetInt("musicVolumeLevel", 3); }
        set { PlayerPrefs.SetInt("musicVolumeLevel", value); }
    }

    public static string OfflineFTUE
    {
        get { return GetString("offlineFTUE"); }
        set { PlayerPrefs.SetString("offlineFTUE", value); }
    }

    public static SystemLanguage PreferredLanguage
    {
        get
        {
            // Unknown is returned both when nothing was saved and when the stored int is not a
            // defined SystemLanguage member, such as -5, which Enum.IsDefined rejects.
            SystemLanguage language = SystemLanguage.Unknown;
            int lang = PlayerPrefs.GetInt("PreferredLanguage", (int)SystemLanguage.Unknown);

            if (System.Enum.IsDefined(typeof(SystemLanguage), lang))
            {
                language = (SystemLanguage)lang;
            }

            return language;
        }
        // Stores the enum's underlying int, so the saved value depends on SystemLanguage keeping
        // the same numbering.
        set { PlayerPrefs.SetInt("PreferredLanguage", (int)value); }
    }

    public static string lastPlayFabTitleId
    {
        get { return GetString("lastPlayFabTitleId"); }
        set { PlayerPrefs.SetString("lastPlayFabTitleId", value); }
    }

	public static bool isRunningFTUE
	{
		get { return GetBool("isRunningFTUE", false); }
		set { SetBool("isRunningFTUE", value); }
	}

	public static bool isAnalyticsLoggingEnabled
	{
		get { return GetBool("isAnalyticsLoggingEnabled", false); }
		set { SetBool("isAnalyticsLoggingEnabled", value); }
	}

	public static int lastCompletedGameRank
	{
		get { return GetInt("lastCompletedGameRank", 0); }
		set { SetInt("lastCompletedGameRank", value); }
	}

	public static int GetTestBucket(string TestName)
	{
		// Keys are namespaced as "abt:" plus the test name, so test "Shop" reads key "abt:Shop",
		// and -1 is returned when no bucket was ever stored.
		return GetInt(string.Format("abt:{0}", TestName), -1);
	}

	public static void SetTestBucket(string TestName, int bucket)
	{
		PlayerPrefs.SetInt(string.Format("abt:{0}", TestName), bucket);
		// Only this setter flushes PlayerPrefs to disk immediately, and every other setter leaves
		// writing to Unity's own saving of PlayerPrefs.
		PlayerPrefs.Save();
	}

    public static bool SimulateiPhoneX
    {
        get { return GetBool("iphoneX", false); }
        set { SetBool("iphoneX", value); }
    }

	public static int MainMenuSessionCount
	{
		get { return GetInt("MainMenuSessionCount", 0); }
		set { SetInt("MainMenuSessionCount", value); }
	}

    public static int LastCVACollectionSession
	{
        get { return GetInt("LastCVACollectionSession", 0); }
        set { SetInt("LastCVACollectionSession", value); }
	}

    public static int LastCVACollectionMMSession
    {
        get { return GetInt("LastCVACollectionMMSession", 0); }
        set { SetInt("LastCVACollectionMMSession", value); }
    }

    public static string LastPurchasedBuyIn
    {
        get { return GetString("LastPurchasedBuyIn"); }
        set { PlayerPrefs.SetString("LastPurchasedBuyIn", value); }
    }

    public static string lastActiveOffer
    {
        get { return GetString("lastActiveOffer"); }
        set { PlayerPrefs.SetString("lastActiveOffer", value); }
    }
    
    public static string knownOffers
    {
        get { return GetString("knownOffers"); }
        set { PlayerPrefs.SetString("knownOffers", value); }
    }

    // master switches for user preferences in settings
    public static bool isSFXEnabled
    {
        // Unlike most flags in this class, these switches default to true, so an unset key means
        // the feature is on.
        get { return GetBool("isSFXEnabled", true); }
        set { SetBool("isSFXEnabled", value); }
    }

    public static bool isMusicEnabled
    {
        get { return GetBool("isMusicEnabled", true); }
        set { SetBool("isMusicEnabled", value); }
    }

    public static bool isLocalNotificationsEnabled
    {
        get { return GetBool("isLocalNotificationsEnabled", true); }
        set { SetBool("isLocalNotificationsEnabled", value); }
    }

    public static bool isPlayerChatEnabled
    {
        get { return GetBool("isPlayerChatEnabled", true); }
        set { SetBool("isPlayerChatEnabled", value); }
    }

    public static bool isVibrationEnabled
    {
        get { return GetBool("isVibrationEnabled", true); }
        set { SetBool("isVibrationEnabled", value); }
    }

    public static bool isQualityHigh
    {
        get { return GetBool("isQualityHigh", true); }
        set { SetBool("isQualityHigh", value); }
    }
}
