using System;
using System.IO;
using System.Linq;
using Backgammon.Host;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.AI;
using Zalnorel.Backgammon.Persistence;

namespace Backgammon.Tests
{
    /// <summary>
    /// The computer's dice luck from the title data: with "roll two sets", EnemyBrain searches two
    /// rolls on the board that Board.StartGame laid out and rolls the one whose best play scores
    /// higher.
    /// </summary>
    public class EnemyLuckTests : IDisposable
    {
        BoardFixture table;

        public void Dispose()
        {
            Engine.Reset();
            if (table != null && Directory.Exists(table.DataPath))
                Directory.Delete(table.DataPath, true);
        }

        [Fact]
        public void EachOfTheTwoSetsIsScoredOnItsOwnDice()
        {
            var enemy = ScriptableObject.CreateInstance<EnemyBrainConfiguration>();
            enemy.name = "TestEnemy";
            enemy.id = 1;
            enemy.testA_TimeMultiplier = new ABTimeConfig { rollAndCheckerMove = 1f, allElse = 1f };
            enemy.testB_TimeMultiplier = new ABTimeConfig { rollAndCheckerMove = 1f, allElse = 1f };
            table = BoardFixture.Build(null, enemy, () => {
                LocalUserSettings.isRunningFTUE = false;
                bool signedIn = false;
                PlayFabManager.Signin(result => signedIn = result.IsSuccess);
                Assert.True(Engine.RunUntil(() => signedIn, 10f));
            });
            PlayFabManager.TitleData.aiConfig.First(c => c.id == 1).luckChances.notBearing_RollTwoSets = 100;
            table.Start(new GameData());
            table.Black.doublingCube = SceneKit.Add<DoublingCube>(SceneKit.Obj("Cube", table.Root.transform));

            // Black's turn on the starting board. With this seed the two sets are 1-6 and 2-6: the
            // best 1-6 play scores 20 and the best 2-6 play 15, so 1-6 is rolled. Scored with the
            // cache that 1-6 left, 2-6 would tie at 20 and win on its higher sum.
            UnityEngine.Random.InitState(2);
            table.Turn.SetFirstPlayer(Player.PlayerColor.BLACK, false);
            table.Black.EnableInteraction();
            Engine.Run(2f);

            Assert.Equal(new[] { 1, 6 }, Dice.GetDiceValues(table.Dice.RolledDice));
        }
    }
}
