/*
 * Each test gets its own temporary data folder, named in BACKGAMMON_DATA, plus a reset login and
 * engine. It then signs in and opens a checkout through SignInAndOpenStore and waits on results
 * with Engine.RunUntil. Outcomes are counted through two static StoreCheckout events, which the
 * constructor subscribes and Dispose removes. Coin purchases are checked against the server's CO
 * balance and the inventory. Real-money purchases must raise only the failure event and leave the
 * starting 500 coins alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.Store;

namespace Backgammon.Tests
{
    /// <summary>
    /// The store: coin purchases through StoreCheckout as the store panels make them, and
    /// real-money purchases, which the billing stand-in answers as unpaid.
    /// </summary>
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// A GUID makes the folder unique per test instance, so runs never share saved data;
        /// Dispose deletes it with everything inside.
        /// </summary>
        readonly string dataFolder;
        PlayFabCatalog catalog;
        StoreCheckout checkout;
        /// <summary>
        /// failed and succeeded start at 0 because xUnit builds a new instance per test, and the
        /// tests compare them to exact counts.
        /// </summary>
        int failed;
        int succeeded;

        public StoreTests()
        {
            dataFolder = Path.Combine(Path.GetTempPath(), "bg-store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataFolder);
            // The variable points at the fresh folder before the login and engine are reset and
            // before anything signs in.
            Environment.SetEnvironmentVariable("BACKGAMMON_DATA", dataFolder);
            PlayFabManager.ResetLogin();
            Engine.Reset();
            // The events are static, so Dispose must remove these handlers or later tests would
            // also count into this instance.
            StoreCheckout.PurchaseFailed += OnFailed;
            StoreCheckout.PurchaseSuccedded += OnSucceeded;
        }

        public void Dispose()
        {
            StoreCheckout.PurchaseFailed -= OnFailed;
            StoreCheckout.PurchaseSuccedded -= OnSucceeded;
            PlayFabManager.ResetLogin();
            Engine.Reset();
            // The folder is removed last, after the login and engine are reset.
            Directory.Delete(dataFolder, true);
        }

        void OnFailed() { failed++; }

        void OnSucceeded() { succeeded++; }

        /// <summary>
        /// Signs a new account in, loads the player's inventory and the catalog, and opens a
        /// checkout, as the login flow and the menu scene do.
        /// </summary>
        void SignInAndOpenStore()
        {
            // User comes first because the Inventory.Reload below goes through User.Instance.
            new GameObject("User").AddComponent<User>();
            catalog = new GameObject("PlayFabCatalog").AddComponent<PlayFabCatalog>();
            checkout = new GameObject("StoreCheckout").AddComponent<StoreCheckout>();

            PlayFabSigninResult signin = null;
            // Signin answers through a callback, so signin stays null until it runs, and RunUntil
            // waits for that.
            PlayFabManager.Signin(r => signin = r);
            Assert.True(Engine.RunUntil(() => signin != null, 10f));
            // The error message becomes the assertion text if sign-in fails.
            Assert.True(signin.IsSuccess, signin.ErrorMessage);

            bool catalogLoaded = false;
            catalog.GetCatalogItems(() => catalogLoaded = true);
            // The catalog and inventory load together, and the wait below needs both the catalog
            // callback and the inventory's loaded flag.
            User.Instance.Inventory.Reload();
            Assert.True(Engine.RunUntil(() => catalogLoaded && User.Instance.Inventory.loaded, 10f));
        }

        /// <summary>The products of a PlayFab store, as the store displays list them.</summary>
        List<ProductModel> StoreProducts(string storeId)
        {
            PlayfabStore store = null;
            PlayFabManager.GetStore(storeId, (s, e) => { Assert.Null(e); store = s; });
            Assert.True(Engine.RunUntil(() => store != null, 10f));
            // GetProducts turns the store's items into products, so it needs the catalog that
            // SignInAndOpenStore loaded.
            return catalog.GetProducts(store.items.ToArray());
        }

        void InitializePurchaser()
        {
            // The purchaser takes its product list from the loaded catalog, so this runs only
            // after SignInAndOpenStore.
            Purchaser.Initialize(catalog.GetAllProducts());
            Assert.True(Engine.RunUntil(() => Purchaser.IsInitialized, 10f));
        }

        [Fact]
        public void BuyingAPowerUpWithCoinsDebitsTheCoinsAndAddsTheItem()
        {
            SignInAndOpenStore();
            ProductModel wildDice = StoreProducts("PowerUpStore").Find(p => p.id == "wild_dice");
            Assert.True(wildDice.useCoins);
            Assert.Equal(500, User.Instance.GetCoins());

            checkout.TryToBuy(wildDice);

            // The win is counted and the item appears in PlayFabDataStore before the coins are
            // checked.
            Assert.True(Engine.RunUntil(() => succeeded == 1 && PlayFabDataStore.InventoryItemForId("wild_dice") != null, 10f));
            // The inventory reloads on the success event; the coins follow the server's balance.
            Assert.True(Engine.RunUntil(() => User.Instance.GetCoins() == 500 - (int)wildDice.price, 10f));
            // From a 500 start, a server balance of 400 means wild_dice costs 100 here.
            Assert.Equal(400, PlayFabManager.GetCurrencyBalance("CO"));
            Assert.NotNull(User.Instance.Inventory.GetConsumableById("wild_dice"));
            Assert.Equal(0, failed);
        }

        [Fact]
        public void APowerUpCostingMoreThanTheCoinsHeldFailsWithoutAsking()
        {
            SignInAndOpenStore();
            List<ProductModel> products = StoreProducts("PowerUpStore");
            ProductModel pack = products.Find(p => p.id == "bundle.powerups.coins");
            ProductModel doubleSix = products.Find(p => p.id == "double_6");

            // The coin-priced pack leaves 100 coins, which sets up the refusal below.
            checkout.TryToBuy(pack);
            Assert.True(Engine.RunUntil(() => succeeded == 1 && User.Instance.GetCoins() == 100, 10f));

            // 150 coins against the 100 left: refused on the spot, nothing debited or granted.
            checkout.TryToBuy(doubleSix);
            // failed is read right after TryToBuy with no engine step, so the refusal must happen
            // synchronously.
            Assert.Equal(1, failed);
            // One more second of running shows that no late success or debit arrives.
            Engine.Run(1f);
            Assert.Equal(1, succeeded);
            Assert.Equal(100, PlayFabManager.GetCurrencyBalance("CO"));
            Assert.Null(PlayFabDataStore.InventoryItemForId("double_6"));
        }

        [Fact]
        public void ARealMoneyPurchaseFailsAsUnpaid()
        {
            SignInAndOpenStore();
            InitializePurchaser();
            Engine.Step();
            ProductModel coins = StoreProducts("CoinStore").Find(p => p.id == "coins.small");
            Assert.False(coins.useCoins);

            checkout.TryToBuy(coins);

            // After the failure event, one more second confirms that no success, coin grant or
            // item follows.
            Assert.True(Engine.RunUntil(() => failed == 1, 10f));
            Engine.Run(1f);
            Assert.Equal(0, succeeded);
            Assert.Equal(500, PlayFabManager.GetCurrencyBalance("CO"));
            Assert.Null(PlayFabDataStore.InventoryItemForId("coins.small"));
        }

        [Fact]
        public void ACheckoutOpenedBeforeThePurchaserStartsItOnceTheCatalogArrives()
        {
            // A new app session: no purchaser has started yet.
            typeof(Purchaser).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            // The purchaser's static instance was cleared just above, so only opening the store
            // and loading the catalog can start it; InitializePurchaser is never called.
            SignInAndOpenStore();

            Assert.True(Engine.RunUntil(() => Purchaser.IsInitialized, 10f));
        }

        [Fact]
        public void AnOfferBoughtThroughTheDeviceStoreFailsAsUnpaid()
        {
            SignInAndOpenStore();
            StoreManager store = new GameObject("StoreManager").AddComponent<StoreManagerDefault>();
            // Adding the component by itself makes it StoreManager.sharedManager.
            Assert.Same(store, StoreManager.sharedManager);

            // "pending" means no answer has come yet, and a null error means the product data
            // loaded.
            string loadError = "pending";
            PlayFabManager.GetRealMoneyCatalogItems(items =>
                store.requestProductData(items, (error, products) => loadError = error));
            // The device store answers once the purchaser has opened, with its prices.
            InitializePurchaser();
            Assert.True(Engine.RunUntil(() => loadError != "pending", 10f));
            Assert.Null(loadError);
            Assert.True(StoreManager.IsReady);
            // A cached price for bundle.starter shows that the device store returned prices.
            Assert.False(string.IsNullOrEmpty(StoreManager.GetCachedPrice("bundle.starter")));

            PurchaseResult result = null;
            StoreItem storeItem = new StoreItem { ItemId = "bundle.starter" };
            PurchaseManager.MakeRealMoneyPurchase("BundleStore", storeItem, "Store", "Test", r => result = r);

            Assert.True(Engine.RunUntil(() => result != null, 10f));
            // isError and isSuccess are separate fields, so both are checked.
            Assert.True(result.isError);
            Assert.False(result.isSuccess);
            Assert.Equal(500, PlayFabManager.GetCurrencyBalance("CO"));
        }
        [Fact]
        public void AStoreDisplayConfiguresOnePanelPerStoreItemCheapestFirst()
        {
            SignInAndOpenStore();
            GameObject panel = new GameObject("Panel");
            panel.AddComponent<RecordingPanel>();
            // The template stays inactive, and each child of Content is expected to carry its
            // RecordingPanel.
            panel.SetActive(false);
            GameObject tab = new GameObject("PowerUpTab");
            // The tab stays inactive while AddComponent and Wire run, so Unity does not wake the
            // display before its fields are set.
            tab.SetActive(false);
            TestStoreDisplay display = tab.AddComponent<TestStoreDisplay>();
            display.Wire(new GameObject("Content").transform, checkout, panel);
            tab.SetActive(true);

            display.SetupStoreDisplay();

            // Five children, one for each PowerUpStore item listed at the end.
            Assert.True(Engine.RunUntil(() => display.Content.childCount == 5, 10f));
            var ids = new List<string>();
            // Prices are uint, so a start of 0 lets the first panel pass, and each later panel
            // must cost at least as much as the one before.
            uint lastPrice = 0;
            for (int i = 0; i < display.Content.childCount; i++)
            {
                RecordingPanel shown = display.Content.GetChild(i).GetComponent<RecordingPanel>();
                Assert.Same(checkout, shown.checkout);
                Assert.True(shown.product.price >= lastPrice);
                Assert.False(shown.product.onSale);
                lastPrice = shown.product.price;
                ids.Add(shown.product.id);
            }
            // The ids must match in exactly this order, cheapest first.
            Assert.Equal(new[] { "re_roll", "wild_dice", "double_6", "double_xp", "bundle.powerups.coins" }, ids);
        }

        /// <summary>
        /// Sets and exposes the inherited conteiner, checkout and panelToDisplay fields that
        /// StoreDisplay works from.
        /// </summary>
        class TestStoreDisplay : StoreDisplay
        {
            public Transform Content { get { return conteiner; } }

            public void Wire(Transform content, StoreCheckout storeCheckout, GameObject panel)
            {
                conteiner = content;
                checkout = storeCheckout;
                panelToDisplay = panel;
            }
        }

        /// <summary>
        /// Keeps whatever the display passes to Config, so the test can read each panel's product
        /// and checkout.
        /// </summary>
        class RecordingPanel : MonoBehaviour, IProductDisplay
        {
            public ProductModel product;
            public StoreCheckout checkout;

            public void Config(ProductModel product, StoreCheckout checkout)
            {
                this.product = product;
                this.checkout = checkout;
            }
        }
    }
}
