/*
 * Builds the store's product panels. DynamicStoreDisplay loads a PlayFab store, orders its
 * products and instantiates one panel per product, handing each one the product and the shared
 * StoreCheckout through IProductDisplay.Config. Each panel type fills its own texts, badges and
 * images from the ProductModel and wires its buy button to StoreCheckout.TryToBuy with that
 * product. Images come from the catalog's StoreConfigData, matched by imageID.
 */
#region

using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PlayFab.ClientModels;
using Zalnorel.Backgammon;
using TMPro;

#endregion

namespace Zalnorel.Backgammon.Store
{
    /// <summary>
    /// Panel for a bundle: shows the price, the coin amount, a count for each power-up, a badge and
    /// an image.
    /// </summary>
    public class BundleDisplay : MonoBehaviour, IProductDisplay
    {
        [Header("Text references")]
        [SerializeField] TMP_Text priceText;
        [SerializeField] TMP_Text DoubleDiceText;
        [SerializeField] TMP_Text WildDiceText;
        [SerializeField] TMP_Text ReRollText;
        [SerializeField] TMP_Text doubleXPText;
        [SerializeField] TMP_Text coinsAmountText;

        [Header("Button references")]
        [SerializeField] Button buyButton;
        StoreCheckout checkout;
        ProductModel product;

        [Header("Image references")]
        [SerializeField] Image imageRef;
        [Header("Image Configuration")]
        [SerializeField] Sprite[] bundleSprites;

        [Header("Object references")]
        [SerializeField] GameObject rerollObject;
        [SerializeField] GameObject wildDiceObject;
        [SerializeField] GameObject doubleSixObject;
        [SerializeField] GameObject doubleXPObject;
        [SerializeField] GameObject bestValue;
        [SerializeField] GameObject mostPopular;

        /// <summary>
        /// Every call adds another click listener, so configuring the same panel twice makes one
        /// click call TryToBuy twice. The product is stored here for Buy to read on click.
        /// </summary>
        public void Config(ProductModel product, StoreCheckout checkout)
        {
            this.checkout = checkout;
            priceText.text = product.DisplayPrice;
            buyButton.onClick.AddListener(Buy);

            DisplayBundleContent(product);

            this.product = product;

            if (coinsAmountText != null)
            {
                // The n0 format adds group separators and no decimals, so 12500 shows as 12,500
                // under an English culture.
                coinsAmountText.text = product.bundleCoins.ToString("n0");
            }

            // At most one badge is turned on, and bestValue takes precedence; mostPopular can
            // still show when bestValue is set but its object is unassigned.
            if (product.flags != null)
            {
                if (product.flags.bestValue && bestValue != null)
                {
                    bestValue.SetActive(true);
                }
                else
                {
                    if (product.flags.mostPopular && mostPopular != null)
                    {
                        mostPopular.SetActive(true);
                    }
                }
            }

            if (product.image != null)
            {
                PopulateImage(product.image.imageID);
            }
        }

        /// <summary>
        /// Counts how often each known power-up ID appears in the collection; other strings are
        /// ignored. A collection of wild_dice, wild_dice and double_xp gives wild 2, reroll 0,
        /// doubleSix 0 and doubleXP 1, so the reroll and double-six objects are hidden.
        /// </summary>
        void DisplayBundleContent(ProductModel product)
        {
            int wild = 0, reroll = 0, doubleSix = 0, doubleXP = 0;

            foreach (var item in product.collection)
            {
                if (item == "wild_dice")
                {
                    wild++;
                }
                else if (item == "re_roll")
                {
                    reroll++;
                }
                else if (item == "double_6")
                {
                    doubleSix++;
                }
                else if (item == "double_xp")
                {
                    doubleXP++;
                }
            }

            CheckShowPowerUp(WildDiceText, wildDiceObject, wild);
            CheckShowPowerUp(ReRollText, rerollObject, reroll);
            CheckShowPowerUp(DoubleDiceText, doubleSixObject, doubleSix);
            CheckShowPowerUp(doubleXPText, doubleXPObject, doubleXP);
        }

        /// <summary>
        /// With no text, nothing happens; with no object, the count is written even when it is
        /// zero; otherwise a count of zero hides the object and leaves its text as it was.
        /// </summary>
        void CheckShowPowerUp(TMP_Text tmpText, GameObject obj, int value)
        {
            if (tmpText == null)
                return;

            if (obj == null)
            {
                tmpText.text = value.ToString();
                return;
            }

            if (value <= 0)
            {
                obj.SetActive(false);
            }
            else
            {
                obj.SetActive(true);
                tmpText.text = value.ToString();
            }
        }

        void Buy()
        {
            checkout.TryToBuy(product);
        }

        /// <summary>
        /// The first entry whose imageID matches wins; with no match the sprite stays unchanged and
        /// a warning is logged.
        /// </summary>
        void PopulateImage(string imageID)
        {
            StoreConfigData storeConfigData = PlayFabCatalog.Instance.storeConfigData;

            for (int i = 0; i < storeConfigData.itemImages.Length; i++)
            {
                if (storeConfigData.itemImages[i].imageID == imageID)
                {
                    imageRef.sprite = storeConfigData.itemImages[i].sprite;
                    return;
                }
            }
            Debug.LogWarning("No equivalent imageID found in the storeConfig for " + imageID);
        }
    }

    /// <summary>
    /// Panel for a coin pack, with the amount, the price, a badge and an image.
    /// </summary>
    public class CoinsItemProductDisplay : MonoBehaviour, IProductDisplay
    {
        [SerializeField] TMP_Text amount;
        [SerializeField] TMP_Text priceText;

        [SerializeField] Button buyButton;
        StoreCheckout checkout;
        ProductModel product;

        [SerializeField] GameObject bestValue;
        [SerializeField] GameObject mostPopular;

        [Header("Image config")]

        [SerializeField] Image imageRef;
        [SerializeField] Sprite[] coinSprites;

        /// <summary>
        /// As with the bundle panel, each call adds another click listener.
        /// </summary>
        public void Config(ProductModel product, StoreCheckout checkout)
        {
            this.checkout = checkout;
            priceText.text = product.DisplayPrice;
            amount.text = product.bundleCoins.ToString("n0");
            buyButton.onClick.AddListener(Buy);

            this.product = product;


            // bestValue and mostPopular are activated without a null check, so any product with
            // flags needs them assigned on this panel.
            if (product.flags != null)
            {
                if (product.flags.bestValue)
                {
                    bestValue.SetActive(true);
                }
                else
                {
                    if (product.flags.mostPopular)
                    {
                        mostPopular.SetActive(true);
                    }
                }
            }

            if (product.image != null)
            {
                PopulateImage(product.image.imageID);
            }
        }

        void Buy()
        {
            checkout.TryToBuy(product);
        }

        /// <summary>
        /// Same lookup as the bundle panel: the first matching imageID wins, otherwise a warning is
        /// logged.
        /// </summary>
        void PopulateImage(string imageID)
        {
            StoreConfigData storeConfigData = PlayFabCatalog.Instance.storeConfigData;

            for (int i = 0; i < storeConfigData.itemImages.Length; i++)
            {
                if (storeConfigData.itemImages[i].imageID == imageID)
                {
                    imageRef.sprite = storeConfigData.itemImages[i].sprite;
                    return;
                }
            }
            Debug.LogWarning("No equivalent imageID found in the storeConfig for " + imageID);
        }
    }

    /// <summary>
    /// Panel for a single power-up, with the price, the amount, a sale badge and a background
    /// image.
    /// </summary>
    public class PowerUpDisplay : MonoBehaviour, IProductDisplay
    {
        [SerializeField] Image background;
        [SerializeField] TMP_Text priceText;
        [SerializeField] TMP_Text amount;
        [SerializeField] GameObject saleImage;
        [SerializeField] TMP_Text saleText;
        [SerializeField] Button buyButton;
        StoreCheckout checkout;
        ProductModel product;

        [Header("Sprites")]
        [SerializeField] Sprite WildDice;
        [Header("Sprites")]
        [SerializeField] Sprite Double6;
        [Header("Sprites")]
        [SerializeField] Sprite Reroll;
        [Header("Sprites")]
        [SerializeField] Sprite DoubleXP;

        public void Config(ProductModel product, StoreCheckout checkout)
        {
            this.checkout = checkout;
            priceText.text = product.DisplayPrice;

            // saleText is only written when saleImage is assigned, and then even when the product
            // is not on sale; a discount of 20 shows as 20%.
            if (saleImage != null)
            {
                saleImage.SetActive(product.onSale);
                saleText.text = product.discount + "%";
            }

            amount.text = product.amount.ToString();
            buyButton.onClick.AddListener(Buy);

            SetBackgorundImage(product);
            this.product = product;
        }

        /// <summary>
        /// A StoreConfigData match on imageID wins and returns early. Without an image or a match,
        /// tags decide in the order WildDice, Double_6, Reroll, Double_XP; no matching tag leaves
        /// the background unchanged.
        /// </summary>
        void SetBackgorundImage(ProductModel product)
        {
            if (product.image != null)
            {
                StoreConfigData storeConfigData = PlayFabCatalog.Instance.storeConfigData;

                for (int i = 0; i < storeConfigData.itemImages.Length; i++)
                {
                    if (storeConfigData.itemImages[i].imageID == product.image.imageID)
                    {
                        background.sprite = storeConfigData.itemImages[i].sprite;
                        return;
                    }
                }
            }


            if (product.tags.Contains<string>("WildDice"))
            {
                background.sprite = WildDice;
            }
            else if (product.tags.Contains<string>("Double_6"))
            {
                background.sprite = Double6;
            }
            else if (product.tags.Contains<string>("Reroll"))
            {
                background.sprite = Reroll;
            }
            else if (product.tags.Contains<string>("Double_XP"))
            {
                background.sprite = DoubleXP;
            }
        }

        void Buy()
        {
            checkout.TryToBuy(product);
        }
    }

    public class SingleProductDisplay : MonoBehaviour, IProductDisplay
    {
        [SerializeField] TMP_Text priceText;
        [SerializeField] GameObject saleImage;
        [SerializeField] Button buyButton;
        StoreCheckout checkout;
        ProductModel product;

        /// <summary>
        /// Sets only the price, the sale badge and the buy button; each call adds another click
        /// listener.
        /// </summary>
        public void Config(ProductModel product, StoreCheckout checkout)
        {
            this.checkout = checkout;
            priceText.text = product.DisplayPrice;
            if (saleImage != null)
            {
                saleImage.SetActive(product.onSale);
            }

            buyButton.onClick.AddListener(Buy);

            this.product = product;
        }

        void Buy()
        {
            checkout.TryToBuy(product);
        }
    }

    public class DynamicStoreDisplay : StoreDisplayBase
    {
        /// <summary>
        /// Unlike the string overload, this one neither clears earlier panels nor shows loading;
        /// the enum is mapped to a PlayFab store ID through storesID.
        /// </summary>
        public void Show(ItemStoreType playFabStore)
        {
            Init();
            PlayFabManager.GetStore(storesID[playFabStore], OnStoreLoaded);
        }

        public void Show(string playFabStore)
        {
            // Destroy takes effect at the end of the frame, so the children stay in place and the
            // index walk visits each of them.
            for (int i = 0; i < conteiner.childCount; i++)
            {
                Destroy(conteiner.GetChild(i).gameObject);
            }
            Init();
            // Loading is shown while the store request runs.
            checkout.StartLoading();
            PlayFabManager.GetStore(playFabStore, OnStoreLoaded);
        }

        /// <summary>
        /// The products are first reordered by ReloadInfo. The panelToDisplay prefab must carry an
        /// IProductDisplay component, since the result of GetComponent is used directly.
        /// </summary>
        protected override void CreatePanels(List<ProductModel> products)
        {
            List<ProductModel> orderedProducts = ReloadInfo(products);

            foreach (var item in orderedProducts)
            {
                GameObject _go = Instantiate(panelToDisplay, conteiner) as GameObject;

                IProductDisplay _pro = _go.GetComponent<IProductDisplay>();

                _pro.Config(item, checkout);
            }
        }
    }
}
