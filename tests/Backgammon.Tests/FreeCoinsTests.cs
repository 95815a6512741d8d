/*
 * Each test starts a new player and waits in RunToMenu until the menu, the loaded inventory and
 * both free-coin buttons are up, then runs one more second. Coins are checked in two places: the
 * shown CashDisplay total is awaited first, then the account's "CO" currency in the saved
 * PlayFabServer state is asserted. The drip test moves its timer by editing that saved state
 * directly. The interstitial test hooks the log and the MoPub shown event and removes both in
 * finally.
 */
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using TMPro;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.UI;

namespace Backgammon.Tests
{
    /// <summary>
    /// Free coins on the menu: the currency drip and its timer, the rewarded video's coins, and
    /// the interstitial between scenes once the first session is over.
    /// </summary>
    public class FreeCoinsTests
    {
        static void RunToMenu(HostSession session)
        {
            Assert.True(session.RunUntil(() => HostSession.Scene == "Menu" && User.Instance.Inventory.loaded
                && HostSession.ActiveButton("ButtonFreeCoins") != null && HostSession.ActiveButton("ButtonWatchVideo") != null, 60), "the menu's free coins");
            session.RunUntil(() => false, 1);
        }

        static PlayFabAccount Account()
        {
            // Single throws unless the saved state holds exactly one account, the new player's.
            return PlayFabServer.LoadState().Accounts.Values.Single();
        }

        static string CoinsShown()
        {
            // The first TMP_Text under the CashDisplay, the total the menu shows.
            return Object.FindObjectOfType<CashDisplay>().GetComponentInChildren<TMP_Text>().text;
        }

        [Fact]
        public void DripCollectsFromItsButtonOnceUntilItsTimerRunsOut()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                session.Start();
                RunToMenu(session);
                // The drip's amount comes from the player's A/B cohort's catalog item.
                int amount = (int)CurrencyDripManager.SoftCurrencyAmount;
                Assert.True(amount > 0);
                // With an amount of 50 the label reads "Collect $50".
                Assert.Equal("Collect $" + amount, HostSession.ActiveButton("ButtonFreeCoins").GetComponentInChildren<TMP_Text>().text);
                int before = Account().VirtualCurrency["CO"];

                Assert.True(session.Commands.Press("ButtonFreeCoins"));
                // With 100 before and 50 collected, both the shown total and the server's must
                // read 150.
                Assert.True(session.RunUntil(() => CoinsShown() == (before + amount).ToString(), 10), "the coins shown after a collect");
                Assert.Equal(before + amount, Account().VirtualCurrency["CO"]);
                // A collect leaves the state at AvailableCVA; the refused press below moves
                // neither total.
                Assert.Equal(CurrencyDripManager.State.AvailableCVA, CurrencyDripManager.CurrentState);

                // A second press while the timer runs is refused.
                Assert.True(session.Commands.Press("ButtonFreeCoins"));
                // Two seconds of play give a refused press time to show any change before both
                // totals are read.
                session.RunUntil(() => false, 2);
                Assert.Equal(before + amount, Account().VirtualCurrency["CO"]);
                Assert.Equal((before + amount).ToString(), CoinsShown());

                // The timer runs out (the account's drip comes due): the next press collects again.
                var state = PlayFabServer.LoadState();
                // The drip is the account's "currency.drip" inventory item; its availableDate in
                // CustomData is what gets moved.
                var drip = state.Accounts.Values.Single().Inventory.Single(i => i.ItemId == "currency.drip");
                // A minute in the past, in the round-trip "o" format; the edited state must be
                // saved before the press.
                drip.CustomData["availableDate"] = System.DateTime.UtcNow.AddMinutes(-1).ToString("o");
                PlayFabServer.SaveState(state);
                Assert.True(session.Commands.Press("ButtonFreeCoins"));
                // Two collects in all: with 100 before and 50 each, the total is 200.
                Assert.True(session.RunUntil(() => CoinsShown() == (before + 2 * amount).ToString(), 10), "the coins shown after the timer ran out");
                Assert.Equal(before + 2 * amount, Account().VirtualCurrency["CO"]);
            }
        }

        [Fact]
        public void DripWithNoCatalogItemForThePlayersLevelStillReachesTheMenu()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                // An account whose level currency is 0: no drip item (levels 1 and 5) matches it.
                session.Start();
                RunToMenu(session);
                // RelaunchWith sets the level currency "LV" to 0 and relaunches; the menu must
                // still come up.
                Assert.True(session.RelaunchWith(account => account.VirtualCurrency["LV"] = 0), "the menu");
                Assert.Equal(0, Engine.ExceptionCount);
                // No matching item gives an amount of 0, yet the state still leaves Unknown and no
                // exception is counted.
                Assert.Equal(0u, CurrencyDripManager.SoftCurrencyAmount);
                Assert.NotEqual(CurrencyDripManager.State.Unknown, CurrencyDripManager.CurrentState);
            }
        }

        [Fact]
        public void RewardedVideoGivesItsCoins()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                session.Start();
                RunToMenu(session);
                var button = HostSession.ActiveButton("ButtonWatchVideo");
                // The label and the grant checked below both use 25 coins.
                Assert.Equal("Watch a video to earn 25 coins", button.GetComponent<PlayRewardedAdButton>().coinsText.text);
                int before = Account().VirtualCurrency["CO"];

                Assert.True(session.Commands.Press("ButtonWatchVideo"));
                Assert.True(session.RunUntil(() => CoinsShown() == (before + 25).ToString(), 10), "the coins shown after the video");
                Assert.Equal(before + 25, Account().VirtualCurrency["CO"]);
                Assert.Null(Object.FindObjectOfType<ErrorDialog>());
            }
        }

        [Fact]
        public void RewardedVideoThatFailsToPlayShowsItsError()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                session.Start();
                RunToMenu(session);
                int before = Account().VirtualCurrency["CO"];

                // The debug console's test show played the unit's video a moment before, so this
                // show fails to play.
                AdManager.Test_ShowRewardedVideo("CURRENCY_DRIP_CVA");
                Assert.True(session.Commands.Press("ButtonWatchVideo"));
                // The failed show brings up the error dialog; after two more seconds the server
                // total must be unchanged.
                Assert.True(session.RunUntil(() => Object.FindObjectOfType<ErrorDialog>() != null, 10), "the error dialog");
                session.RunUntil(() => false, 2);
                Assert.Equal(before, Account().VirtualCurrency["CO"]);
            }
        }

        [Fact]
        public void InterstitialShowsBetweenScenesInALaterSession()
        {
            var errors = new List<string>();
            int shown = 0;
            // Only error-level log messages are kept, to look for PrepareInterstitial failures
            // afterwards.
            Application.LogCallback log = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
            System.Action<string> onShown = unit => shown++;
            using (var session = new HostSession(tutorialDone: true))
            {
                Application.logMessageReceived += log;
                MoPubManager.OnInterstitialShownEvent += onShown;
                try
                {
                    // The first session (onboarding) prepares no interstitial; the next one does.
                    session.Start();
                    RunToMenu(session);
                    // No interstitial in the first session; one is ready after Relaunch starts the
                    // next.
                    Assert.False(AdManager.HasInterstitial());
                    session.Relaunch();
                    RunToMenu(session);
                    Assert.True(AdManager.HasInterstitial());

                    // The first location menu whose button takes presses; its Press starts the
                    // move to the match scene.
                    var open = Object.FindObjectsOfType<LocationMenu>().First(m => m.locationButton.interactable);
                    Assert.True(open.locationButton.Press());
                    Assert.True(session.RunUntil(() => HostSession.Scene == "Backgammon", 60), "the match after the ad");
                    // Exactly one interstitial was shown on the way to the match.
                    Assert.Equal(1, shown);
                    Assert.DoesNotContain(errors, e => e.Contains("PrepareInterstitial"));
                }
                finally
                {
                    // Unhooked in finally so neither handler outlives the test when an assertion
                    // throws.
                    Application.logMessageReceived -= log;
                    MoPubManager.OnInterstitialShownEvent -= onShown;
                }
            }
        }
    }
}
