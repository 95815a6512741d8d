/*
 * Drives the daily-goals screen: it draws each goal panel and the prize-box bar from
 * DailyGoalsManager data, relays manager events to Inspector UnityEvents, and runs a blocking
 * check sequence each time it is enabled or a prize popup times out. MainFlowChecks runs three
 * coroutines in strict order: gathering goals with an animated prize bar, asking the manager to
 * check the day and refill goals, then checking goals that are already complete. Each segment
 * signals its end through the shared segmentedFlowDone flag. Listeners are added in OnEnable and
 * removed in OnDisable, so these handlers hear the manager only while the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zalnorel.Backgammon;
using UnityEngine.Events;
using Zalnorel.Backgammon.Persistence;
using DG.Tweening;

public class DailyGoalsVisual : MonoBehaviour
{
    /// <summary>
    /// Name of the clip played on a goal's Animation when the manager reports that goal refilled.
    /// </summary>
    [Header("Configs")]
    [SerializeField] string refillGoalAnimName;

    [Header("Component References")]
    [SerializeField] GenericPrizePopup prizePopup;

    private DailyGoalsManager manager;

    [Header("Goal References")]
    [SerializeField] Slider[] goalSliders;
    [SerializeField] TextMeshProUGUI[] goalDescriptions;
    [SerializeField] TextMeshProUGUI[] goalPercentages;
    [SerializeField] TextMeshProUGUI[] goalAmounts;
    [SerializeField] GameObject[] goalGatheredFeedbacks;
    [SerializeField] GameObject[] goalCompletedFeedbacks;
    [SerializeField] Animation[] goalAnimations;

    [Header("Prize Box References")]
    [SerializeField] GameObject prizeBoxButton;
    [SerializeField] Slider prizeBoxSlider;
    [SerializeField] TextMeshProUGUI prizeBoxPercentage;

    [Header("Events")]
    [SerializeField] UnityEvent OnInteractionBlocked;
    [SerializeField] UnityEvent OnInteractionUnblocked;
    /// <summary>
    /// Loading is shown while the manager checks the day or opens a prize box, and hidden when the
    /// day check finishes or prize collection reports success or failure.
    /// </summary>
    [SerializeField] UnityEvent OnLoadingActivated;
    [SerializeField] UnityEvent OnLoadingDeactivated;
    [SerializeField] UnityEvent OnPrizePopupStart;
    [SerializeField] UnityEvent OnPrizePopupEnd;
    [SerializeField] UnityEvent OnShowXPFill;
    [SerializeField] UnityEvent OnFreeXPUnlocks;

    /// <summary>
    /// Goals fetched once in Setup; null entries are skipped when the whole screen is drawn.
    /// </summary>
    private DailyGoal[] currentDailyGoals;


    private bool navigationBlocked;

    /// <summary>
    /// Handshake between MainFlowChecks and its segment coroutines: cleared before each segment
    /// starts, set by that segment's callback.
    /// </summary>
    private bool segmentedFlowDone;
    /// <summary>
    /// True while RefillGoalsFlow waits; cleared by OnGoalsUpdated or OnDayNotValid.
    /// </summary>
    private bool awaitingRefillResponse;

    /// <summary>
    /// Set when pre-completed goals were found, asking MainFlowChecks for one more full pass.
    /// </summary>
    private bool secondFlowCheckPending;
    /// <summary>
    /// True from the start of a prize-bar slide until its slider tween completes; while true,
    /// Update writes slidingPercentage into the percentage text.
    /// </summary>
    private bool waitingPrizeBoxSlider;
    private float slidingPercentage;

    void Awake()
    {
        // The same guard sits in OnEnable and PopulateMainScreen, so whichever runs first fetches
        // the manager and goals.
        if(manager == null)
        {
            Setup();
        }
    }

    private void Setup()
    {
        manager = DailyGoalsManager.Instance;

        currentDailyGoals = manager.GetCurrentGoals();
    }

    private void OnEnable()
    {
        if (manager == null)
        {
            Setup();
        }
            
        // The screen is drawn from current data before the flow starts, so the gather flow
        // animates from these values.
        PopulateMainScreen();

        manager.OnPopulatePrizeBoxPopup.AddListener(OnPopulatePrizePopups);

        manager.OnGoalsUpdated.AddListener(OnGoalsUpdated);
        manager.OnStartDayCheck.AddListener(OnStartDayCheck);
        manager.OnFinishDayCheck.AddListener(OnFinishDayCheck);
        manager.OnPrizePopupsTimeout.AddListener(OnPrizePopupsTimeout);

        manager.OnPrizeCollectedSuccess.AddListener(OnPrizeCollected);
        manager.OnPrizeCollectedFailed.AddListener(OnPrizeCollected);

        manager.OnDayNotValid.AddListener(OnDayNotValid);

        manager.OnShowXPFill.AddListener(CallShowXPFill);

        StartCoroutine(MainFlowChecks());
    }

    private void OnDisable()
    {
        // Removes exactly the listeners OnEnable added, so re-enabling does not register
        // duplicates.
        manager.OnPopulatePrizeBoxPopup.RemoveListener(OnPopulatePrizePopups);

        manager.OnGoalsUpdated.RemoveListener(OnGoalsUpdated);
        manager.OnStartDayCheck.RemoveListener(OnStartDayCheck);
        manager.OnFinishDayCheck.RemoveListener(OnFinishDayCheck);
        manager.OnPrizePopupsTimeout.RemoveListener(OnPrizePopupsTimeout);

        manager.OnPrizeCollectedSuccess.RemoveListener(OnPrizeCollected);
        manager.OnPrizeCollectedFailed.RemoveListener(OnPrizeCollected);

        manager.OnDayNotValid.RemoveListener(OnDayNotValid);

        manager.OnShowXPFill.RemoveListener(CallShowXPFill);
    }

    public void PopulateMainScreen()
    {
        if(manager == null)
        {
            Setup();
        }
        // Populate the goal areas
        for (int i = 0; i < currentDailyGoals.Length; i++)
        {
            if (currentDailyGoals[i] != null)
            {
                PopulateGoalPanel(currentDailyGoals[i], i);
            }
        }

        PopulatePrizeBoxBar();
        prizePopup.UpdateAllPowerUpAmounts();
    }

    public void PopulateGoalPanel(DailyGoal goal, int index)
    {
        // Each setter writes to the UI element at the same index, so index must be valid for every
        // per-goal array it touches.
        SetDescription(goal, index);
        SetPercentage(goal, index);
        SetSliders(goal, index);
        SetAmounts(goal, index);
        SetCompletedFeedbacks(goal, index);
        SetGatheredFeedbacks(goal, index);
    }

    public void CheckXPFillUnlocks()
    {
        if(manager.CheckIfXPFillQueued())
        {
            OnFreeXPUnlocks.Invoke();
        }
    }

    private void Update()
    {
        // The cast truncates: a tweened 54.9 shows as "54%"; PopulatePrizeBoxBar writes the exact
        // value when the slide ends.
        if(waitingPrizeBoxSlider)
        {
            prizeBoxPercentage.text = ((int)slidingPercentage).ToString() + "%";
        }
    }

    private void CallShowXPFill()
    {
        OnShowXPFill.Invoke();
    }

    private void OnDayNotValid()
    {
        // Ends RefillGoalsFlow's wait even though no goals were updated.
        awaitingRefillResponse = false;
    }

    /// <summary>
    /// Both the success and failure events route here, so the loading opened by RequestOpenPrizeBox
    /// closes either way.
    /// </summary>
    void OnPrizeCollected()
    {
        OnLoadingDeactivated.Invoke();
    }

    private void OnGoalsUpdated(List<int> goalsUpdated)
    {
        print("--- OnGoalsUpdated Event --- ");

        awaitingRefillResponse = false;

        // A null or empty list only releases the refill wait.
        if (goalsUpdated != null && goalsUpdated.Count > 0)
        {
            for (int i = 0; i < goalsUpdated.Count; i++)
            {
                PopulateGoalPanel(currentDailyGoals[goalsUpdated[i]], goalsUpdated[i]);
                // An empty animation array turns the refill animation off; otherwise it needs an
                // entry at each updated index.
                if (goalAnimations.Length > 0)
                {
                    goalAnimations[goalsUpdated[i]].Play(refillGoalAnimName);
                }

                print("--- Refilling Goal --- " + goalsUpdated[i]);
            }
        }
    }

    private void OnStartDayCheck()
    {
        OnLoadingActivated.Invoke();

    }

    private void OnFinishDayCheck()
    {
        OnLoadingDeactivated.Invoke();
        
    }

    private void OnPopulatePrizePopups(string itemId)
    {
        // Without a popup the start event is not raised either.
        if(prizePopup == null)
        {
            return;
        }
        prizePopup.PopulatePrizeBoxes(itemId);
        OnPrizePopupStart.Invoke();
    }

    private void OnPrizePopupsTimeout()
    {
        OnPrizePopupEnd.Invoke();

        // The dismissed popup is followed by a fresh check sequence.
        StartCoroutine(MainFlowChecks());
    }

    public void RequestOpenPrizeBox()
    {
        OnLoadingActivated.Invoke();
        manager.OpenPrizeBox();
    }

    /// <summary>
    /// Runs gather, refill and pre-completed checks one after another; each segment starts only
    /// after the previous one's callback has set segmentedFlowDone.
    /// </summary>
    public IEnumerator MainFlowChecks ()
    {
        OnInteractionBlocked.Invoke();

        print("--- MAIN FLOW START --- ");

        // The flag must be cleared before StartCoroutine: a segment with nothing to wait for, such
        // as GatherGoalsFlow with a null list, runs its callback synchronously inside
        // StartCoroutine, and clearing afterwards would leave the loop below waiting forever.
        StartNewFlowSegment();
        StartCoroutine(GatherGoalsFlow(SetSegmentedFlowDone));

        while (!segmentedFlowDone)
        {
            yield return null;
        }

        StartNewFlowSegment();
        StartCoroutine(RefillGoalsFlow(SetSegmentedFlowDone));

        while (!segmentedFlowDone)
        {
            yield return null;
        }

        StartNewFlowSegment();
        StartCoroutine(CheckPreCompletedGoals(SetSegmentedFlowDone));

        while (!segmentedFlowDone)
        {
            yield return null;
        }

        OnInteractionUnblocked.Invoke();

        // The flag is reset before restarting, so another pass happens only if
        // CheckPreCompletedGoals sets it again.
        if (secondFlowCheckPending)
        {
            secondFlowCheckPending = false;
            StartCoroutine(MainFlowChecks());
        }
    }

    /// <summary>
    /// For each goal index the manager returns: redraw its panel, pause one second, slide the prize
    /// bar and wait for it, pause another second, so each goal takes about three seconds.
    /// </summary>
    public IEnumerator GatherGoalsFlow(System.Action callback)
    {
        List<int> goalsToGather = manager.CheckGoalsToGather();

        print("--- GATHER GOALS FLOW --- ");

        if (goalsToGather != null)
        {
            for (int i = 0; i < goalsToGather.Count; i++)
            {
                PopulateGoalPanel(currentDailyGoals[goalsToGather[i]], goalsToGather[i]);
                
                yield return new WaitForSeconds(1f);

                // The slide reads the prize percentage afresh from the manager's data at this
                // point.
                SlidePrizeBoxBar();

                while(waitingPrizeBoxSlider)
                {
                    yield return null;
                }

                print("GATHERING GOAL - " + goalsToGather[i]);

                yield return new WaitForSeconds(1f);
            }
        }

        callback();

        yield return null;
    }

    /// <summary>
    /// The wait ends only when OnGoalsUpdated or OnDayNotValid clears awaitingRefillResponse.
    /// </summary>
    public IEnumerator RefillGoalsFlow(System.Action callback)
    {
        print("--- REFILL GOALS FLOW --- ");

        // Set before the request so a response raised during CheckDayValidity is not overwritten
        // afterwards.
        awaitingRefillResponse = true;
        manager.CheckDayValidity();

        while(awaitingRefillResponse)
        {
            yield return null;
        }

        callback();

        yield return null;
    }

    public IEnumerator CheckPreCompletedGoals(System.Action callback)
    {
        print("--- CHECKING PRE COMPLETED GOALS FLOW --- ");

        // After a two-second pause every filled panel is refreshed, and a second full pass is
        // queued.
        if(manager.CheckPreCompletedGoalTasks())
        {
            yield return new WaitForSeconds(2f);

            for (int i = 0; i < currentDailyGoals.Length; i++)
            {
                if (currentDailyGoals[i] != null)
                {
                    PopulateGoalPanel(currentDailyGoals[i], i);
                }
            }

            secondFlowCheckPending = true;
        }

        // The callback runs whether or not pre-completed goals were found.
        callback();

        yield return null;
    }

    private void StartNewFlowSegment()
    {
        segmentedFlowDone = false;
    }

    private void SetSegmentedFlowDone()
    {
        segmentedFlowDone = true;
    }

    private void SetDescription(DailyGoal dailyGoal, int index)
    {
        // The manager returns a format string: {0} receives targetAmount, and for roll1 to roll6
        // {1} receives the number in the case name.
        string description = manager.GetDescriptionBasedOnType(dailyGoal.typeId, false);

        switch (dailyGoal.typeId)
        {
            case GoalType.roll1:
                goalDescriptions[index].text = string.Format(description, dailyGoal.targetAmount, 1);
                break;
            case GoalType.roll2:
                goalDescriptions[index].text = string.Format(description, dailyGoal.targetAmount, 2);
                break;
            case GoalType.roll3:
                goalDescriptions[index].text = string.Format(description, dailyGoal.targetAmount, 3);
                break;
            case GoalType.roll4:
                goalDescriptions[index].text = string.Format(description, dailyGoal.targetAmount, 4);
                break;
            case GoalType.roll5:
                goalDescriptions[index].text = string.Format(description, dailyGoal.targetAmount, 5);
                break;
            case GoalType.roll6:
                goalDescriptions[index].text = string.Format(description, dailyGoal.targetAmount, 6);
                break;
            default:
                goalDescriptions[index].text = string.Format(description, dailyGoal.targetAmount);
                break;
        }

        // A space and the manager's location text are appended to every description.
        goalDescriptions[index].text = goalDescriptions[index].text + " " + manager.GetAdditionalLocationText(dailyGoal);
    }

    private void SetPercentage(DailyGoal dailyGoal, int index)
    {
        // Percentages come from title data chosen by the goal's difficulty, not from the goal
        // itself.
        PrizeBoxGoalsPercentage percentageSetup = PlayFabManager.TitleData.dailyGoalsConfig.prizeBoxGoalPercentage;

        switch (dailyGoal.difficulty)
        {
            case "easy":
                goalPercentages[index].text = percentageSetup.easy.ToString() + "%";
                break;
            case "medium":
                goalPercentages[index].text = percentageSetup.medium.ToString() + "%";
                break;
            case "hard":
                goalPercentages[index].text = percentageSetup.hard.ToString() + "%";
                break;
            // Any other difficulty, including null, shows the easy percentage.
            default:
                goalPercentages[index].text = percentageSetup.easy.ToString() + "%";
                break;
        }
    }

    private void SetAmounts(DailyGoal dailyGoal, int index)
    {
        // Shows progress as current over target: 3 of 5 gives "3/5".
        goalAmounts[index].text = dailyGoal.currentAmount.ToString() + "/" + dailyGoal.targetAmount.ToString();
    }

    private void SetCompletedFeedbacks(DailyGoal dailyGoal, int index)
    {
        // An empty completed-feedback array switches this feedback off for the whole screen.
        if(goalCompletedFeedbacks.Length == 0)
        {
            return;
        }

        if (dailyGoal.state == GoalState.Completed)
        {
            goalCompletedFeedbacks[index].SetActive(true);
        }
        else
        {
            goalCompletedFeedbacks[index].SetActive(false);
        }
    }

    private void SetGatheredFeedbacks(DailyGoal dailyGoal, int index)
    {
        // goalGatheredFeedbacks is indexed directly, so it needs an entry at every drawn index.
        if (dailyGoal.state == GoalState.Gathered)
        {
            goalGatheredFeedbacks[index].SetActive(true);
        }
        else
        {
            goalGatheredFeedbacks[index].SetActive(false);
        }
    }

    private void SetSliders(DailyGoal dailyGoal, int index)
    {
        // Float division gives the fill fraction: 3 of 5 sets 0.6.
        goalSliders[index].value = (float)dailyGoal.currentAmount / (float)dailyGoal.targetAmount;
    }

    private void PopulatePrizeBoxBar()
    {
        DailyGoalsInfo goalData = manager.GetDailyGoalsData().GetData();

        int percentage = goalData.prizeBarPercentage;

        prizeBoxPercentage.text = percentage.ToString() + "%";
        // The integer percentage is divided by 100 for the slider: 40 gives "40%" and 0.4.
        prizeBoxSlider.value = (float)percentage / 100f;

        // The open button is shown only when a prize is ready to collect.
        prizeBoxButton.SetActive(goalData.prizeReadyToCollect);
    }

    private void SlidePrizeBoxBar()
    {
        waitingPrizeBoxSlider = true;

        DailyGoalsInfo goalData = manager.GetDailyGoalsData().GetData();

        int percentage = goalData.prizeBarPercentage;

        // A ready prize fills the bar to 100 regardless of the stored percentage.
        if(goalData.prizeReadyToCollect)
        {
            percentage = 100;
        }

        var tween = DOTween.To(() => { return prizeBoxSlider.value; },
            x => prizeBoxSlider.value = x,
            (float)percentage / 100f,
            1);

        // A second one-second tween counts the text from the slider's starting percentage to the
        // target: from 0.3 to 55 the text runs from 30% up to 55%.
        slidingPercentage = prizeBoxSlider.value * 100;
        DOTween.To(() => { return slidingPercentage;}, x => slidingPercentage = x, percentage, 1);
        

        // Only the slider tween's completion ends the wait; PopulatePrizeBoxBar then writes the
        // final text, value and button state.
        tween.OnComplete(() => {
            waitingPrizeBoxSlider = false;
            PopulatePrizeBoxBar();
        });
    }

    public void SetPopupTimeHeld (bool value)
    {
        manager.SetPopupTimeHeld(value);
    }
}
