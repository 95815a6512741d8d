/*
 * Animates a level progress bar. After the shared user logs in, it sets the bar to the stored
 * progression. Each later UpdateSlider call plays one fill that wraps once for every level gained
 * and stops at the new progression. On each wrap it plays a sound, fires the level-up event,
 * resets the bar to zero and waits for the player level object's onLevelChanged event before
 * filling again. The independent flag swaps in the Independent level-up and finish events and adds
 * a start event with a one-second lead-in.
 */
using System;
using System.Collections;
using Zalnorel.Backgammon.LevelingSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LevelSlider : MonoBehaviour
{
    [SerializeField] private float totalTimeToComplete;
    [SerializeField] private float totalTimeToCompleteAnimation = 1f;
    [SerializeField] private UnityEvent onFinishTween;
    [SerializeField] private UnityEvent onLevelUp;

    [Header("Independent Level Up")]
    [SerializeField] private UnityEvent onStartTweenIndependent;
    [SerializeField] private UnityEvent onLevelUpIndependent;
    [SerializeField] private UnityEvent onFinishTweenIndependent;

    private Zalnorel.Backgammon.User user;
    /// <summary>
    /// Level the bar currently shows; UpdateSlider subtracts it from the new level to get the
    /// number of full wraps.
    /// </summary>
    private int currentLevel;

    private Slider slider;

    private WaitForEndOfFrame endOfFrame;

    /// <summary>
    /// Set by the onLevelChanged handler and cleared by FillSlide after each level-up, so one event
    /// releases one wrap.
    /// </summary>
    private bool levelStatsUpdated;

    private void Awake()
    {
        slider = GetComponent<Slider>();
        endOfFrame = new WaitForEndOfFrame();        
    }

    private void OnEnable()
    {
        user = Zalnorel.Backgammon.User.Instance;
        user.OnLoggedIn(Initialize);

        user.GetPlayerLevelObject().onLevelChanged += LevelUpdatedStats;
    }

    void Initialize(object sender, EventArgs e)
    {
        StartCoroutine(DelayInit());
    }

    IEnumerator DelayInit()
    {
        yield return null;
       
        currentLevel = user.GetPlayerLevel();

        //still not properly initialized somehow
        if (user.GetPlayerLevel() == 0)
        {
            user.RefreshStats();
            currentLevel = user.GetPlayerLevel();
        }

        slider.value = user.LevelProgression;

    }

    void LevelUpdatedStats(int newLevel)
    {
        levelStatsUpdated = true;
    }

    private void OnDisable()
    {
        user.RemoveLoggedInEvent(Initialize);
        user.GetPlayerLevelObject().onLevelChanged -= LevelUpdatedStats;
    }

    public void UpdateSlider(int newLevel, float progression, bool independent)
    {
        // A level of 0 is counted as 1 so that an unloaded level does not add extra wraps.
        if (currentLevel == 0)
            currentLevel = 1;


        // Example: with level 3 shown, newLevel 5 and progression 0.4, count is 2. That gives two
        // full fills with level-ups, then a fill to 0.4. A lower newLevel gives a negative count
        // and no fill at all.
        StartCoroutine(FillSlide(progression, (newLevel - currentLevel), independent));
        currentLevel = newLevel;
    }

    IEnumerator FillSlide(float progression, int count, bool independent)
    {
        if (independent)
        {
            onStartTweenIndependent.Invoke();
            yield return new WaitForSeconds(1f);
        }
        
        float initialValue = slider.value;
        float remainingTime = totalTimeToComplete;
        float end = progression;

        float timePassed = 0;

        float timeToWait = 1f;

        int initialCount = count;


        AudioController.Play("sfx_menu_ui_feedback_xpgain");
        while(count >= 0)
        {
            if (count > 0)
                end = 1f;
            else
                end = progression;

            // Each pass lasts totalTimeToComplete times the part still unfilled when the pass
            // starts. A bar starting at 0 takes the whole time; one starting at 0.5 takes half.
            remainingTime = totalTimeToComplete * (1f - slider.value);
            while (slider.value < end)
            {
                timePassed += Time.deltaTime;
                slider.value = Mathf.Lerp(initialValue, end, timePassed / remainingTime);
                yield return endOfFrame;
            }

            if (count > 0 && slider.value >= end)
            {
                AudioController.Play("sfx_menu_ui_feedback_levelup");
                timeToWait = totalTimeToCompleteAnimation;

                if (!independent)
                    onLevelUp.Invoke();
                else
                    onLevelUpIndependent.Invoke();

                initialValue = 0f;
                timePassed = 0;
                slider.value = 0f;

                // The next pass does not start until onLevelChanged has fired after this level-up.
                while(!levelStatsUpdated)
                    yield return null;

                levelStatsUpdated = false;
            }

            count--;
        }
        // Invoke finds the method by its name string, so the string must stay in step with
        // FinishTweenDelay.
        if (!independent)
            Invoke("FinishTweenDelay", timeToWait);
        else
            StartCoroutine(FinishTweenDelayIndependent(initialCount, timeToWait));
    }

    

    void FinishTweenDelay()
    {
        onFinishTween.Invoke();
    }

    IEnumerator FinishTweenDelayIndependent(int count, float timeToWait)
    {
        // With no level gained, the finish waits timeToWait, which stays at 1 second. After a
        // level-up it follows on the next frame.
        if (count == 0)
        {
            yield return new WaitForSeconds(timeToWait);

        }
        else
            yield return null;
        onFinishTweenIndependent.Invoke();
    }
}
