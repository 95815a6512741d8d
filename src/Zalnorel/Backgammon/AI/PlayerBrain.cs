
/*
 * Base for strategies that drive a Player through a turn. The player hands itself over, the brain
 * caches its board, dice, initiative dice and turn manager, and the player then forwards game
 * callbacks to it. Subclasses decide how to start moving, react to an unlocked board, end turns
 * and answer doubling. The defaults here roll the dice and route each roll either to moving or to
 * an out-of-moves event.
 */
namespace Zalnorel.Backgammon.AI {

    public abstract class PlayerBrain {
        
        protected Player player;
        protected Board board;
        protected Dice dice;
        protected InitiativeDice initiativeDice;
        protected Turn turnManager;

        /// <summary>
        /// This must run before the callbacks, since they read these cached references.
        /// </summary>
        public virtual void SetPlayer(Player player) {
            this.player = player;
            this.board = player.Board;
            this.dice = player.Dice;
            this.initiativeDice = player.initiativeDice;
            this.turnManager = player.TurnManager;
        }

        public abstract void Setup(PlayerBrainConfiguration configuration);

        public abstract void AskForInitiative();

        public virtual void RollInitiativeDie() {
            initiativeDice.RollInitiative(0);
        }

        public abstract void CanInteract();
        
        protected abstract void StartMovingCheckers();

        public abstract void BoardUnlocked();

        public virtual void EndGuidedTurorial() {}
       

        public virtual void RollDice() {
            dice.RollDice();
        }

        /// <summary>
        /// Forced values pass straight to the dice.
        /// </summary>
        public virtual void RollDice(int[] forcedValues, bool allowDoubles)
        {
            dice.RollDice(forcedValues, allowDoubles);
        }

        public virtual void DiceRolled() {
            if (board.HasValidMoves(player.Color, player.RolledDice)) {
                StartMovingCheckers();
            }
            else {
                player.CallOutOfMovesEvent();
            }
        }

        public abstract void EndTurn();

        public abstract void ChallengedForDouble();

        public virtual void ChallengeAcceptedByOpponent() {
            // After an accepted double, the player gets its normal chance to act again.
            CanInteract();
        }

    }
}
