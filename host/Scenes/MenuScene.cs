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

            // The location goals bar: one key per goal of the location just played.
            var boxGo = Obj("LocationSlider", gameOver.transform);
            Add<Slider>(boxGo);
            var keysGo = Obj("Keys", boxGo.transform);
            var keys = Add(keysGo, "Zalnorel.Backgammon.UI.BoxLocationKeys");
            var keysParent = Add<RectTransform>(Obj("KeysParent", keysGo.transform));
            keysParent.sizeDelta = new Vector2(300, 40);
            Set(keys, "keysParent", keysParent);
            Set(keys, "keyPrefab", Resources.Load<GameObject>("Prefabs/LocationKey").GetComponent(FindType("Zalnorel.Backgammon.UI.LocationKey")));
            var lastKey = Object.Instantiate(Resources.Load<GameObject>("Prefabs/LocationKey"), keysParent);
            lastKey.name = "LastKey";
            Set(keys, "lastKey", lastKey.GetComponent(FindType("Zalnorel.Backgammon.UI.LocationKey")));
            Set(keys, "animator", animator);
            for (int i = 1; i <= 3; i++)
            {
                var chest = Obj("Chest" + i + "Key", keysGo.transform);
                chest.SetActive(false);
                Set(keys, "chest" + i + "Key", chest);
            }
            var box = Add(boxGo, "Zalnorel.Backgammon.UI.BoxLocationSlider");
            Set(box, "totalTimeToComplete", 1.0f);
            Set(box, "levelingDirector", director);
            Set(box, "keys", keys);
            Set(box, "mainMenuScreen", menu);
            Set(box, "animator", animator);
            Set(box, "delayAfterFinishingSlide", 0.5f);
            Set(director, "LocationSlider", box);

            var xpItem = Common.Screen(canvas, "Panel XPItem", "AnimatorScreen");
            Set(director, "screenToShowXPItem", xpItem);

            var bonus = Add(Obj("DailyLoginBonusManager", canvas.transform), "DailyLoginBonusManager");
            Set(director, "dailyLoginBonusManager", bonus);

            // The director's animator: the location box and the menu's closing animation hand the
            // flow on when their clips end.
            State(animator, "Anim_GameOver_Box", 0.5f, "ExecuteNextEventOnFlow");
            State(animator, "Anim_Menu_Off", 0.25f, null);
            // A key reached on the goals bar, and the location's dice won once all are reached.
            foreach (var set in new[] { "A", "B", "C" })
            {
                for (int i = 1; i <= 3; i++)
                {
                    State(animator, "Anim_GameOver_Unlock_" + set + i, 0.5f, null);
                }
            }
            State(animator, "Anim_GameOver_Unlock_Dice", 0.5f, "ExecuteNextEventOnFlow");

            On(director, "OnGameOverScreenStart", () => xpText.text = "XP +" + Get(FindObject("Zalnorel.Backgammon.LevelingSystem.LevelingController"), "EarnedXP"));

            root.SetActive(true);
        }

        static object FindObject(string typeName)
        {
            return Object.FindObjectOfType(FindType(typeName));
        }
    }
}
