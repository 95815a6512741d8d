/*
 * Schedules and clears local device notifications through one scene-persistent MonoBehaviour that
 * picks a platform back end in Awake: a Java plugin on Android, and elsewhere an implementation
 * that only logs warnings. Notifications are cleared at start and on resume. When the app is
 * backgrounded or quits, pending ones are cleared and the ScheduleNotification message is posted,
 * so other code can respond by calling CreateNotification. The static methods all go through
 * sharedManager, so they need Awake to have run first. Creation is skipped entirely when local
 * notifications are disabled in the user settings.
 */
using System;
using UnityEngine;


public class LocalNotificationManager : MonoBehaviour
{
    /// <summary>
    /// Message name posted through NotificationManager each time the app is backgrounded or quits.
    /// </summary>
    public const string ScheduleNotification = "LocalNotificationManager.ScheduleNotification";

    /// <summary>
    /// The last instance to run Awake becomes the target of every static call.
    /// </summary>
    private static LocalNotificationManager sharedManager = null;
    private Impl notificationImpl;

    public static bool dailyLoginBonusNotificationSetup = false;

    void Awake()
    {
        sharedManager = this;
        DontDestroyOnLoad(gameObject);

        // Any platform other than Android falls through to DefaultImpl below.
        if (Application.platform == RuntimePlatform.Android)
        {
            notificationImpl = new AndroidImpl();
        }

        if (notificationImpl == null)
        {
            notificationImpl = new DefaultImpl();
        }

        Register();
    }

    void Start()
    {
        ClearNotifications();
    }

    void OnApplicationQuit()
    {
        ScheduleNotificiations();
    }

    void OnApplicationPause(bool backgrounded)
    {
        if (backgrounded)
        {
            ScheduleNotificiations();
        }
        else
        {
            ClearNotifications();

            // Gives the back end a chance to redo its registration on resume; AndroidImpl and
            // DefaultImpl both keep the empty base version.
            notificationImpl.ReRegister();
        }
    }

    private void ClearNotifications()
    {
        Debug.LogFormat("lnm: Clearing notifications");

        notificationImpl.ClearNotifications();
    }

    private void ScheduleNotificiations()
    {
        // Pending notifications are cleared first, so listeners that respond to the message
        // schedule a fresh set rather than adding to old ones.
        ClearNotifications();

        NotificationManager.PostNotification(ScheduleNotification);
    }

    public static void CreateNotification(DateTime scheduledDate, string title, string message, string ticker)
    {
        if (!LocalUserSettings.isLocalNotificationsEnabled)
        {
            return;
        }

        Debug.LogFormat("lnm: Creating notification '{0}' ({1})", title, scheduledDate);

        sharedManager.notificationImpl.CreateNotification(scheduledDate, title, message, ticker);
    }

    public static void CreateNotification(TimeSpan timeSpan, string title, string message, string ticker)
    {
        // If Now plus the span overflows DateTime, the error is logged and DateTime.MaxValue is
        // used instead.
        var date = DateTime.MaxValue;

        try
        {
            date = DateTime.Now + timeSpan;
        }
        catch (ArgumentOutOfRangeException)
        {
            Debug.LogError("Attempted to schedule a notification too far in the future");
        }

        CreateNotification(date, title, message, ticker);
    }

    public static void CreateNotification(int showInNumberOfSeconds, string title, string message, string ticker)
    {
        // The count is taken as seconds, so 90 becomes a TimeSpan of 1 minute 30 seconds.
        CreateNotification(new TimeSpan(0, 0, showInNumberOfSeconds), title, message, ticker);
    }

    public static void Register()
    {
        sharedManager.notificationImpl.Register();
    }

    public static bool IsRegistered { get { return sharedManager.notificationImpl.IsRegistered; } }

    #region Impl

    private abstract class Impl
    {
        public abstract void CreateNotification(DateTime scheduledDate, string title, string message, string ticker);

        public abstract void ClearNotifications();

        public virtual void Register() { }

        public virtual void ReRegister() { }

        public virtual bool IsRegistered
        {
            get { return false; }
        }
    }

    private class DefaultImpl : Impl
    {
        public override void CreateNotification(DateTime scheduledDate, string title, string message, string ticker)
        {
            Debug.LogWarning("CreatingNotfication: " + title);
        }

        public override void ClearNotifications()
        {
            Debug.LogWarning("Clearing Notfications");
        }
    }

    private class AndroidImpl : Impl
    {
        const string fullClassName = "com.zalnorel.core.LocalNotifications";
        const string unityClass = "com.unity3d.player.UnityPlayerNativeActivity";   

        public override void CreateNotification(DateTime scheduledDate, string title, string message, string ticker)
        {
            // Converts the date to a delay in whole seconds from now, dropping any fraction. It
            // always uses id 0, a white background and sound off.
            CreateNotification(0, (long)(scheduledDate - DateTime.Now).TotalSeconds, title, message, ticker, Color.white, false);
        }

        public override void ClearNotifications()
        {
            CancelNotifications();
        }

        static private void CreateNotification(int id, long delay, string title, string message, string ticker, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            using (AndroidJavaClass notifier = new AndroidJavaClass(fullClassName))
            {
                // The Java method receives the delay in milliseconds and the background as one RGB
                // integer: white (255,255,255) gives 255*65536 + 255*256 + 255 = 16777215. The
                // sound, vibrate and light flags are passed as 1 or 0.
                notifier.CallStatic("SetNotification", id, unityClass, delay * 1000, title, message, ticker, sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, bigIcon, "notify_icon_small", (bgColor.r * 65536 + bgColor.g * 256 + bgColor.b));
            }
        }

        static private void CancelNotifications()
        {
            using (AndroidJavaClass notifier = new AndroidJavaClass(fullClassName))
            {
                notifier.CallStatic("CancelNotifications");
            }
        }

        /// <summary>
        /// Reports registered unconditionally whenever the Android back end is in use.
        /// </summary>
        public override bool IsRegistered
        {
            get { return true; }
        }
    }

    #endregion
}
