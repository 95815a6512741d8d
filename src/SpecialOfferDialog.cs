/*
 * Presents a timed store offer built from PlayFab item data. Show plays one of two transitions
 * depending on the trigger, then instantiates the dialog from an asset bundle and hands it the
 * trigger, offer, custom data and handler. Start fills the labels from localized keys and the
 * matching store product, Update counts down to the offer's expiration, and Purchase runs a
 * coroutine that waits on PurchaseManager and reacts to its result. Dismiss is overridden, so the
 * handler runs whenever Dismiss is called, including after a successful purchase and on expiry.
 */
using System;
using System.Collections;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;

public class SpecialOfferDialog : PresentableCanvas
{
    [SerializeField] TMP_Text offerBodyText;
    [SerializeField] TMP_Text offerAmountText;
    [SerializeField] TMP_Text offerBadgeText;
    [SerializeField] TMP_Text offerButtonText;

    [SerializeField] GameObject timeRemainingFrame;
    [SerializeField] TMP_Text timeRemainingText;
    
    private Action completionHandler;
    private SpecialOfferTrigger trigger;
    private ItemInstance offer;
    private OfferCustomData customData;

    public static void Show(SpecialOfferTrigger trigger, ItemInstance offer, OfferCustomData customData, AssetBundle assetBundle, string prefabPath, Action handler = null)
    {
        if (trigger == SpecialOfferTrigger.InsufficientFunds) {
            AppVfxManager.ShowTransitionInsufficientFunds(() => {
                _Show(trigger, offer, customData, assetBundle, prefabPath, handler);
            });
        } else {
            AppVfxManager.ShowTransition(() => {
                _Show(trigger, offer, customData, assetBundle, prefabPath, handler);
            });
        }
    }
    private static void _Show(SpecialOfferTrigger trigger, ItemInstance offer, OfferCustomData customData, AssetBundle assetBundle, string prefabPath, Action handler = null)
    {
        // The instantiation runs inside a further ShowTransition callback, so the dialog appears
        // only once that transition calls back.
        AppVfxManager.ShowTransition(() => {
            var prefab = assetBundle.LoadAsset<GameObject>(prefabPath);
                
            var popup = Instantiate(prefab);
            var dialog = popup.GetComponent<SpecialOfferDialog>();
            dialog.trigger = trigger;
            dialog.offer = offer;
            dialog.customData = customData;
            dialog.completionHandler = handler;
        });
    }
    
    private void Start()
    {
        if (offerButtonText != null) {
            // Without a buyButtonKey this sets the generic header text, which the price may
            // replace at the end of Start.
            if(!string.IsNullOrEmpty(customData.buyButtonKey))
            {
                offerButtonText.text = LocalizationManager.GetLocalizedString(customData.buyButtonKey);
            }
            else
            {
                offerButtonText.text = LocalizationManager.GetLocalizedString("STRING_OFFER_STORE_HEADER");
            }
        }

        if (offerBodyText != null) {
            offerBodyText.text = LocalizationManager.GetLocalizedString(customData.bodyTextKey);
        }

        var storeProduct = StoreManager.GetStoreProduct(customData.purchaseItem);
        if (offerBadgeText != null && storeProduct != null) {
            var promoText = PurchaseManager.GetItemPromoText(storeProduct.catalogItem);
            offerBadgeText.text = LocalizationManager.GetLocalizedString("STRING_OFFER_BONUS_TEXT", promoText);
        }

        uint amount = 0;
        // Shows the amount of the "SC" bundled currency; if the bundle has no such entry, the
        // label keeps its prefab text.
        if (offerAmountText != null && storeProduct != null && storeProduct.catalogItem.Bundle.BundledVirtualCurrencies.TryGetValue("SC", out amount)) {
            offerAmountText.text = LocalizationManager.GetLocalizedString("STRING_CURRENCY_ICON", amount.ToStringC());
        }

        if (timeRemainingFrame != null) {
            // Stays hidden unless Update finds an offer with an expiration.
            timeRemainingFrame.SetActive(false);
        }

        // Runs after the header text set above, so with no buyButtonKey and a known product, the
        // price string replaces it.
        if (offerButtonText != null && storeProduct != null && string.IsNullOrEmpty(customData.buyButtonKey)) {
            offerButtonText.text = storeProduct.priceString;
        }
    }

    private void Update()
    {
        if (timeRemainingFrame != null && timeRemainingText != null && offer != null && offer.Expiration != null) {
            timeRemainingFrame.SetActive(true);
            // Hours are floored from TotalHours, so they can exceed 23: with 27 h 5 min 9 s left,
            // the arguments are 27, 5, 9.
            var timeRemaining = offer.Expiration.Value.ToUniversalTime() - DateTime.UtcNow;
            if (timeRemaining.TotalSeconds <= 0) {
                Dismiss();
            }
            timeRemainingText.text = LocalizationManager.GetLocalizedString("STRING_TIMEDOFFER_TIMELEFT", new object[] {Mathf.FloorToInt((float) timeRemaining.TotalHours), timeRemaining.Minutes, timeRemaining.Seconds});
        }
    }

    public void Purchase()
    {
        StartCoroutine(HandlePurchase());
    }

    private IEnumerator HandlePurchase()
    {
        PurchaseResult purchaseResult = null;
        bool done = false;
        var overlay = ActivityOverlay.Show();
        PurchaseManager.MakeSpecialOfferPurchase(trigger.ToString(), offer, customData, delegate(PurchaseResult result) {
            purchaseResult = result;
            done = true;
        });

        // Polls once per frame until the purchase callback sets done; purchaseResult is read only
        // after that.
        while (!done) {
            yield return null;
        }

        overlay.Dismiss();

        // A cancellation shows a message and ends the coroutine without dismissing, so the offer
        // stays open.
        if (purchaseResult.isCancelled) {
            ErrorDialog.Show(LocalizationManager.GetLocalizedString("STRING_OFFER_PURCHASE_CANCELLED"));
            yield break;
        }
        

        if (purchaseResult.isError) {
            ErrorDialog.Show(purchaseResult.ErrorMessage);
        } else if (purchaseResult.inProgress) {
            ErrorDialog.Show("An error occurred: cannot support InProgress purchase transactions");
        } else if (purchaseResult.isSuccess) {
            // The canvas is hidden, not destroyed, while the reward plays; Dismiss runs only after
            // the yielded reward coroutine finishes.
            GetComponent<Canvas>().enabled = false;
            yield return MainMenuVfxManager.ShowCashReward((int) purchaseResult.bundleInfo.BundledVirtualCurrencies["SC"]);
            Dismiss();
        }
    }

    public override void Dismiss()
    {
        if (completionHandler != null) {
            // The handler runs before the base class closes the dialog.
            completionHandler();
        }
        base.Dismiss();
    }
}
