/*
 * Drives a seeded host session through sign-in to the menu, plays one whole match with
 * MatchDriver, then opens the profile screen and checks each statistic field against the values
 * User and PlayFabManager hold. It ends by matching the screen's dice collection against the
 * locations' dice icons.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.UI;

namespace Backgammon.Tests
{
    /// <summary>The profile screen opened from the menu: the account's statistics and the dice collection.</summary>
    public class ProfileTests
    {
        [Fact]
        public void ProfileAfterAMatchShowsItsStatisticsCounted()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                session.Start();
                Assert.True(session.RunToMenu());
                // The condition never holds, so this only runs the host for the full timeout of 1
                // before the match starts.
                session.RunUntil(() => false, 1);
                Assert.True(MatchDriver.PlayMatchFromMenu(session), "the match ended and the menu came back");
                // The sum reaching exactly 1 shows the one match was counted once, as a win or as
                // a loss.
                Assert.True(session.RunUntil(() => User.Instance.GetPlayerTotalWins() + User.Instance.GetPlayerTotalLosses() == 1, 30));

                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonProfile") != null, 10));
                Assert.True(session.Commands.Press("ButtonProfile"));
                var profile = Object.FindObjectOfType<ProfileScreen>();
                // Waits for an eight-character hh:mm:ss text that is not all zeros, so the time
                // played has been filled in.
                Assert.True(session.RunUntil(() => profile.timePlayedText.text.Length == 8 && profile.timePlayedText.text != "00:00:00", 5), "time played: " + profile.timePlayedText.text);
                Assert.Equal(User.Instance.GetPlayerTotalWins().ToString(), profile.winsText.text);
                Assert.Equal(User.Instance.GetPlayerTotalLosses().ToString(), profile.defeatText.text);
                // The shown text is parsed back into seconds to compare with the stored statistic:
                // "00:02:05" gives 125.
                Assert.Equal(PlayFabManager.GetStatistic(PlayerStatistics.TIME_PLAYED_STATS_KEY), (int)System.TimeSpan.Parse(profile.timePlayedText.text).TotalSeconds);
                // At least one of the two totals moved, so the next two comparisons check values
                // above zero.
                Assert.True(PlayFabManager.GetStatistic(PlayerStatistics.TOTAL_SCORE_KEY) + PlayFabManager.GetStatistic(PlayerStatistics.TOTAL_POINTS_FORFEITED) > 0);
                Assert.Equal(PlayFabManager.GetStatistic(PlayerStatistics.TOTAL_SCORE_KEY).ToString(), profile.totalScore.text);
                Assert.Equal(PlayFabManager.GetStatistic(PlayerStatistics.TOTAL_POINTS_FORFEITED).ToString(), profile.pointsForfeitedText.text);

                // The dice collection: one entry a location, with the location's dice icon.
                var entries = profile.GetComponentsInChildren<ProfileDieCollection>();
                // Both name lists are sorted, so the order of the entries on screen does not
                // matter; each entry's image is read through its "diceImage" field by name.
                Assert.Equal(LocationGoalManager.Instance.allLocations.Select(l => l.diceIcon.name).OrderBy(n => n),
                    entries.Select(e => ((UnityEngine.UI.Image)Backgammon.Host.SceneKit.Get(e, "diceImage")).sprite.name).OrderBy(n => n));
            }
        }
    }
}
