/*
 * Tracks PlayFab special-offer items, picks the current one and decides when its dialog may be
 * shown. Once logged in, Update refreshes every 31 frames. RefreshActiveOffers filters and orders
 * the offers. UpdateKnownOffers then compares their instance ids with the list saved in
 * LocalUserSettings to post created and expired notifications, and posts a changed notification
 * when the first offer differs from the saved one. Show displays that first offer, subject to FTUE
 * and to CanShowOffer's rate limits, which read the show times Show appends.
 */
using Newtonsoft.Json;
using PlayFab;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

using PlayFab.ClientModels;

public class SpecialOfferManager : MonoBehaviour {

	public const string OfferCreatedNotification = "OfferCreatedNotification";
	public const string OfferExpiredNotification = "SpecialOfferExpired";
	public const string OfferChangedNotification = "SpecialOfferChanged";

    /// <summary>
    /// Cleared on every session start, so the long-session offer can appear once per session.
    /// </summary>
    private static bool hasDisplayedSessionThresholdOffer = false;

    private static ItemInstance[]	_ActiveOffers = null;
    private static Dictionary<string, AssetBundle> cachedAssetBundles = new Dictionary<string, AssetBundle>();
    private static OfferLimit[]		_specialOfferRateLimits = null;
    /// <summary>
    /// Time.unscaledTime of each rate-limited show, appended in call order, so the list is
    /// ascending.
    /// </summary>
    private static List<float>		OfferShowTimes = new List<float>();

    /// <summary>
    /// Frames counted since the last refresh; it advances only while logged in.
    /// </summary>
    private int accumulator = 0;

    /// <summary>
    /// Set whenever the first offer changes and cleared when a dialog is shown.
    /// </summary>
    public static bool hasNewOffer
    {
        get; private set;
    }

    void Awake()
	{
		DontDestroyOnLoad(gameObject);

        NotificationManager.AddObserver(SessionManager.SessionStartedNotification, delegate (Notification n) {
            hasDisplayedSessionThresholdOffer = false;
        });

        NotificationManager.AddObserver(OfferChangedNotification, delegate (Notification n) {
            hasNewOffer = true;
        });

        // The purchased offer is removed with sendExpire false, so the removal itself posts no
        // expiry notification.
        NotificationManager.AddObserver("PurchaseManager.SpecialOfferPurchaseNotification", delegate (Notification n) {
            RemoveSpecialOffer(n.data as ItemInstance, false);
            UpdateKnownOffers();
        });
	}

    /// <summary>
    /// Each read deserializes a new list from the saved JSON, or gives an empty one when nothing is
    /// saved, so changes last only if the list is assigned back.
    /// </summary>
    List<string> knownOffers
    {
        get
        {
            string value = LocalUserSettings.knownOffers;

            List<string> list = new List<string>();
            if (string.IsNullOrEmpty(value) == false)
            {
                List<string> loadedList = JsonConvert.DeserializeObject<List<string>>(value);
                if (loadedList != null)
                {
                    list = loadedList;
                }
            }
            return list;
        }

        set
        {
            LocalUserSettings.knownOffers = JsonConvert.SerializeObject(value);
        }
    }

	private IEnumerator Start()
	{
		// The wait ends once either login or store availability is true, not only when both are.
		while (PlayFabManager.IsLoggedIn == false && StoreManager.IsStoreAvailable == false)
			yield return null;

		Initialize();

	}

	void Initialize()
	{
		UpdateKnownOffers();

		NotificationManager.AddObserver("pfm:inventoryUpdated", delegate(Notification n) {
			UpdateKnownOffers();
		});

        NotificationManager.AddObserver("LocalNotificationManager.ScheduleNotification", delegate (Notification n) {

            ItemInstance offer = GetActiveOffer();

            if (offer != null && offer.Expiration.HasValue)
            {
                TimeSpan timeRemaining = offer.Expiration.Value.ToUniversalTime() - DateTime.UtcNow;

                if (timeRemaining.TotalMinutes < 10)
                    return; // Not beneficial, already willing to expire. Dont schedule it

                OfferCustomData customData = PlayFabManager.GetOfferCustomData(offer);

                string cat = LocalizationManager.GetLocalizedString(customData.bodyTextKey);  

                string title = LocalizationManager.GetLocalizedString("STRING_OFFER_1HOUR_NOTIFICATION_HEADER");
                string message = LocalizationManager.GetLocalizedString("STRING_OFFER_1HOUR_NOTIFICATION_BODY", cat);
                // Reminders go 1 hour before expiry, or 10 minutes before when under 90 minutes
                // remain. With 3 hours left one fires in 7200 seconds with the one-hour text; with
                // 45 minutes left it fires in 2100 seconds with the ten-minute text. Under 10
                // minutes, or with no expiration, nothing is scheduled.
                int secondsFromNow = Mathf.RoundToInt((float)((timeRemaining - TimeSpan.FromHours(1)).TotalSeconds));

                if (timeRemaining.TotalMinutes < 90)
                {
                    title = LocalizationManager.GetLocalizedString("STRING_OFFER_10MIN_NOTIFICATION_HEADER");
                    message = LocalizationManager.GetLocalizedString("STRING_OFFER_10MIN_NOTIFICATION_BODY", cat);
                    secondsFromNow = Mathf.RoundToInt((float)((timeRemaining - TimeSpan.FromMinutes(10)).TotalSeconds));
                }

                Debug.LogFormat("title:{0} body:{1}", title, message);
                LocalNotificationManager.CreateNotification(secondsFromNow, title, message, message);
            }
        });
	}

	void Update()
	{
		// Do not over check playfab
		if (PlayFabManager.IsLoggedIn == false || accumulator++ < 30)
			return;

		// Post-increment lets counts 0 through 29 return; the 31st call sees 30, passes and
		// resets, so a refresh happens every 31 frames.
		accumulator = 0;

		UpdateKnownOffers();
	}

	private void UpdateKnownOffers() 
	{
		// Refreshing first keeps ActiveOffers non-null for the loop below.
		RefreshActiveOffers();

		ItemInstance[] offers = ActiveOffers;
		List<string> known = knownOffers;

		Dictionary<string, bool> activeOffers = new Dictionary<string, bool>();
		for (int i = 0; i < offers.Length; i++) 
		{
			if (!known.Contains(offers[i].ItemInstanceId)) 
			{
				known.Add(offers[i].ItemInstanceId);
				NotificationManager.PostNotification(this, OfferCreatedNotification, offers[i]);
			}

			activeOffers[offers[i].ItemInstanceId] = true;
		}

		// After the loop every active id is in known, so a larger known count means some saved ids
		// are no longer active.
		if (offers.Length != known.Count) 
		{
			List<string> expiredOffers = new List<string>();
			foreach (string offerId in known) 
			{
				if (!activeOffers.ContainsKey(offerId))
					expiredOffers.Add(offerId);
			}

			foreach (string offerId in expiredOffers) 
			{
				known.Remove(offerId);

				// The item is looked up in PlayFabManager.Offers and is null when it is no longer
				// there, so expiry observers may receive null.
				ItemInstance instance = PlayFabManager.Offers.Find(delegate(ItemInstance item) {
					return item.ItemInstanceId == offerId;
				});
			
				NotificationManager.PostNotification(this, OfferExpiredNotification, instance);
			}			
		}

		knownOffers = known;

		ItemInstance lastOffer = GetActiveOffer();
		// With no active offer the saved id becomes the empty string, so losing the last offer
		// also posts a change.
		string newOfferId = string.Empty;
		if (lastOffer != null)
			newOfferId = lastOffer.ItemInstanceId;

		if (LocalUserSettings.lastActiveOffer != newOfferId)
		{
			LocalUserSettings.lastActiveOffer = newOfferId;
			NotificationManager.PostNotification(this, OfferChangedNotification, newOfferId);
		}
	}
		
	/// <summary>
	/// Returns the first asset path that contains name, ignoring case, or null when none does.
	/// </summary>
	static string FindAsset(AssetBundle assetBundle, string name)
	{
		string path = null;

		foreach (string asset in assetBundle.GetAllAssetNames()) 
		{
			if (asset.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) > -1) 
			{
				path = asset;
				break;
			}
		}

		return path;
	}

	static void RefreshActiveOffers()
	{
		bool shouldReloadInventory = false;

		// The filter has side effects. Items without custom data are removed on the server with an
		// expiry notification. Items without a purchase item are dropped and cause one inventory
		// reload after the pass. Offers with no expiration, or one still in the future, are kept.
		List<ItemInstance> offers = PlayFabManager.Offers.FindAll(delegate(ItemInstance item) {

			OfferCustomData customData = PlayFabManager.GetOfferCustomData(item);

            if (customData == null)
            {
                RemoveSpecialOffer(item);
                return false;
            }

            if (string.IsNullOrEmpty(customData.purchaseItem))	
            {
                shouldReloadInventory = true;
                return false;										// Must have a purchase item
            }

			if (item.Expiration.HasValue == false)
				return true;


			if (item.Expiration.Value.ToUniversalTime() > DateTime.UtcNow)
				return true;											// Must not be expired

            return false;
		});

        // Assign best offer to the top of the list
        offers.Sort(delegate (ItemInstance a, ItemInstance b)
        {
            if (a.Expiration != null && b.Expiration == null)
                return -1;

            if (a.Expiration == null && b.Expiration != null)
                return 1;

            if (a.PurchaseDate != null && b.PurchaseDate != null)
                return DateTime.Compare(b.PurchaseDate.Value.ToUniversalTime(), a.PurchaseDate.Value.ToUniversalTime());

            return 0;
        });

        // At most one expiring offer survives. The sort puts expiring offers in a run from index
        // 0, so if index 0 expires, the rest of that run is removed on the server and cut from the
        // list. With [E1, E2, N1], E2 is removed and [E1, N1] remains.
        if (offers.Count > 0 && offers[0].Expiration != null)
        {
            int amountToRemove = 0;
            for (int i = 1; i < offers.Count; ++i)
            {
                if (offers[i].Expiration != null)
                {
                    amountToRemove++;
                    RemoveSpecialOffer(offers[i], true);
                }
                else
                {
                    break;
                }
            }

            if (amountToRemove > 0)
                offers.RemoveRange(1, amountToRemove);
        }

		_ActiveOffers = offers.ToArray();

        //Refresh inventory if needed.
        if (shouldReloadInventory)
        {
            PlayFabManager.ReloadInventory(null);
        }
	}

	static ItemInstance[] ActiveOffers 
	{
		get { return _ActiveOffers; }
	}

    /// <summary>
    /// The expiry notification is posted from the RemoveOffer callback whether or not err is set.
    /// </summary>
    static void RemoveSpecialOffer(ItemInstance offerItem, bool sendExpire = true)
    {
        Debug.LogFormat("Forcing expiration of offer {0}", offerItem.ItemId);
        PlayFabManager.RemoveOffer(offerItem, delegate (ConsumeItemResult result, PlayFabError err) {
            if (sendExpire)
                NotificationManager.PostNotification(null, OfferExpiredNotification, offerItem);
        });
    }

    public static void ShowIfSessionThresholdAllows()
    {
        // The title-data threshold is compared with SessionDuration, which is in seconds of
        // unscaled time.
        if (CanShowOffer() && !hasDisplayedSessionThresholdOffer && SessionManager.SessionDuration > PlayFabManager.TitleData.configuration.settings.specialOfferSessionLengthThreshold)
        {
            SpecialOfferManager.Show(SpecialOfferTrigger.LongSession);
            hasDisplayedSessionThresholdOffer = true;
        }
    }

    static AssetBundle LoadAssetBundle(string assetBundleKey)
    {
        AssetBundle assetBundle = null;

        // Whatever LoadFromFile returns is cached, so each key is read from streaming assets at
        // most once.
        if (!cachedAssetBundles.TryGetValue(assetBundleKey, out assetBundle))
        {
            assetBundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.streamingAssetsPath, assetBundleKey));
            cachedAssetBundles[assetBundleKey] = assetBundle;
        }

        return assetBundle;
    }

    private static OfferLimit[] specialOfferRateLimits
    {
        get
        {
            // Reloaded from title data while the cache is null or empty, then sorted by
            // OfferLimit's own ordering.
            if (_specialOfferRateLimits == null || _specialOfferRateLimits.Length == 0)
            {
                _specialOfferRateLimits = PlayFabManager.TitleData.configuration.settings.specialOfferRateLimits;
                if (_specialOfferRateLimits != null)
                {
                    Array.Sort(_specialOfferRateLimits);
                }
            }

            return _specialOfferRateLimits;
        }
    }

    public static bool CanShowOffer()
    {
        if (ActiveOffers == null || ActiveOffers.Length == 0)
            return false;

        if (LocalUserSettings.isRunningFTUE)
            return false;

        if (specialOfferRateLimits != null)
        {
            int startIndex = 0;
            // startIndex is shared by all limits and only moves forward. Example: shows at 100,
            // 2000 and 3900, now 4000, limits (3600, 3) then (60, 1). The first limit skips 100
            // and counts 2 shows, under 3. The second skips to the end and breaks, so the offer
            // may show. Once no show is left in a window, later limits are not checked.
            foreach (OfferLimit limits in specialOfferRateLimits)
            {
                float earliest = Time.unscaledTime - limits.period;

                while (startIndex != OfferShowTimes.Count && OfferShowTimes[startIndex] < earliest)
                    startIndex++;

                if (startIndex == OfferShowTimes.Count)
                    break;

                if (OfferShowTimes.Count - startIndex >= limits.limit)
                    return false;
            }
        }

        return true;
    }

    static void Show(SpecialOfferTrigger trigger, ItemInstance offer, Action handler = null)
    {
        if (offer == null) 
        {
			if (handler != null)
				handler();
            return;
        }

		OfferCustomData customData = PlayFabManager.GetOfferCustomData(offer);

		AssetBundle assetBundle = LoadAssetBundle (customData.assetBundleKey);

        string prefabName = AssetBundleExtensions.FindAssetPath(assetBundle, customData.dialogPrefab);

        StoreProduct product = StoreManager.GetStoreProduct(customData.purchaseItem);
        // Without a matching store product the handler runs at once and nothing is shown; a null
        // offer and a refused show end the same way.
        if (product == null)
        {
            if (handler != null)
                handler();
            return;
        }

        // && binds before ||, so the FTUE check applies only to FirstGrant. These triggers bypass
        // the rate limits and are not recorded in OfferShowTimes.
        if (trigger == SpecialOfferTrigger.FirstGrant && LocalUserSettings.isRunningFTUE == false || trigger == SpecialOfferTrigger.Debug || trigger == SpecialOfferTrigger.Skyscraper)
        {
            hasNewOffer = false;
            SpecialOfferDialog.Show(trigger, offer, customData, assetBundle, prefabName, handler);
        } 
        else if (CanShowOffer())
        {
            hasNewOffer = false;
            OfferShowTimes.Add(Time.unscaledTime);
            SpecialOfferDialog.Show(trigger, offer, customData, assetBundle, prefabName, handler);
        } 
        else 
        {
            if (handler != null)
                handler();
        }
    }

    public static void Show(SpecialOfferTrigger trigger, Action handler = null)
	{
		Show(trigger, GetActiveOffer(), handler);
	}

    public static ItemInstance GetActiveOffer()
	{
		ItemInstance activeOffer = null;

		// Index 0 is the first offer after RefreshActiveOffers' sort, so an expiring offer wins
		// over non-expiring ones.
		if (ActiveOffers != null && ActiveOffers.Length > 0)
			activeOffer = ActiveOffers[0];

		return activeOffer;
	}
}
