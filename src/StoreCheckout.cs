/*
 * Runs store purchases along two payment paths: coin-priced products go straight to a PlayFab item
 * purchase, and real-money products go through the Purchaser singleton. Start makes sure the
 * Purchaser gets initialized once the catalog has products, and subscribes to its static result
 * events. Every outcome ends in RaisePurchaseSuccedded or RaisePurchaseFailed, which hide the
 * loading objects, invoke the inspector UnityEvents and re-raise this class's own static events.
 * Before each attempt the success popup gets an image and a hide rule chosen from the product's
 * tags.
 */
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Events;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.Store;


using System;
using PlayFab;

public class StoreCheckout : MonoBehaviour
{
    [SerializeField] UnityEvent onNotEnoughCoins;
    [SerializeField] UnityEvent onFailToPurchase;
    [SerializeField] UnityEvent onPurchaseComplete;
	[SerializeField] UnityEvent onFirstPurchaseComplete;
    [SerializeField] GameObject buyLoading;
	[SerializeField] GameObject buyLoading_PowerUp;

    PlayFabCatalog catalog;
    [SerializeField] SuccessPopupSupport successPopupSupport;
	[SerializeField] FirstPurchaseGift firstPurchasePopup;

    /// <summary>
    /// Static, so listeners hear about the outcomes of every StoreCheckout without holding a
    /// reference to one.
    /// </summary>
    public static event Action PurchaseFailed;
    public static event Action PurchaseSuccedded;

	public bool IsInitialized
	{
		get
		{
			return Purchaser.IsInitialized;
		}
	}

    void Start()
    {
        // IsInitialized reflects Purchaser, so this block only runs while the purchaser is not
        // initialized yet, as on first load. Once it is, the block is skipped.
        if (!IsInitialized)
        {
            catalog = PlayFabCatalog.Instance;
            if (catalog.HasItens)
            {
                InitializePurchaser();
            }
            else
            {
                // Deferred until the catalog reports its items; OnDestroy removes this handler
                // again.
                catalog.onGotItens += InitializePurchaser;
            }
        }

	    // Subscribed even when this instance skipped initialization; because the Purchaser events
	    // are static, every live StoreCheckout that ran Start reacts to each real-money result.
	    Purchaser.PurchaseFailed += StoreCheckout_PurchaseFailed;
	    Purchaser.PurchaseSuccedded += StoreCheckout_ItemBought;
    }

    /// <summary>
    /// catalog stays null when Start found the Purchaser already initialized, hence the check.
    /// </summary>
    void OnDestroy()
    {
        Purchaser.PurchaseFailed -= StoreCheckout_PurchaseFailed;
        Purchaser.PurchaseSuccedded -= StoreCheckout_ItemBought;
        if (catalog != null)
        {
            catalog.onGotItens -= InitializePurchaser;
        }
    }


    void InitializePurchaser()
    {
        Purchaser.Initialize(catalog.GetAllProducts());
    }

    public void StartLoading()
    {
        if (buyLoading != null)
        {
            buyLoading.SetActive(true);
        }

		if (buyLoading_PowerUp != null)
		{
			buyLoading_PowerUp.SetActive(true);
		}
    }

    public void DismissLoading()
    {
        if (buyLoading != null)
        {
            buyLoading.SetActive(false);
        }

		if (buyLoading_PowerUp != null)
		{
			buyLoading_PowerUp.SetActive(false); 
		} 
    }

    private void StoreCheckout_PurchaseFailed()
    {
       RaisePurchaseFailed();
    }    

    void StoreCheckout_ItemBought()
    {
		RaisePurchaseSuccedded();
    }

    /// <summary>
    /// The popup is filled before the outcome is known. Coin products are checked against the local
    /// coin balance first: with 300 coins, a product priced 500 fails at once through
    /// onNotEnoughCoins, with no server call. Real-money products need an initialized Purchaser;
    /// otherwise the method returns with no loading shown and no event raised.
    /// </summary>
    public void TryToBuy(ProductModel product)
    {
        PurchaseItemRequest request = new PurchaseItemRequest();
        request.ItemId = product.id;
        request.Price = (int)product.price;
        request.CatalogVersion = "Main";
        var userCoins = User.Instance.GetCoins();

        PopulateSuccessPopup(product);

        if (product.useCoins)
        {
            if (userCoins >= product.price)
            {
                if (buyLoading_PowerUp != null)
                {
                    buyLoading_PowerUp.SetActive(true);
                }
                request.VirtualCurrency = "CO";


                BuyWithVirtualMoney(request);
            }
            else
            {
                onNotEnoughCoins.Invoke();
                RaisePurchaseFailed();
            }
        }
        else
        {
            if (IsInitialized)
            {
                if (buyLoading != null)
                {
                    buyLoading.SetActive(true);
                }
                Purchaser.Instance.TryToBuy(product);
            }
        }
    }

    /// <summary>
    /// The success callback reloads the inventory and logs the item, then reports success with
    /// usedRealMoney false, so a coin purchase never takes the first-purchase branch.
    /// </summary>
    void BuyWithVirtualMoney(PurchaseItemRequest request)
    {
        PlayFabClientAPI.PurchaseItem(request, (result) =>
        {
            PlayFabManager.ReloadInventory();
            AnalyticsManager.Log_PowerUp_Purchased(request.ItemId);
            RaisePurchaseSuccedded(false); 
        }, (error) =>
        {
            Debug.LogError(error.ErrorMessage);
            RaisePurchaseFailed();
        });
    }

    /// <summary>
    /// Loading objects are hidden first. onFirstPurchaseComplete replaces onPurchaseComplete only
    /// for real-money purchases where User.CheckFirstPurchase returns true; the Purchaser handler
    /// reaches here with the default true.
    /// </summary>
    private void RaisePurchaseSuccedded(bool usedRealMoney = true)
    {
        DismissLoading();

		if (usedRealMoney && User.Instance.CheckFirstPurchase())
		{
			onFirstPurchaseComplete.Invoke();
		}
		else
		{
			onPurchaseComplete.Invoke();
		}
        

        if (PurchaseSuccedded != null)
        {
            PurchaseSuccedded();
        }
    }
    private void RaisePurchaseFailed()
    {
        DismissLoading();
        onFailToPurchase.Invoke();

        if (PurchaseFailed != null)
        {
            PurchaseFailed();
        }
    }

    void PopulateSuccessPopup(ProductModel product)
    {
        if (successPopupSupport == null)
            return;
        
        FilterTypeSuccessPopup(product);
    }

    /// <summary>
    /// PowerUp is tested before Bundle and Coins, and within it WildDice, Reroll, Double_6 and
    /// Double_XP in that order, so the first match picks the panel type; with no match the image is
    /// left unchanged. For tags PowerUp, Reroll and SpecialOffer, the Reroll image is set and both
    /// popups get hideAfter false.
    /// </summary>
    void FilterTypeSuccessPopup(ProductModel obj)
    {
        string imageID = string.Empty;

        if (obj.image != null)
        {
            imageID = obj.image.imageID;
        }

        if (obj.tags.Contains<string>("PowerUp"))
        {
            if (obj.tags.Contains<string>("WildDice"))
            {
                successPopupSupport.UpdateImage(StorePanelType.WildDice, imageID);
            }
            else if (obj.tags.Contains<string>("Reroll"))
            {
                successPopupSupport.UpdateImage(StorePanelType.Reroll, imageID);
            }
            else if (obj.tags.Contains<string>("Double_6"))
            {
                successPopupSupport.UpdateImage(StorePanelType.DoubleSix, imageID);
            }
            else if (obj.tags.Contains<string>("Double_XP"))
            {
                successPopupSupport.UpdateImage(StorePanelType.DoubleXP, imageID);
            }

        }
        else if (obj.tags.Contains<string>("Bundle"))
        {
            successPopupSupport.UpdateImage(StorePanelType.Bundle, imageID);
        }
        else if (obj.tags.Contains<string>("Coins"))
        {
            successPopupSupport.UpdateImage(StorePanelType.Coins, imageID);
        }

		if (obj.tags.Contains<string>("SpecialOffer"))
		{
            successPopupSupport.hideAfter = false;

            if (firstPurchasePopup != null)
            {
                firstPurchasePopup.hideAfter = false;
            }
		}
		else
		{
			successPopupSupport.hideAfter = true;

            if (firstPurchasePopup != null)
            {
                firstPurchasePopup.hideAfter = true;
            }
		}
    }
}
