/*
 * Runs a full-screen closet menu that pages horizontally through lists of cat and skin entries
 * using two page fillers. One filler shows the current page while the other sits one page away,
 * and the two swap roles on every page change. Drags, arrow buttons and indicator taps all go
 * through LerpToPage, which swaps the fillers and shifts the shared offset delta. Update then
 * eases delta back to zero so the new page slides into place. Taps on items and static
 * notification flags open popups sorted above the closet canvas. Back restores the boat, shows any
 * queued popups and returns pooled sailors.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Image))]
public class ClosetPager : Interface, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler {
	#region Variables

    [HideInInspector]
    public static ClosetPager instance;


	[Header("Pager")]
    public GameObject closetCanvas;
    public PageFillerCostume pageFillerClosetA;
    public PageFillerCostume pageFillerClosetB;
    /// <summary>
    /// Each entry is one page. currentPage indexes this list, and extraInfo of the entry becomes
    /// the filler's metaIndex.
    /// </summary>
    public List<MetaList> metaPages = null;

	[Header("Pager Customization")]
	public int startingPage = 0;
	public float fastSwipeThresholdTime = 0.3f;
	public int fastSwipeThresholdDistance = 100;
	public float decelerationRate = 10.0f;
	/// <summary>
	/// World-space distance between adjacent pages. It is also the amount delta jumps on each page
	/// change.
	/// </summary>
	public float pageDistance = 7.5f;

	[Header("Pager navigation")]
	public SpriteRenderer[] rightButtonRends;
	public SpriteRenderer[] leftButtonRends;
	public Button rightButton;
	public Button leftButton;

	[Header("Page Selection (Optional)")]
	public Color selectedColor;
	public Color normalColor;
	public List<Transform> pageIndicators;

	/// <summary>
	/// Horizontal world offset of the shown page's parent. Dragging and page changes add to it, and
	/// Update decays it toward zero.
	/// </summary>
	private float delta;
	/// <summary>
	/// Net horizontal drag of the current gesture only. It is reset on drag start and decides the
	/// swipe direction on release.
	/// </summary>
	private float deltaDrag;

    [HideInInspector]
	public PageFillerCostume usedPageFillerCloset;

    [HideInInspector]
	public PageFillerCostume unusedPageFillerCloset;

    private int currentPage;

    [HideInInspector]
    public bool isShowingPopup = false;

	private bool isDragging = false;
	/// <summary>
	/// True while the offset is negative, meaning the shown page is displaced left and the next
	/// page should appear on its right.
	/// </summary>
	private bool isMovingRight { get { return delta < 0; } }
	private bool isDeltaMovingRight { get { return deltaDrag < 0; } }
	private List<List<Image>> pageIndicatorsImageSetList;
    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    private Vector2 pointerTapOffset = new Vector2(0,0);

    [HideInInspector]
    private SkinMeta onExitSkinPopupMeta;

    private CatMeta onExitCatPopupMeta;
    private bool onExitForceConfetti = false;
    private bool onExitForcePatusas = false;
    private int onExitSkinPopupType = 0;
    private int onExitSkinPopupExtraInfo = 0;

    private bool newCatPopup;
    private bool openingGachas;
    private bool newSkinPopup;

    bool dragged = false;

    Vector3 initialBoatPosition;

    public SpriteRenderer[] extraRenders;

    //Notification clicks

    public static bool cloudFlag = false;
    public static bool facebookFlag = false;
    public static bool instagramFlag = false;
    public static bool twitterFlag = false;
    public static bool youtubeFlag = false;
    public static bool hopFlag = false;
    public static bool kawaiiFlag = false;
    public static bool rateFlag = false;

    /// <summary>
    /// Static gate for the flag handling in Update. Each opened flag popup sets it, and while it is
    /// true no flags are processed.
    /// </summary>
    public static bool isOnPopup = false;

    /// <summary>
    /// Popup most recently opened by this pager. Update closes it first if it is still active
    /// before showing a flag popup.
    /// </summary>
    Popup popup;

    #endregion Variables

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Registers on the Android back stack so the hardware back key can reach Back.
    /// </summary>
    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }

    /// <summary>
    /// Closes the closet and restores what Start changed. The world position is restored before the
    /// local position is zeroed, so the zeroed local position is what stays.
    /// </summary>
    public override void Back()
    {
        MelvovexAudio.WEvent("button");

        base.Back();

        GameControl.instance.boat.gameObject.transform.position = initialBoatPosition;

        UIController.instance.ClosedMenu();

        GameControl.instance.boat.gameObject.transform.localPosition = new Vector2(0, 0);

        // Popups queued while the closet was open are shown now. If both a skin and a cat were
        // queued, both are opened and share the same confetti flags.
        if (onExitSkinPopupMeta != null)
        {
            PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(onExitSkinPopupMeta, newSkinPopup, true, openingGachas, openingGachas, true, onExitForceConfetti, onExitForcePatusas, onExitSkinPopupType, onExitSkinPopupExtraInfo);
        }

        if (onExitCatPopupMeta != null)
        {
            PopupPool.Instance.ReusePopup<CatPopup>().PrepareForCat(onExitCatPopupMeta, newCatPopup, true, true, onExitForceConfetti, onExitForcePatusas);
        }

        // Each item's sailor objects go back to the pool. Nulling the references keeps them from
        // being returned a second time through these fillers.
        for (int i = 0; i < usedPageFillerCloset.itemTransformList.Count; i++)
        {
            SailorPool.ReturnSailor(usedPageFillerCloset.itemTransformList[i].itemCat, usedPageFillerCloset.itemTransformList[i].itemSkin);
            usedPageFillerCloset.itemTransformList[i].itemCat = null;
            usedPageFillerCloset.itemTransformList[i].itemSkin = null;
        }

        for (int i = 0; i < unusedPageFillerCloset.itemTransformList.Count; i++)
        {
            SailorPool.ReturnSailor(unusedPageFillerCloset.itemTransformList[i].itemCat, unusedPageFillerCloset.itemTransformList[i].itemSkin);
            unusedPageFillerCloset.itemTransformList[i].itemCat = null;
            unusedPageFillerCloset.itemTransformList[i].itemSkin = null;
        }

        // Destroys the closet's canvas, which ends this menu.
        Destroy(closetCanvas);
    }

    void Start()
    {
        // Start moves the boat 50 units left and remembers its previous position so Back can
        // restore it.
        Suscribe();

        initialBoatPosition = GameControl.instance.boat.gameObject.transform.position;
        GameControl.instance.boat.gameObject.transform.position = new Vector3(GameControl.instance.boat.gameObject.transform.position.x-50, GameControl.instance.boat.gameObject.transform.position.y, GameControl.instance.boat.gameObject.transform.position.z);

        UIController.uiState = UIState.MenuFullScreen;

        usedPageFillerCloset = pageFillerClosetA;
        unusedPageFillerCloset = pageFillerClosetB;

        pageIndicatorsImageSetList = new List<List<Image>>();

        // Sailors are drawn one sorting order above the closet canvas so they appear on top of it.
        pageFillerClosetA.catOrder = closetCanvas.GetComponent<Canvas>().sortingOrder + 1;
        pageFillerClosetB.catOrder = closetCanvas.GetComponent<Canvas>().sortingOrder + 1;

        // The pager has to be initialized before the navigation buttons are checked, because
        // CheckNavigationButtons reads currentPage.
        InitializePager();
        CheckNavigationButtons();
    }

    /// <summary>
    /// Moves the closet canvas to the given sorting order and layer and keeps the fillers and extra
    /// renderers in step with it.
    /// </summary>
    public void ForceOrder(int order, int layer) {
        Canvas tCanvas = closetCanvas.GetComponent<Canvas>();

        int prevOrder = tCanvas.sortingOrder;

        // Assigns the main camera when the canvas has none.
        if (tCanvas.worldCamera == null) {
            tCanvas.worldCamera = Camera.main;
        }

        tCanvas.sortingOrder = order;
        tCanvas.sortingLayerID = layer;


        pageFillerClosetA.catOrder = tCanvas.sortingOrder + 1;
        pageFillerClosetA.layer = tCanvas.sortingLayerName;
        
        pageFillerClosetB.catOrder = tCanvas.sortingOrder + 1;
        pageFillerClosetB.layer = tCanvas.sortingLayerName;

        // Each extra renderer keeps its offset from the canvas. For example, a renderer at 12 on a
        // canvas moving from 10 to 200 ends at 12 - 10 + 200 = 202.
        foreach (var render in extraRenders) {
            render.sortingOrder = render.sortingOrder - prevOrder + order;
            render.sortingLayerID = layer;
        }
    }

    /// <summary>
    /// Raycasts all UI at the current mouse position and reports whether any hit object is tagged
    /// CloseButton. This lets item taps ignore presses on the close button.
    /// </summary>
    private bool IsPointerOverCloseButton()
    {
        if (EventSystem.current != null)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);

            foreach (RaycastResult result in results)
            {
                if (result.gameObject.tag == "CloseButton")
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Each frame this positions both fillers from delta and handles at most one raised
    /// notification flag.
    /// </summary>
    void Update()
	{
        if (!isDragging)
        {
            // Exponential ease toward zero while not dragging. At 60 fps each frame removes about
            // a sixth of the remaining offset.
            delta = Mathf.Lerp(delta, 0, Time.deltaTime * 10f);
        }

		usedPageFillerCloset.transform.parent.position = new Vector3(delta, usedPageFillerCloset.transform.parent.position.y, 0);

		// Based on the pager moving direction, we want to stick a page in
        if ((currentPage > 0 && !this.isMovingRight) || (currentPage < metaPages.Count - 1 && this.isMovingRight))
        {
            // The neighbour page sits one pageDistance from the shown page, on the side it will
            // enter from. After a left drag to delta -3, LerpToPage adds 7.5, giving 4.5. The new
            // page is then at 4.5 and the old page at 4.5 - 7.5 = -3, so nothing jumps.
            unusedPageFillerCloset.transform.parent.position = new Vector3(delta < 0 ? delta + pageDistance : delta - pageDistance, unusedPageFillerCloset.transform.parent.position.y, 0);
        }
		else {
			// With no neighbour on that side, the spare filler is parked 30 units to the right of
			// the shown page's x.
			unusedPageFillerCloset.transform.parent.position = new Vector3(usedPageFillerCloset.transform.position.x + 30, unusedPageFillerCloset.transform.parent.position.y, 0);
		}

        if (!isOnPopup)
        {
            // Flags are checked in a fixed order, so if several are raised, the earlier ones win
            // and the later ones wait for a frame where isOnPopup is false.
            if (cloudFlag)
            {
                if (popup != null && popup.gameObject.activeSelf)
                {
                    popup.Back();
                }

                isOnPopup = true;
                cloudFlag = false;

                // Sorted 150 orders above the closet canvas on the Popup layer. All the flag
                // branches below follow this same pattern with different skin entries.
                SkinPopup skinPopup = PopupPool.Instance.ReusePopup<SkinPopup>();
                skinPopup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
                skinPopup.PrepareFor(GeneralStats.idSkins[171], true, false, false, false, true, false, false, 0, 0);

                popup = skinPopup;
            }
            else if (facebookFlag)
            {
                if (popup != null && popup.gameObject.activeSelf)
                {
                    popup.Back();
                }

                isOnPopup = true;
                facebookFlag = false;

                SkinPopup skinPopup = PopupPool.Instance.ReusePopup<SkinPopup>();
                skinPopup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
                skinPopup.PrepareFor(GeneralStats.idSkins[170], true, false, false, false, true, false, false, 0, 0);


                popup = skinPopup;
            }
            else if (twitterFlag)
            {
                if (popup != null && popup.gameObject.activeSelf)
                {
                    popup.Back();
                }

                isOnPopup = true;
                twitterFlag = false;

                SkinPopup skinPopup = PopupPool.Instance.ReusePopup<SkinPopup>();
                skinPopup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
                skinPopup.PrepareFor(GeneralStats.idSkins[169], true, false, false, false, true, false, false, 0, 0);


                popup = skinPopup;
            }
            else if (youtubeFlag)
            {
                if (popup != null && popup.gameObject.activeSelf)
                {
                    popup.Back();
                }
                isOnPopup = true;

                youtubeFlag = false;

                SkinPopup skinPopup = PopupPool.Instance.ReusePopup<SkinPopup>();
                skinPopup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
                skinPopup.PrepareFor(GeneralStats.idSkins[173], true, false, false, false, true, false, false, 0, 0);


                popup = skinPopup;
            }
            else if (instagramFlag)
            {
                if (popup != null && popup.gameObject.activeSelf)
                {
                    popup.Back();
                }

                isOnPopup = true;

                instagramFlag = false;

                SkinPopup skinPopup = PopupPool.Instance.ReusePopup<SkinPopup>();
                skinPopup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
                skinPopup.PrepareFor(GeneralStats.idSkins[168], true, false, false, false, true, false, false, 0, 0);


                popup = skinPopup;
            }
            else if (hopFlag)
            {
                if (popup != null && popup.gameObject.activeSelf)
                {
                    popup.Back();
                }

                isOnPopup = true;

                hopFlag = false;

                SkinPopup skinPopup = PopupPool.Instance.ReusePopup<SkinPopup>();
                skinPopup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
                skinPopup.PrepareFor(GeneralStats.idSkins[73], true, false, false, false, true, false, false, 0, 0);


                popup = skinPopup;
            }
            else if (kawaiiFlag)
            {
                if (popup != null && popup.gameObject.activeSelf)
                {
                    popup.Back();
                }

                isOnPopup = true;

                kawaiiFlag = false;

                SkinPopup skinPopup = PopupPool.Instance.ReusePopup<SkinPopup>();
                skinPopup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
                skinPopup.PrepareFor(GeneralStats.idSkins[183], true, false, false, false, true, false, false, 0, 0);


                popup = skinPopup;
            }
            else if (rateFlag)
            {
                if (popup != null && popup.gameObject.activeSelf)
                {
                    popup.Back();
                }

                isOnPopup = true;

                rateFlag = false;

                SkinPopup skinPopup = PopupPool.Instance.ReusePopup<SkinPopup>();
                skinPopup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
                skinPopup.PrepareFor(GeneralStats.idSkins[172], true, false, false, false, true, false, false, 0, 0);


                popup = skinPopup;
            }
        }
    }

    /// <summary>
    /// Loads a page into the shown filler. The index is not range-checked here, so callers pass
    /// clamped indices.
    /// </summary>
    public void UpdateUsedPageFiller(int pageIndex)
	{
		usedPageFillerCloset.metaList = metaPages[pageIndex];
		usedPageFillerCloset.metaIndex = metaPages[pageIndex].extraInfo;
        usedPageFillerCloset.UpdatePage();
    }

	public void UpdateUnusedPageFiller(int pageIndex)
	{
		// Out-of-range indices are ignored. This lets InitializePager and drag previews ask for
		// startingPage + 1 or a neighbour on the last page.
		if(pageIndex < metaPages.Count && pageIndex >=0)
		{
            unusedPageFillerCloset.metaList = metaPages[pageIndex];
            unusedPageFillerCloset.metaIndex = metaPages[pageIndex].extraInfo;
            unusedPageFillerCloset.UpdatePage();
		}
	}

    /// <summary>
    /// Order matters: indicator images must be cached before they are coloured. The spare filler
    /// preloads the next page, and on the last page that request is ignored.
    /// </summary>
    private void InitializePager()
	{
		CachePageIndicatorsImageSets ();
		SetCurrentPage(startingPage);
		SetPageSelectionImagesColor (startingPage);
		UpdateUsedPageFiller (startingPage);
		UpdateUnusedPageFiller (startingPage + 1);
	}

    private void SetCurrentPage(int pageIndex)
    {
        // Keeps currentPage within the valid page indices. For example, with 4 pages, an index of
        // 9 becomes 3.
        pageIndex = Mathf.Clamp(pageIndex, 0, metaPages.Count - 1);
        this.currentPage = pageIndex;
    }

	/// <summary>
	/// Each indicator transform contributes one list of the Images on its children. Child j stands
	/// for page j.
	/// </summary>
	private void CachePageIndicatorsImageSets()
	{
		this.pageIndicatorsImageSetList.Clear ();
		for (int i = 0; i < pageIndicators.Count; i++)
		{
			this.pageIndicatorsImageSetList.Add (new List<Image> ());
			for (int j = 0; j < pageIndicators [i].childCount; j++)
			{
				Image currentIcon = pageIndicators [i].GetChild (j).GetComponent<Image>();
				pageIndicatorsImageSetList [i].Add (currentIcon);
			}
		}
	}

	private void SetPageSelectionImagesColor(int selectedPageIndex)
	{
		for (int i = 0; i < pageIndicators.Count; i++)
		{
			for (int j = 0; j < pageIndicators [i].childCount; j++)
			{
				// Every indicator set lights the child at the selected index and dims all the
				// others.
				pageIndicatorsImageSetList [i] [j].color = j != selectedPageIndex ? normalColor : selectedColor;
			}
		}
    }

    /// <summary>
    /// Sets startingPage to the page whose allMetas contains the meta. If the meta appears on
    /// several pages, the last one wins. It only has an effect if called before InitializePager
    /// runs in Start.
    /// </summary>
    public void SetInitialPageFor(Meta meta)
    {
        for (int i = 0; i < metaPages.Count; i++)
        {
            for (int j = 0; j < metaPages[i].allMetas.Length; j++)
            {
                if (meta.Equals(metaPages[i].allMetas[j]))
                {
                    startingPage = i;
                }
            }
        }
    }

    /// <summary>
    /// Stores a skin popup to be shown when the closet closes. A later call overwrites earlier
    /// values.
    /// </summary>
    public void OnExitSkinPopupMeta(SkinMeta meta, bool _openingGachas, bool newSkin, bool forceConfetti, bool fondoPatusas, int type, int extraInfo)
    {
        openingGachas = _openingGachas;
        newSkinPopup = newSkin;
        onExitSkinPopupMeta = meta;
        onExitForceConfetti = forceConfetti;
        onExitForcePatusas = fondoPatusas;
        onExitSkinPopupType = type;
        onExitSkinPopupExtraInfo = extraInfo;
    }

    /// <summary>
    /// Stores a cat popup for Back. The confetti fields are shared with the skin queue, so the
    /// latest call sets them for both.
    /// </summary>
    public void OnExitCatPopupMeta(CatMeta meta, bool newCat, bool forceConfetti, bool forcePatusas = false)
    {
        newCatPopup = newCat;
        onExitCatPopupMeta = meta;
        onExitForceConfetti = forceConfetti;
        onExitForcePatusas = forcePatusas;
    }

	/// <summary>
	/// Central page change. It clamps the target, swaps the fillers, loads the target into the
	/// newly shown one and offsets delta by one page so Update slides it in.
	/// </summary>
	public void LerpToPage(int pageIndex, bool right)
    {
        int intendedPage = pageIndex;

        pageIndex = Mathf.Clamp(pageIndex, 0, metaPages.Count - 1);

        // The swipe sound plays only when the requested index was already in range.
        if (intendedPage == pageIndex)
        {
            MelvovexAudio.WEvent("swipe");
        }

		this.currentPage = pageIndex;
		
		var temp = unusedPageFillerCloset;
		unusedPageFillerCloset = usedPageFillerCloset;
		usedPageFillerCloset = temp;
        
        UpdateUsedPageFiller(pageIndex);
		    
		// right is true when moving to a higher page. The new page then starts pageDistance to the
		// right and eases left to zero.
		delta += right ? pageDistance : -pageDistance;
		
		SetPageSelectionImagesColor (currentPage);
		CheckNavigationButtons();
    }

	/// <summary>
	/// Steps back one page when not already on the first page.
	/// </summary>
	public virtual void LerpToPreviousPage()
	{
		if(this.currentPage > 0)
		{
			var pageIndex = this.currentPage - 1;
			this.LerpToPage(pageIndex, false);
			
			SetPageSelectionImagesColor (this.currentPage);
		}
	}

	/// <summary>
	/// Steps forward one page when not already on the last page.
	/// </summary>
	public virtual void LerpToNextPage()
	{
		if(this.currentPage < metaPages.Count - 1)
		{
			var pageIndex = this.currentPage + 1;
			this.LerpToPage(pageIndex, true);
			
			SetPageSelectionImagesColor (this.currentPage);
		}
	}

	/// <summary>
	/// Enables the right arrow except on the last page and the left arrow except on the first page.
	/// With a single page, both are off. The sprite renderers are shown or hidden only when the
	/// button state changes.
	/// </summary>
	private void CheckNavigationButtons()
	{
		bool newRightButtonInteractable = this.currentPage == metaPages.Count - 1 ? false : true;
		bool newLeftButtonInteractable = this.currentPage == 0 ? false : true;
		
		if(this.rightButton.interactable != newRightButtonInteractable) 
		{
			this.rightButton.interactable = newRightButtonInteractable;
            foreach (var item in rightButtonRends) {
                item.enabled = newRightButtonInteractable;
            }
        }
		
		if(this.leftButton.interactable != newLeftButtonInteractable) 
		{
			this.leftButton.interactable = newLeftButtonInteractable;
            foreach (var item in leftButtonRends) {
                item.enabled = newLeftButtonInteractable;
            }
        }
	}

	/// <summary>
	/// Jumps straight to a page from an indicator tap. Taps on the current page do nothing, and the
	/// slide direction follows whether the target is above the current page.
	/// </summary>
	public void PageButtonIconPressed(int pageIndex)
	{
		if(pageIndex != this.currentPage)
		{
			this.SetPageSelectionImagesColor (pageIndex);
			this.UpdateUnusedPageFiller (pageIndex);
			this.LerpToPage (pageIndex, this.currentPage < pageIndex);
			this.SetCurrentPage(pageIndex);
		}
	}

    public void CloseButton()
    {
        Back();
    }

    #region Pointer methods

    /// <summary>
    /// pointerId below 1 accepts mouse pointers, which have negative ids, and the first touch,
    /// which has id 0. The other handlers apply the same filter.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
	{
		if (eventData.pointerId < 1) {
			isDragging = false;

            dragged = false;

			deltaDrag = 0f;
		}
	}

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {

            // Both the current and previous screen positions go through the main camera, so the
            // page moves the same world distance as the finger.
            Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);

            Vector3 prevPos = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);

            var dragForce = pos.x - prevPos.x;

            // delta also carries any leftover slide from a previous page change. deltaDrag tracks
            // this gesture alone.
            this.delta += dragForce;

            deltaDrag += dragForce;

            dragged = true;

            if (!isDragging)
            {
                isDragging = true;
            }

            // Dragging left, where deltaDrag is below 0, needs the next page and dragging right
            // needs the previous one. The neighbour is loaded only if the spare filler does not
            // already hold it.
            SetPageSelectionImagesColor(currentPage);

            // As we drag, we want to stick the appropriate page into play. We basically want to make it so that we start to see the next page as we drag in to the next page. The secret to this is to simply move the page 1 page width to the left or to the right depending on which direction we are moving.
            if (this.isDeltaMovingRight && this.currentPage < metaPages.Count - 1 && unusedPageFillerCloset.metaList != metaPages[currentPage + 1])
                this.UpdateUnusedPageFiller(currentPage + 1);
            else if (!this.isDeltaMovingRight && this.currentPage > 0 && unusedPageFillerCloset.metaList != metaPages[currentPage - 1])
                this.UpdateUnusedPageFiller(currentPage - 1);


        }
    }

    /// <summary>
    /// Any net leftward drag moves to the next page, and any net rightward or zero drag moves to
    /// the previous one. There is no distance threshold. At the first or last page, the page stays
    /// put and delta eases back.
    /// </summary>
    public void OnEndDrag(PointerEventData aEventData)
    {
        if (aEventData.pointerId < 1)
        {
            dragged = false;

            if (deltaDrag < 0)
            {
                if (this.currentPage < metaPages.Count - 1)
                {
                    this.LerpToNextPage();
                }
            }
            else
            {
                if (this.currentPage > 0)
                {
                    this.LerpToPreviousPage();
                }
            }

            isDragging = false;
        }
    }

    /// <summary>
    /// A tap that was not part of a drag opens a popup for the nearest item on the shown page. It
    /// does nothing while a popup is showing, over the close button, or outside the full-screen
    /// menu state.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {

            if (!dragged && !isShowingPopup && !IsPointerOverCloseButton() && UIController.uiState == UIState.MenuFullScreen)
            {
                int touched = -1;
                // The hit point is 0.5 units above each item's position, and only items within 0.9
                // world units count. Because touchedDist starts at 0.9, the 2-unit check never
                // widens this.
                float touchedDist = 0.9f;
                for (int i = 0; i < usedPageFillerCloset.itemTransformList.Count; i++)
                {
                    Transform temp = usedPageFillerCloset.itemTransformList[i].transform;

                    Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                    float tempDist = Vector2.Distance(pos, temp.position + new Vector3(0, 0.5f, 0));

                    if (tempDist < 2f && tempDist < touchedDist)
                    {
                        touched = i;
                        touchedDist = tempDist;
                    }
                }

                // The item index must also exist in the page's meta list, because fillers can hold
                // more slots than the page has entries.
                if (touched != -1 && touched < usedPageFillerCloset.metaList.allMetas.Length)
                {
                    // Cats always pass this check, and skins pass only when CanShowThisSkin allows
                    // it.
                    if (!(usedPageFillerCloset.metaList.allMetas[touched] is SkinMeta) || (usedPageFillerCloset.metaList.allMetas[touched] is SkinMeta && (usedPageFillerCloset.metaList.allMetas[touched] as SkinMeta).CanShowThisSkin()))
                    {
                        MelvovexAudio.WEvent("button");
                        // Blocks further item taps. This class sets the flag but does not clear
                        // it.
                        isShowingPopup = true;
                        Meta meta = usedPageFillerCloset.metaList.allMetas[touched];
                        
                        // Entries in any state other than FREE open the regular cat or skin popup.
                        if (meta.state.content != (int)GeneralStats.State.FREE) {
                            if (meta is CatMeta)
                            {
                                var popup = PopupPool.Instance.ReusePopup<CatPopup>();
                                popup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                                popup.PrepareForCat(meta as CatMeta, false, false, true);
                                
                                this.popup = popup;
                            }
                            else if (meta is SkinMeta)
                            {
                                var popup = PopupPool.Instance.ReusePopup<SkinPopup>();
                                popup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
                                popup.PrepareFor(meta as SkinMeta, false, false, false, false, true, false, false, 0, 0);

                                this.popup = popup;
                            }
                        }
                        else 
                        {
                            // In the FREE state, one specific skin entry opens a RatePopup. Other
                            // cats and skins open the locked variants of CatPopup.
                            if (meta.Equals(GeneralStats.idSkins[172]))
                            {
                                MelvovexAudio.WEvent("popup");
                                var popup = PopupPool.Instance.ReusePopup<RatePopup>();
                                popup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                                popup.Prepare();

                                this.popup = popup;
                            }
                            else if (meta is CatMeta)
                            {
                                var popup = PopupPool.Instance.ReusePopup<CatPopup>();
                                popup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                                popup.PrepareForLockedCat(meta as CatMeta);

                                this.popup = popup;
                            }
                            else if (meta is SkinMeta) {
                                var popup = PopupPool.Instance.ReusePopup<CatPopup>();
                                popup.ForceSortingOrder(closetCanvas.GetComponent<Canvas>().sortingOrder + 150);
                                popup.PrepareForLockedSkin(meta as SkinMeta, false);

                                this.popup = popup;
                            }
                        }
                    }
                }
            }
        }
    }

    #endregion Pointer methods
}
