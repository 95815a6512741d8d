/*
 * Reaches the Facebook incentive panel through the daily bonus, presses Connect with a sign-in
 * that answers cancelled, and checks that the Connecting note comes and goes, no coins are granted
 * and the panel still closes.
 */
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;

namespace Backgammon.Tests
{
    /// <summary>The Facebook incentive panel's Connect button, with a sign-in that never succeeds here.</summary>
    public class FacebookConnectTests
    {
        [Fact]
        public void ConnectThatFailsLeavesAWorkingIncentivePanel()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                session.Start();
                // The daily bonus shows first after start; it is collected and closed before the
                // incentive panel can appear.
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonCollect") != null, 60), "the daily bonus");
                Assert.True(session.Commands.Press("ButtonCollect"));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonDailyBonusOk") != null, 10));
                Assert.True(session.Commands.Press("ButtonDailyBonusOk"));
                // Closing the bonus on the incentive's day shows the panel.
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonIncentiveConnect") != null, 10), "the incentive panel");
                session.RunUntil(() => false, 0.5f);
                // Taken after a half-second settle, this count is the baseline that a failed
                // Connect must leave unchanged.
                int coins = User.Instance.GetCoins();

                // Connecting is a child of the panel, found by path, and shows only while the
                // sign-in runs.
                var connecting = GameObject.Find("Panel FacebookIncentive").transform.Find("Connecting").gameObject;
                Assert.False(connecting.activeSelf);
                Assert.True(session.Commands.Press("ButtonIncentiveConnect"));
                Assert.True(connecting.activeSelf, "the note while the sign-in runs");
                // A second of play for the sign-in to answer.
                session.RunUntil(() => false, 1);

                // The sign-in answered cancelled: the note is gone, nothing is granted, the panel works.
                Assert.False(FacebookManager.IsSignedIn);
                Assert.False(connecting.activeSelf);
                Assert.Equal(coins, User.Instance.GetCoins());
                Assert.NotNull(HostSession.ActiveButton("ButtonIncentiveConnect"));
                Assert.True(session.Commands.Press("ButtonIncentiveClose"));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonIncentiveConnect") == null, 5), "the panel closed");
            }
        }
    }
}
