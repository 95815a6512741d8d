using System;
using System.Collections.Generic;
using System.IO;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

namespace Backgammon.Tests
{
    /// <summary>
    /// The account layer: signing in through PlayFabManager on a fresh data folder and reading what
    /// the server's data files set, and the server rules the store and daily bonus rest on.
    /// </summary>
    public class PlayFabManagerTests : IDisposable
    {
        readonly string dataFolder;

        public PlayFabManagerTests()
        {
            dataFolder = Path.Combine(Path.GetTempPath(), "bg-pfm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataFolder);
            Environment.SetEnvironmentVariable("BACKGAMMON_DATA", dataFolder);
            Environment.SetEnvironmentVariable("BACKGAMMON_OFFLINE", null);
            PlayFabServer.Offline = false;
            PlayFabManager.ResetLogin();
            Engine.Reset();
        }

        public void Dispose()
        {
            PlayFabManager.ResetLogin();
            Engine.Reset();
            Directory.Delete(dataFolder, true);
        }

        static void SignIn()
        {
            PlayFabSigninResult result = null;
            PlayFabManager.Signin(r => result = r);
            Assert.True(Engine.RunUntil(() => result != null, 10f));
            Assert.True(result.IsSuccess, result.ErrorMessage);
        }

        [Fact]
        public void SigninLoadsTheStartingBalanceAndTheTitleData()
        {
            bool loginRaised = false;
            Action onLogin = () => loginRaised = PlayFabManager.TitleData != null;
            PlayFabManager.onLogin += onLogin;
            try
            {
                SignIn();
            }
            finally
            {
                PlayFabManager.onLogin -= onLogin;
            }

            Assert.True(PlayFabManager.IsLoggedIn);
            Assert.True(loginRaised);
            Assert.False(string.IsNullOrEmpty(PlayFabManager.PlayFabId));
            // Settings.json: a new account starts with 500 coins; TitleData.json: level 2 needs 100 XP.
            Assert.Equal(500, PlayFabManager.GetCurrencyBalance("CO"));
            Assert.Equal(100, PlayFabManager.TitleData.levelConfig.requiredXP[1]);
            Assert.Equal("Location2", PlayFabManager.TitleData.locationsInfo[1].locationID);
        }

        [Fact]
        public void PurchaseWithTooFewCoinsIsRefusedAndDebitsNothing()
        {
            SignIn();
            List<ItemInstance> bought = null;
            PlayFabError error = null;
            bool done = false;
            // 400 of the 500 coins go on the power-up pack, leaving 100.
            PlayFabManager.PurchaseItem("bundle.powerups.coins", "PowerUpStore", new VirtualCurrencyPrice { currency = "CO", amount = 400 }, (items, e) => { bought = items; error = e; done = true; });
            Assert.True(Engine.RunUntil(() => done, 10f));
            Assert.Null(error);
            Assert.Equal(100, PlayFabManager.GetCurrencyBalance("CO"));
            Assert.Equal(1, PlayFabDataStore.InventoryItemForId("double_xp").RemainingUses);

            done = false;
            PlayFabManager.PurchaseItem("double_xp", "PowerUpStore", new VirtualCurrencyPrice { currency = "CO", amount = 200 }, (items, e) => { bought = items; error = e; done = true; });
            Assert.True(Engine.RunUntil(() => done, 10f));
            Assert.NotNull(error);
            Assert.Equal(PlayFabErrorCode.InsufficientFunds, error.Error);

            string reloaded = "pending";
            PlayFabManager.ReloadInventory(r => reloaded = r);
            Assert.True(Engine.RunUntil(() => reloaded != "pending", 10f));
            Assert.Equal(100, PlayFabManager.GetCurrencyBalance("CO"));
            Assert.Equal(1, PlayFabDataStore.InventoryItemForId("double_xp").RemainingUses);
        }

        [Fact]
        public void DailyLoginBonusIsAvailableOncePerDay()
        {
            SignIn();
            var answers = new List<string>();
            PlayFabManager.CheckDailyLoginBonusAvailable((value, e) => answers.Add(e == null ? value : e.ErrorMessage));
            PlayFabManager.CheckDailyLoginBonusAvailable((value, e) => answers.Add(e == null ? value : e.ErrorMessage));
            Assert.True(Engine.RunUntil(() => answers.Count == 2, 10f));
            Assert.Equal(new[] { "true", "false" }, answers);

            PlayFabServer.ClockOffset = TimeSpan.FromDays(1);
            try
            {
                string next = null;
                PlayFabManager.CheckDailyLoginBonusAvailable((value, e) => next = e == null ? value : e.ErrorMessage);
                Assert.True(Engine.RunUntil(() => next != null, 10f));
                Assert.Equal("true", next);
            }
            finally
            {
                PlayFabServer.ClockOffset = TimeSpan.Zero;
            }
        }
    }
}
