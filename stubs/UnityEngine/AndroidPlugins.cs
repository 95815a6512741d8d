// Stand-in for the Java side of the game's Android plug-ins (com.zalnorel.core.SystemInfo,
// .WebViewPlugin, .LocalNotifications) reached through AndroidJavaClass/AndroidJavaObject. They
// answer from the simulated device (Application, SystemInfo): an English phone on Wi-Fi. As on a
// device, SystemInfo's Initialize reports reachability back by UnitySendMessage to the
// "SystemInfoManager" object on a later frame. A WebViewPlugin answers, on a later frame, the
// object named at its creation: Init with onInitComplete, LoadURL with onLoadComplete (the page's
// address is printed, as OpenURL's is); the device's back button (PressBack, a host command) closes
// the last page shown with onClosed. Other classes answer their type's default.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class AndroidPlugins
    {
        /// <summary>The objects of the web views opened and not destroyed, the last shown last.</summary>
        static readonly List<string> s_WebViews = new List<string>();

        /// <summary>The value for a call, or null when the plug-in has nothing to say. objectName is
        /// the name the plug-in object was created with, if any.</summary>
        internal static object Answer(string cls, string method, object[] args, string objectName)
        {
            switch (cls + "." + method)
            {
                case "com.zalnorel.core.WebViewPlugin.Init":
                    s_WebViews.Add(objectName);
                    Engine.Post(() => UnitySendMessage(objectName, "onInitComplete", ""));
                    return null;
                case "com.zalnorel.core.WebViewPlugin.LoadURL":
                    string url = args[0] as string;
                    Console.Error.WriteLine("[WebView] " + url);
                    Engine.Post(() => UnitySendMessage(objectName, "onLoadComplete", url));
                    return null;
                case "com.zalnorel.core.WebViewPlugin.Destroy":
                    s_WebViews.Remove(objectName);
                    return null;
                case "com.zalnorel.core.SystemInfo.Initialize":
                    string reach = Application.internetReachability == NetworkReachability.NotReachable ? "NotReachable"
                        : Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ? "ReachableViaWWAN" : "ReachableViaWiFi";
                    Engine.Post(() => UnitySendMessage("SystemInfoManager", "onReachabilityUpdated", reach));
                    return null;
                case "com.zalnorel.core.SystemInfo.SystemLocale": return Application.systemLanguage == SystemLanguage.English ? "en_US" : Application.systemLanguage.ToString();
                case "com.zalnorel.core.SystemInfo.DeviceType": return SystemInfo.deviceType == DeviceType.Handheld ? "Phone" : "Desktop";
                case "com.zalnorel.core.SystemInfo.FullBundleVersion": return Application.version;
                case "com.zalnorel.core.SystemInfo.BundleIdentifier": return Application.identifier;
                case "com.zalnorel.core.SystemInfo.AdvertisingIdentifier":
                    return Guid.ParseExact(SystemInfo.deviceUniqueIdentifier.PadRight(32, '0').Substring(0, 32), "N").ToString();
                case "com.zalnorel.core.SystemInfo.IsPackageFromAmazon": return false;
                case "com.zalnorel.core.SystemInfo.GetApiLevel": return 29f;
                case "com.zalnorel.core.SystemInfo.SetClipboardString":
                    GUIUtility.systemCopyBuffer = args != null && args.Length > 0 ? args[0] as string ?? "" : "";
                    return null;
            }
            return null;
        }

        /// <summary>The device's back button on a shown web page: the plug-in closes the last one
        /// opened and tells its object onClosed on the next frame. False when no page is open.</summary>
        public static bool PressBack()
        {
            s_WebViews.RemoveAll(n => GameObject.Find(n) == null);
            if (s_WebViews.Count == 0) return false;
            string name = s_WebViews[s_WebViews.Count - 1];
            Engine.Post(() => UnitySendMessage(name, "onClosed", ""));
            return true;
        }

        /// <summary>Unity's native-to-script message: SendMessage to the active object of that name.</summary>
        internal static void UnitySendMessage(string objectName, string method, string message)
        {
            var go = GameObject.Find(objectName);
            if (go == null) { Debug.LogWarning("UnitySendMessage: no object " + objectName); return; }
            go.SendMessage(method, message, SendMessageOptions.DontRequireReceiver);
        }
    }
}
