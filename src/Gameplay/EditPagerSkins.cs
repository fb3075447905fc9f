/*
 * Drives a two-panel, swipeable pager for an edit screen that shows metas (cat and skin entries)
 * grouped into categories of pages. Start flattens every category's pages into metaPages, and
 * FilterMetaPages rebuilds them as filteredPageList. Within each category that rebuild puts metas
 * with negative state first, then positive, then zero, and pads each page to eight slots with
 * nulls. Two PageFillerEdit panels trade roles: the used one shows currentMetaPage, and the unused
 * one shows the neighbour. LerpToPage swaps them and offsets delta by pageDistance, and Update
 * eases delta back to zero and places both panels, which makes the slide. Buttons, category tabs,
 * drags and the tutorial arrow all move by NextAvailablePage, which skips pages with no
 * non-zero-state meta, and tutorial phase 9 blocks most input.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// The Image gives the object a UI graphic that event raycasts can hit, so the drag handlers on
/// this class receive pointer events.
/// </summary>
[RequireComponent(typeof(Image))]
public class EditPagerSkins : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    #region Fields

    /// <summary>
    /// Set in Awake, so the most recently awakened pager wins if several exist.
    /// </summary>
    [HideInInspector]
    public static EditPagerSkins instance;
    [Header("Pager")]
    public GameObject editPanel;
    /// <summary>
    /// The two panels alternate between the used and unused roles every time LerpToPage runs.
    /// </summary>
    public PageFillerEdit pageFillerEditA;
    public PageFillerEdit pageFillerEditB;

    /// <summary>
    /// Filled by CountPages, which appends without clearing. It keeps the original per-page meta
    /// arrays, which FilterMetaPages uses for slot counts and CleanDirtyMeta scans.
    /// </summary>
    public List<MetaList> metaPages;
    public List<MetaCategory> metaCategories;

    [HideInInspector]
    public List<MetaList> filteredPageList;        // Filtered list of MetaPages

    [HideInInspector]
    public int metaPagesCount;

    [HideInInspector]
    public int currentMetaPage;

    [Header("Pager Customization")]
    public int startingPage;

    [Header("Navigation")]
    public Button leftButton;
    public Button rightButton;

    [Header("Category Selection")]
    public int currentCategory;
    int categorySelected;
    public Color selectedColor;
    public Color normalColor;
    public Color lockedColor;

    public Sprite normalCategoryImage;
    public Sprite lockedCategoryImage;

    public List<Image> pageSelectionImageList;

    public List<GameObject> pageButtonsGOList;

    public List<Image> sectionNewImageList;

    public List<Transform> pageIndicators;                              // Page selection icons, both parent and children

    /// <summary>
    /// World-space x offset of the used panel's grandparent. Its sign decides which side the
    /// neighbour panel is drawn on, and Update pulls it toward zero whenever no drag is active.
    /// </summary>
    private float delta = 0;
    /// <summary>
    /// Reset at drag start and summed over the drag; only its sign is used at drag end to pick the
    /// next or previous page.
    /// </summary>
    private float deltaDrag = 0;

    public PageFillerEdit usedPageFillerEdit;
    public PageFillerEdit unusedPageFillerEdit;

    public float fastSwipeThresholdTime = 0.3f;
    public int fastSwipeThresholdDistance = 100;
    public float decelerationRate = 10f;
    /// <summary>
    /// World units between the two panels. LerpToPage adds it to delta, and Update uses it to
    /// offset the neighbour panel.
    /// </summary>
    public float pageDistance = 7.5f;

    private bool isDragging;
    private float draggingTimeStamp;

    /// <summary>
    /// One list per page indicator group, holding the Image of each child in child order; built by
    /// CachePageIndicatorsImageSets.
    /// </summary>
    private List<List<Image>> pageIndicatorsImageSetList;

    [HideInInspector]
    public bool shouldLerp = true;

    public GameObject closeButton;

    /// <summary>
    /// Cycles from -1 up to just past 2.5 to animate the tutorial arrow; see Update.
    /// </summary>
    private float handAnimTime;

    public Transform handPosStart;
    public Transform handPosEnd;

    private float tapTimer;

    #endregion Fields

    /// <summary>
    /// True when delta is negative. Update and OnDrag then treat the next page (index + 1) as the
    /// neighbour; a positive delta selects the previous page.
    /// </summary>
    private bool isMovingRight
    {
        get { return delta < 0; }
    }


    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// CountPages must run before InitializePager, because FilterMetaPages sizes filteredPageList
    /// from metaPagesCount.
    /// </summary>
    private void Start()
    {
        usedPageFillerEdit = pageFillerEditA;
        unusedPageFillerEdit = pageFillerEditB;

        CountPages();

        pageIndicatorsImageSetList = new List<List<Image>>();

        // Min(0, count - 1) gives 0 whenever there is at least one page, for example 12 pages
        // gives 0, and -1 when there are none.
        startingPage = Mathf.Min(0, metaPagesCount - 1);

        if(GeneralStats.tutorialPhase.content == 9)
        {
            startingPage = 1;
        }

        InitializePager();

        // The tween length is half a frame's deltaTime, so the current tab moves to local y 0
        // almost at once, and the snapping flag rounds positions to whole numbers.
        pageButtonsGOList[currentCategory].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(0, 0.5f * Time.deltaTime, true);

        // Hides the right button when no later page has a non-zero-state meta.
        // CheckIfShouldHideNavigationButton below sets both buttons again from the same search.
        if (NextAvailablePage(currentMetaPage, true) == -1)
        {
            rightButton.gameObject.SetActive(false);
        }
        else
        {
            rightButton.gameObject.SetActive(true);
        }

        CheckIfShouldHideNavigationButton(leftButton);

        GameControl.instance.boat.SlotsVisible(true);
    }

    /// <summary>
    /// With the pointer released, delta shrinks by deltaTime * 10 of itself each frame. At 60 fps
    /// that is about a sixth per frame, so a 7.5 offset falls below 0.1 in roughly half a second.
    /// </summary>
    private void Update()
    {
        if (!isDragging)
            delta = Mathf.Lerp(delta, 0, Time.deltaTime * 10);

        handAnimTime += Time.deltaTime * 2;

        // The arrow runs only while the first-skin flag is unset, the edit UI is active and no
        // earlier page has a non-zero-state meta.
        if (!GeneralStats.firstTimeSkinPlaced.content && NextAvailablePage(currentMetaPage, false) == -1 && UIController.uiState == UIState.Editing)
        {
            NewTutorial.instance.editSkinArrow.SetActive(true);

            // One cycle lasts 1.75 seconds. From -1 to 0 the clamp holds the arrow at
            // handPosStart, from 0 to 1 it slides to handPosEnd, it holds there until 1.5, and
            // then it sits at (-20, -20) until the timer passes 2.5 and resets.
            NewTutorial.instance.editSkinArrow.transform.position = Vector3.Lerp(handPosStart.position, handPosEnd.position, Mathf.Clamp01(handAnimTime));

            if (handAnimTime >= 1.5f)
            {
                NewTutorial.instance.editSkinArrow.transform.position = new Vector3(-20, -20, 0f);
            }

            if (handAnimTime > 2.5f)
            {
                handAnimTime = -1;
            }
        }
        else
        {
            if (NewTutorial.instance.editSkinArrow.activeSelf == true)
            {
                NewTutorial.instance.editSkinArrow.SetActive(false);
            }
        }


        // Only the x position follows delta; y is kept, and z is forced to 0.
        usedPageFillerEdit.transform.parent.gameObject.transform.parent.position = new Vector3(delta, usedPageFillerEdit.transform.parent.gameObject.transform.parent.position.y, 0);

        // Since && binds tighter than ||, the neighbour is drawn only when a page exists on the
        // side the content is moving toward. For example, with delta -2 and pageDistance 7.5, the
        // used panel sits at -2 and the neighbour at 5.5.
        if (currentMetaPage > 0 && !isMovingRight || currentMetaPage < metaPagesCount - 1 && isMovingRight)
        {
            unusedPageFillerEdit.transform.parent.gameObject.transform.parent.position = new Vector3(delta < 0 ? delta + pageDistance : delta - pageDistance, usedPageFillerEdit.transform.parent.gameObject.transform.parent.position.y, 0);
            SetCurrentCategory();
        }
        else
        {
            // With no page on that side, the unused panel is parked 30 units to the right of the
            // used one.
            unusedPageFillerEdit.transform.parent.gameObject.transform.parent.position = new Vector3(usedPageFillerEdit.transform.parent.gameObject.transform.parent.position.x + 30, usedPageFillerEdit.transform.parent.gameObject.transform.parent.position.y, 0);
        }
    }

    /// <summary>
    /// Marking cells whose new image is showing as dirty happens only here, so a page counts as
    /// seen only once it becomes the used panel.
    /// </summary>
    public void UpdateUsedPageFillerEdit(int pageIndex)
    {
        usedPageFillerEdit.metaList = filteredPageList[pageIndex];
        usedPageFillerEdit.UpdatePage();
        SetMetaToCleanState(usedPageFillerEdit);
    }

    /// <summary>
    /// The neighbour is refreshed without marking anything dirty, because it is only partly on
    /// screen.
    /// </summary>
    public void UpdateUnusedPageFillerEdit(int pageIndex)
    {
        unusedPageFillerEdit.metaList = filteredPageList[pageIndex];
        unusedPageFillerEdit.UpdatePage();
    }

    /// <summary>
    /// FilterMetaPages must run first, since every later step reads filteredPageList.
    /// </summary>
    private void InitializePager()
    {
        FilterMetaPages();

        LockCategories();

        // In tutorial phase 9, or when page 0 holds nothing with a non-zero state, the search
        // starts after category 0's last page. For example, if category 0 has 2 pages the search
        // begins at index 2, so the first such page from category 1 onward is chosen.
        if (GeneralStats.tutorialPhase.content == 9)
        {
            startingPage = NextAvailablePage(metaCategories[0].allMetaLists.Length-1, true);
            closeButton.SetActive(false);
        }

        if (FirstPageEmty())
        {
            startingPage = NextAvailablePage(metaCategories[0].allMetaLists.Length - 1, true);
        }

        // The first call sees the currentMetaPage from before SetCurrentPage; the second call
        // below refreshes the tabs for the starting page.
        SetCurrentCategory();

        SetCategoriesNews();

        CachePageIndicatorsImageSets();

        SetCurrentPage(startingPage);

        SetCurrentCategory();

        UpdateUsedPageFillerEdit(startingPage);

        // IsPageAvailable returns false for -1, so no neighbour is preloaded when nothing lies
        // ahead.
        if (IsPageAvailable(NextAvailablePage(startingPage, true)))
        {
            UpdateUnusedPageFillerEdit(NextAvailablePage(startingPage, true));
        }

        CheckIfShouldHideNavigationButton(rightButton);
        CheckIfShouldHideNavigationButton(leftButton);
    }

    /// <summary>
    /// Because pages are appended, running this twice would add each page to metaPages twice while
    /// metaPagesCount stays correct.
    /// </summary>
    private void CountPages()
    {
        metaPagesCount = 0;

        foreach (MetaCategory category in metaCategories)
        {
            metaPagesCount += category.allMetaLists.Length;
        }

        for (int i = 0; i < metaCategories.Count; i++)
        {
            for (int j = 0; j < metaCategories[i].allMetaLists.Length; j++)
            {
                metaPages.Add(metaCategories[i].allMetaLists[j]);
            }
        }
    }

    /// <summary>
    /// Clamps into 0 to count - 1; with 12 pages, 15 becomes 11 and -1 becomes 0.
    /// </summary>
    private void SetCurrentPage(int pageIndex)
    {
        pageIndex = Mathf.Clamp(pageIndex, 0, metaPagesCount - 1);
        currentMetaPage = pageIndex;
    }

    /// <summary>
    /// The -1 guard lets the result of NextAvailablePage be passed in directly.
    /// </summary>
    private bool IsPageAvailable(int page)
    {

        if (page > -1)
        {
            foreach (Meta meta in filteredPageList[page].allMetas)
            {
                if (meta.state.content != 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true when page 0 of the filtered list holds only null slots or metas whose state is
    /// 0.
    /// </summary>
    private bool FirstPageEmty()
    {
        foreach (Meta meta in filteredPageList[0].allMetas)
        {
            if (meta == null)
                continue;
            else
            {
                if (meta.state.content != 0)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Searches strictly after (forward) or before (backward) the given page for the nearest
    /// filtered page with a non-null, non-zero-state meta, and returns -1 if there is none. For
    /// example, from page 2 with page 3 empty, a forward search returns 4.
    /// </summary>
    private int NextAvailablePage(int page, bool nextScreen)
    {
        if(nextScreen == true)
        {
            for (int i = page + 1; i < filteredPageList.Count; i++)
            {
                foreach (Meta meta in filteredPageList[i].allMetas)
                {
                    if (meta == null)
                        continue;
                    else
                    {
                        if (meta.state.content != 0)
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }
        else
        {
            // Page 0 has nothing before it, so a backward search from it returns -1 directly.
            if (page != 0)
            {
                for (int i = page - 1; i > -1; i--)
                {
                    foreach (Meta meta in filteredPageList[i].allMetas)
                    {
                        if (meta == null)
                            continue;
                        else
                        {
                            if (meta.state.content != 0)
                            {
                                return i;
                            }
                        }
                    }
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// Same nearest-match search as NextAvailablePage, but over whole categories and all their
    /// pages.
    /// </summary>
    private int NextAvailableCategory(int categoryIndex, bool nextScreen)
    {
        if(nextScreen == true)
        {
            for (int i = categoryIndex + 1; i < metaCategories.Count; i++)
            {
                foreach (MetaList metaList in metaCategories[i].allMetaLists)
                {
                    foreach (Meta meta in metaList.allMetas)
                    {
                        if (meta.state.content != 0)
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }
        else
        {

            for (int i = categoryIndex - 1; i > -1; i--)
            {
                if(categoryIndex - 1 > -1)
                {
                    foreach (MetaList metaList in metaCategories[i].allMetaLists)
                    {
                        foreach (Meta meta in metaList.allMetas)
                        {

                            if (meta.state.content != 0)
                            {
                                return i;
                            }
                        }
                    }
                }
            }
            return -1;

        }
    }

    /// <summary>
    /// The metas of each category are pooled and reordered: negative state, then positive, then
    /// zero state, each group in original order. They are then written back page by page, so metas
    /// can move between pages of one category but never into another category.
    /// </summary>
    public void FilterMetaPages()
    {
        List<Meta> metaList = new List<Meta>();

        List<Meta> boughtSecond = new List<Meta>();
        List<Meta> boughtAfter = new List<Meta>();
        List<Meta> unowned = new List<Meta>();

        int totalMetaPages = 0;

        int totalMetaPagesFiltered = 0;

        boughtSecond.Clear();
        metaList.Clear();

        filteredPageList.Clear();

        for (int i = 0; i < metaPagesCount; i++)
        {
            // Creates a fresh MetaList asset at runtime for each page, so the source lists in
            // metaCategories are never rewritten.
            filteredPageList.Add(ScriptableObject.CreateInstance("MetaList") as MetaList);
            filteredPageList[i].allMetas = new Meta[8];
        }

        for (int i = 0; i < metaCategories.Count; i++)
        {
            boughtSecond.Clear();
            boughtAfter.Clear();
            unowned.Clear();

            for (int j = 0; j < metaCategories[i].allMetaLists.Length; j++)
            {
                for (int k = 0; k < metaCategories[i].allMetaLists[j].allMetas.Length; k++)
                {
                    if (metaCategories[i].allMetaLists[j].allMetas[k].state.content != 0)
                    {
                        if (metaCategories[i].allMetaLists[j].allMetas[k] is SkinMeta)
                        {
                            SkinMeta temp = metaCategories[i].allMetaLists[j].allMetas[k] as SkinMeta;
                            if (temp.state.content < 0)
                            {
                                boughtSecond.Add(metaCategories[i].allMetaLists[j].allMetas[k]);
                            }
                            else
                            {
                                boughtAfter.Add(metaCategories[i].allMetaLists[j].allMetas[k]);
                            }
                        }
                        else
                        {
                            CatMeta temp = metaCategories[i].allMetaLists[j].allMetas[k] as CatMeta;
                            if (temp.state.content < 0)
                            {
                                boughtSecond.Add(metaCategories[i].allMetaLists[j].allMetas[k]);
                            }
                            else
                            {
                                boughtAfter.Add(metaCategories[i].allMetaLists[j].allMetas[k]);
                            }
                        }
                    }
                    else
                    {
                        unowned.Add(metaCategories[i].allMetaLists[j].allMetas[k]);
                    }
                }
                // Counts pages through the current category, giving the exclusive end index of
                // this category's pages.
                totalMetaPages++;
            }


            // metaList is never cleared inside the category loop, so it keeps the metas of all
            // earlier categories too, and its index maps straight onto global page * 8 + slot.
            metaList.AddRange(boughtSecond);
            metaList.AddRange(boughtAfter);
            metaList.AddRange(unowned);

            //Fill remaining spots with nulls

            int totalMetas = 0;

            // Sums 8 slots per page over categories 0 to i. For example, categories with 2 and 3
            // pages give 40 when i is 1.
            for (int n = -1; n < i; n++)
            {
                totalMetas += 8 * metaCategories[n + 1].allMetaLists.Length;
            }

            // Pads with nulls up to that running total. For example, category 0 with pages of 8
            // and 6 metas yields 14 entries plus 2 nulls, making 16.
            int dif = totalMetas - metaList.Count;

            if (dif != 0)
            {
                for (int n = 0; n < dif; n++)
                {
                    metaList.Add(null);
                }
            }

            // Writes only this category's pages. In the example, page 1 takes entries 8 to 13
            // because its source has six slots, and its slots 6 and 7 stay null.
            for (int j = totalMetaPagesFiltered; j < totalMetaPages; j++)
            {
                for (int k = 0; k < filteredPageList[j].allMetas.Length; k++)
                {
                    if (k < metaPages[j].allMetas.Length)
                    {
                        filteredPageList[j].allMetas[k] = metaList[k + j * 8];
                    }
                }
            }

            totalMetaPagesFiltered = totalMetaPages;
        }
    }

    /// <summary>
    /// Colours every tab normal or locked and lowers all of them to -7, then raises the given
    /// category to 0 only if it has a non-zero-state meta.
    /// </summary>
    private void SetCategoryGraphics(int category)
    {
        for (int i = 0; i < metaCategories.Count; i++)
        {
            if (IsCategoryAvailable(i))
            {
                pageSelectionImageList[i].color = normalColor;
                pageButtonsGOList[i].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7f, 0.5f * Time.deltaTime, true);
            }
            else
            {
                pageSelectionImageList[i].color = lockedColor;
                pageButtonsGOList[i].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7f, 0.5f * Time.deltaTime, true);
            }
        }

        if (IsCategoryAvailable(category))
        {
            pageButtonsGOList[category].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(0, 0.5f * Time.deltaTime, true);
        }
    }

    /// <summary>
    /// A tab gets the locked sprite and colour when no meta in its category has a non-zero state.
    /// Because markAsLocked only ever goes from true to false, the value set after the last page
    /// reflects the whole category.
    /// </summary>
    public void LockCategories()
    {
        for (int i = 0; i < metaCategories.Count; i++)
        {

            bool markAsLocked = true;

            foreach (MetaList mL in metaCategories[i].allMetaLists)
            {
                foreach (Meta meta in mL.allMetas)
                {
                    if (meta.state.content != 0 && markAsLocked)
                    {
                        markAsLocked = false;
                    }
                }
                if (markAsLocked)
                {
                    pageButtonsGOList[i].GetComponent<Image>().sprite = lockedCategoryImage;
                    pageSelectionImageList[i].color = lockedColor;
                }
                else
                {
                    pageButtonsGOList[i].GetComponent<Image>().sprite = normalCategoryImage;
                    pageSelectionImageList[i].color = normalColor;
                }
                pageButtonsGOList[i].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7f, 0.5f * Time.deltaTime, true);
            }
        }
    }

    /// <summary>
    /// Ignores locked tabs, the tab already shown and tutorial phase 9; the sound plays only when
    /// the switch goes ahead.
    /// </summary>
    public void CategoryButtonIconPressed(int categoryIndex)
    {
        if(IsCategoryAvailable(categoryIndex) && categoryIndex != currentCategory && GeneralStats.tutorialPhase.content != 9)
        {
            MelvovexAudio.WEvent("button",0,1,1);

            CategorySelectionIconPressed(categoryIndex);
        }
    }

    // Navigates through categories with navigation buttons
    public virtual void CategorySelectionIconPressed(int categoryIndex)
    {
        // The forward search starts after index category0Pages - 1 + (categoryIndex - 1) * 3. For
        // example, with 2 pages in category 0, tab 2 searches from index 4 and lands on the first
        // non-empty page at 5 or later.
        if (IsCategoryAvailable(categoryIndex) && categoryIndex != currentCategory && categoryIndex != 0)
        {

            pageButtonsGOList[currentCategory].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7f, 0.5f * Time.deltaTime, true);
            pageButtonsGOList[categoryIndex].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(0, 0.5f * Time.deltaTime, true);
            // The slide direction is right when the target page lies after the current one.
            LerpToPage(NextAvailablePage(metaCategories[0].allMetaLists.Length - 1 + ((categoryIndex - 1) * 3), true), NextAvailablePage(metaCategories[0].allMetaLists.Length - 1 + ((categoryIndex - 1) * 3), true) > currentMetaPage ? true : false);
            CheckIfShouldHideNavigationButton(rightButton);
            CheckIfShouldHideNavigationButton(leftButton);
        }
        else if(categoryIndex == 0)
        {
            pageButtonsGOList[currentCategory].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7f, 0.5f * Time.deltaTime, true);
            pageButtonsGOList[categoryIndex].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(0, 0.5f * Time.deltaTime, true);
            LerpToPage(0, false);
            currentMetaPage = 0;
            CheckIfShouldHideNavigationButton(rightButton);
            CheckIfShouldHideNavigationButton(leftButton);
            SetCurrentCategory();
            CheckIfShouldHideNavigationButton(rightButton);
            CheckIfShouldHideNavigationButton(leftButton);
        }
    }

    /// <summary>
    /// The argument serves only as a null check; each call recomputes and sets both buttons from
    /// the pages around currentMetaPage.
    /// </summary>
    public void CheckIfShouldHideNavigationButton(Button button)
    {
        if (button != null)
        {
            int rightPageAvailable = NextAvailablePage(currentMetaPage, true);
            int leftPageAvailable = NextAvailablePage(currentMetaPage, false);

            SetNavButtonsState(leftPageAvailable == -1 ? false : true, rightPageAvailable == -1 ? false : true);
        }
    }

    private void SetNavButtonsState(bool leftButtonState, bool rightButtonState)
    {
        leftButton.gameObject.SetActive(leftButtonState);
        rightButton.gameObject.SetActive(rightButtonState);
    }

    // Based on the page we're currently in, selects which category is the corresponding one
    private void SetCurrentCategory()
    {
        // count holds the last page index of each category in turn. For example, with categories
        // of 2 and 3 pages, page 3 stops at category 1 because 1 + 3 = 4 reaches it.
        int count = -1;

        for (int i = 0; i < metaCategories.Count; i++)
        {
            count += metaCategories[i].allMetaLists.Length;

            if (count >= currentMetaPage)
            {
                // Both branches are the same except for the colour restored to the old tab: normal
                // if it has a non-zero-state meta, locked otherwise. The old tab's parent drops to
                // -69 and the new one rises to -42.
                if (IsCategoryAvailable(currentCategory))
                {
                    pageSelectionImageList[currentCategory].color = normalColor;
                    pageSelectionImageList[currentCategory].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-69f, 0.5f * Time.deltaTime, true);
                    currentCategory = i;
                    pageSelectionImageList[currentCategory].color = selectedColor;
                    categorySelected = i;
                    pageSelectionImageList[categorySelected].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-42f, 0.5f * Time.deltaTime, true);
                }
                else if (!IsCategoryAvailable(currentCategory))
                {
                    pageSelectionImageList[currentCategory].color = lockedColor;
                    pageSelectionImageList[currentCategory].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-69f, 0.5f * Time.deltaTime, true);
                    currentCategory = i;
                    pageSelectionImageList[currentCategory].color = selectedColor;
                    categorySelected = i;
                    pageSelectionImageList[categorySelected].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-42f, 0.5f * Time.deltaTime, true);
                }
                return;
            }
        }
    }

    // Marks the new meta shown in a page as dirty
    private void SetMetaToCleanState(PageFillerEdit pageFillerEdit)
    {
        // Only cells showing their new image are flagged. The flag lasts until CleanDirtyMeta
        // clears it.
        foreach (ScrollerCell scrollCell in pageFillerEdit.itemTransformList)
        {
            if (scrollCell.newImage.gameObject.activeSelf)
            {
                if (scrollCell.scrollerCellType == ScrollerCellType.Cat)
                {
                    CatMeta catMeta = scrollCell.meta as CatMeta;
                    if (catMeta != null)
                    {
                        catMeta.isDirty = true;
                    }
                }
                else
                {
                    SkinMeta skinMeta = scrollCell.meta as SkinMeta;
                    if (skinMeta != null)
                    {
                        skinMeta.isDirty = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the source pages rather than the filtered ones. Each flagged meta has CleanNew called
    /// and its flag cleared, and anything that is not a CatMeta is treated as a SkinMeta.
    /// </summary>
    public void CleanDirtyMeta()
    {
        CatMeta cat;
        SkinMeta skin;

        foreach (MetaList meta in metaPages)
        {
            foreach (Meta boat in meta.allMetas)
            {
                if (boat is CatMeta)
                {
                    cat = boat as CatMeta;
                    if (cat.isDirty)
                    {
                        cat.CleanNew();
                        cat.isDirty = false;
                    }
                }
                else
                {
                    skin = boat as SkinMeta;
                    if (skin.isDirty)
                    {
                        skin.CleanNew();
                        skin.isDirty = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A category's new badge is enabled when any of its metas has a negative state.
    /// </summary>
    private void SetCategoriesNews()
    {
        bool newState = false;

        for (int i = 0; i < metaCategories.Count; i++)
        {
            newState = false;
            for (int j = 0; j < metaCategories[i].allMetaLists.Length; j++)
            {
                for (int k = 0; k < metaCategories[i].allMetaLists[j].allMetas.Length; k++)
                {
                    // The break at 703 or 712 leaves only the slot loop, and this check stops the
                    // rest of the pages once a match is found.
                    if (newState)
                        break;
                    bool ownedAndNew = metaCategories[i].allMetaLists[j].allMetas[k] != null && metaCategories[i].allMetaLists[j].allMetas[k].state.content != 0;
                    if (ownedAndNew)
                    {
                        if (metaCategories[i].allMetaLists[j].allMetas[k] is SkinMeta)
                        {
                            SkinMeta temp = metaCategories[i].allMetaLists[j].allMetas[k] as SkinMeta;
                            if (temp.state.content < 0)
                            {
                                newState = true;
                                break;
                            }
                        }
                        else
                        {
                            CatMeta temp = metaCategories[i].allMetaLists[j].allMetas[k] as CatMeta;
                            if (temp.state.content < 0)
                            {
                                newState = true;
                                break;
                            }
                        }
                    }
                }
            }

            if (newState)
            {
                sectionNewImageList[i].enabled = true;
            }
            else
            {
                sectionNewImageList[i].enabled = false;
            }
        }
    }

    private bool IsCategoryAvailable(int categoryIndex)
    {
        foreach (MetaList metaList in metaCategories[categoryIndex].allMetaLists)
        {
            foreach (Meta meta in metaList.allMetas)
            {
                if (meta.state.content != 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Must run before SetPageSelectionImagesColor, which indexes this cache by group and child
    /// position.
    /// </summary>
    private void CachePageIndicatorsImageSets()
    {
        pageIndicatorsImageSetList.Clear();

        for (int i = 0; i < pageIndicators.Count; i++)
        {
            pageIndicatorsImageSetList.Add(new List<Image>());
            for (int j = 0; j < pageIndicators[i].childCount; j++)
            {
                Image temp = pageIndicators[i].GetChild(j).GetComponent<Image>();
                pageIndicatorsImageSetList[i].Add(temp);
            }
        }
    }

    /// <summary>
    /// In every indicator group, the child at the given position gets the selected colour and all
    /// others the normal colour.
    /// </summary>
    private void SetPageSelectionImagesColor(int selectedPageIndex)
    {
        for (int i = 0; i < pageIndicators.Count; i++)
        {
            for (int j = 0; j < pageIndicators[i].childCount; j++)
            {
                pageIndicatorsImageSetList[i][j].color = j != selectedPageIndex ? normalColor : selectedColor;

            }
        }
    }

    public void LerpToPage(int pageIndex, bool right)
    {
        // The swipe sound plays only when the requested index was already in range before
        // clamping.
        int val = pageIndex;
        pageIndex = Mathf.Clamp(pageIndex, 0, metaPagesCount - 1);
        if(val == pageIndex)
        {
            MelvovexAudio.WEvent("swipe", 0, 1, 1);
        }

        currentMetaPage = pageIndex;

        // After the swap, the panel still showing the old page becomes unused, and the other one
        // is loaded with the new page.
        PageFillerEdit temp = unusedPageFillerEdit;
        unusedPageFillerEdit = usedPageFillerEdit;
        usedPageFillerEdit = temp;

        UpdateUsedPageFillerEdit(pageIndex);        // Set old page (unusedPageFillerEdit) to the new Data

        // The new page starts one pageDistance away and Update eases it back. For example, with
        // right true, delta goes from 0 to 7.5: the used panel draws at 7.5 and the old page at 0,
        // so both slide left together.
        delta += right ? pageDistance : -pageDistance;

        SetCurrentCategory();

    }

    public virtual void LerpToPreviousPage()
    {
        // The currentMetaPage > 0 test is also covered by the backward search, which returns -1
        // from page 0.
        if (currentMetaPage > 0 && NextAvailablePage(currentMetaPage, false) != -1 && GeneralStats.tutorialPhase.content != 9)
        {
            LerpToPage(NextAvailablePage(currentMetaPage, false), false);
            SetCurrentCategory();
            CheckIfShouldHideNavigationButton(leftButton);
            CheckIfShouldHideNavigationButton(rightButton);
        }
    }

    public virtual void LerpToNextPage()
    {
        if (currentMetaPage < metaPagesCount - 1 && NextAvailablePage(currentMetaPage, true) != -1 && GeneralStats.tutorialPhase.content != 9)
        {
            LerpToPage(NextAvailablePage(currentMetaPage, true), true);
            SetCurrentCategory();
            CheckIfShouldHideNavigationButton(leftButton);
            CheckIfShouldHideNavigationButton(rightButton);
        }
    }

    /// <summary>
    /// The preloaded unused panel becomes the used one inside LerpToPage and is loaded there again
    /// with the same page; SetCurrentPage afterwards only re-clamps currentMetaPage.
    /// </summary>
    public void PageButtonIconPressed(int pageIndex)
    {
        if(pageIndex != currentMetaPage && GeneralStats.tutorialPhase.content != 9)
        {
            SetCurrentCategory();
            UpdateUnusedPageFillerEdit(pageIndex);
            LerpToPage(pageIndex, currentMetaPage < pageIndex);
            SetCurrentPage(pageIndex);
        }
    }

    public void SkinButton(int index)
    {
        // index is a slot on the current filtered page, and the cast expects that slot to hold a
        // SkinMeta.
        PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor((SkinMeta)filteredPageList[currentMetaPage].allMetas[index], false, true, false, false, true,false,false,0,0);
    }

    public void OnBeginDrag(PointerEventData aEventData)
    {
        // Unity gives mouse buttons negative pointer ids and touches ids from 0, so this accepts
        // the mouse and the first touch only.
        if (aEventData.pointerId < 1 && GeneralStats.tutorialPhase.content != 9)
        {
            // isDragging stays false until the first OnDrag, which sets it and records the time;
            // that first event therefore never reloads the neighbour.
            isDragging = false;
            deltaDrag = 0;
            shouldLerp = true;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1 && GeneralStats.tutorialPhase.content != 9)
        {
            // Both the current and previous pointer positions are converted to world space, so
            // delta moves in the same units as pageDistance.
            Vector3 newPos = Camera.main.ScreenToWorldPoint(eventData.position);

            Vector3 prevPos = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);

            delta += newPos.x - prevPos.x;
            deltaDrag += newPos.x - prevPos.x;

            if (!isDragging)
            {
                isDragging = true;
                draggingTimeStamp = Time.unscaledTime;
            }
            else
            {
                SetCurrentCategory();
                // The neighbour is reloaded only when it is not already showing that page, so a
                // steady drag does not refresh it on every event.
                if (isMovingRight && currentMetaPage < metaPagesCount - 1 && unusedPageFillerEdit.metaList != filteredPageList[currentMetaPage + 1])
                {
                    UpdateUnusedPageFillerEdit(currentMetaPage + 1);
                }
                else if (!isMovingRight && currentMetaPage > 0 && unusedPageFillerEdit.metaList != filteredPageList[currentMetaPage - 1])
                {
                    UpdateUnusedPageFillerEdit(currentMetaPage - 1);
                }
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(eventData.pointerId < 1 && GeneralStats.tutorialPhase.content != 9)
        {
            // Any non-zero drag commits a page change, with no distance threshold: a negative
            // total goes to the next available page and a positive one to the previous.
            if (Mathf.Abs(deltaDrag) > float.Epsilon && shouldLerp)
            {
                if (deltaDrag < 0)
                {
                    if (currentMetaPage < metaPagesCount - 1)
                        LerpToNextPage();
                }
                else if (currentMetaPage > 0)
                    LerpToPreviousPage();
            }
            isDragging = false;
        }
    }

    /// <summary>
    /// Only isDragging is reset, so Update resumes easing delta, and deltaDrag keeps its value
    /// until the next drag begins.
    /// </summary>
    public void OnCancelDrag()
    {
        isDragging = false;
    }
}
