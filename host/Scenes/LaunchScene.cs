using UnityEngine;
using static Backgammon.Host.SceneKit;

namespace Backgammon.Host.Scenes
{
    /// <summary>
    /// The "Launch" scene, the first one: AppController and the persistent managers that the code
    /// finds alive through their Instance properties or FindObjectOfType. Each keeps itself across
    /// scene loads (DontDestroyOnLoad in its own Awake).
    /// </summary>
    public static class LaunchScene
    {
        /// <summary>
        /// Managers without serialized fields that the code expects alive: ads, purchases, offers,
        /// currency drip, A/B tests, notifications, sessions, analytics, rewards.
        /// </summary>
        static readonly string[] Services =
        {
            "AnalyticsManager", "AppsFlyerManager", "SessionManager", "ABTestManager",
            "AdManager", "PurchaseManager", "CurrencyManager", "SpecialOfferManager", "CurrencyDripManager",
            "LocalNotificationManager", "ProgressionManager", "RewardManager", "Zalnorel.Backgammon.PlayTimer",
        };

        public static void Build()
        {
            var root = Obj("Launch");
            root.SetActive(false);
            Common.MainCamera(root.transform);
            Common.EventSystem(root.transform);

            // Each manager is a root object, as DontDestroyOnLoad keeps only root objects; they
            // wake in this order once the scene is composed.
            var managers = new System.Collections.Generic.List<GameObject>();
            GameObject Manager(string name)
            {
                var go = Obj(name);
                go.SetActive(false);
                managers.Add(go);
                return go;
            }

            var localization = Add(Manager("LocalizationManager"), "LocalizationManager");
            Set(localization, "locales", new object[] { Resources.Load<ScriptableObject>("Localization/English") });

            var user = Add(Manager("User"), "Zalnorel.Backgammon.User");
            var unlock = Add(user.gameObject, "PowerUpUnlock");
            foreach (var (field, asset) in new[] { ("wildDice", "WildDice"), ("doubleSix", "DoubleSix"), ("reroll", "Reroll"), ("doubleXP", "DoubleXP") })
            {
                Set(unlock, field, Resources.Load<ScriptableObject>("Data/PowerUps/" + asset));
            }
            var locations = Add(Manager("LocationGoalManager"), "Zalnorel.Backgammon.LocationGoalManager");
            Set(locations, "allLocations", Resources.LoadAll<ScriptableObject>("Data/Locations"));
            var leveling = Add(Manager("LevelingController"), "Zalnorel.Backgammon.LevelingSystem.LevelingController");
            Set(leveling, "locationManager", locations);
            Set(leveling, "player", user);
            Set(leveling, "multiplierA", 1);
            Set(leveling, "multiplierB", 2);
            var dailyGoals = Add(Manager("DailyGoalsManager"), "Zalnorel.Backgammon.DailyGoalsManager");
            var catalog = Add(Manager("PlayFabCatalog"), "PlayFabCatalog");
            Set(catalog, "storeConfigData", Resources.Load<ScriptableObject>("Data/StoreConfig"));
            Set(dailyGoals, "timeToHidePrizePopup", 3f);
            Add(Manager("AudioManager"), "Zalnorel.Backgammon.Audio.AudioManager");
            Add(Manager("LoginManager"), "Zalnorel.Backgammon.LoginManager");
            Add(Manager("SceneOverlord"), "SceneOverlord");
            foreach (var service in Services)
            {
                var name = service.Substring(service.LastIndexOf('.') + 1);
                Add(Manager(name), service);
            }

            // AppController last: its Start begins the launch flow once every manager has woken.
            var app = Add(Manager("AppController"), "AppController");
            var tutorial = Resources.Load<ScriptableObject>("Data/TutorialConfiguration");
            Set(app, "delayLoginUserFTUE", 2.0f);
            if (tutorial != null)
            {
                Set(app, "tutorialLocation", Get(tutorial, "TutorialLocation"));
                Set(app, "tutorialAIs", Get(tutorial, "playerAIs"));
            }

            root.SetActive(true);
            foreach (var go in managers)
            {
                go.SetActive(true);
            }

            // The daily goals load once the player is signed in (during the tutorial too, where
            // sign-in runs behind the match); until then nothing is tracked.
            if (user != null && dailyGoals != null)
            {
                Call(user, "OnLoggedIn", new System.EventHandler((s, e) => Call(dailyGoals, "Setup")));
            }
        }
    }

    /// <summary>The "Loading" scene shown between scenes: the load percentage.</summary>
    public static class LoadingScene
    {
        public static void Build()
        {
            var root = Obj("Loading");
            root.SetActive(false);
            Common.MainCamera(root.transform);
            var canvas = Obj("Canvas", root.transform);
            Common.Canvas(canvas);
            var percentage = Add(canvas, "PercentageController");
            Set(percentage, "percentageText", Common.Text(canvas, "Percentage", "0%"));
            root.SetActive(true);
        }
    }
}
