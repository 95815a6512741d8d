/*
 * JSON shapes for store offers and for the result of consuming an offer. CatalogItemCustomData and
 * OfferCustomData each parse their own custom data text through a static Parse. OfferCustomData
 * can nest a QuickStoreCustomData block. OnConsumeOfferResult carries inventory items and currency
 * balances.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;
using Newtonsoft.Json;

namespace PlayFab
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CatalogItemCustomData
    {
        [JsonProperty]
        public string promo;
        [JsonProperty]
        public string image;
        [JsonProperty]
        public string crossoutText;
        [JsonProperty]
        public string flagType;
        [JsonProperty]
        public string[] flags;
        
        /// <summary>
        /// Passes the text straight to JsonConvert with no catch. Malformed JSON throws to the
        /// caller, unlike TitleData.ParseNormalData, which logs and falls back.
        /// </summary>
        public static CatalogItemCustomData Parse(string json)
        {
            return JsonConvert.DeserializeObject<CatalogItemCustomData>(json);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class OfferCustomData
    {
        [JsonProperty]
        public string icon;
        [JsonProperty]
        public string assetBundleKey;
        [JsonProperty]
        public string dialogPrefab;
        [JsonProperty]
        public string skyscraper;
        [JsonProperty]
        public string skyscraperButtonKey;
        [JsonProperty]
        public string skyscraperHeaderKey;
        [JsonProperty]
        public string purchaseItem;
        [JsonProperty]
        public string bodyTextKey;
        [JsonProperty]
        public string buyButtonKey;
        [JsonProperty]
        public string bonusTextKey;
        [JsonProperty]
        public string bonusAmount;
        [JsonProperty]
        public string creativeId;
        /// <summary>
        /// A bool, so when the key is absent from the JSON it reads as false.
        /// </summary>
        [JsonProperty]
        public bool oneTime;
        /// <summary>
        /// Null when the JSON has no quickStore object, so readers must check before using title.
        /// </summary>
        [JsonProperty]
        public QuickStoreCustomData quickStore;

        public static OfferCustomData Parse(string json)
        {
            return JsonConvert.DeserializeObject<OfferCustomData>(json);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class QuickStoreCustomData
    {
        [JsonProperty]
        public string title;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class OnConsumeOfferResult
    {
        /// <summary>
        /// Currency amounts here are signed int, while the currency drip results use uint for the
        /// same kind of map.
        /// </summary>
        [JsonProperty]
        public ItemInstance[] Inventory;
        [JsonProperty]
        public Dictionary<string, int> VirtualCurrency;
    }
}
