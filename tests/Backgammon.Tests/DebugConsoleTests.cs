/*
 * Three of the five tests run through OnDevTitle, which stores the dev title, starts a new player,
 * opens the console from the menu and hands the session to the test body. The console is read
 * through session.Commands.Show, which writes into session.Output. Since the title is
 * process-wide, OnDevTitle and the console-clearing test put the earlier value back and stop the
 * DebugListener in a finally block.
 */
using PlayFab;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;

namespace Backgammon.Tests
{
    /// <summary>The debug console on the dev title: its tabs, and the survey reached from its Events tab.</summary>
    public class DebugConsoleTests
    {
        /// <summary>
        /// Stored before start as the last-used title; the first test checks that
        /// PlayFabSettings.TitleId ends up equal to it.
        /// </summary>
        const string DevTitle = "YOUR_DEV_TITLE_ID";

        [Fact]
        public void OnTheDevTitleTheConsoleOpensAndItsABTestsTabStepsABucket()
        {
            OnDevTitle(session =>
            {
                Assert.Equal(DevTitle, PlayFabSettings.TitleId);
                // Show dumps the screen into session.Output; the general tab is the one open first
                // and prints the current title.
                session.Commands.Show();
                Assert.Contains("CurrentTitle: " + DevTitle, session.Output.ToString());
                Assert.NotNull(Object.FindObjectOfType<DebugConsoleGeneralTab>());

                Press(session, "ButtonABTestsTab");
                Assert.Null(Object.FindObjectOfType<DebugConsoleGeneralTab>());
                // Switching tabs replaces the general tab, and the A/B tab lists one entry for
                // each test in ABTestManager.tests.
                Assert.Equal(ABTestManager.tests.Length, Object.FindObjectsOfType<DebugABTestEntry>().Length);

                var test = ABTestManager.tests[0];
                int bucket = LocalUserSettings.GetTestBucket(test.name);
                Press(session, "ButtonNextBucket");
                // The bucket steps by one and wraps: with three buckets, bucket 2 steps to (2 + 1)
                // % 3 = 0.
                Assert.Equal((bucket + 1) % test.NumberOfBuckets, LocalUserSettings.GetTestBucket(test.name));
            });
        }

        [Fact]
        public void TheSurveyFromTheEventsTabIsAnsweredToItsEnd()
        {
            OnDevTitle(session =>
            {
                Press(session, "ButtonEventsTab");
                Press(session, "ButtonShowSurvey");
                Press(session, "ButtonTakeSurvey");
                session.Commands.Show();
                Assert.Contains("Question: How much do you enjoy the game?", session.Output.ToString());

                Press(session, "ButtonAnswer1");
                Press(session, "ButtonAnswer3");
                session.Commands.Show();
                Assert.Contains("Question: What would you like to see next?", session.Output.ToString());
                session.Commands.Execute("type InputAnswer Tournaments");
                Press(session, "ButtonDoneAnswer");
                Press(session, "ButtonFinishSurvey");

                Assert.Null(Object.FindObjectOfType<SurveyManager>());
                // Cleared so earlier dumps cannot satisfy the match; \s+ allows any spacing
                // between the label and Completed.
                session.Output.GetStringBuilder().Clear();
                session.Commands.Show();
                Assert.Matches(@"SurveyStatus: SurveyState\s+Completed", session.Output.ToString());
            });
        }

        [Fact]
        public void LevelUpFromTheConsoleRunsTheEndGameFlowToItsEnd()
        {
            OnDevTitle(session =>
            {
                Press(session, "ButtonShowLevelUpDialog");
                // The console's level-up takes the player to level 2 and opens the end-game flow
                // at its Continue button.
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonGameOverContinue") != null, 10));
                Assert.Equal(2, User.Instance.GetPlayerLevel());
                session.RunUntil(() => false, 1);
                Press(session, "ButtonGameOverContinue");
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonPrizeBoxCollect") != null, 30), "the prize box showed");
                Press(session, "ButtonPrizeBoxCollect");
                Assert.True(session.RunUntil(() => GameObject.Find("Panel GameOver") == null, 30), "the flow ended");
                Assert.Equal(0, Engine.ExceptionCount);
            });
        }

        [Fact]
        public void AfterClearingAFullConsoleTheNextEntryShows()
        {
            // No session here: the dev title is set directly on PlayFabSettings, then restored
            // with the listener stopped in finally.
            string title = PlayFabSettings.TitleId;
            try
            {
                PlayFabSettings.TitleId = DevTitle;
                DebugListener.Start();
                // 120 entries of 100 characters, 12,000 characters in all, are logged before the
                // clear.
                for (int i = 0; i < 120; i++)
                    DebugListener.LogForcedToDebug(new string('x', 100));
                DebugListener.Clear();
                DebugListener.LogForcedToDebug("after clearing".PadRight(100, '.'));
                Assert.Contains("after clearing", DebugListener.Console);
            }
            finally
            {
                PlayFabSettings.TitleId = title;
                DebugListener.Stop();
            }
        }

        [Fact]
        public void AConfirmedResetReportsOnce()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                var reports = new System.Collections.Generic.List<bool>();
                // Every report is kept, so a second report or a false one fails the single-true
                // check.
                ResetDialog.Show(reset => reports.Add(reset));
                // One engine step lets the dialog come up before its buttons are pressed.
                Engine.Step();
                Press(session, "ButtonReset");
                Press(session, "ButtonConfirmReset");
                Assert.Equal(new[] { true }, reports);
            }
        }

        /// <summary>A tap on a button, and a moment for the game to answer it.</summary>
        static void Press(HostSession session, string button)
        {
            // The button's name is the failure message; a condition that stays false makes
            // RunUntil simply run the game for half a second.
            Assert.True(session.Commands.Press(button), button);
            session.RunUntil(() => false, 0.5f);
        }

        /// <summary>
        /// A new player whose stored title is the dev title, in the menu with the console open. The
        /// title is a process-wide setting, so the stand-in's title comes back afterwards.
        /// </summary>
        static void OnDevTitle(System.Action<HostSession> body)
        {
            // Read before the session starts so the process-wide title can be put back whatever
            // the body does.
            string title = PlayFabSettings.TitleId;
            using (var session = new HostSession(tutorialDone: true))
            {
                try
                {
                    // Saved to PlayerPrefs before Start, so startup reads the dev title as the
                    // last one used.
                    LocalUserSettings.lastPlayFabTitleId = DevTitle;
                    PlayerPrefs.Save();
                    session.Start();
                    Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonDebugConsole") != null, 60), "the debug button in the menu");
                    Press(session, "ButtonDebugConsole");
                    body(session);
                }
                finally
                {
                    PlayFabSettings.TitleId = title;
                    DebugListener.Stop();
                }
            }
        }
    }
}
