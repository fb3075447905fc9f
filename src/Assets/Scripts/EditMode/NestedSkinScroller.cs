/*
 * Lets a player drag cat or skin cells out of a paged edit list onto boat slots, while other
 * swipes go to the pager. OnBeginDrag picks the cell nearest the pointer and takes a pooled
 * preview for it. OnDrag adds up world-space movement until it passes a one-unit margin, then
 * decides from the vertical-to-horizontal ratio whether the gesture moves the item or the page.
 * While an item is held, MovePressedItem and Update keep a preview on the nearest slot. OnEndDrag
 * either places the item through SetItemAtSlot or lets the pager finish. Shared fields carry the
 * held cell, its preview and the routing flags across these calls, and OnApplicationFocus clears
 * them in the middle of a gesture.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NestedSkinScroller : ScrollRect
{
    /// <summary>
    /// Set when focus is lost so the rest of an interrupted drag is ignored; only the next
    /// OnBeginDrag clears it.
    /// </summary>
    bool waitfornext;
    /// <summary>
    /// Decided once in OnBeginDrag from the first delta; when true, the pager also receives the
    /// begin-drag event.
    /// </summary>
    bool routeToParent;
    /// <summary>
    /// Decided in OnDrag once movement passes the margin: true sends further drags to the pager,
    /// false keeps moving the held item.
    /// </summary>
    bool routeToParent2;
    /// <summary>
    /// Non-null only while a cell with quantity above zero was grabbed by an upward drag; most item
    /// handling is gated on this.
    /// </summary>
    private GameObject itemPressed = null;
    private GameObject itemPressedImageGO = null;
    private Vector3 itemPressedImageGOInitialLocalPosition = new Vector3(0, 0, 0);
    private ScrollerCell itemPressedScrollerCell = null;
    private Cat catPreview = null;
    private Skin skinPreview = null;
    private bool itemPressedMoving = false;
    /// <summary>
    /// Doubles as the running minimum inside CalculateNearestLocationIndex, so it is restored from
    /// initialMinDistance after each use.
    /// </summary>
    private float minDistance = 50f;
    private float initialMinDistance;
    private float minDistanceToShowPreviewOnSlot = 1f;
    private float minDistanceToSelectCell = 0.85f;
    /// <summary>
    /// Index of the slot whose preview was last shown by CheckIfMustShowPreviewOnSlot, or -1 for
    /// none.
    /// </summary>
    private int currentSlotShowingPreview = -1;
    /// <summary>
    /// Offset between the pointer and the grabbed image at grab time, so the image keeps its
    /// position under the finger instead of snapping its centre to it.
    /// </summary>
    private float pointerOffsetX = 0;
    private float pointerOffsetY = 0;

    [SerializeField]
    public EditPagerSkins editPager;
    [SerializeField]
    public PageFillerEdit pageFillerA;
    [SerializeField]
    public PageFillerEdit pageFillerB;

    /// <summary>
    /// World-space distance a drag must cover before OnDrag commits to moving either the item or
    /// the page.
    /// </summary>
    private const float margin = 1f;
    /// <summary>
    /// Movement summed only until it reaches the margin. It is then frozen, so its magnitude tells
    /// later calls whether the gesture is still undecided.
    /// </summary>
    private Vector3 deltaDrag;
    /// <summary>
    /// Total world-space movement of the whole drag. OnEndDrag uses it to tell a mostly vertical
    /// gesture from a horizontal one.
    /// </summary>
    private Vector3 realDeltaDrag;

    void Start()
    {
        // Saved so the distance search, which overwrites minDistance, can restore its starting
        // value.
        initialMinDistance = minDistance;
        pageFillerA.UpdatePage();
        pageFillerB.UpdatePage();
        base.Start();
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        // Handles only pointer ids below 1, which covers the first touch (id 0) and mouse pointers
        // (negative ids). Other fingers are ignored.
        if (eventData.pointerId < 1)
        {
            waitfornext = false;
            int cellIndex = CalculateNearestCellIndex(eventData);
            if (cellIndex != -1)
            {
                // A cell is picked up only when the first movement goes upward. A sideways or
                // downward start leaves itemPressed null and the gesture belongs to the pager.
                if (eventData.delta.y > 0)
                {
                    itemPressed = editPager.usedPageFillerEdit.itemTransformList[cellIndex].gameObject;
                    itemPressedScrollerCell = itemPressed.GetComponent<ScrollerCell>();
                    itemPressedImageGO = itemPressedScrollerCell.itemImage.gameObject;
                    itemPressedImageGOInitialLocalPosition = itemPressedScrollerCell.itemImage.transform.localPosition;

                    Vector3 position = (Vector3)Camera.main.ScreenToWorldPoint(eventData.position);

                    pointerOffsetX = position.x - itemPressedImageGO.transform.position.x;
                    pointerOffsetY = position.y - itemPressedImageGO.transform.position.y;

                    if (itemPressedScrollerCell.quantity > 0)
                    {
                        // Raises the cell's cat sort order by 20 so the dragged image draws above
                        // its neighbours. Drop and focus loss put it back to currentPos.
                        itemPressedImageGO.GetComponentInChildren<Cat>().SetupOrder(itemPressedImageGO.GetComponentInChildren<Cat>().currentPos + 20);

                        if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat)
                        {
                            catPreview = SailorPool.GetCat(itemPressedScrollerCell.meta as CatMeta);
                            // The pooled preview is parked off-screen until a slot is close enough
                            // to show it.
                            catPreview.transform.position = new Vector3(-50, -50, 0);
                            BackStackAndroid.shouldGoBack = false;
                        }
                        else
                        {
                            skinPreview = SailorPool.GetSkin(itemPressedScrollerCell.meta as SkinMeta);
                            skinPreview.transform.position = new Vector3(-50, -50, 0);
                            BackStackAndroid.shouldGoBack = false;
                        }
                    }
                    else
                    {
                        itemPressed = null;
                    }
                }
                else
                {
                    itemPressed = null;
                }
            }
            else
            {
                itemPressed = null;
            }

            if (itemPressed != null)
            {
                // A zero horizontal delta or a non-upward move goes to the pager. Otherwise the
                // steepness picks the route: side cells keep the item above a ratio of 0.25, other
                // cells above 0.75. Example: a delta of (4, 2) has ratio 0.5, so a side cell is
                // dragged while a normal cell passes to the pager.
                if(Math.Abs(eventData.delta.x) != 0)
                {
                    if(eventData.delta.y > 0)
                    {
                        if (itemPressedScrollerCell.isSideScrollerCell)
                        {
                            if(Math.Abs(eventData.delta.y)/ Math.Abs(eventData.delta.x) > 0.25f)
                            {
                                routeToParent = false;
                            }
                            else
                            {
                                routeToParent = true;
                            }
                        }
                        else
                        {
                            if (Math.Abs(eventData.delta.y) / Math.Abs(eventData.delta.x) > 0.75f)
                            {
                                routeToParent = false;
                            }
                            else
                            {
                                routeToParent = true;
                            }
                        }
                    }else
                    {
                        routeToParent = true;
                    }
                }else
                {
                    routeToParent = true;
                }
            }else
            {
                routeToParent = true;
            }

            if (routeToParent)
            {
                editPager.OnBeginDrag(eventData);
            }

            // Both accumulators start at zero so OnDrag measures from this gesture only.
            deltaDrag = Vector3.zero;
            realDeltaDrag = Vector3.zero;
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if(waitfornext == false && eventData.pointerId < 1)
        {
            // With no held item, deltaDrag is forced past the margin (magnitude about 3.46). This
            // skips the decision block below, which reads itemPressedScrollerCell, and sends every
            // drag to the pager.
            if (itemPressed == null)
            {
                routeToParent2 = true;
                deltaDrag = Vector3.one * margin * 2;
            }

            // World-space movement for this event, from the current screen position and the
            // previous one (current minus delta).
            Vector3 dpos = (Vector3)Camera.main.ScreenToWorldPoint(eventData.position);
            Vector3 lpos = (Vector3)Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);
            realDeltaDrag += (dpos - lpos);

            if (deltaDrag.magnitude < margin)
            {
                deltaDrag += (dpos - lpos);

                // Runs only on the event that first crosses the margin. Example: an accumulated
                // (0.95, 0.35) has magnitude about 1.01 and ratio about 0.37. A side cell keeps
                // the item and cancels the pager, while a normal cell (threshold 0.5) hands over
                // to the pager and its image snaps home.
                if(deltaDrag.magnitude >= margin)
                {

                    if (itemPressedScrollerCell.isSideScrollerCell && Math.Abs(deltaDrag.y) / Math.Abs(deltaDrag.x) > 0.25f)
                    {
                        routeToParent2 = false;
                        editPager.OnCancelDrag();
                    }
                    else if (!itemPressedScrollerCell.isSideScrollerCell && Math.Abs(deltaDrag.y) / Math.Abs(deltaDrag.x) > 0.50f)
                    {
                        routeToParent2 = false;
                        editPager.OnCancelDrag();
                    }
                    else
                    {
                        routeToParent2 = true;
                        itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
                    }
                }
            }

            // Below the margin the gesture is undecided, so the pager and the held item both
            // follow the pointer.
            if (deltaDrag.magnitude < margin)
            {
                editPager.OnDrag(eventData);
                MovePressedItem(eventData);

            }
            else if (routeToParent2)
            {
                editPager.OnDrag(eventData);
            }
            else
            {
                routeToParent = false;
                MovePressedItem(eventData);
            }
        }
    }

    void OnApplicationFocus(bool _focus)
    {
        if (!_focus)
        {
            // Puts the dragged image back at its cell and restores its sort order and part
            // visibility before the state is cleared.
            if (itemPressed != null)
            {
                itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
                itemPressedImageGO.GetComponentInChildren<Cat>().SetupOrder(itemPressedImageGO.GetComponentInChildren<Cat>().currentPos);
                itemPressedScrollerCell.itemCat.SetupCatPartsVisibility();
            }

            pageFillerA.UpdatePage();
            pageFillerB.UpdatePage();
            
            editPager.OnCancelDrag();
            itemPressed = null;
            routeToParent2 = false;
            routeToParent = false;
            waitfornext = true;
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        // Restored on every end of drag, including ignored pointers, because OnBeginDrag disables
        // it when a preview is taken.
        BackStackAndroid.shouldGoBack = true;
        if (waitfornext == false && eventData.pointerId < 1)
        {
            bool page1 = false;

            // Item mode covers an undecided gesture or one committed to the item. The item is
            // placed if one is held, and the pager drag is cancelled either way.
            if (deltaDrag.magnitude < margin || routeToParent2 == false)
            {
                if (itemPressed != null)
                {
                    SetItemAtSlot();
                    pageFillerA.UpdatePage();
                    pageFillerB.UpdatePage();
                    page1 = true;
                }
                else
                {
                    page1 = false;
                }
                editPager.OnCancelDrag();
            }

            // A mostly vertical overall gesture also counts as staying on the current page, so the
            // pager cancels instead of finishing a swipe.
            page1 = page1 || Mathf.Abs(realDeltaDrag.y) > Mathf.Abs(realDeltaDrag.x);

            // For pager gestures, and for undecided ones, which also ran the block above, the held
            // image is restored and any preview still held goes back to the pool. The pager then
            // cancels or ends its drag.
            if (routeToParent2 || deltaDrag.magnitude < margin)
            {
                if (itemPressed != null)
                {
                    itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
                    itemPressedImageGO.GetComponentInChildren<Cat>().SetupOrder(itemPressedImageGO.GetComponentInChildren<Cat>().currentPos);
                    itemPressedScrollerCell.itemCat.SetupCatPartsVisibility();

                    if (catPreview != null)
                    {
                        SailorPool.ReturnCat(catPreview);
                        ResetSlotsCatPreviewsIndicators();
                        catPreview = null;
                    }
                    else if (skinPreview != null)
                    {
                        SailorPool.ReturnSkin(skinPreview);
                        skinPreview = null;
                        ResetSlotsSkinsPreviewsIndicators();
                    }
                }

                if (page1)
                {
                    editPager.OnCancelDrag();
                }
                else
                {
                    editPager.OnEndDrag(eventData);
                }
            }

            routeToParent = false;
        }
    }

    private void MovePressedItem(PointerEventData aEventData)
    {
        if (itemPressed != null)
        {
            // Reads Input.mousePosition at depth 10 rather than the event position, then subtracts
            // the grab offset saved in OnBeginDrag.
            Vector3 mousePos2d = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10);
            Vector3 mousePos3d = Camera.main.ScreenToWorldPoint(mousePos2d);
            mousePos3d.x -= pointerOffsetX;
            mousePos3d.y -= pointerOffsetY;
            itemPressedImageGO.transform.position = mousePos3d;

            CheckIfMustShowPreviewOnSlot();
        }
    }

    private void Update()
    {
        // Rechecked every frame while an item is held, so previews follow it even on frames
        // without a drag event.
        if (itemPressed != null)
        {
            CheckIfMustShowPreviewOnSlot();
        }
    }

    private void CheckIfMustShowPreviewOnSlot()
    {
        // Only a slot closer than every earlier slot, and within 50 units, is looked at. Example:
        // with distances 3, 0.6 and 2, slot 0 may lose its preview, slot 1 shows it, and slot 2 is
        // skipped because 2 is not below 0.6.
        float currentMinDistance = 50;
        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            float distance = Vector3.Distance(itemPressedImageGO.transform.position, GameControl.instance.boat.slots[i].transform.position);
            if(distance < currentMinDistance)
            {
                currentMinDistance = distance;

                if(distance < minDistanceToShowPreviewOnSlot)
                {
                    
                    // A slot already showing a preview is left alone, which avoids re-applying it
                    // every frame. Otherwise the previously recorded slot is hidden first.
                    if(!GameControl.instance.boat.slots[i].isShowingCatPreview && !GameControl.instance.boat.slots[i].isShowingSkinPreview)
                    {
                        if(currentSlotShowingPreview != -1)
                        {
                            HideSlotPreview(currentSlotShowingPreview);
                        }
                        ShowSlotPreview(i);
                        currentSlotShowingPreview = i;
                    }
                }
                else
                {
                    if (GameControl.instance.boat.slots[i].isShowingCatPreview || GameControl.instance.boat.slots[i].isShowingSkinPreview)
                    {
                        HideSlotPreview(i);
                        currentSlotShowingPreview = -1;
                    }
                }
            }
        }
    }

    private void ShowSlotPreview(int slotIndex)
    {
        // Cat cells preview a cat. Everything else previews a skin, and only on a slot that
        // already holds a cat.
        if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat && !GameControl.instance.boat.slots[slotIndex].isShowingCatPreview)
        {
            ShowCatPreview(slotIndex);
        }else
        {
            if (GameControl.instance.boat.slots[slotIndex].cat != null)
            {
                ShowSkinPreview(slotIndex);
            }
        }
    }

    private void ShowCatPreview(int slotIndex)
    {
        GameControl.instance.SetCatPreview(catPreview, slotIndex);
        GameControl.instance.boat.slots[slotIndex].isShowingCatPreview = true;
    }

    private void ShowSkinPreview(int slotIndex)
    {
        GameControl.instance.SetSkinPreview(skinPreview, slotIndex);
        GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview = true;
    }

    private void HideSlotPreview(int slotIndex)
    {
        // Only skin previews are undone here, so for cat cells this call leaves the slot
        // unchanged.
        if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Skin && GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview)
        {
            HideSkinPreview(slotIndex);
        }
    }

    private void HideSkinPreview(int slotIndex)
    {
        if(skinPreview != null)
        {
            GameControl.instance.CancelSkinPreview(slotIndex);
            MoveGameObjectOutOfSight(skinPreview.gameObject);
            GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview = false;
        }
    }

    private void MoveGameObjectOutOfSight(GameObject objectToMove)
    {
        // Moves the pooled skin preview to (50, 50, 50) instead of returning it to the pool, so it
        // can be shown again during the same drag.
        objectToMove.transform.position = Vector3.one * 50;
    }

    private void SetItemAtSlot()
    {
        // -1 means no slot lies within minDistanceToShowPreviewOnSlot, so nothing is placed and
        // the preview is released further down.
        int slotIndex = CalculateNearestLocationIndex();

        if (slotIndex != -1)
        {
            if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat)
            {
                GameControl.instance.SetCat(catPreview, slotIndex);
                GameControl.instance.boat.slots[slotIndex].isShowingCatPreview = false;
                HideSlotPreview(slotIndex);
                currentSlotShowingPreview = -1;
                // Darkens the cell background when the placed cat's remaining count drops below 1,
                // and shows it white otherwise.
                if(catPreview.meta.left < 1)
                {
                    itemPressedScrollerCell.backgroundImage.color = new Color(0, 0, 0, 0.8f);
                }
                else
                {
                    itemPressedScrollerCell.backgroundImage.color = Color.white;
                }
                itemPressedScrollerCell.itemCat.transform.position = new Vector3(22, -66);
                // Clearing the reference hands the preview to the slot, so the release step below
                // does not return it to the pool.
                catPreview = null;
            }else
            {
                // A skin is applied only to an occupied slot. On an empty slot, skinPreview stays
                // set and is returned to the pool below.
                if (GameControl.instance.boat.slots[slotIndex].cat != null)
                {
                    if(GeneralStats.tutorialPhase.content == 9)
                    {
                        editPager.closeButton.SetActive(true);
                    }

                    Tutorial.instance.SkinEquiped();
                    if (GeneralStats.firstTimeSkinPlaced.content == false)
                    {
                        SkinEditorController.instance.forceBubble = true;
                    }
                    GeneralStats.firstTimeSkinPlaced.SetValue(true, false);

                    GameControl.instance.SetSkin(skinPreview, slotIndex);
                    GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview = false;
                    GameControl.instance.boat.slots[slotIndex].cat.CancelPreviousSkin();
                    HideSlotPreview(slotIndex);
                    currentSlotShowingPreview = -1;
                    if (GameControl.instance.boat.slots[slotIndex].cat.skin.meta.left < 1)
                    {
                        itemPressedScrollerCell.backgroundImage.color = new Color(0, 0, 0, 0.8f);
                    }
                    else
                    {
                        itemPressedScrollerCell.backgroundImage.color = Color.white;
                    }
                    skinPreview = null;
                }
            }
        }

        // Releases a preview that was not placed, and clears all slots' preview flags of that
        // kind.
        if(catPreview != null)
        {
            SailorPool.ReturnCat(catPreview);
            ResetSlotsCatPreviewsIndicators();
            catPreview = null;

        }
        else if(skinPreview != null)
        {
            SailorPool.ReturnSkin(skinPreview);
            skinPreview = null;
            ResetSlotsSkinsPreviewsIndicators();
        }

        // Puts the dragged image back in its cell and restores the search distance whatever the
        // outcome.
        itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
        minDistance = initialMinDistance;
        editPager.shouldLerp = false;
    }

    private void ResetSlotsPreviewsIndicators()
    {
        ResetSlotsCatPreviewsIndicators();
        ResetSlotsSkinsPreviewsIndicators();
    }

    private void ResetSlotsCatPreviewsIndicators()
    {
        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            GameControl.instance.boat.slots[i].isShowingCatPreview = false;
        }
    }
    private void ResetSlotsSkinsPreviewsIndicators()
    {
        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            GameControl.instance.boat.slots[i].isShowingSkinPreview = false;
        }
    }

    private int CalculateNearestLocationIndex()
    {
        int returnValue = 0;
        // Uses the minDistance field as the running minimum, starting from 50. Strict comparison
        // keeps the earlier slot on ties. Example: distances 0.7 and 0.4 give index 1. If no slot
        // is within 50, the minimum stays 50 and the result is -1.
        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            float distance = Vector3.Distance(itemPressedImageGO.transform.position, GameControl.instance.boat.slots[i].transform.position);
            if(distance < minDistance)
            {
                minDistance = distance;
                returnValue = i;
            }
        }

        if(minDistance > minDistanceToShowPreviewOnSlot)
        {
            returnValue = -1;
        }

        minDistance = initialMinDistance;
        return returnValue;
    }

    private int CalculateNearestCellIndex(PointerEventData eventData)
    {
        // Scans only active cells and compares positions with z flattened to 0. Example: a pointer
        // 0.5 from cell 2 and 1.2 from cell 0 picks cell 2. Anything beyond 0.85, including an
        // empty list, returns -1.
        int returnValue = 0;
        float currentMinDistance = 50;
        for (int i = 0; i < editPager.usedPageFillerEdit.itemTransformList.Count; i++)
        {
            if (editPager.usedPageFillerEdit.itemTransformList[i].gameObject.activeSelf)
            {
                Vector3 itemPosition = (Vector3)Camera.main.ScreenToWorldPoint(eventData.position);
                itemPosition.z = 0;
                Vector3 scrollerPosition = editPager.usedPageFillerEdit.itemTransformList[i].transform.position;
                scrollerPosition.z = 0;
                float distance = Vector3.Distance(itemPosition, scrollerPosition);
                if (distance < currentMinDistance)
                {
                    currentMinDistance = distance;
                    returnValue = i;
                }
            }
        }

        if (currentMinDistance > minDistanceToSelectCell)
        {
            returnValue = -1;
        }

        return returnValue;
    }
}
