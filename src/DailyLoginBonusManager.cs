/*
 * Runs the daily login bonus. Setup blocks input, decides whether today's bonus is available,
 * loads stored progress, picks a weekly setup when a week starts, and shows the panel. Collecting
 * evaluates a prize drop table and grants the item. It then advances the day and plays the prize
 * popup. When the popup closes, the panel either moves to the next day or is rebuilt for a new
 * week. Coroutines wait on server answers by polling bool fields that the callbacks set. Local
 * reminders are scheduled from the stored grant time.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.Persistence;
using Zalnorel.Backgammon.LevelingSystem;

public class DailyLoginBonusManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private DailyLoginBonusVisual visualManager;
    [SerializeField] private FacebookIncentivizer facebookIncentivizer;

    [Header("Events")]
    [SerializeField] UnityEvent OnSetupStart;
    [SerializeField] UnityEvent OnSetupEnd;
    [SerializeField] UnityEvent OnPanelShow;
    [SerializeField] UnityEvent OnPrizeCollectedStartup;
    [SerializeField] UnityEvent OnPrizeCollectedSuccess;
    [SerializeField] UnityEvent OnPrizeCollectedFailed;
    [SerializeField] UnityEvent OnShowXPFill;
    [SerializeField] UnityEvent OnFreeXPUnlocks;

    [Header("Configs")]
    [SerializeField] float timeToHidePrizePopup;
    [SerializeField] float initialLoadingHideDelay;

    /// <summary>
    /// A currentDay of zero means a new weekly setup must be chosen; any other value maps to the
    /// day index currentDay minus one.
    /// </summary>
    private DailyLoginBonusData data = null;

    /// <summary>
    /// Set in GetSetupFromTitleData, and left at its earlier value when the setup id is not found.
    /// </summary>
    private WeeklySetupConfig currentSetupConfig = null;
    private FirstDRBPrizeConfig firstDRBPrizeConfig = null;

    private const string weeklySetupDropTableID = "DailyLoginWeeklySetup";

    /// <summary>
    /// Polled by both coroutines. It is cleared while the weekly drop table is pending, and set by
    /// its callback, or at once for the first week.
    /// </summary>
    bool weeklySetupConsulted = false;
    bool freeXPUnlocks = false;
    bool dailyReturned = false;
    bool readyToClose = false;
    /// <summary>
    /// While true, TimerToHidePrizePopup keeps the prize popup open past its timeout.
    /// </summary>
    bool popupTimeHeld = false;

    /// <summary>
    /// Input stays blocked until Terminate runs or until ShowPanel's delayed unblock.
    /// </summary>
    public void Setup()
    {
        BlockInteractions(true);
        CheckDayValidity();
    }

    private void Terminate()
    {
        BlockInteractions(false);
        SetupNotification();
    }

    private void BlockInteractions(bool block)
    {
        if (block) OnSetupStart.Invoke();
        else OnSetupEnd.Invoke();
    }

    /// <summary>
    /// Coroutine form used by ShowPanel to lift the block after initialLoadingHideDelay seconds.
    /// </summary>
    private IEnumerator BlockInteractions(bool block, float delay)
    {
        yield return new WaitForSeconds(delay);
        BlockInteractions(block);
    }

    private void CheckDayValidity()
    {
        // The AlwaysDailyBonus flag forces the bonus on. Cohort 0 turns it off with no server
        // call. Otherwise the server's string answer decides.
        if (PlayFabManager.GetFlag("AlwaysDailyBonus"))
        {
            DayValidityCallback("true", null);
            return;
        }

        if(CheckABTest() == 0)
        {
            DayValidityCallback("false", null);
            return;
        }

        PlayFabManager.CheckDailyLoginBonusAvailable(DayValidityCallback);
    }

    private void DayValidityCallback(string value, PlayFabError error)
    {
        // Only the exact string "true" with no error starts the panel; anything else ends the flow
        // with input unblocked.
        if (error == null)
        {
            if (value == "true")
            {
                StartCoroutine(ExecuteActions());
            }
            else
            {
                Terminate();
            }
        }
        else
        {
            Debug.LogError("Error getting day validity for DailyLoginBonus. Error: " + error.GenerateErrorReport());
            Terminate();
        }
    }

    private IEnumerator ExecuteActions()
    {
        bool loadedDataDone = false;
        data = DailyLoginBonusData.Instance;
        // The loop below yields one frame at a time until the LoadData callback sets the local
        // flag.
        DailyLoginBonusData.LoadData(() => { loadedDataDone = true; });
        while (!loadedDataDone) yield return null;

        // When the drop table call fails, weeklySetupConsulted is still set and the week goes on
        // with the stored setup.
        if (CheckSetupConfiguration(true))
        {
            while (!weeklySetupConsulted) yield return null;
        }

        // This runs even when the weekly table failed, using whatever setup id the data already
        // holds.
        GetSetupFromTitleData(data.GetData().currentSetup);
        PopulatePanel();
        ShowPanel();
        yield return null;
    }

    private int CheckABTest()
    {
        return SimpleABTestManager.GetDailyLoginBonusCohort();
    }

    /// <summary>
    /// Returns true only when a new week was started, which tells the caller to wait for
    /// weeklySetupConsulted. Incrementing moves the day from 0 to its first value.
    /// </summary>
    private bool CheckSetupConfiguration(bool autoIncrementDay)
    {
        if (data.GetData().currentDay == 0)
        {
            ConfigureNewSetup();
            if (autoIncrementDay) data.IncrementCurrentDay();
            return true;
        }

        return false;
    }

    private void ConfigureNewSetup()
    {
        // The first week ever takes a fixed setup and skips the server. The flag is set at once
        // because no callback will set it; otherwise it is cleared until the table answers.
        if (!data.GetData().firstExperienceDone)
        {
            data.SetFirstSetup();
            weeklySetupConsulted = true;
        }
        else
        {
            weeklySetupConsulted = false;
            ConsultWeeklySetupDropTable(weeklySetupDropTableID);
        }
    }

    private void GetSetupFromTitleData(string setupID)
    {
        var dailyLoginTitleData = PlayFabManager.TitleData.dailyLoginBonusConfig;
        // Example: currentDay 3 gives index 2 into firstDRBPrizes. currentDay 0 is clamped to
        // index 0, the same as currentDay 1.
        int index = data.GetData().currentDay - 1;
        if (index < 0) index = 0;

        firstDRBPrizeConfig = dailyLoginTitleData.firstDRBPrizes[index];

        // A linear search by id, where the first match wins.
        for (int i = 0; i < dailyLoginTitleData.weeklyDRBSetups.Length; ++i)
        {
            if (dailyLoginTitleData.weeklyDRBSetups[i].id == setupID)
            {
                currentSetupConfig = dailyLoginTitleData.weeklyDRBSetups[i];
                return;
            }
        }

        // With no match, currentSetupConfig keeps its earlier value, which is null on the first
        // run.
        Debug.LogError("Daily Login Bonus corresponding Setup ID was not found in TitleData. Please check if configured correctly in Playfab TitleData JSON and Setup Drop Tables");
    }

    /// <summary>
    /// Runs after the prize popup closes. CallDailyReturn sets dailyReturned synchronously, so the
    /// wait loop passes at once.
    /// </summary>
    private IEnumerator ExecuteActionsReturn()
    {
        visualManager.PrepareReturningPanel();

        CallDailyReturn();
        while (!dailyReturned) yield return null;

        // A currentDay of zero here starts a new week: the week animates out, a new setup is
        // drawn, the panel is rebuilt and then animates in.
        if (data.GetData().currentDay == 0)
        {
            yield return new WaitForSeconds(0.3f);
            visualManager.RepopulationEffect(false);
            yield return new WaitForSeconds(0.5f);

            // ConfigureNewSetup clears the weekly flag, so this waits for the new drop table's
            // answer.
            if (CheckSetupConfiguration(true))
            {
                while (!weeklySetupConsulted) yield return null;
            }

            GetSetupFromTitleData(data.GetData().currentSetup);
            PopulatePanel();
            visualManager.RepopulationEffect(true);
        }
        else
        {
            // Same week: after a pause, the panel marks today done and highlights the next day.
            yield return new WaitForSeconds(1f);
            visualManager.SwapToNextDay();
        }

        yield return null;
    }

    private void CheckXPGranted(string resultItemId)
    {
        // Reads the granted item's catalog custom data as JSON. An xp above zero gives that
        // amount, floored, to the leveling controller and shows the XP fill three seconds later.
        // It also sets freeXPUnlocks, so CheckIfXPFillQueued later raises OnFreeXPUnlocks instead
        // of the Facebook prompt.
        var items = PlayFabCatalog.Instance.GetProducts(new string[]{resultItemId});
        if(items.Count > 0)
        {
            PlayFabCatalog.ItemCustomData cutsomData;
            if (items[0].CatalogRef.CustomData != null)
            {
                cutsomData = JsonUtility.FromJson<PlayFabCatalog.ItemCustomData>(items[0].CatalogRef.CustomData.ToString());
                if (cutsomData.xp > 0)
                {
                    freeXPUnlocks = true;
                    LevelingController.Instance.EarnedXP = Mathf.FloorToInt((float)cutsomData.xp);
                    StartCoroutine(DelayShowCallXPFill());
                }
            }
        }
    }

    private IEnumerator DelayShowCallXPFill()
    {
        yield return new WaitForSeconds(3);
        CallXPFill();
    }

    private void CallXPFill()
    {
        OnShowXPFill.Invoke();
    }

    private void FreeXPUnlocks()
    {
        OnFreeXPUnlocks.Invoke();
    }

    private void CallDailyReturn()
    {
        visualManager.PrizePopupTimeout();
        dailyReturned = true;
    }

    private void PostGrantItemActions(string grantedItemID)
    {
        // The box animation starts before the day advances. The grant time stored below is the
        // time the notification observer measures from.
        visualManager.ShowPrizeGive();
        CheckXPGranted(grantedItemID);
        data.IncrementCurrentDay();
        PopulatePrizeBoxPopup(grantedItemID);
        OnPrizeCollectedSuccess.Invoke();
        StartCoroutine(TimerToHidePrizePopup());
        User.Instance.Inventory.Reload();
        // Stored as DateTime.ToBinary text; the observer parses it back with Convert.ToInt64 and
        // DateTime.FromBinary.
        LocalUserSettings.lastTimeDailyBonusGranted = DateTime.Now.ToBinary().ToString();
        SetupNotification();
    }

    private IEnumerator TimerToHidePrizePopup()
    {
        // Waits the configured time, then keeps waiting while popupTimeHeld stays true, before
        // starting the return sequence.
        yield return new WaitForSeconds(timeToHidePrizePopup);
        while (popupTimeHeld) yield return null;
        PrizeBoxCollectionDone();
    }

    private void PopulatePrizeBoxPopup(string resultItemId)
    {
        visualManager.PopulatePrizeBoxes(resultItemId);
    }

    private string GetCurrentPrizeBoxTableID()
    {
        int index = data.GetData().currentDay - 1;
        if (index < 0) index = 0;

        // Builds the table id from today's box type and the cohort, with cohort 0 mapped to 1.
        // Example: a box type of Gold with cohort 0 gives PrizeBox_Gold_1, and with cohort 2 gives
        // PrizeBox_Gold_2.
        string name = "PrizeBox_" + currentSetupConfig.prizes[index] + "_";
        int abCohort = CheckABTest();
        if (abCohort == 0) abCohort = 1;
        name += abCohort;

        print("Current Prize Box Table ID : " + name);
        return name;
    }

    private void PopulatePanel()
    {
        int index = data.GetData().currentDay - 1;
        if (index < 0) index = 0;
        visualManager.PopulatePanel(currentSetupConfig, index);
    }

    private void ShowPanel()
    {
        OnPanelShow.Invoke();
        StartCoroutine(BlockInteractions(false, initialLoadingHideDelay));
    }

    public void SetPopupTimeHeld(bool value)
    {
        popupTimeHeld = value;
    }

    public void SetReadyToClose()
    {
        readyToClose = true;
    }

    public void CheckIfXPFillQueued()
    {
        // Acts only after SetReadyToClose and then clears the flag. Each close request runs one
        // follow-up: the free XP event when XP was granted, otherwise the Facebook incentive.
        if(readyToClose)
        {
            if (freeXPUnlocks)
            {
                FreeXPUnlocks();
            }
            else
            {
                CallFacebookIncentivizer();
            }

            readyToClose = false;
        }
    }

    public void CallFacebookIncentivizer()
    {
        facebookIncentivizer.Incentivize(false, data);
    }

    public void CollectPrizeBox()
    {
        ConsultPrizeBoxDropTable(GetCurrentPrizeBoxTableID());
        OnPrizeCollectedStartup.Invoke();
    }

    public void PrizeBoxCollectionDone()
    {
        StartCoroutine(ExecuteActionsReturn());
    }

    public void ConsultWeeklySetupDropTable(string tableId)
    {
        PlayFabManager.EvaluateRandomResultTable(weeklySetupDropTableID, OnWeeklySetupTableResponse);
    }

    public void OnWeeklySetupTableResponse(DropTableResult tableResult, PlayFabError error)
    {
        // Both branches set weeklySetupConsulted, so the waiting coroutine moves on; only success
        // replaces the stored setup id.
        if (error == null)
        {
            print("TABLE RESULT --- " + tableResult.ResultItemId);
            data.SetCurrentSetup(tableResult.ResultItemId);
            weeklySetupConsulted = true;
        }
        else
        {
            Debug.LogError("Error evaluating Drop Table for DRB Setup " + error.GenerateErrorReport());
            weeklySetupConsulted = true;
        }
    }

    public void ConsultPrizeBoxDropTable(string tableId)
    {
        // Before the first experience is done, today's forced prize is granted directly and the
        // drop table is skipped.
        if(!data.GetData().firstExperienceDone && firstDRBPrizeConfig.forcePrize)
        {
            PlayFabManager.GrantDailyLoginBonus(firstDRBPrizeConfig.prize, OnItemGranted);
        }
        else
        {
            PlayFabManager.EvaluateRandomResultTable(tableId, OnPrizeBoxTableResponse);
        }
    }

    public void OnPrizeBoxTableResponse(DropTableResult tableResult, PlayFabError error)
    {
        // An error or a null result raises OnPrizeCollectedFailed, and nothing is granted and the
        // day does not advance.
        if (error == null && tableResult != null)
        {
            PlayFabManager.GrantDailyLoginBonus(tableResult.ResultItemId, OnItemGranted);
        }
        else
        {
            if(error != null) Debug.LogError("Error evaluating Drop Table for Prize Box " + error.GenerateErrorReport());
            if(tableResult == null) Debug.LogError("Error: Table result was null. ");
            OnPrizeCollectedFailed.Invoke();
        }
    }

    public void OnItemGranted(string grantedItemID, PlayFabError error)
    {
        if (error == null)
        {
            PostGrantItemActions(grantedItemID);
        }
        else
        {
            Debug.LogError("Error granting item " + error.GenerateErrorReport());
            OnPrizeCollectedFailed.Invoke();
        }
    }

    public void OnError(PlayFabError error)
    {
        Debug.LogError(error.GenerateErrorReport());
    }

    private void SetupNotification()
    {
        if(!LocalNotificationManager.dailyLoginBonusNotificationSetup)
        {
            // Registers one observer. The shared flag stops another registration while the
            // observer is pending, and the observer clears the flag after it runs.
            NotificationManager.AddObserver("LocalNotificationManager.ScheduleNotification", n =>
            {
                try
                {
                    // With no stored grant time, nothing is scheduled.
                    if(LocalUserSettings.lastTimeDailyBonusGranted == null || LocalUserSettings.lastTimeDailyBonusGranted == string.Empty)
                    {
                        return;
                    }
                    
                    DateTime lastTimeGranted, timeNow = DateTime.Now;
                    long temp = Convert.ToInt64(LocalUserSettings.lastTimeDailyBonusGranted);
                    lastTimeGranted = DateTime.FromBinary(temp);

                    // Both reminders count from the last grant. Example: a grant six hours ago
                    // gives reminders in 18 and 42 hours.
                    TimeSpan timeToNotify = new TimeSpan(24, 0, 0);

                    TimeSpan timeDifference = timeNow.Subtract(lastTimeGranted);
                    timeToNotify = timeToNotify.Subtract(timeDifference);

                    string title = LocalizationManager.GetLocalizedString("STRING_DAILYBONUS_NOTIFICATION_TITLE");
                    string body = LocalizationManager.GetLocalizedString("STRING_DAILYBONUS_NOTIFICATION_BODY_1");
                    LocalNotificationManager.CreateNotification(timeToNotify, title, body, body);

                    TimeSpan timeToNotify48 = new TimeSpan(48, 0, 0);
                    timeToNotify48 = timeToNotify48.Subtract(timeDifference);

                    body = LocalizationManager.GetLocalizedString("STRING_DAILYBONUS_NOTIFICATION_BODY_2");
                    LocalNotificationManager.CreateNotification(timeToNotify48, title, body, body);
                }
                catch(Exception e)
                {
                    // A stored time that fails to parse ends up here, and the flag is still
                    // cleared afterwards.
                    Debug.LogError("Error trying to create notifications. Error: " + e.ToString());
                }
                LocalNotificationManager.dailyLoginBonusNotificationSetup = false;
            });

            LocalNotificationManager.dailyLoginBonusNotificationSetup = true;
        }
    }
}
