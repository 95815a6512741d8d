/*
 * Gives static access to device, build, store and network facts. Each static property goes through
 * a lazily created hidden MonoBehaviour that persists across scene loads. Its factory always
 * builds the Android implementation, whose values come from a native Java plugin class and are
 * mostly cached after the first read. The same object logs a device summary on Start, keeps the
 * last ten error log entries, and tracks reachability from string updates, posting a notification
 * when it changes.
 */
using System.Collections.Generic;
using System;
using System.Text;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

#pragma warning disable 0618

public class SystemInfoManager
{

    /// <summary>
    /// Posted by the reachability handler only when the parsed value differs from the stored one;
    /// observers then read CurrentReachability.
    /// </summary>
    public const string ReachabilityUpdatedNotification = "sim:ReachabilityUpdatedNotification";

    /// <summary>
    /// Uninitialized is the first member and so the default value, which the Android implementation
    /// uses as its not-yet-fetched marker.
    /// </summary>
    public enum DeviceType
    {
        Uninitialized,
        Phone,
        Tablet,
        Desktop,
        Web,
        Unknown
    }

    public enum Reachability
    {
        Unknown,
        NotReachable,
        ReachableViaWiFi,
        ReachableViaWWAN
    }

    static SystemInfoImpl s_systemInfoImpl = null;

    static SystemInfoImpl systemInfoImpl
    {
        get
        {
            // The first access of any member that needs the implementation creates the GameObject,
            // and later calls reuse it. AddComponent runs Awake at once on the new active object,
            // so the plugin is set up before the first value is read.
            if (s_systemInfoImpl == null)
            {
                GameObject go = new GameObject("SystemInfoManager");
                s_systemInfoImpl = SystemInfoImpl.Create(go);
            }

            return s_systemInfoImpl;
        }
    }

    public static string GetDiagnosticInfo()
    {
        // Reading these values also creates the hidden implementation object if it doesn't exist
        // yet.
        Dictionary<string, object> o = new Dictionary<string, object>()
        {
            {"bundleVersion", BundleVersion},
            {"bundleIdentifier", BundleIdentifier},
            {"deviceModel", SystemInfo.deviceModel},
            {"unity:deviceType", SystemInfo.deviceType},
            {"deviceType", deviceType},
            {"operatingSystem", SystemInfo.operatingSystem},
            {"runtimePlatform", Application.platform},
            {"platform", Platform}
        };

        // StringEnumConverter writes enums by name, so deviceType comes out as Phone instead of 1,
        // and Formatting.None keeps the JSON on one line.
        string data = JsonConvert.SerializeObject(o, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.Converters.StringEnumConverter()); 
        return data;
    }

#region public

    public static string BundleVersion { get{ return systemInfoImpl.bundleVersion; } }
    public static string BundleIdentifier { get{ return systemInfoImpl.bundleIdentifier; } }
    public static string AdvertisingIdentifier{ get{ return systemInfoImpl.advertisingIdentifier; } }
    /// <summary>
    /// The overloads return true when the running platform equals any of the given ones.
    /// </summary>
    public static bool IsRuntimePlatform(RuntimePlatform platform)
    {
        return platform == Application.platform;
    }

    public static bool IsRuntimePlatform(RuntimePlatform platform, RuntimePlatform platform2)
    {
        return IsRuntimePlatform(platform) || IsRuntimePlatform(platform2);
    }

    public static bool IsRuntimePlatform(RuntimePlatform platform, RuntimePlatform platform2, RuntimePlatform platform3)
    {
        return IsRuntimePlatform(platform, platform2) || IsRuntimePlatform(platform3);
    }

    public static string Platform
    {
        get
        {
            // In the editor the label stays editor whatever the target. On a device, Android
            // splits by the store check, iOS and WebGL get fixed labels, and anything else gets
            // unknown.
            string platform = "editor";
            if (Application.isEditor == false)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    if (IsAmazonStore)
                    {
                        platform = "amazon";
                    }
                    else
                    {
                        platform = "google";
                    }
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    platform = "ios";
                }
                else if (Application.platform == RuntimePlatform.WebGLPlayer)
                {
                    platform = "facebook";
                }
                else
                {
                    platform = "unknown";
                }
            }

            return platform;
        }
    }

    public static bool IsGooglePlay{get{ return systemInfoImpl.IsGoogleStore; } }
    public static bool IsAmazonStore{ get{ return systemInfoImpl.IsAmazonStore; } }
    public static bool IsFacebook{ get{ return IsRuntimePlatform(RuntimePlatform.WebGLPlayer); } }
    public static bool IsBuildWebGL{get{ return systemInfoImpl.IsBuildWebGL; } }
    public static bool IsBuildIOS{get{ return systemInfoImpl.IsBuildIOS; } }
    public static bool IsBuildAndroid{get{ return systemInfoImpl.IsBuildAndroid; } }
    /// <summary>
    /// These runtime checks need both the build flag and the matching running platform; with the
    /// Android implementation only IsBuildAndroid is true, so the WebGL and iOS variants come out
    /// false.
    /// </summary>
    public static bool IsRuntimeWebGL{ get{ return IsBuildWebGL && Application.platform == RuntimePlatform.WebGLPlayer; } }
    public static bool IsRuntimeEditor{ get{ return false; } }
    public static bool IsRuntimeIOS{ get{ return IsBuildIOS && Application.platform == RuntimePlatform.IPhonePlayer; } }
    public static bool IsRuntimeAndroid{ get{ return IsBuildAndroid && Application.platform == RuntimePlatform.Android; } }
    public static bool IsRunTimeGooglePlay{ get{ return IsRuntimeAndroid && IsGooglePlay; } } 
    public static bool IsRuntimeAmazon{ get{ return IsRuntimeAndroid && IsAmazonStore; } } 

    public static DeviceType deviceType{ get{ return systemInfoImpl.deviceType;} }
    public static bool IsTablet{ get{ return deviceType == DeviceType.Tablet; } }
    public static bool IsPhone{ get{ return deviceType == DeviceType.Phone; }}

    public static string Locale{ get{ return systemInfoImpl.locale; } }
    /// <summary>
    /// Always false with the Android implementation, which keeps the base default.
    /// </summary>
    public static bool CanOpenApp(string appIdentifer){ return systemInfoImpl.CanOpenApp(appIdentifer); }

    public static string PlatformIdentifer{ get{ return systemInfoImpl.PlatformIdentifer; } }

    public static string ClipboardContents{ set { systemInfoImpl.ClipboardContents = value; }}

    public static bool IsReachable{ get { return systemInfoImpl.IsReachable; } }
    public static Reachability CurrentReachability{ get{ return systemInfoImpl.lastReachabilty; } }

    public static bool IsWidescreenDevice
    {
        get
        {
            // Height over width must be below 0.740. A 1920x1080 landscape screen gives 0.5625 and
            // counts, a 2048x1536 one gives 0.75 and doesn't, and any portrait screen is above 1.
            float aspect = (float)Screen.height / Screen.width;
            return aspect < 0.740f;
        }
    }

    public static float ApiLevel{get{ return systemInfoImpl.ApiLevel; } }

#endregion

    /// <summary>
    /// Holds the cached values and default answers; subclasses override the abstract getters and
    /// any platform-specific property.
    /// </summary>
    private abstract class SystemInfoImpl : MonoBehaviour
    {
        List<string> m_loggedStatements;
        /// <summary>
        /// Starts as Unknown and changes only in onReachabilityUpdated.
        /// </summary>
        public Reachability lastReachabilty = Reachability.Unknown;

        // data
        protected string _locale;
        protected DeviceType _deviceType;
        protected string _bundleVersion;
        protected string _bundleIdentifier;
        protected string _advertisingIdentifier;
        BuildInfo _buildInfo;


        public abstract string locale{ get; }
        public abstract DeviceType deviceType{ get; }
        public abstract string bundleVersion{ get; }
        public abstract string bundleIdentifier{ get; }
        #region Mono



        protected SystemInfoImpl ()
        {
        }


        protected virtual void Awake ()
        {
            // Keeps the object, and so the static reference to it, alive across scene loads.
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
        }
        /// <summary>
        /// Created on first use; holds at most ten formatted error entries, oldest first.
        /// </summary>
        public List<string> loggedStatements
        {
            get
            {
                if (m_loggedStatements == null) {
                    m_loggedStatements = new List<string>();
                }
                
                return m_loggedStatements;
            }
        }
        void Start ()
        {
            // Logs the device summary once, then starts collecting error logs; anything logged
            // before Start isn't captured.
            StringBuilder deviceDiagnostics = GetDeviceInfoStringBuilder();
            Debug.Log(deviceDiagnostics.ToString());

            // register for log callback
            Application.logMessageReceived += HandleLog;
        }

        /// <summary>
        /// Builds a multi-line summary; reading ApiLevel here makes a plugin call in the Android
        /// implementation.
        /// </summary>
        public virtual StringBuilder GetDeviceInfoStringBuilder()
        {
            StringBuilder deviceDiagnostics = new StringBuilder();
            deviceDiagnostics.AppendLine("*********");
            deviceDiagnostics.AppendLine(SystemInfo.deviceModel);
            deviceDiagnostics.AppendLine(SystemInfoManager.deviceType.ToString());
            deviceDiagnostics.AppendLine(SystemInfo.deviceName);
            deviceDiagnostics.AppendLine(SystemInfo.deviceType.ToString());
            deviceDiagnostics.AppendLine(SystemInfo.maxTextureSize.ToString());
            deviceDiagnostics.AppendLine(SystemInfoManager.Platform);
            deviceDiagnostics.AppendFormat("ApiLevel: {0}\n", ApiLevel);
            // systemMemorySize is already in megabytes; N0 only adds group separators, for example
            // 3,872.
            deviceDiagnostics.AppendFormat("Memory: {0} MB\n", SystemInfo.systemMemorySize.ToString("N0"));
            // Any exception while listing drives drops only the drive lines, and the lines already
            // appended are still returned.
            try
            {
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                
                for (int i = 0; i < allDrives.Length; ++i)
                {
                    // Dividing byte counts twice by 1024 gives megabytes: 2147483648 bytes shows
                    // as 2,048.00 under an English culture.
                    deviceDiagnostics.AppendFormat("Drive: '{0}' Free Space: {1} MB, Total Size: {2} MB\n", allDrives[i].Name, (allDrives[i].AvailableFreeSpace / 1024f / 1024f).ToString("N2"), (allDrives[i].TotalSize / 1024f / 1024f).ToString("N2"));
                }
            }
            catch (Exception)
            {
                // NOOP
            }
            return deviceDiagnostics;
        }

        void HandleLog (string message, string stackTrace, LogType type)
        {
            string logStatement = null;
            // Errors, assertions and exceptions are stored as red rich text with their stack
            // trace; every other log type returns without storing anything.
            switch (type)
            {
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    logStatement = string.Format("<color=red>ERROR: {0}\n{1}</color>", message, stackTrace);
                break;
                default:
                    return;
            }

            loggedStatements.Add(logStatement);

            // Trims from the front, so the eleventh error removes the first and the newest ten
            // remain.
            while (loggedStatements.Count > 10)
            {
                loggedStatements.RemoveAt(0);
            }
        }

        void onReachabilityUpdated (string value)
        {
            Debug.Log ("onReachabilityUpdated: " + value);
            // The string must match a Reachability name exactly, such as ReachableViaWiFi;
            // Enum.Parse throws on anything else before any state changes.
            Reachability newReachability = (Reachability)Enum.Parse(typeof(Reachability), value); 
            // Repeated identical updates neither change state nor post the notification.
            if (newReachability != lastReachabilty)
            {
                Debug.Log("updating reachability: " + newReachability);
                lastReachabilty = newReachability;

                NotificationManager.PostNotification (ReachabilityUpdatedNotification);
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Defaults for a platform with no answers of its own: no ad identifier, no store, no build
        /// flag, reachable, and API level zero.
        /// </summary>
        public virtual string advertisingIdentifier{get{ return null; } }
        public virtual bool IsAmazonStore{ get{ return false; } }
        public virtual bool IsGoogleStore{ get{ return false; } }
        public virtual bool IsIPhoneStore{ get{ return false; } }
        public virtual bool IsBuildWebGL{get{ return false; } }
        public virtual bool IsBuildAndroid{get{ return false; } }
        public virtual bool IsBuildIOS{get{ return false; } }
        public virtual bool CanOpenApp(string appIdentifer){ return false; }
        public virtual bool IsReachable{ get { return true; } }
        public virtual string PlatformIdentifer{ get { return "Editor"; } }
        public virtual float ApiLevel{get{ return 0; } }
        #endregion

        #region Clipboard

        /// <summary>
        /// The base clipboard goes through GUIUtility's system copy buffer.
        /// </summary>
        public virtual string ClipboardContents
        {
            get
            {
                return GUIUtility.systemCopyBuffer;
            }
            set
            {
                GUIUtility.systemCopyBuffer = value;
            }
        }
        #endregion

        /// <summary>
        /// Loaded from Resources on first read and cached; if the asset is missing it stays null
        /// and the load is retried on each read.
        /// </summary>
        protected BuildInfo buildInfo
        {
            get
            {
                if (_buildInfo == null)
                {
                    _buildInfo = Resources.Load<BuildInfo>("BuildInfo");
                }

                return _buildInfo;
            }
        }
        

        /// <summary>
        /// Always returns the Android implementation, whatever platform is running.
        /// </summary>
        public static SystemInfoImpl Create(GameObject go)
        {
            return go.AddComponent<SystemInfoAndroid>();
        }
    }

    class SystemInfoAndroid : SystemInfoImpl
    {
        private AndroidJavaClass pluginClass;
        /// <summary>
        /// Nullable so that null means not yet asked; once set, the value is reused.
        /// </summary>
        bool? isAmazonStore = null;
        bool? isGooglePlay = null;


        public SystemInfoAndroid()
        {
        }

        protected override void Awake ()
        {
            base.Awake ();
            
            
            // Created in Awake, so every later getter relies on the plugin class existing and
            // Initialize having been called.
            pluginClass = new AndroidJavaClass ("com.zalnorel.core.SystemInfo");
            pluginClass.CallStatic("Initialize");
        }

        public override string locale
        {
            get
            {
                // Fetched once from the plugin; a null result isn't cached and is requested again
                // on the next read.
                if (_locale == null)
                {
                    _locale = pluginClass.CallStatic<string>("SystemLocale");
                }

                return _locale; 
            }
        }

        public override DeviceType deviceType
        {
            get
            {
                // Parses the plugin's name for the type, such as Tablet. A name that matches no
                // member makes Enum.Parse throw, and an Uninitialized result is fetched again next
                // time.
                if (_deviceType == DeviceType.Uninitialized)
                {
                    string value = pluginClass.CallStatic<string>("DeviceType");
                    _deviceType = (DeviceType)Enum.Parse (typeof(DeviceType), value);
                }

                return _deviceType;
            }
        }

        public override string bundleVersion
        {
            get
            {
                if (_bundleVersion == null)
                {
                    _bundleVersion = pluginClass.CallStatic<string>("FullBundleVersion");
                }

                return _bundleVersion;
            }
        }

        public override string bundleIdentifier
        {
            get
            {
                if (_bundleIdentifier == null)
                {
                    _bundleIdentifier = pluginClass.CallStatic<string>("BundleIdentifier");
                }
                
                return _bundleIdentifier;
            }
        }

        public override string advertisingIdentifier
        {
            get 
            {
                if (_advertisingIdentifier == null)
                {
                    _advertisingIdentifier = pluginClass.CallStatic<string>("AdvertisingIdentifier");
                }

                return _advertisingIdentifier;
            }
        }

        public override bool IsAmazonStore
        {
            get
            {
                if (isAmazonStore == null)
                {
                    // Outside a device build on Android the plugin is skipped and the answer is
                    // false.
                    if (Application.isEditor == false && Application.platform == RuntimePlatform.Android)
                    {
                        isAmazonStore = pluginClass.CallStatic<bool>("IsPackageFromAmazon");
                    }
                    else
                    {
                        isAmazonStore = false;
                    }
                }

                return isAmazonStore.Value;
            }
        }

        public override bool IsGoogleStore
        {
            get
            {
                if (isGooglePlay == null)
                {
                    // Derived only as the opposite of the other store check, so on non-device runs
                    // it is true.
                    isGooglePlay = !IsAmazonStore;
                }
                return isGooglePlay.Value;
            }
        }

        public override bool IsBuildAndroid
        {
            get { return true; }
        }

        public override string PlatformIdentifer
        {
            get
            {
                // Goes back through the static IsGooglePlay, which reads this same object, so the
                // result follows IsGoogleStore.
                if (SystemInfoManager.IsGooglePlay)
                {
                    return "goog";
                }
                else
                {
                    return "amzn";
                }
            }
        }

        public override string ClipboardContents
        {
            get
            {
                // Reading isn't supported here and gives null; only writing reaches the plugin.
                return null;
            }
            set
            {
                pluginClass.CallStatic ("SetClipboardString", value);
            }
        }

        public override bool IsReachable
        {
            // True only after an update has set a WiFi or mobile state; the Unknown state at
            // startup counts as unreachable.
            get { return lastReachabilty == Reachability.ReachableViaWiFi || lastReachabilty == Reachability.ReachableViaWWAN; }
        }

        public override float ApiLevel
        {
            // Not cached: every read calls into the plugin.
            get { return pluginClass.CallStatic<float>("GetApiLevel");}
        }

    }
}
