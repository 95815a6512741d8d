// Stand-in for the PlayFab client SDK's models (namespace PlayFab.ClientModels): the requests,
// results and catalog/inventory types that the game and the stand-in server use.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    // ---- catalog, store, inventory ----

    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount;
        public uint? UsagePeriod;
    }

    public class CatalogItemContainerInfo
    {
        public List<string> ItemContents;
        public Dictionary<string, uint> VirtualCurrencyContents;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public string Description;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public Dictionary<string, uint> RealCurrencyPrices;
        public List<string> Tags;
        public string CustomData;
        public CatalogItemConsumableInfo Consumable;
        public CatalogItemContainerInfo Container;
        public CatalogItemBundleInfo Bundle;
        public bool IsStackable;
    }

    public class StoreItem
    {
        public string ItemId;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public Dictionary<string, uint> RealCurrencyPrices;
        /// <summary>JSON value; ToString() gives its JSON text.</summary>
        public object CustomData;
        public uint? DisplayPosition;
    }

    /// <summary>
    /// This stub has fewer fields than the SDK's ItemInstance, which also carries UnitPrice,
    /// UsesIncrementedBy, BundleParent and Annotation.
    /// </summary>
    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public List<string> BundleContents;
        public DateTime? PurchaseDate;
        public DateTime? Expiration;
        public int? RemainingUses;
        public string UnitCurrency;
        public Dictionary<string, string> CustomData;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon { public string CatalogVersion; }
    public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog; }

    public class GetStoreItemsRequest : PlayFabRequestCommon { public string CatalogVersion; public string StoreId; }
    public class GetStoreItemsResult : PlayFabResultCommon
    {
        public string CatalogVersion;
        public string StoreId;
        public List<StoreItem> Store;
    }

    public class GetUserInventoryRequest : PlayFabRequestCommon { }
    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class PurchaseItemRequest : PlayFabRequestCommon
    {
        public string ItemId;
        public int Price;
        public string VirtualCurrency;
        public string CatalogVersion;
        public string StoreId;
    }
    public class PurchaseItemResult : PlayFabResultCommon { public List<ItemInstance> Items; }

    public class ConsumeItemRequest : PlayFabRequestCommon
    {
        public string ItemInstanceId;
        public int ConsumeCount;
    }
    public class ConsumeItemResult : PlayFabResultCommon { public string ItemInstanceId; public int RemainingUses; }

    public class UnlockContainerItemRequest : PlayFabRequestCommon
    {
        public string ContainerItemId;
        public string CatalogVersion;
    }
    public class UnlockContainerItemResult : PlayFabResultCommon
    {
        public List<ItemInstance> GrantedItems;
        public Dictionary<string, uint> VirtualCurrency;
    }

    // ---- sign-in and account ----

    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public bool? CreateAccount;
        public string TitleId;
    }

    public class LoginWithFacebookRequest : PlayFabRequestCommon
    {
        public string AccessToken;
        public bool? CreateAccount;
        public string TitleId;
    }

    /// <summary>
    /// Only PlayFabId is carried here; the SDK's LoginResult also gives SessionTicket,
    /// NewlyCreated, LastLoginTime and more.
    /// </summary>
    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
    }

    public class LinkFacebookAccountRequest : PlayFabRequestCommon { public string AccessToken; }
    public class LinkFacebookAccountResult : PlayFabResultCommon { }

    public class TagModel { public string TagValue; }

    public class PlayerProfileModel
    {
        public uint? TotalValueToDateInUSD;
        public List<TagModel> Tags;
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowAvatarUrl;
        public bool ShowTags;
    }

    public class GetPlayerProfileRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public PlayerProfileViewConstraints ProfileConstraints;
    }
    public class GetPlayerProfileResult : PlayFabResultCommon { public PlayerProfileModel PlayerProfile; }

    public class UpdateAvatarUrlRequest : PlayFabRequestCommon { public string ImageUrl; }
    public class EmptyResponse : PlayFabResultCommon { }
    public class EmptyResult : PlayFabResultCommon { }

    // ---- title data, user data, statistics, events, time ----

    public class GetTitleDataRequest : PlayFabRequestCommon { public List<string> Keys; }
    public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data; }

    /// <summary>
    /// Only Value is kept here; the SDK's record also has LastUpdated and Permission.
    /// </summary>
    public class UserDataRecord
    {
        public string Value;
    }

    public class GetUserDataRequest : PlayFabRequestCommon { public List<string> Keys; public string PlayFabId; }
    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
    }
    public class UpdateUserDataResult : PlayFabResultCommon { }

    /// <summary>
    /// Neither statistic type has a Version field here, unlike the SDK's StatisticValue and
    /// StatisticUpdate, which both have one.
    /// </summary>
    public class StatisticValue { public string StatisticName; public int Value; }
    public class StatisticUpdate { public string StatisticName; public int Value; }

    public class GetPlayerStatisticsRequest : PlayFabRequestCommon { }
    public class GetPlayerStatisticsResult : PlayFabResultCommon { public List<StatisticValue> Statistics; }

    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon
    {
        public string EventName;
        public Dictionary<string, object> Body;
    }
    public class WriteEventResponse : PlayFabResultCommon { }

    public class GetTimeRequest : PlayFabRequestCommon { }
    public class GetTimeResult : PlayFabResultCommon { public DateTime Time; }

    // ---- cloud script ----

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }

    /// <summary>
    /// The SDK's error also has a StackTrace, which this stub leaves out.
    /// </summary>
    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
    }

    /// <summary>
    /// Only the name, the returned value and the error are given here; the SDK's result also
    /// carries Logs, ExecutionTimeSeconds and other figures from the run.
    /// </summary>
    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        /// <summary>JSON value returned by the function; ToString() gives its JSON text.</summary>
        public object FunctionResult;
        public ScriptExecutionError Error;
    }

    // ---- receipts ----

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string CurrencyCode;
        public uint? PurchasePrice;
        public string ReceiptJson;
        public string Signature;
    }
    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon { }

    public class ValidateIOSReceiptRequest : PlayFabRequestCommon
    {
        public string CurrencyCode;
        public int PurchasePrice;
        public string ReceiptData;
    }
    public class ValidateIOSReceiptResult : PlayFabResultCommon { }
}
