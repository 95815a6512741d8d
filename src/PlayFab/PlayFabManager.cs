using System;
using System.Collections.Generic;
using System.Globalization;
using Facebook.Unity;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// The game's client of its PlayFab title: sign-in, then the loads the login flow waits for (user
/// data, title data, statistics, profile, catalog, inventory). The synchronous getters read what
/// the last load cached; the setters update the cache and save to the server.
/// </summary>
public static class PlayFabManager
{
    public const string LoginNotification = "playfabLogin";
    public const string InventoryUpdatedNotification = "pfm:inventoryUpdated";

    private const string DefaultCatalog = "Main";
    private const string RealMoneyCurrency = "RM";
    private const string OfferItemClass = "Offer";
    private const string DevTitleId = "YOUR_DEV_TITLE_ID";
    private const string JoinedABTestsKey = "joinedABTests";
    private const string SessionCountKey = "pfm:sessionCount";
    private const string LastSessionKey = "pfm:lastSession";
    private const string FacebookLoginPrefsKey = "pfm:hasLoggedInWithFacebook";

    /// <summary>
    /// Raised once per sign-in, after title data and the other startup loads are cached.
    /// </summary>
    public static event Action onLogin;

    public static bool IsLoggedIn { get; private set; }
    public static string PlayFabId { get; private set; }
    public static TitleData TitleData { get; private set; }

    private static Dictionary<string, JoinedABTests> joinedABTests = new Dictionary<string, JoinedABTests>();
    private static Dictionary<string, string> userData = new Dictionary<string, string>();
    private static Dictionary<string, int> statistics = new Dictionary<string, int>();
    private static Dictionary<string, int> balances = new Dictionary<string, int>();
    private static Dictionary<string, List<CatalogItem>> catalogs = new Dictionary<string, List<CatalogItem>>();
    private static List<string> playerTags = new List<string>();
    private static List<ItemInstance> offers = new List<ItemInstance>();
    private static DateTime? pendingSession;

    #region Login

    /// <summary>
    /// Kept on the device, so the login flow knows before signing in that Facebook was used.
    /// </summary>
    public static bool HasLoggedInWithFacebook
    {
        get { return PlayerPrefs.GetInt(FacebookLoginPrefsKey, 0) == 1; }
        private set
        {
            PlayerPrefs.SetInt(FacebookLoginPrefsKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Signs in with the device's id, creating the account on first use.
    /// </summary>
    public static void Signin(Action<PlayFabSigninResult> handler)
    {
        var request = new LoginWithCustomIDRequest
        {
            CustomId = SystemInfo.deviceUniqueIdentifier,
            CreateAccount = true,
            TitleId = PlayFabSettings.TitleId
        };
        PlayFabClientAPI.LoginWithCustomID(request, result => LoginSucceeded(result, handler),
            error => handler(PlayFabSigninResult.ResultWithError(error)));
    }

    /// <summary>
    /// Signs in with the current Facebook session; fails when Facebook is not signed in.
    /// </summary>
    public static void SigninWithFacebook(Action<PlayFabSigninResult> handler)
    {
        string token = FacebookToken();
        if (token == null)
        {
            handler(PlayFabSigninResult.ResultWithError(FacebookNotSignedIn()));
            return;
        }
        var request = new LoginWithFacebookRequest
        {
            AccessToken = token,
            CreateAccount = true,
            TitleId = PlayFabSettings.TitleId
        };
        PlayFabClientAPI.LoginWithFacebook(request, result =>
        {
            HasLoggedInWithFacebook = true;
            LoginSucceeded(result, handler);
        }, error => handler(PlayFabSigninResult.ResultWithError(error)));
    }

    /// <summary>
    /// Links the current Facebook session to the signed-in account.
    /// </summary>
    public static void ConnectToFacebook(Action<PlayFabSigninResult> handler)
    {
        string token = FacebookToken();
        if (token == null)
        {
            handler(PlayFabSigninResult.ResultWithError(FacebookNotSignedIn()));
            return;
        }
        PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest { AccessToken = token }, result =>
        {
            HasLoggedInWithFacebook = true;
            handler(PlayFabSigninResult.ResultWithSuccess());
        }, error => handler(PlayFabSigninResult.ResultWithError(error)));
    }

    public static void UpdateAvatarURL(string url, Action<EmptyResult, PlayFabError> handler)
    {
        PlayFabClientAPI.UpdateAvatarUrl(new UpdateAvatarUrlRequest { ImageUrl = url },
            result => handler(new EmptyResult(), null),
            error => handler(null, error));
    }

    /// <summary>
    /// Forgets the session and everything cached for it, so the next Signin starts afresh.
    /// </summary>
    public static void ResetLogin()
    {
        IsLoggedIn = false;
        PlayFabId = null;
        PlayFabClientAPI.ForgetAllCredentials();
        userData.Clear();
        statistics.Clear();
        balances.Clear();
        catalogs.Clear();
        playerTags.Clear();
        offers.Clear();
        joinedABTests = new Dictionary<string, JoinedABTests>();
        PlayFabDataStore.inventory = new ItemInstance[0];
    }

    public static bool HasPlayerTag(string tag)
    {
        foreach (var playerTag in playerTags)
        {
            // Profile tags come as "title.<titleId>.<tag>".
            if (playerTag == tag || playerTag.EndsWith("." + tag))
                return true;
        }
        return false;
    }

    public static bool IsDevTitleId()
    {
        return PlayFabSettings.TitleId == DevTitleId;
    }

    private static string FacebookToken()
    {
        var token = AccessToken.CurrentAccessToken;
        return token == null ? null : token.TokenString;
    }

    private static PlayFabError FacebookNotSignedIn()
    {
        return new PlayFabError
        {
            Error = PlayFabErrorCode.InvalidFacebookToken,
            ErrorMessage = "Not signed in to Facebook"
        };
    }

    /// <summary>
    /// Runs the startup loads one after the other; user data comes first because picking the
    /// configuration variant reads the joined A/B tests.
    /// </summary>
    private static void LoginSucceeded(LoginResult result, Action<PlayFabSigninResult> handler)
    {
        PlayFabId = result.PlayFabId;
        Action<PlayFabError> fail = error => handler(PlayFabSigninResult.ResultWithError(error));

        LoadUserData(null, userDataError =>
        {
            if (userDataError != null) { fail(userDataError); return; }
            if (pendingSession.HasValue)
            {
                RecordSession(pendingSession.Value);
                pendingSession = null;
            }
            PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), titleResult =>
            {
                TitleData = TitleData.Parse(titleResult.Data);
                TitleData.LoadVariants();
                PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), statsResult =>
                {
                    statistics.Clear();
                    foreach (var stat in statsResult.Statistics)
                        statistics[stat.StatisticName] = stat.Value;
                    var profileRequest = new GetPlayerProfileRequest
                    {
                        PlayFabId = PlayFabId,
                        ProfileConstraints = new PlayerProfileViewConstraints { ShowTags = true, ShowAvatarUrl = true }
                    };
                    PlayFabClientAPI.GetPlayerProfile(profileRequest, profileResult =>
                    {
                        playerTags.Clear();
                        if (profileResult.PlayerProfile.Tags != null)
                            foreach (var tag in profileResult.PlayerProfile.Tags)
                                playerTags.Add(tag.TagValue);
                        GetCatalogItems(DefaultCatalog, (catalogResult, catalogError) =>
                        {
                            if (catalogError != null) { fail(catalogError); return; }
                            LoadInventory(inventoryError =>
                            {
                                if (inventoryError != null) { fail(inventoryError); return; }
                                IsLoggedIn = true;
                                if (onLogin != null)
                                    onLogin();
                                NotificationManager.PostNotification(LoginNotification);
                                handler(PlayFabSigninResult.ResultWithSuccess());
                            });
                        });
                    }, fail);
                }, fail);
            }, fail);
        });
    }

    #endregion

    #region Title data

    /// <summary>
    /// The tests the player was put in, as recorded on the account; empty, never null.
    /// </summary>
    public static Dictionary<string, JoinedABTests> JoinedABTests
    {
        get { return joinedABTests; }
    }

    #endregion

    #region Inventory

    public static List<ItemInstance> Offers
    {
        get { return offers; }
    }

    /// <summary>
    /// Ids of the items held that were bought with real money.
    /// </summary>
    public static List<string> PurchasedItems
    {
        get
        {
            var ids = new List<string>();
            foreach (var item in PlayFabDataStore.inventory)
            {
                if (item.UnitCurrency == RealMoneyCurrency)
                    ids.Add(item.ItemId);
            }
            return ids;
        }
    }

    /// <summary>
    /// Reloads the inventory and balances; the handler gets null or the error message. Without a
    /// handler the player's inventory reloads (coins and items), and it comes back here with one.
    /// </summary>
    public static void ReloadInventory(Action<string> handler = null)
    {
        if (handler == null && Zalnorel.Backgammon.User.Instance != null)
        {
            Zalnorel.Backgammon.User.Instance.Inventory.Reload();
            return;
        }
        LoadInventory(error =>
        {
            if (error != null)
                Debug.LogError("ReloadInventory: " + error.ErrorMessage);
            if (handler != null)
                handler(error == null ? null : error.ErrorMessage);
        });
    }

    public static int GetCurrencyBalance(string currency)
    {
        int balance;
        return balances.TryGetValue(currency, out balance) ? balance : 0;
    }

    /// <summary>
    /// Caches the inventory, the offers and the balances, then posts the inventory notification and
    /// one CurrencyUpdatedNotification per currency whose balance changed.
    /// </summary>
    private static void LoadInventory(Action<PlayFabError> handler)
    {
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result =>
        {
            PlayFabDataStore.inventory = result.Inventory.ToArray();
            offers = result.Inventory.FindAll(item => item.ItemClass == OfferItemClass);

            var changed = new List<string>();
            foreach (var pair in result.VirtualCurrency)
            {
                int old;
                if (!balances.TryGetValue(pair.Key, out old) || old != pair.Value)
                    changed.Add(pair.Key);
            }
            balances = new Dictionary<string, int>(result.VirtualCurrency);

            NotificationManager.PostNotification(InventoryUpdatedNotification);
            foreach (var currency in changed)
                CurrencyUpdatedNotification.Post(currency);
            handler(null);
        }, handler);
    }

    #endregion

    #region Catalog and store

    /// <summary>
    /// Loads a catalog from the server and keeps it for the synchronous lookups.
    /// </summary>
    public static void GetCatalogItems(string catalogVersion, Action<GetCatalogItemsResult, PlayFabError> handler)
    {
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest { CatalogVersion = catalogVersion }, result =>
        {
            catalogs[catalogVersion] = result.Catalog;
            handler(result, null);
        }, error => handler(null, error));
    }

    /// <summary>
    /// The default catalog, from the cache when loaded; on a load error the handler is not called.
    /// </summary>
    public static void GetCatalog(Action<CatalogItem[]> handler)
    {
        List<CatalogItem> items;
        if (catalogs.TryGetValue(DefaultCatalog, out items))
        {
            handler(items.ToArray());
            return;
        }
        GetCatalogItems(DefaultCatalog, (result, error) =>
        {
            if (error != null)
                Debug.LogError("GetCatalog: " + error.ErrorMessage);
            else
                handler(result.Catalog.ToArray());
        });
    }

    /// <summary>
    /// Hands over the item of the default catalog, or null when there is no such item.
    /// </summary>
    public static void GetCatalogItem(string itemId, Action<CatalogItem> handler)
    {
        GetCatalog(items => handler(Array.Find(items, item => item.ItemId == itemId)));
    }

    /// <summary>
    /// Null before the default catalog is loaded or when there is no such item.
    /// </summary>
    public static CatalogItem GetItemFromDefaultCatalog(string itemId)
    {
        List<CatalogItem> items;
        if (!catalogs.TryGetValue(DefaultCatalog, out items))
            return null;
        return items.Find(item => item.ItemId == itemId);
    }

    /// <summary>
    /// The items of the default catalog that have a real money ("RM") price.
    /// </summary>
    public static void GetRealMoneyCatalogItems(Action<CatalogItem[]> handler)
    {
        GetCatalog(items => handler(Array.FindAll(items, item =>
            item.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.ContainsKey(RealMoneyCurrency))));
    }

    public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult, PlayFabError> handler)
    {
        PlayFabClientAPI.GetStoreItems(request, result => handler(result, null), error => handler(null, error));
    }

    public static void GetStore(string storeId, Action<PlayfabStore, PlayFabError> handler)
    {
        GetStoreItems(new GetStoreItemsRequest { StoreId = storeId }, (result, error) =>
        {
            handler(error == null ? new PlayfabStore(result) : null, error);
        });
    }

    public static void PurchaseItem(string itemId, string storeId, VirtualCurrencyPrice price, Action<List<ItemInstance>, PlayFabError> handler)
    {
        PurchaseItem(1, itemId, storeId, price, handler);
    }

    /// <summary>
    /// Buys the item <paramref name="quantity"/> times, one purchase at a time at the unit price
    /// (price.amount / quantity), stopping at the first error; then reloads the inventory.
    /// </summary>
    public static void PurchaseItem(int quantity, string itemId, string storeId, VirtualCurrencyPrice price, Action<List<ItemInstance>, PlayFabError> handler)
    {
        var items = new List<ItemInstance>();
        var request = new PurchaseItemRequest
        {
            ItemId = itemId,
            StoreId = storeId,
            VirtualCurrency = price.currency,
            Price = quantity > 0 ? price.amount / quantity : price.amount
        };
        Action buyNext = null;
        buyNext = () =>
        {
            PlayFabClientAPI.PurchaseItem(request, result =>
            {
                items.AddRange(result.Items);
                if (--quantity > 0)
                {
                    buyNext();
                    return;
                }
                ReloadInventory(error => handler(items, null));
            }, error =>
            {
                if (items.Count > 0)
                    ReloadInventory();
                handler(null, error);
            });
        };
        buyNext();
    }

    /// <summary>
    /// Consumes uses of an item; the cached instance loses them too (and goes at zero).
    /// </summary>
    public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult, PlayFabError> handler)
    {
        PlayFabClientAPI.ConsumeItem(request, result =>
        {
            var kept = new List<ItemInstance>();
            foreach (var item in PlayFabDataStore.inventory)
            {
                if (item.ItemInstanceId == result.ItemInstanceId)
                {
                    if (result.RemainingUses <= 0)
                        continue;
                    item.RemainingUses = result.RemainingUses;
                }
                kept.Add(item);
            }
            PlayFabDataStore.inventory = kept.ToArray();
            offers.RemoveAll(item => item.ItemInstanceId == result.ItemInstanceId && result.RemainingUses <= 0);
            handler(result, null);
        }, error => handler(null, error));
    }

    /// <summary>
    /// Opens a container the player holds, then reloads the inventory before answering.
    /// </summary>
    public static void UnlockContainerItem(UnlockContainerItemRequest request, Action<UnlockContainerItemResult, PlayFabError> handler)
    {
        PlayFabClientAPI.UnlockContainerItem(request, result =>
        {
            ReloadInventory(error => handler(result, null));
        }, error => handler(null, error));
    }

    #endregion

    #region Offers

    /// <summary>
    /// The offer's settings, from its catalog item's custom data; null when there are none.
    /// </summary>
    public static OfferCustomData GetOfferCustomData(ItemInstance offer)
    {
        var catalogItem = GetItemFromDefaultCatalog(offer.ItemId);
        if (catalogItem == null || string.IsNullOrEmpty(catalogItem.CustomData))
            return null;
        return OfferCustomData.Parse(catalogItem.CustomData);
    }

    /// <summary>
    /// Uses up every remaining use of the offer, so it leaves the inventory.
    /// </summary>
    public static void RemoveOffer(ItemInstance offer, Action<ConsumeItemResult, PlayFabError> handler)
    {
        var request = new ConsumeItemRequest
        {
            ItemInstanceId = offer.ItemInstanceId,
            ConsumeCount = offer.RemainingUses.HasValue ? offer.RemainingUses.Value : 1
        };
        ConsumeItem(request, handler);
    }

    /// <summary>
    /// Asks the server to put the offer in the inventory; the handler gets null or the error.
    /// </summary>
    public static void GrantOffer(string offerId, Action<string> handler)
    {
        RunCloudScript<CloudScriptErrorResult>("grantOffer", new { offerId }, (result, error) =>
        {
            AnswerAfterReload(result, error, handler);
        });
    }

    #endregion

    #region Rewards

    public static void CollectCurrencyDrip(string itemInstanceId, Action<CollectCurrencyDripResult, PlayFabError> handler)
    {
        var args = new { itemInstanceId, cohort = ABTestManager.GetCurrencyDripTable() };
        RunCloudScript("collectCurrencyDrip", args, handler);
    }

    public static void CollectCurrencyDripCVA(string itemInstanceId, Action<CollectCurrencyDripCVAResult, PlayFabError> handler)
    {
        var args = new { itemInstanceId, cohort = ABTestManager.GetCurrencyDripTable() };
        RunCloudScript("collectCurrencyDripCVA", args, handler);
    }

    /// <summary>
    /// Credits the watched video's reward; the result has the same shape as a drip collection.
    /// </summary>
    public static void CollectVideoReward(Action<CollectCurrencyDripCVAResult, PlayFabError> handler)
    {
        RunCloudScript("collectVideoReward", null, handler);
    }

    /// <summary>
    /// Grants the one-time reward for connecting Facebook; null rewards when already collected.
    /// </summary>
    public static void CollectFacebookReward(Action<Rewards, PlayFabError> handler)
    {
        RunCloudScript<CollectFacebookRewardResult>("collectFacebookReward", null, (result, error) =>
        {
            if (error != null)
            {
                handler(null, error);
                return;
            }
            ReloadInventory(s => handler(Rewards.Parse(result.reward), null));
        });
    }

    public static void GrantFacebookOffer(bool doubleSix, Action<string> handler)
    {
        RunCloudScript<CloudScriptErrorResult>("grantFacebookOffer", new { doubleSix }, (result, error) =>
        {
            AnswerAfterReload(result, error, handler);
        });
    }

    private static void AnswerAfterReload(CloudScriptErrorResult result, PlayFabError error, Action<string> handler)
    {
        if (error != null)
            handler(error.ErrorMessage);
        else if (result.error != null)
            handler(result.error);
        else
            ReloadInventory(handler);
    }

    #endregion

    #region Daily bonus and goals

    /// <summary>
    /// Answers "true" when today's login bonus has not been given yet, else "false".
    /// </summary>
    public static void CheckDailyLoginBonusAvailable(Action<string, PlayFabError> handler)
    {
        RunCloudScript<DailyAvailableResult>("checkDailyLoginBonus", null, (result, error) =>
        {
            handler(error == null ? (result.available ? "true" : "false") : null, error);
        });
    }

    /// <summary>
    /// Answers the milliseconds since the daily goals were last filled.
    /// </summary>
    public static void CheckDailyGoalsAvailable(Action<long, PlayFabError> handler)
    {
        RunCloudScript<DailyGoalsElapsedResult>("checkDailyGoals", null, (result, error) =>
        {
            handler(error == null ? result.elapsed : 0, error);
        });
    }

    public static void DailyGoalsFilled(Action<PlayFabError> handler)
    {
        RunCloudScript<CloudScriptErrorResult>("dailyGoalsFilled", null, (result, error) => handler(error));
    }

    public static void EvaluateRandomResultTable(string tableId, Action<DropTableResult, PlayFabError> handler)
    {
        RunCloudScript("evaluateRandomResultTable", new { tableId }, handler);
    }

    /// <summary>
    /// Grants the prize item, reloads the inventory and answers the granted item's id.
    /// </summary>
    public static void GrantDailyLoginBonus(string itemId, Action<string, PlayFabError> handler)
    {
        RunCloudScript<GrantedItemResult>("grantDailyLoginBonus", new { itemId }, (result, error) =>
        {
            if (error != null)
            {
                handler(null, error);
                return;
            }
            ReloadInventory(s => handler(result.itemId, null));
        });
    }

    public static void DailyBonusStarted(Action<PlayFabError> handler)
    {
        RunCloudScript<CloudScriptErrorResult>("dailyBonusStarted", null, (result, error) => handler(error));
    }

    public static void GetTotalDaysDailyBonusFinished(Action<int, PlayFabError> handler)
    {
        RunCloudScript<DailyBonusDaysResult>("getTotalDaysDailyBonusFinished", null, (result, error) =>
        {
            handler(error == null ? result.days : 0, error);
        });
    }

    #endregion

    #region User data

    /// <summary>
    /// Reloads the user data cache; the handler gets null or the error message.
    /// </summary>
    public static void ReloadUserData(Action<string> handler)
    {
        LoadUserData(null, error =>
        {
            if (handler != null)
                handler(error == null ? null : error.ErrorMessage);
        });
    }

    /// <summary>
    /// Loads the user data from the server; on an error the cached values are handed over.
    /// </summary>
    public static void GetUserData(Action<GetUserDataResult> handler)
    {
        LoadUserData(handler, null);
    }

    /// <summary>
    /// Caches the values at once and saves them; the handler runs once the server has them.
    /// </summary>
    public static void SetUserData(Dictionary<string, string> data, Action handler = null)
    {
        foreach (var pair in data)
        {
            if (pair.Value == null)
                userData.Remove(pair.Key);
            else
                userData[pair.Key] = pair.Value;
        }
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string>(data) }, result =>
        {
            if (handler != null)
                handler();
        }, error => Debug.LogError("SetUserData: " + error.ErrorMessage));
    }

    public static bool GetFlag(string key)
    {
        return GetBoolValue(key);
    }

    public static void SetFlag(string key, bool value)
    {
        SetValue(key, value);
    }

    public static string GetStringValue(string key)
    {
        string value;
        return userData.TryGetValue(key, out value) ? value : null;
    }

    public static int GetIntValue(string key)
    {
        int value;
        return int.TryParse(GetStringValue(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
    }

    public static bool GetBoolValue(string key)
    {
        return GetStringValue(key) == "true";
    }

    public static void SetValue(string key, string value)
    {
        SetUserData(new Dictionary<string, string> { { key, value } });
    }

    public static void SetValue(string key, int value)
    {
        SetValue(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static void SetValue(string key, bool value)
    {
        SetValue(key, value ? "true" : "false");
    }

    /// <summary>
    /// Refreshes the user data cache (and the joined A/B tests kept in it), then answers either
    /// the result or the error; a failed load hands the cached values to resultHandler.
    /// </summary>
    private static void LoadUserData(Action<GetUserDataResult> resultHandler, Action<PlayFabError> doneHandler)
    {
        PlayFabClientAPI.GetUserData(new GetUserDataRequest(), result =>
        {
            userData.Clear();
            foreach (var pair in result.Data)
                userData[pair.Key] = pair.Value.Value;
            string joined;
            joinedABTests = userData.TryGetValue(JoinedABTestsKey, out joined)
                ? JsonConvert.DeserializeObject<Dictionary<string, JoinedABTests>>(joined)
                : new Dictionary<string, JoinedABTests>();
            if (resultHandler != null)
                resultHandler(result);
            if (doneHandler != null)
                doneHandler(null);
        }, error =>
        {
            Debug.LogError("GetUserData: " + error.ErrorMessage);
            if (resultHandler != null)
            {
                var cached = new Dictionary<string, UserDataRecord>();
                foreach (var pair in userData)
                    cached[pair.Key] = new UserDataRecord { Value = pair.Value };
                resultHandler(new GetUserDataResult { Data = cached });
            }
            if (doneHandler != null)
                doneHandler(error);
        });
    }

    #endregion

    #region Statistics and events

    /// <summary>
    /// The cached value; 0 when the player has none.
    /// </summary>
    public static int GetStatistic(string name)
    {
        int value;
        return statistics.TryGetValue(name, out value) ? value : 0;
    }

    public static void UpdateUserStatistics(List<StatisticUpdate> updates, Action<UpdatePlayerStatisticsResult, PlayFabError> handler)
    {
        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = updates }, result =>
        {
            foreach (var update in updates)
                statistics[update.StatisticName] = update.Value;
            handler(result, null);
        }, error => handler(null, error));
    }

    /// <summary>
    /// Sessions recorded on the account so far, this one included once RecordSession ran.
    /// </summary>
    public static int sessionCount
    {
        get { return GetIntValue(SessionCountKey); }
    }

    /// <summary>
    /// A session started before sign-in is recorded once the account's user data has loaded.
    /// </summary>
    public static void RecordSession(DateTime start)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            pendingSession = start;
            return;
        }
        SetUserData(new Dictionary<string, string>
        {
            { SessionCountKey, (sessionCount + 1).ToString(CultureInfo.InvariantCulture) },
            { LastSessionKey, start.ToString("o", CultureInfo.InvariantCulture) }
        });
    }

    /// <summary>
    /// Writes a player event; failures are only logged.
    /// </summary>
    public static void LogEvent(string name, Dictionary<string, object> body)
    {
        var request = new WriteClientPlayerEventRequest { EventName = name, Body = body };
        PlayFabClientAPI.WritePlayerEvent(request, null, error => Debug.LogWarningFormat("LogEvent {0}: {1}", name, error.ErrorMessage));
    }

    public static void SendTestNotification()
    {
        RunCloudScript<CloudScriptErrorResult>("sendTestNotification", null, (result, error) =>
        {
            if (error != null)
                Debug.LogError("SendTestNotification: " + error.ErrorMessage);
        });
    }

    #endregion

    #region Cloud script

    /// <summary>
    /// Calls a cloud script function and reads its return value into T; a script error is handed
    /// over as a PlayFabError.
    /// </summary>
    private static void RunCloudScript<T>(string functionName, object args, Action<T, PlayFabError> handler) where T : class
    {
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = functionName,
            FunctionParameter = args,
            GeneratePlayStreamEvent = true
        };
        PlayFabClientAPI.ExecuteCloudScript(request, result =>
        {
            if (result.Error != null)
            {
                var error = new PlayFabError { Error = PlayFabErrorCode.Unknown, ErrorMessage = result.Error.Error + ": " + result.Error.Message };
                handler(null, error);
                return;
            }
            T value = result.FunctionResult == null ? null : JsonConvert.DeserializeObject<T>(result.FunctionResult.ToString());
            handler(value, null);
        }, error => handler(null, error));
    }

    private class CloudScriptErrorResult
    {
        public string error;
    }

    private class DailyAvailableResult
    {
        public bool available;
    }

    private class DailyGoalsElapsedResult
    {
        public long elapsed;
    }

    private class DailyBonusDaysResult
    {
        public int days;
    }

    private class GrantedItemResult
    {
        public string itemId;
    }

    #endregion
}
