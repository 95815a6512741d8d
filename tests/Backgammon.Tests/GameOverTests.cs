using System.Linq;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;

namespace Backgammon.Tests
{
    /// <summary>The end of a match: the menu's game-over screen shows the result's picture, and the
    /// dice won when the match masters its location.</summary>
    public class GameOverTests
    {
        [Fact]
        public void APlainWinShowsTheVictoryPicture()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                // A saved match: white's last four checkers on 19 with a 6-6 in hand; black has borne
                // off 13, so bearing these off is a plain win.
                var colors = new int[28];
                var amounts = new int[28];
                (colors[18], amounts[18]) = (1, 4);
                (colors[5], amounts[5]) = (2, 2);
                (colors[24], amounts[24]) = (1, 11);
                (colors[25], amounts[25]) = (2, 13);
                session.SaveMatch(1, new[] { 6, 6, 6, 6 }, colors, amounts);

                session.Start();
                Assert.True(session.RunUntil(() => HostSession.Scene == "Backgammon"
                    && Object.FindObjectsOfType<Player>().Any(p => p.Color == Player.PlayerColor.WHITE && p.RolledDice.Count == 4), 60), "the double resumed as four dice");

                Assert.True(MatchDriver.PlayUntil(session.Commands, () => HostSession.Scene == "Menu", 120), "won, and back to the menu");
                Assert.True(session.RunUntil(() => GameObject.Find("Result")?.GetComponent<UnityEngine.UI.Image>().sprite != null, 10), "a result picture");
                session.Commands.Show();
                Assert.Contains("Result: picture Victory", session.Output.ToString());
            }
        }

        [Fact]
        public void MasteringALocationShowsItsDiceUntilTheFlowEnds()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                // The first location saved one match short of mastery: two matches won (of three to
                // play) and five hits.
                session.Start();
                Assert.True(session.RunToMenu());
                Assert.True(session.RelaunchWith(account => account.UserData["LocationGoals"] =
                    new PlayFab.ClientModels.UserDataRecord { Value = "[{\"LocationId\":\"01.United States\",\"Victories\":2,\"Captures\":5}]" }));

                Assert.True(MatchDriver.PlayMatchFromMenu(session));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonGameOverContinue") != null, 10));
                session.RunUntil(() => false, 1);
                Assert.True(session.Commands.Press("ButtonGameOverContinue"));

                // Once the goals bar is full, the location's dice show on the game-over screen.
                Assert.True(session.RunUntil(() => GameObject.Find("UnlockDicePanel") != null, 30), "the won dice showed");
                Assert.True(LocationGoalManager.Instance.GetLocation("01.United States").Mastered);
                session.Commands.Show();
                Assert.Contains("ImageDice: picture Garden_UI", session.Output.ToString());
                Assert.Contains("TextDice: picture Garden_UIText", session.Output.ToString());
                var panel = GameObject.Find("UnlockDicePanel");
                Assert.True(session.RunUntil(() => GameObject.Find("Panel GameOver") == null, 30), "the flow ended");
                Assert.False(panel.activeSelf);
            }
        }
    }
}
