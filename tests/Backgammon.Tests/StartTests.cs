/*
 * Covers the way into a match: sign-in and the menu's coins, level and locked locations, then a
 * location loading the standard opening board. Other tests break the sign-in path on purpose, by
 * an environment variable that keeps the server offline, a login handler that raises the minimum
 * app version, and a store-ready handler that cuts the connection. The handlers and variables are
 * static or process-wide, so each test undoes them in a finally block, where later tests in the
 * same process would otherwise still see them.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.UI;

namespace Backgammon.Tests
{
    /// <summary>The start: launch, sign-in, the main menu, and a location's match board.</summary>
    public class StartTests
    {
        [Fact]
        public void LaunchSignsInShowsTheMenuAndALocationLoadsTheBoard()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                session.Start();
                Assert.True(session.RunToMenu(),
                    "the menu with its locations after sign-in");
                // The condition never holds, so this just runs the menu for one more unit of time
                // before its text is read.
                session.RunUntil(() => false, 1);

                // Show writes the visible screen as text into session.Output, where the coins and
                // level lines are searched.
                session.Commands.Show();
                string shown = session.Output.ToString();
                Assert.Contains("coins: " + User.Instance.GetCoins(), shown);
                Assert.True(User.Instance.GetCoins() > 0);
                Assert.Contains("level: " + User.Instance.GetPlayerLevel(), shown);

                // Locations open by level: the first is open, one above the player's level is locked.
                var menus = Object.FindObjectsOfType<LocationMenu>();
                Assert.Equal(LocationGoalManager.Instance.allLocations.Count, menus.Length);
                // At least one location button is locked for this account's level.
                Assert.Contains(menus, m => !m.locationButton.interactable);
                var open = menus.First(m => m.locationButton.interactable);

                Assert.True(open.locationButton.Press());
                // Placed returns 0 until a board exists, so this waits until the scene has loaded
                // and both sides have all 15 checkers on points.
                Assert.True(session.RunUntil(() => HostSession.Scene == "Backgammon" && Placed(Player.PlayerColor.WHITE) == 15 && Placed(Player.PlayerColor.BLACK) == 15, 60),
                    "the Backgammon scene with 15 checkers a side");

                var board = Object.FindObjectOfType<Board>();
                // The pressed location must be the one LocationGoalManager now holds as selected.
                Assert.Equal(open.GetLocation(), LocationGoalManager.Instance.GetSelectedLocation());
                // The standard opening: White has 2, 5, 3 and 5 checkers on 1, 12, 17 and 19, and
                // Black mirrors them on 24, 13, 8 and 6.
                AssertPoint(board, BoardPosition.PositionId.Point1, Player.PlayerColor.WHITE, 2);
                AssertPoint(board, BoardPosition.PositionId.Point12, Player.PlayerColor.WHITE, 5);
                AssertPoint(board, BoardPosition.PositionId.Point17, Player.PlayerColor.WHITE, 3);
                AssertPoint(board, BoardPosition.PositionId.Point19, Player.PlayerColor.WHITE, 5);
                AssertPoint(board, BoardPosition.PositionId.Point24, Player.PlayerColor.BLACK, 2);
                AssertPoint(board, BoardPosition.PositionId.Point13, Player.PlayerColor.BLACK, 5);
                AssertPoint(board, BoardPosition.PositionId.Point8, Player.PlayerColor.BLACK, 3);
                AssertPoint(board, BoardPosition.PositionId.Point6, Player.PlayerColor.BLACK, 5);
            }
        }

        [Fact]
        public void SignInRefusedShowsTheRetryAlert()
        {
            using (var session = new HostSession(tutorialDone: true))
            {
                // The variable is set before Start so sign-in fails from the first attempt.
                System.Environment.SetEnvironmentVariable("BACKGAMMON_OFFLINE", "1");
                try
                {
                    session.Start();
                    Assert.True(session.RunUntil(() => Object.FindObjectOfType<GameAlert>() != null, 60), "the login alert");
                    session.RunUntil(() => false, 0.5f);
                    session.Commands.Show();
                    Assert.Contains(LocalizationManager.GetLocalizedString("STRING_LOGIN_FAILED"), session.Output.ToString());
                    // A failed sign-in leaves the player outside the menu until a retry succeeds.
                    Assert.NotEqual("Menu", HostSession.Scene);

                    // Retry once the server answers again: the menu follows.
                    System.Environment.SetEnvironmentVariable("BACKGAMMON_OFFLINE", null);
                    Assert.True(session.Commands.Press(LocalizationManager.GetLocalizedString("STRING_RETRY")));
                    Assert.True(session.RunUntil(() => HostSession.Scene == "Menu", 60), "the menu after retrying");
                }
                finally
                {
                    System.Environment.SetEnvironmentVariable("BACKGAMMON_OFFLINE", null);
                }
            }
        }

        [Fact]
        public void UpdateRequiredAlertShowsAgainAfterUpdateIsPressed()
        {
            // The title asks for a newer version than the app's (1.0.0).
            System.Action requireNewer = () => PlayFabManager.TitleData.configuration.settings.MinBundleVersion = "9.0.0";
            using (var session = new HostSession(tutorialDone: true))
            {
                PlayFabManager.onLogin += requireNewer;
                try
                {
                    session.Start();
                    string update = LocalizationManager.GetLocalizedString("STRING_BUTTON_UPDATE");
                    Assert.True(session.RunUntil(() => Object.FindObjectOfType<GameAlert>() != null, 60), "the update alert");
                    session.RunUntil(() => false, 0.5f);
                    // Pressing Update dismisses the alert, and it appears again after half a unit
                    // of time.
                    Assert.True(session.Commands.Press(update));

                    // Back from the store, the alert is there again.
                    session.RunUntil(() => false, 0.5f);
                    Assert.True(session.Commands.Press(update), "the update alert again");
                    // An app older than the minimum version never reaches the menu.
                    Assert.NotEqual("Menu", HostSession.Scene);
                }
                finally
                {
                    PlayFabManager.onLogin -= requireNewer;
                }
            }
        }

        [Fact]
        public void ServerTimeThatFailsStillEndsSignInAtTheMenu()
        {
            // A new process has no server time read yet.
            typeof(PlayFabTimer).GetField("timeAtReading", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1f);
            // The server stops answering once the store is ready, just before sign-in asks for its time.
            System.Action dropConnection = () => PlayFab.PlayFabServer.Offline = true;
            using (var session = new HostSession(tutorialDone: true))
            {
                Zalnorel.Backgammon.Store.Purchaser.PurchaserInitialized += dropConnection;
                try
                {
                    session.Start();
                    // Offline turning true shows the store-ready event has fired and the handler
                    // ran.
                    Assert.True(session.RunUntil(() => PlayFab.PlayFabServer.Offline, 60), "the store ready");
                    // Removed at once so a second store-ready event does not drop the connection
                    // again.
                    Zalnorel.Backgammon.Store.Purchaser.PurchaserInitialized -= dropConnection;
                    session.RunUntil(() => false, 0.5f);
                    // The server is offline for half a unit of time, during the time request, then
                    // back, and sign-in must still reach the menu.
                    PlayFab.PlayFabServer.Offline = false;
                    Assert.True(session.RunToMenu(), "the menu after sign-in");
                }
                finally
                {
                    Zalnorel.Backgammon.Store.Purchaser.PurchaserInitialized -= dropConnection;
                    PlayFab.PlayFabServer.Offline = false;
                }
            }
        }

        /// <summary>
        /// Counts a colour's checkers on positions up to Point24 in the enum, so those ordered
        /// after it are left out; it returns 0 while there is no board.
        /// </summary>
        static int Placed(Player.PlayerColor color)
        {
            var board = Object.FindObjectOfType<Board>();
            if (board == null) return 0;
            try
            {
                return board.GetBoardPositions().Where(p => p.OccupyingPlayer == color && p.Id <= BoardPosition.PositionId.Point24)
                    .Sum(p => p.OccupyingCheckersAmount);
            }
            catch (System.NullReferenceException)
            {
                // A board still being set up can throw here; 0 lets the polling wait go on instead
                // of failing the test.
                return 0;
            }
        }

        static void AssertPoint(Board board, BoardPosition.PositionId id, Player.PlayerColor color, int count)
        {
            // Checks both the owner and the count of one point.
            var point = board.GetPoint(id);
            Assert.Equal(color, point.OccupyingPlayer);
            Assert.Equal(count, point.OccupyingCheckersAmount);
        }
    }
}
