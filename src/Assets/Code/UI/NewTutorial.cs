/*
 * Runs a tutorial driven by a step index. PrepareFor(index) starts a step only when none is
 * active, and shows a speech bubble, a timed message panel or a full-screen veil with one element
 * highlighted; the index stays set until a tap or a bait button ends it. TutorialTap only buffers
 * a tap, and LateUpdate hands it to DoTap, which resets the index to -1 and then chains into the
 * next step or resumes play. Several veil steps set Time.timeScale to 0, and the tap that closes
 * the last step of each chain sets it back to 1. Apart from the step index, Update animates the
 * panel and highlights, switches guide arrows from game-state checks and starts step 22 itself
 * when the first boat upgrade becomes affordable.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewTutorial : MonoBehaviour {
    // Named steps of PrepareFor.
    public enum Tut { CoinFix = 24 }

    /// <summary>
    /// Set in Awake, so the last NewTutorial to wake replaces any earlier one.
    /// </summary>
    public static NewTutorial instance = null;

    public GameObject panel;

    public Text panelText;
    /// <summary>
    /// Whether the message panel counts as shown; Update picks the up or the down curve from it,
    /// and Hide clears it.
    /// </summary>
    private bool panelActive = false;
    private bool blink = false;
    /// <summary>
    /// Scaled seconds since the panel was last shown or hidden; Update turns it into a curve
    /// position by multiplying by baitPanelSpeed / 1000.
    /// </summary>
    private float panelAnimTimer = 10f;
    /// <summary>
    /// Scaled seconds the message panel has left; Update hides the panel once this drops below
    /// zero. With float.MaxValue the panel stays up until a tap hides it or timesFished goes above
    /// 3.
    /// </summary>
    private float timer = 0f;

    /// <summary>
    /// Guide arrows switched by Update from game-state checks, not by the step index.
    /// </summary>
    public GameObject bottleSlotArrow;
    public GameObject speedUpSlotArrow;
    public GameObject upgradeMenuArrow;
    public GameObject mapMenuArrow;
    public GameObject editSkinArrow;
    public GameObject tutorialBubble;
    public GameObject tutorialBubblePanel;
    public Text bubbleText;

    public Transform boat0Pos;
    public Transform boat1Pos;

    /// <summary>
    /// PrepareFor sets this canvas group to block raycasts for every step.
    /// </summary>
    public CanvasGroup veil;

    /// <summary>
    /// Current step, or -1 when none is active. PrepareFor ignores calls while this is zero or
    /// more, so a step must be set back to -1 before the next one can start.
    /// </summary>
    int actualTutorialIndex = -1;
    /// <summary>
    /// Tap cooldown in unscaled seconds; PrepareFor sets it to 0.5 and DoTap ignores taps until it
    /// drops to zero or below.
    /// </summary>
    private float cd = 0;

    /// <summary>
    /// Set by TutorialTap and read once in LateUpdate, so several taps in one frame count as one.
    /// </summary>
    bool tap = false;



    // Use this for initialization
    void Awake() {
        instance = this;
        // The bubble starts hidden; bubble steps in PrepareFor turn it on.
        tutorialBubblePanel.SetActive(false);

    }

    /// <summary>
    /// Drops the current step without hiding its bubble, panel or veil, which leaves PrepareFor
    /// free to start another step.
    /// </summary>
    public void EndTutorialPhase() {
        actualTutorialIndex = -1;
    }

    /// <summary>
    /// World-space height added above boat slot 0's renderer when PrepareFor places the bubble.
    /// </summary>
    public float bubbleOfftset = 0.6f;
    /// <summary>
    /// Remembers whether step 22 has already frozen time and shown its veil during this component's
    /// lifetime.
    /// </summary>
    private bool alreadyShownUpgrade22 = false;
    private void DoTap() {

        // A tap within the cooldown is dropped and the current step stays active.
        if (cd > 0) return;

        // Cases that finish a step set the index to -1 before calling PrepareFor, because
        // PrepareFor starts nothing while a step is active. For example, tapping in step 0 hides
        // the bubble and then opens step 1.
        switch (actualTutorialIndex) {
            case (0):
                actualTutorialIndex = -1;
                tutorialBubblePanel.SetActive(false);
                PrepareFor(1);
                break;
            case (1):
                actualTutorialIndex = -1;
                // Tapping the blinking step 1 message starts fishing and hides the panel.
                UIController.instance.StartFishing();
                Fishing.instance.StartGame();
                Hide();
                break;
            case (2):
                actualTutorialIndex = -1;
                Fishing.instance.HitFishing();
                Hide();
                break;
            case (3):
                actualTutorialIndex = -1;
                PrepareFor(4);
                break;
            case (4):
                actualTutorialIndex = -1;
                tutorialBubblePanel.SetActive(false);
                break;
            case (5):
                // The step ends only when the bottle is within distance 1 and on screen; any other
                // tap is ignored and step 5 stays active.
                float distance = BottleSystem.instance.Distance();
                if (distance < 1 && BottleSystem.instance.OnScreen()) {
                    actualTutorialIndex = -1;

                    BottleSystem.instance.TapBottle();
                }
                break;
            case (6):
                actualTutorialIndex = -1;
                tutorialBubblePanel.SetActive(false);
                break;
            case (7):
                actualTutorialIndex = -1;
                tutorialBubblePanel.SetActive(false);
                break;
            case (8):
                actualTutorialIndex = -1;
                PrepareFor(9);
                break;
            case (9):
                actualTutorialIndex = -1;
                BoxCatsHUD.activatePatusa = true;
                tutorialBubblePanel.SetActive(false);
                break;
            case (10):
                actualTutorialIndex = -1;
                PrepareFor(11);
                break;
            case (11):
                actualTutorialIndex = -1;
                tutorialBubblePanel.SetActive(false);
                break;
            case (12):
                actualTutorialIndex = -1;
                tutorialBubblePanel.SetActive(false);
                // Clears the flag that step 12 set in PrepareFor.
                FishLimitCatUI.tutorialWait = false;
                break;
            case (13):
                actualTutorialIndex = -1;
                tutorialBubblePanel.SetActive(false);
                break;

            case (14):
                actualTutorialIndex = -1;
                PrepareFor(15);
                break;
            // Steps 15 to 17 ignore taps; only BaitButton ends them.
            case (15):
                break;
            case (16):
                break;
            case (17):
                break;

            // Undoes the freeze set by step 18 in PrepareFor and closes the veil; case 19 does the
            // same for step 19.
            case (18):
                actualTutorialIndex = -1;
                Time.timeScale = 1f;
                tutorialVeil.SetActive(false);
                break;
            case (19):
                actualTutorialIndex = -1;
                Time.timeScale = 1f;
                tutorialVeil.SetActive(false);
                break;
            case (20):
                actualTutorialIndex = -1;
                PrepareFor(21);
                break;
            case (21):
                actualTutorialIndex = -1;
                Time.timeScale = 1f;
                tutorialVeil.SetActive(false);
                break;
            case (22):
                actualTutorialIndex = -1;
                PrepareFor(23);
                break;
            case (23):
                actualTutorialIndex = -1;
                Time.timeScale = 1f;
                tutorialVeil.SetActive(false);
                break;
            case (24):
                actualTutorialIndex = -1;
                PrepareFor(25);
                break;
            case (25):
                actualTutorialIndex = -1;
                Time.timeScale = 1f;
                // Sets the static flag that keeps the map arrow up in Update; no code here clears
                // it again.
                mapArrow = true;
                tutorialVeil.SetActive(false);
                break;
        }
    }

    public void TutorialTap() {
        tap = true;
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so the tap sees any step that Update
    /// started this frame and a cooldown already reduced once.
    /// </summary>
    void LateUpdate() {
        if (tap) {
            DoTap();
            tap = false;
        }
    }

    /// <summary>
    /// Adds bait 0, 1 or 2 for steps 15, 16 and 17 and ends that step. From any other step it still
    /// turns Android back navigation back on and hides the veil.
    /// </summary>
    public void BaitButton() {
        switch (actualTutorialIndex) {
            case (15):
                actualTutorialIndex = -1;
                Fishing.instance.AddBait(0);
                break;
            case (16):
                actualTutorialIndex = -1;
                Fishing.instance.AddBait(1);
                break;
            case (17):
                actualTutorialIndex = -1;
                Fishing.instance.AddBait(2);
                StaticAnalytics.FinishBaitsTuto();
                break;
        }
        BackStackAndroid.shouldGoBack = true;
        tutorialVeil.SetActive(false);
    }

    public void PrepareFor(int _index) {
        // A call made while a step is active is ignored in full, including the bubble placement
        // and the cooldown.
        if (actualTutorialIndex < 0) {
            actualTutorialIndex = _index;

            // The bubble is placed above boat slot 0 for every step, even steps that only use the
            // veil or the panel.
            tutorialBubble.transform.position = GameControl.instance.boat.slots[0].rend.transform.position + Vector3.up * bubbleOfftset;
            veil.blocksRaycasts = true;
            cd = 0.5f;

            // The localized tutorial text id is always the step index plus 12; step 25, for
            // example, reads entry 37. Steps 0, 3 to 11 and 13 show the bubble, and all except 12
            // call the lead cat's MiniHappy, whose callback calls Fishing.instance.GrabRod. Steps
            // 1 and 2 use the message panel, and 14 to 25 use the veil.
            switch (actualTutorialIndex) {
                case 0:
                    tutorialBubblePanel.SetActive(true);
                    bubbleText.text = Localization.GetText("tutorial", 12);
                    GameControl.instance.leadCat.MiniHappy(true, () => { Fishing.instance.GrabRod(); });
                    break;

                case 1:
                    // Step 1 blinks and stays up with float.MaxValue until DoTap case 1 hides it.
                    ShowMessage(Localization.GetText("tutorial", 13), float.MaxValue, true);

                    break;
                case 2:
                    ShowMessage(Localization.GetText("tutorial", 14), float.MaxValue);
                    break;

                case 3:
                    tutorialBubblePanel.SetActive(true);
                    bubbleText.text = Localization.GetText("tutorial", 15);
                    GameControl.instance.leadCat.MiniHappy(true, () => { Fishing.instance.GrabRod(); });
                    break;
                case 4:
                    tutorialBubblePanel.SetActive(true);
                    bubbleText.text = Localization.GetText("tutorial", 16);
                    GameControl.instance.leadCat.MiniHappy(true, () => { Fishing.instance.GrabRod(); });
                    break;
                case 5:
                    tutorialBubblePanel.SetActive(true);
                    bubbleText.text = Localization.GetText("tutorial", 17);
                    GameControl.instance.leadCat.MiniHappy(true, () => { Fishing.instance.GrabRod(); });
                    break;
                case 6:
                    tutorialBubblePanel.SetActive(true);
                    bubbleText.text = Localization.GetText("tutorial", 18);
                    GameControl.instance.leadCat.MiniHappy(true, () => { Fishing.instance.GrabRod(); });
                    break;
                case 7:
                    tutorialBubblePanel.SetActive(true);
                    bubbleText.text = Localization.GetText("tutorial", 19);
                    GameControl.instance.leadCat.MiniHappy(true, () => { Fishing.instance.GrabRod(); });
                    break;
                case 8:
                    tutorialBubblePanel.SetActive(true);
                    bubbleText.text = Localization.GetText("tutorial", 20);
                    GameControl.instance.leadCat.MiniHappy(true, () => { Fishing.instance.GrabRod(); });
                    break;
                case 9:
                    tutorialBubblePanel.SetActive(true);

                    bubbleText.text = Localization.GetText("tutorial", 21);
                    GameControl.instance.leadCat.MiniHappy(true, () => { Fishing.instance.GrabRod(); });
                    break;
                case 10:
                    tutorialBubblePanel.SetActive(true);
                    bubbleText.text = Localization.GetText("tutorial", 22);
                    GameControl.instance.leadCat.MiniHappy(true, () => { Fishing.instance.GrabRod(); });
                    break;
                case 11:
                    tutorialBubblePanel.SetActive(true);
                    bubbleText.text = Localization.GetText("tutorial", 23);
                    GameControl.instance.leadCat.MiniHappy(true, () => { Fishing.instance.GrabRod(); });
                    break;
                case 12:
                    tutorialBubblePanel.SetActive(true);
                    // The flag stays set until DoTap case 12 clears it.
                    FishLimitCatUI.tutorialWait = true;
                    MelvovexAudio.WEvent("cat_sad");
                    bubbleText.text = Localization.GetText("tutorial", 24);
                    break;
                case 13:
                    tutorialBubblePanel.SetActive(true);
                    bubbleText.text = Localization.GetText("tutorial", 25);
                    GameControl.instance.leadCat.MiniHappy(true, () => { Fishing.instance.GrabRod(); });
                    break;
                case 14:
                    tutorialVeil.SetActive(true);
                    StaticAnalytics.StartedBaitsTuto();
                    // Each veil step turns every highlight off and then turns on only the one it
                    // points at; step 14 turns on none and shows only text.
                    foreach (GameObject g in baits) g.SetActive(false);
                    coin.SetActive(false);
                    wood.SetActive(false);
                    patusa.enabled = false;
                    upgrade.SetActive(false);
                    cat1.SetActive(false);
                    cat2.SetActive(false);
                    rodPercent.SetActive(false);
                    mapIcon.SetActive(false);
                    veilText.text = Localization.GetText("tutorial", 26);
                    break;
                case 15:
                    tutorialVeil.SetActive(true);
                    // Android back navigation stays off until BaitButton turns it back on.
                    BackStackAndroid.shouldGoBack = false;
                    // Three baits of this type are given only once, tracked per type in
                    // tutorialBaitsGiven, so repeating the step shows the stock without adding
                    // more.
                    if (!GeneralStats.tutorialBaitsGiven.prefs[0].content) {
                        Fishing.baitsQty.prefs[0].Add(3);
                        GeneralStats.tutorialBaitsGiven.prefs[0].SetValue(true);
                    }
                    baitsQty[0].text = Fishing.baitsQty.prefs[0].content.ToString();
                    // Only the bait whose index matches the step stays active (index 0 for step
                    // 15).
                    for (int i = 0; i < 3; i++) baits[i].SetActive(i == 0);
                    coin.SetActive(false);
                    wood.SetActive(false);
                    upgrade.SetActive(false);
                    cat1.SetActive(false);
                    cat2.SetActive(false);
                    patusa.enabled = true;
                    rodPercent.SetActive(false);
                    mapIcon.SetActive(false);
                    // Moves the pointing image to the shown bait's x while keeping its y and z;
                    // Update then makes its local y bob.
                    patusa.transform.position = new Vector3(baits[0].transform.position.x, patusa.transform.position.y, patusa.transform.position.z);
                    veilText.text = Localization.GetText("tutorial", 27);
                    break;
                case 16:
                    tutorialVeil.SetActive(true);
                    BackStackAndroid.shouldGoBack = false;
                    if (!GeneralStats.tutorialBaitsGiven.prefs[1].content) {
                        Fishing.baitsQty.prefs[1].Add(3);
                        GeneralStats.tutorialBaitsGiven.prefs[1].SetValue(true);
                    }
                    baitsQty[1].text = Fishing.baitsQty.prefs[1].content.ToString();
                    for (int i = 0; i < 3; i++) baits[i].SetActive(i == 1);
                    coin.SetActive(false);
                    wood.SetActive(false);
                    upgrade.SetActive(false);
                    cat1.SetActive(false);
                    cat2.SetActive(false);
                    patusa.enabled = true;
                    rodPercent.SetActive(false);
                    mapIcon.SetActive(false);
                    patusa.transform.position = new Vector3(baits[1].transform.position.x, patusa.transform.position.y, patusa.transform.position.z);
                    veilText.text = Localization.GetText("tutorial", 28);
                    break;
                case 17:
                    tutorialVeil.SetActive(true);
                    BackStackAndroid.shouldGoBack = false;
                    if (!GeneralStats.tutorialBaitsGiven.prefs[2].content) {
                        Fishing.baitsQty.prefs[2].Add(3);
                        GeneralStats.tutorialBaitsGiven.prefs[2].SetValue(true);
                    }
                    baitsQty[2].text = Fishing.baitsQty.prefs[2].content.ToString();
                    for (int i = 0; i < 3; i++) baits[i].SetActive(i == 2);
                    coin.SetActive(false);
                    wood.SetActive(false);
                    upgrade.SetActive(false);
                    cat1.SetActive(false);
                    cat2.SetActive(false);
                    patusa.enabled = true;
                    rodPercent.SetActive(false);
                    mapIcon.SetActive(false);
                    patusa.transform.position = new Vector3(baits[2].transform.position.x, patusa.transform.position.y, patusa.transform.position.z);
                    veilText.text = Localization.GetText("tutorial", 29);
                    break;
                case 18:
                    tutorialVeil.SetActive(true);
                    foreach (GameObject g in baits) g.SetActive(false);
                    coin.SetActive(true);
                    wood.SetActive(false);
                    upgrade.SetActive(false);
                    cat1.SetActive(false);
                    cat2.SetActive(false);
                    // Game time stays paused until DoTap case 18 sets it back to 1.
                    Time.timeScale = 0f;
                    patusa.enabled = false;
                    rodPercent.SetActive(false);
                    mapIcon.SetActive(false);
                    veilText.text = Localization.GetText("tutorial", 30);
                    break;
                case 19:
                    tutorialVeil.SetActive(true);
                    foreach (GameObject g in baits) g.SetActive(false);
                    coin.SetActive(false);
                    wood.SetActive(true);
                    upgrade.SetActive(false);
                    cat1.SetActive(false);
                    cat2.SetActive(false);
                    Time.timeScale = 0f;
                    patusa.enabled = false;
                    rodPercent.SetActive(false);
                    mapIcon.SetActive(false);
                    veilText.text = Localization.GetText("tutorial", 31);
                    break;
                case 20:
                    tutorialVeil.SetActive(true);
                    foreach (GameObject g in baits) g.SetActive(false);
                    coin.SetActive(false);
                    wood.SetActive(false);
                    upgrade.SetActive(false);
                    cat1.SetActive(true);
                    cat2.SetActive(false);
                    patusa.enabled = false;
                    rodPercent.SetActive(false);
                    mapIcon.SetActive(false);
                    veilText.text = Localization.GetText("tutorial", 32);
                    break;
                case 21:
                    tutorialVeil.SetActive(true);
                    foreach (GameObject g in baits) g.SetActive(false);
                    coin.SetActive(false);
                    wood.SetActive(false);
                    patusa.enabled = false;
                    upgrade.SetActive(false);
                    cat1.SetActive(false);
                    cat2.SetActive(true);
                    rodPercent.SetActive(false);
                    mapIcon.SetActive(false);
                    veilText.text = Localization.GetText("tutorial", 33);
                    break;
                case 22:
                    foreach (GameObject g in baits) g.SetActive(false);
                    coin.SetActive(false);
                    wood.SetActive(false);
                    patusa.enabled = false;
                    upgrade.SetActive(true);
                    cat1.SetActive(false);
                    cat2.SetActive(false);
                    rodPercent.SetActive(false);
                    mapIcon.SetActive(false);
                    // Only the first step 22 freezes time and shows the veil text. Later calls
                    // switch the highlight and set the index, and the next tap moves on to step
                    // 23.
                    if (!alreadyShownUpgrade22) {
                        Time.timeScale = 0f;
                        tutorialVeil.SetActive(true);
                        alreadyShownUpgrade22 = true;
                        veilText.text = Localization.GetText("tutorial", 34);
                    }
                    break;
                case 23:
                    tutorialVeil.SetActive(true);
                    foreach (GameObject g in baits) g.SetActive(false);
                    // Steps 23 to 25 pause time here. DoTap closes 23 and 25 by setting timeScale
                    // back to 1, and a tap in 24 moves on to 25 first.
                    Time.timeScale = 0f;
                    coin.SetActive(false);
                    wood.SetActive(false);
                    patusa.enabled = false;
                    upgrade.SetActive(true);
                    cat1.SetActive(false);
                    cat2.SetActive(false);
                    rodPercent.SetActive(false);
                    mapIcon.SetActive(false);
                    veilText.text = Localization.GetText("tutorial", 35);
                    break;
                case 24:
                    tutorialVeil.SetActive(true);
                    foreach (GameObject g in baits) g.SetActive(false);
                    Time.timeScale = 0f;
                    coin.SetActive(false);
                    wood.SetActive(false);
                    patusa.enabled = false;
                    upgrade.SetActive(false);
                    cat1.SetActive(false);
                    cat2.SetActive(false);
                    rodPercent.SetActive(true);
                    mapIcon.SetActive(false);
                    veilText.text = Localization.GetText("tutorial", 36);
                    break;
                case 25:
                    tutorialVeil.SetActive(true);
                    foreach (GameObject g in baits) g.SetActive(false);
                    Time.timeScale = 0f;
                    coin.SetActive(false);
                    wood.SetActive(false);
                    patusa.enabled = false;
                    upgrade.SetActive(false);
                    cat1.SetActive(false);
                    cat2.SetActive(false);
                    rodPercent.SetActive(false);
                    mapIcon.SetActive(true);
                    veilText.text = Localization.GetText("tutorial", 37);
                    break;
            }
        }
    }
    // Update is called once per frame
    void Update() {
        // The cooldown counts in unscaled time, so it still runs out while a veil step has
        // timeScale at 0; the panel timers use scaled time and stop.
        cd -= Time.unscaledDeltaTime;

        panelAnimTimer += Time.deltaTime;

        // The panel's height is the up curve at panelAnimTimer * baitPanelSpeed / 1000 while
        // shown, or the down curve at one minus that value while hidden, times baitPanelAnimScale.
        // For example, with baitPanelSpeed 1000, half a second after ShowMessage the up curve is
        // read at 0.5; x and z are always 0.
        panel.transform.position = new Vector3(0, panelActive ? Fishing.instance.baitPanelAnimUp.Evaluate(panelAnimTimer * Fishing.instance.baitPanelSpeed / 1000f) * Fishing.instance.baitPanelAnimScale : Fishing.instance.baitPanelAnimDown.Evaluate(1f - panelAnimTimer * Fishing.instance.baitPanelSpeed / 1000f) * Fishing.instance.baitPanelAnimScale, 0);

        if (patusa.enabled) {
            // PingPong(t * 2, 1) runs from 0 to 1 and back once per second, so the image bobs
            // between local y 0 and -75.
            patusa.transform.localPosition = new Vector3(patusa.transform.localPosition.x, -Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f) * 75f, patusa.transform.localPosition.z);
        }

        // The baits pulse between 0.9 and 1.1 scale on the same one-second cycle, whether or not
        // they are active.
        foreach (GameObject g in baits) g.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f));

        timer -= Time.deltaTime;
        // Hide acts only while the panel is shown, so the timer can keep falling after a hide
        // without further effect.
        if (timer < 0 && panelActive) Hide();

        panelText.transform.localScale = Vector3.one * (blink ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 1);

        // The bottle arrow shows while no bottle has been opened and slot 0 is full and ready.
        if (GeneralStats.openedBottles.content <= 0 && BottleSlots.instance.CheckSlotFull(0) && BottleSlots.instance.CheckSlotReady(0)) {
            bottleSlotArrow.SetActive(true);
            bottleSlotArrow.transform.localPosition = new Vector3(0f, -Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f) * 75f, 0f);
        }
        else if (bottleSlotArrow.activeSelf) bottleSlotArrow.SetActive(false);
        // Hides the skin arrow once the skins page is gone; nothing in this component turns it on.
        if (editSkinArrow.activeSelf && EditPagerSkins.instance == null) {
            editSkinArrow.SetActive(false);
        }

        // The speed-up arrow shows while the bottle popup is open and exactly one bottle has been
        // opened.
        if (BottleSlots.instance.popup.activeSelf && GeneralStats.openedBottles.content == 1) {
            speedUpSlotArrow.SetActive(true);
            speedUpSlotArrow.transform.localPosition = new Vector3(0f, -Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f) * 75f, 0f);
        }
        else if (speedUpSlotArrow.activeSelf) speedUpSlotArrow.SetActive(false);

        // The upgrade arrow needs zone 0, a zone-0 boat at state 0, coins and wood covering that
        // state's costs, the main UI state and an empty UI queue. On the first frame this holds
        // with no arrow, veil or bubble showing, step 22 starts. The active arrow then stops it
        // starting again while the condition stays true.
        if (GeneralStats.currentZone.content == 0 && GeneralStats.zoneMetas[0].boat.state.content == 0 && GeneralStats.zoneMetas[0].boat.r_coinCosts[GeneralStats.zoneMetas[0].boat.state.content].content <= GeneralStats.coins.content && GeneralStats.zoneMetas[0].boat.r_woodCosts[GeneralStats.zoneMetas[0].boat.state.content].content <= GeneralStats.wood.content && UIController.uiState == UIState.Main && UIController.instance.queue.Count <= 0) {

            if (!upgradeMenuArrow.activeSelf && !tutorialVeil.activeSelf && !tutorialBubblePanel.activeSelf) {
                NewTutorial.instance.PrepareFor(22);
                upgradeMenuArrow.SetActive(true);
            }
            upgradeMenuArrow.transform.localPosition = new Vector3(0f, -Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f) * 75f, 0f);
        }
        else if (upgradeMenuArrow.activeSelf) upgradeMenuArrow.SetActive(false);

        // The same affordability check drives the upgrade screen's own arrow, but it reads the
        // state from GameControl's current boat and needs UpgradeController.instance to exist.
        if (UpgradeController.instance != null && GeneralStats.currentZone.content == 0 && GameControl.instance.boat.meta.state.content == 0 && GeneralStats.zoneMetas[0].boat.r_coinCosts[GeneralStats.zoneMetas[0].boat.state.content].content <= GeneralStats.coins.content && GeneralStats.zoneMetas[0].boat.r_woodCosts[GeneralStats.zoneMetas[0].boat.state.content].content <= GeneralStats.wood.content) {
            UpgradeController.instance.upgradeArrow.SetActive(true);
            UpgradeController.instance.upgradeArrow.transform.localPosition = new Vector3(0f, -Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f) * 75f, 0f);
        }
        else if (UpgradeController.instance != null && UpgradeController.instance.upgradeArrow.activeSelf) UpgradeController.instance.upgradeArrow.SetActive(false);


        // The map arrow shows while zone 1's state is 1, or after step 25 has been closed.
        if (GeneralStats.zoneMetas[1].state.content == 1 || mapArrow) {
            mapMenuArrow.SetActive(true);
            mapMenuArrow.transform.localPosition = new Vector3(0f, -Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f) * 75f, 0f);
        }
        else if (mapMenuArrow.activeSelf) mapMenuArrow.SetActive(false);



        // After more than three fishing runs the message panel is hidden whatever its timer says.
        if (GeneralStats.timesFished.content > 3 && panelActive) Hide();

    }

    /// <summary>
    /// Static, so it outlives this component being replaced; only DoTap case 25 sets it.
    /// </summary>
    public static bool mapArrow = false;

    /// <summary>
    /// Replaces any message already showing and restarts the panel's up curve from zero; _time is
    /// how long it stays, in scaled seconds.
    /// </summary>
    public void ShowMessage(string _msg, float _time, bool _blink = false) {
        blink = _blink;

        timer = _time;
        panelText.text = _msg;
        panelActive = true;
        panelAnimTimer = 0;
    }

    /// <summary>
    /// Veil elements that PrepareFor turns on or off per step. baits and baitsQty are indexed by
    /// bait type 0 to 2, so each needs at least three entries.
    /// </summary>
    public GameObject tutorialVeil;
    public GameObject[] baits;
    public GameObject coin;
    public GameObject wood;
    public Text[] baitsQty;
    public Text veilText;
    public Image patusa;
    public GameObject upgrade;
    public GameObject cat1;
    public GameObject cat2;
    public GameObject rodPercent;
    public GameObject mapIcon;

    /// <summary>
    /// Resetting panelAnimTimer plays the down curve from its start. A call while already hidden
    /// does nothing, so the hide animation does not restart.
    /// </summary>
    internal void Hide() {
        if (panelActive) {
            panelActive = false;
            panelAnimTimer = 0;
        }
    }
}
