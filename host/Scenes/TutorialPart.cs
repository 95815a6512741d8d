using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Backgammon.Host.SceneKit;

namespace Backgammon.Host.Scenes
{
    /// <summary>
    /// The tutorial's part of the Backgammon scene: TutorialManager with its canvas (shown only
    /// while the tutorial is active) and the steps the tutorial animator enables one after another.
    /// Every step is a child of the canvas; the animator has one state per step, entered on the
    /// trigger "Slide" (the trigger the step components set), and a state's clip shows its step
    /// and hides the others. The rigged rolls of Data/AI/TutorialHumanBrain and
    /// Data/AI/TutorialBrain make the moves the steps ask for legal:
    ///   white opens with the initiative dice 6-5 (1 to 7 to 12), then rolls 6-5 (the other back
    ///   checker, 1 to 7 to 12) and 4-4 (two checkers 12 to 16 to 20); black rolls 2-1, 2-1, 3-1, 4-2.
    /// After the third turn the guidance ends and the match is played on; the end of the match
    /// (QuitScreen's continue, AppController.ExitGame) stores the tutorial as done.
    /// </summary>
    public static class TutorialPart
    {
        const string Trigger = "Slide";

        public static void Build(BackgammonScene.Parts p, GameObject root)
        {
            var managerGo = Obj("TutorialManager", root.transform);
            var canvas = Obj("TutorialCanvas", managerGo.transform);
            Common.Canvas(canvas);
            var manager = p.TutorialManager = Add(managerGo, "Zalnorel.Backgammon.Tutorial.TutorialManager");
            Set(manager, "tutorialCanvasB", canvas);
            var animator = Add<Animator>(canvas);
            Set(manager, "tutorialAnimator", animator);

            var white = p.WhitePlayer;
            var black = p.BlackPlayer;
            var initiative = p.Turn.GetComponent(FindType("Zalnorel.Backgammon.Initiative"));
            var doUndo = root.transform.Find("Canvas/Panel DoUndo").gameObject;
            var doneButton = doUndo.transform.Find("ButtonDone").GetComponent<Button>();

            // The tray's opening hands over to the tutorial instead of the initiative roll.
            Wire(p.StartupManager, "OnTutorialStartup", animator, "SetTrigger", Trigger);

            // White's "done" goes through the proxy: on the guided turns the tutorial ends the
            // turn with its own button; on the others the do/undo screen offers "Done".
            var proxy = Add(managerGo, "Zalnorel.Backgammon.Tutorial.TutorialEndTurnProxy");
            Set(proxy, "turnManager", p.Turn);
            Set(proxy, "doUndo", doUndo);
            Set(proxy, "tutorialTurnsToHideEndTurnButtons", new[] { 1, 2, 3 });
            Set(proxy, "tutorialTurnsToTrack", new[] { 1, 2, 3 });
            ((UnityEvent)Get(white, "OnDone")).RemoveAllListeners();
            Wire(white, "OnDone", proxy, "PlayerIsDone");
            Wire(proxy, "onStandardEndTurn", doneButton.gameObject, "SetActive", true);
            Wire(proxy, "OnDoUndoRequiredShow", p.ScreenManager, "Show", "Panel DoUndo");
            Wire(proxy, "onTutorialEndTurn", animator, "SetTrigger", Trigger);

            var steps = new List<GameObject>();

            // ---- Welcome, initiative ----
            var welcome = Step(canvas, steps, "StepWelcome", "Welcome to backgammon! Move all your checkers home and bear them off before your opponent.");
            var next = Common.Button(welcome, "TutorialNext", "Next", null);
            Wire(next, "onClick", animator, "SetTrigger", Trigger);
            Wire(next, "onClick", initiative, "AskForInitiative");
            Wire(next, "onClick", white, "Initialize");
            Wire(next, "onClick", black, "Initialize");
            var timed = Add(welcome, "Zalnorel.Backgammon.Tutorial.TutorialTimedButton");
            Set(timed, "timeToClick", 5f);
            Set(timed, "targetButton", next);

            var initiativeStep = Step(canvas, steps, "StepInitiative", "Each side rolls one die: the higher die starts and plays both dice.");
            Wait(initiativeStep, animator, 5f);

            // ---- Turn 1: the initiative dice, 6-5 ----
            var move1a = Step(canvas, steps, "StepMove1a", "You start with 6-5. Run a back checker: the 6 from point 1 to point 7.");
            Tap(move1a, 1, 7);
            var movementOver = Add(move1a, "Zalnorel.Backgammon.Tutorial.TutorialWaitMovementOver");
            Set(movementOver, "animator", animator);

            var move1b = Step(canvas, steps, "StepMove1b", "Now the 5 with the same checker, from point 7 to point 12.");
            Tap(move1b, 7, 12);

            EndTurn(canvas, steps, animator, doneButton, 1);
            Opponent(canvas, steps, animator, 1, "Your opponent rolled. Their checkers move the other way round.", null);

            // ---- Turn 2: 6-5 ----
            var wait2 = Step(canvas, steps, "StepRoll2", "Your turn: roll the dice.");
            var nextRoll = Add(wait2, "Zalnorel.Backgammon.Tutorial.TutorialWaitNextPlayerDiceRoll");
            Set(nextRoll, "player", "WHITE");
            Set(nextRoll, "animator", animator);
            var move2 = Step(canvas, steps, "StepMove2", "6-5 again: bring your other back checker from point 1 to 7, then to 12.");
            Tap(move2, 1, 7, 12);

            EndTurn(canvas, steps, animator, doneButton, 2);
            Opponent(canvas, steps, animator, 2, "Your opponent rolled. A single checker on a point can be hit and sent to the bar.", null);

            // ---- Turn 3: 4-4 ----
            var wait3 = Step(canvas, steps, "StepRoll3", "Your turn: roll the dice.");
            var anyRoll = Add(wait3, "Zalnorel.Backgammon.Tutorial.TutorialWaitDiceRoll");
            Set(anyRoll, "animator", animator);
            var move3 = Step(canvas, steps, "StepMove3", "Doubles: you play the 4 four times. Move two checkers from point 12 to 16, then on to 20.");
            Tap(move3, 12, 16, 20);

            EndTurn(canvas, steps, animator, doneButton, 3);

            // ---- The guidance ends ----
            Opponent(canvas, steps, animator, 3, "That's the basics! From now on you play on your own: roll, tap a checker and then its target, and press Done.",
                button =>
                {
                    Wire(button, "onClick", white, "EndGuidedTutorial");
                    Wire(button, "onClick", black, "EndGuidedTutorial");
                    Wire(button, "onClick", manager, "OnTutorialGuided", false);
                });

            var free = Step(canvas, steps, "StepPlayOn", "Bring all your checkers into your home board, points 19 to 24.");
            var home = Add(free, "Zalnorel.Backgammon.Tutorial.TutorialCheckPiecesOnLastQuadrant");
            Set(home, "player", "WHITE");
            Set(home, "animator", animator);

            var bearOff = Step(canvas, steps, "StepBearOff", "All your checkers are home: bear them off. Tap a checker, then tap off.");
            Wait(bearOff, animator, 5f);

            Step(canvas, steps, "StepEnd", null);

            // ---- The animator: one state per step, in order, on "Slide" ----
            var controller = new RuntimeAnimatorController { name = "Tutorial" };
            controller.AddState("Idle", 0f);
            string previous = "Idle";
            foreach (var step in steps)
            {
                var clip = new AnimationClip { name = step.name, length = 0f };
                foreach (var other in steps)
                {
                    clip.AddActivation(other.name, other == step);
                }
                controller.AddState(clip);
                controller.AddTransition(previous, step.name, Trigger);
                previous = step.name;
            }
            animator.runtimeAnimatorController = controller;

            // ---- Feedback after the seventh turn ----
            var feedbackGo = Obj("Feedback", canvas.transform);
            var feedbackAnimator = Add<Animator>(feedbackGo);
            var feedbackPanel = Obj("FeedbackPanel", feedbackGo.transform);
            Common.Text(feedbackPanel, "Text", "Well played! Keep going.");
            feedbackPanel.SetActive(false);
            var feedbackController = new RuntimeAnimatorController { name = "TutorialFeedback" };
            feedbackController.AddState("Idle", 0f);
            var show = new AnimationClip { name = "Show", length = 3f };
            show.AddActivation("FeedbackPanel", true);
            show.AddEvent(new AnimationEvent { time = 3f, functionName = "OnHideAnimationOver" });
            feedbackController.AddState(show);
            feedbackController.AddTransition("Idle", "Show", "Show");
            feedbackController.AddTransition("Show", "Idle");
            feedbackAnimator.runtimeAnimatorController = feedbackController;
            var feedback = Add(feedbackGo, "Zalnorel.Backgammon.Tutorial.TutorialFeedback");
            Set(feedback, "turnManager", p.Turn);
            Set(feedback, "feedbackAnimator", feedbackAnimator);
        }

        /// <summary>A step: an inactive object under the canvas with its text.</summary>
        static GameObject Step(GameObject canvas, List<GameObject> steps, string name, string text)
        {
            var go = Obj(name, canvas.transform);
            Add<RectTransform>(go);
            if (text != null)
            {
                Common.Text(go, "Text", text);
            }
            go.SetActive(false);
            steps.Add(go);
            return go;
        }

        /// <summary>The step moves on after the given seconds.</summary>
        static void Wait(GameObject step, Animator animator, float seconds)
        {
            var wait = Add(step, "Zalnorel.Backgammon.Tutorial.TutorialWait");
            Set(wait, "time", seconds);
            Set(wait, "animator", animator);
        }

        /// <summary>"TapPointN" buttons over the board points a move step asks for: each taps that point for white.</summary>
        static void Tap(GameObject step, params int[] points)
        {
            foreach (var point in points)
            {
                var button = Common.Button(step, "TapPoint" + point, "Point " + point, null);
                var interact = Add(button.gameObject, "Zalnorel.Backgammon.Tutorial.TutorialUserInteractButton");
                Set(interact, "player", "WHITE");
                Set(interact, "click", "Point" + point);
                Wire(button, "onClick", interact, "OnClick");
            }
        }

        /// <summary>
        /// The end of a guided turn: the tutorial's "Done" presses the real one (hidden on these
        /// turns); the step moves on when the opponent, having rolled, pauses for the tutorial.
        /// </summary>
        static void EndTurn(GameObject canvas, List<GameObject> steps, Animator animator, Button doneButton, int turn)
        {
            var step = Step(canvas, steps, "StepEndTurn" + turn, "All your dice are played: press Done to end your turn.");
            var done = Common.Button(step, "TutorialDone", "Done", null);
            var fake = Add(done.gameObject, "Zalnorel.Backgammon.Tutorial.TutorialFakeButton");
            Set(fake, "targetButton", doneButton);
            Wire(done, "onClick", fake, "OnClick");
            var listener = Add(step, "Zalnorel.Backgammon.Tutorial.TutorialPauseAIListener");
            Wire(listener, "onPause", animator, "SetTrigger", Trigger);
        }

        /// <summary>
        /// The opponent has rolled and waits: "Continue" (shown after a moment) lets it move and
        /// moves the tutorial on.
        /// </summary>
        static void Opponent(GameObject canvas, List<GameObject> steps, Animator animator, int turn, string text, System.Action<Button> extra)
        {
            var step = Step(canvas, steps, "StepOpponent" + turn, text);
            var button = Common.Button(step, "TutorialContinue", "Continue", null);
            var unpause = Add(button.gameObject, "Zalnorel.Backgammon.Tutorial.TutorialUnpauseAIButton");
            Wire(button, "onClick", unpause, "OnClick");
            extra?.Invoke(button);
            Wire(button, "onClick", animator, "SetTrigger", Trigger);
            var hider = Add(step, "Zalnorel.Backgammon.Tutorial.TutorialTemporaryHider");
            Set(hider, "target", button.gameObject);
            Set(hider, "timeToShow", 1f);
            Set(hider, "animationTime", 0.25f);
        }
    }
}
