/*
 * A debug dialog opened by instantiating a prefab from Resources. Its handlers show the review
 * prompt and send a test notification. They also grant offers, send an app invite, play a test
 * rewarded ad, and reset the application after confirmation.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using Newtonsoft.Json;
using Zalnorel.Backgammon.Persistence;
using Zalnorel.Backgammon.Review;
using Zalnorel.Backgammon;

public class DebugConsole : PresentableCanvas
{
    public DebugConsole()
    {
    }

    public static void Show()
    {
        var prefab = Resources.Load<GameObject>("Prefabs/Dialogs/DebugConsole");
        Instantiate(prefab);
    }

    public void ShowReviewMe()
    {
        Debug.Log("Showing review");
        ReviewManager.ShowReviewPresentation(null);
        this.Dismiss();
    }

    public void Stores_PushRegister()
    {
    }

    public void Stores_SendTestNotification()
    {
        PlayFabManager.SendTestNotification();
    }

    private void GrantOffer(string offerId)
    {
        // The activity overlay stays up until the grant callback runs; a non-null error string
        // opens an error dialog.
        var overlay = ActivityOverlay.Show(null);

        PlayFabManager.GrantOffer(offerId, (string error) =>
        {
            overlay.Dismiss();

            if (error != null)
            {
                ErrorDialog.Show(error);
            }
        });
    }

    public void Other_SendAppInvite()
    {
        FacebookManager.SendAppInvite(null);
    }

    public void Other_ShowTestRewardedVideo()
    {
        // Logs the error on failure, or the reward count on success.
        AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.Test, (string error, int count) =>
        {
            if (error != null)
            {
                Debug.Log(error);
            }
            else
            {
                Debug.LogFormat("Reward: {0}", count);
            }
        });
    }

    public void Other_Crash()
    {
    }

    public void Other_ResetApplication()
    {
        // The application resets only when the dialog reports true.
        ResetDialog.Show((bool reset) =>
        {
            if (reset)
            {
                AppController.ResetApplication();
            }
        });
    }
}
