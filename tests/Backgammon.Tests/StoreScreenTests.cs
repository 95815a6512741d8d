/*
 * Plays the menu's store screen and the new-player offer through typed commands, reading the
 * screen back as text after each step. AtTheMenu gives every test a signed-in menu with the store
 * button shown and the inventory loaded, and Shown returns only the text of the latest Show.
 * Purchases are checked three ways, by User, by PlayFabManager's currency balance and by
 * PlayFabDataStore's inventory.
 */
using System.Reflection;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zalnorel.Backgammon;

namespace Backgammon.Tests
{
    /// <summary>The menu's store screen and the new-player offer, played by typed commands.</summary>
    public class StoreScreenTests
    {
        static HostSession AtTheMenu()
        {
            var session = new HostSession(tutorialDone: true);
            session.Start();
            // The inventory must be loaded too, since the tests read consumables and coin balances
            // straight after.
            Assert.True(session.RunUntil(() => HostSession.Scene == "Menu" && HostSession.ActiveButton("ButtonStore") != null && User.Instance.Inventory.loaded, 60));
            session.RunUntil(() => false, 1);
            return session;
        }

        static string Shown(HostSession session)
        {
            // The buffer is cleared first, so the returned text holds only this Show.
            session.Output.GetStringBuilder().Clear();
            session.Commands.Show();
            return session.Output.ToString();
        }

        [Fact]
        public void APowerUpBoughtFromTheStoreScreenTakesItsCoinsAndJoinsTheInventory()
        {
            using (var session = AtTheMenu())
            {
                Assert.True(session.Commands.Press("ButtonStore"));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonBuyPowerUp") != null, 10));
                session.RunUntil(() => false, 0.5f);
                // Both buttons share one name, listed in order with item, amount and price.
                Assert.Contains("ButtonBuyPowerUp [Reroll, 1, 50], ButtonBuyPowerUp [WildDice, 1, 100]", Shown(session));

                // The number picks the second of the same-named buttons, the WildDice at 100
                // coins: 500 less 100 leaves 400.
                Assert.True(session.Commands.Press("ButtonBuyPowerUp 2"));
                Assert.True(session.RunUntil(() => User.Instance.GetCoins() == 400 && User.Instance.Inventory.GetConsumableById("wild_dice") != null, 10));
                Assert.Equal(400, PlayFabManager.GetCurrencyBalance("CO"));
                // The bought consumable starts with one use.
                Assert.Equal(1, PlayFabDataStore.InventoryItemForId("wild_dice").RemainingUses);
                string shown = Shown(session);
                Assert.Contains("screen: Panel PurchaseSuccess", shown);
                Assert.Contains("Amount: 400", shown);
            }
        }

        [Fact]
        public void ACoinsPackFromTheStoreScreenFailsAsUnpaidAndTheCoinsStay()
        {
            using (var session = AtTheMenu())
            {
                Assert.True(session.Commands.Press("ButtonStore"));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonStoreCoins") != null, 10));
                Assert.True(session.Commands.Press("ButtonStoreCoins"));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonBuyCoins") != null, 10));
                Assert.Contains("ButtonBuyCoins [Coins, 500, $0.99]", Shown(session));

                Assert.True(session.Commands.Press("ButtonBuyCoins"));
                // Shown is called in the polled condition, so the screen text is refreshed on
                // every check.
                Assert.True(session.RunUntil(() => Shown(session).Contains("screen: Panel PurchaseFailed"), 10));
                session.RunUntil(() => false, 1);
                // The failed real-money pack leaves the 500 coins and adds no item.
                Assert.Equal(500, PlayFabManager.GetCurrencyBalance("CO"));
                Assert.Null(PlayFabDataStore.InventoryItemForId("coins.small"));
                Assert.Contains("Amount: 500", Shown(session));
            }
        }

        [Fact]
        public void TheNewPlayerOfferOpensFromTheMenuWithItsAmountAndPrice()
        {
            // The offers shown automatically are kept for the app's session: this one is a new one.
            typeof(OfferAutomaticDisplay).GetField("offersExhibited", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            using (var session = AtTheMenu())
            {
                // Shown once by itself when the menu opens, with the store ready.
                Assert.Single(Object.FindObjectsOfType<SpecialOfferDialog>());
                Assert.True(session.Commands.Press("ButtonOfferClose"));
                Assert.True(session.RunUntil(() => Object.FindObjectsOfType<SpecialOfferDialog>().Length == 0, 1));

                Assert.True(session.Commands.Press("ButtonOffer"));
                session.RunUntil(() => false, 0.5f);
                string shown = Shown(session);
                Assert.Contains("dialog: SpecialOfferDialog", shown);
                // The amount is the 1500 coins formatted through the localized currency string.
                Assert.Contains("Amount: " + LocalizationManager.GetLocalizedString("STRING_CURRENCY_ICON", 1500.ToStringC()), shown);
                Assert.Contains("ButtonOfferBuy [" + StoreManager.GetStoreProduct("bundle.newplayer").priceString + "]", shown);
                Assert.True(session.Commands.Press("ButtonOfferClose"));

                // Not shown by itself again in the same session.
                SceneManager.LoadScene("Menu");
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonOffer") != null, 30));
                session.RunUntil(() => false, 1);
                Assert.Empty(Object.FindObjectsOfType<SpecialOfferDialog>());
            }
        }
    }
}
