/*
 * Drives a player whose tutorial is done from the menu into a match while listening to the engine
 * log, and expects exactly one first-session analytics line.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Backgammon.Tests
{
    /// <summary>Analytics that the match's opening sends.</summary>
    public class AnalyticsTests
    {
        [Fact]
        public void TheTrayOpensOnceSoTheFirstSessionIsLoggedOnce()
        {
            var lines = new List<string>();
            // Only lines with the analytics prefix are kept, so other logging never changes the
            // compared list.
            Application.LogCallback listen = (message, stack, type) => { if (message.StartsWith("Analytics --- ")) lines.Add(message); };
            using (var session = new HostSession(tutorialDone: true))
            {
                Application.logMessageReceived += listen;
                try
                {
                    session.Start();
                    Assert.True(session.RunToMenu());
                    Assert.True(session.Commands.Press("LocationButton(Clone)"));
                    Assert.True(session.RunUntil(() => HostSession.Scene == "Backgammon", 30));
                    // The condition never holds, so this runs on for three seconds, giving a
                    // repeated opening time to log again.
                    session.RunUntil(() => false, 3);
                    Assert.Equal(new[] { "Analytics --- First Session!" }, lines);
                }
                finally
                {
                    // Unsubscribed even when an assertion fails, so the static event stops feeding
                    // this list.
                    Application.logMessageReceived -= listen;
                }
            }
        }
    }
}
