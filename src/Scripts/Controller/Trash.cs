/*
 * Slides the scroller out of view and back with DOTween. It also deletes a cat or skin from a slot
 * and then refreshes every listed page filler.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Trash : MonoBehaviour
{
    public bool isShowingUI = true;
    public GameObject scroller;
    private float initialScrollerYCoordinate;
    public List<PageFillerEdit> pageFillers;

    public void Start()
    {
        initialScrollerYCoordinate = scroller.transform.position.y;
    }

    public void MoveOutUI()
    {
        // KillAll stops every running DOTween tween, not only this scroller's.
        DOTween.KillAll();
        isShowingUI = false;
        scroller.transform.DOMoveY(-30f, 0.25f);
    }

    public void MoveInUI()
    {
        DOTween.KillAll();
        if (!isShowingUI)
        {
            // isShowingUI becomes true only when the tween completes, so MoveInUI does nothing
            // while the UI is already shown.
            scroller.transform.DOMoveY(initialScrollerYCoordinate, 0.25f).OnComplete(() => isShowingUI = true);
        }
    }

    public void DeleteCatFromSlot(int slotIndex)
    {
        // A negative slot index skips the deletion, but the page fillers are still refreshed.
        if (slotIndex > -1)
        {
            GameControl.instance.DeleteCatFromSlot(slotIndex);
        }

        for (int i = 0; i < this.pageFillers.Count; i++)
        {
            this.pageFillers[i].UpdatePage();
        }
    }

    public void DeleteSkinFromSlot(int slotIndex)
    {
        if (slotIndex > -1)
        {
            GameControl.instance.DeleteSkinFromSlot(slotIndex);
        }

        for (int i = 0; i < this.pageFillers.Count; i++)
        {
            this.pageFillers[i].UpdatePage();
        }
    }
}
