using Backgammon.Host.Scenes;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.Tutorial;

namespace Backgammon.Tests
{
    /// <summary>The first launch: the tutorial's match, then the menu, and the tutorial stored as done.</summary>
    public class TutorialTests
    {
        /// <summary>The guided turns as a person types them (the rigged rolls make these moves legal).</summary>
        static readonly string[] GuidedTurns =
        {
            "wait 3", "press TutorialNext", "wait 5",
            "press TapPoint1", "press TapPoint7", "wait 1", "press TapPoint7", "press TapPoint12", "wait 1",
            "press TutorialDone", "wait 4", "press TutorialContinue", "wait 6",
            "press ButtonRoll", "wait 2",
            "press TapPoint1", "press TapPoint7", "wait 1", "press TapPoint7", "press TapPoint12", "wait 1",
            "press TutorialDone", "wait 4", "press TutorialContinue", "wait 6",
            "press ButtonRoll", "wait 3",
            "press TapPoint12", "press TapPoint16", "wait 1", "press TapPoint12", "press TapPoint16", "wait 1",
            "press TapPoint16", "press TapPoint20", "wait 1", "press TapPoint16", "press TapPoint20", "wait 1",
            "press TutorialDone", "wait 4", "press TutorialContinue",
        };

        [Fact]
        public void FirstLaunchPlaysTheTutorialThenLandsInTheMenu()
        {
            using (var session = new HostSession(tutorialDone: false))
            {
                session.Start();
                Assert.True(session.RunUntil(() => HostSession.Scene == "Backgammon" && TutorialManager.activateTutorial, 30), "the tutorial's match");
                Assert.True(LocalUserSettings.isRunningFTUE);

                foreach (var line in GuidedTurns)
                {
                    session.Commands.Execute(line);
                }
                var animator = BackgammonScene.Last.TutorialManager.GetComponent<TutorialManager>().tutorialAnimator;
                Assert.Equal("StepPlayOn", animator.CurrentStateName);
                Assert.False(TutorialManager.guidedTutorial);
                // The rigged 6-5, 6-5 and 4-4: both back checkers out to 12, two checkers on to 20.
                var board = Object.FindObjectOfType<Board>();
                Assert.Equal(0, board.GetPoint(BoardPosition.PositionId.Point1).OccupyingCheckersAmount);
                Assert.Equal(2, board.GetPoint(BoardPosition.PositionId.Point20).OccupyingCheckersAmount);
                Assert.Equal(Player.PlayerColor.WHITE, board.GetPoint(BoardPosition.PositionId.Point20).OccupyingPlayer);

                // The rest of the match on white's own, to the game over's "Continue" and the menu.
                Assert.True(MatchDriver.PlayUntil(session.Commands, () => HostSession.Scene == "Menu", 1200), "the menu after the tutorial's match");
                Assert.True(LocalUserSettings.HasRunFTUE);
                Assert.False(LocalUserSettings.isRunningFTUE);

                // A second launch goes straight to sign-in and the menu.
                session.Relaunch();
                Assert.True(session.RunToMenu(), "the menu");
                Assert.False(TutorialManager.activateTutorial);
            }
        }
    }
}
