/*
 * Runs the daily goals feature as a singleton that survives scene loads. Setup loads saved goals
 * through DailyGoalsData, then a day check decides whether used slots may be refilled, and
 * gameplay calls credit progress to matching active goals. Progress lives in the goal array shared
 * with DailyGoalsData, so it reaches storage only through SaveDailyGoalsData. Gathered goals fill
 * a prize bar. OpenPrizeBox evaluates a PlayFab drop table, grants the drawn item, and on success
 * raises popup events, queues any XP the item carries and raises a timeout event after a
 * configurable delay that the UI can hold open.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zalnorel.Backgammon.LevelingSystem;
using Zalnorel.Backgammon.Persistence;

namespace Zalnorel.Backgammon
{
    /// <summary>
    /// Marked serializable so Unity can show and wire these typed events in the inspector; the
    /// three classes only bind UnityEvent to a string, a list of slot indexes and a DailyGoal.
    /// </summary>
    [System.Serializable]
    public class BasicStringEvent : UnityEvent<string> { }

    [System.Serializable]
    public class BasicListIntEvent : UnityEvent<List<int>> { }

    [System.Serializable]
    public class BasicDailyGoalEvent : UnityEvent<DailyGoal> { }

    /// <summary>
    /// Other code reaches the manager through Instance, which stays null until the first Awake
    /// runs.
    /// </summary>
    public class DailyGoalsManager : MonoBehaviour
    {
        private static DailyGoalsManager _instance;
        private User user;

        private DailyGoalsData data;
        /// <summary>
        /// Set once the saved goals arrive; until then SaveDailyGoalsData writes nothing.
        /// </summary>
        private bool dataLoaded;

        [Header("Configs")]
        [SerializeField]
        float timeToHidePrizePopup;

        public UnityEvent OnDataLoaded;
        public UnityEvent OnStartDayCheck;
        public UnityEvent OnFinishDayCheck;

        public UnityEvent OnGoalsFilledFinished;
        public UnityEvent OnPrizeCollectedFailed;
        public UnityEvent OnPrizePopupsTimeout;
        public UnityEvent OnShowXPFill;
        public UnityEvent OnPrizeCollectedSuccess;
        public UnityEvent OnDayNotValid;

        /// <summary>
        /// Holds the raw value from the last day check, -1 when the AlwaysDailyGoals flag skips the
        /// server, and is overwritten with a fixed value after a successful refill.
        /// </summary>
        public long lastDayCheckResult;

        public BasicListIntEvent OnGoalsUpdated = new BasicListIntEvent();
        public BasicStringEvent OnPopulatePrizeBoxPopup = new BasicStringEvent();
        public BasicDailyGoalEvent OnGoalCompleted = new BasicDailyGoalEvent();


        /// <summary>
        /// Starts as three null slots and is replaced in DataLoaded by the array held in
        /// DailyGoalsData, so later slot replacements there show up here without copying.
        /// </summary>
        private DailyGoal[] currentDailyGoals = new DailyGoal[3];
        /// <summary>
        /// Turned on by a passing day check and never turned off here; CheckFillNewGoals does
        /// nothing before that.
        /// </summary>
        private bool readyToFill;
        /// <summary>
        /// While true, TimerToHidePrizePopup keeps waiting past its delay.
        /// </summary>
        private bool popupTimeHeld;

        private const string dropTableId = "DailyGoalsDropTable";
        /// <summary>
        /// Set when a granted prize carries XP; CheckIfXPFillQueued reads and clears it once.
        /// </summary>
        private bool freeXPUnlocks;

        //Messages
        private const string desc_play = "STRING_DAILYGOAL_PLAY";
        private const string desc_playMastered = "STRING_DAILYGOAL_PLAYMASTERED";
        private const string desc_win = "STRING_DAILYGOAL_WIN";
        private const string desc_hit = "STRING_DAILYGOAL_HIT";
        private const string desc_safePlays = "STRING_DAILYGOAL_SAFE";
        private const string desc_safePlays_2 = "STRING_DAILYGOAL_SAFE_2";
        private const string desc_lucky = "STRING_DAILYGOAL_LUCKY";
        private const string desc_roll = "STRING_DAILYGOAL_ROLL";
        private const string desc_roll_2 = "STRING_DAILYGOAL_ROLL_2";
        private const string desc_block = "STRING_DAILYGOAL_BLOCK";
        private const string desc_block_2 = "STRING_DAILYGOAL_BLOCK_2";
        private const string desc_useDouble6 = "STRING_DAILYGOAL_USEDOUBLE6";
        private const string desc_useWildDice = "STRING_DAILYGOAL_USEWILDDICE";
        //Additional
        private const string desc_atLocation = "STRING_DAILYGOAL_ATLOCATION"; //<Location Name>

        public static DailyGoalsManager Instance
        {
            get
            {
                return _instance;
            }
        }

        void Awake()
        {
            // A second instance destroys its own object and returns before DontDestroyOnLoad, so
            // the first instance keeps the role.
            if (_instance != null)
            {
                Destroy(this.gameObject);
                return;
            }
            else
            {
                _instance = this;
            }
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// DailyGoalsData.Setup reads its config from title data, so this must run once title data
        /// is available; loading is asynchronous and ends in DataLoaded.
        /// </summary>
        public void Setup()
        {
            user = User.Instance;

            data = new DailyGoalsData();
            data.Setup();
            data.LoadData(DataLoaded);
        }

        public DailyGoal[] GetCurrentGoals()
        {
            return currentDailyGoals;
        }

        public DailyGoalsData GetDailyGoalsData()
        {
            return data;
        }

        private void DataLoaded()
        {
            // Takes the loaded array itself, not a copy; before this point GetCurrentGoals returns
            // three null slots.
            currentDailyGoals = data.GetCurrentDailyGoals();
            dataLoaded = true;
            OnDataLoaded.Invoke();
            // The day check runs only after the goals and the loaded flag are in place, because a
            // passing check refills slots at once.
            CheckDayValidity();
        }

        public void SaveDailyGoalsData()
        {
            // Nothing is tracked before the goals load (the tutorial's match), so nothing is saved.
            if (dataLoaded)
            {
                data.SaveData();
            }
        }

        private void CheckFillNewGoals()
        {
            if (!readyToFill)
            {
                return;
            }

            // The listed slots are replaced and saved before this returns. The server call runs
            // only when a slot changed, yet OnGoalsUpdated fires even with an empty list.
            List<int> indexToFill = data.CheckFillNewGoals();
            if (indexToFill.Count > 0)
            {
                PlayFabManager.DailyGoalsFilled(DailyGoalsFilledFinished);
            }
            OnGoalsUpdated.Invoke(indexToFill);
        }

        /// <summary>
        /// Decides in priority order: any slot a refill would replace gives ReadyToRefill, then any
        /// fixed goal still held gives HasFixedSlots, then any completed goal gives
        /// HasCompletedSlots. For example, three random goals all Completed give HasCompletedSlots.
        /// </summary>
        public GoalSlotsStatus CheckGoalRefillAvailability()
        {
            // Only lists the slots a refill would replace; the refill itself waits for a passing
            // day check.
            List<int> indexToFill = data.CheckFillNewGoals(false);
            if (indexToFill.Count > 0)
            {
                return GoalSlotsStatus.ReadyToRefill;
            }

            // Null slots are always listed by CheckFillNewGoals, so the method has already
            // returned before these loops could read one.
            bool hasFixedSlots = false;
            for (int i = 0; i < currentDailyGoals.Length; i++)
            {
                if (currentDailyGoals[i].isFixed)
                {
                    hasFixedSlots = true;
                }
            }
            if (hasFixedSlots)
            {
                return GoalSlotsStatus.HasFixedSlots;
            }

            bool hasCompeltedSlots = false;
            for(int i = 0; i < currentDailyGoals.Length; i++)
            {
                if(currentDailyGoals[i].state == Persistence.GoalState.Completed)
                {
                    hasCompeltedSlots = true;
                }
            }

            if (hasCompeltedSlots)
            {
                return GoalSlotsStatus.HasCompletedSlots;
            }

            // Reached only when no slot was listed, fixed or completed.
            return GoalSlotsStatus.ReadyToRefill;
        }

        /// <summary>
        /// Callback of the server record of a refill. The count of goals completed since the last
        /// refill goes to analytics before it is reset to zero, since
        /// DailyGoalsData.CheckGoalCompleted keeps adding to that same counter.
        /// </summary>
        private void DailyGoalsFilledFinished(PlayFabError error)
        {
            if (error == null)
            {
                Debug.Log("Finished Filling Goals - TimeStamp Saved.");
                lastDayCheckResult = 10;
                OnGoalsFilledFinished.Invoke();
                AnalyticsManager.Log_DailyGoal_NumberCompleted(LocalUserSettings.dailyGoalNumberCompleted);
                LocalUserSettings.dailyGoalNumberCompleted = 0;
            }
            else
            {
                Debug.LogError("Error while trying to set Daily Goals Filled. - " + error.GenerateErrorReport());
            }
        }

        public void CheckDayValidity()
        {
            // With this flag set the server is not asked and OnStartDayCheck is not raised; the
            // callback gets -1, which always counts as a valid day.
            if (PlayFabManager.GetFlag("AlwaysDailyGoals"))
            {
                DayValidityCallback(-1, null);
                return;
            }

            PlayFabManager.CheckDailyGoalsAvailable(DayValidityCallback);
            OnStartDayCheck.Invoke();
        }

        /// <summary>
        /// Any server error counts as an invalid day. OnFinishDayCheck fires on every path, after
        /// OnDayNotValid or after the refill has run.
        /// </summary>
        private void DayValidityCallback(long value, PlayFabError error)
        {
            if(error == null)
            {
                lastDayCheckResult = value;
                Debug.Log("DAY CHECK - " + value + " ...in Days = " + Mathf.Ceil(value / 86400000));
                // The divisor is the number of milliseconds in a day, and the long division
                // truncates before Mathf.Ceil sees it: 90000000 gives 1 and passes, 80000000 gives
                // 0 and raises OnDayNotValid.
                if(value == -1 || Mathf.Ceil(value / 86400000) >= 1)
                {
                    //Check Fill New Goals
                    readyToFill = true;
                    CheckFillNewGoals();
                }
                else
                {
                    OnDayNotValid.Invoke();
                }
            }
            else
            {
                Debug.LogError("Error getting day validity for DailyGoals. Error: " + error.GenerateErrorReport());
                OnDayNotValid.Invoke();
            }

            OnFinishDayCheck.Invoke();
        }

        /// <param name="type">type of the task</param>
        /// <param name="amount">amount to add from the task completion</param>
        public bool CompleteDailyGoalTask(GoalType type, int amount)
        {
            if(currentDailyGoals == null)
            {
                return false;
            }

            // Every slot whose type string equals the enum name, is Active and meets the location
            // requirement gets the amount, so two slots of one type both advance. The result is
            // true if any slot matched, even one already capped at its target. Nothing is saved
            // here.
            bool anyGoalsLinked = false;
            for (int i = 0; i < currentDailyGoals.Length; i++)
            {
                if(currentDailyGoals[i] == null)
                {
                    continue;
                }

                if (currentDailyGoals[i].type == type.ToString() && currentDailyGoals[i].state == GoalState.Active && CheckLocationRequirement(currentDailyGoals[i]))
                {
                    //Fill part of daily goal task
                    data.IncrementGoal(i, amount);
                    CheckGoalCompleted(i);
                    anyGoalsLinked = true;
                }
            }
            return anyGoalsLinked;
        }

        /// <summary>
        /// Values outside 1 to 6 credit nothing.
        /// </summary>
        public void CheckRollDailyGoal(int rollValue)
        {
            switch (rollValue)
            {
                case 1:
                    CompleteDailyGoalTask(GoalType.roll1, 1);
                    break;
                case 2:
                    CompleteDailyGoalTask(GoalType.roll2, 1);
                    break;
                case 3:
                    CompleteDailyGoalTask(GoalType.roll3, 1);
                    break;
                case 4:
                    CompleteDailyGoalTask(GoalType.roll4, 1);
                    break;
                case 5:
                    CompleteDailyGoalTask(GoalType.roll5, 1);
                    break;
                case 6:
                    CompleteDailyGoalTask(GoalType.roll6, 1);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Location 0 means no requirement; otherwise it is a 1-based position in allLocations, and
        /// the goal counts only while the selected location has the same levelID. For example,
        /// location 2 is checked against allLocations[1].
        /// </summary>
        private bool CheckLocationRequirement(DailyGoal goal)
        {
            if (goal.location != 0)
            {
                if(LocationGoalManager.Instance.allLocations[goal.location - 1].levelID == LocationGoalManager.Instance.GetSelectedLocation().levelID)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        private void CheckGoalCompleted(int index)
        {
            // Only Active goals reach this through CompleteDailyGoalTask, so the event fires at
            // the step that brings a goal to its target.
            if (data.CheckGoalCompleted(index))
            {
                OnGoalCompleted.Invoke(currentDailyGoals[index]);
            }
        }

        /// <summary>
        /// Credits useDouble6 in every case and useWildDice only when
        /// LocalUserSettings.UsedWildDice is set; the result is true if either credited a goal.
        /// </summary>
        public bool CheckPreCompletedGoalTasks()
        {
            bool anyComplete = false;
            if (CompleteDailyGoalTask(GoalType.useDouble6, 1))
            {
                anyComplete = true;
            }

            if (LocalUserSettings.UsedWildDice && CompleteDailyGoalTask(GoalType.useWildDice, 1))
            {
                anyComplete = true;
            }

            return anyComplete;
        }

        /// <summary>
        /// Returns null, not an empty list, while a prize is waiting to be collected; callers must
        /// check for it.
        /// </summary>
        public List<int> CheckGoalsToGather()
        {
            return data.CheckGoalsToGather();
        }

        /// <summary>
        /// Starts the asynchronous prize chain: drop table evaluation, item grant, then
        /// PostGrantItemActions. A failure at either step raises OnPrizeCollectedFailed and leaves
        /// the prize flagged as ready.
        /// </summary>
        public void OpenPrizeBox()
        {
            ConsultPrizeBoxDropTable(dropTableId);
            AnalyticsManager.Log_DailyGoal_PrizeBoxOpened();
        }

        private void ConsultPrizeBoxDropTable(string tableId)
        {
            PlayFabManager.EvaluateRandomResultTable(tableId, OnPrizeBoxTableResponse);
        }

        private void OnPrizeBoxTableResponse(DropTableResult tableResult, PlayFabError error)
        {
            // The grant runs only when evaluation succeeded and returned a result; each missing
            // piece is logged separately before the failure event.
            if(error == null && tableResult != null)
            {
                PlayFabManager.GrantDailyLoginBonus(tableResult.ResultItemId, OnItemGranted);
            }
            else
            {
                if(error != null)
                {
                    Debug.LogError("Error evaluating Drop Table for Prize Box " + error.GenerateErrorReport());
                }

                if(tableResult == null)
                {
                    Debug.LogError("Error: Table result was null. ");
                }
                OnPrizeCollectedFailed.Invoke();
            }
        }

        private void OnItemGranted(string grantedItemID, PlayFabError error)
        {
            if(error == null)
            {
                PostGrantItemActions(grantedItemID);
            }
            else
            {
                Debug.LogError("Error granting item " + error.GenerateErrorReport());
                OnPrizeCollectedFailed.Invoke();
            }
        }

        /// <summary>
        /// Clearing the ready flag also saves the goal data. The XP check runs before the popup
        /// events, so the XP flag is already set if a listener of OnPrizeCollectedSuccess calls
        /// CheckIfXPFillQueued.
        /// </summary>
        private void PostGrantItemActions(string grantedItemID)
        {
            //Reset Values
            AnalyticsManager.Log_DailyGoal_PrizeCollected();
            CheckXPGranted(grantedItemID);
            data.SetPrizeReadyToCollect(false);

            //Callback -> populate new popup screen with this
            OnPopulatePrizeBoxPopup.Invoke(grantedItemID);
            OnPrizeCollectedSuccess.Invoke();

            StartCoroutine(TimerToHidePrizePopup());
            User.Instance.Inventory.Reload();
        }

        /// <summary>
        /// Waits the configured seconds, then one frame at a time for as long as popupTimeHeld is
        /// true, before raising the timeout; holding the flag keeps the popups up with no limit.
        /// </summary>
        private IEnumerator TimerToHidePrizePopup()
        {
            yield return new WaitForSeconds(timeToHidePrizePopup);
            while (popupTimeHeld)
            {
                yield return null;
            }

            OnPrizePopupsTimeout.Invoke();
        }

        /// <summary>
        /// Looks up the granted item in the catalog and parses its custom data as JSON; only a
        /// positive xp value queues the XP fill. Fractional XP is floored, so 12.7 becomes 12 in
        /// EarnedXP.
        /// </summary>
        private void CheckXPGranted(string resultItemId)
        {
            List<ProductModel> listProductResults = PlayFabCatalog.Instance.GetProducts(new string[]  { resultItemId } );
            if (listProductResults.Count > 0)
            {
                PlayFabCatalog.ItemCustomData ic;
                if (listProductResults[0].CatalogRef.CustomData != null)
                {
                    ic = JsonUtility.FromJson<PlayFabCatalog.ItemCustomData>(listProductResults[0].CatalogRef.CustomData.ToString());
                    if (ic.xp > 0)
                    {
                        freeXPUnlocks = true;
                        LevelingController.Instance.EarnedXP = Mathf.FloorToInt(ic.xp);
                        StartCoroutine(DelayShowCallXPFill());
                    }
                }
            }
        }

        private IEnumerator DelayShowCallXPFill()
        {
            //Delay to allow for the slot-animation to finish. Then call the Level-Up Animation from OnShowXPFill event
            yield return new WaitForSeconds(3.0f);
            CallXPFill();
        }

        private void CallXPFill()
        {
            OnShowXPFill.Invoke();
        }

        public void SetPopupTimeHeld(bool value)
        {
            popupTimeHeld = value;
        }

        /// <summary>
        /// Read-once: true only on the first call after an XP prize, after which the flag is
        /// cleared.
        /// </summary>
        public bool CheckIfXPFillQueued()
        {
            if(freeXPUnlocks)
            {
                freeXPUnlocks = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a goal type to its localized text; alternate picks the second wording for
        /// safePlays, block and the roll types and is ignored for the rest. Types with no case
        /// return an empty string.
        /// </summary>
        public string GetDescriptionBasedOnType(GoalType type, bool alternate = false)
        {
            switch (type)
            {
                case GoalType.play:
                    return LocalizationManager.GetLocalizedString(desc_play);
                case GoalType.playMastered:
                    return LocalizationManager.GetLocalizedString(desc_playMastered);
                case GoalType.win:
                    return LocalizationManager.GetLocalizedString(desc_win);
                case GoalType.hit:
                    return LocalizationManager.GetLocalizedString(desc_hit);
                case GoalType.safePlays:
                    if (alternate)
                    {
                        return LocalizationManager.GetLocalizedString(desc_safePlays_2);
                    }
                    else
                    {
                        return LocalizationManager.GetLocalizedString(desc_safePlays);
                    }
                case GoalType.lucky:
                    return LocalizationManager.GetLocalizedString(desc_lucky);
                case GoalType.block:
                    if (alternate)
                    {
                        return LocalizationManager.GetLocalizedString(desc_block_2);
                    }
                    else
                    {
                        return LocalizationManager.GetLocalizedString(desc_block);
                    }
                case GoalType.roll1:
                case GoalType.roll2:
                case GoalType.roll3:
                case GoalType.roll4:
                case GoalType.roll5:
                case GoalType.roll6:
                    if (alternate)
                    {
                        return LocalizationManager.GetLocalizedString(desc_roll_2);
                    }
                    else
                    {
                        return LocalizationManager.GetLocalizedString(desc_roll);
                    }
                case GoalType.useDouble6:
                    return LocalizationManager.GetLocalizedString(desc_useDouble6);
                case GoalType.useWildDice:
                    return LocalizationManager.GetLocalizedString(desc_useWildDice);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same 1-based location as CheckLocationRequirement; the localized location name
        /// is the single format argument. Goals with location 0 get an empty string.
        /// </summary>
        public string GetAdditionalLocationText(DailyGoal goal)
        {
            if(goal.location != 0)
            {
                string locationName = LocalizationManager.GetLocalizedString(LocationGoalManager.Instance.allLocations[goal.location - 1].stringNameId);
                return string.Format(LocalizationManager.GetLocalizedString(desc_atLocation), locationName);
            }
            return string.Empty;
        }
    }
}
