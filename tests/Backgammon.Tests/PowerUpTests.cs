/*
 * Each test starts a HostSession at a fixed seed, gets to the menu, and plays white with
 * MatchDriver. MenuWith stocks power-ups first by buying them through PlayFabManager and granting
 * their unlock item straight into the server's saved state. The checks compare the client's
 * inventory in User.Instance with the uses the server reports through ServerUses. The seed decides
 * the dice, and with them who opens; the reroll test asserts the opening side it relies on.
 */
using System.Linq;
using Backgammon.Host;
using PlayFab;
using UnityEngine;
using Xunit;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.LevelingSystem;

namespace Backgammon.Tests
{
    /// <summary>Power-ups in a match, used from their buttons as a player taps them.</summary>
    public class PowerUpTests
    {
        /// <summary>
        /// Signs in to the menu and buys power-ups with the starting coins through the game's
        /// server calls, holding their unlock item as a level prize leaves it, then reloads the
        /// inventory as a purchase does.
        /// </summary>
        static void MenuWith(HostSession session, string itemId, int quantity, int price)
        {
            session.Start();
            Assert.True(session.RunToMenu());
            bool bought = false;
            // The cost is quantity times price in "CO" coins. For example, two wild dice at 100
            // cost 200, which fits in a new account's 500 coins. The callback sets bought only
            // when no error came back.
            PlayFabManager.PurchaseItem(quantity, itemId, null, new VirtualCurrencyPrice { currency = "CO", amount = quantity * price }, (items, error) => bought = error == null);
            Assert.True(session.RunUntil(() => bought, 10));
            var state = PlayFabServer.LoadState();
            // Single requires exactly one account in the saved state and one catalog entry named
            // with the item id plus "_unlockable", for example wild_dice_unlockable.
            PlayFabServer.GrantItem(state.Accounts.Values.Single(), PlayFabServer.GetCatalog(null).Catalog.Single(i => i.ItemId == itemId + "_unlockable"), new System.Collections.Generic.List<PlayFab.ClientModels.ItemInstance>());
            // The grant only changes the loaded state object; without SaveState it would never
            // reach the data files.
            PlayFabServer.SaveState(state);
            User.Instance.Inventory.Reload();
            // The wait polls until the client's consumable count equals the quantity bought; ?.
            // keeps it running while the item is not yet listed.
            Assert.True(session.RunUntil(() => User.Instance.Inventory.GetConsumableById(itemId)?.Count == quantity, 10));
        }

        static int ServerUses(string itemId)
        {
            bool loaded = false;
            PlayFabManager.ReloadInventory(text => loaded = true);
            Assert.True(Engine.RunUntil(() => loaded, 10));
            // Sums RemainingUses over every instance with the id, counting null as 0. An item the
            // server no longer holds gives 0.
            return PlayFabDataStore.inventory.Where(i => i.ItemId == itemId).Sum(i => i.RemainingUses ?? 0);
        }

        [Fact]
        public void WildDiceFromItsButtonSetsTheDiceConsumesOneAndAllowsTheMove()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                MenuWith(session, "wild_dice", 2, 100);
                Assert.True(session.Commands.Press("LocationButton(Clone)"));
                Assert.True(session.RunUntil(() => HostSession.Scene == "Backgammon", 30));

                // Played up to white's dice screen, where the button shows the count held.
                Assert.True(MatchDriver.PlayUntil(session.Commands, () => HostSession.ActiveButton("ButtonWildDice") != null, 300));
                session.Commands.Show();
                Assert.Contains("ButtonWildDice [WildDice, Wild Dice, 2]", session.Output.ToString());
                Assert.True(session.Commands.Press("ButtonWildDice"));

                var white = (Player)Commands.WhitePlayer();
                var input = Object.FindObjectOfType<InputHandler>();
                // The wait also needs input enabled, so that the move tapped below is accepted.
                // Both dice showing 7 is the condition the test takes as the wild dice having
                // rolled.
                Assert.True(session.RunUntil(() => input.enabled && white.RolledDice.Count == 2 && white.RolledDice.All(d => d.Value == 7), 10), "the wild dice rolled");
                Assert.True(Object.FindObjectOfType<Board>().usedWildDice);
                // One of the two bought is spent: the client holds 1 and the server reports 1 use
                // left.
                Assert.Equal(1, User.Instance.Inventory.GetConsumableById("wild_dice").Count);
                Assert.Equal(1, ServerUses("wild_dice"));

                // A wild die moves a checker any distance it can go; one die is spent.
                var move = session.Commands.Moves(false).First();
                var target = (BoardPosition)Commands.FindPosition(move.to);
                // The count is read before the tap so that the landing can be checked as exactly
                // one more checker.
                int before = target.OccupyingCheckersAmount;
                session.Commands.Tap(move.from);
                session.Commands.Tap(move.to);
                // RolledDice drops from 2 to 1 once one die is used, and the board unlocks after
                // the move.
                Assert.True(session.RunUntil(() => !Object.FindObjectOfType<Board>().Locked && white.RolledDice.Count == 1, 10), "one wild die spent");
                Assert.Equal(before + 1, target.OccupyingCheckersAmount);
            }
        }

        [Fact]
        public void ALevelPrizeUnlocksItsPowerUpWhoseButtonShowsPlusOnceNoneIsHeld()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                // The saved account one XP short of level 2, whose prize unlocks the wild dice.
                session.Start();
                Assert.True(session.RunToMenu());
                Assert.True(session.RelaunchWith(account =>
                {
                    account.Statistics["Level"] = 1;
                    // With 100 XP needed for level 2, this saves 99, so any XP the match earns
                    // crosses into level 2.
                    account.Statistics["XP"] = PlayFabManager.TitleData.levelConfig.requiredXP[1] - 1;
                }));
                Assert.True(MatchDriver.PlayMatchFromMenu(session));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonGameOverContinue") != null, 10));
                session.RunUntil(() => false, 1);
                Assert.True(session.Commands.Press("ButtonGameOverContinue"));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonPrizeBoxCollect") != null, 30), "the prize box showed");
                Assert.True(session.Commands.Press("ButtonPrizeBoxCollect"));
                // The game-over panel disappearing marks the end of the whole end-of-match flow,
                // prize included.
                Assert.True(session.RunUntil(() => GameObject.Find("Panel GameOver") == null, 30), "the flow ended");

                // The prize's wild dice used up (the server drops it at 0 uses), then a relaunch.
                Assert.True(session.RelaunchWith(account => account.Inventory.RemoveAll(i => i.ItemId == "wild_dice")));
                Assert.True(session.Commands.Press("LocationButton(Clone)"));
                Assert.True(MatchDriver.PlayUntil(session.Commands, () => HostSession.ActiveButton("ButtonWildDice") != null, 300), "the wild dice offered");
                session.Commands.Show();
                Assert.Contains("ButtonWildDice [WildDice, Wild Dice, +]", session.Output.ToString());
            }
        }

        [Fact]
        public void RerollIsOfferedOnWhitesFirstRollWhenBlackOpens()
        {
            // Seed 10 is the one under which black wins the initiative; the assertion below
            // confirms it.
            using (var session = new HostSession(tutorialDone: true, seed: 10))
            {
                MenuWith(session, "re_roll", 1, 50);
                Assert.True(session.Commands.Press("LocationButton(Clone)"));

                // Black wins the initiative and plays its dice; white's first roll is then its own.
                Assert.True(MatchDriver.PlayUntil(session.Commands, () => HostSession.ActiveButton("ButtonRoll") != null, 300));
                var turn = Object.FindObjectOfType<Turn>();
                // startedPlayerIndex picks the player who opened the match.
                Assert.Equal(Player.PlayerColor.BLACK, turn.players[turn.startedPlayerIndex].Color);
                Assert.True(session.Commands.Press("ButtonRoll"));
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonReRoll") != null, 10), "the reroll offered");
            }
        }

        [Fact]
        public void DoubleXPTakenBeforeTheMatchDoublesItsXP()
        {
            using (var session = new HostSession(tutorialDone: true, seed: 5))
            {
                MenuWith(session, "double_xp", 1, 200);
                Assert.True(session.Commands.Press("LocationButton(Clone)"));
                // The button is waited for before any dice are played, since it is offered with
                // the initiative roll.
                Assert.True(session.RunUntil(() => HostSession.ActiveButton("ButtonDoubleXP") != null, 30), "double XP offered with the initiative roll");
                Assert.True(session.Commands.Press("ButtonDoubleXP"));
                // The count reaching 0 shows the single bought item was taken, and the button must
                // be gone afterwards.
                Assert.True(session.RunUntil(() => User.Instance.Inventory.GetConsumableById("double_xp").Count == 0, 10));
                Assert.Null(HostSession.ActiveButton("ButtonDoubleXP"));

                Assert.True(MatchDriver.PlayUntil(session.Commands, () => HostSession.Scene == "Menu", 3000), "the match ended");
                var config = PlayFabManager.TitleData.levelConfig;
                var winType = LevelingController.Instance.win_Type;
                // Picks the title data's XP for the match's result. EarnedXP must be double that,
                // floored. For example, 12.5 would give 25.
                float xp = winType == WinType.LOST ? config.xpPerDefeat : winType == WinType.NORMAL ? config.xpPerNormalVictory
                    : winType == WinType.GAMMON ? config.xpPerGammonVictory : config.xpPerBackgammonVictory;
                Assert.Equal(Mathf.FloorToInt(2 * xp), LevelingController.Instance.EarnedXP);
                // The server must also report no uses left after the match.
                Assert.Equal(0, ServerUses("double_xp"));
            }
        }
    }
}
