/*
 * Runs a computer backgammon opponent whose doubling and luck checks treat it as Black: it paces
 * each action with coroutines started on the owning player, offers and answers doubles, rolls dice
 * with configurable luck boosts, and picks checker moves by searching whole move sequences. Setup
 * must run first, because it builds the move cache and the planned-move queue and reads the
 * timing, difficulty and title-data settings that every later step uses. A turn goes from
 * CanInteract or ReadyRollDice into a rolling path, then StartMovingCheckers, then repeated
 * MoveChecker calls, each continued by BoardUnlocked, until no die or valid move is left. Move
 * choice shares the moveDictionary cache and the state and vulnerableCount baselines between
 * GetBestMove, EvaluateMoves and the three difficulty evaluators.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Linq;

using UnityEngine;

namespace Zalnorel.Backgammon.AI
{
    /// <summary>
    /// Uses the player, board and turnManager members inherited from PlayerBrain. Every pause is a
    /// Unity coroutine started on player, so each scheduled action runs later on the main thread,
    /// not inside the call that scheduled it.
    /// </summary>
    public class EnemyBrain : PlayerBrain
    {
        /// <summary>
        /// Phase of a position as computed by GetGameState from a GameData snapshot. PeggingOut and
        /// Passed are checked before the pip comparison, so a position with no contact is never
        /// Even, Behind or Ahead. Medium and Hard scoring branch on this value.
        /// </summary>
        private enum GameState
        {
            Even,
            Behind,
            Ahead,
            Passed,
            PeggingOut
        }
        /// <summary>
        /// Selects the leaf evaluator in EvaluateMoves (EvaluateEasy, EvaluateMedium or
        /// EvaluateHard). In GetBestMove, Easy and Medium also use a plain count of exposed blots
        /// as the baseline, while Hard uses the position-weighted sum instead.
        /// </summary>
        public enum Difficulty
        {
			Easy,
			Medium,
			Hard
		}

        /// <summary>
        /// Index limits on the 0 to 23 point numbering that evaluators get by casting
        /// BoardPosition.PositionId to int: indices 0 to 5 form the first quadrant, 6 starts the
        /// second, 17 ends the third, and 18 to 23 are the last quadrant.
        /// </summary>
        private const int FirstQuadrantEnd = 5;
        private const int SecondQuadrantStart = 6;
        private const int ThirdQuadrantEnd = 17;
        private const int LastQuadrantStart = 18;

        /// <summary>
        /// Seconds AskForInitiative waits before rolling the initiative die; copied unscaled from
        /// the configuration.
        /// </summary>
        private float initiativeRollDelay;
        /// <summary>
        /// Delay between consecutive checker moves inside one turn, used by BoardUnlocked; scaled
        /// by the cohort's allElse multiplier.
        /// </summary>
        private float timeBetweenActions;
        /// <summary>
        /// Delay before each dice roll and before the first checker move of a turn; scaled by the
        /// cohort's rollAndCheckerMove multiplier.
        /// </summary>
        private float timeBetweenMovesAndRolls;
        private Difficulty difficulty;
        /// <summary>
        /// Phase of the position at the start of the current search, set by GetBestMove.
        /// EvaluateMedium and EvaluateHard read it as the "before" state for every move sequence
        /// they score.
        /// </summary>
        private GameState state;
        /// <summary>
        /// Exposure baseline taken by GetBestMove before the search. On Hard this is the weighted
        /// sum from EvaluateVulnerableBlunts, not a count, and EvaluateHard subtracts it from the
        /// new figure.
        /// </summary>
        private int vulnerableCount;
        /// <summary>
        /// Search cache from a board key built by GetGameValue to the best next Move found from
        /// that position. EvaluateMoves fills it, GetBestMove and GetAnyMove read it, and
        /// ClearMoves empties it. Entries stay valid only while the dice in hand match the ones the
        /// search used.
        /// </summary>
        private Dictionary<string, Move> moveDictionary;
        private bool debug;
        /// <summary>
        /// Seconds the watchdog in MoveAfterLongPause waits after a move before it forces a retry.
        /// </summary>
        private float patience;
        /// <summary>
        /// Handle of the running watchdog coroutine, kept so BoardUnlocked can stop it once a move
        /// finishes normally.
        /// </summary>
        private Coroutine moveAfterTimeCoroutine;
        /// <summary>
        /// Delay before answering an opponent's double; scaled by the cohort's allElse multiplier.
        /// </summary>
        private float timeToAnswerDoublingChallenge;

        /// <summary>
        /// Title-data entry whose id matches the configuration. It stays null during FTUE or when
        /// nothing matches, and a null value turns off the luck chances, the single reroll and the
        /// opening table.
        /// </summary>
        private AIConfiguration aiConfigTitleData;

        /// <summary>
        /// Tied top-scoring first moves from the latest uncached GetBestMove search.
        /// </summary>
        private List<Move> currentBestMoves;

        /// <summary>
        /// Opening table mapping a dice-set id such as "53" to a fixed list of moves for the first
        /// turn.
        /// </summary>
        private OpeningMoveConfig openingMoveConfig;

        /// <summary>
        /// First-in, first-out queue of scripted moves. MoveChecker plays the front entry before it
        /// does any search, so queued moves always take priority over the evaluator.
        /// </summary>
        private List<PlannedMove> plannedMovesToExecute;

        public EnemyBrain()
        {

		}

        /// <summary>
        /// Expects an EnemyBrainConfiguration. With any other type, the as cast yields null and the
        /// first field read throws NullReferenceException. Resets the cache, the planned-move queue
        /// and the phase, so it also prepares a reused brain for a new game.
        /// </summary>
        public override void Setup(PlayerBrainConfiguration configuration)
        {
            EnemyBrainConfiguration config = configuration as EnemyBrainConfiguration;

            moveDictionary = new Dictionary<string, Move>();
            initiativeRollDelay = config.initiativeRollDelay;
            difficulty = config.difficulty;
            state = GameState.Even;

            plannedMovesToExecute = new List<PlannedMove>();

            ABTimeConfig timeConfig;

            // Cohort 0 takes the test A multipliers and any other cohort takes test B. For
            // example, a base timeBetweenMovesAndRolls of 1.0 with rollAndCheckerMove 0.5 gives a
            // 0.5 second pause.
            int playerTestNum = SimpleABTestManager.GetSpeedLevelTestCohord();

            if ( playerTestNum == 0)
            {
                timeConfig = config.testA_TimeMultiplier;
            }
            else
            {
                timeConfig = config.testB_TimeMultiplier;
            }

            timeBetweenMovesAndRolls = config.timeBetweenMovesAndRolls * timeConfig.rollAndCheckerMove;
            timeBetweenActions = config.timeBetweenActions * timeConfig.allElse;
            timeToAnswerDoublingChallenge = config.timeToAnswerDoublingChallenge * timeConfig.allElse;

            debug = config.debug;
            patience = config.patience;

            openingMoveConfig = config.openingMoveConfig;

            // Title data is skipped entirely during FTUE. The loop does not break, so if several
            // entries share the configured id, the last one wins.
            if ( LocalUserSettings.isRunningFTUE == false )
            {
                AIConfiguration[] aiConfigList = PlayFabManager.TitleData.aiConfig;

                if ( aiConfigList != null )
                {
                    for ( int i = 0 ; i < aiConfigList.Length ; i++ )
                    {
                        if(config.id == aiConfigList[i].id )
                        {
                            aiConfigTitleData = aiConfigList[i];
                        }
                    }
                }
            }

            if ( debug )
            {
				Debug.Log("[Enemy AI]: Hello there! I'll be your adversary today. People say I'm a very " + difficulty + " player.");

			}
		}

        /// <summary>
        /// Schedules RollInitiativeDie after initiativeRollDelay instead of calling it at once, so
        /// the roll appears after a pause.
        /// </summary>
        public override void AskForInitiative()
        {
			if ( debug )
            {
				Debug.Log("[Enemy AI]: It's my turn to roll for initiative. I'll wait a bit and roll the die.");
			}

            player.StartCoroutine(DelayedFunctionCall(RollInitiativeDie, initiativeRollDelay));
        }

        /// <summary>
        /// Starts the AI's turn with one of two branches. Either it asks for the doubling cube as
        /// Black, and the roll waits for the answer, with ReadyRollDice being the entry point once
        /// the offer is accepted, or it goes straight into the rolling path.
        /// </summary>
        public override void CanInteract()
        {
            if (debug)
                Debug.Log("[Enemy AI]: It's my turn. I'll see if I can/want to double. If not, I'll wait a bit and roll the dice.");

            if ( ShouldMakeADoubleRequest() )
            {
                player.doublingCube.RequestDoubleCube(Player.PlayerColor.BLACK);
            }
            else
            {
                ExecuteRollActions();
            }
                
        }

        /// <summary>
        /// Continues the turn after an accepted double by running the same rolling path as an
        /// undoubled turn.
        /// </summary>
        public void ReadyRollDice()
        {
            if (debug)
                Debug.Log("[Enemy AI]: The opponent accepted my double. I'll wait a bit and roll the dice.");

            ExecuteRollActions();
        }

        /// <summary>
        /// The order matters: the luck chances get the first draw, then the single reroll, and only
        /// if neither fires is an ordinary delayed roll scheduled. Each branch that fires schedules
        /// its own roll and returns, so exactly one roll is queued per call. Without title data the
        /// plain roll always runs.
        /// </summary>
        private void ExecuteRollActions()
        {
            if (aiConfigTitleData != null)
            {
                if (CheckLuckChances())
                    return;

                if (CheckSingleReroll())
                {
                    // Random.Range with int bounds excludes the upper bound, so each die is 1 to 6
                    // and doubles are possible here.
                    int[] values = new int[] { UnityEngine.Random.Range(1, 7), UnityEngine.Random.Range(1, 7) };
                    if (debug)
                        Debug.Log("[Enemy AI]: I'm going through a SingleReroll opportunity, when calling random dice.");
                    SingleReroll(values, true);
                    return;
                }
            }
            player.StartCoroutine(DelayedFunctionCall(RollDice, timeBetweenMovesAndRolls));
        }

        /// <summary>
        /// The chances are percentages compared with Random.value after dividing by 100; for
        /// example, a chance of 25 passes when the draw is below 0.25. The guaranteed double is
        /// tried first, and the two-set choice gets its own fresh draw only if that fails. The
        /// bearing or notBearing chances are used depending on whether every Black checker is in
        /// the last quadrant. Returns true only when a roll has been scheduled.
        /// </summary>
        private bool CheckLuckChances()
        {
            if (board.AreAllCheckersOnLastQuadrant(Player.PlayerColor.BLACK))
            {
                // Guaranteed Double
                if (UnityEngine.Random.value < aiConfigTitleData.luckChances.bearing_GuaranteedDoubles / 100f)
                {
                    if (debug)
                        Debug.Log("[Enemy AI]: Yes! I've tried my luck with GuaranteedDoubles and I GOT IT! Chance: " + aiConfigTitleData.luckChances.bearing_GuaranteedDoubles + "%");
                    RollGuaranteedDoubles();
                    return true;
                }
                else
                {
                    if (debug)
                        Debug.Log("[Enemy AI]: No... I've tried my luck with GuaranteedDoubles. Didn't get it. Chance: " + aiConfigTitleData.luckChances.bearing_GuaranteedDoubles + "%");
                }

                // Decide How to Use 2 Dice
                if (UnityEngine.Random.value < aiConfigTitleData.luckChances.bearing_RollTwoSets / 100f)
                {
                    if (debug)
                        Debug.Log("[Enemy AI]: Yes! I've tried my luck with RollTwoSets and I GOT IT! Chance: " + aiConfigTitleData.luckChances.bearing_RollTwoSets + "%");
                    RollTwoSets();
                    return true;
                }
                else
                {
                    if (debug)
                        Debug.Log("[Enemy AI]:  No...  I've tried my luck with RollTwoSets. Didn't get it. Chance: " + aiConfigTitleData.luckChances.bearing_RollTwoSets + "%");
                }
            }
            else
            {
                // Guaranteed Double
                if (UnityEngine.Random.value < aiConfigTitleData.luckChances.notBearing_GuaranteedDoubles / 100f)
                {
                    if (debug)
                        Debug.Log("[Enemy AI]: Yes! I've tried my luck with GuaranteedDoubles and I GOT IT! Chance: " + aiConfigTitleData.luckChances.notBearing_GuaranteedDoubles + "%");
                    RollGuaranteedDoubles();
                    return true;
                }
                else
                {
                    if (debug)
                        Debug.Log("[Enemy AI]: No... I've tried my luck with GuaranteedDoubles. Didn't get it. Chance: " + aiConfigTitleData.luckChances.notBearing_GuaranteedDoubles + "%");
                }

                // Decide How to Use 2 Dice
                if (UnityEngine.Random.value < aiConfigTitleData.luckChances.notBearing_RollTwoSets / 100f)
                {
                    if (debug)
                        Debug.Log("[Enemy AI]: Yes! I've tried my luck with RollTwoSets and I GOT IT! Chance: " + aiConfigTitleData.luckChances.notBearing_RollTwoSets + "%");
                    RollTwoSets();
                    return true;
                }
                else
                {
                    if (debug)
                        Debug.Log("[Enemy AI]: No... I've tried my luck with RollTwoSets. Didn't get it. Chance: " + aiConfigTitleData.luckChances.notBearing_RollTwoSets + "%");
                }
            }
            return false;
        }

        /// <summary>
        /// Builds two non-double dice sets, loads each into player.RolledDice as an artificial roll
        /// so GetBestMove can search it, then forces a real roll of the set whose best move scored
        /// higher. A null search result or any exception falls back to an ordinary delayed roll.
        /// After this runs, RolledDice holds set 2's artificial values until the forced roll
        /// replaces them.
        /// </summary>
        private void RollTwoSets()
        {
            try
            {
                int[] dice_1 = GetDiceSetNotDouble();
                player.RollArtificialDiceSet(dice_1);
                if (debug)
                    Debug.Log("[Enemy AI]: Set 1 Artificial Rolled: " + player.RolledDice[0].Value + " " + player.RolledDice[1].Value);
                Move bestMove1 = GetBestMove();
                if (bestMove1 == null)
                {
                    Debug.Log("Best Move 1 was null. Aborting RollTwoSets. ");
                    player.StartCoroutine(DelayedFunctionCall(RollDice, timeBetweenMovesAndRolls));
                    return;
                }
                // Score holds the value EvaluateMoves produced for this move during the search,
                // and it is compared directly with set 2's score below.
                int set_1_Score = bestMove1.Score;
    
                int[] dice_2 = GetDiceSetNotDouble();
                player.RollArtificialDiceSet(dice_2);
                if (debug)
                    Debug.Log("[Enemy AI]: Set 2 Artificial Rolled: " + player.RolledDice[0].Value + " " + player.RolledDice[1].Value);
                // The cache keys positions without the dice left to play, so set 2 is searched
                // without set 1's scores, and the search after the real roll without set 2's.
                ClearMoves();
                Move bestMove2 = GetBestMove();
                ClearMoves();
                if (bestMove2 == null)
                {
                    Debug.Log("Best Move 2 was null. Aborting RollTwoSets. ");
                    player.StartCoroutine(DelayedFunctionCall(RollDice, timeBetweenMovesAndRolls));
                    return;
                }
                int set_2_Score = bestMove2.Score;

                // A strictly higher score wins outright; only an exact tie goes on to the sum
                // comparison.
                if (set_1_Score > set_2_Score)
                {
                    if (debug)
                        Debug.Log("[Enemy AI]: Set 1 was better! " + "Set1Score: " + set_1_Score + " Set2Score: " + set_2_Score);
                    player.StartCoroutine(DelayedForcedDiceRoll(dice_1, false, timeBetweenMovesAndRolls));
                }
                else if (set_1_Score < set_2_Score)
                {
                    if (debug)
                        Debug.Log("[Enemy AI]: Set 2 was better! " + "Set1Score: " + set_1_Score + " Set2Score: " + set_2_Score);
                    player.StartCoroutine(DelayedForcedDiceRoll(dice_2, false, timeBetweenMovesAndRolls));
                }
                else
                {
                    if (debug)
                        Debug.Log("[Enemy AI]: Both sets have same score! " + "Set1Score: " + set_1_Score + " Set2Score: " + set_2_Score);
                    // Both Sets of Equal value, so just picking value closer to 12 (which is endpoint)
                    int set_1_Sum = 0;
                    int set_2_Sum = 0;
                    for (int i = 0; i < 2; i++)
					{
                        set_1_Sum += dice_1[i];
                        set_2_Sum += dice_2[i];
                    }
                    // Because the first test uses >=, equal sums go to set 1 and the second branch
                    // catches every remaining case. For example, 5 and 3 (sum 8) beats 6 and 1
                    // (sum 7), so set 1 is rolled.
                    if (set_1_Sum >= set_2_Sum)
                    {
                        if (debug)
                            Debug.Log("[Enemy AI]: Choosing set with higher die values... Chosen Set1! " + "Set1: " + set_1_Sum + " Set2: " + set_2_Sum);
                        player.StartCoroutine(DelayedForcedDiceRoll(dice_1, false, timeBetweenMovesAndRolls));
                    }
                    else if (set_1_Sum < set_2_Sum)
                    {
                        if (debug)
                            Debug.Log("[Enemy AI]: Choosing set with higher die values... Chosen Set2! " + "Set1: " + set_1_Sum + " Set2: " + set_2_Sum);
                        player.StartCoroutine(DelayedForcedDiceRoll(dice_2, false, timeBetweenMovesAndRolls));
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error occurred while rolling two sets, aborting operation and rolling normal. Error: " + ex);
				player.StartCoroutine(DelayedFunctionCall(RollDice, timeBetweenMovesAndRolls));
            }
        }

        /// <summary>
        /// Draws two different values by removing the first pick before drawing the second. For
        /// example, if index 2 gives 3, the second draw comes from {1, 2, 4, 5, 6}, so the pair can
        /// never be a double.
        /// </summary>
        private int[] GetDiceSetNotDouble()
        {
            List<int> diceValues = new List<int> { 1, 2, 3, 4, 5, 6 };
            int index = UnityEngine.Random.Range(0, diceValues.Count);
            int value_1 = diceValues[index];
            diceValues.RemoveAt(index);
            int index_2 = UnityEngine.Random.Range(0, diceValues.Count);
            int value_2 = diceValues[index_2];
            return new int[] { value_1, value_2 };
        }

        /// <summary>
        /// Picks one value from 1 to 6 and forces it on both dice with allowDoubles set, for
        /// example 4 and 4.
        /// </summary>
        private void RollGuaranteedDoubles()
        {
            int value = UnityEngine.Random.Range(1, 7);
            player.StartCoroutine(DelayedForcedDiceRoll(new int[] { value, value}, true, timeBetweenMovesAndRolls));
            if (debug)
                Debug.Log("[Enemy AI]: I've rolled a guaranteed double!");
        }

        /// <summary>
        /// Uses the notBearing single-reroll chance in every phase, and unlike CheckLuckChances it
        /// passes on equality with the threshold.
        /// </summary>
        private bool CheckSingleReroll()
        {
            if (UnityEngine.Random.value <= aiConfigTitleData.luckChances.notBearing_SingleReroll / 100f)
            {
                if (debug)
                    Debug.Log("[Enemy AI]: Yes! I've tried my luck with SingleReRoll and I GOT IT! Chance: " + aiConfigTitleData.luckChances.notBearing_SingleReroll + "%");
                return true;
            }
            if (debug)
                Debug.Log("[Enemy AI]: No... I've tried my luck with SingleReRoll and I failed. Chance: " + aiConfigTitleData.luckChances.notBearing_SingleReroll + "%");
            return false;
        }

        /// <summary>
        /// Loads the proposed values artificially so HasValidMoves can test them against the board.
        /// If they leave no legal move, a fresh random pair with doubles allowed replaces them, and
        /// that replacement is not tested again. Either way the final values are forced after the
        /// usual delay.
        /// </summary>
        private void SingleReroll(int[] values, bool allowDoubles)
        {
            player.RollArtificialDiceSet(values);

            if (!board.HasValidMoves(player.Color, player.RolledDice))
            {
                if (debug)
                    Debug.Log("[Enemy AI]: Using Single Reroll!");
                values = new int[] { UnityEngine.Random.Range(1, 7), UnityEngine.Random.Range(1, 7) };
                allowDoubles = true;
            }
            player.StartCoroutine(DelayedForcedDiceRoll(values, allowDoubles, timeBetweenMovesAndRolls));
        }

        /// <summary>
        /// Forced-value roll with the same chance of a single reroll that ExecuteRollActions gives
        /// random dice; without title data the values are forced unchanged.
        /// </summary>
        private void ForceDiceRoll(int[] forcedValues, bool allowDoubles)
        {
            if (aiConfigTitleData != null)
            {
                if (CheckSingleReroll())
                {
                    if (debug)
                        Debug.Log("[Enemy AI]: I'm going through a SingleReroll opportunity, when calling forced dice values.");
                    SingleReroll(forcedValues, allowDoubles);
                    return;
                }
            }
            player.StartCoroutine(DelayedForcedDiceRoll(forcedValues, allowDoubles, timeBetweenMovesAndRolls));
        }

        /// <summary>
        /// On the first turn, with the opening table enabled, the dice are turned into an id with
        /// the higher value first, so 3 and 5 both give "53". The moves of every table entry with
        /// that id are queued, and if ids repeat, all of them queue. MoveChecker is scheduled in
        /// every case, and it plays queued moves before searching.
        /// </summary>
        protected override void StartMovingCheckers()
        {
            if (turnManager.First && aiConfigTitleData != null && aiConfigTitleData.useOpeningMoveTable && openingMoveConfig != null)
            {
                string setID = string.Empty;
                if (player.RolledDice[0].Value < player.RolledDice[1].Value)
                {
                    setID = player.RolledDice[1].Value.ToString() + player.RolledDice[0].Value.ToString();
                }
                else
                {
                    setID = player.RolledDice[0].Value.ToString() + player.RolledDice[1].Value.ToString();
                }

                for (int i = 0; i < openingMoveConfig.openingMoveBehaviors.Length; i++)
                {
                    if (openingMoveConfig.openingMoveBehaviors[i].diceSetID == setID)
                    {
                        if (debug)
                            Debug.Log("[Enemy AI]: Will use Optimal Opening Move for - " + openingMoveConfig.openingMoveBehaviors[i].diceSetID);
                        GuidedMovement(openingMoveConfig.openingMoveBehaviors[i].movesToBeExecuted);
                    }
                }
            }

			if ( debug )
            {
				Debug.Log("[Enemy AI]: Ok, time to move my checkers. Let me just wait a bit so I don't seem too anxious.");
			}

            player.StartCoroutine(DelayedFunctionCall(MoveChecker, timeBetweenMovesAndRolls));
        }

        /// <summary>
        /// Appends in table order, which becomes the order MoveChecker plays them.
        /// </summary>
        private void GuidedMovement(PlannedMove[] plannedMoves)
        {
            for (int i = 0; i < plannedMoves.Length; i++)
            {
                plannedMovesToExecute.Add(plannedMoves[i]);
            }
        }

        /// <summary>
        /// Resolves homes and prisons through their own board lookups, because only ordinary point
        /// ids are sent to GetPoint.
        /// </summary>
        private BoardPosition GetBoardPosition(BoardPosition.PositionId position)
        {
            switch (position)
            {
                case BoardPosition.PositionId.BlackHome:
                    return board.GetHome(Player.PlayerColor.BLACK);
                case BoardPosition.PositionId.WhiteHome:
                    return board.GetHome(Player.PlayerColor.WHITE);
                case BoardPosition.PositionId.BlackPrison:
                    return board.GetPrison(Player.PlayerColor.BLACK);
                case BoardPosition.PositionId.WhitePrison:
                    return board.GetPrison(Player.PlayerColor.WHITE);
                default:
                    return board.GetPoint(position);
            }
        }

        /// <summary>
        /// Continues the turn after a move finishes. It stops the watchdog first so the same move
        /// is not continued twice, then either ends the turn or schedules the next MoveChecker.
        /// Together with MoveChecker this forms the per-move loop of a turn.
        /// </summary>
        public override void BoardUnlocked()
        {
            if (debug)
                Debug.Log("[Enemy AI]: Board Unlocked... ");
            // Temp Fix for the extra animating frames
            if (moveAfterTimeCoroutine != null)
                player.StopCoroutine(moveAfterTimeCoroutine);
            if ( debug )
            {
                Debug.Log("[Enemy AI]: Great, that movement is done. Do I have another movement to do?");
            }

            // The Count check short-circuits, so HasValidMoves is only asked when at least one die
            // is left. Either an empty hand or no legal use of the remaining dice ends the turn.
            if ( player.RolledDice.Count == 0 || board.HasValidMoves(player.Color, player.RolledDice) == false)
            {
                if ( debug )
                {
                    Debug.Log("[Enemy AI]: No, that was it. I better end my turn.");
                }
                // The done event fires before EndTurn hands the turn to turnManager.
                player.CallDoneEvent();
                EndTurn();
            }
            else
            {
                if ( debug )
                {
                    Debug.Log("[Enemy AI]: Yes! But as usual I'll wait a few seconds before moving.");
                }
                player.StartCoroutine(DelayedFunctionCall(MoveChecker, timeBetweenActions));
            }
        }

        public override void EndTurn()
        {
            if ( debug )
            {
                Debug.Log("[Enemy AI]: AI End Turn");
            }
            turnManager.NextTurn();
        }

        /// <summary>
        /// The answer is not given synchronously; it comes after timeToAnswerDoublingChallenge
        /// seconds.
        /// </summary>
        public override void ChallengedForDouble()
        {
            player.StartCoroutine(DelayedFunctionCall(AnswerDoublingChallenge, timeToAnswerDoublingChallenge));
        }
        
        /// <summary>
        /// Autoplay always accepts. Otherwise the double is accepted while the pip percentage
        /// difference is below 1.25 and rejected at or above it; for example, 1.1 accepts and 1.3
        /// rejects.
        /// </summary>
        private void AnswerDoublingChallenge()
        {
            Debug.Log(board.GetPipPercentageDiff());
            if (player.GetAutoplay())
            {
                player.CallAcceptChallengeEvent();
            }
            else
            {
                if (board.GetPipPercentageDiff() < 1.25f)
                {
                    if (debug)
                        Debug.Log("Opponent accepted double | Pip Percentage Diff: " + board.GetPipPercentageDiff());
                    player.CallAcceptChallengeEvent();
                }
                else
                {
                    if (debug)
                        Debug.Log("Opponent rejected double | Pip Percentage Diff: " + board.GetPipPercentageDiff());
                    player.CallRejectChallengeEvent();
                }
            }
        }

        /// <summary>
        /// Never offers when the cube is unavailable to this colour or autoplay is on. In the
        /// Normal phase it offers when Black has more checkers in its home than White, and 15 minus
        /// that count is above 7, meaning at most 7. For example, 5 against 3 offers, and 8 against
        /// 3 does not. In the NoMoreCaptures phase it offers when the pip percentage difference is
        /// 0.5 or less. Any other phase gives false.
        /// </summary>
        protected virtual bool ShouldMakeADoubleRequest()
        {
            if ( player.doublingCube.CheckIfDoubleAvailable(player.Color) == false || player.GetAutoplay() )
            {
                return false;
            }
            
            if (board.CurrentGameState() == Zalnorel.Backgammon.GameState.Normal)
            {

                int aiCheckerCount = board.GetHome(Player.PlayerColor.BLACK).OccupyingCheckersAmount;
                int playerCheckerCount = board.GetHome(Player.PlayerColor.WHITE).OccupyingCheckersAmount;

                // Indicates FIRST double request from AI
                if (aiCheckerCount > playerCheckerCount && 15 - aiCheckerCount > 7)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (board.CurrentGameState() == Zalnorel.Backgammon.GameState.NoMoreCaptures)
            {
                // Indicates SECOND double request from AI
                Debug.Log(board.GetPipPercentageDiff());
                if (board.GetPipPercentageDiff() <= 0.5f)
				{
					return true;
				}
				else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Plays exactly one move per call and then starts the watchdog; the next call comes from
        /// BoardUnlocked. A won game stops here without touching the dice. Queued opening moves are
        /// played as given, without the CanGo check that searched moves get.
        /// </summary>
        protected virtual void MoveChecker()
        {
            if( player.CheckVictory() )
            {
                if ( debug )
                {
                    Debug.Log("[Enemy AI]: I already won! No need to check movements.");
                }
                return;
            }
            
            if ( debug )
            {
                Debug.Log("[Enemy AI]: I wonder what my best move would be...");
            }
            if ( plannedMovesToExecute.Count > 0 )
            {
                if ( debug )
                {
                    Debug.Log("[Enemy AI]: Oh! I already have planned moves ready!");
                }
                // Clears any earlier selection, so the two InteractWithPoint calls act as
                // select-origin then drop-on-destination.
                BoardPosition.SetSelected(null, player.RolledDice);
                player.InteractWithPoint(board.GetPoint(plannedMovesToExecute[0].origin));
                player.InteractWithPoint(board.GetPoint(plannedMovesToExecute[0].destiny));
                if ( debug )
                {
                    Debug.Log("[Enemy AI]: Executing planned move...  Origin: " + plannedMovesToExecute[0].origin + " Destiny: " + plannedMovesToExecute[0].destiny);
                }
                // Dequeues only after both interactions, so the front entry is the one just
                // played.
                plannedMovesToExecute.RemoveAt(0);
                moveAfterTimeCoroutine = player.StartCoroutine(MoveAfterLongPause());
            }
            else
            {
                // Fallback chain: if the search yields nothing, the failure is reported and the
                // first generated move (or a cached one) is tried. Only when that is null too does
                // the turn end with EndTurnNoMoves.
                Move bestMove = GetBestMove();
                if (bestMove == null)
                {
                    Debug.LogError("Warning! Best Move is Null in EnemyBrain.cs first get in MoveChecker!");
                    BestMoveNullException();
                    // Get Any Move Failsafe
                    bestMove = GetAnyMove();
                    if (bestMove == null)
					{
                        Debug.LogError("Warning! GetAnyMove is null. There aren't any moves available!");
                        AnalyticsManager.Log_BestMoveError("GetAnyMove is null. There aren't any moves available! Game Report: " + GetGameStateReport());
                        player.EndTurnNoMoves();
                        return;
					}
                    else
					{
						Debug.LogError("Warning! Best Move was Null. However, there were moves available, so we just chose the first available.");
						AnalyticsManager.Log_BestMoveError("BestMove was null. However, there were moves available, so we just chose the first available. Game Report: " + GetGameStateReport());
					}
                }
                if(board == null)
                {
                    Debug.LogError("Warning! Board is Null in EnemyBrain.cs line 234!");
                }
                if(player == null)
                {
                    Debug.LogError("Warning! Player is Null in EnemyBrain.cs line 237!");
                }
                if (debug)
                {
                    Debug.Log("[Enemy AI]: Got it! My best move is from " + bestMove.Origin + " to " + bestMove.Destiny);
                }
                Die playedDie = null;
                // A cached move can come from a search made with other dice, so each candidate is
                // checked against the actual dice. When CanGo fails, the cache is cleared and a
                // fresh search runs, with the same fallback chain, until a move passes or none
                // remains.
                while (!board.CanGo(board.GetPoint(bestMove.Origin), board.GetPoint(bestMove.Destiny), player.RolledDice, out playedDie))
                {
                    Debug.LogWarning("[Enemy AI]: Ops, I think I have the rules all wrong, because I just thought of doing an impossible move! Let me try again...");
                    ClearMoves();
                    bestMove = GetBestMove();
                    if (bestMove == null)
                    {
                        Debug.LogError("Warning! Best Move is Null in EnemyBrain.cs second get in MoveChecker!");
                        BestMoveNullException();
                        // Get Any Move Failsafe
                        bestMove = GetAnyMove();
						if (bestMove == null)
						{
							Debug.LogError("Warning! GetAnyMove is null (2nd call). There aren't any moves available!");
							AnalyticsManager.Log_BestMoveError("GetAnyMove is null. There aren't any moves available! (2nd call) Game Report: " + GetGameStateReport());
							player.EndTurnNoMoves();
							return;
						}
						else
						{
							Debug.LogError("Warning! Best Move was Null. However, there were moves available, so we just chose the first available. (2nd call)");
							AnalyticsManager.Log_BestMoveError("BestMove was null. However, there were moves available, so we just chose the first available. (2nd call) Game Report: " + GetGameStateReport());
						}
					}
                    if (debug)
                    {
                        Debug.Log("[Enemy AI]: Got it! My best move is from " + bestMove.Origin + " to " + bestMove.Destiny);
                    }
                }
                // Same select-then-drop sequence as the planned-move branch, using the validated
                // move.
                BoardPosition.SetSelected(null, player.RolledDice);
                player.InteractWithPoint(board.GetPoint(bestMove.Origin));
                player.InteractWithPoint(board.GetPoint(bestMove.Destiny));
                if (debug)
                {
                    Debug.Log("[Enemy AI]: Going to execute the start coroutine! ");
                }
                // If BoardUnlocked does not arrive within patience seconds, this coroutine retries
                // on its own; its handle lets BoardUnlocked cancel it.
                moveAfterTimeCoroutine = player.StartCoroutine(MoveAfterLongPause());
            }
        }
        
        /// <summary>
        /// Sends the same board report to analytics twice, once as a general error and once through
        /// the best-move error channel.
        /// </summary>
        private void BestMoveNullException()
        {
            string gameStateReport = GetGameStateReport();
            AnalyticsManager.LogError("Null Ref BestMove", gameStateReport);
            AnalyticsManager.Log_BestMoveError(gameStateReport);
        }

        /// <summary>
        /// Reads entries 2 to 25 of GetBoardPositions as the 24 points and labels them 1 to 24
        /// through a separate counter, so the list must have at least 26 entries. After the points
        /// it adds prison and home counts, each rolled die, the enemy configuration name and the
        /// FTUE flag, one line each.
        /// </summary>
        public string GetGameStateReport()
        {
            StringBuilder stringBuilder = new StringBuilder();
            var boardPoints = board.GetBoardPositions();
            string report = "ERROR! " + "AI Best Move Null Exception Occurred (No moves available). Registering the game state: ";
            stringBuilder.AppendLine(report);
            int index = 0;
            for (int i = 2; i < 26; i++)
            {
                index += 1;
                string boardPoint = string.Empty;
                if (boardPoints[i].OccupyingCheckersAmount == 0)
                {
                    boardPoint = "Board Position " + index + " | Occupying Player: None" + " | Amount: 0";
                }
                else
                {
                    boardPoint = "Board Position " + index + " | Occupying Player: " + boardPoints[i].OccupyingPlayer.ToString() + " | Amount: " + boardPoints[i].OccupyingCheckersAmount.ToString();
                }
                stringBuilder.AppendLine(boardPoint);
            }
            string whitePrison = "White Prison  | Amount: " + board.GetPrison(Player.PlayerColor.WHITE).OccupyingCheckersAmount;
            stringBuilder.AppendLine(whitePrison);
            string blackPrison = "Black Prison  | Amount: " + board.GetPrison(Player.PlayerColor.BLACK).OccupyingCheckersAmount;
            stringBuilder.AppendLine(blackPrison);
            string whiteHome = "White Home  | Amount: " + board.GetHome(Player.PlayerColor.WHITE).OccupyingCheckersAmount;
            stringBuilder.AppendLine(whiteHome);
            string blackHome = "Black Home  | Amount: " + board.GetHome(Player.PlayerColor.BLACK).OccupyingCheckersAmount;
            stringBuilder.AppendLine(blackHome);
            for (int i = 0; i < player.RolledDice.Count; i++)
            {
                string dieLine = "Die " + (i + 1).ToString() + " Value: " + player.RolledDice[i].Value.ToString();
                stringBuilder.AppendLine(dieLine);
            }
            stringBuilder.AppendLine("Enemy Asset: " + player.GetBrainConfiguration().name);
            string ftue = string.Empty;
            if(LocalUserSettings.isRunningFTUE)
            {
                ftue = "Game State: Is Running FTUE!";
            }
            else
            {
                ftue = "Game State: Is NOT Running FTUE!";
            }
            stringBuilder.AppendLine(ftue);
            return stringBuilder.ToString();
		}

        /// <summary>
        /// Calls the passed function after the given delay.
        /// Mainly used to have pauses between game actions to make it seem more natural.
        /// </summary>
        /// <param name="function">The Function to be called after the delay</param>
        /// <returns></returns>
        private IEnumerator DelayedFunctionCall(System.Action function, float delay)
        {
            if ( debug )
            {
                Debug.Log("[Enemy AI]: I'll wait for " + delay + "s and them call " + function.GetDelegateName());
            }
            yield return new WaitForSeconds(delay);
            function();
        }

        /// <summary>
        /// Hands the chosen values and the doubles flag to player.RollDice after the delay, so the
        /// roll happens on a later frame than the decision.
        /// </summary>
        private IEnumerator DelayedForcedDiceRoll(int[] forcedValues, bool allowDoubles, float delay)
        {
            if (debug)
            {
                Debug.Log("[Enemy AI]: I'll wait for " + delay + "s and then force the dice roll!");
            }
            yield return new WaitForSeconds(delay);
            player.RollDice(forcedValues, allowDoubles);
        }

        /// <summary>
        /// Builds the cache key from the first 28 entries of amountArray, each followed by an
        /// underscore; for example, counts 2, 0, 5 start the key as "2_0_5_". Dice and colours are
        /// not part of the key, which is why the cache must be cleared when the dice change for the
        /// same board.
        /// </summary>
        private static string GetGameValue(Zalnorel.Backgammon.Persistence.GameData game)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < 28; i++)
            {
                builder.Append(game.board.amountArray[i] + "_");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Checks are ordered: pegging out first, then passed, then the pip race. The pegging test
        /// fails on any prisoner of that colour or any of its checkers in the scanned range, which
        /// is indices 0 to 17 for Black and 5 to 23 for White.
        /// </summary>
        private static GameState GetGameState(Zalnorel.Backgammon.Persistence.GameData gameData, Player.PlayerColor player)
        {
            bool pegout = true;
            if (player == Player.PlayerColor.BLACK)
            {
                if (gameData.board.ImprisionedBlackCheckers > 0)
                {
                    pegout = false;
                }
                if (pegout)
                {
                    for (int i = 0; i <= 17; i++)
                    {
                        if (gameData.board.colorArray[i] == player && gameData.board.amountArray[i] > 0)
                        {
                            pegout = false;
                        }
                    }
                }
                if (pegout)
                {
                    return GameState.PeggingOut;
                }
            }
            else
            {
                if (gameData.board.ImprisionedWhiteCheckers > 0)
                {
                    pegout = false;
                }
                for (int i = 5; i < 24; i++)
                {
                    if (gameData.board.colorArray[i] == player && gameData.board.amountArray[i] > 0)
                    {
                        pegout = false;
                    }
                }
                if (pegout)
                {
                    return GameState.PeggingOut;
                }
            }

            // Passed means no prisoner on either side and, scanning indices upward, no White
            // checker at any index after the first Black one. The loop stops as soon as pass turns
            // false.
            bool pass = true;
            bool otherPlayerCheckerFound = false;
            if (gameData.board.ImprisionedBlackCheckers > 0 || gameData.board.ImprisionedWhiteCheckers > 0)
            {
                pass = false;
            }
            for (int i = 0; pass && i < 24; i++)
            {
                if (gameData.board.colorArray[i] == Player.PlayerColor.BLACK && gameData.board.amountArray[i] > 0)
                {
                    otherPlayerCheckerFound = true;
                }
                if (gameData.board.colorArray[i] == Player.PlayerColor.WHITE && gameData.board.amountArray[i] > 0 && otherPlayerCheckerFound)
                {
                    pass = false;
                }
            }
            if (pass)
            {
                return GameState.Passed;
            }

            // A positive difference means the player has more pips left. For example, 150 against
            // 175 gives -25, which is Ahead; 160 against 170 gives -10, which is Even because its
            // size is under 20; and 190 against 165 gives 25, which is Behind.
            int pipDif = 0;
            if (player == Player.PlayerColor.BLACK)
            {
                pipDif = gameData.GetPipCount(player) - gameData.GetPipCount(Player.PlayerColor.WHITE);
            }
            else
            {
                pipDif = gameData.GetPipCount(player) - gameData.GetPipCount(Player.PlayerColor.BLACK);
            }

            if (Mathf.Abs(pipDif) < 20)
            {
                return GameState.Even;
            }
            else if (pipDif < 0)
            {
                return GameState.Ahead;
            }
            else
            {
                return GameState.Behind;
            }
        }

        /// <summary>
        /// Counts this player's single checkers that have an opposing checker up to 8 points away
        /// in the direction the opponent comes from: above the blot for White, since Black moves
        /// down, and below it for Black. The scan includes the blot's own point.
        /// </summary>
        private static int GetVulnerableBluntCount(Persistence.BoardData board, Player.PlayerColor player)
        {
            int count = 0;
            for (int i = 0; i < 24; i++)
            {
                if (board.colorArray[i] == player && board.amountArray[i] == 1)
                {
                    bool vulnerable = false;
                    if (player == Player.PlayerColor.WHITE)
                    {
                        // Scans from the blot's own index up to 8 points above it, clipped at 23;
                        // a White blot at 20 checks 20 to 23.
                        for (int j = i; j < i + 9 && j < 24; j++)
                        {
                            if (board.colorArray[j] == Player.PlayerColor.BLACK && board.amountArray[j] > 0)
                            {
                                vulnerable = true;
                            }
                        }
                    }
                    else
                    {
                        // Scans from the blot's index down to 8 points below it, clipped at 0; a
                        // Black blot at 3 checks 3 down to 0.
                        for (int j = i; j > i - 9 && j >= 0; j--)
                        {
                            if (board.colorArray[j] == Player.PlayerColor.WHITE && board.amountArray[j] > 0)
                            {
                                vulnerable = true;
                            }
                        }
                    }
                    if (vulnerable)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Uses the same exposure test as GetVulnerableBluntCount, but each exposed blot adds a
        /// weight by index instead of 1. White weights are 4, 5, 6 and 7 for indices 0–5, 6–11,
        /// 12–17 and 18–23, and Black's run in the reverse order. For example, exposed White blots
        /// at 4 and 19 give 4 + 7 = 11.
        /// </summary>
        private static int EvaluateVulnerableBlunts(Persistence.BoardData board, Player.PlayerColor player)
        {
            int value = 0;
            for (int i = 0; i < 24; i++)
            {
                if (board.colorArray[i] == player && board.amountArray[i] == 1)
                {
                    bool vulnerable = false;
                    if (player == Player.PlayerColor.WHITE)
                    {
                        for (int j = i; j < i + 9 && j < 24; j++)
                        {
                            if (board.colorArray[j] == Player.PlayerColor.BLACK && board.amountArray[j] > 0)
                            {
                                vulnerable = true;
                            }
                        }
                    }
                    else
                    {
                        for (int j = i; j > i - 9 && j >= 0; j--)
                        {
                            if (board.colorArray[j] == Player.PlayerColor.WHITE && board.amountArray[j] > 0)
                            {
                                vulnerable = true;
                            }
                        }
                    }
                    if (vulnerable)
                    {
                        if (player == Player.PlayerColor.WHITE)
                        {
                            if (i < 6)
                            {
                                value += 4;
                            }
                            else if (i < 12)
                            {
                                value += 5;
                            }
                            else if (i < 18)
                            {
                                value += 6;
                            }
                            else
                            {
                                value += 7;
                            }
                        }
                        else
                        {
                            if (i < 6)
                            {
                                value += 7;
                            }
                            else if (i < 12)
                            {
                                value += 6;
                            }
                            else if (i < 18)
                            {
                                value += 5;
                            }
                            else
                            {
                                value += 4;
                            }
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Fallback used when the best-move search returns null. A cached entry for the current key
        /// is returned first; otherwise the first generated move is returned without any scoring,
        /// or null when there is none.
        /// </summary>
        private Move GetAnyMove()
		{
            var gameData = new Zalnorel.Backgammon.Persistence.GameData(board, turnManager, player.RolledDice);
            string gameValue = GetGameValue(gameData);
            if (moveDictionary.ContainsKey(gameValue))
            {
                return moveDictionary[gameValue];
            }
            List<Move> availableMoves = Move.GetAvailableMoves(gameData, player.Color);
            if(availableMoves.Count > 0)
			{
                return availableMoves[0];
            }
            else
			{
                return null;
			}
        }

        /// <summary>
        /// Builds a snapshot from the live board and dice. A cache hit returns at once, skipping
        /// the phase and exposure updates, so the cached continuation of a sequence searched
        /// earlier in the turn is played without a new search. Otherwise it records the phase and
        /// exposure baselines, scores each legal first move through the recursive EvaluateMoves,
        /// keeps all moves tied for the top score, and picks one of them at random.
        /// </summary>
        private Move GetBestMove()
        {
            var gameData = new Zalnorel.Backgammon.Persistence.GameData(board, turnManager, player.RolledDice);
            string gameValue = GetGameValue(gameData);
            Move head = null;
            // EvaluateMoves stores the best reply for each position reached along a searched
            // sequence, so after the first move of a turn is played the board usually matches a
            // cached key and the second move comes from here.
            if (moveDictionary.ContainsKey(gameValue))
            {
                return moveDictionary[gameValue];
            }
            List<Move> availableMoves = Move.GetAvailableMoves(gameData, player.Color);
            List<Move> bestMoves = new List<Move>();
            int topScore = -10000;
            state = GetGameState(gameData, gameData.currentPlayerTurn);
            if (debug)
            {
                Debug.Log("[Enemy AI]: If I had to use one word to describe how I am in this game I would say I am " + state);
            }
            // The baseline has to be set before any scoring, because EvaluateHard subtracts it
            // from each sequence's own exposure figure.
            if (difficulty == Difficulty.Easy || difficulty == Difficulty.Medium)
            {
                vulnerableCount = GetVulnerableBluntCount(gameData.board, gameData.currentPlayerTurn);
            }
            else
            {
                vulnerableCount = EvaluateVulnerableBlunts(gameData.board, gameData.currentPlayerTurn);
            }
            if (debug)
            {
                Debug.Log("[Enemy AI]: I have " + vulnerableCount + " vulnerable checkers to be captured by my nemesis, the human.");
            }
            // A single legal move is scored, so Score is available to callers such as RollTwoSets,
            // but it is chosen whatever that score is.
            if (availableMoves.Count == 1)
            {
                if (debug)
				{
                    Debug.Log("[Enemy AI]: What? Just one move available! I hope this changes in the next turn, otherwise I may lose my job.");
                }
                availableMoves[0].Score = EvaluateMoves(new List<Move> { availableMoves[0] });
                bestMoves.Add(availableMoves[0]);
            }
            else if (availableMoves.Count > 0)
            {
                if (debug)
                {
                    Debug.Log("[Enemy AI]: I need to pick the best move from " + availableMoves.Count + "! What a day!");
                }
                for (int i = 0; i < availableMoves.Count; i++)
                {
                    List<Move> moveStack = new List<Move>();
                    head = availableMoves[i];
                    moveStack.Add(head);
                    int score = EvaluateMoves(moveStack);
                    // topScore starts at -10000, so only sequences scoring above that can be
                    // picked. Score is written only on moves that reach or tie the running top, so
                    // moves that lose keep whatever Score the recursion left on them.
                    if (score > topScore)
                    {
                        bestMoves.Clear();
                        bestMoves.Add(head);
                        topScore = score;
						head.Score = topScore;
					}
                    else if (score == topScore)
                    {
                        bestMoves.Add(head);
						head.Score = topScore;
					}
                }
            }
            currentBestMoves = bestMoves;
            if (bestMoves.Count > 0)
            {
                head = bestMoves[0];
                if (bestMoves.Count > 1)
                {
                    // Random.Range with int bounds excludes the upper bound, so every tied index
                    // from 0 to Count-1 can be picked.
                    head = bestMoves[UnityEngine.Random.Range(0, bestMoves.Count)];
                }
                return head;
            }
            else
            {
                if (debug)
                {
                    Debug.Log("[Enemy AI]: There is no way I can play this game. I think I'm sick :(");
                }
                return null;
            }
        }

        /// <summary>
        /// Must run whenever the dice for an unchanged board may differ from those used to fill the
        /// cache, as RollTwoSets, the CanGo retry and the watchdog do, because the key carries no
        /// dice.
        /// </summary>
        private void ClearMoves()
        {
            moveDictionary.Clear();
            if (debug)
            {
                Debug.Log("[Enemy AI]: Cleared moves... ");
            }
        }

        /// <summary>
        /// Evaluates a series of moves
        /// </summary>
        /// <param name="moveStack">The stack of recently executed moves</param>
        /// <returns>The game value</returns>
        private int EvaluateMoves(List<Move> moveStack)
        {
            Zalnorel.Backgammon.Persistence.GameData gameData = moveStack[moveStack.Count - 1].ResultingGameState;
            int gameValue = -10000;
            string gameDataValue = GetGameValue(gameData);
            Move head = null;
            // A cached position returns the Score stored on its best reply instead of searching
            // again, which prunes positions reached by different move orders.
            if (moveDictionary.ContainsKey(gameDataValue))
            {
                head = moveDictionary[gameDataValue];
                gameValue = head.Score;
            }
            else
            {
                List<Move> availableMoves = Move.GetAvailableMoves(gameData, player.Color);
                // The leaf case; each difficulty branch returns directly, so leaves never reach
                // the cache.
                if (availableMoves.Count == 0)
                {
                    if (difficulty == Difficulty.Easy)
                    {
                        return EvaluateEasy(moveStack);
                    }
                    else if (difficulty == Difficulty.Medium)
                    {
                        return EvaluateMedium(moveStack);
                    }
                    else if (difficulty == Difficulty.Hard)
                    {
                        return EvaluateHard(moveStack);
                    }
                }
                else
                {
                    for (int i = 0; i < availableMoves.Count; i++)
                    {
                        head = availableMoves[i];
                        // The stack is grown and then shrunk around each recursive call, so the
                        // caller gets its list back unchanged.
                        moveStack.Add(head);
                        int childGameValue = EvaluateMoves(moveStack);
                        head.Score = childGameValue;
                        // The cache is written only on a strict improvement, so among equal
                        // children the earliest one found stays cached. If every child scores
                        // -10000 or less, nothing is stored for this position.
                        if (childGameValue > gameValue)
                        {
                            gameValue = childGameValue;
                            moveDictionary[gameDataValue] = head;
                        }
                        moveStack.Remove(head);
                    }
                }
            }
            return gameValue;
        }


        /// <summary>
        /// Evaluates a game state based on a series of moves - Method depends on the difficulty of the game
        /// </summary>
        /// <param name="moveStack">The stack of recently executed moves</param>
        /// <returns>A value representing the outcome of the evaluation</returns>
		protected virtual int EvaluateEasy(List<Move> moveStack)
        {
            // Scores the whole sequence: a capture adds 2, a move that starts and ends inside the
            // mover's home quadrant adds 4, and any other move adds 10, then each blot left in the
            // final position costs 5. The mover's colour comes from the resulting state's
            // currentPlayerTurn. For example, Black capturing once and moving 12 to 8 scores 2 +
            // 10 = 12, and one remaining blot makes it 7.
            Zalnorel.Backgammon.Persistence.GameData endResult = moveStack[moveStack.Count - 1].ResultingGameState;
            int value = 0;
            for (int i = 0; i < moveStack.Count; i++)
            {
                //Calculate a single move
                Move m = moveStack[i];
                if (m.CaptureBlot)
                {
                    value += 2;
                }
                else if (endResult.currentPlayerTurn == Player.PlayerColor.WHITE)
                {
                    if ((int)m.Origin >= LastQuadrantStart && m.Origin != BoardPosition.PositionId.WhitePrison && (int)m.Destiny >= LastQuadrantStart)
                    {
                        value += 4;
                    }
                    else
                    {
                        value += 10;
                    }
                }
                else
                {
                    if ((int)m.Origin <= FirstQuadrantEnd && ((int)m.Destiny <= FirstQuadrantEnd || m.Destiny == BoardPosition.PositionId.BlackHome))
                    {
                        value += 4;
                    }
                    else
                    {
                        value += 10;
                    }
                }
            }
            value -= Utils.GetBluntCount(endResult.board, endResult.currentPlayerTurn) * 5;
            return value;
        }

        private int EvaluateMedium(List<Move> moveStack)
        {
            // Scoring branches on the state field, meaning the phase before the turn, not the
            // phase the sequence ends in. The order is pegging out, then passed, then captures,
            // then ordinary moves.
            Zalnorel.Backgammon.Persistence.GameData endResult = moveStack[moveStack.Count - 1].ResultingGameState;
            int value = 0;
            for (int i = 0; i < moveStack.Count; i++)
            {
                // Calculate a single move
                Move m = moveStack[i];
                if (state == GameState.PeggingOut)
                {
                    // Moves into the mover's home score 5 per point of distance from the end:
                    // White from index 20 gives 5 × (24 − 20) = 20, and Black from index 2 gives 5
                    // × 3 = 15. Any other move adds a flat 5.
                    if (m.Destiny == Persistence.BoardData.GetHomePosition(endResult.currentPlayerTurn))
                    {
                        if (endResult.currentPlayerTurn == Player.PlayerColor.WHITE)
                        {
                            value += 5 * (24 - (int)m.Origin);
                        }
                        else
                        {
                            value += 5 * ((int)m.Origin + 1);
                        }
                    }
                    else
                    {
                        value += 5;
                    }
                }
                else if (state == GameState.Passed)
                {
                    // With no contact, moves from further back score 10 and moves already near
                    // home score 5, which favours bringing stragglers in first.
                    if (endResult.currentPlayerTurn == Player.PlayerColor.WHITE)
                    {
                        if ((int)m.Origin <= ThirdQuadrantEnd || m.Origin == BoardPosition.PositionId.WhitePrison)
                        {
                            value += 10;
                        }
                        else
                        {
                            value += 5;
                        }
                    }
                    else
                    {
                        if ((int)m.Origin >= SecondQuadrantStart)
                        {
                            value += 10;
                        }
                        else
                        {
                            value += 5;
                        }
                    }
                }
                else if (m.CaptureBlot)
                {
                    // A capture landing in the mover's last quadrant while its end point is
                    // vulnerable costs 20; any other capture earns 15.
                    if (endResult.currentPlayerTurn == Player.PlayerColor.WHITE)
                    {
                        if ((int)m.Destiny >= LastQuadrantStart && endResult.IsEndPointVulnerable(Player.PlayerColor.WHITE))
                        {
                            // Search for Another Position
                            value -= 20;
                        }
                        else
                        {
                            // Improvise
                            value += 15;
                        }
                    }
                    else
                    {
                        if ((int)m.Destiny <= FirstQuadrantEnd && endResult.IsEndPointVulnerable(Player.PlayerColor.BLACK))
                        {
                            // Search for Another Position
                            value -= 20;
                        }
                        else
                        {
                            // Improvise
                            value += 15;
                        }
                    }
                }
                else if (endResult.currentPlayerTurn == Player.PlayerColor.WHITE)
                {
                    // An ordinary move inside the home quadrant adds 5 and any other ordinary move
                    // adds 7, so progress from outside is preferred.
                    if ((int)m.Origin >= LastQuadrantStart && m.Origin != BoardPosition.PositionId.WhitePrison && (int)m.Destiny >= LastQuadrantStart)
                    {
                        value += 5;
                    }
                    else
                    {
                        value += 7;
                    }
                }
                else
                {
                    if ((int)m.Origin <= FirstQuadrantEnd && ((int)m.Destiny <= FirstQuadrantEnd || m.Destiny == BoardPosition.PositionId.BlackHome))
                    {
                        value += 5;
                    }
                    else
                    {
                        value += 7;
                    }
                }
            }
            // The blot penalty of 5 per exposed blot applies only while there is contact; in
            // pegging out and passed positions blots cannot be hit.
            if (state != GameState.PeggingOut && state != GameState.Passed)
            {
                value -= GetVulnerableBluntCount(endResult.board, endResult.currentPlayerTurn) * 5;
            }
            return value;
        }

		private int EvaluateHard(List<Move> moveStack)
        {
            Zalnorel.Backgammon.Persistence.GameData gameData = moveStack[moveStack.Count - 1].ResultingGameState;
            int value = 0;
            // The phase change over the sequence earns a bonus: Behind to Ahead or Even gives 10,
            // entering PeggingOut gives 50, and Even to Ahead gives 5. The branches are exclusive,
            // so Behind to Ahead takes the first branch and never reaches the third.
            GameState newState = GetGameState(gameData, gameData.currentPlayerTurn);
            if (state == GameState.Behind && (newState == GameState.Ahead || newState == GameState.Even))
            {
                value += 10;
            }
            else if (state != GameState.PeggingOut && newState == GameState.PeggingOut)
            {
                value += 50;
            }
            else if ((state == GameState.Behind || state == GameState.Even) && newState == GameState.Ahead)
            {
                value += 5;
            }
            for (int i = 0; i < moveStack.Count; i++)
            {
                // Calculate a single move
                Move m = moveStack[i];
                if (state == GameState.PeggingOut)
                {
                    // Bearing off is worth 20 per point of distance, four times Medium's rate; for
                    // example, White from index 20 gives 20 × 4 = 80. Unlike Medium, other moves
                    // in this phase add nothing.
                    if (m.Destiny == Persistence.BoardData.GetHomePosition(gameData.currentPlayerTurn))
                    {
                        if (gameData.currentPlayerTurn == Player.PlayerColor.WHITE)
                        {
                            value += 20 * (24 - (int)m.Origin);
                        }
                        else
                        {
                            value += 20 * ((int)m.Origin + 1);
                        }
                    }
                }
                else if (state == GameState.Passed)
                {
                    if (gameData.currentPlayerTurn == Player.PlayerColor.WHITE)
                    {
                        if ((int)m.Origin <= ThirdQuadrantEnd || m.Origin == BoardPosition.PositionId.WhitePrison)
                        {
                            value += 10;
                        }
                        else
                        {
                            value += 5;
                        }
                    }
                    else
                    {
                        if ((int)m.Origin >= SecondQuadrantStart)
                        {
                            value += 10;
                        }
                        else
                        {
                            value += 5;
                        }
                    }
                }
                else if (state == GameState.Behind)
                {
                    // When behind, captures cost 10 if they land in the last quadrant with the end
                    // point vulnerable and earn 15 otherwise. Ordinary moves score 7 from the
                    // back, 5 inside home and 6 elsewhere.
                    if (m.CaptureBlot)
                    {
                        if (gameData.currentPlayerTurn == Player.PlayerColor.WHITE)
                        {
                            if ((int)m.Destiny >= LastQuadrantStart && gameData.IsEndPointVulnerable(Player.PlayerColor.WHITE))
                            {
                                // Search for Another Position
                                value -= 10;
                            }
                            else
                            {
                                //Improvise
                                value += 15;
                            }
                        }
                        else
                        {
                            if ((int)m.Destiny <= FirstQuadrantEnd && gameData.IsEndPointVulnerable(Player.PlayerColor.BLACK))
                            {
                                // Search for Another Position
                                value -= 10;
                            }
                            else
                            {
                                //Improvise
                                value += 15;
                            }
                        }
                    }
                    else if (gameData.currentPlayerTurn == Player.PlayerColor.WHITE)
                    {
                        if ((int)m.Origin >= LastQuadrantStart && m.Origin != BoardPosition.PositionId.WhitePrison && (int)m.Destiny >= LastQuadrantStart)
                        {
                            value += 5;
                        }
                        else if ((int)m.Origin <= FirstQuadrantEnd || m.Origin == BoardPosition.PositionId.WhitePrison)
                        {
                            value += 7;
                        }
                        else
                        {
                            value += 6;
                        }
                    }
                    else
                    {
                        if ((int)m.Origin <= FirstQuadrantEnd && ((int)m.Destiny <= FirstQuadrantEnd || m.Destiny == BoardPosition.PositionId.BlackHome))
                        {
                            value += 5;
                        }
                        else if ((int)m.Origin >= LastQuadrantStart)
                        {
                            value += 7;
                        }
                        else
                        {
                            value += 6;
                        }
                    }
                }
                else if (state == GameState.Ahead)
                {
                    // When ahead there is no capture bonus. Any move ending in the mover's last
                    // quadrant while the end point is vulnerable costs 10, and that test comes
                    // before the usual 5, 7 and 6 move weights.
                    if (gameData.currentPlayerTurn == Player.PlayerColor.WHITE)
                    {
                        if ((int)m.Destiny >= LastQuadrantStart && gameData.IsEndPointVulnerable(Player.PlayerColor.WHITE))
                        {
                            value -= 10;
                        }
                        else if ((int)m.Origin >= LastQuadrantStart && m.Origin != BoardPosition.PositionId.WhitePrison && (int)m.Destiny >= LastQuadrantStart)
                        {
                            value += 5;
                        }
                        else if ((int)m.Origin <= FirstQuadrantEnd || m.Origin == BoardPosition.PositionId.WhitePrison)
                        {
                            value += 7;
                        }
                        else
                        {
                            value += 6;
                        }
                    }
                    else
                    {
                        if ((int)m.Destiny <= FirstQuadrantEnd && gameData.IsEndPointVulnerable(Player.PlayerColor.BLACK))
                        {
                            value -= 10;
                        }
                        else
                        {
                            if ((int)m.Origin <= FirstQuadrantEnd && ((int)m.Destiny <= FirstQuadrantEnd || m.Destiny == BoardPosition.PositionId.BlackHome))
                            {
                                value += 5;
                            }
                            else if ((int)m.Origin >= LastQuadrantStart)
                            {
                                value += 7;
                            }
                            else
                            {
                                value += 6;
                            }
                        }
                    }
                }
                else
                {
                    // Even positions use the same capture and move weights as the Behind branch.
                    if (m.CaptureBlot)
                    {
                        if (gameData.currentPlayerTurn == Player.PlayerColor.WHITE)
                        {
                            if ((int)m.Destiny >= LastQuadrantStart && gameData.IsEndPointVulnerable(Player.PlayerColor.WHITE))
                            {
                                value -= 10;
                            }
                            else
                            {
                                value += 15;
                            }
                        }
                        else
                        {
                            if ((int)m.Destiny <= FirstQuadrantEnd && gameData.IsEndPointVulnerable(Player.PlayerColor.BLACK))
                            {
                                value -= 10;
                            }
                            else
                            {
                                value += 15;
                            }
                        }
                    }
                    else if (gameData.currentPlayerTurn == Player.PlayerColor.WHITE)
                    {
                        if ((int)m.Origin >= LastQuadrantStart && m.Origin != BoardPosition.PositionId.WhitePrison && (int)m.Destiny >= LastQuadrantStart)
                        {
                            value += 5;
                        }
                        else if ((int)m.Origin <= FirstQuadrantEnd || m.Origin == BoardPosition.PositionId.WhitePrison)
                        {
                            value += 7;
                        }
                        else
                        {
                            value += 6;
                        }
                    }
                    else
                    {
                        if ((int)m.Origin <= FirstQuadrantEnd && ((int)m.Destiny <= FirstQuadrantEnd || m.Destiny == BoardPosition.PositionId.BlackHome))
                        {
                            value += 5;
                        }
                        else if ((int)m.Origin >= LastQuadrantStart)
                        {
                            value += 7;
                        }
                        else
                        {
                            value += 6;
                        }
                    }
                }
            }
            // In Ahead and Even positions, the score drops by the rise in weighted exposure over
            // the turn-start baseline; for example, a baseline of 9 and a new figure of 15 cost 6.
            // A fall in exposure raises the score. The local variable hides the field here.
            if (state == GameState.Ahead || state == GameState.Even)
            {
                int vulnerableCount = EvaluateVulnerableBlunts(gameData.board, gameData.currentPlayerTurn);
                value -= (vulnerableCount - this.vulnerableCount);
            }
            // Each vulnerable end point costs 100 while pegging out and 50 otherwise, so this
            // penalty can outweigh most per-move weights.
            if (state == GameState.PeggingOut)
            {
                value -= gameData.GetVulnerableEndPoints(gameData.currentPlayerTurn) * 100;
            }
            else
            {
                value -= gameData.GetVulnerableEndPoints(gameData.currentPlayerTurn) * 50;
            }
            if (state != GameState.Passed && state != GameState.PeggingOut)
            {
                Player.PlayerColor opponent = Player.PlayerColor.BLACK;
                if (gameData.currentPlayerTurn == Player.PlayerColor.BLACK)
                {
                    opponent = Player.PlayerColor.WHITE;
                }
                // Each blocked point in the mover's end zone adds 5 whenever there is contact.
                int layerScore = gameData.GetBlockedEndZoneCount(gameData.currentPlayerTurn);
                value += 5 * layerScore;

                // The condition reduces to Behind, or Even with at least 3 blocked points. In
                // those cases each opponent checker in prison adds 10.
                if (state == GameState.Behind || ((state == GameState.Behind || state == GameState.Even) && layerScore >= 3))
                {
                    if (opponent == Player.PlayerColor.WHITE)
                    {
                        value += 10 * gameData.board.ImprisionedWhiteCheckers;
                    }
                    else
                    {
                        value += 10 * gameData.board.ImprisionedBlackCheckers;
                    }
                }

                int opponentBlockedZone = gameData.GetBlockedEndZoneCount(opponent);
                // When the opponent has at least 3 blocked points, each blot of the mover costs 5,
                // since hits are then costly to recover from.
                if (opponentBlockedZone >= 3)
                {
                    value -= 5 * (Utils.GetBluntCount(gameData.board, gameData.currentPlayerTurn));
                }
            }
            return value;
        }

        /// <summary>
        /// Watchdog started after each move. If nothing stops it within patience seconds, it clears
        /// the search cache and runs BoardUnlocked itself, which ends the turn or schedules another
        /// MoveChecker from a fresh search.
        /// </summary>
        private IEnumerator MoveAfterLongPause()
        {
            //If get stuck, just try going again
            yield return new WaitForSeconds(patience);
            Debug.LogWarning("[Enemy AI]: Sorry, did I sleep for a while? Let me try to move again");
            ClearMoves();
            BoardUnlocked();
        }
    }
}
