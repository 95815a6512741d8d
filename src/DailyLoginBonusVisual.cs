/*
 * Draws the seven-day bonus panel and its prize animations for the manager. PopulatePanel stores
 * the week's setup and the day index. It then sets each day's animation clip and box sprite. The
 * prize give, popup timeout, next-day swap and popup box calls all read those two stored values.
 * Box types are the strings Bronze, Silver and Gold, each with a closed and an opened sprite. Any
 * other string leaves the sprite unchanged.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class DailyLoginBonusVisual : MonoBehaviour
{
    [Header("Scene References")]
    [SerializeField]
    Image[] prizeBoxImages;
    [SerializeField]
    Animation[] animationDays;
    [SerializeField]
    GameObject[] nextDayIdentifiers;
    [SerializeField]
    Animation animationWeek;
    [SerializeField]
    GameObject collectButton;
    [SerializeField]
    GameObject okButton;
    [SerializeField]
    Image prizeBoxPopupImage;
    [SerializeField]
    GenericPrizePopup genericPrizePopup;

    [Header("Prefab References")]
    [SerializeField]
    Sprite bronzeBox;
    [SerializeField]
    Sprite silverBox;
    [SerializeField]
    Sprite goldBox;
    [SerializeField]
    Sprite bronzeBoxOpened;
    [SerializeField]
    Sprite silverBoxOpened;
    [SerializeField]
    Sprite goldBoxOpened;

    [Header("Animation Names")]
    [SerializeField]
    string dayDone;
    [SerializeField]
    string dayActive;
    [SerializeField]
    string dayNext;
    [SerializeField]
    string dayTransition;
    [SerializeField]
    string weekIn;
    [SerializeField]
    string weekOut;

    [Header("Configuration")]
    [SerializeField]
    float prizeBoxTweenDuration = 1f;
    [SerializeField]
    float prizeBoxScaleAmount = 1.5f;

    /// <summary>
    /// Set only by PopulatePanel; SwapToNextDay does not advance currentDayIndex.
    /// </summary>
    WeeklySetupConfig currentSetup;
    int currentDayIndex;

    [Header("Events")]
    [SerializeField]
    UnityEvent OnPrizePopupStart;
    [SerializeField]
    UnityEvent OnPrizePopupEnd;

    /// <summary>
    /// Start position of the box that ShowPrizeGive moves, restored by PrizePopupTimeout.
    /// </summary>
    Vector3 lastOriginPrizeBoxPos;

    int doubleSixAmount;
    int doubleXPAmount;
    int wildDiceAmount;
    int rerollAmount;

    private const string doubleSixId = "double_6";
    private const string doubleXPId = "double_xp";
    private const string wildDiceId = "wild_dice";
    private const string rerollId = "re_roll";

    public void PopulatePanel(WeeklySetupConfig _currentSetup, int _currentDayIndex)
    {
        // Refreshes the power-up counts in the prize popup before the panel is redrawn.
        genericPrizePopup.UpdateAllPowerUpAmounts();
        currentSetup = _currentSetup;
        currentDayIndex = _currentDayIndex;
        // The loop always covers seven days, so animationDays, prizeBoxImages and prizes need at
        // least seven entries. Earlier days show done and opened, the current day shows active and
        // closed, and later days show next and closed.
        for (int i = 0; i < 7; ++i)
        {
            animationDays[i].Stop();
            if (_currentDayIndex > i)
            {
                animationDays[i].Play(dayDone);
                switch (_currentSetup.prizes[i])
                {
                    case "Bronze":
                        prizeBoxImages[i].sprite = bronzeBoxOpened;
                        break;
                    case "Silver":
                        prizeBoxImages[i].sprite = silverBoxOpened;
                        break;
                    case "Gold":
                        prizeBoxImages[i].sprite = goldBoxOpened;
                        break;
                }
            }
            else if (_currentDayIndex == i)
            {
                animationDays[i].Play(dayActive);
                switch (_currentSetup.prizes[i])
                {
                    case "Bronze":
                        prizeBoxImages[i].sprite = bronzeBox;
                        break;
                    case "Silver":
                        prizeBoxImages[i].sprite = silverBox;
                        break;
                    case "Gold":
                        prizeBoxImages[i].sprite = goldBox;
                        break;
                }
            }
            else if (_currentDayIndex < i)
            {
                animationDays[i].Play(dayNext);
                switch (_currentSetup.prizes[i])
                {
                    case "Bronze":
                        prizeBoxImages[i].sprite = bronzeBox;
                        break;
                    case "Silver":
                        prizeBoxImages[i].sprite = silverBox;
                        break;
                    case "Gold":
                        prizeBoxImages[i].sprite = goldBox;
                        break;
                }
            }
        }
    }

    public void ShowPrizeGive()
    {
        collectButton.SetActive(false);
        // A Canvas with overrideSorting at order 50 draws the box above its siblings while it
        // moves. It is destroyed when the position tween finishes.
        prizeBoxImages[currentDayIndex].gameObject.AddComponent<Canvas>();
        var canvas = prizeBoxImages[currentDayIndex].gameObject.GetComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = 50;
        lastOriginPrizeBoxPos = prizeBoxImages[currentDayIndex].gameObject.transform.position;
        // Both tweens last prizeBoxTweenDuration. The scale grows to prizeBoxScaleAmount while the
        // world position moves to Vector3.up. Then the box hides and OnPrizePopupStart fires.
        DOTween.To(() => prizeBoxImages[currentDayIndex].gameObject.transform.localScale, x => prizeBoxImages[currentDayIndex].gameObject.transform.localScale = x, new Vector3(prizeBoxScaleAmount, prizeBoxScaleAmount, 1), prizeBoxTweenDuration);
        DOTween.To(() => prizeBoxImages[currentDayIndex].gameObject.transform.position, x => prizeBoxImages[currentDayIndex].gameObject.transform.position = x, Vector3.up, prizeBoxTweenDuration).OnComplete(() => { prizeBoxImages[currentDayIndex].gameObject.SetActive(false); Destroy(canvas); OnPrizePopupStart.Invoke(); });
    }

    public void PrizePopupTimeout()
    {
        // Puts the box back at its start position and normal size, but transparent. It then fades
        // in over one second with the opened sprite.
        prizeBoxImages[currentDayIndex].canvasRenderer.SetAlpha(0);
        prizeBoxImages[currentDayIndex].gameObject.transform.localScale = new Vector3(1, 1, 1);
        prizeBoxImages[currentDayIndex].gameObject.SetActive(true);
        prizeBoxImages[currentDayIndex].gameObject.transform.position = lastOriginPrizeBoxPos;
        prizeBoxImages[currentDayIndex].CrossFadeAlpha(1, 1, false);
        switch (currentSetup.prizes[currentDayIndex])
        {
            case "Bronze":
                prizeBoxImages[currentDayIndex].sprite = bronzeBoxOpened;
                break;
            case "Silver":
                prizeBoxImages[currentDayIndex].sprite = silverBoxOpened;
                break;
            case "Gold":
                prizeBoxImages[currentDayIndex].sprite = goldBoxOpened;
                break;
        }
        OnPrizePopupEnd.Invoke();
    }

    public void PrepareReturningPanel()
    {
        // Replaces the collect button with the OK button while the returning sequence runs.
        collectButton.SetActive(false);
        okButton.SetActive(true);
    }

    public void RepopulationEffect(bool show)
    {
        // With no week Animation, nothing plays and the first day's marker is not shown.
        if(animationWeek == null)
        {
            return;
        }

        if (show)
        {
            // Shows the first day's next-day marker, then queues the week-in clip behind any clip
            // already playing.
            if (0 < nextDayIdentifiers.Length && nextDayIdentifiers[0] != null)
            {
                nextDayIdentifiers[0].SetActive(true);
            }

            animationWeek.PlayQueued(weekIn);
        }
        else
        {
            animationWeek.PlayQueued(weekOut);
        }
    }

    public void SwapToNextDay()
    {
        for (int i = 0; i < 7; ++i)
        {
            animationDays[i].Stop();
            // Example: currentDayIndex 2 marks days 0 to 2 as done and opened. It queues the
            // transition and then the active clip on day 3, and plays the next clip on days 4 to
            // 6.
            if (currentDayIndex + 1 > i)
            {
                animationDays[i].Play(dayDone);
                switch (currentSetup.prizes[i])
                {
                    case "Bronze":
                        prizeBoxImages[i].sprite = bronzeBoxOpened;
                        break;
                    case "Silver":
                        prizeBoxImages[i].sprite = silverBoxOpened;
                        break;
                    case "Gold":
                        prizeBoxImages[i].sprite = goldBoxOpened;
                        break;
                }
            }
            else if (currentDayIndex + 1 == i)
            {
                // Queued, so the active clip starts only after the transition finishes.
                animationDays[i].PlayQueued(dayTransition);
                animationDays[i].PlayQueued(dayActive);

                // Bounds and null checked, so days with no marker skip it.
                if (i < nextDayIdentifiers.Length && nextDayIdentifiers[i] != null)
                {
                    nextDayIdentifiers[i].SetActive(true);
                }
            }
            else if (currentDayIndex + 1 < i)
            {
                animationDays[i].Play(dayNext);
            }
        }
    }

    public void PopulatePrizeBoxes(string itemId)
    {
        // The popup shows today's closed box, and the granted item id is passed on to the generic
        // popup.
        switch (currentSetup.prizes[currentDayIndex])
        {
            case "Bronze":
                prizeBoxPopupImage.sprite = bronzeBox;
                break;
            case "Silver":
                prizeBoxPopupImage.sprite = silverBox;
                break;
            case "Gold":
                prizeBoxPopupImage.sprite = goldBox;
                break;
        }

        genericPrizePopup.PopulatePrizeBoxes(itemId);
    }
}
