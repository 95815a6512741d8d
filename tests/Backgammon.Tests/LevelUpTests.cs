/*
 * Two tests run the whole program through HostSession's typed commands and check what happens when
 * gained XP crosses a level. Each one starts to the menu once, then relaunches with the
 * server-saved account edited, so the next sign-in reads the new level, XP or daily-bonus state.
 * The first plays a match with MatchDriver and follows the game-over flow through the level's
 * prize box to the second location opening. The second collects a daily-bonus XP box and follows
 * the same prize box. Both wait for the flow's panel to close, then read the menu's "Level" text.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.UI;

namespace Backgammon.Tests
{
    /// <summary>The end-of-match flow, and an XP prize's, when the XP raises the level.</summary>
    public class LevelUpTests
    {
        [Fact]
        public void LevellingUpThroughAMatchShowsThePrizeBoxAndOpensTheNextLocation()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                // The account saved one XP short of level 3, where the second location opens.
                session.Start();
                Assert.True(session.RunToMenu());
                Assert.True(session.RelaunchWith(account =>
                {
                    account.Statistics["Level"] = 2;
                    // The threshold is indexed by the saved level, so one XP less leaves the
                    // account just below it and any XP the match adds raises the level.
                    account.Statistics["XP"] = PlayFabManager.TitleData.levelConfig.requiredXP[2] - 1;
                }));
                Assert.Equal(2, User.Instance.GetPlayerLevel());
                Assert.True(LocationGoalManager.Instance.GetLocation("Location2").Locked);
                // Read after the relaunch, so the later comparison counts only coins the match and
                // its flow add.
                int coins = User.Instance.GetCoins();

                Assert.True(MatchDriver.PlayMatchFromMenu(session));

                // One press, once the panel is up, starts the flow; the prize box comes at its step,
                // with the level's prize.
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonGameOverContinue") != null, 10));
                // The condition never holds, so this simply runs one second of frames before the
                // press.
                session.RunUntil(() => false, 1);
                Assert.True(session.Commands.Press("ButtonGameOverContinue"));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonPrizeBoxCollect") != null, 30), "the prize box showed");
                Assert.Equal(3, User.Instance.GetPlayerLevel());
                Assert.True(User.Instance.GetCoins() > coins);
                Assert.True(session.Commands.Press("ButtonPrizeBoxCollect"));

                // Then the location opens, and once its animation ends the game-over panel closes.
                var harbour = Object.FindObjectsOfType<LocationMenu>().Single(l => l.LocationId == "Location2");
                Assert.True(session.RunUntil(() => GameObject.Find("Panel GameOver") == null, 30), "the flow ended");
                Assert.False(LocationGoalManager.Instance.GetLocation("Location2").Locked);
                // The unlock has to show both in the location's saved state and on its menu
                // button.
                Assert.True(harbour.locationButton.interactable);
                // The menu's own label must show the new level, not just the user data.
                Assert.Equal("3", GameObject.Find("Level").GetComponent<TMPro.TextMeshProUGUI>().text);
            }
        }

        [Fact]
        public void AnXPPrizeFromTheDailyBonusThatCrossesALevelEndsWithTheMenuShowingTheNewLevel()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 9))
            {
                // Day three's box, which holds 50 XP with this seed, for an account 40 XP short of level 2.
                session.Start();
                Assert.True(session.RunToMenu());
                Assert.True(session.RelaunchWith(account =>
                {
                    // 60 XP plus the box's 50 gives 110, which passes the level-2 threshold that
                    // the comment above puts 40 XP away.
                    account.Statistics["XP"] = 60;
                    account.UserData["DailyLoginBonus"] = new PlayFab.ClientModels.UserDataRecord { Value = "{\"dailyLoginBonusInfo\":{\"currentDay\":3,\"currentSetup\":\"DRB_First\"}}" };
                    // With the last collection's record removed, the relaunch is expected to offer
                    // the box, which the wait for ButtonCollect checks.
                    account.InternalData.Remove("lastDailyLoginBonus");
                }));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonCollect") != null, 30));
                Assert.True(session.Commands.Press("ButtonCollect"));
                // The wait also needs level 2, so the press comes only after the 50 XP has been
                // counted.
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonDailyBonusOk") != null && User.Instance.GetPlayerLevel() == 2, 10));
                Assert.True(session.Commands.Press("ButtonDailyBonusOk"));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonPrizeBoxCollect") != null, 10), "the level's prize box");
                Assert.True(session.Commands.Press("ButtonPrizeBoxCollect"));
                // Here the closing of Panel XPItem marks the end of the flow, as Panel GameOver
                // does in the match test.
                Assert.True(session.RunUntil(() => GameObject.Find("Panel XPItem") == null, 10), "the flow ended");
                Assert.Equal("2", GameObject.Find("Level").GetComponent<TMPro.TextMeshProUGUI>().text);
            }
        }
    }
}
