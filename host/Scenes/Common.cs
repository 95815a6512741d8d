using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Backgammon.Host.SceneKit;

namespace Backgammon.Host.Scenes
{
    /// <summary>The pieces every scene composes: camera, event system, canvases, screens, texts, buttons.</summary>
    public static class Common
    {
        /// <summary>The scene's main camera (Camera.main finds it by its tag).</summary>
        public static Camera MainCamera(Transform parent)
        {
            var go = Obj("Main Camera", parent);
            go.tag = "MainCamera";
            return Add<Camera>(go);
        }

        public static void EventSystem(Transform parent)
        {
            Add<EventSystem>(Obj("EventSystem", parent));
        }

        public static void Canvas(GameObject go)
        {
            Add<Canvas>(go);
            Add<CanvasGroup>(go);
        }

        /// <summary>
        /// The picker of black's AI from the brain configurations, easiest first: one win in a row
        /// against a brain raises it a step, one loss lowers it.
        /// </summary>
        public static Component EnemyAIPicker(Transform parent)
        {
            var picker = Add(Obj("EnemyAIPicker", parent), "Zalnorel.Backgammon.EnemyAIPicker");
            Set(picker, "player", "BLACK");
            Set(picker, "brains", new object[]
            {
                Resources.Load<ScriptableObject>("Data/AI/EnemyBrainEasy"),
                Resources.Load<ScriptableObject>("Data/AI/EnemyBrainMedium"),
                Resources.Load<ScriptableObject>("Data/AI/EnemyBrainHard"),
            });
            Set(picker, "numberOfGamesWonToChangeDiff", 1);
            Set(picker, "numberOfGamesLostToChangeDiff", 1);
            return picker;
        }

        /// <summary>
        /// A screen object of the given screen type under a screen manager's canvas. It waits
        /// inactive, as a panel does in a scene, until its manager shows it (the default screen
        /// is shown at the manager's Start).
        /// </summary>
        public static Component Screen(GameObject canvas, string name, string type)
        {
            var go = Obj(name, canvas.transform);
            Add<RectTransform>(go);
            var screen = Add(go, type);
            go.SetActive(false);
            return screen;
        }

        /// <summary>A text label.</summary>
        public static TextMeshProUGUI Text(GameObject parent, string name, string text)
        {
            var go = Obj(name, parent.transform);
            var label = Add<TextMeshProUGUI>(go);
            label.text = text;
            return label;
        }

        /// <summary>A button with a label and, when given, an onClick listener.</summary>
        public static Button Button(GameObject parent, string name, string label, UnityAction onClick)
        {
            var go = Obj(name, parent.transform);
            Add<Image>(go);
            var button = Add<Button>(go);
            Text(go, "Label", label);
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        /// <summary>
        /// A store screen's StoreCheckout, with its "Please wait" note while it buys, selling the
        /// power-ups and the coin packs on the Prefabs/Store panels: the ExpandableStoreController
        /// (given back) opens the coin packs when the coins fall short, and their button goes back.
        /// </summary>
        public static Component StoreCheckout(Component store, out Component expandable)
        {
            var checkout = Add(store.gameObject, "StoreCheckout");
            var loading = Text(store.gameObject, "Loading", "Please wait...").gameObject;
            loading.SetActive(false);
            Set(checkout, "buyLoading", loading);
            Set(checkout, "buyLoading_PowerUp", loading);

            expandable = Add(store.gameObject, "ExpandableStoreController");
            var powerUps = StoreDisplay(checkout, "PowerUps", "StoreDisplay", "PowerUps", "PowerUpPanel");
            var coins = StoreDisplay(checkout, "Coins", "StoreDisplay", "Coins", "CoinsPanel");
            coins.gameObject.SetActive(false);
            Set(expandable, "normalStore", powerUps);
            Set(expandable, "normalStoreObject", powerUps.gameObject);
            Set(expandable, "expandedStore", coins);
            Set(expandable, "expandedStoreObject", coins.gameObject);
            Wire(Button(coins.gameObject, "ButtonStorePowerUps", "Power-ups", null), "onClick", expandable, "RetractStore");
            Wire(checkout, "onNotEnoughCoins", expandable, "ExpandStore");
            return checkout;
        }

        /// <summary>A store display (its type in Zalnorel.Backgammon.Store) on the checkout's screen, filled from a Prefabs/Store panel.</summary>
        public static Component StoreDisplay(Component checkout, string name, string type, string storeType, string panel)
        {
            var display = Add(Obj(name, checkout.transform), "Zalnorel.Backgammon.Store." + type);
            Set(display, "storeType", storeType);
            Set(display, "conteiner", Obj("Content", display.transform).transform);
            Set(display, "checkout", checkout);
            Set(display, "panelToDisplay", Resources.Load<GameObject>("Prefabs/Store/" + panel));
            return display;
        }
    }
}
