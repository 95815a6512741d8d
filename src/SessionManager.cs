/*
 * Keeps one persistent session tracker that marks session starts, compares the launched bundle
 * version with the one saved at the previous launch, and reports play time to PlayFab in chunks.
 * Start records the session, then sets the version flags, then starts a 90-second reporting loop.
 * Pausing, quitting and that loop all report the time since LastRecordedTime. A resume after more
 * than 300 seconds in the background starts a new session. The version properties read through
 * sharedManager, so they need Awake to have run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SessionManager : MonoBehaviour {

    public const string SessionStartedNotification = "sessionStarted";

    public enum VersionDifference {
        Major,
        Minor,
        Build
    }

    static SessionManager sharedManager = null;

    bool isNewVersion;
    bool isNewMinorVersion;
    bool isNewMajorVersion;

    DateTime pauseTime = DateTime.UtcNow;

    static float sessionStartTime;
    /// <summary>
    /// Frame-clock time up to which play time has been reported; each report and each resume moves
    /// it forward.
    /// </summary>
    static float LastRecordedTime;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        sharedManager = this;
    }

	// Use this for initialization
	void Start () {
        RecordSessionStart();
        InitializeVersionInfo();
        StartCoroutine(AutoUpdatePlaytime());
    }

    void InitializeVersionInfo()
    {
        string version = SystemInfoManager.BundleVersion;

        // On a first session (count 0 or 1) no flag is set, but the current version is still saved
        // below.
        if (!IsFirstSession)
        {
            string previousVersion = LocalUserSettings.lastLaunchVersion;

            if (previousVersion == null)
            {
                isNewVersion = true;
                isNewMajorVersion = true;
                isNewMinorVersion = true;
            }
            else if (previousVersion != version)
            {
                isNewVersion = true;

                // Only the first two dot-separated parts are compared: "1.2.3" to "2.0.0" sets the
                // major flag, "1.2.3" to "1.3.0" the minor flag, and "1.2.3" to "1.2.4" only
                // isNewVersion. A missing saved version sets all three.
                string[] previousComponents = previousVersion.Split('.');
                string[] components = version.Split('.');

                if (previousComponents[0] != components[0])
                {
                    isNewMajorVersion = true;
                }
                else if (previousComponents[1] != components[1])
                {
                    isNewMinorVersion = true;
                }
            }
        }

        // Saved after the comparison, so the next launch compares against this one.
        LocalUserSettings.lastLaunchVersion = version;
    }

    public static bool IsFirstSession
    {
        get { return SessionCount <= 1; }
    }

    public static bool IsNewVersion
    {
        get { return sharedManager.isNewVersion; }
    }

    public static bool IsNewMajorVersion
    {
        get { return sharedManager.isNewMajorVersion; }
    }

    public static bool IsNewMinorVersion
    {
        // A major change also counts as a minor one.
        get { return sharedManager.isNewMajorVersion || sharedManager.isNewMinorVersion; }
    }

    public static float SessionDuration
    {
        get { return Time.unscaledTime - sessionStartTime; }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // The pause is measured on the device clock, which runs on while the app is in the
            // background; the frame clocks stop there.
            pauseTime = DateTime.UtcNow;
            RecordPlayTime();
        }
        else {
            // Resetting here leaves the time between the pause report and the resume out of the
            // next report.
            LastRecordedTime = Time.unscaledTime; // Record Resume Time
            
            var timeSincePause = (DateTime.UtcNow - pauseTime).TotalSeconds;

            if (timeSincePause > 300)
            {
                // Treat as new session
                RecordSessionStart();
            }
        }
    }

    void OnApplicationQuit()
    {
        RecordPlayTime();
    }

    void RecordSessionStart()
    {
        sessionStartTime = Time.unscaledTime;
        PlayFabManager.RecordSession(DateTime.UtcNow);
        NotificationManager.PostNotification(SessionStartedNotification);
    }

    void RecordPlayTime()
    {
        // The value is rounded to whole seconds, so under half a second gives 0. That case is
        // skipped without moving LastRecordedTime, and the time carries into the next report.
        if (unrecordedPlayTime > 0) //Play time not recorded this session?
        {
            const string customEvent = "RecordPlayTime";
            var eventData = new Dictionary<string, object> { { "time", unrecordedPlayTime } };

            PlayFabManager.LogEvent(customEvent, eventData);

            LastRecordedTime = Time.unscaledTime;
        }
    }

    public static int unrecordedPlayTime
    {
        get { return Mathf.RoundToInt(Time.unscaledTime - LastRecordedTime); }
    }

    public static int TotalPlayTime
    {
        get { return StatisticsManager.TotalPlayTime + unrecordedPlayTime; }
    }

    IEnumerator AutoUpdatePlaytime()
    {
        while (true)
        {
            yield return new WaitForSeconds(60 * 1.5f);
            RecordPlayTime();
        }
    }

    public static int SessionCount
    {
        get { return PlayFabManager.sessionCount; }
    }
}
