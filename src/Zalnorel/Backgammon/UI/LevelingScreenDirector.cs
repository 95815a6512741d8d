/*
 * Runs the end-of-game screen as a queue of steps. Events from User (experience gained, goals
 * updated, prize given) and the location and review checks each add an EventFlowHelper with a
 * priority; ExecuteNextEventOnFlow sorts the queue and runs the lowest first: XP slider 1,
 * location box 2, location slider 3, prize box 4, unlocks 5, review 6. Each step runs only when
 * something calls ExecuteNextEventOnFlow again. When the queue is empty the screen hides and the
 * ending actions pick the play tutorial, the daily login bonus or the Facebook incentivizer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zalnorel.Backgammon.LevelingSystem;
using Zalnorel.Backgammon.Review;

namespace Zalnorel.Backgammon.UI {

    [RequireComponent(typeof(ScreenManager))]
    public class LevelingScreenDirector : MonoBehaviour {

        /// <summary>
        /// Static, so it survives scene loads; set by testEndGame, the offline FTUE result or any
        /// caller, since it is public, and cleared once the screen is shown.
        /// </summary>
        public static bool NeedToShow = false;

        private class EventFlowHelper : IComparable<EventFlowHelper> {
            public readonly EndFlowEventArgs args;
            public EventHandler<EndFlowEventArgs> func;
            public EventFlowHelper(EndFlowEventArgs args, EventHandler<EndFlowEventArgs> func) {
                this.args = args;
                this.func = func;
            }
            /// <summary>
            /// Ascending by priority, so smaller numbers run first; List.Sort is not stable, so
            /// steps sharing a priority, such as several unlocks at 5, may run in any order.
            /// </summary>
            public int CompareTo (EventFlowHelper other) {
                return args.priority.CompareTo(other.args.priority);
            }
        }
        private class EndFlowEventArgs : EventArgs {
            public readonly uint priority;
            public string newLocationId;
            public int newLevel;
            public float currentProgressionForXP;
            public float locationProgression;
            public float locationOld;
            public EndFlowEventArgs(uint priority) {
                this.priority = priority;
            }
        }

        [Header("Screens To Show")]
        [SerializeField] private AnimatorScreen screenToShow;
        [SerializeField] private AnimatorScreen screenToShowXPItem;
        
        [Header("References")]
        [SerializeField] private DailyLoginBonusManager dailyLoginBonusManager;

        [SerializeField] private Animator animator;
        [SerializeField] private MainMenuScreen mainMenu;

        [SerializeField] private LevelSlider LevelSlider;
        [SerializeField] private BoxLocationSlider LocationSlider;
        [SerializeField] private SnapScrolling scrolling;
        [SerializeField] private bool testEndGame;

        [Header("Prize Boxes")]
        [SerializeField] private PrizeBoxScreen prizeBoxScreen;
        [SerializeField] private AnimatorScreen prizeBoxAnimatorScreen;
        [SerializeField] private string openNormalAnim;
        [SerializeField] private string openUnlockAnim;
        [SerializeField] private UnityEvent OnPrizeBoxShow;

        [Header("Tutorials")]
        [SerializeField] private UnityEvent OnPlayTutorialShow;

        private PlayerInventory inventory;

        private ScreenManager screenManager;
        private User user;
        private List<EventFlowHelper> ExecutionOrder;
        private string lastPrizeBundleID;

        [SerializeField] private UnityEvent OnGameOverScreenStart;
        [SerializeField] private UnityEvent OnGameOverScreenEnd;

        private bool dailyLoginBonusFlow = false;

        private void Awake () {
            ExecutionOrder = new List<EventFlowHelper>();
            screenManager = GetComponent<ScreenManager>();

            // Set here, before Start reads it, so the testEndGame flag starts the end-game flow.
            if (testEndGame) {
                NeedToShow = true;
            }
            
        }

        private void Start () {
            user = User.Instance;
            inventory = user.Inventory;
            // The offline FTUE result is applied before NeedToShow is checked so that it can turn
            // the flow on.
            FilterOfflineFTUE();
            if (NeedToShow) {
                BootstrapEndGame();
            } else {
                // With no end-game flow the daily login bonus is set up at once; otherwise it
                // waits for EndingCheckActions.
                dailyLoginBonusManager.Setup();
            }
        }

        private void OnEnable () {
            if(User.Instance != null && User.Instance.GetPlayerLevelObject() != null){
                // The prize handler is attached only if User and its level object already exist
                // when the component is enabled; OnEnable runs before Start, so this does not use
                // the user field.
                User.Instance.GetPlayerLevelObject().onPrizeGiven += OnPrizeGiven;
            }
        }

        private void OnDisable () {
            if(User.Instance != null && User.Instance.GetPlayerLevelObject() != null){
                User.Instance.GetPlayerLevelObject().onPrizeGiven -= OnPrizeGiven;
            }
        }

        private void OnPrizeGiven(string prizeBundleID)
        {
            lastPrizeBundleID = prizeBundleID;
            PopulatePrizeBoxes();
        }

        #region INIT
        private void FilterOfflineFTUE () {
            // Stored JSON is applied once: on a parse failure or a null result it returns with the
            // string left in place, otherwise the string is cleared before any state changes.
            if(LocalUserSettings.OfflineFTUE != null && LocalUserSettings.OfflineFTUE != string.Empty){
                OfflineFTUE ftue = null;
                try{
                    ftue = JsonUtility.FromJson<OfflineFTUE>(LocalUserSettings.OfflineFTUE);
                }catch (Exception e){
                    Debug.Log("Unable to convert JSON for OfflineFTUE. Aborting. " + e.ToString());
                    return;
                }
                
                if (ftue == null) {
                    return;
                }

                LocalUserSettings.OfflineFTUE = string.Empty;
                LevelConfig config = PlayFabManager.TitleData.levelConfig;

                // Example: an xpPerFTUEGame of 12.7 grants 12 XP.
                LevelingController.Instance.EarnedXP = Mathf.FloorToInt(config.xpPerFTUEGame);
                NeedToShow = true;
                LevelingController.Instance.win_Type = ftue.winType;
                // Every win type other than LOST counts as a win and adds the base victory value
                // to the total score.
                if (ftue.winType == WinType.LOST) {
                    User.Instance.IncrementLosses();
                    User.Instance.AddToTotalPointsForfeited(ftue.baseVictoryValue);
                } else {
                    User.Instance.IncrementWins();
                    User.Instance.AddToTotalScore(ftue.baseVictoryValue);
                }
            }
        }
        public void BootstrapEndGame (EndGameDebugHelper helper = null) {
            // testEndGame takes precedence over a passed helper; either way the helper's counters
            // and location go to PlayerPrefs, where UpdateGoals reads them.
            if (testEndGame) {
                SetValuesOnPlayerPrefs(EndGameDebugHelper.DefaultHelper());
                NeedToShow = true;
            } else if (helper != null) {
                SetValuesOnPlayerPrefs(helper);
                NeedToShow = true;
            }
            // The helper passed on is the argument, not the default one, so with testEndGame and
            // no argument the XP comes from LevelingController.EarnedXP.
            StartCoroutine(InitLogicUpdates(helper));
            // Called by name, so renaming StartShowingEvents stops it being called; it shows the
            // screen on the same 0.5 second delay as the logic updates, and neither one starts the
            // queue.
            Invoke("StartShowingEvents", 0.5f);
        }

        public void BootstrapUnlocksPostXPItemGained (bool _dailyLoginBonusFlow) {
            dailyLoginBonusFlow = _dailyLoginBonusFlow;
            // The flag is read later by EndingCheckActions to choose between the daily bonus setup
            // and the Facebook incentivizer.
            StartCoroutine(InitXPFromItem());
        }
        
        IEnumerator InitLogicUpdates (EndGameDebugHelper helper) {
            yield return new WaitForSeconds(0.5f);
            // XP is added before CheckForNewLocation so unlocks are judged on the new level.
            AddExperienceToPlayer(helper);
            UpdateGoals();
            CheckForNewLocation(null, null);
        }

        IEnumerator InitXPFromItem () {
            yield return new WaitForSeconds(0.5f);
            if (ReviewManager.ShouldShowReview(user.GetPlayerLevel())) {
                AddReviewRequest();
            }
            CheckForNewLocation( null, null);
            // Unlike the end-game path, this one starts the queue itself; the XP slider for an
            // item is driven directly by AddExperienceToPlayerFromItem instead of being queued.
            ExecuteNextEventOnFlow();
        }

        private void StartShowingEvents () {
            OnGameOverScreenStart.Invoke();
            screenManager.Show(screenToShow);
            NeedToShow = false;
        }
        #endregion

        #region EVENTFLOW
        public void ExecuteNextEventOnFlow () {
            // An empty queue ends the flow; otherwise the lowest-priority step is removed before
            // it runs, so a step that calls back here moves on to the next one.
            if (ExecutionOrder.Count == 0) {
                EndFlow();
                Debug.Log("endFLow");
            } else {
                ExecutionOrder.Sort();
                EventFlowHelper next = ExecutionOrder[0];
                Debug.Log("nextEvent : " + next.func.Method.Name );
                ExecutionOrder.RemoveAt(0);

                next.func.Invoke(this, next.args);
            }
        }
        #endregion

        #region XP

        private void AddExperienceToPlayer (EndGameDebugHelper helper) {
            // Attached before AddExperience so an event raised during that call is caught; the
            // handler removes itself after one call.
            user.onExperienceGained += AddEventLevel;
            if (helper != null) {
                user.AddExperience(helper.XP);
            } else {
                user.AddExperience(LevelingController.Instance.EarnedXP);
            }

            // Checked after XP is added, so the review decision uses the new level.
            if (ReviewManager.ShouldShowReview(user.GetPlayerLevel())) {
                AddReviewRequest();
            }
        }

        public void AddExperienceToPlayerFromItem () {
            user.onExperienceGained += AddEventLevelFromItem;
            user.AddExperience(LevelingController.Instance.EarnedXP);
        }

        private void AddEventLevel (int newLevel, float progression) {
            user.onExperienceGained -= AddEventLevel;
            Debug.Log("AddEventLevel");
            EndFlowEventArgs args = new EndFlowEventArgs(1 /* priority */);
            args.newLevel = newLevel;
            args.currentProgressionForXP = progression;
            ExecutionOrder.Add(new EventFlowHelper(args, ShowExperienceSlider));
        }

        private void AddEventLevelFromItem (int newLevel, float progression) {
            user.onExperienceGained -= AddEventLevelFromItem;
            ShowExperienceSliderFromItem(newLevel, progression);
        }

        private void ShowExperienceSlider (object sender, EndFlowEventArgs args) {
            LevelSlider.UpdateSlider(args.newLevel, args.currentProgressionForXP, false);
        }

        private void ShowExperienceSliderFromItem (int newLevel, float currentProgressionForXP) {
            LevelSlider.UpdateSlider(newLevel, currentProgressionForXP, true);
        }

        #endregion

        #region LOCATIONS

        private void UpdateGoals () {
            string currentLocation = PlayerPrefs.GetString("LastLocation");
            Location location = LocationGoalManager.Instance.GetLocation(currentLocation);
            // The location is looked up before this check, but tutorial games return here without
            // reading counters or updating goals.
            if (currentLocation == "0.Tutorial") {
                return;
            }
            int moves = PlayerPrefs.GetInt("move", 0);
            int hits = PlayerPrefs.GetInt("hit", 0);
            int recovers = PlayerPrefs.GetInt("recover", 0);
            int blocks = PlayerPrefs.GetInt("block", 0);

            bool victory = LevelingController.Instance.win_Type != WinType.LOST;

            // Only an unmastered location gets the handler, so a mastered one queues no location
            // slider steps while its goals are still updated.
            if (!location.Mastered) {
                user.onGoalUpdated += AfterGoalsUpdated;
            }

            user.UpdateGoals( currentLocation , moves, hits, recovers, blocks, victory);
        }

        private void AfterGoalsUpdated (float progression, float oldProgression, string location) {
            user.onGoalUpdated -= AfterGoalsUpdated;

            Debug.Log("AfterGoalsUpdated");
            EndFlowEventArgs args = new EndFlowEventArgs( 2 /* priority */);
            // Two steps are queued: 2 plays the box animation and 3 moves the location slider from
            // oldProgression to progression.
            ExecutionOrder.Add( new EventFlowHelper(args, ShowLocationSlider));

            args = new EndFlowEventArgs( 3 /* priority */);
            args.locationOld = oldProgression;
            args.locationProgression = progression;
            ExecutionOrder.Add( new EventFlowHelper(args, UpdateLocationSlider));
        }

        private void ShowLocationSlider (object sender, EndFlowEventArgs args) {
            animator.Play("Anim_GameOver_Box");
        }

        private void UpdateLocationSlider (object sender, EndFlowEventArgs args) {
            LocationSlider.UpdateSlider(args.locationProgression, args.locationOld);
        }

        /// <summary>
        /// Has EventHandler's shape but is called with nulls here. Queues one unlock step at
        /// priority 5 for each locked location whose UnlockLevel is at most the player level: at
        /// level 7 a locked location with UnlockLevel 5 is queued, one with 8 is not.
        /// </summary>
        private void CheckForNewLocation (object sender, EventArgs args) {
            List<Location> locations = LocationGoalManager.Instance.allLocations;
            int level = User.Instance.GetPlayerLevel();
            foreach (Location location in locations) {
                bool canBeUnlocked = location.UnlockLevel <= level;
                if (canBeUnlocked && location.Locked) {
                    var unlockArgs = new EndFlowEventArgs(5);
                    unlockArgs.newLocationId = location.levelID;
                    ExecutionOrder.Add( new EventFlowHelper(unlockArgs, UnlockLocation));
                }
            }
        }

        private void UnlockLocation (object sender, EndFlowEventArgs args) {
            List<Location> locations = LocationGoalManager.Instance.allLocations;
            // Sorts the shared allLocations list in place, so its order changes for every other
            // reader; the index found in that order picks the scroll panel.
            locations.Sort();

            for(int i = 0 ; i < locations.Count; i++){
                Location location = locations[i];

                if (location.levelID == args.newLocationId) {

                    scrolling.GoToLocationPanel(i);
                    break;
                }
            }

            // The unlock runs even when no location matched the ID and no scroll happened.
            mainMenu.UnlockLocation(args.newLocationId);

        }
        #endregion

        #region Review
        private void AddReviewRequest () {
            EndFlowEventArgs args = new EndFlowEventArgs( 6 /* priority */);
            ExecutionOrder.Add( new EventFlowHelper( args, ShowReviewRequest));
        }

        private void ShowReviewRequest (object sender, EndFlowEventArgs args) {
            // ExecuteNextEventOnFlow is passed as the callback, so the flow moves on when the
            // review presentation calls it.
            ReviewManager.ShowReviewPresentation( ExecuteNextEventOnFlow);
        }
        #endregion

        #region ENDING
        IEnumerator Hide () {
            animator.Play("Anim_Menu_Off");

            // Waits for the current screen's transition to finish, then two more frames before
            // hiding.
            while (screenManager.Current.Transition) {
                yield return null;
            }
            yield return null;
            yield return null;
            screenManager.Hide();
            OnGameOverScreenEnd.Invoke();
            EndingCheckActions();
        }

        private void EndFlow () {
            // When another screen is current nothing hides and EndingCheckActions does not run.
            if (screenManager.Current == screenToShow || screenManager.Current == screenToShowXPItem) {

                StartCoroutine(Hide());
            }
        }

        private void EndingCheckActions(){
            // A pending play tutorial takes precedence and skips both daily bonus actions.
            if (AppController.playTutorialReady) {
                AppController.playTutorialReady = false;
                ShowPlayTutorial(null,null);
            } else if(!dailyLoginBonusFlow){
                dailyLoginBonusManager.Setup();
            } else if(dailyLoginBonusFlow){
                dailyLoginBonusManager.CallFacebookIncentivizer();
            }
            // Reset so the next flow defaults to the daily bonus setup.
            dailyLoginBonusFlow = false;
        }
        #endregion

        #region PrizeBox
        private void PopulatePrizeBoxes () {
            // Needs an assigned prize box screen and a bundle ID other than string.Empty; the box
            // is filled now and shown later as the priority 4 step.
            if (prizeBoxScreen != null && lastPrizeBundleID != string.Empty) {
                prizeBoxScreen.PopulatePrizeBox(lastPrizeBundleID);

                EndFlowEventArgs args = new EndFlowEventArgs( 4 /* priority */);
                ExecutionOrder.Add( new EventFlowHelper( args, ShowPrizeBox));
            }
        }

        private void ShowPrizeBox (object sender, EndFlowEventArgs args) {
            CheckUnlockPopup();
            OnPrizeBoxShow.Invoke();
        }

        private void CheckUnlockPopup(){
            // The prize box screen is set to the unlock opening animation before the unlocked
            // power-up is filled in.
            prizeBoxAnimatorScreen.animationIn = openUnlockAnim;
            prizeBoxScreen.PopulateUnlockedPowerUp();
        }
        #endregion

        #region Tutorial
        private void ShowPlayTutorial (object sender, EndFlowEventArgs args) {
            OnPlayTutorialShow.Invoke();
        }
        #endregion

        #region TEST
        private static void SetValuesOnPlayerPrefs(EndGameDebugHelper helper)
        {
            // Writes the keys UpdateGoals reads, so a helper can supply a game's counters and
            // location.
            PlayerPrefs.SetInt("move", helper.moved);
            PlayerPrefs.SetInt("hit", helper.hit);
            PlayerPrefs.SetInt("recover", helper.recovered);
            PlayerPrefs.SetInt("block", helper.blocked);
            PlayerPrefs.SetString("LastLocation", helper.locationId);
        }
        #endregion

    }
}
