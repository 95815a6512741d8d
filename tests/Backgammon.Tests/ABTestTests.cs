using Newtonsoft.Json.Linq;
using PlayFab;
using Xunit;

namespace Backgammon.Tests
{
    /// <summary>The title data's A/B tests: a new player joins them, and the joined bucket's variant applies.</summary>
    public class ABTestTests
    {
        [Fact]
        public void ANewPlayerJoinsTheTestsAndTheBucketsVariantTakesEffect()
        {
            // Seed 4 puts this player in bucket B of both tests.
            using (var session = new HostSession(tutorialDone: true, seed: 4))
            {
                session.Start();
                Assert.True(session.RunUntil(() => HostSession.Scene == "Menu" && CurrencyDripManager.CurrentState != CurrencyDripManager.State.Unknown
                    && CurrencyDripManager.SoftCurrencyAmount > 0, 60), "the menu with the currency drip");

                // Joining is logged as PlayerJoinedABTest, which the server keeps on the account.
                var joined = JObject.Parse(PlayFabServer.LoadState().Accounts[PlayFabManager.PlayFabId].UserData["joinedABTests"].Value);
                foreach (var test in ABTestManager.tests)
                {
                    Assert.Equal(LocalUserSettings.GetTestBucket(test.name), (int)joined[test.name]["bucket"]);
                }

                // configVariant B reads configurationB (an offer after 300 s of play instead of 600 s);
                // currencyDripTable B drips from cohort B's catalog items (50 instead of 100).
                Assert.Equal(1, LocalUserSettings.GetTestBucket("configVariant"));
                Assert.Equal(1, LocalUserSettings.GetTestBucket("currencyDripTable"));
                Assert.Equal(300f, PlayFabManager.TitleData.configuration.settings.specialOfferSessionLengthThreshold);
                Assert.Equal(50u, CurrencyDripManager.SoftCurrencyAmount);
            }
        }
    }
}
