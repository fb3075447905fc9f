/*
 * Slides a cat edit panel in and out. Update moves prog toward 1 while shown and toward 0 after
 * Back, and sets the container's anchored y between 0 and 960 along the inAnim curve. Back starts
 * the slide-out and clears edit state. Once prog reaches 0, Update returns the sailors held by
 * every pager cell to the pool and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CatEditorController : Interface
{
    public static CatEditorController instance;

    public AnimationCurve inAnim;
    [HideInInspector]
    public bool hide;
    private bool close;

    public RectTransform container;

    public CanvasGroup canvasGroup;

    public EditPagerCats editPager;

    public Image trash;

    /// <summary>
    /// Awake calls Update immediately, which clamps this -1 to 0 and places the panel before the
    /// first frame.
    /// </summary>
    private float prog = -1;

    public void Close()
    {
        Back();
    }

    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }
    public override void Back()
    {
        // During tutorial phase 9 Back is ignored, so the panel stays open.
        if (GeneralStats.tutorialPhase.content != 9)
        {
            MelvovexAudio.WEvent("button", 0, 1, 1);
            MelvovexAudio.WEvent("swipe", 0, 1, 1);
            Tutorial.instance.ClosedEditor();
            canvasGroup.interactable = false;
            // Both flags together let Update slide the panel out and then tear it down.
            close = true;
            hide = true;
            editPager.CleanDirtyMeta();
            GameControl.instance.boat.SlotsVisible(false);
            GameControl.instance.boat.CleanSlotsMetas();
            UIController.instance.HideEditMenu();
            trash.enabled = false;
            GameControl.instance.CheckMohinos();
            UIController.instance.CheckCatNotif();
            base.Back();
        }
    }

    void Start()
    {
        Suscribe();
    }

    private void Awake()
    {
        instance = this;
        Update();
    }

    void Update()
    {
        // Moves 3 per second, about a third of a second for a full slide.
        prog = Mathf.Clamp01(prog + (hide ? -1 : 1) * Time.deltaTime * 3);
        container.anchoredPosition = new Vector3(0, Mathf.LerpUnclamped(0, 960, inAnim.Evaluate(prog)), 0);

        // The trash icon appears three quarters into the slide-in, and not at all once closing has
        // begun.
        if (prog >= .75f && !close && !trash.enabled)
            trash.enabled = true;

        if (close && hide && prog <= 0)
        {
            foreach (ScrollerCell cell in editPager.usedPageFillerEdit.itemTransformList)
            {
                SailorPool.ReturnSailor(cell.itemCat,cell.itemSkin);
                cell.itemCat = null;
                cell.itemSkin = null;
            }
            foreach (ScrollerCell cell in editPager.unusedPageFillerEdit.itemTransformList)
            {
                SailorPool.ReturnSailor(cell.itemCat, cell.itemSkin);
                cell.itemCat = null;
                cell.itemSkin = null;
            }
            Destroy(gameObject);
        }
    }
}
