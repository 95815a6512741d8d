/*
 * Gives each test its own temporary data folder through BACKGAMMON_DATA. It clears the offline
 * variable and flag, then resets the login and the engine before signing in against the server's
 * data files. Dispose resets both again and deletes the folder.
 */
using System;
using System.IO;
using PlayFab;
using UnityEngine;
using Xunit;

namespace Backgammon.Tests
{
    /// <summary>
    /// The account layer: signing in through PlayFabManager on a fresh data folder and reading what
    /// the server's data files set.
    /// </summary>
    public class PlayFabManagerTests : IDisposable
    {
        readonly string dataFolder;

        public PlayFabManagerTests()
        {
            // The N format gives 32 hex digits with no hyphens, so each test instance gets its own
            // folder.
            dataFolder = Path.Combine(Path.GetTempPath(), "bg-pfm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataFolder);
            Environment.SetEnvironmentVariable("BACKGAMMON_DATA", dataFolder);
            // Setting the variable to null removes it from the process environment.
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
            // result stays null until the callback runs. RunUntil gives up after 10 seconds and
            // fails the first assertion; the second shows the server's error message.
            PlayFabSigninResult result = null;
            PlayFabManager.Signin(r => result = r);
            Assert.True(Engine.RunUntil(() => result != null, 10f));
            Assert.True(result.IsSuccess, result.ErrorMessage);
        }

        [Fact]
        public void SigninLoadsTheStartingBalanceAndTheTitleData()
        {
            bool loginRaised = false;
            // The handler records whether TitleData was already set when onLogin fired, so a true
            // value proves that the title data loaded before the event.
            Action onLogin = () => loginRaised = PlayFabManager.TitleData != null;
            PlayFabManager.onLogin += onLogin;
            try
            {
                SignIn();
            }
            finally
            {
                // The handler is removed in finally so that it never stays on the static event for
                // later tests, even when SignIn fails.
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
    }
}
