using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;
using PlayFab;

public class AppsFlyerManager : MonoBehaviour
{
    private static AppsFlyerManager sharedAppsFlyerManager = null;
    private static AppsFlyerImpl sharedImplementation;
    private static AppsFlyerImpl sharedManager {
        get {
            if (sharedImplementation == null) {
                #if UNITY_ANDROID
                sharedImplementation = new AppsFlyerAndroid();
                #elif UNITY_EDITOR
                sharedImplementation = new AppsFlyerEditor();
                #else
                sharedImplementation = new AppsFlyerEditor();
                #endif
            }

            return sharedImplementation;
        }
    }

    private const string GoogleLicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    public string AppleAppId = string.Empty;
    public string AppsFlyerDevKey = string.Empty;

    private void Awake()
    {
        if (sharedAppsFlyerManager != null)
        {
            Destroy (gameObject);
            return;
        }
            
        sharedAppsFlyerManager = this;
        GameObject.DontDestroyOnLoad (gameObject);
    }

    public static void TrackRichEvent (string eventName, Dictionary<string, string> parameters) {
        sharedManager.TrackRichEvent (eventName, parameters);
    }
    
    void Start()
    {
        sharedManager.Start (AppsFlyerDevKey, AppleAppId, SystemInfoManager.BundleIdentifier);

        NotificationManager.AddObserver("rewardedVideoCompleted", (n) => {
            float revenue = (float)PlayFabManager.TitleData.configuration.adConfiguration.RewardedVideoValue / 1000;
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("af_currency", "USD");
            eventValue.Add("af_revenue", revenue.ToString(CultureInfo.InvariantCulture));
            eventValue.Add("af_quantity", "1");

            AppsFlyer.trackRichEvent("ad_watched", eventValue);
        });

        NotificationManager.AddObserver("interstitialAdCompleted", (n) => {
            float revenue = (float)PlayFabManager.TitleData.configuration.adConfiguration.InterstitialAdValue / 1000;
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("af_currency", "USD");
            eventValue.Add("af_revenue", revenue.ToString(CultureInfo.InvariantCulture));
            eventValue.Add("af_quantity", "1");

            AppsFlyer.trackRichEvent("ad_watched", eventValue);
        });

        NotificationManager.AddObserver("FacebookUserStateUpdated", (n) => {
            string eventName = "af_complete_registration";
            
            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            eventValues.Add("af_registration_method", "Facebook");

            AppsFlyer.trackRichEvent (eventName, eventValues);
        });
    }

    void OnApplicationPause(bool isPaused) {
        sharedManager.OnApplicationPause (isPaused);
    }

    private abstract class AppsFlyerImpl {
        protected AppsFlyerImpl () {}

        public virtual void Start(String devKey, String appId, String bundleId) {}
        public virtual void OnApplicationPause (bool isPaused) {}
        public virtual void TrackRichEvent (string eventName, Dictionary<string, string> parameters) {}
        protected String getRevString (decimal purchasePrice) {
            return (purchasePrice * 0.7M).ToString("F3", CultureInfo.InvariantCulture);
        }
    }

    private class AppsFlyerEditor : AppsFlyerImpl {
        public AppsFlyerEditor () {}
    }

    private class AppsFlyerAndroid : AppsFlyerImpl {
        public AppsFlyerAndroid () {}
        public override void Start(String devKey, String appId, String bundleId) {
            AppsFlyer.init (devKey);
            AppsFlyer.setAppID (bundleId);

            if (UnityEngine.Debug.isDebugBuild)
                AppsFlyer.setIsDebug (true);

            AppsFlyer.getConversionData ();

            AppsFlyer.trackAppLaunch ();

            AppsFlyer.createValidateInAppListener ("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");

            AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");

            NotificationManager.AddObserver("StoreManagerProductPurchased", (n) => {
                PurchaseEventArgs args = n.data as PurchaseEventArgs;
                StoreReceipt receipt = new StoreReceipt(args.purchasedProduct);

                if (SystemInfoManager.IsRunTimeGooglePlay)
                {
                    AppsFlyer.validateReceipt(GoogleLicenseKey, receipt.Receipt, receipt.Signature, getRevString (receipt.purchasePrice), receipt.currencyCode, new Dictionary<string, string>());
                }
                else if (SystemInfoManager.IsRuntimeAmazon)
                {
                    Dictionary<string, string> eventValue = new Dictionary<string, string>();
                    eventValue.Add("af_currency", args.purchasedProduct.metadata.isoCurrencyCode);
                    eventValue.Add("af_revenue", getRevString (args.purchasedProduct.metadata.localizedPrice));
                    eventValue.Add("af_quantity", "1");

                    AppsFlyer.trackRichEvent("af_purchase", eventValue);
                }
            });
        }

        public override void OnApplicationPause(bool isPaused) {
            if (!isPaused)
                AppsFlyer.trackAppLaunch ();
        }

        public override void TrackRichEvent (string eventName, Dictionary<string, string> parameters) {
            AppsFlyer.trackRichEvent (eventName, parameters);
        }
    }
}
