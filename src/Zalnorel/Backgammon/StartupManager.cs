/*
 * Starts the game scene by playing the tray's opening animation and, once
 * OnOpeningAnimationFinished is called, starting the board from either the loaded saved game or a
 * new GameData. A resumed game restores the saved AI, dice, doubling cube and current player after
 * a delay. A new game asks for initiative and sets up both players' pip counts, while the tutorial
 * hands off to OnTutorialStartup. The app state is set to GameInProgress in every branch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zalnorel.Backgammon.Persistence;
using Zalnorel.Backgammon.Tutorial;

namespace Zalnorel.Backgammon
{
    //Second scene entry point
    public class StartupManager : MonoBehaviour
    {
        public Tray tray;
        public Initiative initiative;
        public Board board;
        public Dice dice;
        public Player whitePlayer;
        public Player blackPlayer;
        public Turn turnManager;

        public EnemyAIPicker enemyPicker;

        public DoublingCube doublingCube;

        public UnityEvent OnTutorialStartup;

        void Start()
        {
            tray.GetComponent<Animation>().Play();
        }

        public void OnOpeningAnimationFinished()
        {
            GameData game = LoadData();

            board.StartGame(game);

            if (AppController.IsResuming())
            {
                try
                {
                    // StartCoroutine runs the body only up to its first wait, so errors after the
                    // delay are caught by SetupSavedGame's own handler and not here.
                    StartCoroutine(SetupSavedGame(game));
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Error Initializing Game (1) - " + e);
                }
            }
            else if (!TutorialManager.activateTutorial)
            {
                try
                {
                    initiative.AskForInitiative();
                    whitePlayer.Initialize();
                    blackPlayer.Initialize();
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Error Initializing Game (2) - " + e);
                }
            }
            else
            {
                OnTutorialStartup.Invoke();
            }

            // Runs even after an error has been logged above, so the state changes whatever
            // happened.
            AppController.ChangeCurrentState(AppController.ApplicationState.GameInProgress);
        }

        IEnumerator SetupSavedGame(GameData game)
        {
            yield return new WaitForSeconds(2.0f);
            try
            {
                enemyPicker.ResumeSavedGameAI(game.lastAI);

                // && binds tighter than ||, so saved rolls are added when either the dice or the
                // used dice hold at least one value.
                if (game.dice != null && game.dice.Length > 0 || game.usedDice != null && game.usedDice.Length > 0)
                {
                    dice.AddSavedRolls(game.dice, game.usedDice);
                }

                // Runs after ResumeSavedGameAI so black takes the AI configuration stored for its
                // color.
                blackPlayer.ReloadAI();

                whitePlayer.Initialize();
                blackPlayer.Initialize();

                doublingCube.SetDoubleCube(game.lastPlayerBet, game.doubleDice);

                // First is false, so the resumed turn does not use the opening-turn dice path in
                // Player.EnableInteraction.
                turnManager.SetSavedGamePlayerTurn(game.currentPlayerTurn, false);
            }
            catch(System.Exception e)
            {
                Debug.LogError("Error Initializing Game (3) - " + e);
            }
        }

        GameData LoadData()
        {
            if (AppController.IsResuming())
            {
                return AppController.loadedGameData;
            }
            else
            {
                return new GameData();
            }
        }
    }
}
