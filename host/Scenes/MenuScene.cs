using System.Collections.Generic;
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
            Common.MainCamera(root.transform);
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
            var levelText = Add(levelGo, "LevelText");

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
            ResultPicture(resultImage);
            var xpText = Common.Text(gameOver.gameObject, "EarnedXP", "");
            Common.Button(gameOver.gameObject, "ButtonGameOverContinue", "Continue", () => Call(director, "ExecuteNextEventOnFlow"));

            // The dice won at a location's mastery: its clip on the director's animator shows the
            // panel, the flow's end hides it.
            var unlockDice = Obj("UnlockDicePanel", gameOver.transform);
            unlockDice.SetActive(false);
            var unlockDicePanel = Add(unlockDice, "UnlockDicePanel");
            Set(unlockDicePanel, "imageDice", Add<Image>(Obj("ImageDice", unlockDice.transform)));
            Set(unlockDicePanel, "textDice", Add<Image>(Obj("TextDice", unlockDice.transform)));
            Wire(director, "OnGameOverScreenEnd", unlockDice, "SetActive", false);

            // The level bar sits on the main menu, under the game-over screen and the daily bonus and
            // goals prizes alike, which all fill it.
            var sliderGo = Obj("LevelSlider", menu.transform);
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
            // An XP prize's fill opens it; the flow's end closes it.
            Wire(levelSlider, "onStartTweenIndependent", screens, "Show", "Panel XPItem");

            var bonus = Add(Obj("DailyLoginBonusManager", canvas.transform), "DailyLoginBonusManager");
            Set(director, "dailyLoginBonusManager", bonus);
            DailyBonus(canvas, screens, bonus, director);
            FreeCoins(menu.gameObject);
            PlayTutorial(canvas, screens, director);
            DebugConsoleButton(canvas);
            var checkout = Store(canvas, screens, menu);
            Offers(menu, checkout);
            DailyGoals(canvas, screens, menu, director);
            PrizeBox(canvas, screens, director);
            LocationScroll(menu, director);
            Options(canvas, screens, menu);
            Profile(canvas, screens, menu);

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
            State(animator, "Anim_GameOver_Unlock_Dice", 2f, "ExecuteNextEventOnFlow").AddActivation("Panel GameOver/UnlockDicePanel", true);

            Wire(director, "OnGameOverScreenEnd", levelText, "UpdateText");
            On(director, "OnGameOverScreenStart", () => xpText.text = "XP +" + Get(FindObject("Zalnorel.Backgammon.LevelingSystem.LevelingController"), "EarnedXP"));

            root.SetActive(true);
        }

        /// <summary>
        /// The daily login bonus: the week's calendar of prize boxes, today's box to collect, the
        /// prize shown once granted, and the Facebook incentive on the day it is due.
        /// </summary>
        static void DailyBonus(GameObject canvas, Component screens, Component bonus, Component director)
        {
            var panel = Common.Screen(canvas, "Panel DailyBonus", "AnimatorScreen");
            Common.Text(panel.gameObject, "Title", "Daily bonus: come back every day for a prize box");
            var visual = Add(panel.gameObject, "DailyLoginBonusVisual");
            var days = new List<Image>();
            var animations = new List<Animation>();
            var marks = new List<GameObject>();
            for (int i = 1; i <= 7; i++)
            {
                var day = Obj("Day" + i, panel.transform);
                days.Add(Add<Image>(day));
                var animation = Add<Animation>(day);
                foreach (var clip in new[] { "Day_Done", "Day_Active", "Day_Next", "Day_Transition" })
                {
                    Clip(animation, clip, 0.3f, false);
                }
                animations.Add(animation);
                var mark = Obj("Next", day.transform);
                mark.SetActive(false);
                marks.Add(mark);
            }
            var week = Add<Animation>(Obj("Week", panel.transform));
            Clip(week, "Week_In", 0.3f, false);
            Clip(week, "Week_Out", 0.3f, false);
            Set(visual, "prizeBoxImages", days);
            Set(visual, "animationDays", animations);
            Set(visual, "nextDayIdentifiers", marks);
            Set(visual, "animationWeek", week);
            foreach (var (field, sprite) in new[] { ("bronzeBox", "Bronze"), ("silverBox", "Silver"), ("goldBox", "Gold"),
                ("bronzeBoxOpened", "BronzeOpened"), ("silverBoxOpened", "SilverOpened"), ("goldBoxOpened", "GoldOpened") })
            {
                Set(visual, field, Resources.Load<Sprite>("Sprites/DailyBonus/" + sprite));
            }
            foreach (var (field, clip) in new[] { ("dayDone", "Day_Done"), ("dayActive", "Day_Active"), ("dayNext", "Day_Next"),
                ("dayTransition", "Day_Transition"), ("weekIn", "Week_In"), ("weekOut", "Week_Out") })
            {
                Set(visual, field, clip);
            }

            var collect = Common.Button(panel.gameObject, "ButtonCollect", "Collect", null);
            Wire(collect, "onClick", bonus, "CollectPrizeBox");
            Set(visual, "collectButton", collect.gameObject);
            var ok = Common.Button(panel.gameObject, "ButtonDailyBonusOk", "OK", null);
            ok.gameObject.SetActive(false);
            Wire(ok, "onClick", screens, "Hide", "Panel DailyBonus");
            Wire(ok, "onClick", bonus, "SetReadyToClose");
            Wire(ok, "onClick", bonus, "CheckIfXPFillQueued");
            Set(visual, "okButton", ok.gameObject);

            // The prize popup: today's box and what it held, filled once the prize is granted.
            var popup = Obj("PrizePopup", panel.transform);
            var boxImage = Add<Image>(Obj("Box", popup.transform));
            var items = Obj("Items", popup.transform);
            var prizes = Add(popup, "GenericPrizePopup");
            Set(prizes, "prizeBoxItemContainer", items);
            Set(prizes, "prizeBoxItemPrefab", Resources.Load<GameObject>("Prefabs/PrizeBoxItem"));
            Set(visual, "prizeBoxPopupImage", boxImage);
            Set(visual, "genericPrizePopup", prizes);

            Set(bonus, "visualManager", visual);
            Set(bonus, "timeToHidePrizePopup", 3f);
            Set(bonus, "initialLoadingHideDelay", 0.5f);
            Wire(bonus, "OnPanelShow", screens, "Show", "Panel DailyBonus");
            Wire(bonus, "OnShowXPFill", director, "AddExperienceToPlayerFromItem");
            Wire(bonus, "OnFreeXPUnlocks", director, "BootstrapUnlocksPostXPItemGained", true);

            // The day-two incentive to sign in with Facebook.
            var incentivizer = Add(bonus.gameObject, "FacebookIncentivizer");
            Set(bonus, "facebookIncentivizer", incentivizer);
            var incentive = Common.Screen(canvas, "Panel FacebookIncentive", "AnimatorScreen");
            Common.Text(incentive.gameObject, "Text", "Sign in with Facebook to get a free gift!");
            Common.Button(incentive.gameObject, "ButtonIncentiveClose", "Close", null).onClick.AddPersistentListener(screens, "Hide", "Panel FacebookIncentive");
            var doubleSix = Obj("DoubleSix", incentive.transform);
            var view = Add(bonus.gameObject, "FacebookIncentivizerView");
            Set(view, "screenManager", screens);
            Set(view, "incentivizer", incentivizer);
            Set(view, "screen", incentive);
            Set(view, "doubleSixImage", doubleSix);
            FacebookConnect(screens, incentive, incentivizer);
        }

        /// <summary>
        /// The options screen and the menu button that opens it: the music and sound buttons, each
        /// showing its level's icon, the version, and contact us, which opens the support page.
        /// </summary>
        static void Options(GameObject canvas, Component screens, Component menu)
        {
            var options = Common.Screen(canvas, "Panel Options", "Zalnorel.Backgammon.UI.OptionsScreen");
            Wire(Common.Button(menu.gameObject, "ButtonOptions", "Options", null), "onClick", screens, "Show", "Panel Options");
            var music = Common.Button(options.gameObject, "ButtonMusic", "Music", null);
            var sound = Common.Button(options.gameObject, "ButtonSound", "Sound", null);
            Set(options, "musicButton", music);
            Set(options, "soundButton", sound);
            Set(options, "musicIcon", music.GetComponent<Image>());
            Set(options, "sfxIcon", sound.GetComponent<Image>());
            var musicIcons = new Sprite[4];
            var soundIcons = new Sprite[4];
            for (int level = 0; level < 4; level++)
            {
                musicIcons[level] = Resources.Load<Sprite>("Sprites/Options/Music" + level);
                soundIcons[level] = Resources.Load<Sprite>("Sprites/Options/Sound" + level);
            }
            Set(options, "musicIcons", musicIcons);
            Set(options, "soundIcons", soundIcons);
            Set(options, "versionText", Common.Text(options.gameObject, "Version", ""));
            var contact = Common.Button(options.gameObject, "ButtonContactUs", "Contact us", null);
            Wire(contact, "onClick", Add(contact.gameObject, "ContactUsBtn"), "ShowWebView");
            Set(options, "contactUsButton", contact);
            var facebook = Common.Button(options.gameObject, "ButtonFacebookConnect", "Connect", null);
            Set(options, "facebookConnectButton", facebook);
            Wire(facebook, "onClick", FacebookFacade(options), "Loggin");
            Wire(Common.Button(options.gameObject, "ButtonOptionsClose", "Close", null), "onClick", screens, "Hide", "Panel Options");
        }

        /// <summary>
        /// The profile screen and the menu button that opens it: the Facebook name and picture, the
        /// level, the account's statistics, the last location played and the collection of the
        /// locations' dice, one entry each.
        /// </summary>
        static void Profile(GameObject canvas, Component screens, Component menu)
        {
            var profile = Common.Screen(canvas, "Panel Profile", "Zalnorel.Backgammon.UI.ProfileScreen");
            Wire(Common.Button(menu.gameObject, "ButtonProfile", "Profile", null), "onClick", screens, "Show", "Panel Profile");
            var name = Obj("Name", profile.transform);
            Add<TMPro.TextMeshProUGUI>(name);
            Add(name, "Zalnorel.Backgammon.UI.ProfileName");
            var picture = Add(Obj("Picture", profile.transform), "Zalnorel.Backgammon.UI.ProfileImage");
            Set(picture, "imageToChange", Add<Image>(picture.gameObject));
            var level = Obj("Level", profile.transform);
            Add<TMPro.TextMeshProUGUI>(level);
            Add(level, "LevelText");
            foreach (var (field, label) in new[] { ("totalScore", "TotalScore"), ("winsText", "Wins"), ("defeatText", "Losses"),
                ("coinsText", "Coins"), ("timePlayedText", "TimePlayed"), ("pointsForfeitedText", "PointsForfeited") })
            {
                Set(profile, field, Common.Text(profile.gameObject, label, ""));
            }
            foreach (var (field, image) in new[] { ("backgroundLastLocation", "LastLocationBack"), ("textLastLocation", "LastLocationText"),
                ("prefferedLocationImage", "PreferredLocation") })
            {
                Set(profile, field, Add<Image>(Obj(image, profile.transform)));
            }

            var dice = Add(Obj("DiceCollection", profile.transform), "DiceCollectionOrganizer");
            var content = Add<RectTransform>(Obj("Content", dice.transform));
            Set(dice, "dieCollectionPrefab", Resources.Load<GameObject>("Prefabs/ProfileDieCollection"));
            Set(dice, "listParent", content.gameObject);
            Set(dice, "container", content);
            Wire(Common.Button(profile.gameObject, "ButtonProfileClose", "Close", null), "onClick", screens, "Hide", "Panel Profile");
        }

        /// <summary>
        /// The incentive panel's Connect button: FacebookFacade signs in with Facebook; a sign-in
        /// grants the incentive's prizes and closes the panel.
        /// </summary>
        static void FacebookConnect(Component screens, Component incentive, Component incentivizer)
        {
            var facade = FacebookFacade(incentive);
            Wire(Common.Button(incentive.gameObject, "ButtonIncentiveConnect", "Connect", null), "onClick", facade, "IncentivizedLoggin");
            Wire(facade, "onIncentivizedLoggedIn", incentivizer, "GrantPrizes");
            Wire(facade, "onIncentivizedLoggedIn", screens, "Hide", "Panel FacebookIncentive");
        }

        /// <summary>
        /// A screen's FacebookFacade with its "Connecting" note (hidden at start), shown while the
        /// sign-in runs and hidden again when it fails.
        /// </summary>
        static Component FacebookFacade(Component screen)
        {
            var facade = Add(screen.gameObject, "FacebookFacade");
            var connecting = Obj("Connecting", screen.transform);
            Common.Text(connecting, "Text", "Connecting to Facebook");
            Add(connecting, "FacebookButtonSupport");
            Wire(facade, "onLoginProcessStarted", connecting, "SetActive", true);
            Wire(facade, "onLoadingFacebookFailed", connecting, "SetActive", false);
            return facade;
        }

        /// <summary>
        /// The free coins on the main menu: the currency drip's collect button with its amount, the
        /// video that skips the drip's wait, and the rewarded video button (shown while a video is
        /// loaded) whose completed ad has the coin giver grant its coins.
        /// </summary>
        static void FreeCoins(GameObject menu)
        {
            // Both drip calls are static and take a rewards handler; the coins reach the display
            // through the inventory reload that follows a collection.
            var collect = Common.Button(menu, "ButtonFreeCoins", "", () => CurrencyDripManager.Collect(rewards => { }));
            Add(collect.transform.Find("Label").gameObject, "CurrencyDripAmountLabel");
            Common.Button(menu, "ButtonSkipWait", "Watch a video to collect now", () => CurrencyDripManager.ShowCVA(rewards => { }));

            var video = Common.Button(menu, "ButtonWatchVideo", "", null);
            var ad = Add(video.gameObject, "Zalnorel.Backgammon.UI.PlayRewardedAdButton");
            Set(ad, "coinsText", video.transform.Find("Label").GetComponent<TMPro.TextMeshProUGUI>());
            Wire(video, "onClick", ad, "ShowVideo");
            var giver = Add(Obj("CoinGiver", menu.transform), "Zalnorel.Backgammon.CoinGiver");
            Wire(ad, "OnAdCompletion", giver, "GiveCoins");
        }

        /// <summary>
        /// The tutorial screen that follows the tutorial's match: a dialog with its title and
        /// message, the skip button that closes the dialog and the tap button that closes the screen.
        /// </summary>
        static void PlayTutorial(GameObject canvas, Component screens, Component director)
        {
            var screen = Common.Screen(canvas, "Panel Tutorial", "Zalnorel.Backgammon.UI.TutorialScreen");
            var dialog = Obj("Dialog", screen.transform);
            Set(screen, "dialogPanel", dialog);
            Set(screen, "windowTitleText", Common.Text(dialog, "Title", "Tutorial complete"));
            Set(screen, "messageText", Common.Text(dialog, "Message", "You know the moves now. Pick a location to play your first match."));
            Set(screen, "skipButton", Common.Button(dialog, "ButtonTutorialSkip", "Skip", null));
            var tap = Common.Button(screen.gameObject, "ButtonTutorialTap", "Tap to continue", null);
            Wire(tap, "onClick", screens, "Hide", "Panel Tutorial");
            Set(screen, "tapButton", tap);
            Wire(director, "OnPlayTutorialShow", screens, "Show", "Panel Tutorial");
        }

        /// <summary>
        /// The game-over screen's result picture: one sprite for each way a match ends, picked by
        /// GameOverImageController (blank placeholders named after the result).
        /// </summary>
        static void ResultPicture(GameObject result)
        {
            var controller = result.GetComponent(FindType("Zalnorel.Backgammon.UI.GameOverImageController"));
            foreach (var (field, sprite) in new[] { ("lost", "Lost"), ("victory", "Victory"), ("gammon", "Gammon"), ("backgammon", "Backgammon") })
            {
                Set(controller, field, Resources.Load<Sprite>("Sprites/GameOver/" + sprite));
            }
        }

        /// <summary>
        /// The button that opens the debug console (Prefabs/Dialogs/DebugConsole); DebugController
        /// shows it only on the dev title.
        /// </summary>
        static void DebugConsoleButton(GameObject canvas)
        {
            var button = Common.Button(canvas, "ButtonDebugConsole", "Debug", null);
            Wire(button, "onClick", Add(button.gameObject, "DebugConsoleButton"), "OpenConsole");
            var controller = Add(Obj("DebugController", canvas.transform), "DebugController");
            Set(controller, "debugButton", button.gameObject);
        }

        /// <summary>
        /// The in-app store and the menu's button to it: the power-ups and, expanded, the coin packs,
        /// whose displays make a panel from their template per product; the bundles laid out in the
        /// screen; the checkout with its loading mark and the popups it opens when a purchase
        /// succeeds, is the first one paid, or fails (short of coins, the coin packs show).
        /// </summary>
        static Component Store(GameObject canvas, Component screens, Component menu)
        {
            Wire(Common.Button(menu.gameObject, "ButtonStore", "Store", null), "onClick", screens, "Show", "Panel Store");
            var store = Common.Screen(canvas, "Panel Store", "Zalnorel.Backgammon.UI.InAppScreen");
            Common.Text(store.gameObject, "Title", "Store");
            var checkout = Common.StoreCheckout(store, out var expandable);
            Wire(Common.Button(((Component)Get(expandable, "normalStore")).gameObject, "ButtonStoreCoins", "Coins", null), "onClick", expandable, "ExpandStore");
            var bundles = Common.StoreDisplay(checkout, "Bundles", "StaticStoreDisplay", "Bundles", "BundlePanel");
            for (int i = 0; i < 2; i++)
            {
                Object.Instantiate((GameObject)Get(bundles, "panelToDisplay"), (Transform)Get(bundles, "conteiner"));
            }
            Wire(Common.Button(store.gameObject, "ButtonStoreClose", "Close", null), "onClick", screens, "Hide", "Panel Store");

            var success = Common.Screen(canvas, "Panel PurchaseSuccess", "AnimatorScreen");
            Common.Text(success.gameObject, "Text", "Thank you for your purchase!");
            var popup = Add(success.gameObject, "SuccessPopupSupport");
            Set(popup, "imageRef", Add<Image>(Obj("Item", success.transform)));
            foreach (var (field, sprite) in new[] { ("wildDice", "WildDice"), ("reRoll", "Reroll"), ("doubleSix", "DoubleSix"), ("doubleXP", "DoubleXP") })
            {
                Set(popup, field, Resources.Load<Sprite>("Sprites/Store/" + sprite));
            }
            Set(popup, "screenManager", screens);
            var ok = Common.Button(success.gameObject, "ButtonPurchaseSuccessOk", "OK", null);
            Wire(ok, "onClick", popup, "Collect");
            Wire(ok, "onClick", popup, "CheckIfHide");
            Set(checkout, "successPopupSupport", popup);
            Wire(checkout, "onPurchaseComplete", screens, "Show", "Panel PurchaseSuccess");

            var first = Common.Screen(canvas, "Panel FirstPurchase", "AnimatorScreen");
            Common.Text(first.gameObject, "Text", "Thank you for your first purchase!");
            Set(checkout, "firstPurchasePopup", Add(first.gameObject, "FirstPurchaseGift"));
            Wire(Common.Button(first.gameObject, "ButtonFirstPurchaseOk", "OK", null), "onClick", screens, "Hide", "Panel FirstPurchase");
            Wire(checkout, "onFirstPurchaseComplete", screens, "Show", "Panel FirstPurchase");

            var failed = Common.Screen(canvas, "Panel PurchaseFailed", "AnimatorScreen");
            Common.Text(failed.gameObject, "Text", "The purchase did not go through.");
            Wire(Common.Button(failed.gameObject, "ButtonPurchaseFailedOk", "OK", null), "onClick", screens, "Hide", "Panel PurchaseFailed");
            Wire(checkout, "onFailToPurchase", screens, "Show", "Panel PurchaseFailed");
            return checkout;
        }

        /// <summary>
        /// The special offers: the side panel's offer button, which OfferBanner shows while the
        /// player holds the new-player offer, with its time left. A tap opens the offer's dialog
        /// (SpecialOfferManager, from the side banner), which OfferAutomaticDisplay also opens once a
        /// session when the menu shows and the store is ready.
        /// </summary>
        static void Offers(Component menu, Component checkout)
        {
            var offers = FindType("SpecialOfferManager");
            var trigger = FindType("SpecialOfferTrigger");
            UnityEngine.Events.UnityAction Show(string name) => () =>
                offers.GetMethod("Show", new[] { trigger, typeof(System.Action) }).Invoke(null, new[] { System.Enum.Parse(trigger, name), null });

            var banner = Add(Obj("OfferBanner", menu.transform), "Zalnorel.Backgammon.OfferBanner");
            var side = Obj("SidePanel", banner.transform);
            var button = Common.Button(side, "ButtonOffer", "Special offer", Show("Skyscraper"));
            button.gameObject.SetActive(false);
            var timer = Obj("TimeLeft", button.transform);
            Add<TMPro.TextMeshProUGUI>(timer);
            Add(timer, "Zalnorel.Backgammon.UI.DailyPromotionsTimer");
            var crossPromotion = Obj("CrossPromotionBanners", side.transform);
            crossPromotion.SetActive(false);
            Set(banner, "offerButton", button.gameObject);
            Set(banner, "crossPromotionBanners", crossPromotion);
            Set(banner, "SidePanel", side);
            CrossPromotion(banner, crossPromotion);

            var automatic = Add(Obj("OfferAutomaticDisplay", menu.transform), "Zalnorel.Backgammon.OfferAutomaticDisplay");
            Set(automatic, "store", checkout);
            On(automatic, "onShow", Show("FirstGrant"));
        }

        /// <summary>
        /// The cross promotion that OfferBanner shows in the offer's place from its level on: the
        /// promoted game's picture, whose tap opens its store page.
        /// </summary>
        static void CrossPromotion(Component banner, GameObject banners)
        {
            var button = Common.Button(banners, "ButtonCrossPromotion", "", null);
            button.gameObject.SetActive(false);
            var opener = Add(button.gameObject, "StoreOpener");
            var container = Add(button.gameObject, "CrossPromotionContainer");
            Set(container, "imageRef", button.GetComponent<Image>());
            Set(container, "defaultImage", Resources.Load<Sprite>("CrossPromotion/Default"));
            Wire(button, "onClick", opener, "OpenLink");
            Set(banner, "crossPromotionContainer", container);
        }

        /// <summary>
        /// The daily goals: the menu's button to their screen, the three goals with their progress
        /// and share of the prize bar, the bar's prize box to open once it is full, the prize shown
        /// once granted, and the time left until the next goals.
        /// </summary>
        static void DailyGoals(GameObject canvas, Component screens, Component menu, Component director)
        {
            var open = Common.Button(menu.gameObject, "ButtonDailyGoals", "Daily goals", null);
            Wire(open, "onClick", screens, "Show", "Panel DailyGoals");

            var panel = Common.Screen(canvas, "Panel DailyGoals", "AnimatorScreen");
            Common.Text(panel.gameObject, "Title", "Daily goals");
            var group = Add<CanvasGroup>(panel.gameObject);
            var visual = Add(panel.gameObject, "DailyGoalsVisual");
            var sliders = new List<Slider>();
            var descriptions = new List<TMPro.TextMeshProUGUI>();
            var percentages = new List<TMPro.TextMeshProUGUI>();
            var amounts = new List<TMPro.TextMeshProUGUI>();
            var gathered = new List<GameObject>();
            var completed = new List<GameObject>();
            var animations = new List<Animation>();
            for (int i = 1; i <= 3; i++)
            {
                var goal = Obj("Goal" + i, panel.transform);
                descriptions.Add(Common.Text(goal, "Description", ""));
                amounts.Add(Common.Text(goal, "Amount", ""));
                percentages.Add(Common.Text(goal, "Share", ""));
                sliders.Add(Add<Slider>(Obj("Slider", goal.transform)));
                completed.Add(Common.Text(goal, "Completed", "Completed!").gameObject);
                gathered.Add(Common.Text(goal, "Gathered", "Added to the prize bar").gameObject);
                var animation = Add<Animation>(goal);
                Clip(animation, "Anim_Goal_Refill", 0.5f, false);
                animations.Add(animation);
            }
            Set(visual, "goalSliders", sliders);
            Set(visual, "goalDescriptions", descriptions);
            Set(visual, "goalPercentages", percentages);
            Set(visual, "goalAmounts", amounts);
            Set(visual, "goalGatheredFeedbacks", gathered);
            Set(visual, "goalCompletedFeedbacks", completed);
            Set(visual, "goalAnimations", animations);
            Set(visual, "refillGoalAnimName", "Anim_Goal_Refill");

            var bar = Obj("PrizeBar", panel.transform);
            Set(visual, "prizeBoxSlider", Add<Slider>(bar));
            Set(visual, "prizeBoxPercentage", Common.Text(bar, "Percentage", ""));
            var box = Common.Button(panel.gameObject, "ButtonPrizeBox", "Open the prize box", null);
            Wire(box, "onClick", box.gameObject, "SetActive", false);
            Wire(box, "onClick", visual, "RequestOpenPrizeBox");
            Set(visual, "prizeBoxButton", box.gameObject);

            // The prize popup: what the box held, filled once the prize is granted.
            var popup = Obj("PrizePopup", panel.transform);
            popup.SetActive(false);
            var prizes = Add(panel.gameObject, "GenericPrizePopup");
            Set(prizes, "prizeBoxItemContainer", Obj("Items", popup.transform));
            Set(prizes, "prizeBoxItemPrefab", Resources.Load<GameObject>("Prefabs/PrizeBoxItem"));
            Set(visual, "prizePopup", prizes);
            Wire(visual, "OnPrizePopupStart", popup, "SetActive", true);
            Wire(visual, "OnPrizePopupEnd", popup, "SetActive", false);

            var loading = Common.Text(panel.gameObject, "Loading", "Loading...").gameObject;
            loading.SetActive(false);
            Wire(visual, "OnLoadingActivated", loading, "SetActive", true);
            Wire(visual, "OnLoadingDeactivated", loading, "SetActive", false);
            Wire(visual, "OnInteractionBlocked", group, "interactable", false);
            Wire(visual, "OnInteractionUnblocked", group, "interactable", true);
            Wire(visual, "OnShowXPFill", director, "AddExperienceToPlayerFromItem");
            Wire(visual, "OnFreeXPUnlocks", director, "BootstrapUnlocksPostXPItemGained", false);

            // The time left until new goals, or why none come yet.
            var timerGo = Obj("Timer", panel.transform);
            Add<TMPro.TextMeshProUGUI>(timerGo);
            var timer = Add(timerGo, "Zalnorel.Backgammon.UI.DailyGoalsTimer");
            Set(timer, "normalPrefixTextObj", Common.Text(panel.gameObject, "NextGoals", "New goals in").gameObject);
            Set(timer, "timerStateAlternateText", Common.Text(panel.gameObject, "TimerState", ""));

            var close = Common.Button(panel.gameObject, "ButtonDailyGoalsClose", "Close", null);
            Wire(close, "onClick", screens, "Hide", "Panel DailyGoals");
            Wire(close, "onClick", visual, "CheckXPFillUnlocks");
        }

        /// <summary>
        /// The level-up prize box of the end-of-match flow: filled when the server grants a level's
        /// prize, shown at its step of the flow, and closed by its button, which hands the flow on.
        /// </summary>
        static void PrizeBox(GameObject canvas, Component screens, Component director)
        {
            var panel = Common.Screen(canvas, "Panel PrizeBox", "AnimatorScreen");
            Common.Text(panel.gameObject, "Title", "Level up! Your prize:");
            var box = Add(panel.gameObject, "PrizeBoxScreen");
            Set(box, "levelingScreenDirector", director);
            foreach (var (field, asset) in new[] { ("wildDice", "WildDice"), ("doubleSix", "DoubleSix"), ("reroll", "Reroll"), ("doubleXP", "DoubleXP") })
            {
                var powerUp = Resources.Load<ScriptableObject>("Data/PowerUps/" + asset);
                Set(box, field, powerUp);
                var unlocked = Common.Text(panel.gameObject, "Unlocked" + asset, Get(powerUp, "description") + " unlocked!").gameObject;
                unlocked.SetActive(false);
                Set(box, field + "UnlockPanel", unlocked);
            }
            var prizeName = Common.Text(panel.gameObject, "PowerUp", "");
            var localized = Add(prizeName.gameObject, "LocalizedText");
            Set(localized, "textMesh", prizeName);
            Set(box, "prize1Name", localized);
            Set(box, "prize1Amount", Common.Text(panel.gameObject, "PowerUpAmount", ""));
            Set(box, "prize1Image", Add<Image>(Obj("PowerUpImage", panel.transform)));
            Set(box, "prize2Name", Common.Text(panel.gameObject, "Coins", ""));

            Set(director, "prizeBoxScreen", box);
            Set(director, "prizeBoxAnimatorScreen", panel);
            Set(director, "openNormalAnim", "Anim_PrizeBox_Open");
            Set(director, "openUnlockAnim", "Anim_PrizeBox_Open_Unlock");
            Wire(director, "OnPrizeBoxShow", screens, "Show", "Panel PrizeBox");
            var collect = Common.Button(panel.gameObject, "ButtonPrizeBoxCollect", "Collect", null);
            Wire(collect, "onClick", screens, "Hide", "Panel PrizeBox");
            Wire(collect, "onClick", box, "FinishPrizeBoxScreen");
        }

        /// <summary>The location list scrolls; the director glides it to a location it unlocks.</summary>
        static void LocationScroll(Component menu, Component director)
        {
            var scrollRect = Add<ScrollRect>(menu.gameObject);
            scrollRect.content = Add<RectTransform>(menu.transform.Find("LocationGrid").gameObject);
            var scrolling = Add(menu.gameObject, "Zalnorel.Backgammon.UI.SnapScrolling");
            Set(scrolling, "scrollRect", scrollRect);
            Set(director, "scrolling", scrolling);
        }

        static object FindObject(string typeName)
        {
            return Object.FindObjectOfType(FindType(typeName));
        }
    }
}
