/*
 * Lets the player drag a skin off a cat seated in a boat slot and drop it on another slot, back on
 * its own slot, or on a trash icon. A press near an occupied slot takes the skin off that cat and
 * spawns a pooled mannequin copy that follows the pointer. Each drag step moves the copy, animates
 * the trash icon by distance and previews a swap with the nearest slot, and Update repeats that
 * preview from the last pointer data. Release, through OnEndDrag or OnPointerUp, commits or
 * reverts the move in SetItemAtSlot and returns the copy to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine.EventSystems;

public class SkinScroller : ScrollRect, IPointerUpHandler, IPointerDownHandler
{
    /// <summary>
    /// Skin taken from the pressed cat; it becomes null when the press missed a skinned cat or when
    /// the skin was dropped on the trash.
    /// </summary>
    Skin skinPressed;
    /// <summary>
    /// Pooled mannequin that follows the pointer; it is non-null only between a successful press
    /// and release, and nulling it after SetItemAtSlot keeps a release from being processed twice.
    /// </summary>
    Cat itemPressedCopy;

    bool itemPressedMoving = false;

    /// <summary>
    /// Slot index found at press time, or -1 when the press was not within reach of any slot.
    /// </summary>
    int locationIndex = -1;
    /// <summary>
    /// Slot the carried skin came from; every preview swap and the final commit pair the target
    /// slot with this index.
    /// </summary>
    int catPressedInitialLocation = -1;

    Vector3 itemPressedInitialPosition = new Vector3(0, 0, 0);

    public bool insidePreview = false;

    float pointerOffsetX, pointerOffsetY;

    float minDistanceToSelectCat = 1.0f;
    /// <summary>
    /// Trash reach is larger than slot reach, so a drop within 1.4 units of the trash deletes the
    /// skin even when a slot lies within 1.0.
    /// </summary>
    float minDistanceToDeleteCat = 1.4f;

    int currentSlotShowingPreview = -1;

    /// <summary>
    /// Slot whose preview was last applied; preview work runs only when the nearest slot differs
    /// from this value.
    /// </summary>
    int lastLocation = -1;

    /// <summary>
    /// Set once the pointer leaves every slot during a drag; it decides whether returning to the
    /// original slot must put the skin back and whether release settles cat transforms.
    /// </summary>
    bool wentOutOfPreviewAtLeastOnce = false;

    [SerializeField]
    public Trash trash;

    /// <summary>
    /// Last drag event, kept so Update can repeat the preview check between drag events.
    /// </summary>
    PointerEventData lastData = null;

    /// <summary>
    /// Runs on press; because the base handler is not called, the ScrollRect does not prepare its
    /// own drag scrolling.
    /// </summary>
    public override void OnInitializePotentialDrag(PointerEventData eventData)
    {
        itemPressedCopy = null;

        // Only pointer ids below 1 are handled, so touches with id 1 or higher are ignored by
        // every handler here.
        if (eventData.pointerId < 1)
        {
            // While tutorialPhase.content equals 9, no skin can be picked up.
            if (GeneralStats.tutorialPhase.content != 9)
            {
                locationIndex = CalculateNearestBoatSlot(eventData.position);

                // A pickup needs a slot within reach whose cat wears a skin; otherwise the else
                // branch clears the pickup state.
                if (locationIndex != -1 && GameControl.instance.boat.slots[locationIndex].cat != null && GameControl.instance.boat.slots[locationIndex].cat.skin != null)
                {
                    // While carrying, the skin editor is hidden, the back action is blocked and
                    // the trash icon is moved by MoveOutUI; OnEndDrag reverses all three.
                    SkinEditorController.instance.hide = true;
                    BackStackAndroid.shouldGoBack = false;
                    trash.MoveOutUI();
                    skinPressed = GameControl.instance.boat.slots[locationIndex].cat.skin;

                    // The copy is placed 10 units in front of the camera at the mouse position.
                    Vector3 pos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10f);
                    Vector3 itemPressedPosition = Camera.main.ScreenToWorldPoint(pos);

                    Vector3 v = Camera.main.ScreenToWorldPoint(eventData.position);

                    if (GameControl.instance.boat.slots[locationIndex].cat.skin != null)
                    {
                        itemPressedCopy = SailorPool.GetManiqui();
                        itemPressedCopy.SetupSkin(SailorPool.GetSkin(GameControl.instance.boat.slots[locationIndex].cat.skin.meta));
                    }

                    itemPressedCopy.transform.position = itemPressedPosition;

                    // The skin is folded and detached so the cat looks bare while its skin is
                    // carried.
                    if (skinPressed != null)
                    {
                        skinPressed.Fold();
                        GameControl.instance.boat.slots[locationIndex].SetupSkin(null);
                        GameControl.instance.boat.slots[locationIndex].cat.SetupCatPartsVisibility();
                    }

                    // Sort order 600 on the GUI layer draws the copy above the rest of the scene.
                    itemPressedCopy.SetupOrder(600);
                    itemPressedCopy.SetupLayer("GUI");

                    // A slot with negative x scale is mirrored, so the copy is mirrored to match
                    // at 0.6 scale.
                    if (GameControl.instance.boat.slots[locationIndex].transform.localScale.x < 0)
                    {
                        itemPressedCopy.transform.localScale = new Vector3(-0.6f, 0.6f, 0.6f);
                    }
                    else
                    {
                        itemPressedCopy.transform.localScale = Vector3.one * 0.6f;
                    }

                    itemPressedInitialPosition = v;

                    catPressedInitialLocation = locationIndex;

                    itemPressedCopy.enabled = false;
                }
                else
                {
                    // Clearing these makes the later drag handlers and SetItemAtSlot treat this
                    // press as carrying nothing.
                    skinPressed = null;

                    catPressedInitialLocation = -1;
                }
            }
        }
    }

    /// <summary>
    /// Reapplies the copy's mirrored or plain 0.6 scale when the drag starts, for the same slot
    /// test as at press.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            if (locationIndex > -1 && GameControl.instance.boat.slots[locationIndex].cat != null && GameControl.instance.boat.slots[locationIndex].cat.skin != null)
            {
                if (GameControl.instance.boat.slots[locationIndex].transform.localScale.x < 0)
                {
                    itemPressedCopy.transform.localScale = new Vector3(-0.6f, 0.6f, 0.6f);
                }
                else
                {
                    itemPressedCopy.transform.localScale = Vector3.one * 0.6f;
                }
            }
        }
    }

    /// <summary>
    /// Moves the copy each drag step; base ScrollRect dragging is not called, so the list itself
    /// does not scroll.
    /// </summary>
    public override void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            if (locationIndex > -1 && GameControl.instance.boat.slots[locationIndex].cat != null)
            {
                MovePressedItem(eventData);
            }
        }
    }

    /// <summary>
    /// Ends a drag: restores the editor, back action and trash, then commits the drop only if a
    /// copy is still held.
    /// </summary>
    public override void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            SkinEditorController.instance.hide = false;

            BackStackAndroid.shouldGoBack = true;

            trash.MoveInUI();

            if (itemPressedCopy != null)
            {
                SetItemAtSlot(eventData);
                SailorPool.ReturnCat(itemPressedCopy);
                itemPressedCopy = null;
            }

            wentOutOfPreviewAtLeastOnce = false;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Also handles release without a drag; if OnEndDrag already ran, itemPressedCopy is null and
    /// only the settle step can run.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            BackStackAndroid.shouldGoBack = true;

            SkinEditorController.instance.hide = false;

            if (itemPressedCopy != null)
            {
                SetItemAtSlot(eventData);
                SailorPool.ReturnCat(itemPressedCopy);
                itemPressedCopy = null;
            }

            // When the pointer never left the slots, every seated cat is settled back into its
            // slot transform.
            if (!wentOutOfPreviewAtLeastOnce)
            {
                for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
                {
                    if (GameControl.instance.boat.slots[i].cat != null)
                    {
                        GameControl.instance.boat.slots[i].SettleCatTransform(GameControl.instance.boat.slots[i].cat);
                    }
                }
            }
        }
    }

    void MoveGameObjectOutOfSight(GameObject gameObject)
    {
        gameObject.transform.localPosition = new Vector2(22f, -66f);
    }

    /// <summary>
    /// Follows the mouse with the copy, then updates the trash highlight and the slot preview.
    /// </summary>
    void MovePressedItem(PointerEventData eventData)
    {
        if (itemPressedCopy != null)
        {
            Vector3 pos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10f);
            Vector3 itemPressedPosition = Camera.main.ScreenToWorldPoint(pos);

            itemPressedCopy.transform.position = itemPressedPosition;

            float distance = Vector3.Distance(itemPressedPosition, trash.gameObject.transform.position);

            // Stops every running DOTween tween, not only the trash ones, so each step restarts
            // the trash tween from the current value.
            DOTween.KillAll();

            // Within 9.0225 units the trash grows to 1.4 and turns fully opaque; farther away it
            // returns to scale 1 and 0.7 alpha.
            if (distance < 9.0225f)
            {
                trash.gameObject.transform.DOScale(1.4f, 0.4f);
                trash.gameObject.GetComponent<Image>().DOColor(Color.white, 0.4f);
            }
            else
            {
                // The shrink tween starts only when the trash is not already at scale 1.
                if (trash.gameObject.transform.localScale.x != 1.0f)
                {
                    trash.gameObject.transform.DOScale(1f, 0.4f);
                    trash.gameObject.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0.7f), 0.4f);
                }
            }

            CheckIfMustShowPreviewOnSlot(eventData);
        }
    }

    /// <summary>
    /// Keeps previews current when the pointer rests and no drag event arrives.
    /// </summary>
    void Update()
    {
        if (itemPressedCopy != null && lastData != null)
        {
            CheckIfMustShowPreviewOnSlot();
        }
    }

    /// <summary>
    /// Applies a live preview for the slot nearest the pointer; eventData is null when called from
    /// Update, which then uses lastData.
    /// </summary>
    void CheckIfMustShowPreviewOnSlot(PointerEventData eventData = null)
    {
        float distanceLimit = 10.05f;

        int closestSlot = CalculateNearestBoatSlot(eventData != null ? eventData.position : lastData.position);

        if (eventData != null)
        {
            lastData = eventData;
        }

        if (closestSlot != -1)
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(eventData != null ? eventData.position : lastData.position);

            float distance = Vector3.Distance(pos, GameControl.instance.boat.slots[closestSlot].rend.transform.position);

            // This distance includes depth, unlike CalculateNearestBoatSlot, which flattens to
            // each slot's plane.
            if (distance < distanceLimit)
            {
                if (lastLocation != closestSlot)
                {
                    // Back over the original slot without having left: other cats drop their
                    // previews and the original cat stays bare.
                    if (closestSlot == catPressedInitialLocation && !wentOutOfPreviewAtLeastOnce)
                    {
                        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
                        {
                            if (i != catPressedInitialLocation)
                            {
                                if (GameControl.instance.boat.slots[i].cat != null)
                                {
                                    GameControl.instance.boat.slots[i].cat.CancelSkinPreview();
                                }
                            }
                        }
                    }
                    else if (closestSlot == catPressedInitialLocation && wentOutOfPreviewAtLeastOnce)
                    {
                        // Back over the original slot after leaving: the original cat is cleared,
                        // other previews are cancelled and the carried skin goes back on its own
                        // slot.
                        if (skinPressed != null)
                        {
                            skinPressed.Fold();

                            GameControl.instance.boat.slots[locationIndex].cat.SetupSkin(null);
                            GameControl.instance.boat.slots[locationIndex].cat.SetupCatPartsVisibility();
                        }

                        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
                        {
                            if (i != catPressedInitialLocation)
                            {
                                if (GameControl.instance.boat.slots[i].cat != null)
                                {
                                    GameControl.instance.boat.slots[i].cat.CancelSkinPreview();
                                }
                            }
                        }

                        if (skinPressed != null)
                        {
                            GameControl.instance.boat.slots[catPressedInitialLocation].SetupSkin(skinPressed);
                        }
                    }
                    else if (closestSlot != catPressedInitialLocation && GameControl.instance.boat.slots[closestSlot].cat != null)
                    {
                        // Over another seated cat: its skin moves to the original slot and the
                        // carried skin goes onto it, a swap that SetItemAtSlot commits on release.
                        Skin s = GameControl.instance.boat.slots[closestSlot].cat.UnbindSkin();

                        GameControl.instance.boat.slots[catPressedInitialLocation].SetupSkin(s);
                        GameControl.instance.boat.slots[closestSlot].SetupSkin(skinPressed);


                        GameControl.instance.boat.slots[catPressedInitialLocation].cat.SetupCatPartsVisibility();
                        GameControl.instance.boat.slots[closestSlot].cat.SetupCatPartsVisibility();
                    }

                    lastLocation = closestSlot;
                }
            }
            else
            {
                // Near a slot but beyond 10.05 units: the pointer counts as having left, the
                // original cat is cleared and all other previews are cancelled.
                lastLocation = -1;

                wentOutOfPreviewAtLeastOnce = true;

                if (skinPressed != null)
                {
                    skinPressed.Fold();

                    GameControl.instance.boat.slots[locationIndex].cat.SetupSkin(null);
                    GameControl.instance.boat.slots[locationIndex].cat.SetupCatPartsVisibility();
                }

                for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
                {
                    if (i != catPressedInitialLocation)
                    {
                        if (GameControl.instance.boat.slots[i].cat != null)
                        {
                            GameControl.instance.boat.slots[i].cat.CancelSkinPreview();
                        }
                    }
                }
            }
        }
        else
        {
            // No slot within reach: same clearing as when too far from the nearest slot.
            lastLocation = -1;

            wentOutOfPreviewAtLeastOnce = true;

            if (skinPressed != null)
            {
                skinPressed.Fold();

                GameControl.instance.boat.slots[locationIndex].cat.SetupSkin(null);
                GameControl.instance.boat.slots[locationIndex].cat.SetupCatPartsVisibility();
            }

            for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
            {
                if (i != catPressedInitialLocation)
                {
                    if (GameControl.instance.boat.slots[i].cat != null)
                    {
                        GameControl.instance.boat.slots[i].CancelSkinPreview();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Commits or reverts the drop at the release position, then restores the original cat and
    /// clears preview flags.
    /// </summary>
    void SetItemAtSlot(PointerEventData eventData)
    {
        // This local hides the field, and the lookup may delete the skin through the trash,
        // leaving skinPressed null.
        int locationIndex = CalculateNearestLocationIndex(eventData.position);

        if (locationIndex != -1 && skinPressed != null)
        {
            // A drop on another slot saves both sailors, keeping the swapped skins the preview
            // already applied.
            if (locationIndex != catPressedInitialLocation)
            {
                GameControl.instance.boat.slots[locationIndex].SaveSailor();
                GameControl.instance.boat.slots[catPressedInitialLocation].SaveSailor();
                GameControl.instance.boat.slots[locationIndex].isShowingCatPreview = false;
            }
            else
            {
                // A drop on the original slot puts the carried skin back there.
                GameControl.instance.boat.slots[catPressedInitialLocation].SetupSkin(skinPressed);
                itemPressedInitialPosition = new Vector3(0, 0, 0);
            }
        }
        else
        {
            // A drop outside every slot, or after a trash delete, gives the skin back to its
            // original slot when it still exists.
            if (skinPressed != null)
            {
                GameControl.instance.boat.slots[catPressedInitialLocation].SetupSkin(skinPressed);
            }
            itemPressedInitialPosition = new Vector3(0, 0, 0);
        }

        // Only a press that picked up a skin has an original slot to restore.
        if (catPressedInitialLocation > -1)
        {
            GameControl.instance.boat.slots[catPressedInitialLocation].RestoreCat();
        }

        ResetSlotsCatPreviewsIndicators();

        insidePreview = false;
    }

    /// <summary>
    /// Clears isShowingCatPreview on every slot after a drop.
    /// </summary>
    void ResetSlotsCatPreviewsIndicators()
    {
        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            GameControl.instance.boat.slots[i].isShowingCatPreview = false;
        }
    }

    bool CheckIfShowingPreview()
    {
        bool result = false;

        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            if (!result)
            {
                result = GameControl.instance.boat.slots[i].isShowingCatPreview;
            }
        }

        return result;
    }

    /// <summary>
    /// Finds the drop slot and, as a side effect, deletes the carried skin when the drop is near
    /// the trash.
    /// </summary>
    int CalculateNearestLocationIndex(Vector2 eventDataPosition)
    {
        float closestDistance = 100;

        Vector3 pos = Camera.main.ScreenToWorldPoint(eventDataPosition);

        // Each comparison uses the target's own depth, so only screen-plane distance counts.
        pos.z = trash.gameObject.transform.position.z;

        float distanceToDelete = Vector3.Distance(pos, trash.gameObject.transform.position);

        int closestLocation = 0;

        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            pos.z = GameControl.instance.boat.slots[i].rend.transform.position.z;

            float distance = Vector3.Distance(pos, GameControl.instance.boat.slots[i].rend.transform.position);

            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestLocation = i;
            }
        }

        // Example: trash at 1.2 units and nearest slot at 3.0 deletes the skin and still returns
        // that slot index, which SetItemAtSlot then handles with a null skinPressed; with the
        // trash at 2.0 and the slot at 3.0, -1 is returned.
        if (distanceToDelete < minDistanceToDeleteCat)
        {
            trash.DeleteSkinFromSlot(catPressedInitialLocation);

            if (skinPressed != null)
            {
                SailorPool.ReturnSkin(skinPressed);
                skinPressed = null;
            }

            GameControl.instance.boat.slots[catPressedInitialLocation].cat.SetupCatPartsVisibility();
        }
        else if (closestDistance > minDistanceToSelectCat)
        {
            closestLocation = -1;
        }

        return closestLocation;
    }

    /// <summary>
    /// Same nearest-slot search as CalculateNearestLocationIndex but with no trash side effect; it
    /// returns -1 when no slot is within 1.0 unit.
    /// </summary>
    int CalculateNearestBoatSlot(Vector2 eventDataPosition)
    {
        float closestDistance = 100;

        Vector3 pos = Camera.main.ScreenToWorldPoint(eventDataPosition);

        pos.z = trash.gameObject.transform.position.z;

        float distanceToDelete = Vector3.Distance(pos, trash.gameObject.transform.position);

        int closestLocation = 0;

        for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
        {
            pos.z = GameControl.instance.boat.slots[i].rend.transform.position.z;

            float distance = Vector3.Distance(pos, GameControl.instance.boat.slots[i].rend.transform.position);

            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestLocation = i;
            }
        }

        // Example: nearest slot at 0.8 returns its index; at 1.3 returns -1; with every slot 100
        // or more units away the loop keeps 0, which this test turns into -1.
        if (closestDistance > minDistanceToSelectCat)
        {
            closestLocation = -1;
        }

        return closestLocation;
    }
}
