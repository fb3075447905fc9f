/*
 * Drives a horizontally swiped, paged editor whose pages are MetaList slots grouped into
 * categories. Start flattens the categories into metaPages. FilterMetaPages then rebuilds
 * filteredPageList so that each category's metas sit on its pages in the order negative state,
 * positive state, zero state, and the category buttons, "new" badges and page indicators are set
 * up from those states. Two PageFillerEdit views alternate: the used one shows currentMetaPage and
 * the unused one holds a neighbour. LerpToPage swaps them and offsets delta by one pageDistance,
 * which Update eases back to zero so the new page slides in. Drags, arrows, page buttons and
 * category buttons all reach LerpToPage, and most entry points do nothing while
 * GeneralStats.tutorialPhase.content equals 9.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Image))]
public class EditPager : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{

    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened EditPager.
    /// </summary>
    [HideInInspector] public static EditPager instance;
    [Header("Pager")]
    public GameObject editPanel;
    public PageFillerEdit pageFillerEditA;
    public PageFillerEdit pageFillerEditB;

    /// <summary>
    /// CountPages appends every category's meta lists here in category order, and FilterMetaPages
    /// reads it by the same global page index as filteredPageList.
    /// </summary>
    public List<MetaList> metaPages;
    public List<MetaCategory> metaCategories;
    /// <summary>
    /// Rebuilt by FilterMetaPages with one new MetaList per page, each holding eight slots; slots
    /// with nothing to hold stay null.
    /// </summary>
    [HideInInspector] public List<MetaList> filteredPageList;
    /// <summary>
    /// Total pages summed over all categories; pages are indexed 0..metaPagesCount-1 across
    /// categories.
    /// </summary>
    [HideInInspector] public int metaPagesCount;
    /// <summary>
    /// Global page index shown by the used filler; LerpToPage and SetCurrentPage change it.
    /// </summary>
    [HideInInspector] public int currentMetaPage; // set at runtime
    /// <summary>
    /// Overwritten in Start: 0 normally, or in tutorial phase 9 the first available page after
    /// category 0.
    /// </summary>
    [Header("Pager Customization")]
    public int startingPage;

    /// <summary>
    /// True while delta is negative, meaning the pages sit left of rest and the next page is the
    /// one coming in.
    /// </summary>
    bool isMovingRight { get { return delta < 0; } }

    [Header("Navigation")]
    public Button leftButton;
    public Button rightButton;

    /// <summary>
    /// currentCategory is the category that contains currentMetaPage after SetCurrentCategory, and
    /// it indexes pageButtonsGOList and pageSelectionImageList.
    /// </summary>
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

    public List<Transform> pageIndicators;
    public GameObject closeButton;
    /// <summary>
    /// Horizontal world-space offset of the used page from rest: drags add to it, LerpToPage adds
    /// ±pageDistance, and Update decays it toward 0.
    /// </summary>
    float delta;
    /// <summary>
    /// Movement gathered during the current drag only; its sign picks next or previous in
    /// OnEndDrag.
    /// </summary>
    float deltaDrag;
    /// <summary>
    /// Swapped with unusedPageFillerEdit on every LerpToPage; the used one shows currentMetaPage
    /// and the other holds a neighbour or the page being left.
    /// </summary>
    public PageFillerEdit usedPageFillerEdit;
    public PageFillerEdit unusedPageFillerEdit;

    bool isDragging;
    float draggingTimeStamp;

    public float fastSwipeThresholdTime = 0.3f;
    public int fastSwipeThresholdDistance = 100;
    public float decelerationRate = 10f;
    /// <summary>
    /// World-space gap between the used and unused pages, and the offset that one page change adds
    /// to delta.
    /// </summary>
    public float pageDistance = 7.5f;

    /// <summary>
    /// One list of child Images per entry of pageIndicators, filled by
    /// CachePageIndicatorsImageSets.
    /// </summary>
    List<List<Image>> pageIndicatorsImageSetList;

    /// <summary>
    /// Reset to true at each drag start; OnEndDrag changes page only while it is true.
    /// </summary>
    [HideInInspector] public bool shouldLerp = true;

    float tapTimer;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Order matters here: CountPages must fill metaPagesCount and metaPages before
        // InitializePager filters pages.
        usedPageFillerEdit = pageFillerEditA;
        unusedPageFillerEdit = pageFillerEditB;
        CountPages();
        pageIndicatorsImageSetList = new List<List<Image>>();
        // Mathf.Min(0, count - 1) gives 0 when any page exists and -1 when there are none.
        startingPage = Mathf.Min(0, metaPagesCount - 1);

        if (GeneralStats.tutorialPhase.content == 9)
        {
            // In tutorial phase 9 this value is replaced again inside InitializePager.
            startingPage = 1;
        }

        InitializePager();
        // The duration is half of one frame's deltaTime, so the current category's button parent
        // snaps to y 0 almost at once, with DOTween snapping rounding to whole units.
        pageButtonsGOList[currentCategory].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(0, 0.5f * Time.deltaTime, true);

        // The right arrow is shown only if some later page holds a meta with nonzero state.
        if (NextAvailablePage(currentMetaPage, true) == -1)
        {
            rightButton.gameObject.SetActive(false);
        }
        else
        {
            rightButton.gameObject.SetActive(true);
        }
        // Despite the argument, this sets both arrows from currentMetaPage.
        CheckIfShouldHideNavigationButton(leftButton);

        GameControl.instance.boat.SlotsVisible(true);
    }

    void Update()
    {
        if (!isDragging)
        {
            // Lerp with factor deltaTime*10 removes that fraction each frame, about 17% at 60 fps,
            // so a delta of 7.5 drops under 0.1 after roughly 24 frames.
            delta = Mathf.Lerp(delta, 0, Time.deltaTime * 10f);
        }

        // The filler's grandparent is what moves; only x follows delta and y is kept.
        usedPageFillerEdit.transform.parent.gameObject.transform.parent.position = new Vector3(delta, usedPageFillerEdit.transform.parent.gameObject.transform.parent.position.y, 0);

        // A neighbour must exist on the side the content moves toward: with delta >= 0 the
        // previous page is needed (current > 0), and with delta < 0 the next page is needed.
        if ((currentMetaPage > 0 && !isMovingRight) || (currentMetaPage < metaPagesCount - 1 && isMovingRight))
        {
            // Places the unused page one pageDistance on the opposite side: delta -2 with
            // pageDistance 7.5 puts it at 5.5, and delta 3 puts it at -4.5. The category highlight
            // is also refreshed on each such frame.
            unusedPageFillerEdit.transform.parent.gameObject.transform.parent.position = new Vector3(delta < 0 ? delta + pageDistance : delta - pageDistance, usedPageFillerEdit.transform.parent.gameObject.transform.parent.position.y, 0);
            SetCurrentCategory();
        }
        else
        {
            // With no neighbour in that direction, the unused page is parked 30 units right of the
            // used one.
            unusedPageFillerEdit.transform.parent.gameObject.transform.parent.position = new Vector3(usedPageFillerEdit.transform.parent.gameObject.transform.parent.position.x + 30, usedPageFillerEdit.transform.parent.gameObject.transform.parent.position.y, 0);
        }
    }

    /// <summary>
    /// Loads a filtered page into the visible filler and flags its items that show a new badge as
    /// dirty, so CleanDirtyMeta can clear them later. UpdateUnusedPageFillerEdit loads without
    /// flagging, and the index must lie inside filteredPageList.
    /// </summary>
    public void UpdateUsedPageFillerEdit(int pageIndex)
    {
        usedPageFillerEdit.metaList = filteredPageList[pageIndex];
        usedPageFillerEdit.UpdatePage();
        SetMetaToCleanState(usedPageFillerEdit);
    }

    public void UpdateUnusedPageFillerEdit(int pageIndex)
    {
        unusedPageFillerEdit.metaList = filteredPageList[pageIndex];
        unusedPageFillerEdit.UpdatePage();
    }

    /// <summary>
    /// Filtering runs first because every later step reads filteredPageList or category states. In
    /// tutorial phase 9 the start page becomes the first available page after the last page of
    /// category 0, and the close button is hidden.
    /// </summary>
    void InitializePager()
    {
        FilterMetaPages();
        LockCategories();

        if (GeneralStats.tutorialPhase.content == 9)
        {
            startingPage = NextAvailablePage(metaCategories[0].allMetaLists.Length - 1,true);
            closeButton.SetActive(false);
        }

        // This first call sees the existing currentMetaPage; after SetCurrentPage the category is
        // set again for the starting page.
        SetCurrentCategory();
        SetCategoriesNews();
        CachePageIndicatorsImageSets();

        SetCurrentPage(startingPage);
        SetCurrentCategory();
        // Uses startingPage itself, not the clamped value that SetCurrentPage stored.
        UpdateUsedPageFillerEdit(startingPage);
        // NextAvailablePage returns -1 when nothing is found and IsPageAvailable(-1) is false, so
        // the unused filler is preloaded only when a later available page exists.
        if (IsPageAvailable(NextAvailablePage(startingPage, true)))
        {
            UpdateUnusedPageFillerEdit(NextAvailablePage(startingPage, true));
        }

    }

    /// <summary>
    /// Sums the page counts first, then appends each category's lists to metaPages in category
    /// order.
    /// </summary>
    void CountPages()
    {
        metaPagesCount = 0;

        foreach (var item in metaCategories)
        {
            metaPagesCount += item.allMetaLists.Length;
        }

        for (int y = 0; y < metaCategories.Count; y++)
        {
            for (int i = 0; i < metaCategories[y].allMetaLists.Length; i++)
            {
                metaPages.Add(metaCategories[y].allMetaLists[i]);
            }
        }
    }

    /// <summary>
    /// Clamps to 0..metaPagesCount-1 before storing, so out-of-range requests land on the first or
    /// last page.
    /// </summary>
    void SetCurrentPage(int pageIndex)
    {
        pageIndex = Mathf.Clamp(pageIndex, 0, metaPagesCount - 1);
        currentMetaPage = pageIndex;
    }

    /// <summary>
    /// A page is available when any of its filtered slots holds a meta with nonzero state; a -1
    /// index returns false without reading the list.
    /// </summary>
    bool IsPageAvailable(int page)
    {
        if (page > -1)
        foreach (var meta in filteredPageList[page].allMetas)
        {
            if (meta.state.content != 0)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Scans forward from page+1 or backward from page-1, skipping null slots, and returns the
    /// first page index with a nonzero-state meta, else -1. Example: going forward from page 2, if
    /// page 3 holds only zero states and page 4 has one nonzero meta, the result is 4. Going
    /// backward from page 0 returns -1 at once.
    /// </summary>
    int NextAvailablePage(int page, bool nextScreen)
    {
        if (nextScreen)
        {
            for (int i = page + 1; i < filteredPageList.Count; i++)
            {
                foreach (var meta in filteredPageList[i].allMetas)
                {
                    if (meta != null && meta.state.content != 0)
                    {
                        return i;
                    }
                }
            }
        }
        else
        {
            if (page != 0)
            for (int i = page - 1; i > -1 ; i--)
            {
                foreach (var meta in filteredPageList[i].allMetas)
                {
                    if (meta != null && meta.state.content != 0)
                    {
                        return i;
                    }
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// The same search at category level over the unfiltered lists: it returns the nearest category
    /// in the given direction that has any nonzero-state meta, or -1.
    /// </summary>
    int NextAvailableCategory(int categoryIndex, bool nextScreen)
    {
        if (nextScreen)
        {
            for (int i = categoryIndex + 1; i < metaCategories.Count ; i++)
            {
                foreach (var item2 in metaCategories[i].allMetaLists)
                {
                    foreach (var meta in item2.allMetas)
                    {
                        if (meta.state.content != 0)
                        {
                            return i;
                        }
                    }
                }
            }
        }
        else
        {
            for (int i = categoryIndex - 1; i > -1; i--)
            {
                if ((categoryIndex -1) > -1 )
                foreach (var item2 in metaCategories[i].allMetaLists)
                {
                    foreach (var meta in item2.allMetas)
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

    /// <summary>
    /// Within each category, metas are regrouped across that category's own pages, with negative
    /// states first, then positive, then zero, each group keeping its source order. Results go into
    /// freshly created MetaLists in filteredPageList, and metaPages must already be filled because
    /// it supplies each page's slot count.
    /// </summary>
    public void FilterMetaPages()
    {
        List<Meta> metasPage = new List<Meta>();

        List<Meta> metasPageLocked = new List<Meta>();
        List<Meta> metasPageUnlocked = new List<Meta>();
        List<Meta> metasPageEmpty = new List<Meta>();

        // passed counts the pages processed so far across all categories; passedCat marks where
        // the current category's pages begin.
        int passed = 0;
        int passedCat = 0;

        metasPageLocked.Clear();
        metasPage.Clear();
        filteredPageList.Clear();

        // Creates all of the MetaLists
        for (int i = 0; i < metaPagesCount; i++)
        {
            // Each call creates metaPagesCount new MetaList instances with eight empty slots.
            filteredPageList.Add(ScriptableObject.CreateInstance("MetaList") as MetaList);
            filteredPageList[i].allMetas = new Meta[8];
        }

        for (int y = 0; y < metaCategories.Count; y++)
        {
            metasPageLocked.Clear();
            metasPageUnlocked.Clear();
            metasPageEmpty.Clear();

            for (int i = 0; i < metaCategories[y].allMetaLists.Length; i++)
            {
                for (int x = 0; x < metaCategories[y].allMetaLists[i].allMetas.Length; x++)
                {
                    if (metaCategories[y].allMetaLists[i].allMetas[x].state.content != 0)
                    {
                        // Skin and cat metas follow the same rule: negative state goes to
                        // metasPageLocked and positive state to metasPageUnlocked.
                        if (metaCategories[y].allMetaLists[i].allMetas[x] is SkinMeta)
                        {
                            SkinMeta s = metaCategories[y].allMetaLists[i].allMetas[x] as SkinMeta;
                            if (s.state.content < 0)
                            {
                                metasPageLocked.Add(metaCategories[y].allMetaLists[i].allMetas[x]);
                            }
                            else
                            {
                                metasPageUnlocked.Add(metaCategories[y].allMetaLists[i].allMetas[x]);
                            }
                        }
                        else
                        {
                            CatMeta s = metaCategories[y].allMetaLists[i].allMetas[x] as CatMeta;

                            if (s.state.content < 0)
                            {
                                metasPageLocked.Add(metaCategories[y].allMetaLists[i].allMetas[x]);
                            }
                            else
                            {
                                metasPageUnlocked.Add(metaCategories[y].allMetaLists[i].allMetas[x]);
                            }
                        }
                    }
                    else
                    {
                        metasPageEmpty.Add(metaCategories[y].allMetaLists[i].allMetas[x]);
                    }
                }
                passed += 1;
            }

            // metasPage is not cleared between categories, so it grows into one list covering
            // every category processed so far, indexed by global slot (page * 8 + slot).
            metasPage.AddRange(metasPageLocked);
            metasPage.AddRange(metasPageUnlocked);
            metasPage.AddRange(metasPageEmpty);

            int count = 0;
            // count is the cumulative slot total for categories 0..y: with page counts 2 and 3, y
            // = 1 gives 8*2 + 8*3 = 40.
            for (int i = -1; i < y; i++)
            {
                count += (8 * metaCategories[i+1].allMetaLists.Length);
            }

            // Padding with nulls up to that total keeps the next category's slots at page * 8 even
            // when pages hold fewer than eight metas; if metasPage is already that long, nothing
            // is added.
            int remain = count - metasPage.Count;
            if (remain != 0)
            {
                for (int i = 0; i < remain; i++)
                {
                    metasPage.Add(null);
                }
            }

            // Copies this category's pages (global indices passedCat..passed-1) out of metasPage.
            // Example: a 2-page category holding 3 negative, 5 positive and 8 zero metas gets a
            // first page of 3 negative + 5 positive and a second page of 8 zero. Slots beyond the
            // source page's length stay null.
            for (int z = passedCat; z < passed; z++)
            {
                for (int i = 0; i < filteredPageList[z].allMetas.Length; i++)
                {
                    if (i < metaPages[z].allMetas.Length)
                    {
                        filteredPageList[z].allMetas[i] = metasPage[i + z * 8];
                    }
                }
            }
            passedCat = passed;
        }
    }
    /// <summary>
    /// Colours every category normal or locked by availability and lowers its button parent to y
    /// -7, then raises the given category back to 0 if it is available.
    /// </summary>
    void SetCategoryGraphics(int category)
    {
        for (int y = 0; y < metaCategories.Count; y++)
        {
            if (IsCategoryAvailable(y))
            {
                pageSelectionImageList[y].color = normalColor;
                pageButtonsGOList[y].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
            }
            else
            {
                pageSelectionImageList[y].color = lockedColor;
                pageButtonsGOList[y].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
            }
        }

        if (IsCategoryAvailable(category))
        {
            pageButtonsGOList[category].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(0, 0.5f * Time.deltaTime, true);
        }
    }

    /// <summary>
    /// A category counts as locked when no meta in any of its lists has nonzero state. The sprite,
    /// colour and lowering are applied after each list, so the last pass reflects the whole
    /// category, and a category with no lists gets no update.
    /// </summary>
    public void LockCategories()
    {
        for (int y = 0; y < metaCategories.Count; y++)
        {
            bool catlocked = true;
            foreach (var item in metaCategories[y].allMetaLists)
            {
                foreach (var meta in item.allMetas)
                {
                    if (meta.state.content != 0 && catlocked)
                    {
                        catlocked = false;
                    }
                }

                if (catlocked)
                {
                    pageButtonsGOList[y].GetComponent<Image>().sprite = lockedCategoryImage;
                    pageSelectionImageList[y].color = lockedColor;
                }
                else
                {
                    pageButtonsGOList[y].GetComponent<Image>().sprite = normalCategoryImage;
                    pageSelectionImageList[y].color = normalColor;
                }
                pageButtonsGOList[y].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
            }
        }
    }

    /// <summary>
    /// Entry for the category buttons: it ignores unavailable categories, the current category and
    /// tutorial phase 9, and plays the "button" event before switching.
    /// </summary>
    public void CategoryButtonIconPressed(int categoryIndex)
    {
        if (IsCategoryAvailable(categoryIndex))
        {
            if (categoryIndex != currentCategory && GeneralStats.tutorialPhase.content != 9)
            {
                MelvovexAudio.WEvent("button");
                CategorySelectionIconPressed(categoryIndex);
            }
        }
    }

    /// <summary>
    /// The target page comes from a forward search that starts after the last page of category 0
    /// plus 3 pages per category before the chosen one, which lands on the category's first page
    /// only when the categories after the first have three pages each. Example: with 4 pages in
    /// category 0 and category 2 chosen, the search starts after page 3 + 3 = 6, so it lands on
    /// page 7 or later.
    /// </summary>
    public virtual void CategorySelectionIconPressed(int categoryIndex)
    {
        if (IsCategoryAvailable(categoryIndex) && categoryIndex != currentCategory && categoryIndex != 0)
        {
            pageButtonsGOList[currentCategory].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
            pageButtonsGOList[categoryIndex].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(0, 0.5f * Time.deltaTime, true);

            // The slide goes right when the target lies after currentMetaPage. A -1 from the
            // search is clamped to page 0 in LerpToPage, without the swipe sound.
            LerpToPage(NextAvailablePage((metaCategories[0].allMetaLists.Length - 1) + ((categoryIndex - 1) * 3), true),NextAvailablePage((metaCategories[0].allMetaLists.Length - 1) + ((categoryIndex - 1) * 3), true) > currentMetaPage ? true : false);

            CheckIfShouldHideNavigationButton(rightButton);
            CheckIfShouldHideNavigationButton(leftButton);
        }
        else if (categoryIndex == 0)
        {
            // Category 0 skips the availability check here and always goes to page 0, sliding as
            // if to a previous page.
            pageButtonsGOList[currentCategory].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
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
    /// The argument is only tested for null; both arrows are set from currentMetaPage. Page 0 with
    /// nothing available later hides both, the last page shows left only, page 0 with a later
    /// available page shows right only, and any other page shows left and shows right only if a
    /// later available page exists.
    /// </summary>
    public void CheckIfShouldHideNavigationButton(Button button)
    {
        if (button != null)
        {
            if (currentMetaPage == 0 && NextAvailablePage(0, true) == -1)
            {
                SetNavButtonsState(false,false);
            }
            else if (currentMetaPage == metaPagesCount - 1)
            {
                SetNavButtonsState(true,false);
            }
            else if (currentMetaPage != 0)
            {
                if (NextAvailablePage(currentMetaPage, true) == -1)
                {
                    SetNavButtonsState(true, false);
                }
                else if (NextAvailablePage(currentMetaPage, true) != -1)
                {
                    SetNavButtonsState(true, true);
                }
            }
            else
            {
                SetNavButtonsState(false, true);
            }
        }
    }

    void SetNavButtonsState(bool leftButtonState, bool rightButtonState)
    {
        leftButton.gameObject.SetActive(leftButtonState);
        rightButton.gameObject.SetActive(rightButtonState);
    }

    /// <summary>
    /// lastCategoryIndex steps through each category's last global page index, and the first one at
    /// or beyond currentMetaPage owns the page. Example: page counts 4, 3, 3 give 3, 6, 9, so page
    /// 5 falls in category 1. The previous category's image returns to normal or locked colour at y
    /// -7, and the new one turns selectedColor and rises to y 10.
    /// </summary>
    void SetCurrentCategory()
    {
        int lastCategoryIndex = -1;
        for (int y = 0; y < metaCategories.Count; y++)
        {
            lastCategoryIndex += metaCategories[y].allMetaLists.Length;
            if (lastCategoryIndex >= currentMetaPage)
            {
                if (IsCategoryAvailable(currentCategory))
                {
                    pageSelectionImageList[currentCategory].color = normalColor;
                    pageSelectionImageList[currentCategory].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
                    currentCategory = y;
                    pageSelectionImageList[currentCategory].color = selectedColor;
                    categorySelected = y;
                    pageSelectionImageList[categorySelected].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(10, 0.5f * Time.deltaTime, true);
                }
                else if (!IsCategoryAvailable(currentCategory))
                {
                    pageSelectionImageList[currentCategory].color = lockedColor;
                    pageSelectionImageList[currentCategory].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
                    currentCategory = y;
                    pageSelectionImageList[currentCategory].color = selectedColor;
                    categorySelected = y;
                    pageSelectionImageList[categorySelected].gameObject.GetComponent<Transform>().parent.DOLocalMoveY(10, 0.5f * Time.deltaTime, true);
                }
                break;
            }
        }
    }


    /// <summary>
    /// Only items whose new badge is active are flagged; each meta is cast by scrollerCellType and
    /// skipped when the cast gives null. This only sets isDirty; the clearing happens in
    /// CleanDirtyMeta.
    /// </summary>
    void SetMetaToCleanState(PageFillerEdit pageFillerEdit)
    {
        foreach (var item in pageFillerEdit.itemTransformList)
        {
            if (item.newImage.gameObject.activeSelf)
            {
                if (item.scrollerCellType == ScrollerCellType.Cat)
                {
                    CatMeta s = item.meta as CatMeta;
                    if (s != null)
                    {
                        s.isDirty = true;
                    }
                }
                else
                {
                    SkinMeta s = item.meta as SkinMeta;
                    if (s != null)
                    {
                        s.isDirty = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the unfiltered metaPages and calls CleanNew on each flagged meta, then clears its
    /// flag. Any meta that is not a CatMeta is handled as a SkinMeta.
    /// </summary>
    public void CleanDirtyMeta()
    {
        foreach (var page in metaPages)
        {
            foreach (var meta in page.allMetas)
            {
                if (meta is CatMeta)
                {
                    CatMeta s = meta as CatMeta;
                    if (s.isDirty)
                    {
                        s.CleanNew();
                        s.isDirty = false;
                    }
                }
                else
                {
                    SkinMeta s = meta as SkinMeta;
                    if (s.isDirty)
                    {
                        s.CleanNew();
                        s.isDirty = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A category's badge in sectionNewImageList is enabled when any non-null meta in it has a
    /// negative state. The inner break and the foundNew test at the top of the slot loop stop the
    /// scan of that category after the first hit.
    /// </summary>
    void SetCategoriesNews()
    {
        bool foundNew = false;

        for (int y = 0; y < metaCategories.Count; y++)
        {
            foundNew = false;
            for (int i = 0; i < metaCategories[y].allMetaLists.Length; i++)
            {
                for (int x = 0; x < metaCategories[y].allMetaLists[i].allMetas.Length; x++)
                {
                    if (foundNew)
                    {
                        break;
                    }
                    if (metaCategories[y].allMetaLists[i].allMetas[x] != null &&
                    metaCategories[y].allMetaLists[i].allMetas[x].state.content != 0)
                    {
                        if (metaCategories[y].allMetaLists[i].allMetas[x] is SkinMeta)
                        {
                            SkinMeta s = metaCategories[y].allMetaLists[i].allMetas[x] as SkinMeta;
                            if (s.state.content < 0)
                            {
                                foundNew = true;
                                break;
                            }
                        }
                        else
                        {
                            CatMeta s = metaCategories[y].allMetaLists[i].allMetas[x] as CatMeta;
                            if (s.state.content < 0)
                            {
                                foundNew = true;
                                break;
                            }
                        }
                    }
                }
            }

            if (foundNew)
            {
                sectionNewImageList[y].enabled = true;
            }
            else
            {
                sectionNewImageList[y].enabled = false;
            }
        }
    }

    /// <summary>
    /// True when any meta in any list of the category has nonzero state; a category with no lists
    /// is unavailable.
    /// </summary>
    bool IsCategoryAvailable(int categoryIndex)
    {
        foreach (var item in metaCategories[categoryIndex].allMetaLists)
        {
            foreach (var meta in item.allMetas)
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
    /// Caches the Image of each child of every indicator, indexed [indicator][child], so colour
    /// updates need no GetComponent calls.
    /// </summary>
    void CachePageIndicatorsImageSets()
    {
        pageIndicatorsImageSetList.Clear();

        for (int y = 0; y < pageIndicators.Count; y++)
        {
            pageIndicatorsImageSetList.Add(new List<Image>());

            for (int i = 0; i < pageIndicators[y].childCount; i++)
            {
                Image img = pageIndicators[y].GetChild(i).GetComponent<Image>();
                pageIndicatorsImageSetList[y].Add(img);
            }
        }
    }

    /// <summary>
    /// Highlights child selectedPageIndex in every indicator group and sets all others to
    /// normalColor; it relies on the cache matching the current child counts.
    /// </summary>
    void SetPageSelectionImagesColor(int selectedPageIndex)
    {
        for (int y = 0; y < pageIndicators.Count; y++)
        {
            for (int i = 0; i < pageIndicators[y].childCount; i++)
            {
                if (i != selectedPageIndex)
                {
                    pageIndicatorsImageSetList[y][i].color = normalColor;
                }
                else
                {
                    pageIndicatorsImageSetList[y][i].color = selectedColor;
                }
            }
        }
    }

  /// <summary>
  /// The fillers are swapped before loading, so the old page stays in place as the unused one.
  /// Moving right adds pageDistance: from delta 0 the new page starts at 7.5 and the old one at 0
  /// (delta - 7.5), and as Update decays delta both slide left until the new page rests at 0. The
  /// swipe event plays only when the index needed no clamping.
  /// </summary>
  public void LerpToPage(int pageIndex, bool right)
    {
        int realPageIndex = pageIndex;
        pageIndex = Mathf.Clamp(pageIndex, 0, metaPagesCount - 1);
        if (realPageIndex == pageIndex)
        {
            MelvovexAudio.WEvent("swipe");
        }
        currentMetaPage = pageIndex;

        PageFillerEdit aux = unusedPageFillerEdit;
        unusedPageFillerEdit = usedPageFillerEdit;
        usedPageFillerEdit = aux;

        UpdateUsedPageFillerEdit(pageIndex);

        delta += right ? pageDistance : -pageDistance; 
        SetCurrentCategory();
    }

    /// <summary>
    /// Jumps to the nearest earlier page that holds a nonzero-state meta, skipping empty ones, and
    /// does nothing on page 0, when none is available, or in tutorial phase 9.
    /// </summary>
    public virtual void LerpToPreviousPage()
    {
        if (currentMetaPage > 0 && NextAvailablePage(currentMetaPage, false) != -1 && GeneralStats.tutorialPhase.content != 9)
        {
            LerpToPage(NextAvailablePage(currentMetaPage, false), false);
            SetCurrentCategory();
            CheckIfShouldHideNavigationButton(leftButton);
            CheckIfShouldHideNavigationButton(rightButton);
        }
    }

    /// <summary>
    /// Mirrors LerpToPreviousPage: it jumps to the nearest later available page and then refreshes
    /// the category and both arrows.
    /// </summary>
    public virtual void LerpToNextPage()
    {
        if (currentMetaPage < metaPagesCount - 1 && NextAvailablePage(currentMetaPage, true) != -1 
            && GeneralStats.tutorialPhase.content != 9)
        {
            LerpToPage(NextAvailablePage(currentMetaPage, true), true);
            SetCurrentCategory();
            CheckIfShouldHideNavigationButton(leftButton);
            CheckIfShouldHideNavigationButton(rightButton);
        }
    }

    /// <summary>
    /// The target is preloaded into the unused filler, which LerpToPage then swaps in and reloads.
    /// The slide direction follows whether the target is after the current page, and
    /// SetCurrentCategory runs both before the change and again inside LerpToPage.
    /// </summary>
    public void PageButtonIconPressed(int pageIndex)
    {
        if (pageIndex != currentMetaPage && GeneralStats.tutorialPhase.content != 9)
        {
            SetCurrentCategory();
            UpdateUnusedPageFillerEdit(pageIndex);
            LerpToPage(pageIndex, currentMetaPage < pageIndex ? true : false);
            SetCurrentPage(pageIndex);
        }
    }

    /// <summary>
    /// Pointer ids below 1 admit Unity's mouse buttons, which have negative ids, and the first
    /// touch (id 0); other fingers are ignored. isDragging stays false until the first OnDrag
    /// event.
    /// </summary>
    public void OnBeginDrag(PointerEventData aEventData)
    {
        if (aEventData.pointerId < 1 && (GeneralStats.tutorialPhase.content != 9))
        {
            isDragging = false;
            deltaDrag = 0;
            shouldLerp = true;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1 && (GeneralStats.tutorialPhase.content != 9))
        {
            // Passing both ends of this frame's pointer motion through Camera.main turns pixels
            // into world x units, the same units as delta and pageDistance.
            Vector3 newPos = Camera.main.ScreenToWorldPoint(eventData.position);
            Vector3 oldPos = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);

            delta += newPos.x - oldPos.x;
            deltaDrag += newPos.x - oldPos.x;
            // The first drag event only starts the drag and stamps the time; later events refresh
            // the category and preload the neighbour.
            if (!isDragging)
            {
                isDragging = true;
                draggingTimeStamp = Time.unscaledTime;
            }
            else
            {
                SetCurrentCategory();

            // A drag to the left (delta < 0) preloads the adjacent next page, otherwise the
            // adjacent previous page, and the metaList comparison avoids a reload on every event.
            // These are plain neighbours, not the NextAvailablePage targets.
            if (isMovingRight  && currentMetaPage < metaPagesCount - 1)
            {
                    if (unusedPageFillerEdit.metaList != filteredPageList[currentMetaPage + 1])
                    {
                        UpdateUnusedPageFillerEdit(currentMetaPage + 1);
                    }
                }
            else if (!isMovingRight && currentMetaPage > 0)
            {
                    if (unusedPageFillerEdit.metaList != filteredPageList[currentMetaPage - 1])
                    {
                        UpdateUnusedPageFillerEdit(currentMetaPage - 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The sign of deltaDrag picks the direction: a left drag goes to the next available page and a
    /// right drag to the previous one. If the guards in LerpToNextPage or LerpToPreviousPage
    /// refuse, delta simply decays and the page springs back once isDragging is cleared.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1 && (GeneralStats.tutorialPhase.content != 9))
        {
            if (Mathf.Abs(deltaDrag) > float.Epsilon && shouldLerp)
            {

                if (deltaDrag < 0)
                {
                    if (currentMetaPage < metaPagesCount - 1)
                    {
                        LerpToNextPage();
                    }
                }
                else
                {
                    if (currentMetaPage > 0)
                    {
                        LerpToPreviousPage();
                    }
                }
            }

            isDragging = false;
        }
    }

    /// <summary>
    /// Only ends the drag state, so Update resumes easing delta; the page does not change.
    /// </summary>
    public void OnCancelDrag()
    {
        isDragging = false;
    }
}
