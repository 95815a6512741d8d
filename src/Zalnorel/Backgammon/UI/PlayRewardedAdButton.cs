/*
 * Button offering a rewarded video for coins. It stays visible only while an ad is available for
 * the currency-drip placement, rechecking on each rewardedVideoAvailable notification, and its
 * label shows the coin reward read from the catalog. ShowVideo starts the ad and hides the button.
 * The completion callback then raises OnAdError or OnAdCompletion and logs the result.
 */
namespace Zalnorel.Backgammon.UI
{
    using System;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    public class PlayRewardedAdButton : MonoBehaviour
    {
        public UnityEvent OnAdCompletion;
        public UnityEvent OnAdError;

        public TextMeshProUGUI coinsText;
        private string earnCoinsString = "STRING_FTUE_EARN";

        private void Start()
        {
            VerifyAvaiability();
            NotificationManager.AddObserver("rewardedVideoAvailable", OnVideoAvailable);

            UpdateStringValue();

        }
        private void UpdateStringValue()
        {
            try
            {
                if (coinsText != null)
                {
                    var rewardedVideoProds = PlayFabCatalog.Instance.GetProducts(new string[] { "Backgammon.CVA.VideoReward" });
                    // If the catalog has no such product, the label shows 0 coins.
                    float bundledCoinsValue = 0;
                    if (rewardedVideoProds.Count > 0)
                        bundledCoinsValue = rewardedVideoProds[0].CatalogRef.Bundle.BundledVirtualCurrencies["CO"];

                    coinsText.text = LocalizationManager.GetLocalizedString(earnCoinsString);
                    // The localized text is used as a format string, with the coin amount filling
                    // its first placeholder.
                    coinsText.text = string.Format(coinsText.text, bundledCoinsValue);

                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing currency key in the bundle, falls back to a label
                // with no amount.
                Debug.LogError("Error while trying to set the value for coins given per Rewarded Ad! Will change text to generic without value. " + e.ToString());
                if (coinsText != null)
                    coinsText.text = LocalizationManager.GetLocalizedString("STRING_FTUE_GETCOINS");
            }
        }

        private void OnDestroy()
        {
            NotificationManager.RemoveObserver(this);
        }

        public void ShowVideo()
        {
            AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip, AdCompletionHandler);

            // The button hides as soon as the ad is requested, and availability notifications can
            // show it again.
            DeactivateButton();
        }

        void AdCompletionHandler(string error, int amount)
        {
            // A non-null error string means failure and is shown in an ErrorDialog. amount is not
            // read in either branch.
            if (error != null)
            {
                ErrorDialog.Show(error);
                this.OnAdError.Invoke();

                AnalyticsManager.Log_RV_Watched(false, "None");
            }
            else
            {
                this.OnAdCompletion.Invoke();
                AnalyticsManager.Log_RV_Watched(true, "Coins");
            }
        }

        void OnVideoAvailable(Notification notification)
        {
            VerifyAvaiability();
        }

        void VerifyAvaiability()
        {
            // Toggles only when the active state and ad availability differ, so the object ends up
            // active exactly when an ad is available.
            if (gameObject.activeSelf != AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip))
            {
                gameObject.SetActive(!gameObject.activeSelf);
            }
        }

        private void DeactivateButton()
        {
            this.gameObject.SetActive(false);
        }
    }
}
