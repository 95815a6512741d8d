using UnityEngine;
using UnityEngine.Events;

using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using PlayFab.ClientModels;

/// <summary>
/// Platform store base; the subclass added last in Load becomes the shared instance through Awake.
/// </summary>
public abstract class StoreManager : MonoBehaviour {

	public const string FreeStoreAdWatched = "FreeStoreAdWatched";
	public const string StoreManagerProductsUpdatedNotification = "StoreManagerProductsUpdated";
	public const string ProductPurchasedNotification = "StoreManagerProductPurchased";

	public enum State {
		Initialized,
		Loading,
		Ready,
		Purchasing
	}

	static StoreManager s_sharedManager = null;
    static Dictionary<string, string> s_cachedPrices;
    protected State currentState = State.Initialized;
	public bool debugMode = false;

	private Action<string, List<StoreProduct>> productListReceivedAction;
	private Action<StorePurchaseResult> purchaseCompletionAction;
	protected Action<StorePurchaseResult> purchaseRestorationAction;

	protected List<CatalogItem> catalogItems = new List<CatalogItem>();
	protected List<StoreProduct> storeProducts;  
	protected List<StoreProduct> purchasedProducts;

	public StoreManager()
	{
		storeProducts = new List<StoreProduct>();
		purchasedProducts = new List<StoreProduct> ();
	}

	public static StoreManager sharedManager {
		get {
			return s_sharedManager;	
		}
	}

	public static void Load()
	{
        if (s_sharedManager == null)
        {
            GameObject obj = new GameObject("StoreManager");

            // Order matters: each AddComponent runs Awake and replaces the shared instance, so in
            // debug builds the test store wins over the web store.
            if (!Application.isEditor && Application.platform == RuntimePlatform.WebGLPlayer)
            {
                obj.AddComponent<StoreManagerFacebook>();
            }
            if (Debug.isDebugBuild)
            {
                obj.AddComponent<StoreManagerTest>();
            }
            // Default store is added only when no earlier one was set.
            if (s_sharedManager == null)
            {
                StoreManagerDefault defaultManager = obj.AddComponent<StoreManagerDefault>();
            }

            Debug.Log("Store Manager initialized: " + s_sharedManager.GetType().Name);
        }
        else
        {
            Debug.LogWarning("Store Manager is already initialized");
        }
    }

    static Dictionary<string, string> cachedPrices
    {
        get
        {
            if (s_cachedPrices == null)
            {
                if (PlayerPrefs.HasKey("sm:cachedPrices"))
                {
                    string data = PlayerPrefs.GetString("sm:cachedPrices");
                    // Prices from the last successful load, so a price shows before the store
                    // responds.
                    s_cachedPrices = JsonConvert.DeserializeObject<Dictionary<string, string>>(data);
                }
                else
                {
                    s_cachedPrices = new Dictionary<string, string>();
                }
            }

            return s_cachedPrices;
        }

        set
        {
            s_cachedPrices = value;

            string data = JsonConvert.SerializeObject(value);
            PlayerPrefs.SetString("sm:cachedPrices", data);
        }
    }

    public static string GetCachedPrice(string itemId)
    {
        // TryGetValue sets price to null on a miss, so the "?" default is set again then.
        string price = "?";
        if (!cachedPrices.TryGetValue(itemId, out price)) price = "?";

        return price;
    }

    public static State CurrentState
	{
		get { return sharedManager.currentState; }
	}

    void Awake() {
		s_sharedManager = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Determines whether this store is available for purchases
	/// </summary>
	/// <value><c>true</c> if this instance is set-up; otherwise, <c>false</c>.</value>
	public static bool IsStoreAvailable {
		// Throws when no store has been loaded yet.
		get { return sharedManager.IsAvailable;  }
	}

	public static bool IsReady {
		get { return sharedManager.currentState == State.Ready; }
	}

	/// <summary>
	/// Determines if a certain product is owned by the currently logged in player.
	/// </summary>
	/// <returns><c>true</c> if the player owns this product; otherwise, <c>false</c>.</returns>
	/// <param name="productId">Product identifier.</param>
	public static bool IsPurchased(string productId)
	{
		foreach(StoreProduct iap in sharedManager .purchasedProducts) {
			if (iap.productId == productId)
				return true;
		}

		return false;
	}

	public static StoreProduct GetStoreProduct(string itemId)
	{
		return sharedManager.StoreProductWithItemId(itemId);
	}
		
	/// <summary>
	/// Looks up StoreProduct objects keyed to the current catalog by itemId
	/// </summary>
	/// <returns>The store product with catalog item identifier.</returns>
	/// <param name="itemId">Item identifier. There is no prefixing.</param>
	public StoreProduct StoreProductWithItemId(string itemId)
	{
		foreach (StoreProduct product in storeProducts) {
			// First match wins; a miss is logged as an error and returns null.
			if (product.catalogItem.ItemId == itemId)
				return product;
		}

		Debug.LogErrorFormat ("StoreManager.StoreProductWithItemId: Could not find product with itemId = {0}", itemId);
		return null;
	}

	protected CatalogItem GetCatalogItemWithItemId(string itemId)
	{
		for (int i = 0; i < this.catalogItems.Count; i++) 
		{
			if (this.catalogItems [i].ItemId == itemId) 
			{
				return this.catalogItems [i];
			}
		}

		Debug.LogError ("Could not find catalog item: " + itemId);

		return null;
	}

	/// <summary>
	/// Loads native product data by querying the platform store and provides access to it through a block object
	/// </summary>
	/// <param name="iaps">Catalog items of the products to load.</param>
	/// <param name="completionHandler">Completion handler.</param>
	public virtual void requestProductData(CatalogItem[] iaps, Action<string, List<StoreProduct>> completionHandler)
	{
		// Only one pending handler; a second request replaces the first.
		productListReceivedAction = completionHandler;

		// Items are appended on each call, so repeated requests can hold duplicates.
		this.catalogItems.AddRange (iaps);
	}

	/// <summary>
	/// Attempt to purchase a product
	/// </summary>
	/// <param name="purchaseId">Identifier of the product to purchase</param>
	/// <param name="completionHandler">Completion handler.</param>
	public virtual void purchaseConsumableProduct(string purchaseId, Action<StorePurchaseResult> completionHandler)
	{
		// Only one pending purchase callback; a new purchase replaces it.
		purchaseCompletionAction = completionHandler;
	}

	/// <summary>
	/// Requests the previously purchased unconsumable IAPs
	/// </summary>
	/// <param name="completionHandler">Completion handler.</param>
	public abstract void restoreCompletedTransactions(Action<StorePurchaseResult> completionHandler);

	/// <summary>
	/// Array of products loaded via requestProductData
	/// </summary>
	/// <value>Array of products</value>
	public List<StoreProduct> products
	{
		get { return storeProducts; }
	}

	protected virtual bool IsAvailable {
		get { return true; }
	}

	protected void SignalProductDataUpdated(string error)
	{
		// Handler runs before prices are cached and the state becomes Ready.
		if(productListReceivedAction != null)
			productListReceivedAction(error, storeProducts);

		if (storeProducts != null && storeProducts.Count > 0) {
			Dictionary<string, string> prices = cachedPrices;
			foreach (StoreProduct product in storeProducts) {
				prices [product.catalogItem.ItemId] = product.priceString;
			}
			// The setter writes the cache back to player prefs.
			cachedPrices = prices;
		}

		currentState = State.Ready;

		NotificationManager.PostNotification(this, StoreManagerProductsUpdatedNotification);

		productListReceivedAction = null;
	}

	protected void SignalPurchaseComplete(StorePurchaseResult result)
	{
		if (result.isError) {
			if (result.storeProduct != null) {
				Debug.LogErrorFormat ("SignalPurchaseComplete: {0} ==> {1}", result.storeProduct.productId, result.ErrorMessage);
			} else {
				Debug.LogErrorFormat ("SignalPurchaseComplete: {0}", result.ErrorMessage);
			}
		} else if(result.storeProduct != null) {
			Debug.LogFormat ("SignalPurchaseComplete: {0}", result.storeProduct.productId);
		}
			
		// The callback is kept after use, so a later result reaches the same handler.
		if (purchaseCompletionAction != null)
			purchaseCompletionAction (result);
	}

	protected void DebugLog(string message, params object[] args)
	{
		if (debugMode) {
			if (args != null && args.Length > 0)
				Debug.Log ("SM: " + string.Format (message, args));
			else
				Debug.Log ("SM: " + message);
		}
	}
}
