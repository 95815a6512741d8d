using Xunit;

namespace Backgammon.Tests
{
    /// <summary>The progression manager: the title's unlock table of levels and their XP costs.</summary>
    public class ProgressionTests
    {
        [Fact]
        public void TheLevelBelowTheTopCostsTheTopLevelsXP()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                // The unlock table runs to level 10, at 2000 XP (level 9 costs 1600).
                session.Start();
                Assert.True(session.RunToMenu());
                Assert.True(session.RelaunchWith(account => account.VirtualCurrency["LV"] = 9));
                string error = "loading";
                ProgressionManager.Load(e => error = e);
                Assert.True(session.RunUntil(() => error != "loading", 10));
                Assert.Null(error);
                Assert.Equal(2000, ProgressionManager.NextLevelXP);
            }
        }
    }
}
