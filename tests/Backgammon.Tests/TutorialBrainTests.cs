/*
 * Builds a board with a tutorial opponent and rigs black's first roll to 3-1. The test checks that
 * OnPause is raised once, that black uses no dice for five seconds, and that black uses both dice
 * after UnpauseTutorialAI. OnPause is static, so Dispose unsubscribes it, and Dispose deletes the
 * fixture's data folder if one exists.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.AI;
using Zalnorel.Backgammon.Persistence;

namespace Backgammon.Tests
{
    /// <summary>
    /// The tutorial's opponent stops before moving and raises OnPause; it plays only once the
    /// tutorial calls UnpauseTutorialAI.
    /// </summary>
    public class TutorialBrainTests : IDisposable
    {
        BoardFixture table;
        int pauses;

        void CountPause() { pauses++; }

        public void Dispose()
        {
            TutorialBrainConfiguration.OnPause -= CountPause;
            Engine.Reset();
            if (table != null && Directory.Exists(table.DataPath))
                Directory.Delete(table.DataPath, true);
        }

        [Fact]
        public void TutorialAIWaitsForUnpauseBeforeMoving()
        {
            var tutorial = ScriptableObject.CreateInstance<TutorialBrainConfiguration>();
            tutorial.name = "TutorialEnemy";
            tutorial.id = 1;
            tutorial.initiativeRoll = 2;
            tutorial.rolls = new RiggedRoll[0];
            tutorial.testA_TimeMultiplier = new ABTimeConfig { rollAndCheckerMove = 1f, allElse = 1f };
            tutorial.testB_TimeMultiplier = new ABTimeConfig { rollAndCheckerMove = 1f, allElse = 1f };

            // The callback given to Build seeds Unity's random generator with 11 and waits for a
            // successful sign-in.
            table = BoardFixture.Build(null, tutorial, () => {
                UnityEngine.Random.InitState(11);
                bool signedIn = false;
                PlayFabManager.Signin(result => signedIn = result.IsSuccess);
                Assert.True(Engine.RunUntil(() => signedIn, 10f));
            });
            table.Start(new GameData());
            // The handler is subscribed after Start, so only pauses from the rigged turn are
            // counted.
            TutorialBrainConfiguration.OnPause += CountPause;

            table.Dice.RollArtificialDice(new[] { 3, 1 });
            table.Turn.SetFirstPlayer(Player.PlayerColor.BLACK);
            table.Black.EnableInteraction();

            // This is checked with no engine step, so enabling black's interaction must raise the
            // pause at once.
            Assert.Equal(1, pauses);
            Engine.Run(5f);
            Assert.Empty(table.Black.UsedDice);

            TutorialBrainConfiguration.UnpauseTutorialAI();
            // Two used dice and an unlocked board mean the 3-1 move has finished.
            Assert.True(Engine.RunUntil(() => table.Black.UsedDice.Count == 2 && !table.Board.Locked, 20f));
            Assert.Equal(1, pauses);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
