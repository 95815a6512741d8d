using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.LevelingSystem;

namespace Backgammon.Tests
{
    /// <summary>A match against the AI, started from the menu and played by typed commands to its end.</summary>
    public class MatchTests
    {
        [Fact]
        public void MatchPlayedToItsEndPutsTheResultOnTheAccount()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                session.Start();
                Assert.True(session.RunToMenu());
                session.RunUntil(() => false, 1);
                int gamesBefore = User.Instance.GetPlayerTotalWins() + User.Instance.GetPlayerTotalLosses();
                int xpBefore = User.Instance.GetPlayerCurrentXp();

                // Played to the end: the game-over screen's button leads back to the menu.
                Assert.True(MatchDriver.PlayMatchFromMenu(session), "the match ended and the menu came back");
                bool won = LevelingController.Instance.win_Type != WinType.LOST;
                Assert.True(session.RunUntil(() => User.Instance.GetPlayerTotalWins() + User.Instance.GetPlayerTotalLosses() == gamesBefore + 1, 30));
                Assert.Equal(won ? 1 : 0, User.Instance.GetPlayerTotalWins());
                Assert.True(session.RunUntil(() => User.Instance.GetPlayerCurrentXp() != xpBefore || User.Instance.GetPlayerLevel() > 1, 30), "XP added");
                int xp = User.Instance.GetPlayerCurrentXp();
                int level = User.Instance.GetPlayerLevel();

                // The account keeps it: a new launch on the same data folder reads it back (once the
                // menu has run a few seconds, as the end-of-match flow finishes).
                session.RunUntil(() => false, 5);
                session.Relaunch();
                Assert.True(session.RunToMenu());
                session.RunUntil(() => User.Instance.GetPlayerCurrentXp() == xp, 10);
                Assert.Equal(gamesBefore + 1, User.Instance.GetPlayerTotalWins() + User.Instance.GetPlayerTotalLosses());
                Assert.Equal(level, User.Instance.GetPlayerLevel());
                Assert.Equal(xp, User.Instance.GetPlayerCurrentXp());
            }
        }
    }
}
