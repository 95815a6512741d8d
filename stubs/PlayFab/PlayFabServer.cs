// Stand-in for the PlayFab game server: an in-process server that keeps one account per custom id
// (and per Facebook token) in playfab-server.json under Application.persistentDataPath, and reads the
// title data, catalogs, stores, drop tables and initial currencies from Resources/PlayFab/*.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    /// <summary>A refused call; turned into a PlayFabError for the caller.</summary>
    public class PlayFabServerException : Exception
    {
        /// <summary>
        /// Stands in for the PlayFab service itself. PlayFabServerState holds the accounts and the
        /// custom-id and Facebook maps, and is loaded and saved as JSON by the caller around each
        /// rule call. The title data, catalogs (one Catalog.&lt;version&gt;.json each), stores and
        /// drop tables are read once from a Resources/PlayFab folder next to the program, not from
        /// Unity resources, and are then cached. Rule methods work on the state or account they are
        /// given, refuse by throwing PlayFabServerException, and hand out copies of stored items.
        /// </summary>
        public PlayFabErrorCode Code;
        public int HttpCode;

        public PlayFabServerException(PlayFabErrorCode code, string message, int httpCode = 400) : base(message)
        {
            Code = code;
            HttpCode = httpCode;
        }
    }

    /// <summary>One player's stored account.</summary>
    public class PlayFabAccount
    {
        public string PlayFabId;
        public uint TotalValueToDateInUSD;
        public List<string> Tags = new List<string>();
        public List<ItemInstance> Inventory = new List<ItemInstance>();
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public Dictionary<string, UserDataRecord> UserData = new Dictionary<string, UserDataRecord>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        /// <summary>Server-only values that cloud functions keep (times of the last grants and so on).</summary>
        public Dictionary<string, string> InternalData = new Dictionary<string, string>();
    }

    /// <summary>The whole stored state (the file's content).</summary>
    public class PlayFabServerState
    {
        public Dictionary<string, PlayFabAccount> Accounts = new Dictionary<string, PlayFabAccount>();
        public Dictionary<string, string> CustomIds = new Dictionary<string, string>();
        public Dictionary<string, string> FacebookIds = new Dictionary<string, string>();
    }

    /// <summary>A store definition as kept in Resources/PlayFab/Stores.json.</summary>
    public class PlayFabStoreDefinition
    {
        public string StoreId;
        public string CatalogVersion;
        public List<StoreItem> Store;
    }

    /// <summary>One entry of a drop table in Resources/PlayFab/DropTables.json.</summary>
    public class PlayFabDropTableNode
    {
        public string ResultItemType = "ItemId";
        public string ResultItem;
        public int Weight;
    }

    /// <summary>The title settings in Resources/PlayFab/Settings.json.</summary>
    public class PlayFabTitleSettings
    {
        public string TitleId;
        public string DefaultCatalog = "Main";
        public Dictionary<string, int> InitialCurrencies = new Dictionary<string, int>();
        public List<string> InitialItems = new List<string>();
        /// <summary>Catalog items the reward cloud functions grant.</summary>
        public string VideoRewardItem;
        public string FacebookRewardItem;
    }

    /// <summary>
    /// The server: data files, stored accounts and the rules of every call. Calls run on the player
    /// loop (PlayFabClientAPI posts them), one at a time.
    /// </summary>
    public static partial class PlayFabServer
    {
        /// <summary>When true (or env BACKGAMMON_OFFLINE=1) every call is refused as unreachable.</summary>
        public static bool Offline;
        const string FileName = "playfab-server.json";

        public static bool IsOffline
        {
            get { return Offline || Environment.GetEnvironmentVariable("BACKGAMMON_OFFLINE") == "1"; }
        }

        public static DateTime Now
        {
            // The local clock is used, so GetTime and item expirations follow the device time
            // rather than PlayFab's server time.
            get { return DateTime.UtcNow; }
        }

        // ---------------- data files ----------------

        static Dictionary<string, string> titleData;
        static Dictionary<string, List<CatalogItem>> catalogs;
        static List<PlayFabStoreDefinition> stores;
        static Dictionary<string, List<PlayFabDropTableNode>> dropTables;
        static PlayFabTitleSettings settings;

        static string DataFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources", "PlayFab"); }
        }

        static string ReadDataFile(string name)
        {
            string path = Path.Combine(DataFolder, name);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        static void LoadData()
        {
            if (settings != null)
                return;
            string text = ReadDataFile("Settings.json");
            settings = text == null ? new PlayFabTitleSettings() : JsonConvert.DeserializeObject<PlayFabTitleSettings>(text);

            titleData = new Dictionary<string, string>();
            text = ReadDataFile("TitleData.json");
            if (text != null)
                foreach (var pair in JObject.Parse(text))
                    titleData[pair.Key] = pair.Value.Type == JTokenType.String ? (string)pair.Value : pair.Value.ToString(Formatting.None);

            catalogs = new Dictionary<string, List<CatalogItem>>();
            if (Directory.Exists(DataFolder))
            {
                foreach (string file in Directory.GetFiles(DataFolder, "Catalog.*.json"))
                {
                    string version = Path.GetFileNameWithoutExtension(file).Substring("Catalog.".Length);
                    var items = JsonConvert.DeserializeObject<List<CatalogItem>>(File.ReadAllText(file));
                    foreach (var item in items)
                    {
                        item.CatalogVersion = version;
                        if (item.Tags == null)
                            item.Tags = new List<string>();
                        if (item.VirtualCurrencyPrices == null)
                            item.VirtualCurrencyPrices = new Dictionary<string, uint>();
                    }
                    catalogs[version] = items;
                }
            }

            text = ReadDataFile("Stores.json");
            stores = text == null ? new List<PlayFabStoreDefinition>() : JsonConvert.DeserializeObject<List<PlayFabStoreDefinition>>(text);
            text = ReadDataFile("DropTables.json");
            dropTables = text == null ? new Dictionary<string, List<PlayFabDropTableNode>>() : JsonConvert.DeserializeObject<Dictionary<string, List<PlayFabDropTableNode>>>(text);
        }

        public static PlayFabTitleSettings Settings { get { LoadData(); return settings; } }

        static T Copy<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }

        static List<CatalogItem> Catalog(string version)
        {
            LoadData();
            List<CatalogItem> items;
            if (!catalogs.TryGetValue(string.IsNullOrEmpty(version) ? settings.DefaultCatalog : version, out items))
                throw new PlayFabServerException(PlayFabErrorCode.CatalogNotFound, "Catalog not found: " + version);
            return items;
        }

        static CatalogItem FindItem(string version, string itemId)
        {
            var item = Catalog(version).FirstOrDefault(i => i.ItemId == itemId);
            if (item == null)
                throw new PlayFabServerException(PlayFabErrorCode.ItemNotFound, "Item not found: " + itemId + " in catalog " + version);
            return item;
        }

        static PlayFabStoreDefinition FindStore(string version, string storeId)
        {
            LoadData();
            var store = stores.FirstOrDefault(s => s.StoreId == storeId && (string.IsNullOrEmpty(version) || s.CatalogVersion == version));
            if (store == null)
                throw new PlayFabServerException(PlayFabErrorCode.StoreNotFound, "Store not found: " + storeId);
            return store;
        }

        // ---------------- stored state ----------------

        public static string StatePath
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, FileName); }
        }

        public static PlayFabServerState LoadState()
        {
            string path = StatePath;
            if (!File.Exists(path))
                return new PlayFabServerState();
            return JsonConvert.DeserializeObject<PlayFabServerState>(File.ReadAllText(path)) ?? new PlayFabServerState();
        }

        public static void SaveState(PlayFabServerState state)
        {
            string path = StatePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(state, Formatting.Indented));
        }

        static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
        }

        static PlayFabAccount Account(PlayFabServerState state, string playFabId)
        {
            PlayFabAccount account;
            if (playFabId == null || !state.Accounts.TryGetValue(playFabId, out account))
                throw new PlayFabServerException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method", 401);
            return account;
        }

        static PlayFabAccount CreateAccount(PlayFabServerState state)
        {
            LoadData();
            var account = new PlayFabAccount { PlayFabId = NewId() };
            foreach (var pair in settings.InitialCurrencies)
                account.VirtualCurrency[pair.Key] = pair.Value;
            state.Accounts[account.PlayFabId] = account;
            foreach (string itemId in settings.InitialItems)
                GrantItem(account, FindItem(null, itemId), new List<ItemInstance>());
            AccountCreated(account);
            return account;
        }

        /// <summary>Drops the instances whose time has run out.</summary>
        static void RemoveExpired(PlayFabAccount account)
        {
            DateTime now = Now;
            account.Inventory.RemoveAll(i => i.Expiration.HasValue && i.Expiration.Value <= now);
        }

        // ---------------- rules ----------------

        public static LoginResult Login(PlayFabServerState state, Dictionary<string, string> ids, string key, bool create)
        {
            string playFabId;
            if (!ids.TryGetValue(key, out playFabId) || !state.Accounts.ContainsKey(playFabId))
            {
                if (!create)
                    throw new PlayFabServerException(PlayFabErrorCode.AccountNotFound, "User not found");
                playFabId = CreateAccount(state).PlayFabId;
                ids[key] = playFabId;
            }
            var account = state.Accounts[playFabId];
            // A ban is a tag named Banned here; the PlayFab service keeps bans as separate records
            // set through its ban calls.
            if (account.Tags.Contains("Banned"))
                throw new PlayFabServerException(PlayFabErrorCode.AccountBanned, "The account making this request is currently banned", 403);
            return new LoginResult { PlayFabId = playFabId };
        }

        public static GetUserInventoryResult GetInventory(PlayFabAccount account)
        {
            RemoveExpired(account);
            return new GetUserInventoryResult
            {
                Inventory = Copy(account.Inventory),
                VirtualCurrency = new Dictionary<string, int>(account.VirtualCurrency)
            };
        }

        public static int Balance(PlayFabAccount account, string currency)
        {
            int balance;
            return account.VirtualCurrency.TryGetValue(currency, out balance) ? balance : 0;
        }

        public static void AddCurrency(PlayFabAccount account, string currency, int amount)
        {
            account.VirtualCurrency[currency] = Balance(account, currency) + amount;
        }

        /// <summary>
        /// Grants one catalog item: a bundle grants its contents (items, drop-table results and
        /// currencies) and then an instance of itself listing them (BundleContents); a stackable
        /// item already held gains the new uses instead of a second instance. Granted instances
        /// are added to <paramref name="granted"/>.
        /// </summary>
        public static void GrantItem(PlayFabAccount account, CatalogItem item, List<ItemInstance> granted)
        {
            // BundledResultTables is not read, so a bundle grants no drop-table results here,
            // whereas PlayFab grants one result from each listed table.
            if (item.Bundle != null)
            {
                if (item.Bundle.BundledVirtualCurrencies != null)
                    foreach (var pair in item.Bundle.BundledVirtualCurrencies)
                        AddCurrency(account, pair.Key, (int)pair.Value);
                if (item.Bundle.BundledItems != null)
                    foreach (string id in item.Bundle.BundledItems)
                        GrantItem(account, FindItem(item.CatalogVersion, id), granted);
            }

            int? uses = item.Consumable != null && item.Consumable.UsageCount.HasValue ? (int?)item.Consumable.UsageCount.Value : null;
            if (item.IsStackable && item.Bundle == null)
            {
                var held = account.Inventory.FirstOrDefault(i => i.ItemId == item.ItemId && i.CatalogVersion == item.CatalogVersion);
                if (held != null)
                {
                    if (uses.HasValue)
                        held.RemainingUses = (held.RemainingUses ?? 0) + uses.Value;
                    granted.Add(Copy(held));
                    return;
                }
            }

            DateTime now = Now;
            var instance = new ItemInstance
            {
                ItemId = item.ItemId,
                ItemInstanceId = NewId(),
                ItemClass = item.ItemClass,
                CatalogVersion = item.CatalogVersion,
                DisplayName = item.DisplayName,
                PurchaseDate = now,
                RemainingUses = uses,
                BundleContents = item.Bundle == null ? null : new List<string>(item.Bundle.BundledItems ?? new List<string>()),
                Expiration = item.Consumable != null && item.Consumable.UsagePeriod.HasValue ? (DateTime?)now.AddSeconds(item.Consumable.UsagePeriod.Value) : null
            };
            account.Inventory.Add(instance);
            granted.Add(Copy(instance));
        }

        /// <summary>Picks one entry of a drop table by weight with UnityEngine.Random; a nested table is evaluated in turn.</summary>
        public static string EvaluateTable(string tableId)
        {
            LoadData();
            List<PlayFabDropTableNode> nodes;
            if (tableId == null || !dropTables.TryGetValue(tableId, out nodes) || nodes.Count == 0)
                throw new PlayFabServerException(PlayFabErrorCode.ItemNotFound, "Drop table not found: " + tableId);
            int total = nodes.Sum(n => n.Weight);
            int pick = UnityEngine.Random.Range(0, total);
            foreach (var node in nodes)
            {
                if (pick < node.Weight)
                    return node.ResultItemType == "TableId" ? EvaluateTable(node.ResultItem) : node.ResultItem;
                pick -= node.Weight;
            }
            return nodes[nodes.Count - 1].ResultItem;
        }

        public static PurchaseItemResult Purchase(PlayFabAccount account, PurchaseItemRequest request)
        {
            PlayFabStoreDefinition store = string.IsNullOrEmpty(request.StoreId) ? null : FindStore(request.CatalogVersion, request.StoreId);
            var item = FindItem(store != null ? store.CatalogVersion : request.CatalogVersion, request.ItemId);
            Dictionary<string, uint> prices = item.VirtualCurrencyPrices;
            if (store != null)
            {
                var storeItem = store.Store.FirstOrDefault(s => s.ItemId == request.ItemId);
                if (storeItem == null)
                    throw new PlayFabServerException(PlayFabErrorCode.ItemNotFound, "Item " + request.ItemId + " is not in store " + request.StoreId);
                prices = storeItem.VirtualCurrencyPrices;
            }
            uint price;
            if (request.VirtualCurrency == null || request.VirtualCurrency == "RM" || prices == null || !prices.TryGetValue(request.VirtualCurrency, out price))
                throw new PlayFabServerException(PlayFabErrorCode.WrongVirtualCurrency, "Item cannot be bought with " + request.VirtualCurrency);
            if (price != request.Price)
                throw new PlayFabServerException(PlayFabErrorCode.WrongPrice, "Price is " + price + ", not " + request.Price);
            if (Balance(account, request.VirtualCurrency) < price)
                throw new PlayFabServerException(PlayFabErrorCode.InsufficientFunds, "Insufficient funds: " + request.VirtualCurrency + " " + Balance(account, request.VirtualCurrency) + " < " + price);

            AddCurrency(account, request.VirtualCurrency, -(int)price);
            var granted = new List<ItemInstance>();
            GrantItem(account, item, granted);
            foreach (var instance in granted)
            {
                instance.UnitCurrency = request.VirtualCurrency;
            }
            return new PurchaseItemResult { Items = granted };
        }

        public static ConsumeItemResult Consume(PlayFabAccount account, ConsumeItemRequest request)
        {
            var instance = account.Inventory.FirstOrDefault(i => i.ItemInstanceId == request.ItemInstanceId);
            if (instance == null)
                throw new PlayFabServerException(PlayFabErrorCode.ItemNotOwned, "Item instance not found: " + request.ItemInstanceId);
            if (request.ConsumeCount <= 0 || !instance.RemainingUses.HasValue || instance.RemainingUses.Value < request.ConsumeCount)
                throw new PlayFabServerException(PlayFabErrorCode.NoRemainingUses, "Not enough uses left on " + instance.ItemId);
            instance.RemainingUses -= request.ConsumeCount;
            if (instance.RemainingUses.Value == 0)
                account.Inventory.Remove(instance);
            return new ConsumeItemResult { ItemInstanceId = instance.ItemInstanceId, RemainingUses = instance.RemainingUses.Value };
        }

        public static UnlockContainerItemResult Unlock(PlayFabAccount account, UnlockContainerItemRequest request)
        {
            var instance = account.Inventory.FirstOrDefault(i => i.ItemId == request.ContainerItemId
                && (string.IsNullOrEmpty(request.CatalogVersion) || i.CatalogVersion == request.CatalogVersion));
            if (instance == null)
                throw new PlayFabServerException(PlayFabErrorCode.ItemNotOwned, "Container not owned: " + request.ContainerItemId);
            var item = FindItem(instance.CatalogVersion, instance.ItemId);
            // The container's KeyItemId is not checked and its ResultTableContents are not
            // evaluated; PlayFab requires the key item to be held and consumes it, and grants a
            // result from each listed table.
            if (item.Container == null)
                throw new PlayFabServerException(PlayFabErrorCode.InvalidParams, request.ContainerItemId + " is not a container");

            var result = new UnlockContainerItemResult { GrantedItems = new List<ItemInstance>(), VirtualCurrency = new Dictionary<string, uint>() };
            if (instance.RemainingUses.HasValue && instance.RemainingUses.Value > 1)
                instance.RemainingUses--;
            else
                account.Inventory.Remove(instance);

            if (item.Container.ItemContents != null)
                foreach (string id in item.Container.ItemContents)
                    GrantItem(account, FindItem(item.CatalogVersion, id), result.GrantedItems);
            if (item.Container.VirtualCurrencyContents != null)
                foreach (var pair in item.Container.VirtualCurrencyContents)
                {
                    AddCurrency(account, pair.Key, (int)pair.Value);
                    result.VirtualCurrency[pair.Key] = pair.Value;
                }
            return result;
        }

        public static GetUserDataResult GetUserData(PlayFabAccount account, GetUserDataRequest request)
        {
            var data = new Dictionary<string, UserDataRecord>();
            foreach (var pair in account.UserData)
                if (request.Keys == null || request.Keys.Count == 0 || request.Keys.Contains(pair.Key))
                    data[pair.Key] = Copy(pair.Value);
            return new GetUserDataResult { Data = data };
        }

        public static UpdateUserDataResult UpdateUserData(PlayFabAccount account, UpdateUserDataRequest request)
        {
            // KeysToRemove and Permission are not read; a null value removes the key, and each
            // stored record is a fresh UserDataRecord with only Value set, so LastUpdated and
            // Permission stay unset.
            if (request.Data != null)
                foreach (var pair in request.Data)
                {
                    if (pair.Value == null)
                        account.UserData.Remove(pair.Key);
                    else
                        account.UserData[pair.Key] = new UserDataRecord { Value = pair.Value };
                }
            return new UpdateUserDataResult();
        }

        public static GetPlayerStatisticsResult GetStatistics(PlayFabAccount account, GetPlayerStatisticsRequest request)
        {
            var list = new List<StatisticValue>();
            foreach (var pair in account.Statistics)
                list.Add(new StatisticValue { StatisticName = pair.Key, Value = pair.Value });
            return new GetPlayerStatisticsResult { Statistics = list };
        }

        public static UpdatePlayerStatisticsResult UpdateStatistics(PlayFabAccount account, UpdatePlayerStatisticsRequest request)
        {
            if (request.Statistics == null)
                throw new PlayFabServerException(PlayFabErrorCode.InvalidParams, "Statistics is required");
            // Each value replaces the stored one, and the Version of each update is ignored;
            // PlayFab applies the statistic's aggregation method, such as Sum or Max, and tracks
            // versions.
            foreach (var update in request.Statistics)
                account.Statistics[update.StatisticName] = update.Value;
            return new UpdatePlayerStatisticsResult();
        }

        public static WriteEventResponse WriteEvent(PlayFabAccount account, WriteClientPlayerEventRequest request)
        {
            if (string.IsNullOrEmpty(request.EventName))
                throw new PlayFabServerException(PlayFabErrorCode.InvalidParams, "EventName is required");
            if (request.EventName == "PlayerJoinedABTest" && request.Body != null)
                JoinedABTest(account, request.Body);
            return new WriteEventResponse();
        }

        public static GetPlayerProfileResult GetProfile(PlayFabServerState state, GetPlayerProfileRequest request, string caller)
        {
            // ProfileConstraints is not read, and each tag gets the fixed segment BGSTUB where
            // PlayFab tags carry the title id.
            var account = Account(state, request.PlayFabId ?? caller);
            return new GetPlayerProfileResult
            {
                PlayerProfile = new PlayerProfileModel
                {
                    TotalValueToDateInUSD = account.TotalValueToDateInUSD,
                    Tags = account.Tags.Select(t => new TagModel { TagValue = "title.BGSTUB." + t }).ToList()
                }
            };
        }

        public static GetCatalogItemsResult GetCatalog(string version)
        {
            return new GetCatalogItemsResult { Catalog = Copy(Catalog(version)) };
        }

        public static GetStoreItemsResult GetStore(GetStoreItemsRequest request)
        {
            var store = FindStore(request.CatalogVersion, request.StoreId);
            return new GetStoreItemsResult
            {
                StoreId = store.StoreId,
                CatalogVersion = store.CatalogVersion,
                Store = store.Store.Select(s => new StoreItem
                {
                    ItemId = s.ItemId,
                    VirtualCurrencyPrices = s.VirtualCurrencyPrices == null ? null : new Dictionary<string, uint>(s.VirtualCurrencyPrices),
                    RealCurrencyPrices = s.RealCurrencyPrices == null ? null : new Dictionary<string, uint>(s.RealCurrencyPrices),
                    CustomData = s.CustomData == null ? null : JToken.FromObject(s.CustomData).DeepClone(),
                    DisplayPosition = s.DisplayPosition
                }).ToList()
            };
        }

        public static GetTitleDataResult GetTitleData(GetTitleDataRequest request)
        {
            LoadData();
            var data = new Dictionary<string, string>();
            foreach (var pair in titleData)
                if (request.Keys == null || request.Keys.Count == 0 || request.Keys.Contains(pair.Key))
                    data[pair.Key] = pair.Value;
            return new GetTitleDataResult { Data = data };
        }
    }
}
