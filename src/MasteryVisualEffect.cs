/*
 * Animates a mastery progress bar from a starting value to an ending value out of a maximum, then
 * drives an Animator with whether a ring was earned. SetValues picks normal or prestige sprites
 * from the mastery level, writes both labels and starts the UpdateSliderValue coroutine. The
 * slider works in fractions of maxValue. IncrementRingLabel shows the level after the stored one.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class MasteryVisualEffect : VisualEffect
{
    // How long, in seconds, it takes to animate the bar upon appearing.
    [SerializeField]
    float duration = 1f;

    // How long, in seconds, it takes to appear before the mastery label updates.
    [SerializeField]
    float labelUpdateTime = 0.9f;

    [SerializeField]
    TextMeshProUGUI textMesh;

    [SerializeField]
    TextMeshProUGUI ringLabel;
    [SerializeField]
    GameObject ringLabelContainer;

    [SerializeField]
    Slider slider;

    // Bar Fill Image and sprite references
    [SerializeField]
    Image barFill;
    [SerializeField]
    Sprite normalBar;
    [SerializeField]
    Sprite prestigeBar;

    [SerializeField]
    Image barBackground;
    [SerializeField]
    Sprite normalBarBackground;
    [SerializeField]
    Sprite prestigeBarBackground;

    Animator animator;
    int maxValue;
    int startingValue;
    int endingValue;
    int masteryLevel;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void SetValues(int starting, int ending, int max, int masteryLevel)
    {
        startingValue = starting;
        endingValue = ending;
        maxValue = max;
        this.masteryLevel = masteryLevel;

        // A mastery level above zero shows the ring counter and the prestige bar art. Zero hides
        // the counter and uses the normal art.
        if (masteryLevel > 0)
        {
            ringLabelContainer.SetActive(true);
            barFill.sprite = prestigeBar;
            barBackground.sprite = prestigeBarBackground;
        }
        else
        {
            ringLabelContainer.SetActive(false);
            barFill.sprite = normalBar;
            barBackground.sprite = normalBarBackground;
        }

        UpdateRingLabel(masteryLevel);
        slider.value = starting;
        UpdateLabel(startingValue);
        StartCoroutine(UpdateSliderValue());
    }

    public IEnumerator UpdateSliderValue()
    {
        // Both values are fractions of maxValue. With maxValue 0, the float division yields
        // infinity or NaN instead of throwing.
        float startingPercent = (float)startingValue / (float)maxValue;
        float endingPercent = (float)endingValue / (float)maxValue;
        float TotalTime = 0;

        slider.value = startingPercent;
        while (TotalTime < duration)
        {
            // The ending label is written only on frames whose elapsed time has reached
            // labelUpdateTime while still staying below duration.
            if (TotalTime >= labelUpdateTime)
            {
                UpdateLabel(endingValue);
            }

            TotalTime += Time.deltaTime;
            float value = Mathf.Lerp(startingPercent, endingPercent, TotalTime / duration);
            // Past the maximum the bar wraps around. Starting 8, ending 12 and max 10 give a range
            // of 0.8 to 1.2, and a lerp value of 1.1 becomes 0.1.
            if (value > 1.0f && endingValue >= maxValue)
            {
                value = value % 1.0f;
            }
            slider.value = value;

            yield return null;
        }       
 
        // The value is 0 when the maximum was not reached. It is 1 when the maximum was reached at
        // mastery level 0, and 2 when it was reached at a higher level. The Animator receives it
        // before the done trigger.
        int ringAnim = 0;
        if (endingValue >= maxValue)
        {
			if (masteryLevel == 0)
            {
                ringAnim = 1;
            }
            else
            {
                ringAnim = 2;
            }
        }
        animator.SetInteger("Int-RingsEarned", ringAnim);
        animator.SetTrigger("Trigger-Done");
    }

    void UpdateLabel(int value)
    {
        textMesh.text = string.Format("{0}/{1}", value, maxValue);
    }

    public void IncrementRingLabel()
    {
        UpdateRingLabel(masteryLevel + 1);
    }

    void UpdateRingLabel(int level)
    {
        if (level > 0)
        {
            ringLabel.text = string.Format("x{0}", level);
        }
    }
}
