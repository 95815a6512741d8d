using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;

namespace Backgammon.Tests
{
    /// <summary>
    /// The player's level: experience added through User.Instance past a threshold of the title
    /// data raises the level, and the level is kept by the account.
    /// </summary>
    public class UserLevelTests : IDisposable
    {
        readonly string dataFolder;

        public UserLevelTests()
        {
            dataFolder = Path.Combine(Path.GetTempPath(), "bg-user-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataFolder);
            Environment.SetEnvironmentVariable("BACKGAMMON_DATA", dataFolder);
            Engine.Reset();
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(dataFolder, true);
        }

        /// <summary>
        /// What the Launch scene and LoginManager do: the User object, a PlayFab sign-in, the user
        /// data, then User.LoggedIn; stepped until the inventory has loaded.
        /// </summary>
        static User SignIn()
        {
            new GameObject("User").AddComponent<User>();
            Engine.Step();

            bool signedIn = false;
            PlayFabManager.Signin(result => signedIn = result.IsSuccess);
            Assert.True(Engine.RunUntil(() => signedIn, 10f));
            bool userData = false;
            PlayFabManager.ReloadUserData(response => userData = true);
            Assert.True(Engine.RunUntil(() => userData, 10f));

            User.Instance.LoggedIn();
            Assert.True(Engine.RunUntil(() => User.Instance.Inventory.loaded, 10f));
            return User.Instance;
        }

        [Fact]
        public void ExperiencePastTheThresholdRaisesTheLevel()
        {
            User user = SignIn();
            int level = user.GetPlayerLevel();
            int required = PlayFabManager.TitleData.levelConfig.requiredXP[level];
            Assert.Equal(required, user.GetPlayerRequiredXp());
            int raisedLevel = -1;
            user.onExperienceGained += (newLevel, progression) => raisedLevel = newLevel;

            User.Instance.AddExperience(required + 3);

            Assert.Equal(level + 1, user.GetPlayerLevel());
            Assert.Equal(3, user.GetPlayerCurrentXp());
            Assert.Equal(level + 1, raisedLevel);
        }

        [Fact]
        public void LevelIsKeptForTheNextSession()
        {
            User user = SignIn();
            int level = user.GetPlayerLevel();
            user.AddExperience(PlayFabManager.TitleData.levelConfig.requiredXP[level] + 3);
            Engine.Run(1f);

            Engine.Reset();
            user = SignIn();

            Assert.Equal(level + 1, user.GetPlayerLevel());
            Assert.Equal(3, user.GetPlayerCurrentXp());
        }
    }
}
