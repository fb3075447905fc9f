/*
 * Slides an upgrade panel up from below and back down, then destroys it. Update moves prog toward
 * 1, or toward 0 while hide is set, and maps it through inAnim to a y between -4 and 0, or 0.32
 * with a safe area. Back does nothing in tutorial phase 17.
 */
using Belnoren;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeController : Interface
{
    public static UpgradeController instance;

    [HideInInspector] public bool hide;

    bool close;

    public Transform container;
    public CanvasGroup canvasGroup;
    public GameObject closeButton;
    public GameObject upgradeArrow;

    public AnimationCurve inAnim;

    /// <summary>
    /// Starts at -1, so the Update call in Awake normally clamps it to 0 at the lowest point; at 60
    /// fps each frame adds 0.05, about 20 frames to slide fully.
    /// </summary>
    float prog = -1;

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
        if(GeneralStats.tutorialPhase.content != 17)
        {
            MelvovexAudio.WEvent("button");
            MelvovexAudio.WEvent("swipe");
            canvasGroup.interactable = false;
            close = true;
            hide = true;
            GameControl.instance.boat.SlotsVisible(false);
            GameControl.instance.boat.CleanSlotsMetas();
            UIController.instance.HideEditMenu();
            GeneralStats.RefreshSkinUsage();

            base.Back();
        }
    }

    // Use this for initialization
    void Start()
    {
        Suscribe();
    }

    void Awake()
    {
        instance = this;
        Update();
        if (GeneralStats.tutorialPhase.content == 17)
        {
            closeButton.SetActive(false);
        }
    }

    void Update()
    {
        prog = Mathf.Clamp01(prog + (hide ? -1 : 1) * Time.deltaTime * 3);
        container.position = new Vector3(0, Mathf.LerpUnclamped(-4, CameraController.hasSafeArea ? 0.32f : 0, inAnim.Evaluate(prog)), 0);

        // Needs close as well as hide, so setting hide alone slides the panel out without
        // destroying it.
        if (close && hide && prog <= 0)
        {
            Destroy(gameObject);
        }
    }
}
