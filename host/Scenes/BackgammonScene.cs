/*
 * Builds the whole backgammon match scene in code, by creating GameObjects under one root, adding
 * components by type name and filling their fields and event links through the SceneKit helpers
 * (Obj, Add, Set, Wire, On, Call, Get, Clip). Build runs in a fixed order: board geometry, dice,
 * turn and players, input, cube, screens, autoplay, scoring, player events, tray and startup, cube
 * details, power-ups, the goal popup and the tutorial. Later steps read fields that earlier steps
 * set, such as the dice screen's power-up slots, the do/undo screen's buttons and each die's
 * duplicate and faces. The root stays inactive until every link is made, and the finished objects
 * are published through Last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Backgammon.Host.SceneKit;

namespace Backgammon.Host.Scenes
{
    /// <summary>
    /// The "Backgammon" scene: the board with its 24 points, both bars and homes, dice, both
    /// players with their brains, turn and initiative, the doubling cube, the tray's opening
    /// animation, input, the in-match screens, match scoring and autoplay, wired as their code
    /// implies. The tutorial's part is added by TutorialPart.
    /// </summary>
    public static class BackgammonScene
    {
        /// <summary>Seconds of each die clip; the face shows half a second into the roll.</summary>
        public const float DieClipLength = 0.8f;

        /// <summary>The objects of a built scene, for the host's commands and for tests.</summary>
        public class Parts
        {
            /// <summary>
            /// Every object that Build creates hangs under this root, which stays inactive until
            /// the end of Build.
            /// </summary>
            public GameObject Root;
            /// <summary>
            /// These are held as plain Component because each is added by type name.
            /// TutorialManager is read back only after TutorialPart.Build has been given these
            /// Parts.
            /// </summary>
            public Component Board, WhitePlayer, BlackPlayer, Dice, Turn, DoublingCube, StartupManager, InputHandler, ScreenManager, TutorialManager;
            public Camera Camera;
        }

        /// <summary>
        /// Set only on the last line but one of Build, so a Build that throws partway leaves the
        /// earlier value in place.
        /// </summary>
        public static Parts Last { get; private set; }

        /// <summary>
        /// Each call makes a fresh hierarchy and replaces Last; the order of the steps below
        /// matters wherever a later step reads back a field or a child that an earlier one made.
        /// </summary>
        public static void Build()
        {
            var p = new Parts();
            var root = p.Root = Obj("Backgammon");
            // Children made under an inactive root are inactive in the hierarchy, so Unity holds
            // back their Awake and OnEnable until the root is activated at the end, after every
            // field and event has been filled in.
            root.SetActive(false);

            // Camera looking at the board; screen x,y map onto the world x,y of the colliders.
            p.Camera = Common.MainCamera(root.transform);

            // The UI buttons built below only receive clicks when an event system is present.
            Common.EventSystem(root.transform);

            // ---- Board ----
            var boardGo = Obj("Board", root.transform);
            // Board has to be added here, before Position below, because Position looks up this
            // component on the board object.
            var board = p.Board = Add(boardGo, "Board");
            var points = new Dictionary<int, Component>();
            // Points are numbered 1 to 24, as backgammon counts them, and PointPosition places
            // each one.
            for (int i = 1; i <= 24; i++)
            {
                var pos = PointPosition(i);
                var pointGo = Obj("Point" + i, boardGo.transform, pos);
                // Points 13 to 24 lie on the far side (positive y and z), so they are turned 180
                // degrees about y to face the other way; the far-side prison and home get the same
                // turn below.
                if (i > 12)
                {
                    pointGo.transform.localRotation = Quaternion.Euler(0, 180, 0);
                }
                var highlight = Obj("Highlight", pointGo.transform);
                var point = Add(pointGo, "Point");
                // Each point's id is its object name, for example "Point7".
                Set(point, "id", "Point" + i);
                Set(point, "highlight", highlight);
                // The box is what the input raycast hits: 1 unit wide, which matches the 1.1
                // spacing between points, and deep enough to cover a whole row of checkers.
                Collider(pointGo, new Vector3(1f, 5.5f, 6f));
                points[i] = point;
            }

            // The prisons sit at x = 0, on the bar between the two halves, with white's on the
            // near side and black's on the far side; the homes sit at x = 8, beyond the outermost
            // points at x = 6.7.
            var whitePrison = Position(boardGo, "WhitePrison", "Prison", new Vector3(0, -1.5f, -1.5f), new Vector3(1f, 2.5f, 3f));
            var blackPrison = Position(boardGo, "BlackPrison", "Prison", new Vector3(0, 1.5f, 1.5f), new Vector3(1f, 2.5f, 3f));
            var whiteHome = Position(boardGo, "WhiteHome", "Home", new Vector3(8f, 3.5f, 3.5f), new Vector3(1.2f, 5.5f, 6f));
            var blackHome = Position(boardGo, "BlackHome", "Home", new Vector3(8f, -3.5f, -3.5f), new Vector3(1.2f, 5.5f, 6f));
            // Only the objects on the positive-y side, black's prison and white's home, are
            // turned, matching points 13 to 24.
            blackPrison.transform.localRotation = Quaternion.Euler(0, 180, 0);
            whiteHome.transform.localRotation = Quaternion.Euler(0, 180, 0);
            // The sides are given by name as "WHITE" and "BLACK", the same strings compared
            // against the cube's lastPlayerBet further down.
            Set(whitePrison, "player", "WHITE");
            Set(blackPrison, "player", "BLACK");
            Set(whiteHome, "player", "WHITE");
            Set(blackHome, "player", "BLACK");
            // Each home gets 15 slots, one for each of a side's checkers, stacked 0.2 apart along
            // z.
            foreach (var home in new[] { whiteHome, blackHome })
            {
                var slots = new List<GameObject>();
                for (int i = 0; i < 15; i++)
                {
                    var slot = Obj("Stored" + (i + 1), home.transform, new Vector3(0, 0, i * 0.2f));
                    // The slots start hidden, so an empty home shows nothing.
                    slot.SetActive(false);
                    slots.Add(slot);
                }
                Set(home, "storedCheckers", slots.ToArray());
                Set(home, "highlight", Obj("Highlight", home.transform));
            }

            // Resources.Load returns null when no asset is found at that path, so if the prefab is
            // missing, the GetComponent call on the next line throws.
            var checkerPrefab = Resources.Load<GameObject>("Prefabs/Checker");
            Set(board, "checkerPrefab", checkerPrefab.GetComponent(FindType("Zalnorel.Backgammon.Checker")));
            Set(board, "whitePrison", whitePrison);
            Set(board, "blackPrison", blackPrison);
            Set(board, "whiteHome", whiteHome);
            Set(board, "blackHome", blackHome);

            // ---- Dice ----
            var diceGo = Obj("Dice", root.transform);
            // Die builds each die together with an inactive duplicate that has the given duplicate
            // name.
            var dice = p.Dice = Add(diceGo, "Dice");
            var dieA = Die(diceGo, "DieA", "DieA Duplicate");
            var dieB = Die(diceGo, "DieB", "DieB Duplicate");
            // Dice and InitiativeDice share the same two die components: the same objects serve
            // both the opening roll and the turn rolls.
            Set(dice, "dice", new[] { dieA, dieB });
            var initiativeDice = Add(diceGo, "InitiativeDice");
            Set(initiativeDice, "dice", new[] { dieA, dieB });
            // Each die's landing is reported to both dice managers, so each of them sees every
            // roll.
            foreach (var die in new[] { dieA, dieB })
            {
                Wire(die, "OnDieRolled", dice, "OnDieRollAnimationEnd");
                Wire(die, "OnDieRolled", initiativeDice, "OnDieRollAnimationEnd");
            }
            // Two equal dice show their duplicates; each main die then reports once more.
            UnityEngine.Events.UnityAction doubleDice = () => { Call(dieA, "DoubleDie"); Call(dieB, "DoubleDie"); };
            // The same action serves both colours, so doubles show the duplicated dice whoever
            // rolled them.
            On(dice, "onDoubleValuesWhite", doubleDice);
            On(dice, "onDoubleValuesBlack", doubleDice);

            // ---- Turn and initiative ----
            var turnGo = Obj("TurnManager", root.transform);
            var turn = p.Turn = Add(turnGo, "Turn");
            // Seconds given to intervalBeforeTurnChange, set in the same units as the 1-second
            // delays elsewhere in this method.
            Set(turn, "intervalBeforeTurnChange", 1.0f);
            // DieVisuals reads each die's duplicate and faces, so it has to follow the two Die
            // calls above.
            DieVisuals(new[] { dieA, dieB }, turn);

            // ---- Players ----
            var whiteGo = Obj("WhitePlayer", root.transform);
            var blackGo = Obj("BlackPlayer", root.transform);
            var white = p.WhitePlayer = Add(whiteGo, "Player");
            var black = p.BlackPlayer = Add(blackGo, "Player");
            // Black at index 0 rolls its initiative die first; white at index 1 (Player.DiceRolled
            // reads index 1 as the side whose opening turn plays the initiative dice).
            Set(turn, "players", new[] { black, white });
            var initiative = Add(turnGo, "Initiative");
            // The initiative result waits this many seconds.
            Set(initiative, "resultDelay", 1.0f);
            Set(dice, "turnManager", turn);
            // The initiative dice report their result to Initiative, which is added to the turn
            // manager's object.
            Wire(initiativeDice, "onRolled", initiative, "DieRolled");

            var inputGo = Obj("InputHandler", root.transform);
            var input = p.InputHandler = Add(inputGo, "InputHandler");
            // The camera is the one that looks at the board, so screen clicks cast onto the point,
            // prison and home colliders.
            Set(input, "gameCamera", p.Camera);
            // Casting -1 to LayerMask sets every bit, so the raycast considers colliders on all
            // layers.
            Set(input, "layerMask", (LayerMask)(-1));
            ((Behaviour)input).enabled = false;
            // Clicks and releases go to the white player alone; black plays through its brain.
            Wire(input, "onClickSomething", white, "InteractWithPoint");
            Wire(input, "onReleaseSomething", white, "ReleaseOnPoint");

            // The cube sits at x = -8, on the other end of the board from the homes at x = 8.
            var cubeGo = Obj("DoublingCube", root.transform, new Vector3(-8f, 0, 0));
            var cube = p.DoublingCube = Add(cubeGo, "DoublingCube");

            // Loaded once and shared: white plays with it, and autoplay gets it back below as
            // humanBrain.
            var humanBrain = Resources.Load<ScriptableObject>("Data/AI/HumanBrain");
            // Both players get the same turn, board, dice, initiative dice and cube; only colour,
            // brain and input differ.
            foreach (var (player, color, go) in new[] { (white, "WHITE", whiteGo), (black, "BLACK", blackGo) })
            {
                Set(player, "color", color);
                Set(player, "turnManager", turn);
                Set(player, "board", board);
                Set(player, "dice", dice);
                Set(player, "initiativeDice", initiativeDice);
                Set(player, "doublingCube", cube);
            }
            Set(white, "brainConfiguration", humanBrain);
            Set(white, "inputHandler", input);
            // Black plays with the easy enemy brain, and only white is given the input handler.
            Set(black, "brainConfiguration", Resources.Load<ScriptableObject>("Data/AI/EnemyBrainEasy"));
            // The tracker sits on black's object and is told of each win and loss at the end of
            // the match.
            var victoryTracker = Add(blackGo, "VictoryTracker");

            Set(board, "whitePlayer", white);
            Set(board, "blackPlayer", black);
            // Each prison is linked to the player of its own colour.
            Set(whitePrison, "playerObj", white);
            Set(blackPrison, "playerObj", black);

            // The picker is handed to StartupManager below as enemyPicker.
            var picker = Common.EnemyAIPicker(root.transform);

            // ---- Screens ----
            // The turn and no-moves banners close themselves through the first ScreenManager in the
            // scene, so they get their own canvas, made first, apart from the dialogs below.
            var banners = Obj("Banners", root.transform);
            // A ScreenManager of its own for the banners.
            var bannerScreens = Add(banners, "ScreenManager");
            Common.Canvas(banners);
            var turnScreen = Common.Screen(banners, "Panel Turn", "TurnScreen");
            Set(turnScreen, "turnText", Common.Text(turnScreen.gameObject, "Text", "Your turn"));
            var noMoves = Common.Screen(banners, "Panel NoMoves", "NoMovesScreen");
            // The no-moves banner is shown when either player runs out of moves, wired further
            // down.
            Common.Text(noMoves.gameObject, "Text", "No moves possible");

            var canvas = Obj("Canvas", root.transform);
            // The main ScreenManager: every Show and Hide below, except the two banners, goes
            // through it.
            var screens = p.ScreenManager = Add(canvas, "ScreenManager");
            Common.Canvas(canvas);
            // The dice manager is given this main screen manager, not the banners' one.
            Set(dice, "screenManager", screens);

            // Shown when white raises OnRollInitiative.
            var initiativeScreen = Common.Screen(canvas, "Panel Initiative", "AnimatorScreen");
            Common.Text(initiativeScreen.gameObject, "Text", "Roll a die: the higher die goes first");
            // The panel is hidden before white's initiative roll, so it cannot be pressed twice
            // while the die is rolling.
            Common.Button(initiativeScreen.gameObject, "ButtonRollInitiative", "Roll", () =>
            {
                Call(screens, "Hide", "Panel Initiative");
                Call(white, "RollInitiativeDie");
            });

            var diceScreen = Common.Screen(canvas, "Panel Dice", "DiceScreen");
            // Empty slots here; PowerUps reads them back and builds the wild dice and double six
            // buttons inside them.
            Set(diceScreen, "powerUpA", Obj("PowerUpA", diceScreen.transform));
            Set(diceScreen, "powerUpB", Obj("PowerUpB", diceScreen.transform));
            Set(diceScreen, "doubleObject", Obj("Double", diceScreen.transform));
            // Rolling also hides the autoplay offer, which can be showing on the same turn.
            Common.Button(diceScreen.gameObject, "ButtonRoll", "Roll", () =>
            {
                Call(screens, "Hide", "Panel Dice");
                Call(screens, "Hide", "Panel Autoplay");
                Call(white, "RollDice");
            });
            // The button object is handed to the cube further down, as its doubleButton.
            var doubleButton = Common.Button(diceScreen.gameObject, "ButtonDouble", "Double", () =>
            {
                Call(screens, "Hide", "Panel Dice");
                Call(screens, "Hide", "Panel Autoplay");
                // The waiting panel stays up until the cube's accepted or rejected delay is over,
                // and both handlers below hide it.
                Call(screens, "Show", "Panel DoubleWaiting");
                Call(cube, "PlayerRequestDoubleCube");
            });

            var doUndo = Common.Screen(canvas, "Panel DoUndo", "DoUndoScreen");
            // Undo keeps the panel open; only Done closes it and ends white's turn.
            var undoButton = Common.Button(doUndo.gameObject, "ButtonUndo", "Undo", () => Call(white, "Undo"));
            var doneButton = Common.Button(doUndo.gameObject, "ButtonDone", "Done", () =>
            {
                Call(screens, "Hide", "Panel DoUndo");
                Call(white, "EndTurn");
            });
            // The undo and reroll objects are stored on the screen, and PowerUps reads both back
            // through these fields.
            Set(doUndo, "undoButton", undoButton.gameObject);
            // A bare object here; PowerUpButton gives it its image, button and count later.
            Set(doUndo, "reRollButton", Obj("ButtonReRoll", doUndo.transform));

            var doubleDiceScreen = Common.Screen(canvas, "Panel DoubleDice", "AnimatorScreen");
            Common.Text(doubleDiceScreen.gameObject, "Text", "Doubles!");
            // The doubles banner closes once the duplicated dice have landed.
            Wire(dice, "onRolled", screens, "Hide", "Panel DoubleDice");

            // Shown when white raises OnChallengedForDouble, that is, when black offers the
            // double.
            var offer = Common.Screen(canvas, "Panel DoubleOffer", "AnimatorScreen");
            Common.Text(offer.gameObject, "Text", "Your opponent offers to double the stakes");
            Common.Button(offer.gameObject, "ButtonAccept", "Accept", () =>
            {
                Call(screens, "Hide", "Panel DoubleOffer");
                // The answer goes through white's events, and each player's OnAcceptedDouble and
                // OnRejectedDouble are wired back to the cube below.
                Call(white, "CallAcceptChallengeEvent");
            });
            Common.Button(offer.gameObject, "ButtonDecline", "Decline", () =>
            {
                Call(screens, "Hide", "Panel DoubleOffer");
                Call(white, "CallRejectChallengeEvent");
            });

            var waiting = Common.Screen(canvas, "Panel DoubleWaiting", "AnimatorScreen");
            Common.Text(waiting.gameObject, "Text", "Waiting for the answer to your double");

            var autoplayGo = Obj("AutoplayManager", root.transform);
            var autoplay = Add(autoplayGo, "AutoplayManager");
            Set(autoplay, "board", board);
            Set(autoplay, "whitePlayer", white);
            // The same human brain white starts with, next to the brain that autoplay plays with.
            Set(autoplay, "humanBrain", humanBrain);
            Set(autoplay, "targetBrain", Resources.Load<ScriptableObject>("Data/AI/AutoplayBrain"));
            var autoplayScreen = Common.Screen(canvas, "Panel Autoplay", "AnimatorScreen");
            Common.Text(autoplayScreen.gameObject, "Text", "All your checkers are home: let the game play them?");
            // Accepting hides the offer and the dice screen before autoplay starts, so no manual
            // roll is left on screen.
            Common.Button(autoplayScreen.gameObject, "ButtonAutoplay", "Autoplay", () =>
            {
                Call(screens, "Hide", "Panel Autoplay");
                Call(screens, "Hide", "Panel Dice");
                Call(autoplay, "ActivateAutoplay");
            });
            Common.Button(autoplayScreen.gameObject, "ButtonAutoplayNo", "No", () => Call(screens, "Hide", "Panel Autoplay"));
            // CheckAutoplayAvailable, run at the start of each of white's turns, is what can raise
            // this event.
            Wire(autoplay, "OnAutoplayAvailable", screens, "Show", "Panel Autoplay");
            // AutoplayStop finds the Autoplay button by path under the canvas, so it has to come
            // after that button is made.
            AutoplayStop(canvas, screens, autoplay, white);

            var gameOver = Common.Screen(canvas, "Panel GameOver", "QuitScreen");
            var gameOverText = Common.Text(gameOver.gameObject, "Text", "Game over");
            // The Continue button is built with no action of its own here; the screen is given it
            // as yesButton.
            Set(gameOver, "yesButton", Common.Button(gameOver.gameObject, "ButtonContinue", "Continue", null));

            // ---- Scoring ----
            var matchGo = Obj("MatchExperience", root.transform);
            // MatchExperience gets the board, both players and the cube; the victory handlers
            // below call WinMatch or LostMatch on it.
            var match = Add(matchGo, "MatchExperience");
            Set(match, "board", board);
            Set(match, "whitePlayer", white);
            Set(match, "blackPlayer", black);
            Set(match, "doublingCube", cube);
            // The loader gets black as its AiPlayer, along with the board, the turn controller and
            // the cube.
            var loader = Add(matchGo, "GameLoader");
            Set(loader, "board", board);
            Set(loader, "turnController", turn);
            Set(loader, "AiPlayer", black);
            Set(loader, "doublingCube", cube);

            // ---- Player events ----
            foreach (var player in new[] { white, black })
            {
                // Each player's own turn start enables its interaction, so only the side whose
                // turn it is can act.
                Wire(player, "OnStartTurn", player, "EnableInteraction");
                Wire(board, "OnLocked", player, "BoardLocked");
                // Both players hear every roll of the turn dice.
                Wire(dice, "onRolled", player, "DiceRolled");
                Wire(cube, "OnChallenge", player, "ChallengedForDouble");
                Wire(cube, "OnAcceptedDelayOver", player, "DoubleAcceptedByOponent");
                // A player's answer to a double goes back to the cube as BetAccepted or
                // BetRejected.
                Wire(player, "OnAcceptedDouble", cube, "BetAccepted");
                Wire(player, "OnRejectedDouble", cube, "BetRejected");
            }
            Wire(white, "OnRollInitiative", screens, "Show", "Panel Initiative");
            On(white, "OnStartTurn", () =>
            {
                // Each of white's turns checks again whether autoplay can be offered.
                Call(autoplay, "CheckAutoplayAvailable");
            });
            On(white, "OnCanInteract", () =>
            {
                // The dice screen and the state of the double button are refreshed together
                // whenever white can act.
                Call(screens, "Show", "Panel Dice");
                Call(cube, "CheckIfDoubleButtonAvailable");
            });
            Wire(white, "OnStartTurn", bannerScreens, "Show", "Panel Turn");
            Wire(white, "OnOutOfMoves", bannerScreens, "Show", "Panel NoMoves");
            Wire(black, "OnOutOfMoves", bannerScreens, "Show", "Panel NoMoves");
            // After white's first move the do/undo panel shows without Done; the undo button comes
            // back through the handler that PowerUps adds for this event.
            On(white, "OnFirstMoveExecutedInTurn", () =>
            {
                doneButton.gameObject.SetActive(false);
                Call(screens, "Show", "Panel DoUndo");
            });
            // OnDone brings Done back, so the turn can only be ended from here.
            On(white, "OnDone", () =>
            {
                Call(screens, "Show", "Panel DoUndo");
                doneButton.gameObject.SetActive(true);
            });
            Wire(white, "OnChallengedForDouble", screens, "Show", "Panel DoubleOffer");
            // White's accepted double: back to the roll, the cube now on black's side.
            On(cube, "OnAcceptedDelayOver", () =>
            {
                // Only a double that white offered brings back the dice screen; when white accepts
                // black's double, the accept button has already closed the offer panel.
                if (Get(cube, "lastPlayerBet").ToString() == "WHITE")
                {
                    Call(screens, "Hide", "Panel DoubleWaiting");
                    Call(screens, "Show", "Panel Dice");
                    Call(cube, "CheckIfDoubleButtonAvailable");
                }
            });
            // Hiding a panel that is not showing is assumed to be harmless, so this runs on every
            // rejection, whoever offered.
            Wire(cube, "OnRejectedDelayOver", screens, "Hide", "Panel DoubleWaiting");
            // The result first, then the scoring of the match (XP, statistics, goals) and the
            // record of the result against this AI.
            Wire(white, "OnVictory", gameOverText, "text", "You won");
            Wire(white, "OnVictory", screens, "Show", "Panel GameOver");
            Wire(white, "OnVictory", match, "WinMatch");
            Wire(white, "OnVictory", victoryTracker, "OnVictory");
            Wire(black, "OnVictory", gameOverText, "text", "You lost");
            Wire(black, "OnVictory", screens, "Show", "Panel GameOver");
            Wire(black, "OnVictory", match, "LostMatch");
            Wire(black, "OnVictory", victoryTracker, "OnDefeat");
            // The highlighted target points are cleared when white lets go of a checker.
            Wire(white, "OnStoppedInteracting", board, "HidePossiblePoints");

            // ---- Tray and startup ----
            var trayGo = Obj("Tray", root.transform);
            var startupGo = Obj("StartupManager", root.transform);
            var startup = p.StartupManager = Add(startupGo, "StartupManager");
            // The tray's opening is a legacy Animation clip of 1 second that calls
            // StartOpenAnimation at 0 seconds and OnOpeningAnimationFinished at 1 second.
            var trayAnimation = Add<Animation>(trayGo);
            trayAnimation.playAutomatically = false; // StartupManager.Start plays it
            Clip(trayAnimation, "Anim_Tray_Open", 1.0f, true, (0f, "StartOpenAnimation"), (1.0f, "OnOpeningAnimationFinished"));
            var tray = Add(trayGo, "Tray");
            // Tray and StartupManager hold each other.
            Set(tray, "startupManager", startup);
            Set(startup, "tray", tray);
            // StartupManager is given every part it has to reset or start: tray, initiative,
            // board, dice, both players, turn, enemy picker and cube.
            Set(startup, "initiative", initiative);
            Set(startup, "board", board);
            Set(startup, "dice", dice);
            Set(startup, "whitePlayer", white);
            Set(startup, "blackPlayer", black);
            Set(startup, "turnManager", turn);
            Set(startup, "enemyPicker", picker);
            Set(startup, "doublingCube", cube);

            // Cube after the screens exist: its button sits on the dice screen.
            Set(cube, "doubleButton", doubleButton.gameObject);
            Set(cube, "board", board);
            Set(cube, "whitePlayer", white);
            Set(cube, "blackPlayer", black);
            // Both cube delays are 1 second: one shows the answer, the other stands for the
            // opponent's decision.
            Set(cube, "timeShowingResponseFeedback", 1.0f);
            Set(cube, "timeOpponentDecisionMaking", 1.0f);
            var cubeMesh = Obj("CubeMesh", cubeGo.transform);
            Set(cube, "dieMesh", cubeMesh);
            // White's cube rests at y = -3 on the near, negative-y side, where points 1 to 12 lie;
            // black's rests at y = 3.
            Set(cube, "whitePosition", Obj("WhitePosition", cubeGo.transform, new Vector3(0, -3, 0)).transform);
            Set(cube, "blackPosition", Obj("BlackPosition", cubeGo.transform, new Vector3(0, 3, 0)).transform);
            Set(cube, "waitingBetPosition", Obj("WaitingPosition", cubeGo.transform).transform);
            var cubeAnimation = Add<Animation>(cubeGo);
            // Each cube move below is stored by clip name, and a 0.5-second clip of that same name
            // is added to this Animation so that the name can be found on it.
            Set(cube, "animationRef", cubeAnimation);
            foreach (var (field, clip) in new[] { ("restingToCenter", "Anim_Cube_RestingToCenter"), ("bottomToCenter", "Anim_Cube_BottomToCenter"),
                ("topToCenter", "Anim_Cube_TopToCenter"), ("centerToTop", "Anim_Cube_CenterToTop"), ("centerToBottom", "Anim_Cube_CenterToBottom"),
                ("restingToTop", "Anim_Cube_RestingToTop"), ("restingToBottom", "Anim_Cube_RestingToBottom") })
            {
                Set(cube, field, clip);
                Clip(cubeAnimation, clip, 0.5f, false);
            }

            // PowerUps reads the dice screen's slots and the do/undo screen's buttons, so it runs
            // only after both screens are built.
            PowerUps(root, screens, initiativeScreen, diceScreen, doUndo, board, dice, white, match);

            // The daily goal popup goes on the main canvas.
            GoalCompleted(canvas);
            TutorialPart.Build(p, root);

            // This runs after TutorialPart.Build, so both players get the TutorialManager that is
            // in Parts by then.
            foreach (var player in new[] { white, black })
            {
                Set(player, "tutorialManager", p.TutorialManager);
            }

            Last = p;
            // Activating the root last wakes every component at once, with all its fields and
            // events already in place.
            root.SetActive(true);
        }

        /// <summary>The popup that tells of each daily goal completed during the match.</summary>
        static void GoalCompleted(GameObject canvas)
        {
            // The feedback component sits on its own object under the canvas, with the panel as
            // its child.
            var feedback = Add(Obj("DailyGoalCompletedFeedback", canvas.transform), "DailyGoalCompletedFeedback");
            var panel = Obj("Panel GoalCompleted", feedback.transform);
            // The panel starts hidden, and the feedback component is given it to show.
            panel.SetActive(false);
            Common.Text(panel, "Title", "Daily goal completed!");
            // The description starts empty; the feedback component is given this text field to
            // fill.
            Set(feedback, "description", Common.Text(panel, "Description", ""));
            Set(feedback, "panel", panel);
        }

        /// <summary>
        /// The power-ups, each PowerUpListener wired to its effect when its power-up is used: wild
        /// dice and double six on the dice screen, a roll of their own in place of the player's; the
        /// reroll on the do/undo screen in place of undo, from the turn's first roll (not after a
        /// power-up die) until a checker moves; double XP on the initiative screen, before the match
        /// is played, beside the count of rerolls for it (GameStartPowerUpSupport hides the locked).
        /// </summary>
        static void PowerUps(GameObject root, Component screens, Component initiativeScreen, Component diceScreen, Component doUndo,
            Component board, Component dice, Component white, Component match)
        {
            // Each power-up is a ScriptableObject asset loaded by name from Data/PowerUps.
            ScriptableObject Asset(string name) => Resources.Load<ScriptableObject>("Data/PowerUps/" + name);
            var (wildDice, doubleSix, reroll, doubleXP) = (Asset("WildDice"), Asset("DoubleSix"), Asset("Reroll"), Asset("DoubleXP"));
            var powerUps = Obj("PowerUps", root.transform);
            // Each listener lives on its own child of PowerUps, named after the asset, for example
            // the asset's name followed by "Listener".
            Component Listener(ScriptableObject powerUp)
            {
                var listener = Add(Obj(powerUp.name + "Listener", powerUps.transform), "Zalnorel.Backgammon.PowerUps.PowerUpListener");
                Set(listener, "powerUp", powerUp);
                return listener;
            }

            // The powerUpA and powerUpB slots come from the fields that Build set on the dice
            // screen.
            var wildButton = PowerUpButton(Obj("ButtonWildDice", ((GameObject)Get(diceScreen, "powerUpA")).transform), wildDice);
            var sixButton = PowerUpButton(Obj("ButtonDoubleSix", ((GameObject)Get(diceScreen, "powerUpB")).transform), doubleSix);
            // When a power-up die is offered, the dice screen and the autoplay offer are hidden,
            // because the power-up's own roll takes the place of the normal one.
            Wire(wildButton, "OnPowerUpAvailable", screens, "Hide", "Panel Dice");
            Wire(sixButton, "OnPowerUpAvailable", screens, "Hide", "Panel Dice");
            Wire(wildButton, "OnPowerUpAvailable", screens, "Hide", "Panel Autoplay");
            Wire(sixButton, "OnPowerUpAvailable", screens, "Hide", "Panel Autoplay");
            var wild = Listener(wildDice);
            // Using wild dice rolls them, tells white both that wild dice were used and that a
            // power-up die was used, and sets the board's usedWildDice field to true.
            Wire(wild, "onPowerUpUsed", dice, "RollWildDice");
            Wire(wild, "onPowerUpUsed", white, "WildDiceUsed");
            Wire(wild, "onPowerUpUsed", white, "PowerUpDieUsed");
            Wire(wild, "onPowerUpUsed", board, "usedWildDice", true);
            var six = Listener(doubleSix);
            // Double six does the same except for the board flag, which only wild dice set.
            Wire(six, "onPowerUpUsed", dice, "RollDoubleSix");
            Wire(six, "onPowerUpUsed", white, "Double6Used");
            Wire(six, "onPowerUpUsed", white, "PowerUpDieUsed");

            // Both objects were stored on the do/undo screen by Build.
            var rerollGo = (GameObject)Get(doUndo, "reRollButton");
            var undo = (GameObject)Get(doUndo, "undoButton");
            var rerollButton = PowerUpButton(rerollGo, reroll);
            Wire(rerollButton, "OnPowerUpAvailable", rerollGo, "SetActive", false);
            var again = Listener(reroll);
            // A reroll rolls the dice again, and white is told that a power-up die was used.
            Wire(again, "onPowerUpUsed", dice, "RerollDice");
            Wire(again, "onPowerUpUsed", white, "PowerUpDieUsed");
            // The turn's first roll offers the reroll in undo's place; a checker's move takes it
            // away, and a roll without moves closes the screen before the turn passes.
            Wire(white, "OnTurnFirstDiceRoll", doUndo.transform.Find("ButtonDone").gameObject, "SetActive", false);
            Wire(white, "OnTurnFirstDiceRoll", undo, "SetActive", false);
            Wire(white, "OnTurnFirstDiceRoll", rerollGo, "SetActive", true);
            Wire(white, "OnTurnFirstDiceRoll", screens, "Show", "Panel DoUndo");
            // A move brings undo back, the same event on which Build's handler hides Done; the
            // board locking turns the reroll off.
            Wire(white, "OnFirstMoveExecutedInTurn", undo, "SetActive", true);
            Wire(board, "OnLocked", rerollGo, "SetActive", false);
            Wire(white, "OnOutOfMoves", screens, "Hide", "Panel DoUndo");

            // The match-start power-ups sit inside the initiative screen, so they are shown with
            // it, before the opening roll.
            var start = Obj("GameStartPowerUps", initiativeScreen.transform);
            var support = Add(start, "GameStartPowerUpSupport");
            var title = Common.Text(start, "Title", "Power-ups for this match");
            var xpButton = PowerUpButton(Obj("ButtonDoubleXP", start.transform), doubleXP);
            Wire(xpButton, "OnPowerUpAvailable", xpButton.gameObject, "SetActive", false);
            // Using double XP turns it on in MatchExperience.
            Wire(Listener(doubleXP), "onPowerUpUsed", match, "ActivateDoubleXP");
            var rerolls = Common.Text(start, "Rerolls", "");
            // The count display shows how many rerolls are held, with no button of its own.
            var rerollCount = Add(rerolls.gameObject, "Zalnorel.Backgammon.PowerUps.PowerUpCountDisplay");
            Set(rerollCount, "powerUp", reroll);
            Set(rerollCount, "countTextField", rerolls);
            // The support component hides each locked part: the double XP button, the reroll
            // count, and the title when both are locked.
            Wire(support, "OnDoubleXPLocked", xpButton.gameObject, "SetActive", false);
            Wire(support, "OnReRollLocked", rerolls.gameObject, "SetActive", false);
            Wire(support, "OnBothPowerUpsLocked", title.gameObject, "SetActive", false);

            var manager = Add(powerUps, "Zalnorel.Backgammon.PowerUps.PowerUpManager");
            // All four buttons go to the manager, and the same array is handed to the store so
            // that any of them can open it.
            var buttons = new[] { wildButton, sixButton, rerollButton, xpButton };
            Set(manager, "buttons", buttons);
            PowerUpStore(screens, buttons);
        }

        /// <summary>
        /// The match's power-up store (PowerUpScreen), which a power-up's "+" opens when none is
        /// held: its title (PowerUpStoreConfig), the power-ups to buy with coins and, when the coins
        /// fall short, the coin packs, on the menu store's panels. A purchase refreshes the counts.
        /// </summary>
        static void PowerUpStore(Component screens, Component[] buttons)
        {
            // The store is built as a child of the main ScreenManager's object, so the same
            // manager's Show and Hide reach it by name.
            var store = Common.Screen(screens.gameObject, "Panel PowerUpStore", "Zalnorel.Backgammon.UI.PowerUpScreen");
            var config = Add(store.gameObject, "Zalnorel.Backgammon.UI.PowerUpStoreConfig");
            Set(config, "StoreName", Common.Text(store.gameObject, "Title", ""));
            // The checkout result is discarded here.
            Common.StoreCheckout(store, out _);
            Wire(Common.Button(store.gameObject, "ButtonStoreClose", "Close", null), "onClick", screens, "Hide", "Panel PowerUpStore");

            foreach (var button in buttons)
            {
                // For each button, the store's title is set to "Power-ups" before the store is
                // shown, so it never opens with an empty title.
                Wire(button, "OnPowerUpUnavailable", config, "SetName", "Power-ups");
                Wire(button, "OnPowerUpUnavailable", screens, "Show", "Panel PowerUpStore");
            }
        }

        /// <summary>
        /// A power-up's button: its icon, and the name and count that PowerUpButton fills in; a tap
        /// uses the power-up.
        /// </summary>
        static Component PowerUpButton(GameObject go, ScriptableObject powerUp)
        {
            // The icon is read from the asset's image field; Image and Button go on the same
            // object, so the whole icon is the tap target.
            Add<Image>(go).sprite = (Sprite)Get(powerUp, "image");
            var button = Add<Button>(go);
            var name = Common.Text(go, "Name", "");
            var countGo = Obj("Count", go.transform);
            // A RectTransform is added first because the count is a UI text placed under the
            // button.
            Add<RectTransform>(countGo);
            var powerUpButton = Add(go, "Zalnorel.Backgammon.PowerUps.PowerUpButton");
            Set(powerUpButton, "powerUp", powerUp);
            Set(powerUpButton, "nameTextField", name);
            Set(powerUpButton, "countTextField", Add<TMPro.TextMeshProUGUI>(countGo));
            // A tap is passed to PowerUpButton.OnClick, which fills in the name and count and uses
            // the power-up.
            Wire(button, "onClick", powerUpButton, "OnClick");
            return powerUpButton;
        }

        /// <summary>
        /// Points 1-12 run right to left along the near side, 13-24 left to right along the far
        /// side, with the bar in the middle.
        /// </summary>
        public static Vector3 PointPosition(int i)
        {
            // col counts the columns from the left, 0 to 11: point 12 and point 13 are column 0,
            // point 1 and point 24 are column 11.
            int col = i <= 12 ? 12 - i : i - 13;
            // Columns are 1.1 apart from -6.6, and the right half is pushed 1.2 further out for
            // the bar. For example, point 7 is column 5 at x = -1.1, and point 6 is column 6 at x
            // = -6.6 + 6.6 + 1.2 = 1.2.
            float x = -6.6f + col * 1.1f + (col >= 6 ? 1.2f : 0f);
            float side = i <= 12 ? -1f : 1f;
            // y and z share the side's sign, so point 1 is at (6.7, -3.5, -3.5) and point 24 at
            // (6.7, 3.5, 3.5). The number is not range-checked: 0 or 25 would come out at x = 7.8.
            return new Vector3(x, side * 3.5f, side * 3.5f);
        }

        /// <summary>
        /// A prison or home object with a collider, whose id is its object name and which is linked
        /// to the board's Board component; Board must already be on that object.
        /// </summary>
        static Component Position(GameObject board, string name, string type, Vector3 pos, Vector3 size)
        {
            var go = Obj(name, board.transform, pos);
            var c = Add(go, type);
            Set(c, "id", name);
            Set(c, "board", board.GetComponent(FindType("Zalnorel.Backgammon.Board")));
            Collider(go, size);
            return c;
        }

        /// <summary>
        /// The box is centred on the object, with the given full size along x, y and z.
        /// </summary>
        static void Collider(GameObject go, Vector3 size)
        {
            var box = Add<BoxCollider>(go);
            box.size = size;
        }

        /// <summary>
        /// The duplicate starts inactive and is a sibling of the die, not its child; the die holds
        /// it in its duplicate field.
        /// </summary>
        static Component Die(GameObject parent, string name, string duplicateName)
        {
            var die = DieObject(parent, name);
            var duplicate = DieObject(parent, duplicateName);
            duplicate.gameObject.SetActive(false);
            Set(die, "duplicate", duplicate);
            return die;
        }

        /// <summary>
        /// The look of each die and of its duplicate (DieVisual): the body and the dots of its faces,
        /// the used-die material, the wild dice trail, the dust, the parent of the mastered effect,
        /// and the turn it reads (placeholder materials named after their use).
        /// </summary>
        static void DieVisuals(Component[] dice, Component turn)
        {
            // The outer loop walks both main dice, and the inner one each die and its duplicate,
            // so four dice get a visual.
            foreach (var main in dice)
            {
                foreach (var die in new[] { main, (Component)Get(main, "duplicate") })
                {
                    var visual = Add(die.gameObject, "Zalnorel.Backgammon.Locations.DieVisual");
                    var body = Add<MeshRenderer>(Obj("Body", die.transform));
                    body.sharedMaterial = Resources.Load<Material>("Materials/Die");
                    Set(visual, "body", body);
                    Set(visual, "usedDieMaterial", Resources.Load<Material>("Materials/DieUsed"));
                    var dots = new List<MeshRenderer>();
                    // The faces come from DieObject's faces field, and each face object gets one
                    // MeshRenderer as its dots.
                    foreach (var face in (GameObject[])Get(die, "faces"))
                    {
                        dots.Add(Add<MeshRenderer>(face));
                    }
                    Set(visual, "dots", dots.ToArray());
                    // A single trail is used for the wild dice effects.
                    Set(visual, "wildEffects", new[] { Add<ParticleSystem>(Obj("WildTrail", die.transform)) });
                    Set(visual, "dustFX", Add<ParticleSystem>(Obj("Dust", die.transform)));
                    Set(visual, "dieVFXParent", Obj("VFX", die.transform));
                    // Each visual is linked to the turn manager.
                    Set(visual, "turnManager", turn);
                }
            }
        }

        /// <summary>
        /// The banner that the Autoplay button shows while autoplay plays white's turns, with the
        /// button that asks it to stop. The request is checked before white's next turn starts, so
        /// that turn is white's own again, from the roll on.
        /// </summary>
        static void AutoplayStop(GameObject canvas, Component screens, Component autoplay, Component white)
        {
            // The banner goes on the main canvas and is handled by the main ScreenManager.
            var panel = Common.Screen(canvas, "Panel AutoplayOn", "AnimatorScreen");
            Common.Text(panel.gameObject, "Text", "Autoplay is playing your turns");
            var stop = Common.Button(panel.gameObject, "ButtonStopAutoplay", "Stop", null);
            // Stop only asks autoplay to stop and hides the banner.
            Wire(stop, "onClick", autoplay, "RequestStopAutoplay");
            Wire(stop, "onClick", screens, "Hide", "Panel AutoplayOn");
            // The path reaches the Autoplay button built in Build, and pressing it shows this
            // banner alongside its own actions.
            Wire(canvas.transform.Find("Panel Autoplay/ButtonAutoplay").GetComponent<Button>(), "onClick", screens, "Show", "Panel AutoplayOn");
            // The stop request is checked on OnPreStartTurn, before white's next turn begins.
            Wire(white, "OnPreStartTurn", autoplay, "CheckStopRequest");
        }

        static Component DieObject(GameObject parent, string name)
        {
            var go = Obj(name, parent.transform);
            var anim = Add<Animation>(go);
            // Two sides by two heights by three clip kinds make 12 clips on each die, each
            // DieClipLength long, named for example "Anim_dice_roll_Left_Up_Common1".
            foreach (var side in new[] { "Left", "Right" })
            {
                foreach (var height in new[] { "Up", "Down" })
                {
                    Clip(anim, "Anim_dice_roll_" + side + "_" + height + "_Common1", DieClipLength, false);
                    Clip(anim, "Anim_Double_Dice_" + side + "_" + height + "_Static", DieClipLength, false);
                    Clip(anim, "Anim_Double_Dice_" + side + "_" + height + "_Movable", DieClipLength, false);
                }
            }
            var die = Add(go, "Die");
            var faces = new List<GameObject>();
            // Seven face objects are made, named Face1 to Face7, all starting hidden.
            for (int v = 1; v <= 7; v++)
            {
                var face = Obj("Face" + v, go.transform);
                face.SetActive(false);
                faces.Add(face);
            }
            // DieVisuals reads this array back and gives each face a MeshRenderer for its dots.
            Set(die, "faces", faces.ToArray());
            return die;
        }
    }
}
