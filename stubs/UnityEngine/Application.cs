// Stand-in for UnityEngine.Debug, Application, Screen, SystemInfo, SleepTimeout,
// GUIUtility and the Android bridge (AndroidJavaObject/AndroidJavaClass): plain device answers.
// Debug writes to standard error and raises Application.logMessageReceived.
// Application.persistentDataPath is the BACKGAMMON_DATA environment variable (read on every access;
// default ~/.backgammon), created if missing. The device is an Android phone (RuntimePlatform.Android,
// not the editor).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23,
        Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
        SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
        Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Debug
    {
        /// <summary>
        /// Always false in this stub; Unity reports whether the player is a development build.
        /// </summary>
        public static bool isDebugBuild => false;
        /// <summary>Set false to keep Log/LogWarning off the console (errors still print).</summary>
        public static bool Verbose = Environment.GetEnvironmentVariable("BACKGAMMON_QUIET") == null;

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored here; Unity uses it to link the console entry to that
        /// object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
        {
            Engine.ExceptionCount++;
            var inner = exception?.InnerException;
            string stack = (exception?.StackTrace ?? "") + (inner != null ? "\n---> " + inner : "");
            Write(LogType.Exception, exception?.GetType().Name + ": " + exception?.Message, stack);
        }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }

        static void Write(LogType type, object message, string stack = "")
        {
            string text = message?.ToString() ?? "Null";
            // Only printing depends on Verbose: RaiseLog below still passes every message, printed
            // or not, to logMessageReceived.
            if (Verbose || type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                string tag = type == LogType.Log ? "" : type.ToString().ToUpperInvariant() + ": ";
                Console.Error.WriteLine(tag + text + (type == LogType.Exception && stack.Length > 0 ? "\n" + stack : ""));
            }
            Application.RaiseLog(text, stack, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        static bool s_InLog;

        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            if (s_InLog) return;
            s_InLog = true;
            try { logMessageReceived?.Invoke(condition, stack, type); }
            catch (Exception) { }
            finally { s_InLog = false; }
        }

        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("BACKGAMMON_DATA");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".backgammon");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>The build's StreamingAssets folder (src/StreamingAssets, copied to the output): asset bundles.</summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string temporaryCachePath
        {
            get { var p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; }
        }

        /// <summary>
        /// Fixed at Android whatever the host runs on; Unity reports the actual platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused { get; internal set; } = true;
        /// <summary>
        /// Fixed values here, where Unity reads the player settings and, for the two below, the
        /// device's language and network state.
        /// </summary>
        public static string version => "1.0.0";
        public static string identifier => "com.zalnorel.backgammon";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>URLs the game asked to open (the host may show them).</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        /// <summary>
        /// Records and prints the URL instead of opening it, unlike Unity, which hands it to the
        /// system.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.Error.WriteLine("[OpenURL] " + url);
        }
        /// <summary>
        /// Does not end the process: Engine.Quit sends OnApplicationQuit once and sets
        /// QuitRequested, which Engine.Run and RunUntil check to stop stepping.
        /// </summary>
        public static void Quit() => Engine.Quit();
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here with fixed defaults; in Unity, width and height are read-only and report
        /// the real screen.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class SystemInfo
    {
        public static string operatingSystem => "Android OS 10 / API-29";
        public static string deviceModel => "Stand-in Phone";
        public static string deviceName => "stand-in";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static int systemMemorySize => 4096;
        public static int maxTextureSize => 8192;

        /// <summary>Stable per data folder: kept in a file under persistentDataPath.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                // Unity asks the device; this stub makes a random id once and rereads it from the
                // data folder afterwards.
                if (File.Exists(file)) return File.ReadAllText(file).Trim();
                string id = Guid.NewGuid().ToString("N");
                File.WriteAllText(file, id);
                return id;
            }
        }
    }

    public class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    /// <summary>The Java side of Android plug-ins is absent: the game's own plug-ins answer from the
    /// simulated device (AndroidPlugins.cs), other calls do nothing and answer the default of their
    /// type, unless the host gives an answer through <see cref="Answer"/>.</summary>
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Host hook: (class name, method, args, return type) → value, or null for the default.</summary>
        public static Func<string, string, object[], Type, object> Answer;
        /// <summary>Calls made, "Class.method", for tests and the host.</summary>
        public static readonly List<string> Calls = new List<string>();

        protected readonly string m_ClassName;
        /// <summary>The name given at creation (a plug-in's way back to its GameObject), or null.</summary>
        protected readonly string m_ObjectName;
        /// <summary>
        /// No Java object is made: a string first argument is kept as the object name, and every
        /// other argument is ignored.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; m_ObjectName = args != null && args.Length > 0 ? args[0] as string : null; }

        protected T Reply<T>(string method, object[] args)
        {
            Calls.Add(m_ClassName + "." + method);
            // The host hook answers first; a null from it falls through to the game's simulated
            // plug-ins.
            var r = Answer?.Invoke(m_ClassName, method, args, typeof(T)) ?? AndroidPlugins.Answer(m_ClassName, method, args, m_ObjectName);
            if (r is T t) return t;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(method);
            return default(T);
        }

        public void Call(string methodName, params object[] args) => Reply<object>(methodName, args);
        public T Call<T>(string methodName, params object[] args) => Reply<T>(methodName, args);
        public void CallStatic(string methodName, params object[] args) => Reply<object>(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Reply<T>(methodName, args);
        public T GetStatic<T>(string fieldName) => Reply<T>(fieldName, null);
        /// <summary>
        /// Does nothing here; Unity releases the Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
