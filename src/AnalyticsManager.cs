/*
 * Sends game analytics to Facebook app events and PlayFab, and in one case to AppsFlyer. Static
 * helpers build key/value parameter dictionaries and wrap each send in SafeInvoke, so a logging
 * exception is written to the Unity console instead of reaching gameplay code. Most Facebook
 * events go through LogFacebookEvent, which drops them when IsDisabled is true. PlayFab events are
 * sent either through the private LogEvent overload or directly. Static fields link calls over
 * time: Health_LaunchFailure and Log_Launch_Background fill the launch counters until
 * Log_Launch_Info reports them once, and lastEventSentTime is the shared baseline that the FTUE
 * and daily-goal timers measure from and reset.
 */
using System.Collections.Generic;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Zalnorel.Backgammon;
using Object = UnityEngine.Object;

/// <summary>
/// Apart from Awake every member is static, so the logging methods are called on the class rather
/// than on this component.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Flags lets callers combine targets, e.g. FB | PF is 3; the private LogEvent tests each bit
    /// on its own, so each set bit sends the event to that service once.
    /// </summary>
    [System.Flags]
    public enum Service
    {
        FB = 1,
        PF = 2
    };

    /// <summary>
    /// Health_LaunchFailure sends the member name from ToString as the ErrorType parameter, so
    /// renaming a member changes the value recorded in reports.
    /// </summary>
    public enum LaunchErrorType
    {
        ErrorDownloadingFiles,
        CannotConnectPlayFab,
        CannotConnectFacebook,
        PlayFabSignin,
        PlayFabSigninWithFacebook,
        FacebookSigninError,
        FacebookLoginUI,
        PlayerBanned,
        UpdateRequired,
        TitleNewsFailed,
        TitleNewsBlocked,
        ProgressionManagerLoad,
        LeagueManagerLoad
    }

    // Key values for prize reward types
    public enum PrizeRewards
    {
        XP,
        Currency,
        PowerUp
    }

    /// <summary>
    /// Baseline in Time.time seconds shared by GetTimeFromStartup, GetTimeSinceLastEvent and
    /// RegisterLastTimeEventSent; any of them resets it, so FTUE and daily-goal events all measure
    /// from whichever of those ran last.
    /// </summary>
    private static float lastEventSentTime = 0;

    /// <summary>
    /// Set by the first Log_Launch_Info call; after that Log_Launch_Info returns at once and
    /// Log_Launch_Background stops counting.
    /// </summary>
    private static bool hasLoggedLaunch;
    /// <summary>
    /// Only ever incremented, by Health_LaunchFailure, and read into the launch success and launch
    /// time events.
    /// </summary>
    private static int launchErrorCount;
    /// <summary>
    /// Counted by Log_Launch_Background only while the launch has not been logged yet.
    /// </summary>
    private static int launchBackgroundCount;
    
    void Awake()
    {
        // Keeps this GameObject through scene loads; Unity honours this only for root GameObjects.
        DontDestroyOnLoad(gameObject);
    }

    public static bool IsDisabled
    {
        // Returns true only when the local analytics setting is off and the debug flag is on; with
        // the setting off in a non-debug run analytics stays enabled. The warning is written on
        // every check that finds analytics disabled.
        get
        {
            if (LocalUserSettings.isAnalyticsLoggingEnabled)
            {
                return false;
            }
            if (DebugManager.IsDebug)
            {
                Debug.LogWarning("Analytics is disabled in debug");
            }
            return DebugManager.IsDebug;
        }
    }

    private static void LogEvent(Service services, string eventName, Dictionary<string, object> parameters = null)
    {
        // Both bits set sends to Facebook with a value of 1 and then to PlayFab; the IsDisabled
        // check happens only inside LogFacebookEvent, not on the PlayFab path.
        if ((services & Service.FB) == Service.FB)
        {
            LogFacebookEvent(eventName, 1, parameters);
        }
        if ((services & Service.PF) == Service.PF)
        {
            PlayFabManager.LogEvent(eventName, parameters);
        }
    }

    /// <summary>
    /// Pairs alternating key and value arguments, e.g. ("Result", "ok", "Time", 2.5f) gives
    /// {Result: ok, Time: 2.5}, and no arguments give an empty dictionary. An odd count logs an
    /// error and returns null, which callers pass on as the parameters. A non-string key fails the
    /// cast and a repeated key makes Dictionary.Add throw; inside SafeInvoke either becomes a
    /// logged exception and the event is not sent.
    /// </summary>
    public static Dictionary<string, object> Parameters( params object[] args )
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        if(args.Length % 2 != 0)
        {
            Debug.LogError("AnalyticsManager Error: Parameters requires an even number of arguments!");
            return null;
        }
        
        // With an even count the bound Length - 1 still reaches the last pair, because i only
        // takes even values; e.g. 4 arguments visit i = 0 and i = 2.
        for(int i = 0; i < args.Length - 1; i+=2)
        {
            dictionary.Add((string)args[i], args[i+1]);
        }

        return dictionary;
    }

    /// <summary>
    /// Same pairing as Parameters but for string-only maps, which is the type
    /// LogCompletedRegistration passes to AppsFlyerManager.TrackRichEvent; an odd count likewise
    /// logs and returns null.
    /// </summary>
    public static Dictionary<string, string> StringParameters(params string[] args)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        if(args.Length % 2 != 0)
        {
            Debug.LogError("AnalyticsManager Error: Parameters requires an even number of arguments!");
            return null;
        }

        for(int i = 0; i < args.Length - 1; i += 2)
        {
            dictionary.Add(args[i], args[i+1]);
        }

        return dictionary;
    }

    /// <summary>
    /// Writes "name: value" to the Unity console only; nothing is sent to Facebook or PlayFab.
    /// </summary>
    public static void LogError(string name, string value)
    {
        Debug.LogErrorFormat("{0}: {1}", name, value);
    }

    /// <summary>
    /// Entry for events that go to both services; it catches nothing itself, so callers in this
    /// class wrap it in SafeInvoke.
    /// </summary>
    public static void LogEvent( string eventName, Dictionary<string, object> parameters = null )
    {
        LogEvent(Service.FB | Service.PF, eventName, parameters);
    }

    public static void LogFacebookEvent(string eventName, float? value = null, Dictionary<string, object> parameters = null)
    {
        // Gate for every Facebook app event routed through this method; FB.LogPurchase in
        // LogPurchase and the FacebookManager call in Log_Offer_Purchased take their own paths.
        if (IsDisabled) return;

        FacebookManager.LogAppEvent(eventName, value, parameters);
    }

    /// <summary>
    /// Any exception from the delegate is caught and passed to Debug.LogException, so it never
    /// propagates to the caller; work done before the throw, such as a counter increment, is kept.
    /// </summary>
    private static void SafeInvoke(System.Action method)
    {
        try
        {
            method();
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /** Logs a Facebook event when there was an issue connecting to Facebook */
    public static void Health_FB_Login_Attempt(string result)
    {
        // Each of these four login health helpers sends one Result parameter to Facebook only,
        // with a value of 1.
        SafeInvoke(() => { LogFacebookEvent("Health_FB_Login_Attempt", 1, Parameters("Result", result)); });
    }

    /** Logs a Facebook event when there was an issue connecting to PlayFab */
    public static void Health_PF_Login_Attempt(string result)
    {
        SafeInvoke(() => { LogFacebookEvent("Health_PF_Login_Attempt", 1, Parameters("Result", result)); });
    }

    /** Logs a Facebook event when the dialog for retrying a Facebook connection is shown */
    public static void Health_FB_Login_InvalidTokenDialog(string result)
    {
        SafeInvoke(() => { LogFacebookEvent("Health_FB_Login_InvalidTokenDialog", 1, Parameters("Result", result)); });
    }

    /** Logs a Facebook event when the player tries to login again */
    public static void Health_FB_Login_InvalidTokenDialog_Retry(string result)
    {
        SafeInvoke(() => { LogFacebookEvent("Health_FB_Login_InvalidTokenDialog_Retry", 1, Parameters("Result", result)); });
    }

    public static void LogHealthEvent(string eventName, params object[] parameters)
    {
        // Prefixes the name with "Health_" and pairs the remaining arguments, e.g.
        // LogHealthEvent("Store", "Result", "ok") sends Health_Store with {Result: ok}; an odd
        // number of parameters logs the Parameters error and sends the event with null parameters.
        SafeInvoke(() => { LogFacebookEvent("Health_" + eventName, 1, Parameters(parameters)); });
    }

    public static void Health_LaunchFailure( LaunchErrorType type, string code = null )
    {
        SafeInvoke(() => {
            // Incremented before the event is built, so the count rises even when IsDisabled
            // suppresses the send or the send throws.
            ++launchErrorCount;
            var dictionary = Parameters("ErrorType", type.ToString());
            // ErrorCode is added only when a code is given; a null code leaves just ErrorType.
            // This event is sent with a null value rather than 1.
            if (code != null)
            {
                dictionary["ErrorCode"] = code;
            }
            LogFacebookEvent("Launch_Error", null, dictionary);
        });
    }

    // Logs on the first Facebook connection what the player's language was
    public static void Log_System_UserLanguage( SystemLanguage language )
    {
        SafeInvoke(() => {
            // Sends the enum member name, e.g. English, as Result, to Facebook only.
            var dict = Parameters("Result", language.ToString());
            LogFacebookEvent("System_UserLanguage", null, dict);
        });
    }
    
    // Logs on the Facebook connection when the player's language has changed since we last logged it
    public static void Log_System_UserLanguageChanged( SystemLanguage oldLanguage, SystemLanguage newLanguage )
    {
        SafeInvoke(() => {
            // Both languages go as enum names under Old and New in a single event.
            var dict = Parameters("Old", oldLanguage.ToString(), "New", newLanguage.ToString());
            LogFacebookEvent("System_UserLanguageChanged", null, dict);
        });
    }

    public static void Log_Launch_Background()
    {
        // Background trips are counted only until the launch has been reported; after
        // Log_Launch_Info has run, further calls do nothing.
        if (hasLoggedLaunch) return;
        ++launchBackgroundCount;
    }

    public static void Log_Launch_Info()
    {
        if (hasLoggedLaunch) return;
        // Set before any event is sent, so a second call returns early even if these sends throw
        // inside SafeInvoke.
        hasLoggedLaunch = true;

        SafeInvoke(() => {
            string name = "Log_BinaryLoad_Time";
            // Gap between the real-time clock and the frame clock, rounded to tenths, e.g. 8.46 -
            // 5.2 = 3.26 gives RoundToInt(32.6) = 33 and so 3.3. This event is sent even during
            // the FTUE.
            float time = Time.realtimeSinceStartup - Time.unscaledTime;
            float roundedTime = Mathf.RoundToInt(time * 10) / 10f;
            Dictionary<string, object> dict = Parameters( "Time", roundedTime );
            LogFacebookEvent(name, null, dict);
        });
        
        // During the FTUE the launch success and launch time events are skipped; only the
        // load-time event above is sent.
        if (LocalUserSettings.isRunningFTUE) return;

        SafeInvoke(() => {
            string name = "Log_Launch_Success";
            // Reports the errors and background trips counted so far; both are zero on a clean
            // launch.
            Dictionary<string, object> dict = Parameters( "ErrorCount", launchErrorCount, "BackgroundCount", launchBackgroundCount );
            LogFacebookEvent(name, null, dict);
        });
        
        // The launch time is sent only for a launch with no errors and no background trips, so its
        // ErrorCount is always 0. The time is Time.unscaledTime rounded to tenths only, e.g. 14.27
        // becomes 14.3.
        if (launchErrorCount == 0 && launchBackgroundCount == 0)
        {
            SafeInvoke(() => {
                string name = "Log_Launch_Time";
                float time = Time.unscaledTime;
                float roundedTime = Mathf.RoundToInt(time * 10) / 10f;
                Dictionary<string, object> dict = Parameters( "Time", roundedTime, "ErrorCount", launchErrorCount );
                LogFacebookEvent(name, null, dict);
            });
        }
    }

    public static void Log_LaunchPerformanceEvent( string eventName, int retryCount )
    {
        SafeInvoke(() =>
        {
            string result = "success";
            // Zero or a negative count gives "success"; e.g. 2 gives "Retry2".
            if( retryCount > 0 )
            {
                result = "Retry" + retryCount;
            }
            // "N1" formats under the current culture, so the time is sent as a string with one
            // decimal and group separators, e.g. 1234.56 becomes "1,234.6" under an English
            // culture.
            string time = Time.realtimeSinceStartup.ToString( "N1" );
            LogFacebookEvent( eventName, null, Parameters( "Result", result, "Time", time ) );
        } );
    }

    public static void Log_FTUE_ShowLaunchScreen( string result )
    {
        // Only this method and Log_FTUE_DismissLaunchScreen check isRunningFTUE; the other FTUE
        // methods send whenever they are called.
        if (!LocalUserSettings.isRunningFTUE) return;

        SafeInvoke(() => {
            string name = "FTUE_ShowLaunchScreen";
            Dictionary<string, object> dict = Parameters( "Result", result );
            // FTUE events call LogFacebookEvent and PlayFabManager.LogEvent directly, which
            // matches LogEvent with FB | PF and a value of 1; only the Facebook half is gated by
            // IsDisabled.
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_DismissLaunchScreen()
    {
        if (!LocalUserSettings.isRunningFTUE) return;

        SafeInvoke(() => {
            string name = "FTUE_DismissLaunchScreen";
            LogFacebookEvent(name);
            PlayFabManager.LogEvent(name, null);
        });
    }

    public static void Log_FTUE_ShowGameScreen()
    {
        SafeInvoke(() => {
            string name = "FTUE_ShowGameScreen";
            // Time since game start, which also resets the shared baseline, so this event starts
            // the chain of FTUE Time values measured after it.
            float time = GetTimeFromStartup();
            Dictionary<string, object> dict = Parameters( "Time", time );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_ExplainObjective()
    {
        SafeInvoke(() => {
            string name = "FTUE_ExplainObjective";
            // Sends no time and leaves the baseline alone, so Log_FTUE_DismissExplainObjective
            // still measures from the last timing call before it, such as the game screen event.
            LogFacebookEvent(name);
            PlayFabManager.LogEvent(name, null);
        });
    }

    public static void Log_FTUE_DismissExplainObjective()
    {
        SafeInvoke(() => {
            string name = "FTUE_DismissExplainObjective";
            // Seconds since the previous timing call, rounded to the nearest half second; the call
            // also moves the baseline to now.
            float time = GetTimeSinceLastEvent();
            Dictionary<string, object> dict = Parameters( "Time", time );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_MovedChecker1()
    {
        SafeInvoke(() => {
            string name = "FTUE_MovedChecker1";
            float time = GetTimeSinceLastEvent();
            Dictionary<string, object> dict = Parameters( "Time", time );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_MovedChecker2()
    {
        SafeInvoke(() => {
            string name = "FTUE_MovedChecker2";
            float time = GetTimeSinceLastEvent();
            Dictionary<string, object> dict = Parameters( "Time", time );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_EndTurn1()
    {
        SafeInvoke(() => {
            string name = "FTUE_EndTurn1";
            float time = GetTimeSinceLastEvent();
            Dictionary<string, object> dict = Parameters( "Time", time );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_EndTurn(int turn)
    {
        SafeInvoke(() => {
            // The name is built from the turn, e.g. 3 gives FTUE_EndTurn3; a turn of 2, 5 or 10
            // gives the same name as Log_FTUE_EndTurn2, 5 or 10 but with Time instead of
            // PipMargin.
            string name = "FTUE_EndTurn" + turn;
            float time = GetTimeSinceLastEvent();
            Dictionary<string, object> dict = Parameters( "Time", time );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_ExplainCapture()
    {
        SafeInvoke(() => {
            string name = "FTUE_ExplainCapture";
            // Untimed, so Log_FTUE_DismissExplainCapture measures from the last timing call before
            // this event, not from this event.
            LogFacebookEvent(name);
            PlayFabManager.LogEvent(name, null);
        });
    }

    public static void Log_FTUE_DismissExplainCapture()
    {
        SafeInvoke(() => {
            string name = "FTUE_DismissExplainCapture";
            float time = GetTimeSinceLastEvent();
            Dictionary<string, object> dict = Parameters( "Time", time );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_PlayerCheckerCaptured()
    {
        SafeInvoke(() => {
            string name = "FTUE_PlayerCheckerCaptured";
            LogFacebookEvent(name);
            PlayFabManager.LogEvent(name, null);
        });
    }

    public static void Log_FTUE_RollPostCapture()
    {
        SafeInvoke(() => {
            string name = "FTUE_RollPostCapture";
            float time = GetTimeSinceLastEvent();
            Dictionary<string, object> dict = Parameters( "Time", time );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_SelectCheckerPostCapture()
    {
        SafeInvoke(() => {
            string name = "FTUE_SelectCheckerPostCapture";
            float time = GetTimeSinceLastEvent();
            Dictionary<string, object> dict = Parameters( "Time", time );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_CheckerRecovered()
    {
        SafeInvoke(() => {
            string name = "FTUE_CheckerRecovered";
            float time = GetTimeSinceLastEvent();
            Dictionary<string, object> dict = Parameters( "Time", time );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_EndTurn2(int pipMargin)
    {
        SafeInvoke(() => {
            string name = "FTUE_EndTurn2";
            // PipMargin events leave the baseline untouched, so the next timed step still measures
            // from the last timing call before this one.
            Dictionary<string, object> dict = Parameters( "PipMargin", pipMargin );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_EndTurn5(int pipMargin)
    {
        SafeInvoke(() => {
            string name = "FTUE_EndTurn5";
            Dictionary<string, object> dict = Parameters( "PipMargin", pipMargin );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_EndTurn10(int pipMargin)
    {
        SafeInvoke(() => {
            string name = "FTUE_EndTurn10";
            Dictionary<string, object> dict = Parameters( "PipMargin", pipMargin );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_ExplainBearingOff(int pipMargin)
    {
        SafeInvoke(() => {
            string name = "FTUE_ExplainBearingOff";
            // Resets the baseline without sending a time, so Log_FTUE_DismissExplainBearingOff
            // reports the seconds since this event.
            RegisterLastTimeEventSent();
            Dictionary<string, object> dict = Parameters( "PipMargin", pipMargin );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_DismissExplainBearingOff()
    {
        SafeInvoke(() => {
            string name = "FTUE_DismissExplainBearingOff";
            float time = GetTimeSinceLastEvent();
            Dictionary<string, object> dict = Parameters( "Time", time );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_FirstInGoalPile(int pipMargin)
    {
        SafeInvoke(() => {
            string name = "FTUE_FirstInGoalPile";
            Dictionary<string, object> dict = Parameters( "PipMargin", pipMargin );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_GameOverStart(string result, int pipMargin)
    {
        SafeInvoke(() => {
            string name = "FTUE_GameOverStart";
            Dictionary<string, object> dict = Parameters( "Result", result, "PipMargin", pipMargin );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_GameOverComplete()
    {
        SafeInvoke(() => {
            string name = "FTUE_GameOverComplete";
            LogFacebookEvent(name);
            PlayFabManager.LogEvent(name, null);
        });
    }

    public static void Log_FTUE_StartGame2(string sessionNumber)
    {
        SafeInvoke(() => {
            string name = "FTUE_StartGame2";
            Dictionary<string, object> dict = Parameters( "SessionNumber", sessionNumber );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_SkipTutorial(string location)
    {
        SafeInvoke(() => {
            string name = "FTUE_SkipTutorial";
            Dictionary<string, object> dict = Parameters( "Location", location );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_FTUE_ExplainBearOffException()
    {
        SafeInvoke(() => {
            string name = "FTUE_ExplainBearOffException";
            // Same baseline reset, so Log_FTUE_BearOffExceptionMove times the move from this
            // event.
            RegisterLastTimeEventSent();
            LogFacebookEvent(name);
            PlayFabManager.LogEvent(name, null);
        });
    }

    public static void Log_FTUE_BearOffExceptionMove()
    {
        SafeInvoke(() => {
            string name = "FTUE_BearOffExceptionMove";
            float time = GetTimeSinceLastEvent();
            Dictionary<string, object> dict = Parameters( "Time", time );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    /// <summary>
    /// Time.time is scaled game time since start, so it stops advancing while timeScale is 0.
    /// Rounds to tenths and then to the nearest half, e.g. 12.37 gives RoundToInt(123.7) = 124, so
    /// 12.4, then RoundToInt(24.8) = 25, so 12.5. The baseline is set to the unrounded time.
    /// </summary>
    static float GetTimeFromStartup()
    {
        float time = Time.time;
        lastEventSentTime = time;
        float roundedTime = Mathf.RoundToInt(time * 10) / 10f;
        return Mathf.RoundToInt(roundedTime * 2) / 2f;
    }

    /// <summary>
    /// Measures from lastEventSentTime and moves it to now, e.g. baseline 10.0 and now 13.23 give
    /// 3.23, then 3.2, then RoundToInt(6.4) = 6, so 3.0. Before any timing call the baseline is 0,
    /// so the first gap equals the time since start.
    /// </summary>
    static float GetTimeSinceLastEvent()
    {
        float time = Time.time;
        float elapsedTime = time - lastEventSentTime;
        lastEventSentTime = time;
        float roundedTime = Mathf.RoundToInt(elapsedTime * 10) / 10f;
        return Mathf.RoundToInt(roundedTime * 2) / 2f;
    }

    static void RegisterLastTimeEventSent()
    {
        lastEventSentTime = Time.time;
    }

    public static void Log_ABTestStart(string testName, string cohort)
    {
        SafeInvoke(() => {
            // The test name becomes part of the event name, e.g. Colors gives AB_Test_Colors; the
            // event goes to both services with the cohort and whether this is the first session.
            string name = "AB_Test_" + testName;
            Dictionary<string, object> dict = Parameters(
                "cohort", cohort,
                "IsNew", SessionManager.IsFirstSession ? "NewPlayer" : "ReturnPlayer");
            LogEvent(name, dict);
        });
    }

    public static void LogCompletedRegistration(string source, bool success)
    {
        SafeInvoke(() => {
            Dictionary<string, object> dict = Parameters(
                "fb_registration_method", "Facebook",
                "fb_success", success ? 1 : 0,
                "source", source );
            // Facebook gets fb_success as 1 or 0 with the fixed method Facebook, and AppsFlyer
            // gets a string-only map; both sends share one SafeInvoke, so a Facebook exception
            // skips the AppsFlyer call.
            LogFacebookEvent("fb_mobile_complete_registration", null, dict);

            AppsFlyerManager.TrackRichEvent("af_complete_registration",
                StringParameters("af_registration_method", "fb_mobile_complete_registration"));
        });
    }

    public static void Log_CurrencyDrip_Collection( string location )
    {
        SafeInvoke(() => {
            string name = "CurrencyDrip_Collected";
            Dictionary<string, object> dict = Parameters( "Location", location );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    // CurrencyDrip CVA closed events
    public static void Log_CurrencyDripCVA_Collection( string location, bool success )
    {
        string timeOfView = null;
        // A differing session count gives FutureSession, a matching session with a differing
        // main-menu session count gives SameSession, and matching both gives BeforeLeavingMM; the
        // initial null is always replaced. This runs outside SafeInvoke.
        if (LocalUserSettings.LastCVACollectionSession != SessionManager.SessionCount)
        {
            timeOfView = "FutureSession";
        }
        else if (LocalUserSettings.LastCVACollectionMMSession != LocalUserSettings.MainMenuSessionCount)
        {
            timeOfView = "SameSession";
        }
        else
        {
            timeOfView = "BeforeLeavingMM";
        }

        SafeInvoke(() => {
            string name = "CurrencyDrip_CVA";
            Dictionary<string, object> dict = Parameters(
                "Location", location,
                "Result", success ? "Success" : "Fail",
                "TimeOfView", timeOfView);
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

	// Did the player select Yes/No when prompted to review the app?
	public static void Log_ReviewResult( string result )
	{
		SafeInvoke(() => {
            string name = "LifeCycle_ReviewMe";
			// Level and games played are read when the lambda runs, which is during this call.
			Dictionary<string, object> dict = Parameters( "Level", ProgressionManager.Level, "GamesPlayed", StatisticsManager.GamesPlayed, "Result", result );
            LogFacebookEvent(name, null, dict);
            PlayFabManager.LogEvent(name, dict);
		});
	}

    public static void LogNav_Store( string trigger )
    {
        SafeInvoke(() => {
            LogEvent( "Nav_Store", Parameters( "Trigger", trigger ) );
        });
    }

    public static void LogPurchase(StoreProduct sp, string source, string trigger)
    {
        // This check covers every purchase event below, including the PlayFab events from
        // LogPurchaseCompleted, because FB.LogPurchase is called directly rather than through
        // LogFacebookEvent.
        if (IsDisabled) return;

        // Built outside SafeInvoke; storeId is sent as both PurchaseName and SKU.
        var parameters = Parameters(
            "PurchaseName", sp.storeId,
            "Location", source,
            "Trigger", trigger,
            "SKU", sp.storeId);
        SafeInvoke(() => {
            float price = sp.price;
            // The price goes to the Facebook SDK purchase event as a float with the product's
            // currency code.
            FB.LogPurchase(price, sp.currencyCode, parameters);
        });

        // Runs even if the Facebook purchase call threw, since the SafeInvoke above catches that
        // exception.
        LogPurchaseCompleted( sp );
    }

    public static void Log_PurchaseFailed( string error )
    {
        SafeInvoke(() => {
            string name = "PurchaseFailed";
            Dictionary<string, object> dict = Parameters( "Error", error );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    static void Log_Purchases_FirstIAP_SKU( string sku )
    {
        SafeInvoke(() => {
            string name = "Purchases_FirstIAP_SKU";
            Dictionary<string, object> dict = Parameters( "SKU", sku );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }

    static void Log_Purchases_FirstIAP_Level()
    {
        SafeInvoke(() => {
            string name = "Purchases_FirstIAP_Level";
            // Player level read at the moment of the first purchase.
            Dictionary<string, object> dict = Parameters( "Level", User.Instance.GetPlayerLevel() );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }
    
    static void LogPurchaseCompleted(StoreProduct product)
    {
        SafeInvoke(() => {
            string name = "Purchases";
            // This event uses productId, while LogPurchase sends storeId.
            Dictionary<string, object> dict = Parameters( "SKU", product.productId );
            LogFacebookEvent( name, 1, dict );
            PlayFabManager.LogEvent( name, dict );

            // The first-IAP events are sent while the PlayFab flag is false, then the flag is set;
            // the nested calls have their own SafeInvoke, so an exception in them does not stop
            // SetFlag.
            if( PlayFabManager.GetFlag( "hasLoggedFirstPurchase" ) == false )
            {
                Log_Purchases_FirstIAP_SKU( product.productId );
                Log_Purchases_FirstIAP_Level();
                PlayFabManager.SetFlag( "hasLoggedFirstPurchase", true );
            }
        });
    }

    //this function should be only be logged once the purchase has completed.
    public static void Log_Offer_Purchased( ItemInstance offerItem, OfferCustomData customData, string trigger )
    {
        SafeInvoke(() => {
            string name = "Offer_Purchased";

            //cache off the currency balance here, rounded down to the nearest 10000
            int SCBalance = (int)(CurrencyManager.GetBalance( "SC" ) / 10000 * 10000);
            string GrantTriggerID = null;
            if( offerItem.CustomData != null )
            {
                // TryGetValue leaves the out value null when the key is missing, so a missing key
                // and missing CustomData both end up as Other.
                offerItem.CustomData.TryGetValue( "grantTriggerId", out GrantTriggerID );
            }
            if( GrantTriggerID == null )
            {
                GrantTriggerID = "Other";
            }

            Dictionary<string, object> dict = Parameters( "OfferID", offerItem.ItemId, "IapID", customData.purchaseItem,
                "GrantTriggerID", GrantTriggerID, "Trigger", trigger, "ChipBalance", SCBalance );
            // Sent through FacebookManager.LogAppEvent directly, so IsDisabled is not checked for
            // this event.
            FacebookManager.LogAppEvent( name, null, dict );

            //Log to PlayFab Analytics so we can see our funnel in the Governor
            PlayFabManager.LogEvent(name, dict);
        });
    }

    public static void Log_SurveyResult( string result )
    {
		SafeInvoke(() => {
            string name = "LifeCycle_SurveyRequested";
            Dictionary<string, object> dict = Parameters( "Result", result );
            // Facebook only; no PlayFab event is sent.
            LogFacebookEvent(name, null, dict);
		});
    }

    //
    // Power-Ups
    //

    public static void Log_PowerUp_Used( string powerUpType )
    {
        SafeInvoke(() => {
            LogEvent( "PowerUp_Used", Parameters( "Type", powerUpType ) );
        });
    }

    public static void Log_PowerUp_Purchased( string sku )
    {
        SafeInvoke(() => {
            LogEvent( "PowerUp_Purchased", Parameters( "SKU", sku ) );
        });
    }

    //
    // DailyGoal
    //

    public static void Log_DailyGoal_Started( string _goalID )
    {
        // name of the goal started (ex:Location4to6Captures)
        SafeInvoke(() => {
            // GetTimeFromStartup also resets the shared baseline used by the FTUE timers.
            LogEvent( "DailyGoal_Started", Parameters( "GoalID", _goalID, "Time", GetTimeFromStartup() ) );
        });
    }

    public static void Log_DailyGoal_Completed( string _goalID )
    {
        // name of the goal completed (ex:Location4to6Captures)
        SafeInvoke(() => {
            LogEvent("DailyGoal_Completed", Parameters("GoalID", _goalID));
        });
    }

    public static void Log_DailyGoal_PrizeCollected()
    {
        // the player collected the prize 
        SafeInvoke(() => {
            // Same time call as Log_DailyGoal_Started, so collecting the prize also moves the
            // shared baseline.
            LogEvent( "DailyGoal_PrizeCollected", Parameters( "Time", GetTimeFromStartup() ) );
        });
    }

    public static void Log_DailyGoal_PrizeBoxOpened()
    {
        // the player received a DailyGoal heartbox
        SafeInvoke(() => {
            LogEvent( "DailyGoal_PrizeBoxOpened", null );
        });
    }

    // LocationGoal
    public static void Log_LocationMastery_Achieved( string goalId, int gameCount )
    {
        SafeInvoke(() => {
            LogEvent( "LocationMastery_Achieved", Parameters( "GoalID", goalId, "Games", gameCount ) );
        });
    }

    // Game
    public static void Log_Game_GameCreated( string _locationName, int AIID )
    {
        // location name of the game started at (aka location)
        // AI ID of number of AI
        SafeInvoke(() => {
            LogEvent( "Game_GameCreated", Parameters( "Location", _locationName, "AI_ID", AIID ) );
        });
    }

    public static void Log_DailyGoal_NumberCompleted( int _NumberCompleted )
    {
        // Number of times a player has completed a DailyGoal
        SafeInvoke(() => {
            LogEvent( "DailyGoal_NumberCompleted", Parameters( "NumberCompleted", _NumberCompleted ) );
        });
    }

    public static void Log_GameOver(string result, string location, string aiID, int netPip, float totalMatchTime)
    {
        SafeInvoke(() => {
            // TotalMatchTime is sent as given, without the rounding the FTUE times get.
            LogEvent("Game_GameOver", Parameters("Result", result, "Location", location, "AIID", aiID, "NetPip", netPip, "TotalMatchTime", totalMatchTime));
        });
    }

    // capture and loss counts logging: PS-407
    public static void Log_GameStats(int checkersCaptured, int checkersLost)
    {
        SafeInvoke(() => {
            LogEvent("Game_GameStats", Parameters("CheckersCaptured", checkersCaptured, "CheckersLost", checkersLost));
        });
    }

    // Log when an error occurs during a best move calculation.
    public static void Log_BestMoveError(string error)
    {
        SafeInvoke(() => {
            string name = "BestMoveError";
            Dictionary<string, object> dict = Parameters( "Error", error );
            LogFacebookEvent(name, 1, dict);
            PlayFabManager.LogEvent(name, dict);
        });
    }
    
    public static void Log_RV_Watched( bool _watched, string _rewardType )
    {
        // success or failure of the watch
        // reward type (christmas day 4, etc)
        SafeInvoke(() => {
            // Result is Success or Failure from the bool, sent to both services with the reward
            // type string.
            LogEvent( "RV_Watched", Parameters( "Result", ( _watched ? "Success" : "Failure" ), "Reward", _rewardType ) );
        });
    }

    // LocationGoal
    public static void Log_GD_Location_CheckerHit()
    {
        SafeInvoke(() => {
            LogEvent("GD_Location_CheckerHit", null);
        });
    }

    // LocationGoal
    public static void Log_GD_LocationGoal_Revival()
    {
        SafeInvoke(() => {
            LogEvent( "GD_LocationGoal_Revival", null );
        });
    }

    // LocationGoal
    public static void Log_GD_LocationGoal_Block()
    {
        SafeInvoke(() => {
            LogEvent( "GD_LocationGoal_Block", null );
        });
    }

    // DailyReward Events
    public static void Log_DailyBonus_Started( string id )
    {
        // daily reward id (day 1, day 2, etc)
        SafeInvoke(() => {
            string name = "DailyBonus_Started";
            Dictionary<string, object> dict = Parameters( "ID", id );
            LogEvent(name, dict);

            // After the event is logged, PlayFabManager.DailyBonusStarted is asked to record the
            // start, and its callback only reports a failure to the console.
            PlayFabManager.DailyBonusStarted(DailyBonusStartedCallback);
        });
    }

    static void DailyBonusStartedCallback(PlayFabError error)
    {
        // Only errors are handled; on success nothing more happens.
        if (error != null)
        {
            Debug.LogError("Error setting Daily Bonus Started. Error: " + error.GenerateErrorReport());
        }
    }

    /// <summary>
    /// Holds the id from the latest Log_DailyBonus_Completed call until the PlayFab callback reads
    /// it.
    /// </summary>
    static string lastDRBId;
    public static void Log_DailyBonus_Completed( string id )
    {
        // Stored before the request because the callback receives only the day count and error; if
        // another call arrives before the callback runs, the callback reports the newer id.
        lastDRBId = id;
        PlayFabManager.GetTotalDaysDailyBonusFinished(GetDailyTotalDaysCallback);
    }

    static void GetDailyTotalDaysCallback(int days, PlayFabError error)
    {
        // The completion event is sent only when PlayFab returns the day count without error;
        // otherwise the error report is written and no event is logged.
        if (error == null)
        {
            SafeInvoke(() => {
                string name = "DailyBonus_Completed";
                Dictionary<string, object> dict = Parameters( "ID", lastDRBId, "DaysToComplete", days );
                LogEvent(name, dict);
            });
        }
        else
        {
            Debug.LogError("Error getting Daily Bonus Completed Total Days. Error: " + error.GenerateErrorReport());
        }
    }
}
