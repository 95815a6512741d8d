/*
 * Plays one side of a backgammon match. Pointer input from InteractWithPoint and ReleaseOnPoint is
 * turned into a die-use command and a move command, both run through an invoker so the turn can be
 * undone, and decisions such as rolling, initiative and doubling are passed to a PlayerBrain built
 * from its configuration. Most entry points first check with the Turn manager that this player is
 * the current one. A turn runs StartTurn (clears the command history), then DiceRolled (takes the
 * dice lists from Dice), then board unlocks that check for victory or return control to the brain,
 * and ends with EndTurn or EndTurnNoMoves. UnityEvents inform the scene, and some steps report
 * analytics and daily goals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zalnorel.Backgammon.Commands;
using System;
using UnityEngine.Events;
using Zalnorel.Backgammon.AI;
using Zalnorel.Backgammon.Persistence;
using Zalnorel.Backgammon.Tutorial;


namespace Zalnorel.Backgammon
{
    public class Player : MonoBehaviour
    {
        public enum PlayerColor { NONE, WHITE, BLACK };
        /// <summary>
        /// The values are +1 and -1, so a direction can serve as a sign; GetMovementDirection gives
        /// DOWN to black and UP to any other color.
        /// </summary>
        public enum PlayerMovementDirection
        {
            UP = 1,
            DOWN = -1
        }

        [Header("Configuration")]
        [SerializeField]
        UnityEvent OnRollInitiative;
        public UnityEvent OnPreStartTurn;
        public UnityEvent OnStartTurn;
        public UnityEvent OnCanInteract;
        [SerializeField] UnityEvent OnTurnFirstDiceRoll;
        [SerializeField] UnityEvent OnFirstMoveExecutedInTurn;
        [SerializeField] UnityEvent OnStartedInteracting;
        [SerializeField] UnityEvent OnStoppedInteracting;
        [SerializeField] UnityEvent OnOutOfMoves;

        /// <summary>
        /// Replaced by the lists Dice exposes whenever the dice are rolled or set artificially, and
        /// cleared when the turn ends.
        /// </summary>
        public List<Die> RolledDice { get; private set; }
        public List<Die> UsedDice { get; private set; }
        [SerializeField]
        UnityEvent OnDone;
        [SerializeField] PipCountEvent OnPipCountChanged;
        [SerializeField] UnityEvent OnVictory;
        [SerializeField] UnityEvent OnReleaseInSelectedPosition;
        [SerializeField] UnityEvent OnStartDrag;
        [SerializeField] UnityEvent OnReleaseDrag;
        [SerializeField] UnityEvent OnChallengedForDouble;
        [SerializeField] UnityEvent OnAcceptedDouble;
        [SerializeField] UnityEvent OnRejectedDouble;

        /// <summary>
        /// The setter is private and only Awake and CheckCaptured set it, so once a capture of this
        /// color is reported it stays false for the rest of this object's life.
        /// </summary>
        public bool SafePlay { get; private set; }

        [SerializeField]
        PlayerColor color;

        [Header("AI")]
        [SerializeField]
        PlayerBrainConfiguration brainConfiguration;

        [Header("Scene References")]
        [SerializeField] Turn turnManager;
        [SerializeField] Board board;
        [SerializeField] TutorialManager tutorialManager;

		public PlayerColor Color{
			get{ return color; }
		}

        public Board Board
        {
            get
            {
                return board;
            }
        }

        [SerializeField] Dice dice;
        
        public Dice Dice
        {
            get
            {
                return dice;
            }
        }

        public InitiativeDice initiativeDice;
        public DoublingCube doublingCube;
        
        public Turn TurnManager
        {
            get
            {
                return turnManager;
            }
        }

        [Header("Components")]
        [SerializeField] private InputHandler inputHandler;

        Checker selectedChecker;

        PlayerInventory inventory;
        Commands.Invoker invoker;

        /// <summary>
        /// Counts rolls within the turn; the first roll is the only one that can raise
        /// OnTurnFirstDiceRoll.
        /// </summary>
        int turnDiceRolls;
        bool startedInteracting;

        PlayerBrain brain;

        UndoOperation undoOperation;

        PlayerMatchStatus status;
        bool firstInGoalPile;

        bool firstMoveExecutedInTurn;

        bool undoRequested;

        /// <summary>
        /// Set by PowerUpDieUsed and reset at the end of DiceRolled, so it only suppresses the
        /// first-roll event of the next roll.
        /// </summary>
        bool powerUpDieUsed;
        [SerializeField] float noMovesPossibleShowTime = 1.5f;

        /// <summary>
        /// Set by ForceNextDouble6Roll and consumed by the next RollDice that reaches its branch.
        /// </summary>
        bool forceNextDouble6;

        bool autoplayActive;

        void Awake()
        {
            // Creates the lists only once, so if Awake runs again any existing lists are kept.
            if (UsedDice == null)
            {
                UsedDice = new List<Die>();
                RolledDice = new List<Die>();
            }

            status = new PlayerMatchStatus();
            invoker = new Commands.Invoker();
            SafePlay = true;
        }

        void Start()
        {
            // A configuration waiting in PlayerAIManager for this color is taken and its slot
            // cleared, so it is used once; this must come before SetupBrain so the brain is built
            // from it.
            if (AI.PlayerAIManager.GetPlayerAI(color) != null)
            {
                ReloadAI();
            }

            board.onCaptured += CheckCaptured;

            SetupBrain(brainConfiguration);
        }

        public void ReloadAI()
        {
            brainConfiguration = AI.PlayerAIManager.GetPlayerAI(color);
            Zalnorel.Backgammon.AI.PlayerAIManager.SetPlayerAI(color, null);
        }

        void CheckCaptured(object sender, OnCaputuredEventArgs args)
        {
            if (args.color == color)
            {
                SafePlay = false;
            }
        }

        public void Initialize()
        {
            int pipCount = GetPipCount();

            // A zero pip count is reported as 167 instead of zero.
            if(pipCount == 0)
            {
                pipCount = 167;
            }

            OnPipCountChanged.Invoke(pipCount);
        }

        public PlayerMatchStatus MatchStatus()
        {
            return status;
        }

        public static PlayerMovementDirection GetMovementDirection(PlayerColor player)
        {
            if (player == PlayerColor.BLACK)
            {
                return PlayerMovementDirection.DOWN;
            }
            return PlayerMovementDirection.UP;
        }

        public void AskForInitiative()
        {
            brain.AskForInitiative();
        }

        public void RollInitiativeDie()
        {
            brain.RollInitiativeDie();
        }

        public void RollDice()
        {
            if (!IsMyTurn())
            {
                return;
            }

            board.HideCheckersHighlights();

            // The reroll power-up takes priority: it forces 1 and 2 without doubles, and a pending
            // forced 6-6 stays pending for a later roll.
            if (User.Instance.GetPowerUpUnlock().powerUpData.GetReroll())
            {
                brain.RollDice(new int[] { 1, 2 }, false);
            }
            else if (forceNextDouble6)
            {
                brain.RollDice(new int[] { 6, 6 }, true);
                // Cleared right after use so only one roll is forced to double sixes.
                forceNextDouble6 = false;
            }
            else
                brain.RollDice();
        }

        public void RollDice(int[] forcedValues, bool allowDoubles)
        {
            if (!IsMyTurn())
            {
                return;
            }

            board.HideCheckersHighlights();
            
            brain.RollDice(forcedValues, allowDoubles);
        }

        /// <summary>
        /// Unlike RollDice this skips the turn check and the highlight hiding, and sets the dice
        /// directly instead of going through the brain.
        /// </summary>
        public void RollArtificialDiceSet(int[] forcedValues)
        {
            dice.RollArtificialDice(forcedValues);
            RolledDice = dice.RolledDice;
        }

        void OnDestroy()
        {
            // Stops a pending WaitToUndo so it cannot run on a destroyed player.
            StopAllCoroutines();
        }

        public void DiceRolled()
        {
            if (!IsMyTurn())
            {
                return;
            }

            RolledDice = dice.RolledDice;
            UsedDice = dice.UsedDice;

            // Counts rolls within the turn. EndTurn and EndTurnNoMoves reset the count.
            turnDiceRolls++;
            
            if (turnDiceRolls == 1)
            {
                // If player 0 started, every turn's first roll counts; if player 1 started, that
                // player's opening turn (currentTurn 1) is skipped. For example, with
                // startedPlayerIndex 1 the event first fires when currentTurn reaches 2.
                if ((turnManager.startedPlayerIndex == 1 && turnManager.currentTurn > 1) || turnManager.startedPlayerIndex == 0)
                {
                    if (!powerUpDieUsed)
                    {
                        OnTurnFirstDiceRoll.Invoke();
                    }
                }
            }

            // Only white earns the 'lucky' daily goal, and only when four dice were rolled.
            // The roll goals count the two dice thrown, not the duplicates that doubles add.
            if (this.color == PlayerColor.WHITE)
            {
                if (RolledDice.Count == 4)
                    DailyGoalsManager.Instance.CompleteDailyGoalTask(GoalType.lucky, 1);
                // The loop stops at two and also at the list size, so a list with fewer dice is
                // still safe.
                for (int i = 0; i < 2 && i < RolledDice.Count; i++)
                    DailyGoalsManager.Instance.CheckRollDailyGoal(RolledDice[i].Value);
            }

            // The brain is told only after the dice lists, the roll count and the goals are
            // updated.
            brain.DiceRolled();

            // Cleared after each roll so a power-up die hides the first-roll event only once.
            powerUpDieUsed = false;
        }

        public void PowerUpDieUsed()
        {
            powerUpDieUsed = true;
        }

        public void Double6Used()
        {
            LocalUserSettings.UsedDouble6 = true;
            DailyGoalsManager.Instance.CompleteDailyGoalTask(GoalType.useDouble6, 1);
        }

        public void WildDiceUsed()
        {
            LocalUserSettings.UsedWildDice = true;
            DailyGoalsManager.Instance.CompleteDailyGoalTask(GoalType.useWildDice, 1);
        }

        public void StartTurn()
        {
            if (!IsMyTurn())
            {
                return;
            }

            firstMoveExecutedInTurn = false;
            startedInteracting = false;
            // OnPreStartTurn always fires before OnStartTurn, so listeners of the second can rely
            // on the first having run.
            OnPreStartTurn.Invoke();
            OnStartTurn.Invoke();

            // Clearing the history here means Undo can never reach moves from an earlier turn.
            invoker.ClearCommands();
        }

        public void EnableInteraction()
        {
            if(!IsMyTurn())
            {
                return;
            }

            // On the opening turn set by SetFirstPlayer, the turn begins from the dice already
            // shown instead of asking the brain.
            if (turnManager.First)
            {
                dice.UpdateRolledDice();
                DiceRolled();
            }
            else
            {
                brain.CanInteract();
            }
        }

        public void BoardLocked(bool locked)
        {
            if (!locked)
            {
                // The pip count is reported on every unlock, before the turn check, so both
                // players' displays refresh.
                OnPipCountChanged.Invoke(GetPipCount());
            }

            // While an undo is running, unlocks come from reversed moves and must not trigger
            // victory or brain steps.
            if(!IsMyTurn() || undoOperation != null)
            {
                return;
            }

            if (!locked)
            {
                if (CheckVictory())
                {
                    Victory();
                }
                else
                {
                    brain.BoardUnlocked();
                }
            }
        }

        public void EndTurn()
        {
            RolledDice.Clear();
            UsedDice.Clear();
            DeselectChecker();
            // The board's wild-dice flag is reset so it does not carry into the next turn.
            board.usedWildDice = false;
            brain.EndTurn();
            turnDiceRolls = 0;
            EndTurnAnalyticsCheck();
        }

        /// <summary>
        /// Called by name through Invoke from CallOutOfMovesEvent, so renaming it breaks that call
        /// without an error. Like EndTurn it clears the dice lists and the roll count; unlike it, it
        /// leaves the selection untouched.
        /// </summary>
        public void EndTurnNoMoves()
        {
            RolledDice.Clear();
            UsedDice.Clear();
            brain.EndTurn();
            turnDiceRolls = 0;
            EndTurnAnalyticsCheck();
        }

        public void ChallengedForDouble()
        {
            // This responds only when it is not this player's turn, because the double is offered
            // by the player whose turn it is.
            if (IsMyTurn())
            {
                return;
            }

            brain.ChallengedForDouble();
        }

        public void CallChallengedEvent()
        {
            OnChallengedForDouble.Invoke();
        }

        public void CallAcceptChallengeEvent()
        {
            OnAcceptedDouble.Invoke();
        }

        public void CallRejectChallengeEvent()
        {
            OnRejectedDouble.Invoke();
        }

        public void DoubleAcceptedByOponent()
        {
            if (!IsMyTurn())
            {
                return;
            }

            brain.ChallengeAcceptedByOpponent();
        }

        public void InteractWithPoint(BoardPosition position)
        {
            if (board.Locked)
            {
                return;
            }

            if (!startedInteracting)
            {
                startedInteracting = true;
                OnStartedInteracting.Invoke();
            }

            // Clicks do nothing until dice have been rolled. With no selection, a point is
            // selected only if it is this player's own or empty, is a valid starting point and has
            // at least one reachable target. Clicking the selected point again starts a drag, and
            // clicking any other point tries a move and then clears the selection whether or not
            // the move went through.
            if (RolledDice.Count > 0)
            {
                if (BoardPosition.Selected == null)
                {
                    if ((position.OccupyingPlayer == color) || (position.OccupyingPlayer == PlayerColor.NONE))
                    {
                        if (board.GetAvailableStartingPositions(color).Contains(position) && (board.GetReachablePositionsFrom(position, color, RolledDice).Count > 0))
                        {
                            BoardPosition.SetSelected(position, RolledDice);
                            // Drag only starts for the human white player, and not under autoplay
                            // or the tutorial; the AI and the tutorial keep click-only selection.
                            if (!autoplayActive && color == PlayerColor.WHITE)
                            {
                                if (!TutorialManager.activateTutorial)
                                {
                                    BoardPosition.DragStart();
                                    OnStartDrag.Invoke();
                                }
                            }
                        }
                    }
                }
                else if (BoardPosition.Selected == position && !autoplayActive && color == PlayerColor.WHITE && !TutorialManager.activateTutorial)
                {
                    BoardPosition.DragStart();
                    OnStartDrag.Invoke();
                }
                else
                {
                    TryToMove(BoardPosition.Selected, position);
                    DeselectChecker();
                    OnStoppedInteracting.Invoke();
                }
            }
        }

        public void ReleaseOnPoint(BoardPosition position)
        {
            if (board.Locked)
            {
                return;
            }

            if (BoardPosition.Selected == null)
            {
                return;
            }

            if (RolledDice.Count > 0)
            {
                if (position == null)
                {
                    // A release over no point passes the selected point as both ends with teleport
                    // set; the move goes ahead only if board.CanGo accepts it.
                    TryToMove(BoardPosition.Selected, BoardPosition.Selected, true);
                    DeselectChecker();
                    OnReleaseDrag.Invoke();
                    OnStoppedInteracting.Invoke();
                }
                else if (BoardPosition.Selected == position)
                {
                    // Releasing on the point it came from cancels the drag but keeps the
                    // selection.
                    BoardPosition.DragCancel();
                    OnReleaseInSelectedPosition.Invoke();
                }
                else
                {
                    TryToMove(BoardPosition.Selected, position, true);
                    DeselectChecker();
                    OnReleaseDrag.Invoke();
                    OnStoppedInteracting.Invoke();
                }
            }
        }

        public void DeselectChecker()
        {
            BoardPosition.SetSelected(null, null);
        }

        public void Victory()
        {
            OnVictory.Invoke();
            AnalyticsGameOverEventHandler();
        }

        public int GetPipCount()
        {
            return board.GetPipCount(color);
        }

        public void Undo()
        {
            // Set first so CallDoneEvent holds back OnDone until OnUndoOperationDone clears the
            // flag.
            undoRequested = true;

            if (board.HasMovingCheckers())
            {
                // Checkers still moving are waited out frame by frame in WaitToUndo before the
                // undo starts.
                StartCoroutine(WaitToUndo());
                return;
            }

            ExecuteUndoActions();
        }

        public void ExecuteUndoActions()
        {
            DeselectChecker();

            // The UndoOperation listens to board locks and reports back through
            // OnUndoOperationDone, which discards it; while it exists BoardLocked skips its turn
            // logic.
            undoOperation = new UndoOperation(invoker, board);
            undoOperation.OnDone += OnUndoOperationDone;
            undoOperation.Start();
        }

        IEnumerator WaitToUndo()
        {
            while (board.HasMovingCheckers())
            {
                yield return null;
            }

            ExecuteUndoActions();
        }
           
        public void CallRollInitiativeEvent()
        {
            if (!TutorialManager.guidedTutorial)
            {
                OnRollInitiative.Invoke();
            }
            else
            {
                // In the guided tutorial the initiative die is rolled at once instead of waiting
                // on the UI.
                RollInitiativeDie();
            }
        }

        public void EndGuidedTutorial()
        {
            brain.EndGuidedTurorial();
		}

        public void CallCanInteractEvent()
        {
            // Saved rolls from a resumed game are replayed before the player is offered any
            // interaction.
            if (dice.HasSavedRolls)
            {
                dice.RollDice();
            }
            else if (!autoplayActive)
            {
                OnCanInteract.Invoke();
            }
        }

        public void CallOutOfMovesEvent()
        {
            if(Color == PlayerColor.BLACK)
            {
                AnalyticsManager.Log_GD_LocationGoal_Block();
            }

            // Counts the block in the match status; the turn is then ended by EndTurnNoMoves after
            // noMovesPossibleShowTime so the out-of-moves notice can be seen.
            status.movesBlocked++;
            OnOutOfMoves.Invoke();
            Invoke("EndTurnNoMoves", noMovesPossibleShowTime);
        }

        /// <summary>
        /// Same as CallOutOfMovesEvent but leaves ending the turn to the caller.
        /// </summary>
        public void CallOutOfMovesEventNotFinishTurn()
        {
            if (Color == PlayerColor.BLACK)
            {
                AnalyticsManager.Log_GD_LocationGoal_Block();
            }

            status.movesBlocked++;
            OnOutOfMoves.Invoke();
        }

        public void CallDoneEvent()
        {
            if (!undoRequested && !autoplayActive)
            {
                OnDone.Invoke();
            }
        }

        void CheckFirstMoveExecutedInTurn()
        {
            // In the guided tutorial the flag stays false, so the event is never raised there;
            // autoplay only silences the event while still setting the flag.
            if (!firstMoveExecutedInTurn && !TutorialManager.guidedTutorial)
            {
                if (!autoplayActive)
                {
                    OnFirstMoveExecutedInTurn.Invoke();
                }
                firstMoveExecutedInTurn = true;
            }
        }

        public void EnableInput()
        {
            if (inputHandler != null)
            {
                inputHandler.enabled = true;
            }
        }

        public void DisableInput()
        {
            if (inputHandler != null)
            {
                inputHandler.enabled = false;
            }
        }

        public int GetBrainId()
        {
            return brainConfiguration.id;
        }

        bool TryToMove(BoardPosition from, BoardPosition to, bool teleport = false)
        {
            //check if player can move from starting locations
            bool isPointAllowedToMove = false;
            // The source point must be among the board's valid starting points for this color.
            List<BoardPosition> available = board.GetAvailableStartingPositions(color);
            for (int i = 0, n = available.Count; i < n; ++i)
            {
                if (available[i] == from)
                {
                    isPointAllowedToMove = true;
                    break;
                }
            }

            if (!isPointAllowedToMove)
            {
                return false;
            }

            Die die = null;
            // CanGo picks the die that covers the distance; the die-use command runs before the
            // move command and both go through the invoker so an undo can reverse them.
            if (board.CanGo(from, to, RolledDice, out die))
            {
                //building the command set for the current turn
                UseDieCommand useCommand = new UseDieCommand(RolledDice, UsedDice, die);
                invoker.Invoke(useCommand);

                MoveCommand commnad = new MoveCommand(board, from, to, this, teleport);
                invoker.Invoke(commnad);

                CheckFirstMoveExecutedInTurn();
            }
            else
            {
                // A rejected move changes no state; the callers ignore the return value and clear
                // the selection anyway.
                return false;
            }

            return true;
        }

        bool IsMyTurn()
        {
            if (turnManager.CurrentPlayer() != this)
            {
                return false;
            }
            return true;
        }

        void OnUndoOperationDone(bool hasCommand)
        {
            print("UNDO OPERATION DONE!");
            undoOperation.OnDone -= OnUndoOperationDone;
            undoOperation.Discard();
            undoOperation = null;

            board.HasValidMoves(Color, RolledDice);

            // If commands remain, at least one move is still in place, so
            // OnFirstMoveExecutedInTurn is raised again; if none remain, the turn counts as having
            // no moves yet.
            if (hasCommand)
            {
                OnFirstMoveExecutedInTurn.Invoke();
            }
            else
            {
                firstMoveExecutedInTurn = false;
            }

            undoRequested = false;
        }

        public void SetupBrain(PlayerBrainConfiguration brainConfiguration)
        {
            brain = (PlayerBrain)brainConfiguration.GetBrain();
            brain.Setup(brainConfiguration);
            brain.SetPlayer(this);
        }

        public PlayerBrainConfiguration GetBrainConfiguration()
        {
            return brainConfiguration;
        }

        public bool CheckVictory()
        {
            // Victory means all 15 checkers of this color are in its home.
            return board.GetHome(color).OccupyingCheckersAmount == 15;
        }

        public void ForceNextDouble6Roll()
        {
            forceNextDouble6 = true;
        }

        void EndTurnAnalyticsCheck()
        {
            // Only runs in the tutorial for white, logging the pip margin at the ends of turns 2,
            // 5 and 10 and once when the first checker reaches home.
            if (TutorialManager.activateTutorial && color == PlayerColor.WHITE)
            {
                if (turnManager.currentTurn == 2)
                {
                    AnalyticsManager.Log_FTUE_EndTurn2(board.GetPipMargin());
                    print("Sending Analytics End Turn 2 - " + board.GetPipMargin());
                }
                else if (turnManager.currentTurn == 5)
                {
                    AnalyticsManager.Log_FTUE_EndTurn5(board.GetPipMargin());
                    print("Sending Analytics End Turn 5 - " + board.GetPipMargin());
                }
                else if (turnManager.currentTurn == 10)
                {
                    AnalyticsManager.Log_FTUE_EndTurn10(board.GetPipMargin());
                    print("Sending Analytics End Turn 10 - " + board.GetPipMargin());
                }

                if (!firstInGoalPile && board.GetHome(color).OccupyingCheckersAmount > 0)
                {
                    AnalyticsManager.Log_FTUE_FirstInGoalPile(board.GetPipMargin());
                    print("Sending Analytics First in Goal Pile - " + board.GetPipMargin());
                    // Set once per Player object, so the goal-pile event is logged at most once.
                    firstInGoalPile = true;
                }
            }        
        }

        void AnalyticsGameOverEventHandler()
        {
            if (TutorialManager.activateTutorial)
            {
                string playerType = string.Empty;
                if (color == PlayerColor.WHITE)
                {
                    playerType = "Player ";
                }
                else
                {
                    playerType = "Opponent ";
                }

                string victoryType = string.Empty;
                // Builds labels such as "Player Win" or "Opponent Gammon"; any other win type
                // leaves only the side prefix.
                switch (board.GetWinType(color))
                {
                    case WinType.NORMAL:
                        victoryType = "Win";
                        break;
                    case WinType.GAMMON:
                        victoryType = "Gammon";
                        break;
                    case WinType.BACKGAMMON:
                        victoryType = "Backgammon";
                        break;
                }

                AnalyticsManager.Log_FTUE_GameOverStart(playerType + victoryType, board.GetPipMargin());
                print(" Game Over Event - " + playerType + victoryType + " " + board.GetPipMargin());
                AnalyticsManager.Log_FTUE_GameOverComplete();
            }
        }

        public void SetAutoplay(bool value)
        {
            autoplayActive = value;
        }

        public bool GetAutoplay()
        {
            return autoplayActive;
        }
    }

    /// <summary>
    /// Marked Serializable so the int event can be set up in the Unity inspector.
    /// </summary>
    [Serializable]
    public class PipCountEvent : UnityEvent<int>
    {
    }
}
