/*
 * Slides a skin editing panel in and out: prog moves toward 1 or 0 at three units per second and,
 * through inAnim, sets the container's vertical offset. Back does nothing in tutorial phase 9.
 * Otherwise it starts the slide-out, disables input, clears editor and boat slot state and
 * notifies the UI and tutorial. After a close finishes sliding out, Update returns every cell's
 * cat and skin to SailorPool and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Belnoren;
using UnityEngine;
using UnityEngine.UI;
using Action = System.Action;


public class SkinEditorController : Interface {

	public static SkinEditorController instance;

	public AnimationCurve inAnim;
	[HideInInspector]
	public bool hide = false;
	bool close = false;
	/// <summary>
	/// Starts at -1 so the first Update, called from Awake, clamps it to 0 at the curve's start.
	/// </summary>
	float prog = -1f;

	public RectTransform container;
	public CanvasGroup canvasGroup;

	public EditPagerSkins editPager;

	public Image trash;

	public void Close()
    {
		Back();
    }

	public override void Suscribe()
    {
		BackStackAndroid.Stack(this);

		base.Suscribe();
    }

	/// <summary>
	/// When set, closing the editor prepares tutorial step 7 and clears the flag.
	/// </summary>
	internal bool forceBubble = false;

	public override void Back() {

		if (GeneralStats.tutorialPhase.content != 9) {

			MelvovexAudio.WEvent("button", 0);
			MelvovexAudio.WEvent("swipe", 0);

			Tutorial.instance.ClosedEditor();
			canvasGroup.interactable = false;
			close = true;
			hide = true;

			editPager.CleanDirtyMeta();

			GameControl.instance.boat.SlotsVisible(false);
			GameControl.instance.boat.CleanSlotsMetas();

			UIController.instance.HideEditMenu();
			trash.enabled = false;


			UIController.instance.CheckCatNotif();

			if (forceBubble) {
				NewTutorial.instance.PrepareFor(7);
				forceBubble = false;
			}
			base.Back();
		}
	}

	void Start()
    {
		Suscribe();
    }

    void Awake() {
		instance = this;

		Update();
	}

	void Update() {
		prog = Mathf.Clamp01(prog + (hide ? -1 : 1) * Time.deltaTime * 3);
		// The offset is 960, plus 60 when a safe area exists, times the curve value: with a curve
		// value of 0.5 and no safe area, y is 480.
		container.anchoredPosition = new Vector3(0, Mathf.LerpUnclamped(0, 960 + (CameraController.hasSafeArea ? 60 : 0), inAnim.Evaluate(prog)), 0);

		// The trash icon turns on once the slide-in passes 75%, but not while closing.
		if (prog >= 0.75f && !close && !trash.enabled) {
			trash.enabled = true;
		}

		// Pooled sailors are returned only after the slide-out ends, so they stay visible during
		// the animation.
		if (close && hide && prog <= 0) {

			foreach (ScrollerCell cell in editPager.usedPageFillerEdit.itemTransformList) {
				SailorPool.ReturnSailor(cell.itemCat, cell.itemSkin);
				cell.itemCat = null;
				cell.itemSkin = null;
			}

			foreach (ScrollerCell cell in editPager.unusedPageFillerEdit.itemTransformList) {
				SailorPool.ReturnSailor(cell.itemCat, cell.itemSkin);
				cell.itemCat = null;
				cell.itemSkin = null;
			}


			Destroy(gameObject);
		}
	}

}
