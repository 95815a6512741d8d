/*
 * Gives scene UI two Facebook login entry points and reports progress through inspector-assigned
 * events. Each entry point opens the login UI only when no Facebook session exists, and it records
 * whether the attempt is incentivized. After a successful sign-in it waits for user data, links
 * PlayFab, fires the matching logged-in event, then restarts the user and the app's login.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zalnorel.Backgammon;

public class FacebookFacade : MonoBehaviour
{
    [SerializeField] private UnityEvent onLoggedIn;
    [SerializeField] private UnityEvent onIncentivizedLoggedIn;
    [SerializeField] private UnityEvent onLoginProcessStarted;
    [SerializeField] private UnityEvent onLoadingFacebook;
    [SerializeField] private UnityEvent onLoadingFacebookFailed;

    public GameObject playfabPrefab;

    /// <summary>
    /// Set on every attempt; it decides which success event SuccessActions fires.
    /// </summary>
    bool incentivized = false;

    public void Loggin()
    {
        if (!FacebookManager.IsSignedIn)
        {
            incentivized = false;
            FacebookManager.ShowLoginUI(FacebookResult); //This trigger the done through the other task
            onLoginProcessStarted.Invoke();
        }
    }

    public void IncentivizedLoggin()
    {
        if (!FacebookManager.IsSignedIn)
        {
            incentivized = true;
            FacebookManager.ShowLoginUI(FacebookResult); //This trigger the done through the other task
            onLoginProcessStarted.Invoke();
        }
    }

    void FacebookResult(FacebookSigninResult result)
    {
        if (result.IsSuccess) {
            StartCoroutine(WaitUntilLoaded());
        }
        else
        {
            onLoadingFacebookFailed.Invoke();
        }
    }

    /// <summary>
    /// Polls at each end of frame while user data loads. PlayFab is linked only if Facebook ends up
    /// Ready; any other end state invokes no further event.
    /// </summary>
    private IEnumerator WaitUntilLoaded()
    {
        onLoadingFacebook.Invoke();
        while (FacebookManager.State == FacebookManager.ManagerState.LoadingUserData)
        {
            yield return new WaitForEndOfFrame();
        }

        if (FacebookManager.State == FacebookManager.ManagerState.Ready)
        {
            PlayFabManager.ConnectToFacebook((PlayFabSigninResult s) => SuccessActions(s.IsSuccess));
        }
    }

    private void SuccessActions(bool success)
    {
        print(success);

        if (success)
        {
            if (incentivized)
            {
                onIncentivizedLoggedIn.Invoke();
            }
            else
            {
                onLoggedIn.Invoke();
            }
            // The user is restarted before AppController.RestartGame relaunches the login flow.
            User.Instance.Restart();
            AppController.RestartGame();
        }
        else
        {
            onLoadingFacebookFailed.Invoke();
        }
    }
}
