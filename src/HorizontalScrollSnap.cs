/*
 * Snaps a horizontally scrolling strip of pages to fixed positions. After a two-frame delay, Init
 * lays out the pages, records one container position per snap point and wires the optional next
 * and previous buttons. Drag input comes in through OnDrag and DragEnd. A short drag that travels
 * far enough moves one page from where the drag began; any other drag lets Update ease the
 * container to the nearest recorded position. CurrentScreen turns the container's left offset into
 * a page index, and ChangeBulletsInfo mirrors that index onto the pagination toggles. _positions,
 * _screens and _containerSize are filled by Init, so the other methods rely on it having finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MyScrollRect))]
public class HorizontalScrollSnap : MonoBehaviour
{
    [Tooltip("The container the screens or pages belong to. REQUIRED")]
    public Transform ScreensContainer;

    [Tooltip("The gameobject that contains toggles which suggest pagination. THIS CAN BE MISSING")]
    public GameObject Pagination;

    [Tooltip("Button to go to the next page. THIS CAN BE MISSING")]
    public GameObject NextButton;

    [Tooltip("Button to go to the previous page. THIS CAN BE MISSING")]
    public GameObject PrevButton;

	[Tooltip("How fast the scroll moves to a snapping position after the user released it.")]
	public float snapSpeed = 7.5f;

	[Tooltip("How many snapping positions each scroll item will have.")]
	public int screensPerItem = 0;

    public bool UseFastSwipe = true;

    /// <summary>
    /// Minimum x distance, in local units, the container must travel for a drag to count as a fast
    /// swipe.
    /// </summary>
    public int FastSwipeThreshold = 100;

    private bool _fastSwipeTimer = false;

    private int _fastSwipeCounter = 0;

    /// <summary>
    /// Maximum number of Update frames a drag may last and still count as a fast swipe.
    /// </summary>
    private int _fastSwipeTarget = 30;

    /// <summary>
    /// Set true when a drag ends, so the next OnDrag call runs OnDragStart exactly once.
    /// </summary>
    private bool _startDrag = true;
    private Vector3 _startPosition = new Vector3();

    private int _screens = 1;

    private int _startingScreen = 1;

    /// <summary>
    /// One container localPosition per snap point, indexed by screen number.
    /// </summary>
    private List<Vector3> _positions;

    private MyScrollRect _scroll_rect;

    private Vector3 _lerp_target;

    private bool _lerp;

    /// <summary>
    /// The container's offsetMax.x after DistributePages, used as the total scroll width in
    /// CurrentScreen.
    /// </summary>
    int _containerSize;
    private bool fastSwipe;
    /// <summary>
    /// Screen index captured at drag start; NextScreenCommand and PrevScreenCommand step from it.
    /// </summary>
    private int _currentScreen;

    IEnumerator Init()
    {
        // The layout and measuring below run only after these two waits, so anything that reads
        // _positions or _containerSize has to come after Init.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        DistributePages();
        // Example: 4 children with screensPerItem 1 give 4 screens.
        _screens = ScreensContainer.childCount * screensPerItem;
        _startingScreen = 1;
        _scroll_rect = gameObject.GetComponent<MyScrollRect>();
        _lerp = false;
        _positions = new List<Vector3>();
        if (_screens > 0)
        {
            // Setting the normalized position moves the container, and its localPosition is then
            // sampled; with 4 screens the samples are taken at 0, 1/3, 2/3 and 1.
            for (int i = 0; i < _screens; ++i)
            {
                _scroll_rect.horizontalNormalizedPosition = (float)i / (float)Mathf.Max(_screens - 1, 1);
                _positions.Add(ScreensContainer.localPosition);
            }
        }
        // Starts on the first page; one screen divides by 1, so its position is 0.
        _scroll_rect.horizontalNormalizedPosition = (float)(_startingScreen - 1) / (float)Mathf.Max(_screens - 1, 1);
        _containerSize = (int)ScreensContainer.gameObject.GetComponent<RectTransform>().offsetMax.x;
        ChangeBulletsInfo(CurrentScreen());

        if (NextButton)
        {
            NextButton.GetComponent<Button>().onClick.AddListener(() => {
                NextScreen();
            });
        }

        if (PrevButton)
        {
            PrevButton.GetComponent<Button>().onClick.AddListener(() => {
                PreviousScreen();
            });
        }
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(Init());
    }

    private void Update()
    {
        if (_lerp)
        {
            // Each frame closes the fraction snapSpeed*deltaTime of the remaining gap, e.g.
            // 7.5*0.016 ≈ 0.12, so the motion slows as it nears the target.
            ScreensContainer.localPosition = Vector3.Lerp(ScreensContainer.localPosition, _lerp_target, snapSpeed * Time.deltaTime);
            if (Vector3.Distance(ScreensContainer.localPosition, _lerp_target) < 0.005f)
            {
                // Below 0.005 units the ease stops and the container stays where it is, without
                // being set exactly to the target.
                _lerp = false;
            }
            if (Vector3.Distance(ScreensContainer.localPosition, _lerp_target) < 10f)
            {
                // Bullets are updated on every frame once the container is within 10 units, until
                // the ease stops.
                ChangeBulletsInfo(CurrentScreen());
            }
        }

        if (_fastSwipeTimer)
        {
            // Counts frames, not seconds, since the drag began.
            _fastSwipeCounter++;
        }
    }

    public void DragEnd()
    {
        _startDrag = true;
        // If fast swipe determine direction and send the scroll in that direction
        if (_scroll_rect.horizontal)
        {
            if (UseFastSwipe)
            {
                fastSwipe = false;
                _fastSwipeTimer = false;
                // A fast swipe needs both conditions: at most _fastSwipeTarget frames and more
                // than FastSwipeThreshold units of x travel, e.g. 150 units in 20 frames.
                if (_fastSwipeCounter <= _fastSwipeTarget)
                {
                    if (Math.Abs(_startPosition.x - ScreensContainer.localPosition.x) > FastSwipeThreshold)
                    {
                        fastSwipe = true;
                    }
                }
                if (fastSwipe)
                {
                    // A positive difference means the container moved left, which advances to the
                    // next page.
                    if (_startPosition.x - ScreensContainer.localPosition.x > 0)
                    {
                        NextScreenCommand();
                    }
                    else
                    {
                        PrevScreenCommand();
                    }
                }
                else
                {
                    _lerp = true;
                    // A slow or short drag settles on whichever recorded position is closest to
                    // where it was released.
                    _lerp_target = FindClosestFrom(ScreensContainer.localPosition, _positions);
                }
            }
            else
            {
                _lerp = true;
                _lerp_target = FindClosestFrom(ScreensContainer.localPosition, _positions);
            }
        }
    }

    public void OnDrag()
    {
        // Any drag cancels an ease in progress.
        _lerp = false;
        if (_startDrag)
        {
            OnDragStart();
            _startDrag = false;
        }
    }

    public void OnDragStart()
    {
        // Records where the drag began and starts frame counting; the page index is frozen here
        // for the swipe commands.
        _startPosition = ScreensContainer.localPosition;
        _fastSwipeCounter = 0;
        _fastSwipeTimer = true;
        _currentScreen = CurrentScreen();
    }

    public void NextScreen()
    {
        // Reads the live position, so a press during an ease steps from whatever CurrentScreen
        // reports at that moment.
        if (CurrentScreen() < _screens - 1)
        {
            _lerp = true;
            _lerp_target = _positions[CurrentScreen() + 1];
            ChangeBulletsInfo(CurrentScreen() + 1);
        }
    }

    public void PreviousScreen()
    {
        if (CurrentScreen() > 0)
        {
            _lerp = true;
            _lerp_target = _positions[CurrentScreen() - 1];
            ChangeBulletsInfo(CurrentScreen() - 1);
        }
    }

    private void NextScreenCommand()
    {
        // Steps from the drag-start index rather than the release position, so a fast swipe moves
        // exactly one page from where it began.
        if (_currentScreen < _screens - 1)
        {
            _lerp = true;
            _lerp_target = _positions[_currentScreen + 1];
            ChangeBulletsInfo(_currentScreen + 1);
        }
    }

    private void PrevScreenCommand()
    {
        if (_currentScreen > 0)
        {
            _lerp = true;
            _lerp_target = _positions[_currentScreen - 1];
            ChangeBulletsInfo(_currentScreen - 1);
        }
    }

    private Vector3 FindClosestFrom(Vector3 start, List<Vector3> positions)
    {
        Vector3 closest = Vector3.zero;
        float distance = Mathf.Infinity;
        // Scans every snap point, and a tie keeps the earlier one; with an empty list it returns
        // Vector3.zero.
        foreach (Vector3 position in _positions)
        {
            if (Vector3.Distance(start, position) < distance)
            {
                distance = Vector3.Distance(start, position);
                closest = position;
            }
        }
        return closest;
    }

    public int CurrentScreen()
    {
        float absPoz = Math.Abs((ScreensContainer.gameObject.GetComponent<RectTransform>().offsetMin.x));
        // The clamp to [1, size-1] keeps the index below _screens even at full scroll. Example:
        // size 3240 with 4 screens and offsetMin.x -2160 gives 2160/3240*4 = 2.67, truncated to 2;
        // at -3240 the clamp to 3239 gives 3.
        absPoz = Mathf.Clamp(absPoz, 1, _containerSize - 1);
        // One page leaves no scroll width, so it is page 0.
        float calc = _containerSize > 0 ? (absPoz / _containerSize) * _screens : 0;
        return (int)calc;
    }

    private void ChangeBulletsInfo(int currentScreen)
    {
        if (Pagination)
        {
            for (int i = 0; i < Pagination.transform.childCount; i++)
            {
                // Only the toggle whose child index equals the screen is switched on, and an
                // out-of-range index switches all of them off. Every Pagination child must carry a
                // Toggle.
                Pagination.transform.GetChild(i).GetComponent<Toggle>().isOn = (currentScreen == i) ? true : false;
            }
        }
    }

    private void DistributePages()
    {
        int offset = 0;
        int width = Screen.width;
        int dist = 0;
        int lastObjectPos = 0;
        for (int i = 0; i < ScreensContainer.transform.childCount; i++)
        {
            RectTransform child = ScreensContainer.transform.GetChild(i).gameObject.GetComponent<RectTransform>();
            // Pages are spaced by Screen.width, while each one is sized to this object's
            // RectTransform sizeDelta.
            lastObjectPos = offset + i * width;
            child.anchoredPosition = new Vector2(lastObjectPos, 0f);
            child.sizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x, gameObject.GetComponent<RectTransform>().sizeDelta.y);
        }
        // With offset 0, dist is the last child's x. For example, 4 children at width 1080 sit at
        // 0, 1080, 2160 and 3240, giving offsetMax.x 3240.
        dist = (lastObjectPos) + offset * -1;
        ScreensContainer.GetComponent<RectTransform>().offsetMax = new Vector2(dist, 0);
    }
}
