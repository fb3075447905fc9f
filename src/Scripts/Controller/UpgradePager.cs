/*
 * Runs a four-page horizontal pager over the boat upgrade panels, built on a ScrollRect. Start
 * computes one anchored container position per page, picks the starting page from the boat's
 * progress, and marks pages beyond the next level as locked. Buttons, icon presses and drags all
 * end in LerpToPage. LerpToPage sets a target that Update eases toward each frame until the
 * container snaps into place. While tutorialPhase is 17, scrolling is disabled and each navigation
 * handler ignores input.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(ScrollRect))]
public class UpgradePager : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    [HideInInspector]
    public static UpgradePager instance;

    [Header("Pager")]
    public GameObject upgradePanelParent;
    public List<UpgradePanelFiller> upgradePanelFiller;
    public List<UpgradePanel> upgradePanelList;

    [Header("Pager Customization")]
    [Tooltip("Set starting page index - starting from 0")]
    public int startingPage;
    [Tooltip("Threshold time for fast swipe in seconds")]
    public float fastSwipeThresholdTime = 0.3f;
    [Tooltip("Threshold time for fast swipe in (unscaled) pixels")]
    public int fastSwipeThresholdDistance = 100;
    [Tooltip("How fast will page lerp to target position")]
    public float decelerationRate = 10f;

    [Header("Navigation (Optional)")]
    public Button leftButton;
    public Button rightButton;

    [Header("Page Selection (Optional)")]
    public Sprite unselectedPage;
    public Sprite selectedPage;
    private bool isMovingRight;
    public List<Transform> pageIndicators;
    public List<Text> levelTextList;
    public List<GameObject> locksList;
    public Color selectedColor, normalColor, lockedColor;
    public Sprite normalCategoryImage, lockedCategoryImage;
    public List<Image> pageSelectionImages;
    public List<GameObject> pageButtonsGO;
    /// <summary>
    /// The upper bound on a fast swipe's distance, set to the viewport width in Start.
    /// </summary>
    private int fastSwipeThresholdMaxLimit;
    private ScrollRect scrollRect;
    private RectTransform scrollRectTransform;
    private RectTransform containerTransform;

    /// <summary>
    /// The index, from 0 to 3, of the page shown or targeted. It changes as soon as a lerp starts,
    /// not when the lerp ends.
    /// </summary>
    public int currentPage;

    private bool shouldLerp;
    private Vector2 lerpTarget;
    /// <summary>
    /// Container anchored positions, one per page, filled by SetPagePositions.
    /// </summary>
    private List<Vector2> pagePositions;

    /// <summary>
    /// Set on the first OnDrag call and cleared when the drag ends, so the start time and position
    /// are captured once per drag.
    /// </summary>
    private bool isDragging;
    private float draggingTimeStamp;
    private Vector2 draggingStartPosition;

    //Page Selection
    public Text boatName;

    private bool isPageSelectionEnabled;
    private int previousPageSelectionIndex;
    private List<List<Image>> pageIndicatorsImageSetList;

	void Awake()
	{
        instance = this;
	}

    // Use this for initialization
    void Start()
    {
        boatName.text = Localization.GetText("boat_names", GameControl.instance.boat.meta.nameLocalizationId);

        UpdateUpgradePanels();

        scrollRect = GetComponent<ScrollRect>();
        // Tutorial phase 17 disables the ScrollRect so the page cannot be dragged.
        if (GeneralStats.tutorialPhase.content == 17)
        {
            scrollRect.enabled = false;
        }
        scrollRectTransform = GetComponent<RectTransform>();

        containerTransform = scrollRect.content;
        fastSwipeThresholdMaxLimit = (int)scrollRectTransform.rect.width;

        // Page selection runs only when both indicator sprites are assigned.
        isPageSelectionEnabled = unselectedPage != null && selectedPage != null;

        if(isPageSelectionEnabled)
        {
            previousPageSelectionIndex = -1;
            pageIndicatorsImageSetList = new List<List<Image>>();
        }

        isMovingRight = false;
        shouldLerp = false;
        pagePositions = new List<Vector2>();

        // Before boat state 3, the pager opens on the page after the boat's level, capped at 3:
        // state 0 opens page 1 and state 2 opens page 3. From state 3 on, it opens the page of the
        // equipped state.
        if(GameControl.instance.boat.meta.state.content < 3)
        {
            startingPage = Mathf.Min(GameControl.instance.boat.meta.state.content + 1 , 3);
        }
        else
        {
            startingPage = GameControl.instance.boat.meta.equipedState.content;
        }

        InitializePager();
        CheckIfShouldHideNavigationButton(rightButton,currentPage+1);

        LockPages();

        // The tween lasts half of one frame's time, so the starting page's button parent reaches
        // local y 20 almost at once.
        pageButtonsGO[startingPage].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(20f, 0.5f * Time.deltaTime);
        levelTextList[startingPage].color = selectedColor;
    }

    // Update is called once per frame
    void Update()
    {
        if(shouldLerp)
        {
            Lerp();

            //Stop lerping of target page reached
            if(Vector2.SqrMagnitude(containerTransform.anchoredPosition - lerpTarget) < 0.25f)
            {
                // Snaps once the container is within 0.5 units of the target, because the squared
                // distance is compared with 0.25.
                StopLerping();
            }

            if(isPageSelectionEnabled)
            {
                // Keeps the selection on the page nearest the container while it moves.
                SetCurrentPageSelectionIndex( GetNearestPage() );
            }
        }
    }

    public void UpdateUpgradePanels()
    {
        for (int i = 0; i < upgradePanelList.Count; i++)
        {
            upgradePanelList[i].PrepareForLvl(i);
            upgradePanelList[i].gameObject.SetActive(true);
        }
    }

    void Lerp()
    {
        // At a rate of 10 and a 16 ms frame, the container covers 16% of the remaining gap. Frames
        // of 0.1 s or longer jump straight to the target.
        float decelerate = Mathf.Min(decelerationRate * Time.deltaTime, 1f);
        containerTransform.anchoredPosition = Vector2.Lerp(containerTransform.anchoredPosition, lerpTarget, decelerate);
    }

    void StopLerping()
    {
        // Setting the exact target and zeroing the ScrollRect velocity keeps leftover inertia from
        // moving the content after the snap.
        containerTransform.anchoredPosition = lerpTarget;
        scrollRect.velocity = Vector2.zero;
        shouldLerp = false;
    }

    void InitializePager()
    {
        SetPagePositions();
        SetCurrentPage(startingPage);

        if(isPageSelectionEnabled)
        {
            CachePageIndicatorsImageSets();
            SetCurrentPageSelectionIndex(startingPage);
        }
    }

    void SetPagePositions()
    {
        int width = (int)scrollRectTransform.rect.width;
        int height = (int)scrollRectTransform.rect.height;
        // The container is four viewports wide, one per page.
        int containerWidth = width * 4;

        //Set width of container
        Vector2 newSize = new Vector2(containerWidth, height);
        containerTransform.sizeDelta = newSize;
        // This starting position is replaced right after by SetCurrentPage in InitializePager.
        containerTransform.anchoredPosition = new Vector2(newSize.x / 2f, height);

        //Page size
        Vector2 newPagePosition = Vector2.zero;
        pagePositions.Clear();

        for (int i = 0; i < 4; i++)
        {
            RectTransform child = containerTransform.GetChild(i).GetComponent<RectTransform>();
            // Each of the first four children is centred in its own page slot. With a width of
            // 800, the container is 3200 wide and the pages sit at x -1200, -400, 400 and 1200.
            newPagePosition.x = i * width - containerWidth / 2 + width / 2;
            child.anchoredPosition = newPagePosition;
            // The negated position is stored because moving the container there brings that page
            // to the centre; page 0 needs the container at x 1200.
            pagePositions.Add(-newPagePosition);
        }
    }

    void SetCurrentPage(int pageIndex)
    {
        // Clamped to 0..3, so an out-of-range page index lands on the nearest end page.
        pageIndex = Mathf.Clamp(pageIndex, 0, 3);
        containerTransform.anchoredPosition = pagePositions[pageIndex];
        currentPage = pageIndex;
    }

    void CachePageIndicatorsImageSets()
    {
        for (int i = 0; i < pageIndicators.Count; i++)
        {
            pageIndicatorsImageSetList.Add(new List<Image>());

            for (int j = 0; j < pageIndicators[i].childCount; j++)
            {
                //Cache indicators image
                Image sprite = pageIndicators[i].GetChild(j).gameObject.GetComponentInChildren<Image>();
                pageIndicatorsImageSetList[i].Add(sprite);
            }
        }
    }

    void SetCurrentPageSelectionIndex(int pageIndex)
    {
        //Set previous indicator's sprite to unselected
        if (previousPageSelectionIndex >= 0 && previousPageSelectionIndex != pageIndex)
        {
            SetPageIndicatorsDefaultColor();
        }

        SetCurrentPageIndicatorColor(pageIndex);

        previousPageSelectionIndex = pageIndex;
    }

    void SetPageIndicatorsDefaultColor()
    {
        for (int i = 0; i < pageIndicatorsImageSetList.Count; i++)
        {
        }
    }

    void SetCurrentPageIndicatorColor(int pageIndex)
    {
        if (pageIndex != previousPageSelectionIndex && pageIndex == currentPage)
        {
        }
    }

    public void LerpToPage(int pageIndex)
    {
        pageIndex = Mathf.Clamp(pageIndex, 0, 3);

        // Play the ting sound only on page change
        if (currentPage != pageIndex)
            MelvovexAudio.WEvent("swipe");

        lerpTarget = pagePositions[pageIndex];
        // Update does the actual movement. currentPage changes at once, so the next call counts
        // from the new page.
        shouldLerp = true;
        currentPage = pageIndex;
        CheckIfShouldHideNavigationButton(rightButton, 3);
        CheckIfShouldHideNavigationButton(leftButton, 0);
    }

    /// <summary>
    /// Visibility depends only on currentPage: page 0 hides the left button, page 3 hides the right
    /// one, and the pages between show both. The button argument only has to be non-null.
    /// </summary>
    public void CheckIfShouldHideNavigationButton(Button button, int pageMarker)
    {

        if (button != null)
        {
            if (currentPage == 0)
            {
                leftButton.gameObject.SetActive(false);
                rightButton.gameObject.SetActive(true);
            }
            else if (currentPage == 3)
            {
                leftButton.gameObject.SetActive(true);
                rightButton.gameObject.SetActive(false);
            }
            else
            {
                leftButton.gameObject.SetActive(true);
                rightButton.gameObject.SetActive(true);
            }
        }
    }

    public virtual void PageSelectionIconPressed(int pageIndex)
    {
        if (GeneralStats.tutorialPhase.content != 17)
        {
            // Play the button sound on icon press
            MelvovexAudio.WEvent("button");

            // Forward presses step through LerpToNextPage once per page, and each step advances
            // currentPage. A press on page 2 from page 0 therefore runs two steps and ends
            // targeting page 2. Before each step, the page being left gets its normal or locked
            // text color and its button lowers.
            int selectionDifference = 0;
            if (pageIndex > currentPage)
            {
                selectionDifference = pageIndex - currentPage;
                for (int i = 0; i < selectionDifference; i++)
                {
                    levelTextList[currentPage].color = IsCategoryAvailable(currentPage) ? normalColor : lockedColor;
                    pageButtonsGO[currentPage].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7f, 0.5f * Time.deltaTime);

                    LerpToNextPage();
                }
            }
            else if (pageIndex < currentPage)
            {
                selectionDifference = currentPage - pageIndex;
                // Backward presses step back the same way, with one LerpToPreviousPage per page.
                for (int i = 0; i < selectionDifference; i++)
                {
                    LerpToPreviousPage();
                }
            }
        }
    }

    public virtual void LerpToPreviousPage()
    {
        if (GeneralStats.tutorialPhase.content != 17)
        {
            // On page 0 the call re-targets page 0, which lerps a container dragged past the start
            // back into place.
            if (currentPage != 0)
            {
                LerpToPage(currentPage - 1);
                CheckIfShouldHideNavigationButton(leftButton, currentPage - 1);
                SetPage(currentPage);
            }
            else
            {
                CheckIfShouldHideNavigationButton(leftButton, currentPage);
                LerpToPage(currentPage);
            }
        }

    }

    public virtual void LerpToNextPage()
    {
        if (GeneralStats.tutorialPhase.content != 17)
        {
            if (currentPage != 3)
            {
                LerpToPage(currentPage + 1);
                CheckIfShouldHideNavigationButton(rightButton, currentPage + 1);
                SetPage(currentPage);
            }
            else
            {
                CheckIfShouldHideNavigationButton(rightButton, currentPage);
                LerpToPage(currentPage);
            }
        }
    }

    void SetPage(int page)
    {
        // Every button is first lowered and given its normal or locked color, so only the selected
        // page ends up raised and in the selected color. Locked pages also tint their selection
        // image.
        for (int i = 0; i < 4; i++)
        {
            if (IsCategoryAvailable(i))
            {
                levelTextList[i].color = normalColor;
                pageButtonsGO[i].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7f, 0.5f * Time.deltaTime);
            }
            else
            {
                levelTextList[i].color = lockedColor;
                pageSelectionImages[i].color = lockedColor;
                pageButtonsGO[i].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7f, 0.5f * Time.deltaTime);
            }
        }

        levelTextList[page].color = selectedColor;
        pageButtonsGO[page].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(20f, 0.5f * Time.deltaTime);
    }

    public void LockPages()
    {
        for (int i = 0; i < upgradePanelList.Count; i++)
        {
            // Pages up to one past the boat's state get the normal image and color. With state 1,
            // pages 0 to 2 are normal and page 3 is locked.
            if (i <= GameControl.instance.boat.meta.state.content + 1)
            {
                pageButtonsGO[i].GetComponent<Image>().sprite = normalCategoryImage;
                locksList[i].SetActive(false);
                levelTextList[i].color = normalColor;
                levelTextList[i].gameObject.SetActive(true);
            }
            else
            {
                pageButtonsGO[i].GetComponent<Image>().sprite = lockedCategoryImage;
                locksList[i].SetActive(false);
                levelTextList[i].color = lockedColor;
                levelTextList[i].gameObject.SetActive(true);
            }
        }
    }

    bool IsCategoryAvailable(int pageIndex)
    {
        // Uses the same rule as LockPages: a page is available when its index is at most the
        // boat's state plus one.
        return pageIndex <= GameControl.instance.boat.meta.state.content + 1;
    }

    int GetNearestPage()
    {
        //Based on the unscaled position
        Vector2 currentPosition = containerTransform.anchoredPosition;

        float distance = float.MaxValue;
        int nearestPage = currentPage;

        for (int i = 0; i < pagePositions.Count; i++)
        {
            float testDist = Vector2.SqrMagnitude(currentPosition - pagePositions[i]);
            // The closest stored position wins. On equal distances the lower index is kept,
            // because only a strictly smaller distance replaces it.
            if (testDist < distance)
            {
                distance = testDist;
                nearestPage = i;
            }
        }

        return nearestPage;
    }

    public void CloseButton()
    {
        if (GeneralStats.tutorialPhase.content != 17)
        {
            // Closing is ignored during tutorial phase 17. Otherwise the whole upgrade panel
            // hierarchy is destroyed after the edit menu is hidden.
            GameControl.instance.boat.CleanSlotsMetas();
            UIController.instance.HideEditMenu();
            Destroy(upgradePanelParent);
            GeneralStats.RefreshSkinUsage();
        }
    }

    public void OnBeginDrag(PointerEventData aEventData)
    {
        if (GeneralStats.tutorialPhase.content != 17)
        {
            // Starting a drag turns horizontal scrolling back on and cancels any running lerp, so
            // the finger takes over from the easing.
            gameObject.GetComponent<ScrollRect>().horizontal = true;
            shouldLerp = false;
            isDragging = false;
        }
    }

    public void OnDrag(PointerEventData aEventData)
    {
        if (GeneralStats.tutorialPhase.content != 17 )
        {
            // The first drag event records when and where the drag began. Later events only update
            // the page selection.
            if (!isDragging)
            {
                isDragging = true;
                draggingTimeStamp = Time.unscaledTime;
                draggingStartPosition = containerTransform.anchoredPosition;
            }
            else if (isPageSelectionEnabled)
            {
                SetCurrentPageSelectionIndex(GetNearestPage());
            }
        }
    }

    public void OnEndDrag(PointerEventData aEventData)
    {
        if (GeneralStats.tutorialPhase.content != 17)
        {
            // A positive difference means the content moved left, toward higher pages.
            float differenceX = draggingStartPosition.x - containerTransform.anchoredPosition.x;

            // A fast swipe must last less than the time threshold and cover more than the distance
            // threshold, but less than one viewport width. At the defaults and a width of 800,
            // dragging from x 400 to 250 in 0.2 s gives 150, so the pager moves to the next page.
            // Slower or longer drags settle on the nearest page instead.
            if (Time.unscaledTime - draggingTimeStamp < fastSwipeThresholdTime && Mathf.Abs(differenceX) > fastSwipeThresholdDistance && Mathf.Abs(differenceX) < fastSwipeThresholdMaxLimit)
            {
                if (differenceX > 0)
                {
                    LerpToNextPage();
                }
                else
                {
                    LerpToPreviousPage();
                }
            }
            else
            {
                LerpToPage(GetNearestPage());
            }

            // Cleared so that the next drag records fresh start values.
            isDragging = false;
        }
    }
}
