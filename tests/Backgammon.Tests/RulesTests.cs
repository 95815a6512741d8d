/*
 * Checks backgammon rules on boards built from GameData: most tests start a BoardFixture, roll
 * fixed dice for White, act through White's own methods, and wait on Engine until the board
 * unlocks before asserting. The last two tests run a whole seeded HostSession instead, play from
 * the menu with MatchDriver and check the doubling cube, the win type and the recorded score or
 * losses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.LevelingSystem;
using Zalnorel.Backgammon.Persistence;
using Id = Zalnorel.Backgammon.BoardPosition.PositionId;
using Color = Zalnorel.Backgammon.Player.PlayerColor;

namespace Backgammon.Tests
{
    /// <summary>
    /// The rules a match rests on, through the game's own board, players and commands: the bar,
    /// blocked points and bearing off, hits, undo, and the win type and doubling stakes scored at
    /// the end of a match.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Fills only the listed positions, indexed by the PositionId cast to int; a position
        /// listed twice keeps its last entry, and unlisted ones keep whatever a new BoardData
        /// holds.
        /// </summary>
        static GameData Game(params (Id id, Color color, int count)[] stacks)
        {
            var game = new GameData();
            game.board = new BoardData();
            foreach (var (id, color, count) in stacks)
            {
                game.board.amountArray[(int)id] = count;
                game.board.colorArray[(int)id] = color;
            }
            return game;
        }

        /// <summary>The fixture's board with a capture clip on its checker prefab, as the prefab view has.</summary>
        static BoardFixture Table(GameData game)
        {
            var f = BoardFixture.Build(null, null);
            // The capture clip is set on the board's prefab before Start, the step that takes the
            // game data.
            var prefab = (Checker)Backgammon.Host.SceneKit.Get(f.Board, "checkerPrefab");
            Backgammon.Host.SceneKit.Set(prefab, "captureAnimation", new AnimationClip { name = "Checker_Capture", length = 0.3f });
            f.Start(game);
            return f;
        }

        /// <summary>
        /// Rolls the given dice for White and lists the positions reachable from the start that
        /// White may land on; when GetPoint returns null for the id, the walk starts from White's
        /// prison.
        /// </summary>
        static List<Id> Targets(BoardFixture f, Id from, params int[] dice)
        {
            f.White.RollArtificialDiceSet(dice);
            return f.Board.GetReachablePositionsFrom(f.Board.GetPoint(from) ?? (BoardPosition)f.Board.GetPrison(Color.WHITE), Color.WHITE, f.White.RolledDice)
                .Where(r => f.Board.IsPointAvailable(r.position, Color.WHITE)).Select(r => r.position.Id).ToList();
        }

        [Fact]
        public void CheckerOnTheBarMustEnterFirstAndNotOnABlockedPoint()
        {
            // White: one on the bar, the rest on 12; black blocks 3 and leaves a blot on 5.
            var f = Table(Game((Id.Point12, Color.WHITE, 15), (Id.Point3, Color.BLACK, 2), (Id.Point5, Color.BLACK, 1), (Id.Point13, Color.BLACK, 12)));
            // A move locks the board while it plays out, so the wait for unlock must come before
            // any query.
            f.Board.MoveChecker(f.At(Id.Point12), f.Board.GetPrison(Color.WHITE), false, true);
            Assert.True(Engine.RunUntil(() => !f.Board.Locked, 5));

            var starts = f.Board.GetAvailableStartingPositions(Color.WHITE);
            // With a checker on the bar, the prison is White's only starting position.
            Assert.Equal(new[] { Id.WhitePrison }, starts.Select(p => p.Id).ToArray());
            f.White.RollArtificialDiceSet(new[] { 3, 5 });
            var targets = f.Board.GetReachablePositionsFrom(starts[0], Color.WHITE, f.White.RolledDice)
                .Where(r => f.Board.IsPointAvailable(r.position, Color.WHITE)).Select(r => r.position.Id).ToList();
            // White enters on the point equal to the die: 3 lands on black's two-checker point 3
            // and is dropped, 5 lands on the single black checker on 5.
            Assert.Equal(new[] { Id.Point5 }, targets.ToArray());
        }

        [Fact]
        public void BearingOffOnlyWithEveryCheckerHomeAndBlockedPointsStayClosed()
        {
            var f = Table(Game((Id.Point19, Color.WHITE, 10), (Id.Point23, Color.WHITE, 4), (Id.Point12, Color.WHITE, 1),
                (Id.Point21, Color.BLACK, 2), (Id.Point2, Color.BLACK, 13)));

            // One checker still out on 12: no bearing off; 21 is blocked by two black checkers.
            Assert.DoesNotContain(Id.WhiteHome, Targets(f, Id.Point23, 2, 6));
            // 19 plus 2 is 21, held by two black checkers.
            Assert.DoesNotContain(Id.Point21, Targets(f, Id.Point19, 2, 6));

            // Bring it home: now 23 bears off with a 2, and 19 (the farthest) with a 6.
            f.Board.MoveChecker(f.At(Id.Point12), f.At(Id.Point24), false, true);
            // 12 plus 12 moves the last outside checker to 24, so all 15 are in White's last
            // quadrant.
            Assert.True(Engine.RunUntil(() => !f.Board.Locked, 5));
            Assert.True(f.Board.AreAllCheckersOnLastQuadrant(Color.WHITE));
            Assert.Contains(Id.WhiteHome, Targets(f, Id.Point23, 2, 6));
            // Exact throws: 23 plus 2 and 19 plus 6 both reach 25, White's home.
            Assert.Contains(Id.WhiteHome, Targets(f, Id.Point19, 6, 1));
        }

        [Fact]
        public void HittingALoneCheckerSendsItToTheBar()
        {
            var f = Table(Game((Id.Point1, Color.WHITE, 15), (Id.Point4, Color.BLACK, 1), (Id.Point13, Color.BLACK, 14)));
            f.White.RollArtificialDiceSet(new[] { 3, 5 });

            // Selecting the checker on 1 and then point 4 plays the 3 onto black's single checker.
            f.White.InteractWithPoint(f.At(Id.Point1));
            f.White.InteractWithPoint(f.At(Id.Point4));
            Assert.True(Engine.RunUntil(() => !f.Board.Locked && !f.Board.HasMovingCheckers(), 10));

            Assert.Equal(Color.WHITE, f.At(Id.Point4).OccupyingPlayer);
            Assert.Equal(1, f.At(Id.Point4).OccupyingCheckersAmount);
            Assert.Equal(1, f.Board.GetPrison(Color.BLACK).OccupyingCheckersAmount);
            Assert.Equal(1, f.White.MatchStatus().blotHit);
            // Only the 5 is left, since the hit used the 3.
            Assert.Equal(new[] { 5 }, Dice.GetDiceValues(f.White.RolledDice));
        }

        [Fact]
        public void UndoPutsTheCheckersAndTheDiceBack()
        {
            var f = Table(Game((Id.Point1, Color.WHITE, 15), (Id.Point4, Color.BLACK, 1), (Id.Point13, Color.BLACK, 14)));
            f.White.RollArtificialDiceSet(new[] { 3, 5 });

            f.White.InteractWithPoint(f.At(Id.Point1));
            f.White.InteractWithPoint(f.At(Id.Point4));
            Assert.True(Engine.RunUntil(() => !f.Board.Locked && !f.Board.HasMovingCheckers(), 10));
            // The checker that hit moves on from 4 with the 5 to 9, using both dice.
            f.White.InteractWithPoint(f.At(Id.Point4));
            f.White.InteractWithPoint(f.At(Id.Point9));
            Assert.True(Engine.RunUntil(() => !f.Board.Locked && !f.Board.HasMovingCheckers(), 10));
            Assert.Empty(f.White.RolledDice);

            // Each undo takes back the last move and its die.
            f.White.Undo();
            Assert.True(Engine.RunUntil(() => f.At(Id.Point9).OccupyingCheckersAmount == 0 && !f.Board.Locked && !f.Board.HasMovingCheckers(), 10), "last move undone");
            // A further half unit of time runs after the move is back before the dice are read.
            Engine.Run(0.5f);
            Assert.Equal(new[] { 5 }, Dice.GetDiceValues(f.White.RolledDice));
            Assert.Equal(Color.WHITE, f.At(Id.Point4).OccupyingPlayer);

            f.White.Undo();
            Assert.True(Engine.RunUntil(() => f.At(Id.Point1).OccupyingCheckersAmount == 15 && !f.Board.Locked && !f.Board.HasMovingCheckers(), 10), "first move undone");
            Engine.Run(0.5f);

            Assert.Equal(Color.BLACK, f.At(Id.Point4).OccupyingPlayer);
            Assert.Equal(1, f.At(Id.Point4).OccupyingCheckersAmount);
            Assert.Equal(0, f.At(Id.Point9).OccupyingCheckersAmount);
            Assert.Equal(0, f.Board.GetPrison(Color.BLACK).OccupyingCheckersAmount);
            // Sorted because the order the dice return in is not fixed; the undone hit also clears
            // the blotHit count.
            Assert.Equal(new[] { 3, 5 }, Dice.GetDiceValues(f.White.RolledDice).OrderBy(v => v).ToArray());
            Assert.Equal(0, f.White.MatchStatus().blotHit);
        }

        [Fact]
        public void ALoserWhoHasBorneOffIsNotBackgammonedFromTheBar()
        {
            // White has borne off all 15; black has borne off two, then was hit and is on the bar.
            var f = Table(Game((Id.WhiteHome, Color.WHITE, 15), (Id.BlackHome, Color.BLACK, 2), (Id.BlackPrison, Color.BLACK, 1), (Id.Point3, Color.BLACK, 12)));
            // Black has borne off two checkers, so it is not backgammoned though a checker sits on
            // the bar, and the win type is plain.
            Assert.False(f.Board.CheckBackgammonCondition(Color.WHITE));
            Assert.Equal(WinType.NORMAL, f.Board.GetWinType(Color.WHITE));
        }

        [Fact]
        public void WinTypeAndAcceptedDoubleSetTheScore()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 11))
            {
                session.Start();
                Assert.True(session.RunToMenu());
                session.RunUntil(() => false, 1);
                Assert.True(session.Commands.Press("LocationButton(Clone)"));

                // Play until white may double, then double: the AI takes it when the race is even.
                Assert.True(MatchDriver.PlayUntil(session.Commands, () => HostSession.ActiveButton("ButtonDouble") != null, 600));
                var cube = Object.FindObjectOfType<DoublingCube>();
                Assert.True(session.Commands.Press("ButtonDouble"));
                // The cube value is polled because the AI answers the offer after some frames.
                Assert.True(session.RunUntil(() => cube.doublingCubeValue == 2, 20), "the AI accepted the double");
                Assert.Equal(Color.WHITE, cube.lastPlayerBet);
                // After White's accepted double only Black may double next.
                Assert.False(cube.CheckIfDoubleAvailable(Color.WHITE));
                Assert.True(cube.CheckIfDoubleAvailable(Color.BLACK));

                // White wins now: black has borne nothing off and still stands in white's home
                // board, so it is a backgammon, worth 3 times the cube.
                var board = Object.FindObjectOfType<Board>();
                Assert.Equal(0, board.GetHome(Color.BLACK).OccupyingCheckersAmount);
                Assert.True(board.CheckBackgammonCondition(Color.WHITE));
                int scoreBefore = User.Instance.GetTotalScore();
                var white = Object.FindObjectsOfType<Player>().First(p => p.Color == Color.WHITE);
                // Victory scores the win itself: backgammon counts 3 times the cube of 2, so the
                // total score rises by 6.
                white.Victory();
                Assert.Equal(WinType.BACKGAMMON, LevelingController.Instance.win_Type);
                Assert.Equal(scoreBefore + 3 * 2, User.Instance.GetTotalScore());
            }
        }
    
        [Fact]
        public void DecliningTheOpponentsDoubleLosesTheMatch()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 4))
            {
                session.Start();
                Assert.True(session.RunToMenu());
                session.RunUntil(() => false, 1);
                int losses = User.Instance.GetPlayerTotalLosses();
                Assert.True(session.Commands.Press("LocationButton(Clone)"));

                // On black's turn the AI offers the double (as EnemyBrain does when it leads).
                Turn turn = null;
                Assert.True(MatchDriver.PlayUntil(session.Commands, () => (turn = Object.FindObjectOfType<Turn>()) != null
                    && turn.CurrentPlayer() != null && turn.CurrentPlayer().Color == Color.BLACK, 600));
                var cube = Object.FindObjectOfType<DoublingCube>();
                // The offer is made directly on Black's turn, with no wait for the AI's own
                // choice.
                cube.RequestDoubleCube(Color.BLACK);
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonDecline") != null, 10), "the offer to the player");
                Assert.True(session.Commands.Press("ButtonDecline"));

                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonContinue") != null, 20), "the game over");
                // A declined double ends the match as a loss with the cube still at 1, and one
                // more loss is recorded.
                Assert.Equal(WinType.LOST, LevelingController.Instance.win_Type);
                Assert.Equal(1, cube.doublingCubeValue);
                Assert.True(session.RunUntil(() => User.Instance.GetPlayerTotalLosses() == losses + 1, 10));
            }
        }
}
}
