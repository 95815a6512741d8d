/*
 * Shows a countdown until the daily goals can be refilled, or a ready or locked message once they
 * can. While enabled it listens to the DailyGoalsManager's day-check and goals-filled events, and
 * each one rebuilds the display from the manager's lastDayCheckResult, read as milliseconds
 * elapsed. Under a full day a coroutine ticks once a second into a reused StringBuilder; at zero
 * it asks the manager to re-check the day and shows the ready text.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using TMPro;

namespace Zalnorel.Backgammon.UI {

    [RequireComponent(typeof(TMP_Text))]
    public class DailyGoalsTimer : MonoBehaviour {

        private const string readyLocalizedID = "STRING_DAILYGOAL_GOAL_READY";

        [Header("Refs")]
        [SerializeField] GameObject normalPrefixTextObj;
        [SerializeField] TextMeshProUGUI timerStateAlternateText;

        private const string fixedGoalsLockedTextId = "STRING_DAILYGOAL_FIXED_LOCKED";
        private const string completedLockedTextId = "STRING_DAILYGOAL_COMPLETED_LOCKED";

        private TMP_Text textField;
        private WaitForSeconds timeToWait;
        private TimeSpan timeLeft;
        private TimeSpan updateRate;
        private StringBuilder textString;
        private long lastDayCheckResult;

        private DailyGoalsManager manager;

        //setup
        private void Awake () {
            textString = new StringBuilder(string.Empty, 11);
            updateRate = new TimeSpan(0, 0, 1);
            textField = GetComponent<TMP_Text>();
            timeToWait = new WaitForSeconds((float)updateRate.TotalSeconds);
        }

        private void SetupManager () {
            manager = DailyGoalsManager.Instance;
        }

        //event handlers
        private void OnEnable () {
            // The manager is fetched on first enable only, and the text is cleared then so nothing
            // stale shows before the first event arrives.
            if (manager == null) {
                textField.text = string.Empty;
                SetupManager();
            }
            manager.OnGoalsFilledFinished.AddListener(OnGoalsFilledFinished);
            manager.OnFinishDayCheck.AddListener(OnSetup);
        }

        private void OnDisable () {
            manager.OnGoalsFilledFinished.RemoveListener(OnGoalsFilledFinished);
            manager.OnFinishDayCheck.RemoveListener(OnSetup);
            StopCoroutine(UpdateTime());
        }

        private void OnSetup () {
            SetupUI();
        }

        private void OnGoalsFilledFinished () {
            SetupUI();
        }

        //ui logic
        private void SetupUI () {
            // Any running countdown is stopped first so a repeated event never leaves two
            // coroutines ticking the same timeLeft.
            StopAllCoroutines();
            lastDayCheckResult = DailyGoalsManager.Instance.lastDayCheckResult;
            // The division is on longs, so the quotient is truncated before Ceil: 90,000,000 ms
            // gives 1 and shows the ready state, 3,600,000 ms gives 0 and starts the countdown; -1
            // also counts as ready, and 0 matches neither branch, leaving the display unchanged.
            if (lastDayCheckResult == -1 || Mathf.Ceil(lastDayCheckResult / 86400000) >= 1) {
                SetReadyVisual();
            } else if (lastDayCheckResult != 0 && lastDayCheckResult != -1) {
                ShowNormalTexts();
                TimeSpan time = TimeSpan.FromMilliseconds(lastDayCheckResult);
                TimeSpan target = new TimeSpan(24, 0, 0);
                // Example: 3,600,000 ms elapsed is one hour, so timeLeft is 23:00:00.
                timeLeft = target - time;
                StartCoroutine(UpdateTime());
            }
        }

        private void SetReadyVisual() {
            switch (manager.CheckGoalRefillAvailability()){
                case GoalSlotsStatus.ReadyToRefill:
                    ShowNormalTexts();
                    textField.text = LocalizationManager.GetLocalizedString(readyLocalizedID);
                    break;
                case GoalSlotsStatus.HasFixedSlots:
                    ShowFixedGoalBlocked();
                    break;
                case GoalSlotsStatus.HasCompletedSlots:
                    ShowCompletedBlocked();
                    break;
            }
        }

        private void ShowNormalTexts() {
            
            // With no prefix object assigned the method returns before touching either text field;
            // the two blocked views below return the same way.
            if(!normalPrefixTextObj)
                return;
            normalPrefixTextObj.SetActive(true);
            timerStateAlternateText.text = string.Empty;
        }

        private void ShowFixedGoalBlocked() {
            if(!normalPrefixTextObj)
                return;
            normalPrefixTextObj.SetActive(false);
            textField.text = string.Empty;
            timerStateAlternateText.text = LocalizationManager.GetLocalizedString(fixedGoalsLockedTextId);
        }

        private void ShowCompletedBlocked() {
            if(!normalPrefixTextObj)
                return;
            normalPrefixTextObj.SetActive(false);
            textField.text = string.Empty;
            timerStateAlternateText.text = LocalizationManager.GetLocalizedString(completedLockedTextId);
        }

        IEnumerator UpdateTime () {
            while(true) {
                try {
                    // The second is subtracted before drawing, so the first value shown is already
                    // one second below the computed time, for example "22 : 59 : 59" from
                    // 23:00:00.
                    timeLeft = timeLeft.Subtract(updateRate);
                    textString.Remove(0,textString.Length);
                    textString.AppendFormat("{0:D2} : ", timeLeft.Hours);
                    textString.AppendFormat("{0:D2} : ", timeLeft.Minutes);
                    textString.AppendFormat("{0:D2}", timeLeft.Seconds);
                    textField.text = textString.ToString();

                    // Days are not part of the test since timeLeft starts at 24 hours or less; the
                    // loop ends once hours, minutes and seconds are all zero or below.
                    if(timeLeft.Hours <= 0 && timeLeft.Minutes <= 0 && timeLeft.Seconds <= 0) {
                        DailyGoalsManager.Instance.CheckDayValidity();
                        textField.text = LocalizationManager.GetLocalizedString(readyLocalizedID);
                        break;
                    }

                }catch {
                    break;
                }
                yield return timeToWait;
            }
        }
    }
}
