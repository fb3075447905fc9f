/*
 * Lets the player press a cat sitting in a boat slot, drag a pooled copy of it across the screen,
 * and drop it on another slot to swap the two cats or near the trash to delete it. A press near a
 * slot that holds a cat spawns the copy and parks the original out of view. OnDrag and Update then
 * move the copy and call CheckIfMustShowPreviewOnSlot, which asks GameControl for swap previews or
 * settles cats back into their slots. On release, OnPointerUp or OnEndDrag calls SetItemAtSlot and
 * returns the copy to SailorPool. Drag state passes between these callbacks through catPressed,
 * catPressedInitialLocation, itemPressedCopy and wentOutOfPreviewAtLeastOnce.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using DG.Tweening;


using UnityEngine.UI;

/// <summary>
/// The drag overrides never call the ScrollRect base methods, so a drag on this rect moves a cat
/// copy instead of scrolling content; OnPointerUp comes from the added IPointerUpHandler.
/// </summary>
public class CatScroller : ScrollRect, IPointerUpHandler {

    /// <summary>
    /// Original cat object from the pressed slot, kept parked out of view during the drag and put
    /// back or swapped on drop.
    /// </summary>
    private GameObject catPressed;
    /// <summary>
    /// Slot found at press time, or -1 when the press was not close enough to any slot; OnBeginDrag
    /// and OnDrag act only when it is above -1 and that slot still holds a cat.
    /// </summary>
    private int locationIndex = -1;
    /// <summary>
    /// Slot the dragged cat came from; previews compare the hovered slot against it and the drop
    /// swaps with it.
    /// </summary>
    private int catPressedInitialLocation = -1;
    /// <summary>
    /// Pooled copy that follows the pointer; non-null means a drag is live, and both release
    /// handlers null it after returning it to SailorPool so the drop runs once.
    /// </summary>
    private Cat itemPressedCopy;
    private bool itemPressedMoving;
    /// <summary>
    /// World point of the press, written into the original cat's localPosition when it is dropped
    /// back on its own slot or on no slot.
    /// </summary>
    private Vector3 itemPressedInitialPosition = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Largest xy distance in world units between pointer and a slot renderer for that slot to
    /// count as hit.
    /// </summary>
    private float minDistanceToSelectCat = 1f;
    public bool insidePreview = false;

    /// <summary>
    /// Releasing within this many world units of the trash sends the origin slot to
    /// Trash.DeleteCatFromSlot.
    /// </summary>
    private float minDistanceToDeleteCat = 1.4f;
    private int currentSlotShowingPreview = -1;
    private float pointerOffsetX;
    private float pointerOffsetY;

    /// <summary>
    /// Set once the pointer leaves every slot during a drag; after that, hovering the origin slot
    /// settles all cats instead of keeping the original hidden.
    /// </summary>
    private bool wentOutOfPreviewAtLeastOnce = false;

    [SerializeField]
    public Trash trash;

    /// <summary>
    /// Latest drag data, reused by Update so previews keep refreshing while the pointer stands
    /// still.
    /// </summary>
    private PointerEventData lastData;

    public override void OnInitializePotentialDrag(PointerEventData eventData) {

        // Cleared first so a press that misses every slot leaves no copy for the release handlers
        // to drop.
        itemPressedCopy = null;

        // Unity gives mouse buttons negative pointer ids and touches ids from 0, so only the mouse
        // and the first touch pass; presses during the Start tutorial phase are ignored.
        if(eventData.pointerId < 1 && GeneralStats.tutorialPhase.content != (int)Tutorial.TutorialPhases.Start) {
            locationIndex = CalculateNearestBoatSlot(eventData.position);//This method just give us the index of the nearest slot, but then we can only use if the distance is not too far away.

            if(locationIndex != -1 && GameControl.instance.boat.slots[locationIndex].cat != null) {
                if(CatEditorController.instance != null)
                    CatEditorController.instance.hide = true;
                else if(EditorController.instance != null)
                    EditorController.instance.hide = true;

                // OnEndDrag undoes both the blocked back action and the trash move; OnPointerUp
                // restores only the back action.
                BackStackAndroid.shouldGoBack = false;
                trash.MoveOutUI();
                catPressed = GameControl.instance.boat.slots[locationIndex].cat.gameObject;

                Cat cat = GameControl.instance.boat.slots[locationIndex].cat;
                // Order 500 here with 600 on the copy below keeps the copy drawn above the
                // original.
                cat.SetupOrder(500);

                //We setup the catPressedCopy only so the images appears behind the cat being pressed, because we can't edit the sorting layer of the main one without messing the others
                var mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10);//The camera is 10 points away on the z axis
                Vector3 objPosWorld = Camera.main.ScreenToWorldPoint(mousePos);

                // eventData.position is a Vector2, so this conversion uses a depth of zero, unlike
                // objPosWorld which uses 10.
                Vector3 pressedPositionWorld = Camera.main.ScreenToWorldPoint(eventData.position);

                // Same meta and, when present, the same skin make the copy look like the pressed
                // cat.
                itemPressedCopy = SailorPool.GetCat(GameControl.instance.boat.slots[locationIndex].cat.meta);

                if(GameControl.instance.boat.slots[locationIndex].cat.skin != null) {
                    itemPressedCopy.SetupSkin(SailorPool.GetSkin(GameControl.instance.boat.slots[locationIndex].cat.skin.meta));
                }

                itemPressedCopy.transform.position = objPosWorld;
                if(catPressed != null)
                    MoveGameObjectOutOfSight(catPressed);

                itemPressedCopy.SetupOrder(600);

                //We use one slot as reference on the flip of the x axis, because the direction of the boat determines this value
                if(GameControl.instance.boat.slots[locationIndex].transform.localScale.x < 0f) {
                    // Example: a slot with localScale.x of -1 gives the copy (-0.6, 0.6, 0.6),
                    // mirrored at 60% size.
                    itemPressedCopy.transform.localScale = new Vector3(-0.6f, 0.6f, 0.6f);
                } else {
                    itemPressedCopy.transform.localScale = Vector3.one * 0.6f;
                }
                itemPressedInitialPosition = pressedPositionWorld;
                catPressedInitialLocation = locationIndex;
                // Disables the copy's Cat component so its own per-frame callbacks do not run
                // while it serves as the drag visual.
                itemPressedCopy.enabled = false;
            } else {
                // No cat under the press, so the drag callbacks skip their cat logic.
                catPressed = null;
                catPressedInitialLocation = -1;
            }
        }
    }

    public override void OnBeginDrag(PointerEventData eventData) {
        // Reapplies the same mirrored 0.6 scale set at press time.
        if(eventData.pointerId < 1) {
            if(locationIndex > -1 && GameControl.instance.boat.slots[locationIndex].cat != null) {

                //We use one slot as reference on the flip of the x axis, because the direction of the boat determines this value
                if(GameControl.instance.boat.slots[locationIndex].transform.localScale.x < 0f) {
                    itemPressedCopy.transform.localScale = new Vector3(-0.6f, 0.6f, 0.6f);
                } else {
                    itemPressedCopy.transform.localScale = Vector3.one * 0.6f;
                }
            }
        }
    }

    public override void OnDrag(PointerEventData eventData) {
        if(eventData.pointerId < 1) {
            if(locationIndex > -1 && GameControl.instance.boat.slots[locationIndex].cat != null) {
                MovePressedItem(eventData);
            }
        }
    }

    public override void OnEndDrag(PointerEventData eventData) {
        if(eventData.pointerId < 1) {
            if(CatEditorController.instance != null)
                CatEditorController.instance.hide = false;
            else if(EditorController.instance != null)
                EditorController.instance.hide = false;

            BackStackAndroid.shouldGoBack = true;
            trash.MoveInUI();

            // Whichever release handler runs first with a live copy performs the drop and nulls
            // the copy, so the other skips this block.
            if(itemPressedCopy != null) {
                SetItemAtSlot(eventData);
                SailorPool.ReturnCat(itemPressedCopy);
                itemPressedCopy = null;
            }

            // OnPointerUp reads this flag without clearing it, so it is cleared here at the end of
            // the drag.
            wentOutOfPreviewAtLeastOnce = false;
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if(eventData.pointerId < 1) {
            BackStackAndroid.shouldGoBack = true;

            if(CatEditorController.instance != null)
                CatEditorController.instance.hide = false;
            else if(EditorController.instance != null)
                EditorController.instance.hide = false;

            if(itemPressedCopy != null) {
                SetItemAtSlot(eventData);
                SailorPool.ReturnCat(itemPressedCopy);
                itemPressedCopy = null;
            }

            // If the pointer never left the slots, every cat, including the one in the origin
            // slot, is settled back into its slot.
            if(!wentOutOfPreviewAtLeastOnce) {
                for(int i = 0; i < GameControl.instance.boat.slots.Length; i++) {
                    if(GameControl.instance.boat.slots[i].cat != null) {
                        GameControl.instance.boat.slots[i].SettleCatTransform(GameControl.instance.boat.slots[i].cat);
                    }
                }
            }
        }
    }

    private void MoveGameObjectOutOfSight(GameObject gameObject) {
        // Fixed local position used to hide the object; the Vector2 converts to a Vector3 with z
        // of 0.
        gameObject.transform.localPosition = new Vector2(22f, -66f);
    }

    private void Update() {
        // Keeps previews current between drag events; lastData is set only after the first drag
        // event arrives.
        if(itemPressedCopy != null && lastData != null)
            CheckIfMustShowPreviewOnSlot();
    }

    private void MovePressedItem(PointerEventData eventData) {
        if(itemPressedCopy != null) {

            var mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10);//The camera is 10 points away on the z axis
            Vector3 objPosWorld = Camera.main.ScreenToWorldPoint(mousePos);

            itemPressedCopy.transform.position = objPosWorld;

            float distance = Vector3.Distance(objPosWorld, trash.gameObject.transform.position);

            // KillAll stops every running DOTween tween, not only the trash ones, so the 0.4
            // second tweens below restart from current values on each drag event.
            DOTween.KillAll();

            //If we are close to the trash, we grow it and make it fully visible
            if(distance < 3.005f * 3.005f) {
                trash.gameObject.transform.DOScale(1.4f, 0.4f);
                trash.gameObject.GetComponent<Image>().DOColor(Color.white, 0.4f);
            } else if(trash.gameObject.transform.localScale.x != 1f) {
                trash.gameObject.transform.DOScale(1f, 0.4f);
                trash.gameObject.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0.7f), 0.4f);
            }

            CheckIfMustShowPreviewOnSlot(eventData);
        }
    }
    /// <summary>
    /// Gets drag data from MovePressedItem or null from Update, in which case lastData supplies the
    /// position; decides whether to keep the original hidden, settle cats, request a swap preview,
    /// or mark that the pointer left.
    /// </summary>
    private void CheckIfMustShowPreviewOnSlot(PointerEventData eventData = null) {
        // A nearest slot whose transform lies closer than this many world units counts as hovered.
        float distanceBetweenSlots = 10.05f;

        int indexOfNearestSlot = CalculateNearestBoatSlot(eventData != null ? eventData.position : lastData.position);
        // Only non-null data overwrites lastData, so Update keeps reusing the last real drag
        // position.
        if(eventData != null)
            lastData = eventData;

        if(indexOfNearestSlot != -1) {
            Vector3 objPosWorld = Camera.main.ScreenToWorldPoint(eventData != null ? eventData.position : lastData.position);
            float distance = Vector3.Distance(objPosWorld, GameControl.instance.boat.slots[indexOfNearestSlot].transform.position);

            if(distance < distanceBetweenSlots) {
                // Hovering the origin slot before ever leaving keeps the original hidden and
                // settles all other cats.
                if(indexOfNearestSlot == catPressedInitialLocation && !wentOutOfPreviewAtLeastOnce) {
                    if(catPressed != null)
                        MoveGameObjectOutOfSight(catPressed);

                    for(int i = 0; i < GameControl.instance.boat.slots.Length; i++) {
                        if(i != catPressedInitialLocation && GameControl.instance.boat.slots[i].cat != null) {
                            GameControl.instance.boat.slots[i].SettleCatTransform(GameControl.instance.boat.slots[i].cat);
                        }
                    }
                } else if(indexOfNearestSlot == catPressedInitialLocation && wentOutOfPreviewAtLeastOnce) {
                    // Returning to the origin slot after leaving settles every cat, the origin
                    // slot's included.
                    for(int i = 0; i < GameControl.instance.boat.slots.Length; i++) {
                        if(GameControl.instance.boat.slots[i].cat != null) {
                            GameControl.instance.boat.slots[i].SettleCatTransform(GameControl.instance.boat.slots[i].cat);
                        }
                    }
                } else if(indexOfNearestSlot != catPressedInitialLocation) {
                    // Hovering another slot asks GameControl to preview swapping it with the
                    // origin slot.
                    GameControl.instance.SwapCatsPreview(indexOfNearestSlot, catPressedInitialLocation);
                    if(itemPressedCopy.skin != null) {
                    }
                }
            } else {
                // Too far from the nearest slot counts as leaving: the original stays hidden and
                // the other cats settle.
                wentOutOfPreviewAtLeastOnce = true;
                if(catPressed != null)
                    MoveGameObjectOutOfSight(catPressed);

                for(int i = 0; i < GameControl.instance.boat.slots.Length; i++) {
                    if(i != catPressedInitialLocation && GameControl.instance.boat.slots[i].cat != null) {
                        GameControl.instance.boat.slots[i].SettleCatTransform(GameControl.instance.boat.slots[i].cat);
                    }
                }
            }
        } else {
            // No slot in range is handled the same as being too far from one.
            wentOutOfPreviewAtLeastOnce = true;
            if(catPressed != null)
                MoveGameObjectOutOfSight(catPressed);

            for(int i = 0; i < GameControl.instance.boat.slots.Length; i++) {
                if(i != catPressedInitialLocation && GameControl.instance.boat.slots[i].cat != null) {
                    GameControl.instance.boat.slots[i].SettleCatTransform(GameControl.instance.boat.slots[i].cat);
                }
            }
        }
    }

    /// <summary>
    /// Resolves the drop: swap with another slot, put the cat back on its own slot, or put it back
    /// after a miss; then restores the origin slot and clears all preview flags.
    /// </summary>
    private void SetItemAtSlot(PointerEventData eventData) {
        // This lookup also hands the cat to the trash when released within minDistanceToDeleteCat
        // of it.
        int indexOfNearestSlot = CalculateNearestLocationIndex(eventData.position);
        if(indexOfNearestSlot != -1 && catPressed != null && catPressed.gameObject != null) {
            if(indexOfNearestSlot != catPressedInitialLocation) {
                // Swaps only if the origin slot still holds a cat at this point.
                if(GameControl.instance.boat.slots[catPressedInitialLocation].cat != null)
                    GameControl.instance.SwapCats(indexOfNearestSlot, catPressedInitialLocation);

                GameControl.instance.boat.slots[indexOfNearestSlot].isShowingCatPreview = false;
            } else {
                catPressed.transform.localPosition = itemPressedInitialPosition;
                itemPressedInitialPosition = new Vector3(0f, 0f, 0f);
            }
        } else {
            if(catPressed != null)
                catPressed.transform.localPosition = itemPressedInitialPosition;
            itemPressedInitialPosition = new Vector3(0f, 0f, 0f);
        }

        // Runs for every branch above, after any swap.
        if(catPressedInitialLocation > -1)
            GameControl.instance.boat.slots[catPressedInitialLocation].RestoreCat();

        ResetSlotsCatPreviewsIndicators();
        insidePreview = false;
    }

    private void ResetSlotsCatPreviewsIndicators() {
        for(int i = 0; i < GameControl.instance.boat.slots.Length; i++) {
            GameControl.instance.boat.slots[i].isShowingCatPreview = false;
        }
    }

    /// <summary>
    /// Returns true if any slot's isShowingCatPreview is set; once true, later slots are not read.
    /// </summary>
    private bool CheckIfShowingPreview() {
        bool showing = false;
        for(int i = 0; i < GameControl.instance.boat.slots.Length; i++) {
            if(!showing) {
                showing = GameControl.instance.boat.slots[i].isShowingCatPreview;
            }
        }
        return showing;
    }

    /// <summary>
    /// Example: pointer 0.5 units from slot 2 and far from the trash returns 2; 1.5 units from
    /// every slot returns -1; within 1.4 of the trash, it calls DeleteCatFromSlot and returns the
    /// nearest index even when beyond minDistanceToSelectCat, or 0 if all slots are beyond 100.
    /// </summary>
    private int CalculateNearestLocationIndex(Vector2 eventDataPosition) {
        // Slots farther than 100 units are never chosen.
        float minDist = 100f;

        Vector3 objPosWorld = Camera.main.ScreenToWorldPoint(eventDataPosition);
        // Matching the trash z makes the trash distance an xy distance.
        objPosWorld.z = trash.gameObject.transform.position.z;

        float distanceTrash = Vector3.Distance(objPosWorld, trash.gameObject.transform.position);

        //We have to use specific z value for each slot instead of just the location of the slot, 
        //because each slot has his own z value and the mouse pos and the slot doesnt have the same z value
        int nearest = 0;
        for(int i = 0; i < GameControl.instance.boat.slots.Length; i++) {
            // Example: pointer at (3, 4) and a slot renderer at (0, 0) give distance 5 whatever
            // their original z values.
            objPosWorld.z = GameControl.instance.boat.slots[i].rend.transform.position.z;
            float distance = Vector3.Distance(objPosWorld, GameControl.instance.boat.slots[i].rend.transform.position);
            if(distance < minDist) {
                minDist = distance;
                nearest = i;
            }
        }
        
        // The trash check takes priority, so the index is not reset to -1 here.
        if(distanceTrash < minDistanceToDeleteCat) {
            //First step on deleting a cat from the boat
            trash.DeleteCatFromSlot(catPressedInitialLocation);
        } else if(minDist > minDistanceToSelectCat) {
            nearest = -1;
        }

        return nearest;
    }

    /// <summary>
    /// With no slots, minDist stays 100 and the default 0 is replaced by -1 below.
    /// </summary>
    private int CalculateNearestBoatSlot(Vector2 eventDataPosition) {
        float minDist = 100f;

        Vector3 objPosWorld = Camera.main.ScreenToWorldPoint(eventDataPosition);
        objPosWorld.z = trash.gameObject.transform.position.z;

        float distanceTrash = Vector3.Distance(objPosWorld, trash.gameObject.transform.position);

        //We have to use specific z value for each slot instead of just the location of the slot, 
        //because each slot has his own z value and the mouse pos and the slot doesnt have the same z value
        int nearest = 0;
        for(int i = 0; i < GameControl.instance.boat.slots.Length; i++) {
            objPosWorld.z = GameControl.instance.boat.slots[i].rend.transform.position.z;
            float distance = Vector3.Distance(objPosWorld, GameControl.instance.boat.slots[i].rend.transform.position);
            if(distance < minDist) {
                minDist = distance;
                nearest = i;
            }
        }
        
        // Example: a nearest slot 1.2 units away exceeds the 1 unit limit and gives -1.
        if(minDist > minDistanceToSelectCat) {
            nearest = -1;
        }

        return nearest;
    }
}
