using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.AI;
using Zalnorel.Backgammon.Persistence;
using PositionId = Zalnorel.Backgammon.BoardPosition.PositionId;

namespace Backgammon.Tests
{
    /// <summary>
    /// The computer's first turn: with the opening table switched on by the title data, EnemyBrain
    /// plays the moves its OpeningMoveConfig lists for the rolled dice, on a board that
    /// Board.StartGame laid out.
    /// </summary>
    public class OpeningMoveTests : IDisposable
    {
        BoardFixture table;

        public void Dispose()
        {
            Engine.Reset();
            if (table != null && Directory.Exists(table.DataPath))
                Directory.Delete(table.DataPath, true);
        }

        static EnemyBrainConfiguration EnemyWithOpening(string diceSetID, params PlannedMove[] moves)
        {
            var opening = ScriptableObject.CreateInstance<OpeningMoveConfig>();
            opening.openingMoveBehaviors = new[] { new OpeningMove { diceSetID = diceSetID, movesToBeExecuted = moves } };

            var enemy = ScriptableObject.CreateInstance<EnemyBrainConfiguration>();
            enemy.name = "TestEnemy";
            // Title data entry 2 switches the opening table on.
            enemy.id = 2;
            enemy.openingMoveConfig = opening;
            enemy.testA_TimeMultiplier = new ABTimeConfig { rollAndCheckerMove = 1f, allElse = 1f };
            enemy.testB_TimeMultiplier = new ABTimeConfig { rollAndCheckerMove = 1f, allElse = 1f };
            return enemy;
        }

        static PlannedMove Move(PositionId origin, PositionId destiny)
        {
            return new PlannedMove { origin = origin, destiny = destiny };
        }

        /// <summary>
        /// Signs in (which loads the title data), lays out the starting position and gives black
        /// the opening roll: the larger die first, as the table's ids are written.
        /// </summary>
        void StartWithOpeningRoll(EnemyBrainConfiguration enemy, int first, int second)
        {
            table = BoardFixture.Build(null, enemy, () => {
                UnityEngine.Random.InitState(7);
                // The opening table is skipped while the first-time tutorial runs.
                LocalUserSettings.isRunningFTUE = false;
                bool signedIn = false;
                PlayFabManager.Signin(result => signedIn = result.IsSuccess);
                Assert.True(Engine.RunUntil(() => signedIn, 10f));
            });

            table.Start(new GameData());

            // The opening roll is the two initiative dice, read by Player.EnableInteraction.
            table.Dice.RollArtificialDice(new[] { second, first });
            table.Turn.SetFirstPlayer(Player.PlayerColor.BLACK);
            table.Black.EnableInteraction();
        }

        [Fact]
        public void EnemyBrainPlaysTheTableMovesForTheOpeningRoll()
        {
            // 13/8 and 13/10 for a 5-3: a play the search would not choose.
            var enemy = EnemyWithOpening("53", Move(PositionId.Point13, PositionId.Point8), Move(PositionId.Point13, PositionId.Point10));
            StartWithOpeningRoll(enemy, 5, 3);

            Assert.True(Engine.RunUntil(() => table.Black.UsedDice.Count == 2 && !table.Board.Locked, 20f));

            Assert.Equal(3, table.At(PositionId.Point13).OccupyingCheckersAmount);
            Assert.Equal(4, table.At(PositionId.Point8).OccupyingCheckersAmount);
            Assert.Equal(1, table.At(PositionId.Point10).OccupyingCheckersAmount);
            Assert.Equal(Player.PlayerColor.BLACK, table.At(PositionId.Point10).OccupyingPlayer);
            Assert.Equal(5, table.At(PositionId.Point6).OccupyingCheckersAmount);
            Assert.Equal(2, table.Black.MatchStatus().checkersMoved);

            // With both dice used the brain ends its turn and white's turn begins.
            Assert.True(Engine.RunUntil(() => table.Turn.CurrentPlayer() == table.White, 5f));
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
