/*
 * Captures Unity log messages into a size-capped list of color-tagged strings for the in-game
 * console. Start subscribes only in debug builds. Each message is formatted by type, appended and
 * trimmed, then the change event is raised. Console joins the entries into one string on demand.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LogType = UnityEngine.LogType;

public class DebugListener {

    public static event Action onNewLogEntry;
    #region private variables
    /// <summary>
    /// Running total of the stored entries' lengths, kept equal to the sum over loggedStatements.
    /// </summary>
    private static int characterCount = 0;
    static List<string> loggedStatements;
    static StringBuilder sb = new StringBuilder();
    #endregion
    #region public methods
    public static void Start() {
        if (DebugManager.IsDebug) {
            // The list is only created here, so HandleLog, Clear, Console and LogForcedToDebug
            // require Start to have run with debug enabled.
            loggedStatements = new List<string>();
            
            Application.logMessageReceived += HandleLog;
        }
    }

    public static void Stop() {
        Application.logMessageReceived -= HandleLog;
    }

    static public void LogForcedToDebug(string message) {
        // Routes a message through the same formatting and storage as an Info log, without going
        // through Unity's logger.
        HandleLog(message, string.Empty, LogType.Log);
    }
    #endregion
    #region private methods

    static void HandleLog(string message, string stackTrace, LogType type) {
        string text = null;
        switch (type) {
            // Errors and asserts share the ERROR prefix and include the stack trace. Warnings and
            // plain logs omit it.
            case LogType.Error:
            case LogType.Assert:
                text = string.Format("<color=red>ERROR: {0}\n{1}</color>", message, stackTrace);
                break;
            case LogType.Exception:
                text = string.Format("<color=red>EXCEPTION: {0}\n{1}</color>", message, stackTrace);
                break;
            case LogType.Warning:
                text = string.Format("<color=yellow>WARNING: {0}</color>", message);
                break;
            case LogType.Log:
                text = string.Format("<color=white>INFO: {0}</color>", message);
                break;
            default:
                break;
        }

        loggedStatements.Add(text);
        characterCount += text.Length;

        // The oldest entries are dropped until the total is at most 10000 characters. For example,
        // entries of 4000 and 4000 plus a new 3000 give 11000, so the first is removed, leaving
        // 7000.
        while (characterCount > 10000) {
            characterCount -= loggedStatements[0].Length;
            loggedStatements.RemoveAt(0);
        }

        // The event is raised after trimming, so subscribers reading Console see the capped text.
        if (onNewLogEntry != null)
            onNewLogEntry();
    }

    static public void Clear() {
        // Clearing does not raise onNewLogEntry, so subscribers keep showing the old text until
        // the next entry arrives.
        loggedStatements.Clear();
        characterCount = 0;
    }

    static public string Console {
        get {
            // The shared builder is reset and rebuilt on every read, with one line per entry.
            sb.Length = 0;
            foreach (var entry in loggedStatements) {
                sb.AppendLine(entry);
            }
            return sb.ToString();
        }
    }
    #endregion
}
