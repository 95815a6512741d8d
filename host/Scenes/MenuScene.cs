using UnityEngine;
using UnityEngine.UI;
using static Backgammon.Host.SceneKit;

namespace Backgammon.Host.Scenes
{
    /// <summary>
    /// The "Menu" scene: the main menu screen that builds the location buttons, the coins and level
    /// displays, the fade-out that precedes a match, and the end-of-match flow of
    /// LevelingScreenDirector (XP, level, location goals) with its game-over screen.
    /// </summary>
    public static class MenuScene
    {
        public static void Build()
        {
            var root = Obj("Menu");
            root.SetActive(false);
            var camGo = Obj("Main Camera", root.transform);
            camGo.tag = "MainCamera";
            Add<Camera>(camGo);
            Common.EventSystem(root.transform);
            Add(Obj("GameLoaderReset", root.transform), "GameLoaderReset");
            // Black's AI is picked here already: a location's button names it when the match is made.
            Common.EnemyAIPicker(root.transform);

            var canvas = Obj("Canvas", root.transform);
            Common.Canvas(canvas);
            var screens = Add(canvas, "ScreenManager");
            var animator = Add<Animator>(canvas);

            // ---- Main menu ----
            var menu = Common.Screen(canvas, "Panel MainMenu", "MainMenuScreen");
            Set(screens, "defaultScreen", menu);
            var grid = Obj("LocationGrid", menu.transform);
            Set(menu, "locationGrid", grid);
            Set(menu, "locationButtonPrefab", Resources.Load<GameObject>("Prefabs/LocationButton"));
            Set(menu, "CheckLocationsOnPlayfabInventory", true);

            var coins = Add(Obj("Coins", menu.transform), "CashDisplay");
            Set(coins, "coinsDisplay", Common.Text(coins.gameObject, "Amount", ""));
            var levelGo = Obj("Level", menu.transform);
            Add<TMPro.TextMeshProUGUI>(levelGo);
            Add(levelGo, "LevelText");

            var fade = Common.Screen(canvas, "Panel FadeOut", "AnimatorScreen");
            Common.Text(fade.gameObject, "Text", "Loading the match");

            // ---- End of match ----
            var director = Add(canvas, "Zalnorel.Backgammon.UI.LevelingScreenDirector");
            Set(director, "animator", animator);
            Set(director, "mainMenu", menu);

            var gameOver = Common.Screen(canvas, "Panel GameOver", "AnimatorScreen");
            Set(director, "screenToShow", gameOver);
            var resultImage = Obj("Result", gameOver.transform);
            Add<Image>(resultImage);
            Add(resultImage, "Zalnorel.Backgammon.UI.GameOverImageController");
            var xpText = Common.Text(gameOver.gameObject, "EarnedXP", "");
            Common.Button(gameOver.gameObject, "ButtonGameOverContinue", "Continue", () => Call(director, "ExecuteNextEventOnFlow"));

            var sliderGo = Obj("LevelSlider", gameOver.transform);
            Add<Slider>(sliderGo);
            var levelSlider = Add(sliderGo, "LevelSlider");
            Set(levelSlider, "totalTimeToComplete", 1.0f);
            Set(director, "LevelSlider", levelSlider);
            Wire(levelSlider, "onFinishTween", director, "ExecuteNextEventOnFlow");

            var xpItem = Common.Screen(canvas, "Panel XPItem", "AnimatorScreen");
            Set(director, "screenToShowXPItem", xpItem);

            var bonus = Add(Obj("DailyLoginBonusManager", canvas.transform), "DailyLoginBonusManager");
            Set(director, "dailyLoginBonusManager", bonus);

            // The director's animator: the location box and the menu's closing animation hand the
            // flow on when their clips end.
            State(animator, "Anim_GameOver_Box", 0.5f, "ExecuteNextEventOnFlow");
            State(animator, "Anim_Menu_Off", 0.25f, null);

            On(director, "OnGameOverScreenStart", () => xpText.text = "XP +" + Get(FindObject("Zalnorel.Backgammon.LevelingSystem.LevelingController"), "EarnedXP"));

            root.SetActive(true);
        }

        static object FindObject(string typeName)
        {
            return Object.FindObjectOfType(FindType(typeName));
        }
    }
}
