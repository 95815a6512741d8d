using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;

namespace Backgammon.Tests
{
    /// <summary>A match saved when the app quits and resumed on the next launch.</summary>
    public class ResumeTests
    {
        [Fact]
        public void QuitMidMatchAndRelaunchResumesTheSameBoardDiceAndCube()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 3))
            {
                session.Start();
                Assert.True(session.RunToMenu());
                session.RunUntil(() => false, 1);
                Assert.True(session.Commands.Press("LocationButton(Clone)"));

                // Quit at white's first roll prompt: the match is saved and comes back at that prompt.
                Assert.True(MatchDriver.PlayUntil(session.Commands, () => HostSession.ActiveButton("ButtonRoll") != null, 120));
                QuitAndRelaunch(session, () => HostSession.ActiveButton("ButtonRoll") != null);

                // Double (black accepts), roll and play one die, then quit: the cube stays doubled, the
                // other die is in hand again and the used one is marked used.
                Assert.True(session.Commands.Press("ButtonDouble"));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonRoll") != null, 10));
                Assert.True(session.Commands.Press("ButtonRoll"));
                Assert.True(session.RunUntil(() => White.RolledDice.Count == 2 && !Object.FindObjectOfType<Board>().Locked, 10));
                MatchDriver.Act(session.Commands);
                Assert.True(session.RunUntil(() => !Object.FindObjectOfType<Board>().Locked, 10));
                Assert.Single(White.UsedDice);
                Assert.Single(White.RolledDice);
                QuitAndRelaunch(session, () => White.RolledDice.Count == 1);

                Assert.Equal(2, Object.FindObjectOfType<DoublingCube>().doublingCubeValue);
                var used = Assert.Single(White.UsedDice);
                Assert.StartsWith("DieUsed", used.transform.Find("Body").GetComponent<MeshRenderer>().material.name);
            }
        }

        [Fact]
        public void AResumedMatchKeepsTheCubeSoTheAIDoesNotDoubleItsOwnDoubleAgain()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                // A saved match on black's turn, the cube at 2 that black doubled last: black far
                // ahead in a race, where the AI doubles when the cube is its to turn.
                var colors = new int[28];
                var amounts = new int[28];
                for (int i = 0; i < 3; i++)
                {
                    (colors[i], amounts[i]) = (2, 5);
                    (colors[6 + i], amounts[6 + i]) = (1, 5);
                }
                session.SaveMatch(2, new int[0], colors, amounts, 2, 2);

                session.Start();
                var black = (System.Func<Player>)(() => Object.FindObjectsOfType<Player>().FirstOrDefault(p => p.Color == Player.PlayerColor.BLACK));
                Assert.True(session.RunUntil(() => HostSession.Scene == "Backgammon" && black() != null && black().RolledDice.Count > 0, 60), "black rolls");
                Assert.Null(HostSession.ActiveButton("ButtonAccept"));
                var cube = Object.FindObjectOfType<DoublingCube>();
                Assert.Equal(2, cube.doublingCubeValue);
                Assert.Equal(Player.PlayerColor.BLACK, cube.lastPlayerBet);
            }
        }

        [Fact]
        public void AQuitAfterATurnWithNoMovesKeepsWhitesNextRoll()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 7))
            {
                // White on the bar against black's closed home board, at white's roll prompt.
                var colors = new int[28];
                var amounts = new int[28];
                for (int i = 0; i < 6; i++)
                {
                    (colors[i], amounts[i]) = (2, 2);
                    (colors[18 + i], amounts[18 + i]) = (1, 2);
                }
                (colors[6], amounts[6]) = (2, 3);
                (colors[26], amounts[26]) = (1, 3);
                session.SaveMatch(1, new int[0], colors, amounts);
                session.Start();
                Assert.True(session.RunUntil(() => HostSession.Scene == "Backgammon" && HostSession.ActiveButton("ButtonRoll") != null, 60));

                // No moves: black plays and white is back at its roll prompt with no dice of its own,
                // then a quit and relaunch bring back that same prompt.
                Assert.True(session.Commands.Press("ButtonRoll"));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonRoll") == null, 10));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonRoll") != null, 60), "white's next roll prompt");
                Assert.Empty(White.RolledDice);
                QuitAndRelaunch(session, () => HostSession.ActiveButton("ButtonRoll") != null);
            }
        }

        /// <summary>Quits, relaunches on the same data folder, and finds the same turn, dice, cube and board.</summary>
        static void QuitAndRelaunch(HostSession session, System.Func<bool> resumed)
        {
            string before = MatchLines(session);
            Application.Quit();
            Assert.True(File.Exists(Path.Combine(session.DataFolder, "Current.json")), "the match is saved");
            session.Relaunch();
            Assert.True(session.RunUntil(() => HostSession.Scene == "Backgammon" && resumed(), 60), "the match resumed");
            session.RunUntil(() => false, 1);
            Assert.Equal(before, MatchLines(session));
        }

        static Player White => Object.FindObjectsOfType<Player>().First(p => p.Color == Player.PlayerColor.WHITE);

        static string MatchLines(HostSession session)
        {
            session.Output.GetStringBuilder().Clear();
            session.Commands.Show();
            return string.Join("\n", session.Output.ToString().Split('\n').Where(l => l.StartsWith("turn:") || l.StartsWith("board:")));
        }
    }
}
