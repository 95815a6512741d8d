using PlayFab.ClientModels;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon.Persistence;

namespace Backgammon.Tests
{
    /// <summary>The daily login bonus: the week's setup of prize boxes, shown at start.</summary>
    public class DailyBonusTests
    {
        [Fact]
        public void ANewWeekWhoseSetupTheServerCannotDrawShowsTheBonusOnTheStoredSetup()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                // On a new day, a new week after the first.
                session.Start();
                Assert.True(session.RunToMenu());
                Engine.Reset();
                HostSession.ChangeAccounts(account => {
                    account.UserData["DailyLoginBonus"] = new UserDataRecord { Value = "{\"dailyLoginBonusInfo\":{\"currentDay\":0,\"currentSetup\":\"DRB_Week_A\",\"firstExperienceDone\":true}}" };
                    account.InternalData.Remove("lastDailyLoginBonus");
                });
                session.Relaunch();

                // The week loads and asks the weekly setup's drop table: its answer fails.
                Assert.True(session.RunUntil(() => DailyLoginBonusData.Instance.GetData().currentSetup == "DRB_Week_A" && DailyLoginBonusData.Instance.GetData().currentDay == 1, 60));
                HostSession.StepOffline();

                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonCollect") != null, 10), "the bonus showed");
            }
        }
    }
}
