/*
 * Runs the app's launch as a single persistent controller. A coroutine loads the Loading scene. On
 * a first run it starts the tutorial and logs in later in the background; otherwise it waits for
 * Facebook to initialize and logs in in the foreground. A successful foreground login passes a
 * version check and then resumes a saved game or opens the main menu. A failed login shows an
 * alert whose Retry button restarts the launch after a delay. Most static members forward to the
 * one shared instance, so they need Awake to have run first, and every state change goes through
 * UpdateCurrentState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using GameAnalyticsSDK;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.Audio;
using Zalnorel.Backgammon.Persistence;
using Zalnorel.Backgammon.Tutorial;
using Zalnorel.Backgammon.AI;

public class AppController : MonoBehaviour {

	/// <summary>
	/// Posted at the start of every launch attempt, after its optional delay.
	/// </summary>
	public const string LoginStartedNotification				= "AppController.LoginStartedNotification";
	/// <summary>
	/// Posted when a login completes, whether foreground or background, and also just before the
	/// tutorial starts on a first run.
	/// </summary>
	public const string LoginCompleteNotification				= "AppController.LoginCompleteNotification";
	/// <summary>
	/// Posted after a user switch, once PlayerPrefs have been wiped.
	/// </summary>
	public const string PlayerChangedNotification = "PlayerChangedNotification.playerChangedNotification";
	public const string SoundUpdatedNotification = "AppController.SoundUpdatedNotification";
    /// <summary>
    /// Passed to GetMyPictureURL as the requested avatar size in pixels.
    /// </summary>
    public const int AvatarWidth = 128;
    public const int AvatarHeight = 128;

	public enum ApplicationState
	{
		Loading,
		Login,
		FTUE,
		MainMenu,
		GameInProgress,
		Resuming,
        Practice
	}

	/// <summary>
	/// Set by ResumeSavedGame or _ResumeTestGame just before the Backgammon scene is loaded, and
	/// left in place afterwards.
	/// </summary>
	public static GameData loadedGameData = null;

	private const float AppReloadAfterBackgroundTimeout = 600.0f;  // 10 minutes
	private const float WaitForConnectionTimeout 		= 0.5f;  // in seconds.

	/// <summary>
	/// The first instance to wake; Awake destroys any later copy, and OnDestroy clears this only
	/// when the owning instance goes away.
	/// </summary>
	private static AppController sharedController = null;

    [Header("Delay To Call LoginUser FTUE")]
    [SerializeField] private float delayLoginUserFTUE;

    [Header("Prefabs To Instantiate")]
    [SerializeField] private GameObject[] prefabsToInstantiate;

    [Header("Tutorial Configuration")]
	[SerializeField] private Location tutorialLocation;
	[SerializeField] private PlayerAIManager.AISetup[] tutorialAIs;

	/// <summary>
	/// UpdateCurrentState writes previousState only on a real change, so it holds the state before
	/// the latest distinct transition.
	/// </summary>
	private ApplicationState previousState = ApplicationState.Loading;
	private ApplicationState currentState = ApplicationState.Loading;

	/// <summary>
	/// Holds the message shown in the Facebook-cancelled alert.
	/// </summary>
	private string error;
	/// <summary>
	/// Set when the user confirms a reset; ResumeLaunchProcess then wipes prefs and quits instead
	/// of continuing the launch.
	/// </summary>
	private bool isAppResetRequired = false;

    /// <summary>
    /// Becomes true once a launch path has completed; it is passed to StartLogin and stops
    /// LogLaunchEvent from logging.
    /// </summary>
    private bool hasLaunched = false;
    /// <summary>
    /// Incremented by every RestartLoginProcess and reported with launch analytics events.
    /// </summary>
    private int launchRetryCount = 0;
    /// <summary>
    /// True once any login has completed; ExitGame reads it to decide whether leaving the tutorial
    /// needs a fresh login.
    /// </summary>
    private bool loggedin = false;

    public static bool playTutorialReady = false;
    /// <summary>
    /// realtimeSinceStartup captured by PlayGame; a value of 0 means no game timer is running.
    /// </summary>
    private static float InitialTime = 0;
    private bool initializedComplements = false;

	/// <summary>
	/// Strings are looked up on every access, so the alert callbacks compare against the current
	/// localized text.
	/// </summary>
	private string RetryButtonText 	    { get { return LocalizationManager.GetLocalizedString("STRING_RETRY"); } }
    private string UpdateButtonText     { get { return LocalizationManager.GetLocalizedString("STRING_BUTTON_UPDATE"); } }
    private string PlayOfflineButtonText     { get { return LocalizationManager.GetLocalizedString("STRING_BUTTON_PLAYOFFLINE"); } }
    private string[] RetryAndOfflineAlertButtons	    { get { return new string[]{RetryButtonText, PlayOfflineButtonText}; } }
    private string ResetButtonText	    { get { return LocalizationManager.GetLocalizedString("STRING_RESET_CONFIRM"); } }
    private string ResetCancelButtonText { get { return LocalizationManager.GetLocalizedString("STRING_RESET_CANCEL"); } }
    private string[] ResetAndCancelButtons	    { get { return new string[]{ResetCancelButtonText,ResetButtonText}; } }

    private void Awake()
	{
		// A duplicate destroys its own GameObject and returns before touching any shared setup.
		if (sharedController != null)
		{
			Destroy(gameObject);
			return;
		}

		sharedController = this;
		DontDestroyOnLoad(this);

		// The title that the debug console switched to (SwitchToTitle stores it and quits) is the
		// title of every start after that; debug mode below depends on it.
		if (LocalUserSettings.lastPlayFabTitleId != null)
		{
			PlayFabSettings.TitleId = LocalUserSettings.lastPlayFabTitleId;
		}
		// Debug listener, analytics and store are started in Awake, so they are ready before Start
		// begins the launch.
		DebugListener.Start();
        GameAnalytics.Initialize();
        StoreManager.Load();

        // Every "playfabLogin" notification sends user tags: 0 dollars spent makes the user a
        // Nonpayer, and a running tutorial is reported as Incomplete.
        NotificationManager.AddObserver("playfabLogin", (n) => {
            Dictionary<string, string> tags = new Dictionary<string, string>
            {
                { "user_id", PlayFabManager.PlayFabId },
                { "user_type", StatisticsManager.TotalDollarsSpent == 0 ? "Nonpayer" : "Payer" },
                { "tutorial_status", (LocalUserSettings.isRunningFTUE) ? "Incomplete" : "Complete"},
            };

            // The first name is sent only while a Facebook session exists.
            if (FacebookManager.IsSignedIn) {
                tags["user_name"] = FacebookManager.CurrentUser.first_name;
            }

            OneSignal.SendTags(tags);
        });
	}

	private void Start()
	{
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID").EndInit();
        // Each start clears the last purchased buy-in and enters Loading, then runs the launch
        // coroutine.
        LocalUserSettings.LastPurchasedBuyIn = null;
        UpdateCurrentState(ApplicationState.Loading);
        // PlayFab request settings are set here, before StartLaunchProcess triggers any login
        // call.
        PlayFabSettings.RequestType = WebRequestType.UnityWww;
        PlayFabSettings.CompressApiData = true;
        ApplySoundSettings();
        LogLaunchEvent("Launch_1_Load");
		StartCoroutine(StartLaunchProcess());
	}

    private void OnDestroy() {
        if (sharedController == this)
        {
            sharedController = null;
        }
    }

    /// <summary>
    /// Maps the stored levels 0–3 to category volumes, for example SFX level 1 gives 0.25; any
    /// other level leaves that category unchanged.
    /// </summary>
    private void ApplySoundSettings() {
        switch (LocalUserSettings.SFXVolumeLevel) {
            case 0:
                AudioController.SetCategoryVolume("SFX", 0);
                break;
            case 1: 
                AudioController.SetCategoryVolume("SFX", .25f);
                break;
            case 2:
                AudioController.SetCategoryVolume("SFX", .5f);
                break;
            case 3:
                AudioController.SetCategoryVolume("SFX", 1);
                break;
        }

        switch (LocalUserSettings.MusicVolumeLevel) {
            case 0:
                // Music level 0 sets 0.001 rather than 0.
                AudioController.SetCategoryVolume("Music", .001f);
                break;
            case 1:
                AudioController.SetCategoryVolume("Music", .25f);
                break;
            case 2:
                AudioController.SetCategoryVolume("Music", .5f);
                break;
            case 3:
                AudioController.SetCategoryVolume("Music", 1);
                break;
        }
    }

	/// <summary>
	/// Selects the configured tutorial location and sets both AIs; this needs at least two entries
	/// in playerAIs. PlayGame(false) then enters the game with no interstitial.
	/// </summary>
	public static void StartTutorial()
	{
		TutorialConfiguration configuration = TutorialConfiguration.GetConfiguration();
        LocationGoalManager.Instance.SetSelectedLocation(configuration.tutorialLocation);
        TutorialManager.activateTutorial = true;
        PlayerAIManager.SetPlayerAI(configuration.playerAIs[0]);
        PlayerAIManager.SetPlayerAI(configuration.playerAIs[1]);

        sharedController.UpdateCurrentState(ApplicationState.GameInProgress);
		PlayGame(false);
	}

    /// <summary>
    /// The tutorial starts at once, and login runs behind it with background handlers that show no
    /// alerts. Complements are instantiated only after login has begun.
    /// </summary>
    private IEnumerator StartFTUE()
    {
        LocalUserSettings.isRunningFTUE = true;
        playTutorialReady = true;
        AnalyticsManager.Log_FTUE_DismissLaunchScreen();
        UpdateCurrentState(ApplicationState.FTUE);
        StartTutorial();
        yield return new WaitForSeconds(delayLoginUserFTUE);
        LoginManager.Instance.OnLoginSucceeded += OnBackgroundLoginSuccessful;
        LoginManager.Instance.OnLoginFailed += OnBackgroundLoginFalied;
        LoginManager.Instance.StartLogin(hasLaunched);

        InitializeComplements();
    }

    /// <summary>
    /// Waits for delay seconds by polling Time.time each frame, then announces the attempt.
    /// </summary>
    private IEnumerator StartLaunchProcess(float delay = 0)
    {
        Debug.LogFormat("Start Login Process {0}", launchRetryCount);

        float time = Time.time + delay;
        while (time > Time.time) {
            yield return null;
        }

        NotificationManager.PostNotification(LoginStartedNotification);
		// Removes observers registered against this controller; RegisterForNotifications adds them
		// again after the next successful login.
		ClearNotifications();

        // An attempt that is already in Login is not run twice; RestartLoginProcess sets Loading
        // first so that its own attempt passes this check.
        if (currentState == ApplicationState.Login) {
            yield break;
        }

        UpdateCurrentState(ApplicationState.Login);

        Debug.Log("Load loading scene");
        SceneOverlord.Instance.LoadScene("Loading");
        LogLaunchEvent("Launch_2_LoadingScene");

        // First run: hasLaunched is set only after StartFTUE returns, which happens after the
        // background login has been started.
        if (!LocalUserSettings.HasRunFTUE) {
            if (IsCurrentStateLogin) {
                NotificationManager.PostNotification(LoginCompleteNotification);
                yield return StartCoroutine(StartFTUE());
                hasLaunched = true;
            }
        } else {
            // Returning user: login waits until Facebook has finished initializing, so StartLogin
            // sees a settled Facebook state.
            InitializeComplements();

            while (FacebookManager.State == FacebookManager.ManagerState.Initializing) {
                yield return null;
            }
            // Each of these handlers removes all three subscriptions, so only the first outcome is
            // handled and retries do not stack handlers.
            LoginManager.Instance.OnFacebookLoginCancelled += OnFacebookLoginCancelled;
            LoginManager.Instance.OnLoginSucceeded += OnLoginSuccessful;
            LoginManager.Instance.OnLoginFailed += OnLoginFalied;
            LoginManager.Instance.StartLogin(hasLaunched);
        }
    }

    /// <summary>
    /// Guarded by initializedComplements, so later calls create no duplicate prefabs.
    /// </summary>
    private void InitializeComplements() {
        if (initializedComplements) {
            return;
        }

        for (int i = 0; i < prefabsToInstantiate.Length; i++) {
            Instantiate(prefabsToInstantiate[i]);
        }
        initializedComplements = true;
    }

    /// <summary>
    /// The alert offers only Reset. Choosing it sets the reset flag and resumes with skipChecks, so
    /// the version check is skipped and ResumeLaunchProcess quits the app if the state is still
    /// Login.
    /// </summary>
    private void OnFacebookLoginCancelled() {

        LoginManager.Instance.OnFacebookLoginCancelled -= OnFacebookLoginCancelled;
        LoginManager.Instance.OnLoginSucceeded -= OnLoginSuccessful;
        LoginManager.Instance.OnLoginFailed -= OnLoginFalied;

        error = "Facebook Login was cancelled";
        string alertStr = LocalizationManager.GetLocalizedString("STRING_RESET_PROMPT", error);
        GameAlert.Show(alertStr, 
                       new string[] { ResetButtonText},
                       delegate(string clickedOn)
        {
            if (clickedOn == ResetButtonText)
            {
                Debug.Log("reset app");
                error = "Reset App";
                isAppResetRequired = true;
                StartCoroutine(ResumeLaunchProcess(true));
            }
        }, true);
    }

    private void OnLoginSuccessful() {

        LoginManager.Instance.OnFacebookLoginCancelled -= OnFacebookLoginCancelled;
        LoginManager.Instance.OnLoginSucceeded -= OnLoginSuccessful;
        LoginManager.Instance.OnLoginFailed -= OnLoginFalied;

        StartCoroutine(ResumeLaunchProcess());
    }

    /// <summary>
    /// Retry calls RestartLoginProcess with a 1-second delay, which also increments
    /// launchRetryCount.
    /// </summary>
    private void OnLoginFalied(string error) {

        LoginManager.Instance.OnFacebookLoginCancelled -= OnFacebookLoginCancelled;
        LoginManager.Instance.OnLoginSucceeded -= OnLoginSuccessful;
        LoginManager.Instance.OnLoginFailed -= OnLoginFalied;

        GameAlert.Show(LocalizationManager.GetLocalizedString("STRING_LOGIN_FAILED"), 
            new string[] { LocalizationManager.GetLocalizedString("STRING_RETRY") },
            delegate (string text)
        {
            if (text == LocalizationManager.GetLocalizedString("STRING_RETRY")) {
                RestartLoginProcess(1.0f);
            }
        }, false);
    }

    /// <summary>
    /// The version check runs first unless skipped. After that the launch proceeds only while the
    /// state is still Login, and loggedin is set true in every case.
    /// </summary>
    private IEnumerator ResumeLaunchProcess(bool skipChecks = false)
    {
        if (!skipChecks) {
            yield return StartCoroutine(CheckAppVersion());
        }

        if (IsCurrentStateLogin)
        {
            if (isAppResetRequired)
            {
                ResetApplication();
            }
            else
            {
                NotificationManager.PostNotification(LoginCompleteNotification);

                RegisterForNotifications();

                // Saved game data takes priority over the main menu.
                if (GameLoader.HasGameDataSaved())
                {
                    ResumeSavedGame();
                }
                else
                {
                    ShowMainMenu(true);
                }

                hasLaunched = true;
            }
        }
        loggedin = true;
    }

    /// <summary>
    /// Unlike OnLoginSuccessful, this changes no scene, because the tutorial is already running.
    /// </summary>
    private void OnBackgroundLoginSuccessful() {
        LoginManager.Instance.OnLoginSucceeded -= OnBackgroundLoginSuccessful;
        LoginManager.Instance.OnLoginFailed -= OnBackgroundLoginFalied;

        NotificationManager.PostNotification(LoginCompleteNotification);
        RegisterForNotifications();
        hasLaunched = true;
        loggedin = true;
    }

    /// <summary>
    /// Only unsubscribes, so the tutorial continues with loggedin still false.
    /// </summary>
    private void OnBackgroundLoginFalied(string error) {
        LoginManager.Instance.OnLoginSucceeded -= OnBackgroundLoginSuccessful;
        LoginManager.Instance.OnLoginFailed -= OnBackgroundLoginFalied;
    }

    /// <summary>
    /// Analytics for launch steps are logged only until the first launch completes.
    /// </summary>
    private void LogLaunchEvent(string eventName)
    {
        if (hasLaunched)
        {
            return;
        }

        AnalyticsManager.Log_LaunchPerformanceEvent(eventName, launchRetryCount);
    }

    private static bool IsCurrentStateLogin
    {
        get { return sharedController.currentState == ApplicationState.Login; }
    }

	public static void ChangeCurrentState(ApplicationState state)
	{
		sharedController.UpdateCurrentState(state);
	}

	private void RegisterForNotifications()
	{
		NotificationManager.AddObserver("UserSwitchedNotification", delegate(Notification n)
			{
				PlayerPrefs.DeleteAll();
				NotificationManager.PostNotification(PlayerChangedNotification);
			});

		NotificationManager.AddObserver("sim:ReachabilityUpdatedNotification", delegate(Notification n)
			{
                if (currentState == ApplicationState.Login || currentState == ApplicationState.FTUE ||
                    currentState == ApplicationState.Loading || currentState == ApplicationState.GameInProgress)
                {
                    return;
                }
						
                if (!SystemInfoManager.IsReachable)
				{
                    RestartLoginProcess(0);
					
				}
			});
	}

	private void ClearNotifications()
	{
		NotificationManager.RemoveObserver(this);
	}

    /// <summary>
    /// Packs up to four dot-separated parts into one ulong: major at bit 48, minor at 40, patch at
    /// 32, build in the low 32 bits. "1.2.3" gives (1&lt;&lt;48)+(2&lt;&lt;40)+(3&lt;&lt;32) =
    /// 283686884868096. Numeric order holds while minor and patch stay below 256. Parts after the
    /// fourth are ignored, and a non-numeric part throws from Convert.ToUInt64.
    /// </summary>
    private ulong BundleVersionToInt(string bundleVersion)
    {
        ulong result = 0;

        string[] split = bundleVersion.Split('.');
        ulong major = split.Length > 0 ? Convert.ToUInt64(split[0]) : 0;
        ulong minor = split.Length > 1 ? Convert.ToUInt64(split[1]) : 0;
        ulong patch = split.Length > 2 ? Convert.ToUInt64(split[2]) : 0;
        ulong build = split.Length > 3 ? Convert.ToUInt64(split[3]) : 0;

        result = (major << 48) + (minor << 40) + (patch << 32) + build;

        return result;
    }

    private IEnumerator CheckAppVersion() {

        Debug.Log("Check App Version");

        // In debug builds the check runs only when ShouldCheckVersion is set.
        if (DebugManager.IsDebug && !LocalUserSettings.ShouldCheckVersion) {
            yield break;
        }

        ulong bundleVersion = BundleVersionToInt(SystemInfoManager.BundleVersion);
        ulong minBundleVersion = BundleVersionToInt(PlayFabManager.TitleData.configuration.settings.MinBundleVersion);

        bool hasSentEvent = false;
        // Below the minimum, the forced-update alert is shown again after every dismissal, so the
        // launch does not continue past this loop.
        if (bundleVersion < minBundleVersion)
        {
            while (true)
            {
                bool done = false;
                string[] buttons = new string[]
                {
                    UpdateButtonText
                };

                // Analytics for the required update are sent once, not on every time the alert is
                // shown.
                if (!hasSentEvent)
                {
                    hasSentEvent = true;

                    AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.UpdateRequired);
                    AnalyticsManager.Log_FTUE_ShowLaunchScreen("Updated Required");
                }

                GameAlert.Show(LocalizationManager.GetLocalizedString("STRING_ERROR_FORCED_UPDATE"),
                               buttons, delegate (string clickedOn)
                {

                    if (clickedOn == UpdateButtonText)
                    {
                        Application.OpenURL(PlayFabManager.TitleData.configuration.settings.appDownloadUrl);
                    }
                    done = true;
                }, true);

                while (!done)
                {
                    yield return null;
                }
            }
        }
    }

	/// <summary>
	/// Clears the PlayFab login and relaunches without delay; the catalog is refreshed only if an
	/// instance exists.
	/// </summary>
	public static void RestartGame()
	{
		PlayFabManager.ResetLogin();
        sharedController.RestartLoginProcess(0.0f);
		if (PlayFabCatalog.Instance != null)
		{
			PlayFabCatalog.Instance.RefreshCatalog();
		}
	}

    public static void ResetApplication() {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Application.Quit();
    }

    /// <summary>
    /// Sets Loading so that the Login guard in StartLaunchProcess lets the new attempt through; the
    /// default delay is 15 seconds.
    /// </summary>
    private void RestartLoginProcess(float delay = 15)
    {
        launchRetryCount++;
        UpdateCurrentState(ApplicationState.Loading);
        StartCoroutine(StartLaunchProcess(delay));
    }

    public static void LoginToFacebook(string source, System.Action<Rewards, string> handler)
    {
        sharedController.StartCoroutine(sharedController.LoginToFacebookCoroutine(source, handler));
    }

    /// <summary>
    /// Runs the Facebook UI, then, on success, links PlayFab and starts the avatar upload without
    /// waiting for it. It always collects the Facebook reward afterwards. With no error it
    /// relaunches after 1 second and does not call handler; otherwise it passes rewards and the
    /// error to handler. A cancel leaves error null and so also relaunches.
    /// </summary>
    private IEnumerator LoginToFacebookCoroutine(string source, System.Action<Rewards, string> handler)
    {
        bool done = false;
        string error = null;
        bool cancelled = false;
        Rewards rewards = null;

        FacebookManager.ShowLoginUI(delegate (FacebookSigninResult loginResult)
        {
            AnalyticsManager.LogCompletedRegistration(source, loginResult.IsSuccess);

            if (loginResult.IsSuccess)
            {
            }
            else if (loginResult.IsCancelled) {
                cancelled = true;
            }
            else
            {
                error = loginResult.ErrorMessage;
            }

            done = true;
        });

        while (!done)
        {
            yield return null;
        }

        if (!cancelled && error == null)
        {
            done = false;
            // The PlayFab result's message replaces error, so this step alone decides whether the
            // relaunch branch runs.
            PlayFabManager.ConnectToFacebook(delegate (PlayFabSigninResult result)
            {
                error = result.ErrorMessage;
                done = true;
            });

            while (!done)
            {
                yield return null;
            }
            
            // The avatar URL upload is fire-and-forget; a failure is only logged.
            FacebookManager.GetMyPictureURL(delegate(string avatarURL)
            {
                PlayFabManager.UpdateAvatarURL(avatarURL, delegate(EmptyResult result, PlayFabError err)
                                                {
                                                    if (err != null)
                                                    {
                                                        Debug.LogFormat("Failed to set playfab avatar url to {0}, message {1}", avatarURL, err.ErrorMessage);
                                                    }
                                                });
            }, AvatarWidth, AvatarHeight);
        }

        done = false;
        PlayFabManager.CollectFacebookReward(delegate (Rewards reward, PlayFabError collectError)
        {
            rewards = reward;
            if (collectError != null)
            {
                Debug.LogError(collectError.ErrorMessage);
            }
            done = true;
        });

        while (!done)
        {
            yield return null;
        }

        if (error == null) {
            RestartLoginProcess(1.0f);
        }
        else {
            handler(rewards, error);
        }
    }

	// *** Important that this one always be the previous state, not the current state.  This is because we want to run different animations
	// depending on which state you are changing from to another state.
	public static ApplicationState PreviousState
	{
		get { return sharedController.previousState; }
	}

	public static bool AllowDisplayAds
	{
		// You can use this value to enable/disable ad display in various areas of the app.
		get
		{
			// Ads stay enabled at the threshold itself: with a threshold of 5, a spend of 5 allows
			// ads and a spend of 6 disables them.
			return StatisticsManager.TotalDollarsSpent <= PlayFabManager.TitleData.configuration.settings.DisableAdsSpendThreshold;
		}
	}

	public static int LevelUpCoinReward
	{
		get { return 10; }
	}

	public static bool IsDebug
	{
		// Uses the PlayFab "Debug" player tag; CheckAppVersion uses DebugManager.IsDebug instead.
		get { return PlayFabManager.HasPlayerTag("Debug");  }
	}

	private void UpdateCurrentState(ApplicationState state)
	{
		// Setting the same state again is a no-op, so previousState is not overwritten; the screen
		// is kept awake only while in GameInProgress or Resuming.
		if (currentState != state)
		{
			previousState = currentState;
			currentState = state;

			if (currentState == ApplicationState.GameInProgress || currentState == ApplicationState.Resuming)
			{
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
			}
			else
			{
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
			}
		}
	}

	private bool ShouldWaitForLoading
	{
		get { return !SessionManager.IsFirstSession; }
	}

	public static ApplicationState State
	{
		get { return sharedController.currentState; }
	}

	public static bool IsLoading()
	{
		return sharedController.currentState == ApplicationState.Loading;
	}

	public static bool IsResuming()
	{
		return sharedController.currentState == ApplicationState.Resuming;
	}

	public static void ShowMainMenu(bool instantly=false)
	{
        // Adds elapsed whole seconds to the user's total time and stops the timer, for example a
        // start at 100.0 and a return at 165.7 add 65.
        if (InitialTime > 0) {
            float diffTime = Time.realtimeSinceStartup - InitialTime;
            User.Instance.AjustTotalTime((int)diffTime);
            InitialTime = 0;
        }

		sharedController.UpdateCurrentState(ApplicationState.MainMenu);
		SceneOverlord.Instance.ChangeScene("Menu", false);

        // An interstitial is prepared whenever the main menu is shown.
        AdManager.PrepareInterstitial(false);
    }

	public static void ExitGame(bool forfeit = false)
	{
		// Does nothing outside GameInProgress.
		if (sharedController.currentState == ApplicationState.GameInProgress)
		{

            // Leaving the tutorial before it is marked done counts as completing it. If the
            // background login has not succeeded, a new launch starts at once instead of the menu.
            if (LocalUserSettings.isRunningFTUE && !LocalUserSettings.HasRunFTUE)
            {
                LocalUserSettings.isRunningFTUE = false;
                //  User exitted FTUE early. Mark FTUE as completed.
                LocalUserSettings.HasRunFTUE = true;
                if (!sharedController.loggedin) {
                    //  You will need to log back in now.
                    sharedController.RestartLoginProcess(0);
                }
                else {
                    ShowMainMenu();
                }
            }
            else {
                ShowMainMenu();
            }
		}
	}

	public static void PlayGame(bool allowInterstitial=true)
	{
		sharedController._PlayGameType(allowInterstitial);
        // The play-time timer starts here and is read back by ShowMainMenu.
        InitialTime = Time.realtimeSinceStartup;
	}

    private void _PlayGameType(bool allowInterstitial)
    {
        SceneOverlord.Instance.ChangeScene("Backgammon", allowInterstitial);
        UpdateCurrentState(ApplicationState.GameInProgress);
        sharedController.currentState = ApplicationState.GameInProgress;
	}

	private void ResumeSavedGame()
	{
        // Any exception while loading data or selecting the location falls back to the main menu.
        try {
            loadedGameData = GameLoader.LoadGameData();

            UpdateCurrentState(ApplicationState.Resuming);
            LocationGoalManager.Instance.SetSelectedLocation(loadedGameData.locationId);
            SceneOverlord.Instance.ChangeScene("Backgammon", false);
        } catch {
            ShowMainMenu(true);
        }
	}

    public static void ResumeTestGame(string testBoardName)
    {
        sharedController._ResumeTestGame(testBoardName);
    }

    /// <summary>
    /// Builds game data from the board name and uses its location if it has one. If no location
    /// ends up selected, or the selected one is locked, it falls back to the highest unlocked
    /// location.
    /// </summary>
    private void _ResumeTestGame(string testBoardName)
    {
        loadedGameData = new GameData(testBoardName);

        UpdateCurrentState(ApplicationState.Resuming);

        LocationGoalManager locationManager = LocationGoalManager.Instance;

        if (loadedGameData.locationId != null)
        {
            locationManager.SetSelectedLocation(loadedGameData.locationId);
        }

        Location currentLocation = locationManager.GetSelectedLocation();
        if (currentLocation == null || currentLocation.Locked)
        {
            locationManager.SetSelectedLocation(LocationGoalManager.HighestUnlockedLocation);
        }

        SceneOverlord.Instance.ChangeScene("Backgammon", false);
    }

    private void _RunAfterDelay(float delay, Action action)
    {
        StartCoroutine(RunAfterDelayCoroutinue(delay, action));
    }

    /// <summary>
    /// Uses WaitForSeconds, so the wait runs on scaled time and only while the shared controller
    /// exists.
    /// </summary>
    private IEnumerator RunAfterDelayCoroutinue(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    public static void RunAfterDelay(float delay, Action action)
    {
        sharedController._RunAfterDelay(delay, action);
    }
}
