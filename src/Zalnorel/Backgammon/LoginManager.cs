/*
 * Runs sign-in as a coroutine on a persistent singleton and reports the outcome through events.
 * LoginUser signs in either through Facebook and then PlayFab with that account, or straight to
 * PlayFab. On success, it waits in turn for user data, last games info, the catalog, store setup
 * and server time before telling User it is logged in. Sign-in callbacks write the shared error
 * field, which StartLoginProcess reads afterwards to raise OnLoginFailed or OnLoginSucceeded.
 */
using UnityEngine;
using System;
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;

namespace Zalnorel.Backgammon
{
    public class LoginManager : MonoBehaviour
    {
        public const int AvatarWidth = 128;
        public const int AvatarHeight = 128;

        private static LoginManager instance;
        public static LoginManager Instance { get { return instance; } }

        public event Action OnFacebookLoginCancelled;
        public event Action<string> OnLoginFailed;
        public event Action OnLoginSucceeded;

        public bool Executing { get; private set; }
        public bool LoggedIn { get; private set; }

        private string error;
        private int loginRetryCount;

        private string ResetButtonText
        {
            get { return LocalizationManager.GetLocalizedString("STRING_RESET_CONFIRM"); }
        }

        private string ResetCancelButtonText
        {
            get { return LocalizationManager.GetLocalizedString("STRING_RESET_CANCEL"); }
        }

        private string[] ResetAndCancelButtons
        {
            get { return new string[] { ResetCancelButtonText, ResetButtonText }; }
        }

        void Awake()
        {
            // A second copy destroys itself, so the first registered instance persists across
            // scene loads.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Returns at once; the result arrives only through OnLoginSucceeded or OnLoginFailed.
        /// </summary>
        public void StartLogin(bool hasLaunched)
        {
            StartCoroutine(StartLoginProcess(hasLaunched));
        }

        private IEnumerator StartLoginProcess(bool hasLaunched, float delay = 0f)
        {
            // Cleared so an error from an earlier attempt is not reported for this one.
            error = null;
            yield return LoginUser(hasLaunched);
            if (error != null)
            {
                OnLoginFailed.Invoke(error);
                yield break;
            }
            OnLoginSucceeded.Invoke();
        }

        private IEnumerator LoginUser(bool launched)
        {
            Debug.Log("LoginUser");
            error = null;

            // The Facebook path is taken when either the local flag or PlayFab says the player
            // used Facebook before; otherwise a plain PlayFab sign-in runs.
            if (LocalUserSettings.HasLoggedIntoFacebook || PlayFabManager.HasLoggedInWithFacebook)
            {
                yield return LoginToFacebook();
                if (error == null)
                {
                    LogLaunchEvent("Launch_3_FB", launched);
                    // Set right after Facebook succeeds and before the PlayFab step, so later
                    // launches take this path even if PlayFab sign-in fails.
                    LocalUserSettings.HasLoggedIntoFacebook = true;
                    yield return LoginToPlayFabWithFacebook();
                    if (error == null)
                    {
                        LogLaunchEvent("Launch_4_PF", launched);
                    }
                    // Runs whenever Facebook sign-in succeeded, whatever the PlayFab result, and
                    // is not waited on.
                    UpdateFacebookAvatarURL();
                }
            }
            else
            {
                yield return LoginToPlayFab();
                if (error == null)
                {
                    LogLaunchEvent("Launch_4_PF", launched);
                }
            }

            // Each step below starts an async call and polls a local flag once per frame. The
            // coroutine moves on only after each callback has fired, and the callback results are
            // not checked.
            if (error == null)
            {
                bool done = false;
                PlayFabManager.ReloadUserData((string response) => {
                    done = true;
                });
                while (!done)
                {
                    yield return null;
                }

                done = false;
                Persistence.LastGamesInfo.LoadData(() => {
                    done = true;
                });
                while (!done)
                {
                    yield return null;
                }

                done = false;
                PlayFabCatalog.Instance.GetCatalogItems(() => {
                    done = true;
                });
                while (!done)
                {
                    yield return null;
                }

                done = false;
                // Subscribing before Initialize ensures a completion event raised during that call
                // is not missed; the handler is removed once it fired, so logins don't pile them up.
                Action onPurchaserInitialized = () => {
                    done = true;
                };
                Store.Purchaser.PurchaserInitialized += onPurchaserInitialized;
                // The purchaser is given every product from the catalog loaded just before, so the
                // catalog wait must come first.
                Store.Purchaser.Initialize(PlayFabCatalog.Instance.GetAllProducts());
                while (!done)
                {
                    yield return null;
                }
                Store.Purchaser.PurchaserInitialized -= onPurchaserInitialized;

                done = false;
                PlayFabTimer.GetServerTime((DateTime time, PlayFabError timeError) => {
                    done = true;
                });
                while (!done)
                {
                    yield return null;
                }

                User.Instance.LoggedIn();
                if (error == null)
                {
                    LogLaunchEvent("Launch_5_Progression", launched);
                }
            }

            if (error != null)
            {
                Debug.LogFormat("Login user error: {0}", error, launched);
            }
            Debug.Log("LoginUser: done");
        }

        private IEnumerator LoginToFacebook()
        {
            bool done = false;
            bool hasInvalidToken = false;

            // SignIn returns whether a sign-in is under way. When it returns false, the wait is
            // skipped and the code goes straight to the signed-in check.
            bool isSigningIn = FacebookManager.SignIn((FacebookSigninResult result) => {
                hasInvalidToken = result.IsInvalidToken;
                error = result.ErrorMessage;
                done = true;
                if (result.error != null)
                {
                    AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.FacebookSigninError, result.error.code.ToString());
                }
                if (result.IsInvalidToken)
                {
                    // Logging out drops the invalid token before the login UI below is shown.
                    Facebook.Unity.FB.LogOut();
                }
            });

            while (isSigningIn && !done)
            {
                // Losing reachability ends the wait with a "No Connection" error instead of
                // waiting for the callback.
                if (!SystemInfoManager.IsReachable)
                {
                    error = "No Connection";
                    break;
                }
                yield return null;
            }

            if (error == null)
            {
                // The login UI appears only when the silent sign-in reported no error but gave no
                // usable session, because of an invalid token or no signed-in user.
                if (hasInvalidToken || !FacebookManager.IsSignedIn)
                {
                    done = false;
                    FacebookManager.ShowLoginUI((FacebookSigninResult result) => {
                        Debug.LogFormat("Facebook login ui complete with result: {0}", result.ToJson());
                        // Cancelling sets an error, so the whole login fails after
                        // OnFacebookLoginCancelled is raised.
                        if (result.IsCancelled)
                        {
                            Debug.Log("Facebook login was cancelled");
                            error = "Facebook Login was cancelled";
                            OnFacebookLoginCancelled.Invoke();
                            done = true;
                        }
                        else
                        {
                            if (result.error != null)
                            {
                                AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.FacebookLoginUI, result.error.code.ToString());
                            }
                            error = result.ErrorMessage;
                            done = true;
                        }
                    });
                    while (!done)
                    {
                        yield return null;
                    }
                }
            }
        }

        private IEnumerator LoginToPlayFabWithFacebook()
        {
            bool done = false;
            PlayFabManager.SigninWithFacebook((PlayFabSigninResult result) => {
                error = result.ErrorMessage;
                if (error != null)
                {
                    // A banned account still fails the login through error but is not reported as
                    // a launch failure.
                    bool isBanned = result.error.Error == PlayFabErrorCode.AccountBanned;
                    if (!isBanned)
                    {
                        AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.PlayFabSigninWithFacebook, result.error.Error.ToString());
                    }
                }
                done = true;
            });
            while (!done)
            {
                yield return null;
            }
        }

        private IEnumerator LoginToPlayFab()
        {
            bool done = false;
            PlayFabManager.Signin((PlayFabSigninResult result) => {
                error = result.ErrorMessage;
                if (error != null)
                {
                    // As in the Facebook variant, a ban is not reported; other failures also log
                    // the FTUE launch-screen event with the error text.
                    bool isBanned = result.error.Error == PlayFabErrorCode.AccountBanned;
                    if (!isBanned)
                    {
                        AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.PlayFabSignin, result.error.Error.ToString());
                        AnalyticsManager.Log_FTUE_ShowLaunchScreen(result.error.ToString());
                    }
                }
                done = true;
            });
            while (!done)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Fetches a 128 by 128 picture URL and stores it on the PlayFab profile; failures are only
        /// logged.
        /// </summary>
        private void UpdateFacebookAvatarURL()
        {
            FacebookManager.GetMyPictureURL((string avatarURL) => {
                PlayFabManager.UpdateAvatarURL(avatarURL, (EmptyResult result, PlayFabError err) => {
                    if (err != null)
                    {
                        Debug.LogFormat("Failed to set playfab avatar url to {0}, message {1}", avatarURL, err.ErrorMessage);
                    }
                });
            }, AvatarWidth, AvatarHeight, null);
        }

        private void LogLaunchEvent(string eventName, bool launched)
        {
            // Launch events are logged only when launched is false, each tagged with
            // loginRetryCount.
            if (!launched)
            {
                AnalyticsManager.Log_LaunchPerformanceEvent(eventName, loginRetryCount);
            }
        }
    }
}
