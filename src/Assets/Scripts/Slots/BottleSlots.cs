/*
 * Runs three timed bottle slots. Each unlocked slot holds one fished bottle, and its countdown is
 * saved in per-slot prefs as a start time plus a duration in seconds, so it keeps running across
 * restarts. BottleFished puts a new bottle in the first free slot. When no slot is free, the
 * bottle is held in the noSpace fields while a popup lets the player throw it away, pay coins,
 * watch a rewarded ad, or swap it into a slot whose own bottle is then opened. Update calls
 * UpdateTime about once a second; UpdateTime moves the bars, finishes expired timers and lets
 * CheckParpadeo pick the one button that pulses. OpenBottleSequence grants one reward per tier
 * level at once and queues the reward popups into the static actionBottle delegate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

/// <summary>
/// Suscribe and Back override the base hooks, so each popup shown here is pushed onto
/// BackStackAndroid and leaves it again through Back.
/// </summary>
public class BottleSlots : Interface
{
    /// <summary>
    /// Every slot array below is indexed by slot 0 to 2 and needs at least three entries, because
    /// each per-slot loop in this class runs to 3.
    /// </summary>
    public Image[] backgrounds;
    public Image[] items;
    public GameObject[] timeGO;
    public GameObject[] timeBarGO;

    public Text[] timeText;
    public Sprite lockSprite;

    public Sprite[] bottleSprites;

    /// <summary>
    /// Set in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static BottleSlots instance;
    private static int shellsPerLevel = 1;

    public Image[] timeBar;

    private float[] redTextTimerSlots = new float[3];

    public GameObject popup;

    //Pop-up limitado por tiempo
    public Text popupTimeText;
    public Text popupBuyText;
    public Text popupUnlockPrice;
    public Text popupText;
    public GameObject popupTimeGO;
    public GameObject popupTimeBarGO;
    public Image popupItem;
    public Image popupTimeBar;
    public GameObject popupCloseButton;
    public Image popupBackground;
    public Text popupTitle;
    public GameObject popupCoinsCurrency;
    public GameObject popupShellsCurrency;

    public Transform popupForward;
    public Transform popupBackwards;

    float redTextTimer;

    public RectTransform slots;
    public RectTransform bigTransform;

    public GameObject[] buyNowButtons;
    public GameObject[] speedUpButtons;
    public GameObject[] speedUpVideoButtons;
    public GameObject[] openButtons;
    public GameObject[] unlockNowButtons;
    public GameObject[] unlockButtons;

    public Text[] buyNowButtonsText;
    public Text[] unlockNowButtonsText;

    public GameObject[] buyNowButtonsCoinsCurrency;
    public GameObject[] buyNowButtonsShellsCurrency;

    /// <summary>
    /// Which button pulses: -1 means none, 0 to 2 the parent of that slot's buttonScaler, and 4 the
    /// popup buy-now button. Only CheckParpadeo sets it; Update reads it each frame.
    /// </summary>
    int parpadeoIndex = -1;
    public Image[] shines;
    public float shineSpeed = 1f;

    public Image[] timeBarClock;
    public Image[] backgroundLock;
    public Image[] outlineTimeBar;

    public RectTransform[] timeBarScaler;
    public RectTransform[] buttonScaler;

    public Color backgroundColor;
    public Color popupTimeBarColor;
    public Color popupTimeBarColorRed;
    public Color redTextColor;
    public Color normalTextColor;
    public Color redNumberColor = Color.red;

    public Color yellowBackgroundColor;
    public Color purpleBackgroundColor;
    public Image[] unlockButtonBackground;

    public GameObject storeGO;

    /// <summary>
    /// Persistent per-slot values bound in Load. temp is the timer length in seconds and -1 marks
    /// an empty slot. timeStart is the start in Belnoren.Tools.NowSeconds units. A slot's bottle is
    /// ready once now reaches timeStart + temp.
    /// </summary>
    private PrefBool[] unlocked = new PrefBool[3];
    private PrefLong[] temp = new PrefLong[3];
    private PrefLong[] timeStart = new PrefLong[3];
    private PrefInt[] tier = new PrefInt[3];
    private PrefInt[] originalSlots = new PrefInt[3];
    private PrefBool[] speedUpVideo = new PrefBool[3];

    /// <summary>
    /// bottleAnims flags slots whose finished bottle plays the idle animation. bottleAnimsTime
    /// keeps that animation's phase between frames, as returned by GameControl.instance.Idle.
    /// </summary>
    private bool[] bottleAnims = new bool[3];
    private float[] bottleAnimsTime = new float[3];

    /// <summary>
    /// True while a slot's countdown runs. StartTime sets it, Finishtime clears it, and UpdateTime
    /// only advances slots where it is true.
    /// </summary>
    bool[] activeTimers = new bool[3];


    [HideInInspector]
    public bool openNowButtonShouldBreathe;

    /// <summary>
    /// Static, so it survives from BottleFished or a video speed-up until GetReward next consumes
    /// it to force a skin on the last prize of a bottle.
    /// </summary>
    static bool hasRewardForFistBottleWithVideo = false;

    /// <summary>
    /// Selects what the single shared popup shows; Normal means no popup from this class is open.
    /// </summary>
    public enum State
    {
        Normal, TimeLeftPopup, NoSpacePopup, BuySlotPopup
    }

    public State state;

    float closeCooldown;

    /// <summary>
    /// Slot whose timer the time-left popup displays. UpdateTime uses it to mirror that slot's
    /// countdown into the popup, and Finishtime uses it to close the popup when that slot finishes.
    /// </summary>
    int slotInPopup;

    /// <summary>
    /// The pending bottle that found no free slot. ShowNoSpacePopup displays it, and the swap,
    /// unlock and pay paths place it in a slot or open it.
    /// </summary>
    long noSpaceTemp;
    int noSpaceTier;
    int noSpaceOriginalSlots;
    bool noSpaceSpeedUpVideo;

    private void Awake()
    {
        instance = this;
        // The tuning arrays are static and built only when still null, so later instances reuse
        // the first set.
        LoadServerVars();
    }

    bool initiated = false;

    float timer = 0f;

    float parpadeoTimer;

    public override void Suscribe()
    {
        // Pushes this popup onto the Android back stack before the base registration, so a
        // hardware back press reaches Back.
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }

    /// <summary>
    /// Closes whichever popup is open and restores the normal slot layout. It does nothing in state
    /// Normal, and nothing at all while tutorial phase is 6, so the popup cannot be dismissed then.
    /// </summary>
    public override void Back()
    {
        if (state == State.TimeLeftPopup || state == State.BuySlotPopup || state == State.NoSpacePopup)
        {
            if (GeneralStats.tutorialPhase.content != 6)
            {
                MelvovexAudio.WEvent("button", 0, 1, 1);
                // Throwing away the pending bottle sets GeneralStats.lastThrow to now plus 120 to
                // 179 seconds, because the int overload of Random.Range excludes its upper bound.
                if (state == State.NoSpacePopup)
                    GeneralStats.lastThrow.SetValue(Belnoren.Tools.NowSeconds() + UnityEngine.Random.Range(120, 180));

                BubbleNotificationManager.dontShowBubbles = false;
                popup.SetActive(false);
                UIController.instance.ClosedMenu();
                state = State.Normal;

                // ShowNoSpacePopup moves the lower HUD to UIController.ifcHidden. Any position
                // above y 10 is taken as that hidden spot and reset to zero.
                if (UIController.instance.lowerHUD.position.y > 10)
                    UIController.instance.lowerHUD.localPosition = Vector3.zero;

                // Buttons are rebuilt after state becomes Normal, so the no-space variants
                // (buy-now, unlock-now) give way to the normal ones.
                UpdateBuyNowSlotButtons();

                ChangeSlotsSize(false);

                CheckParpadeo();
                base.Back();
            }
        }
    }

    /// <summary>
    /// Binds the prefs and draws every slot. It must run before Update's once-a-second tick reaches
    /// UpdateTime, which reads the arrays that Load fills.
    /// </summary>
    public void Initialize()
    {
        if (!initiated)
        {
            Load();
            ChangeSlotsSize(false);
            UpdateBuyNowSlotButtons();
        }
    }

    public void UpdateBuyNowSlotButtons()
    {
        for (int i = 0; i < 3; i++)
        {
            UpdateBuyNowSlotButtonsState(i);
        }

        CheckParpadeo();
    }

    // Update is called once per frame
    void Update()
    {
        // PingPong over twice the level time makes the scale swing 0.9 → 1.1 → 0.9 once per
        // second. The same curve drives every pulsing button in Update.
        if (popupSpeedUpVideoButton.activeSelf)
        {
            popupSpeedUpVideoButton.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1));
        }

        // The tick runs UpdateTime about once per second. Resetting to zero drops whatever
        // exceeded one second. While tutorial phase is 6 the tick is skipped, so countdowns freeze
        // on screen.
        timer += Time.deltaTime;
        if (timer > 1 && GeneralStats.tutorialPhase.content != 6)
        {
            timer = 0f;
            UpdateTime();
        }

        // Index 4 targets the popup buy-now button; 0 to 2 scale the parent of that slot's button
        // scaler, so everything under that parent pulses together.
        if (parpadeoIndex > -1)
        {
            parpadeoTimer += Time.deltaTime;
            if (parpadeoIndex == 4)
            {
                popupBuyNowButton.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1));
            }
            else
            {
                buttonScaler[parpadeoIndex].parent.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1));
            }
        }

        // Open buttons pulse every frame whether or not they are visible, separately from the
        // parpadeoIndex pulse.
        for (int i = 0; i < 3; i++)
        {
            openButtons[i].transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1));
        }


        for (int i = 0; i < 3; i++)
        {
            // Only finished bottles, flagged by UpdateBuyNowSlotButtonsState, play the idle bob.
            // The shine rotates shineSpeed degrees per second for every slot, even when disabled.
            if (bottleAnims[i])
                bottleAnimsTime[i] = GameControl.instance.Idle(items[i].gameObject, items[i].transform.localScale.z, bottleAnimsTime[i], 0.98f, 1.05f, 2.5f);

            shines[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Time.timeSinceLevelLoad * shineSpeed));
        }

        if (closeCooldown > 0)
            closeCooldown -= Time.deltaTime;

        // While the popup is visible, bubble notifications are kept off even if other code turns
        // them back on.
        if (!BubbleNotificationManager.dontShowBubbles && popup.activeSelf)
            BubbleNotificationManager.dontShowBubbles = true;
    }

    /// <summary>
    /// Binds each slot to its saved prefs, repairs old data, then draws each slot as locked, empty,
    /// counting or finished.
    /// </summary>
    private void Load()
    {
        for (int i = 0; i < 3; i++)
        {
            // Each slot's prefs are stored under the slot number as a string key ("0", "1", "2")
            // in GeneralStats.bottleSlots.
            PrefParent p = GeneralStats.bottleSlots.prefs[i.ToString()] as PrefParent;
            unlocked[i] = p.prefs["unlocked"] as PrefBool;
            temp[i] = p.prefs["temp"] as PrefLong;
            timeStart[i] = p.prefs["timeStart"] as PrefLong;
            tier[i] = p.prefs["tier"] as PrefInt;
            originalSlots[i] = p.prefs["originalSlots"] as PrefInt;
            speedUpVideo[i] = p.prefs["speedUpVideo"] as PrefBool;
        }

        // Runs before any drawing, so a slot it repairs is then treated as holding a bottle.
        CheckOldBottles();

        // Slot 0 is always unlocked, so at least one slot can take a bottle.
        if (!unlocked[0].content) UnlockSlot(0);

        for (int i = 0; i < 3; i++)
        {
            if (unlocked[i].content)
            {
                // A positive temp means a stored bottle. A bottle whose end time passed while the
                // game was closed goes straight to the finished state.
                if (temp[i].content > 0)
                {
                    AddItem(i);
                    if (Belnoren.Tools.NowSeconds() < timeStart[i].content + temp[i].content)
                    {
                        StartTime(i);
                    }
                    else
                    {
                        Finishtime(i);
                    }
                }
                else
                {
                    // An unlocked slot with temp zero or below is drawn empty.
                    UnlockSlot(i);
                }
            }
            else
            {
                LockSlot(i);
            }
        }
        // Fills bars and time texts immediately rather than waiting for the first one-second tick.
        UpdateTime();
        state = State.Normal;
    }

    /// <summary>
    /// Returns the lowest-numbered unlocked slot whose temp is negative, or -1 when every slot is
    /// locked or occupied. A finished but unopened bottle still occupies its slot.
    /// </summary>
    public int SelectFreeSlot()
    {
        int slot = -1;

        for (int i = 0; i < 3 && slot == -1; i++)
        {
            if (unlocked[i].content && temp[i].content < 0)
            {
                slot = i;
            }
        }

        return slot;
    }

    /// <summary>
    /// Entry point for a newly fished bottle of tier _tier with a timer of _temp seconds. It places
    /// the bottle or shows the no-space popup; in tutorial phase 6 the bottle always goes to slot
    /// 0, even if that slot is occupied.
    /// </summary>
    public void BottleFished(int _tier, long _temp, int _originalSlots)
    {
        MelvovexAudio.WEvent("popup", 0, 1, 1);
        int slot = SelectFreeSlot();

        if (GeneralStats.tutorialPhase.content == 6)
        {
            slot = 0;
        }

        // A video speed-up is offered only for a tier-0 bottle, only while firstTierOneBottleDone
        // is false, and only once bottlesFishedTotal has reached the length of
        // BottleSystem.bottleTutorialTimes.
        bool speedUpVideoBool = _tier == 0 && !DailySystem.firstTierOneBottleDone.content && GeneralStats.bottlesFishedTotal.content >= BottleSystem.bottleTutorialTimes.Length ? true : false;
        // speedUpVideoBool already requires firstTierOneBottleDone to be false, so this flag ends
        // up equal to speedUpVideoBool.
        hasRewardForFistBottleWithVideo = speedUpVideoBool && !DailySystem.firstTierOneBottleDone.content;

        // With no free slot, the bottle is kept only in memory in the noSpace fields; nothing is
        // written to prefs until it is placed.
        if (slot == -1)
        {
            noSpaceTier = _tier;
            noSpaceTemp = _temp;
            noSpaceOriginalSlots = _originalSlots;
            noSpaceSpeedUpVideo = speedUpVideoBool;
            ShowNoSpacePopup();
        }
        else
        {
            AddItemToSlot(_tier, _temp, slot, _originalSlots, speedUpVideoBool);

            // AddItemToSlot has already run CountBottle, so this count includes the new bottle
            // when the current zone is 0. At 1 or less the tutorial is prepared instead of the
            // popup.
            if (GeneralStats.bottlesFished.prefs[0].content > 1)
            {
                ShowPopupForSlot(slot);
            }
            else
            {
                NewTutorial.instance.PrepareFor(6);
            }
        }
    }

    public void CloseNormalPopup()
    {
        this.Back();
    }

    public void ThrowButton()
    {
        this.Back();
    }

    /// <summary>
    /// Tapping outside closes any popup except the no-space one, which must be resolved by throwing
    /// the bottle or through a slot action.
    /// </summary>
    public void BackgroundButton()
    {
        if (state != State.NoSpacePopup) Back();
    }

    public GameObject throwButton;
    public GameObject popupBuyNowButton;
    public GameObject popupUnlockNowButton;
    public GameObject popupSpeedUpVideoButton;

    /// <summary>
    /// Shows the popup for buying the next locked slot, using the unlock button and the slot price
    /// in hardCoins, with no timer.
    /// </summary>
    void ShowPopupNewSlot()
    {
        closeCooldown = 0.5f;
        Suscribe();
        UIController.instance.ChangeState(UIState.PopUp);
        state = State.BuySlotPopup;

        if (throwButton.activeSelf) throwButton.SetActive(false);
        if (popupBuyNowButton.activeSelf) popupBuyNowButton.SetActive(false);
        if (!popupUnlockNowButton.activeSelf) popupUnlockNowButton.SetActive(true);
        // The price comes from PriceForSlot: 5 or 10 depending on whether slot 1 is unlocked.
        popupUnlockPrice.text = PriceForSlot().ToString();

        popupTitle.text = Localization.GetText("boat_slots", 0);
        popupText.text = Localization.GetText("boat_slots", 1);
        popupText.color = normalTextColor;

        if (!popupCloseButton.activeSelf) popupCloseButton.SetActive(true);

        // The price turns red when hardCoins cannot cover it. UpdateBuyNowPopupButton repeats this
        // check after a store visit.
        if (GeneralStats.hardCoins.content < PriceForSlot())
        {
            popupUnlockPrice.color = Color.red;
        }
        else
        {
            popupUnlockPrice.color = Color.white;
        }

        if (popupSpeedUpVideoButton.activeSelf) popupSpeedUpVideoButton.SetActive(false);

        BubbleNotificationManager.dontShowBubbles = true;
        MelvovexAudio.WEvent("popup", 0, 1, 1);
        popup.SetActive(true);
        popup.transform.SetParent(popupBackwards);
        ChangeSlotsSize(false);

        popupItem.sprite = bottleSprites[0];
        // Only this popup uses a fully opaque background; the bottle popups set alpha to 0.
        popupBackground.color = new Color(popupBackground.color.r, popupBackground.color.g, popupBackground.color.b, 1f);

        if (popupTimeGO.activeSelf) popupTimeGO.SetActive(false);

        UpdateBuyNowSlotButtons();
    }

    /// <summary>
    /// Resizes the slot strip while keeping its aspect ratio, and moves it under the no-space or
    /// normal parent. Example: a 300×100 strip (ratio 3) with bigTransform width 1000 becomes
    /// 600×200 when big, and about 470×156.7 when normal.
    /// </summary>
    void ChangeSlotsSize(bool big)
    {
        if (big)
        {
            float dx = slots.sizeDelta.x / slots.sizeDelta.y;
            slots.sizeDelta = new Vector2(bigTransform.sizeDelta.x * 0.6f, bigTransform.sizeDelta.x * 0.6f / dx);
            slots.transform.SetParent(noSpaceSlotsParent);

            foreach (RectTransform t in timeBarScaler)
            {
                t.localScale = new Vector3(0.134f, 0.134f, 0.134f);
            }

            foreach (RectTransform t in buttonScaler)
            {
                t.localScale = new Vector3(0.145f, 0.145f, 0.145f);
            }
        }
        else
        {
            float dx = slots.sizeDelta.x / slots.sizeDelta.y;
            slots.sizeDelta = new Vector2(bigTransform.sizeDelta.x * 0.47f, bigTransform.sizeDelta.x * 0.47f / dx);
            slots.transform.SetParent(normalSlotsParent);

            foreach (RectTransform t in timeBarScaler)
            {
                t.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            }

            foreach (RectTransform t in buttonScaler)
            {
                t.localScale = new Vector3(0.117f, 0.117f, 0.117f);
            }
        }
    }

    /// <summary>
    /// Handles a tap on a slot. The outcome depends on whether the slot is locked, empty, counting
    /// or finished, on the popup state, and on whether a video speed-up is offered.
    /// </summary>
    public void SlotButton(int slot)
    {
        if (unlocked[slot].content)
        {
            // temp of -1 marks an empty slot, and an empty unlocked slot ignores taps.
            if (temp[slot].content > -1)
            {
                if (activeTimers[slot])
                {
                    if (speedUpVideo[slot].content && speedUpVideoButtons[slot].activeSelf && state == State.Normal)
                    {
                        MelvovexAudio.WEvent("button", 0, 1, 1);

                        // If no ad is ready, the buttons are rebuilt. UpdateBuyNowSlotButtonsState
                        // checks Belnoren.Publi.ready, so this swaps the video button for a paid
                        // one.
                        if (Belnoren.Publi.ready)
                        {
                            // The first callback runs the reward. The other two raise the veil for
                            // up to 5 seconds and remove it again.
                            Belnoren.Publi.ShowRewardedAd(() =>
                            {
                                StaticAnalytics.SeenVideo(StaticAnalytics.VideoLocation.SpeedUpBottle, (int)temp[slot].content);
                                BottleSystem.instance.BottleSpedUp();

                                DailySystem.QuestEvent(QuestType.SpeedUpBottle, 1);

                                hasRewardForFistBottleWithVideo = true;

                                // The bottle is opened before the slot prefs are reset, because
                                // OpenBottleSequence needs the tier. The reset writes temp -1 and
                                // tier 0, which marks the slot empty.
                                OpenBottleSequence(tier[slot].content, temp[slot].content);
                                temp[slot].SetValue(-1);
                                timeStart[slot].SetValue(-1);
                                tier[slot].SetValue(0);
                                originalSlots[slot].SetValue(-1);
                                speedUpVideo[slot].SetValue(false);
                                UnlockSlot(slot);

                                UpdateBuyNowSlotButtonsState(slot);
                            }, () => { Veil.instance.ActiveVeilWithTimer(5f); }, () => { Veil.instance.DisableVeil(); });
                        }
                        else
                        {
                            UpdateBuyNowSlotButtons();
                        }
                    }
                    else if (speedUpVideo[slot].content && speedUpVideoButtons[slot].activeSelf && state == State.NoSpacePopup)
                    {
                        MelvovexAudio.WEvent("button", 0, 1, 1);
                        if (Belnoren.Publi.ready)
                        {
                            Belnoren.Publi.ShowRewardedAd(() =>
                            {
                                StaticAnalytics.SeenVideo(StaticAnalytics.VideoLocation.SpeedUpBottle, (int)temp[slot].content);
                                BottleSystem.instance.BottleSpedUp();
                                     
                                DailySystem.QuestEvent(QuestType.SpeedUpBottle, 1);

                                MelvovexAudio.WEvent("button", 0, 1, 1);
                                // The slot's bottle is copied out first, because AddItemToSlot
                                // overwrites the slot with the pending bottle; the copy is what
                                // gets opened. Back runs before opening, so the popup is gone and
                                // state is Normal.
                                long _temp = temp[slot].content;
                                long _timeStart = timeStart[slot].content;
                                int _tier = tier[slot].content;
                                int _originalSlots = originalSlots[slot].content;
                                bool _speedUpVideo = speedUpVideo[slot].content;

                                if (temp[slot].content > -1)
                                {
                                    AddItemToSlot(noSpaceTier, noSpaceTemp, slot, noSpaceOriginalSlots, noSpaceSpeedUpVideo);
                                }

                                Back();
                                OpenBottleSequence(_tier, _temp);

                                UpdateBuyNowSlotButtonsState(slot);
                            }, () => { Veil.instance.ActiveVeilWithTimer(5f); }, () => { Veil.instance.DisableVeil(); });
                        }
                        else
                        {
                            UpdateBuyNowSlotButtons();
                        }
                    }
                    else if (state != State.NoSpacePopup)
                    {
                        MelvovexAudio.WEvent("button", 0, 1, 1);
                        MelvovexAudio.WEvent("popup", 0, 1, 1);

                        ShowPopupForSlot(slot);
                    }
                }
                else
                {
                    // Timer stopped and end time passed: the bottle is ready and opens for free.
                    if (Belnoren.Tools.NowSeconds() > timeStart[slot].content + temp[slot].content)
                    {
                        if (state == State.Normal)
                        {
                            MelvovexAudio.WEvent("button", 0, 1, 1);
                            OpenBottleSequence(tier[slot].content, temp[slot].content);
                            temp[slot].SetValue(-1);
                            timeStart[slot].SetValue(-1);
                            tier[slot].SetValue(0);
                            originalSlots[slot].SetValue(-1);
                            speedUpVideo[slot].SetValue(false);
                            UnlockSlot(slot);

                            UpdateBuyNowSlotButtonsState(slot);
                        }
                        else if (state == State.NoSpacePopup)
                        {
                            MelvovexAudio.WEvent("button", 0, 1, 1);
                            long _temp = temp[slot].content;
                            long _timeStart = timeStart[slot].content;
                            int _tier = tier[slot].content;
                            int _originalSlots = originalSlots[slot].content;
                            bool _speedUpVideo = speedUpVideo[slot].content;

                            if (temp[slot].content > -1)
                            {
                                AddItemToSlot(noSpaceTier, noSpaceTemp, slot, noSpaceOriginalSlots, noSpaceSpeedUpVideo);
                            }

                            Back();
                            OpenBottleSequence(_tier, _temp);

                            UpdateBuyNowSlotButtonsState(slot);
                        }
                    }
                }
            }
        }
        else
        {
            // A locked slot opens the buy-slot popup only from the normal state.
            if (state == State.Normal)
            {
                MelvovexAudio.WEvent("button", 0, 1, 1);
                ShowPopupNewSlot();
            }
        }
    }

    /// <summary>
    /// Main action of the shared popup. In the time-left popup it speeds up the slot; in the
    /// no-space popup it opens the pending bottle; in the buy-slot popup it buys the next locked
    /// slot.
    /// </summary>
    public void OpenNowNormalPopup()
    {

        closeCooldown = 0.5f;
        if (state == State.TimeLeftPopup)
        {
            int _slot = slotInPopup;
            // The video path requires the slot to be unlocked and occupied, its end time still in
            // the future, a video offer stored, and that slot's video button visible.
            if (unlocked[_slot].content && temp[_slot].content > -1 && Belnoren.Tools.NowSeconds() < timeStart[_slot].content + temp[_slot].content && speedUpVideo[_slot].content == true && speedUpVideoButtons[_slot].activeSelf)
            {
                MelvovexAudio.WEvent("button", 0, 1, 1);

                if (Belnoren.Publi.ready)
                {
                    Belnoren.Publi.ShowRewardedAd(() =>
                    {
                        StaticAnalytics.SeenVideo(StaticAnalytics.VideoLocation.SpeedUpBottle, (int)temp[_slot].content);
                        BottleSystem.instance.BottleSpedUp();
                        DailySystem.QuestEvent(QuestType.SpeedUpBottle, 1);
                        Tutorial.instance.OpenNowBuyed();

                        Back();

                        OpenBottleSequence(tier[_slot].content, temp[_slot].content);
                        temp[_slot].SetValue(-1);
                        timeStart[_slot].SetValue(-1);
                        tier[_slot].SetValue(0);
                        originalSlots[_slot].SetValue(-1);
                        speedUpVideo[_slot].SetValue(false);
                        UnlockSlot(_slot);

                        UpdateBuyNowSlotButtonsState(_slot);
                    }, () => { Veil.instance.ActiveVeilWithTimer(5f); }, () => { Veil.instance.DisableVeil(); });
                }
                else
                {
                    UpdateBuyNowSlotButtons();
                }
            }
            else if (!CheckPriceForTime(temp[_slot].content - (Belnoren.Tools.NowSeconds() - timeStart[_slot].content), tier[_slot].content, originalSlots[_slot].content))
            {
                MelvovexAudio.WEvent("button", 0, 1, 1);
                redTextTimer = 1;
                UnityEngine.Events.UnityEvent call = new UnityEngine.Events.UnityEvent();
                call.AddListener(UpdateBuyNowPopupButton);
                GameControl.instance.OpenStore(Market.MarketSource.MoreResources).callbackList.Add(call);
            }
            else
            {
                // The price is paid for the remaining time at this moment, before Back closes the
                // popup. The slot is then opened and cleared in the same order as the other open
                // paths.
                long _cost = temp[_slot].content - (Belnoren.Tools.NowSeconds() - timeStart[_slot].content);
                PayPriceForTime(
                    temp[_slot].content - (Belnoren.Tools.NowSeconds() - timeStart[_slot].content),
                    tier[_slot].content,
                    originalSlots[_slot].content);
                BottleSystem.instance.BottleSpedUp();
                DailySystem.QuestEvent(QuestType.SpeedUpBottle, 1);
                Tutorial.instance.OpenNowBuyed();
                this.Back();

                OpenBottleSequence(tier[_slot].content, temp[_slot].content);
                temp[_slot].SetValue(-1);
                timeStart[_slot].SetValue(-1);
                tier[_slot].SetValue(0);
                originalSlots[_slot].SetValue(-1);
                speedUpVideo[_slot].SetValue(false);
                UnlockSlot(_slot);

                UpdateBuyNowSlotButtonsState(_slot);
            }
        }
        else if (state == State.NoSpacePopup)
        {
            // The pending bottle is opened directly and never takes a slot. CountBottle is called
            // here because AddItemToSlot, which normally counts, is skipped.
            if (noSpaceSpeedUpVideo && popupSpeedUpVideoButton.activeSelf)
            {
                MelvovexAudio.WEvent("button", 0, 1, 1);

                if (Belnoren.Publi.ready)
                {
                    Belnoren.Publi.ShowRewardedAd(() =>
                    {
                        StaticAnalytics.SeenVideo(StaticAnalytics.VideoLocation.SpeedUpBottle, 0);

                        BottleSystem.instance.BottleSpedUp();
                        DailySystem.QuestEvent(QuestType.SpeedUpBottle, 1);
                        Tutorial.instance.OpenNowBuyed();

                        Back();
                        OpenBottleSequence(noSpaceTier, noSpaceTemp);

                        CountBottle();

                        DailySystem.firstTierOneBottleDone.SetValue(true);
                    }, () => { Veil.instance.ActiveVeilWithTimer(5f); }, () => { Veil.instance.DisableVeil(); });
                }
                else
                {
                    // With no ad ready, the popup falls back to the paid buy-now button.
                    if (!popupBuyNowButton.activeSelf)
                    {
                        BubbleNotificationManager.dontShowBubbles = true;
                        popupBuyNowButton.SetActive(true);
                    }
                    if (popupSpeedUpVideoButton.activeSelf)
                    {
                        BubbleNotificationManager.dontShowBubbles = false;
                        popupSpeedUpVideoButton.SetActive(false);
                    }
                }
            }
            else if (!CheckPriceForTime(noSpaceTemp, noSpaceTier, noSpaceOriginalSlots))
            {
                MelvovexAudio.WEvent("button", 0, 1, 1);
                redTextTimer = 1;
                UnityEngine.Events.UnityEvent call = new UnityEngine.Events.UnityEvent();
                call.AddListener(UpdateTime);
                call.AddListener(UpdateBuyNowPopupButton);
                GameControl.instance.OpenStore(Market.MarketSource.MoreResources).callbackList.Add(call);
            }
            else
            {
                // Paying opens the pending bottle without placing it, and counts it the same way
                // as the video path.
                DailySystem.QuestEvent(QuestType.SpeedUpBottle, 1);
                this.Back();
                PayPriceForTime(noSpaceTemp, noSpaceTier, noSpaceOriginalSlots);
                BottleSystem.instance.BottleSpedUp();
                OpenBottleSequence(noSpaceTier, noSpaceTemp);

                CountBottle();
            }
        }
        else if (state == State.BuySlotPopup)
        {
            // Slots are bought with hardCoins; when short, the store opens on its MoreShells
            // source.
            if (GeneralStats.hardCoins.content < PriceForSlot())
            {
                MelvovexAudio.WEvent("button", 0, 1, 1);
                UnityEngine.Events.UnityEvent call = new UnityEngine.Events.UnityEvent();
                call.AddListener(UpdateBuyNowPopupButton);
                GameControl.instance.OpenStore(Market.MarketSource.MoreShells).callbackList.Add(call);
            }
            else
            {
                MelvovexAudio.WEvent("buy", 0, 1, 1);
                GeneralStats.AddHard(-PriceForSlot());
                // The first locked slot, scanning from 0, is the one bought, which matches the
                // order in which UpdateBuyNowSlotButtonsState offers unlock buttons.
                int slot = -1;

                for (int i = 0; i < 3; i++)
                {
                    if (!unlocked[i].content)
                    {
                        slot = i;
                        break;
                    }
                }

                UnlockSlot(slot);
                Back();
            }
        }
        // Rechecked after any action, since coins, slots or state may have changed.
        CheckParpadeo();
    }

    /// <summary>
    /// Price in coins to skip _time seconds of a tier-_type bottle.
    /// </summary>
    static int GetCoinsPrice(long _time, int _type, int _originalSlots)
    {
        float baseCoins = r_bottleBaseCoins[_type].content;

        // The bottle's coin value scales with the server multiplier, with originalSlots (at least
        // 1) and with tier + 1. Dividing it by the average timer length gives a coins-per-second
        // rate, and the remaining time is charged at that rate, rounded up. Example with base 40,
        // multiplier 1, tier 1 and originalSlots 0: 40×1×1×2 = 80. With min 1800 and max 5400 the
        // average is 3600, so 900 s left costs about 80/3600×900 = 20, rounded up.
        baseCoins *= BottleSystem.r_bottlePriceMult.content * Mathf.Max(1, _originalSlots) * (1 + _type);

        //La media de tiempo multiplicada por cuantos segundos quieres reducir == coins necesarias
        float time = (BottleSystem.r_bottleMaxTimes[_type].content + BottleSystem.r_bottleMinTimes[_type].content) * 0.5f;

        float coinsPerSecond = baseCoins / time;

        return Mathf.CeilToInt(_time * coinsPerSecond);
    }

    /// <summary>
    /// True when GeneralStats.coins covers the price for the given remaining time.
    /// </summary>
    public static bool CheckPriceForTime(long _totalTime, int _type, int _originalSlots)
    {
        int price = GetCoinsPrice(_totalTime, _type, _originalSlots);
        return price <= GeneralStats.coins.content;
    }

    /// <summary>
    /// Returns true for any input, so every caller here takes its coins branch and shows the coins
    /// icon.
    /// </summary>
    public static bool PriceCurrencyIsCoins(long totalTime)
    {
        return true;
    }

    public static int PriceForTime(long _totalTime, int _type, int _originalSlots)
    {
        int price = GetCoinsPrice(_totalTime, _type, _originalSlots);
        return price;
    }

    /// <summary>
    /// Plays the purchase sound, reports the purchase, and subtracts the coin price from
    /// GeneralStats.coins. It does not check affordability; callers run CheckPriceForTime first.
    /// </summary>
    public static void PayPriceForTime(long _totalTime, int _type, int _originalSlots)
    {
        MelvovexAudio.WEvent("buy", 0, 1, 1);
        int price = GetCoinsPrice(_totalTime, _type, _originalSlots);

        StaticAnalytics.BoughtBottle(_type, (int)_totalTime, price);
        GeneralStats.AddCoins(-price);
    }

    /// <summary>
    /// With slot 0 always unlocked, the second slot costs 5 and the third costs 10.
    /// </summary>
    private int PriceForSlot()
    {
        if (!unlocked[1].content)
        {
            return 5;
        }
        else
        {
            return 10;
        }
    }

    /// <summary>
    /// Shows the countdown popup for an occupied slot. If that slot has a video offer and an ad is
    /// ready, the video button replaces the buy-now button.
    /// </summary>
    public void ShowPopupForSlot(int slot)
    {
        closeCooldown = 0.5f;
        Suscribe();
        UIController.instance.ChangeState(UIState.PopUp);
        state = State.TimeLeftPopup;
        slotInPopup = slot;
        BubbleNotificationManager.dontShowBubbles = true;
        popup.SetActive(true);
        popup.transform.SetParent(popupBackwards);

        if (throwButton.activeSelf) throwButton.SetActive(false);

        if (speedUpVideo[slot].content && Belnoren.Publi.ready)
        {
            if (popupBuyNowButton.activeSelf) popupBuyNowButton.SetActive(false);
            if (!popupSpeedUpVideoButton.activeSelf) popupSpeedUpVideoButton.SetActive(true);
        }
        else
        {
            if (!popupBuyNowButton.activeSelf) popupBuyNowButton.SetActive(true);
            if (popupSpeedUpVideoButton.activeSelf) popupSpeedUpVideoButton.SetActive(false);
        }

        if (popupUnlockNowButton.activeSelf) popupUnlockNowButton.SetActive(false);

        if (!popupCloseButton.activeSelf) popupCloseButton.SetActive(true);

        // Tutorial phase 6 hides the close button, and Back also ignores that phase, so the player
        // must act on the bottle.
        if (GeneralStats.tutorialPhase.content == 6)
            popupCloseButton.SetActive(false);

        // In tutorial phases 11 and 12 the buy-now button is hidden regardless of the video choice
        // above.
        if (GeneralStats.tutorialPhase.content == 11 || GeneralStats.tutorialPhase.content == 12)
            popupBuyNowButton.SetActive(false);

        popupTimeBar.color = popupTimeBarColor;
        popupTitle.text = Localization.GetText("boat_slots", 2);
        popupText.text = Localization.GetText("boat_slots", 3);
        popupText.color = normalTextColor;

        // The sprite is indexed by the stored tier, so bottleSprites needs an entry for every tier
        // that can be saved.
        popupItem.sprite = bottleSprites[tier[slot].content];
        popupBackground.color = new Color(popupBackground.color.r, popupBackground.color.g, popupBackground.color.b, 0f);

        if (!popupTimeGO.activeSelf) popupTimeGO.SetActive(true);
        UpdateTime();
        UpdateBuyNowSlotButtons();
    }

    public Transform normalSlotsParent, noSpaceSlotsParent;

    /// <summary>
    /// Shows the popup for a bottle that found no free slot. The lower HUD is hidden and the slot
    /// strip is enlarged under the popup, so the slots themselves act as swap, pay and unlock
    /// targets.
    /// </summary>
    public void ShowNoSpacePopup()
    {
        closeCooldown = 0.5f;
        Suscribe();
        UIController.instance.ChangeState(UIState.PopUp);
        state = State.NoSpacePopup;

        if (UIController.instance.lowerHUD.position.y < 10)
            UIController.instance.lowerHUD.position = UIController.ifcHidden;

        BubbleNotificationManager.dontShowBubbles = true;
        popup.SetActive(true);
        popup.transform.SetParent(popupForward);
        // The strip is moved to the no-space parent here; ChangeSlotsSize(true) below also resizes
        // it.
        slots.transform.SetParent(noSpaceSlotsParent);

        if (!throwButton.activeSelf) throwButton.SetActive(true);

        if (noSpaceSpeedUpVideo && Belnoren.Publi.ready)
        {
            if (popupBuyNowButton.activeSelf) popupBuyNowButton.SetActive(false);
            if (!popupSpeedUpVideoButton.activeSelf) popupSpeedUpVideoButton.SetActive(true);
        }
        else
        {
            if (!popupBuyNowButton.activeSelf) popupBuyNowButton.SetActive(true);
            if (popupSpeedUpVideoButton.activeSelf) popupSpeedUpVideoButton.SetActive(false);
        }

        if (popupUnlockNowButton.activeSelf) popupUnlockNowButton.SetActive(false);
        // There is no close button here: the player leaves through the throw button or a slot
        // action, and BackgroundButton ignores this state.
        if (popupCloseButton.activeSelf) popupCloseButton.SetActive(false);

        popupTimeBar.color = popupTimeBarColorRed;
        popupTitle.text = Localization.GetText("boat_slots", 2);
        // The bar is drawn full because the pending bottle's timer has not started.
        popupTimeBarGO.transform.localScale = new Vector3(1, popupTimeBarGO.transform.localScale.y, popupTimeBarGO.transform.localScale.z);

        popupCoinsCurrency.SetActive(PriceCurrencyIsCoins(noSpaceTemp));
        popupShellsCurrency.SetActive(!PriceCurrencyIsCoins(noSpaceTemp));

        popupBuyText.text = PriceForTime(noSpaceTemp, noSpaceTier, noSpaceOriginalSlots).ToString();
        popupTimeText.text = GeneralStats.TimeLeftToString(noSpaceTemp);
        popupBuyText.color = CheckPriceForTime(noSpaceTemp, noSpaceTier, noSpaceOriginalSlots) ? Color.white : Color.red;

        popupText.text = Localization.GetText("boat_slots", 4);
        popupText.color = redTextColor;

        popupItem.sprite = bottleSprites[noSpaceTier];
        popupBackground.color = new Color(popupBackground.color.r, popupBackground.color.g, popupBackground.color.b, 0f);

        if (!popupTimeGO.activeSelf) popupTimeGO.SetActive(true);

        ChangeSlotsSize(true);
        UpdateBuyNowSlotButtons();

        CheckParpadeo();
    }

    /// <summary>
    /// Chooses at most one button to pulse and resets the scale of the others. The choice depends
    /// on the popup state, the player's coins and hardCoins, and each slot's timer.
    /// </summary>
    public void CheckParpadeo()
    {
        // Every call starts from no pulse and yellow unlock backgrounds, so a target that is no
        // longer valid stops pulsing.
        parpadeoIndex = -1;
        for (int i = 0; i < 3; i++)
        {
            unlockButtonBackground[i].color = yellowBackgroundColor;
        }

        if (state == State.NoSpacePopup)
        {
            bool breakFor = false;
            bool isCoins = false;
            int leastPrice = int.MaxValue;
            bool priceCurrencyIsCoins = PriceCurrencyIsCoins(noSpaceTemp);
            int price = PriceForTime(noSpaceTemp, noSpaceTier, noSpaceOriginalSlots);
            // The popup buy-now button (index 4) is the first candidate if its price is
            // affordable, and that price becomes the one to beat.
            if (priceCurrencyIsCoins)
            {
                if (price <= GeneralStats.coins.content)
                {
                    leastPrice = price;
                    parpadeoIndex = 4;
                    isCoins = true;
                }
            }
            else
            {
                if (price <= GeneralStats.hardCoins.content)
                {
                    leastPrice = price;
                    parpadeoIndex = 4;
                }
            }

            // Counting slots compete on price: a cheaper affordable one takes over. The loop stops
            // early only when a finished slot is found.
            for (int i = 0; i < 3 && !breakFor; i++)
            {
                if (unlocked[i].content)
                {
                    if (temp[i].content > 0)
                    {
                        // A counting slot with a visible video offer wins at price 0, so no later
                        // paid slot can beat it, though a later video slot replaces it.
                        if (Belnoren.Tools.NowSeconds() < timeStart[i].content + temp[i].content && speedUpVideo[i].content && speedUpVideoButtons[i].activeSelf)
                        {
                            parpadeoIndex = i;
                            isCoins = true;
                            leastPrice = 0;
                        }
                        else if (Belnoren.Tools.NowSeconds() < timeStart[i].content + temp[i].content)
                        {
                            bool priceCurrencyItemIsCoins = PriceCurrencyIsCoins(temp[i].content - (Belnoren.Tools.NowSeconds() - timeStart[i].content));
                            int itemPrice = PriceForTime(temp[i].content - (Belnoren.Tools.NowSeconds() - timeStart[i].content), tier[i].content, originalSlots[i].content);

                            if (priceCurrencyItemIsCoins)
                            {
                                if (isCoins)
                                {
                                    if (leastPrice > itemPrice && itemPrice <= GeneralStats.coins.content)
                                    {
                                        leastPrice = itemPrice;
                                        parpadeoIndex = i;
                                    }
                                }
                                else
                                {
                                    if (itemPrice <= GeneralStats.coins.content)
                                    {
                                        isCoins = true;
                                        parpadeoIndex = i;
                                        leastPrice = itemPrice;
                                    }
                                }
                            }
                            else
                            {
                                if (!isCoins)
                                {
                                    if (leastPrice > itemPrice && itemPrice <= GeneralStats.hardCoins.content)
                                    {
                                        leastPrice = itemPrice;
                                        parpadeoIndex = i;
                                    }
                                }
                            }
                        }
                        else
                        {
                            breakFor = true;
                            parpadeoIndex = -1;
                        }
                    }
                }
                else
                {
                    if (!isCoins)
                    {
                        int unlockPrice = this.PriceForSlot();
                        if (leastPrice > unlockPrice && unlockPrice <= GeneralStats.hardCoins.content)
                        {
                            leastPrice = unlockPrice;
                            parpadeoIndex = i;
                        }
                    }
                }
            }
        }
        else if (state == State.TimeLeftPopup)
        {
            if (GeneralStats.hardCoins.content >= PriceForTime(temp[slotInPopup].content - (Belnoren.Tools.NowSeconds() - timeStart[slotInPopup].content), tier[slotInPopup].content, originalSlots[slotInPopup].content)
                || (speedUpVideo[slotInPopup].content && popupSpeedUpVideoButton.activeSelf))
            {
                parpadeoIndex = 4;
            }
        }
        else if (UIController.uiState == UIState.Main || UIController.uiState == UIState.PopUp || UIController.uiState == UIState.Menu)
        {
            bool breakFor = false;
            for (int i = 0; i < 3 && !breakFor; i++)
            {
                if (!unlocked[i].content && GeneralStats.hardCoins.content >= PriceForSlot())
                {
                    parpadeoIndex = i;
                    unlockButtonBackground[i].color = yellowBackgroundColor;
                    breakFor = true;
                }
                else if (Belnoren.Tools.NowSeconds() < timeStart[i].content + temp[i].content && speedUpVideo[i].content && speedUpVideoButtons[i].activeSelf)
                {
                    parpadeoIndex = i;
                }
            }
        }

        // Buttons not chosen are reset to scale 1, so a pulse stopped mid-swing does not leave
        // them enlarged or shrunk.
        for (int i = 0; i < 3; i++)
        {
            if (parpadeoIndex != i)
            {
                buttonScaler[i].parent.localScale = Vector3.one;
            }
        }

        if (parpadeoIndex != 4)
        {
            popupBuyNowButton.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Recolors the popup price red or white for the current state. The store-opening paths
    /// register it as a callback for when the player returns.
    /// </summary>
    public void UpdateBuyNowPopupButton()
    {
        if (state == State.NoSpacePopup)
        {
            popupBuyText.color = CheckPriceForTime(noSpaceTemp, noSpaceTier, noSpaceOriginalSlots) ? Color.white : Color.red;
        }
        else if (state == State.BuySlotPopup)
        {
            if (GeneralStats.hardCoins.content < PriceForSlot())
            {
                popupUnlockPrice.color = Color.red;
            }
            else
            {
                popupUnlockPrice.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Handles the per-slot buy-now and unlock-now buttons. In the no-space popup each button
    /// swaps, pays, or unlocks to place the pending bottle; in any other state the tap is treated
    /// as a plain slot tap.
    /// </summary>
    public void BuyNowButton(int i)
    {
        // Slot 0 always responds; slots 1 and 2 ignore taps while Tutorial.veilActive is true.
        // Because && binds tighter than ||, each veil check applies only to its own slot.
        if (i == 0 || i == 1 && !Tutorial.veilActive || i == 2 && !Tutorial.veilActive)
        {
            long t = Belnoren.Tools.NowSeconds();

            if (state == State.NoSpacePopup)
            {
                // The conditions below are checked in order: video offer, unaffordable,
                // affordable, finished, locked. Only the first that matches runs.
                if (unlocked[i].content && temp[i].content > -1 && t < timeStart[i].content + temp[i].content
                    && speedUpVideo[i].content == true && speedUpVideoButtons[i].activeSelf)
                {

                    MelvovexAudio.WEvent("button", 0, 1, 1);

                    if (Belnoren.Publi.ready)
                    {
                        Belnoren.Publi.ShowRewardedAd(() =>
                        {
                            StaticAnalytics.SeenVideo(StaticAnalytics.VideoLocation.SpeedUpBottle, (int)temp[i].content);
                            BottleSystem.instance.BottleSpedUp();
                            DailySystem.QuestEvent(QuestType.SpeedUpBottle, 1);

                            long _temp = temp[i].content;
                            long _timeStart = timeStart[i].content;
                            int _tier = tier[i].content;
                            int _originalSlots = originalSlots[i].content;
                            bool _speedUpVideo = speedUpVideo[i].content;

                            if (temp[i].content > -1)
                            {
                                AddItemToSlot(noSpaceTier, noSpaceTemp, i, noSpaceOriginalSlots, noSpaceSpeedUpVideo);
                            }

                            Back();
                            OpenBottleSequence(_tier, _temp);

                            UpdateBuyNowSlotButtonsState(i);
                        }, () => { Veil.instance.ActiveVeilWithTimer(5f); }, () => { Veil.instance.DisableVeil(); });
                    }
                    else
                    {
                        UpdateBuyNowSlotButtons();
                    }
                }
                else if (unlocked[i].content && temp[i].content > -1 && t < timeStart[i].content + temp[i].content
                && !CheckPriceForTime(temp[i].content - (t - timeStart[i].content), tier[i].content, originalSlots[i].content))
                {
                    MelvovexAudio.WEvent("button", 0, 1, 1);
                    redTextTimerSlots[i] = 1;
                    UnityEngine.Events.UnityEvent call = new UnityEngine.Events.UnityEvent();
                    call.AddListener(UpdateTime);
                    call.AddListener(UpdateBuyNowPopupButton);
                    GameControl.instance.OpenStore(Market.MarketSource.MoreResources).callbackList.Add(call);
                }
                else if (unlocked[i].content && temp[i].content > -1 &&
                t < timeStart[i].content + temp[i].content
                && CheckPriceForTime(temp[i].content - (t - timeStart[i].content), tier[i].content, originalSlots[i].content))
                {
                    PayPriceForTime(
                        temp[i].content - (t - timeStart[i].content),
                        tier[i].content,
                        originalSlots[i].content);
                    BottleSystem.instance.BottleSpedUp();
                    DailySystem.QuestEvent(QuestType.SpeedUpBottle, 1);

                    long _temp = temp[i].content;
                    long _timeStart = timeStart[i].content;
                    int _tier = tier[i].content;
                    int _originalSlots = originalSlots[i].content;
                    bool _speedUpVideo = speedUpVideo[i].content;

                    if (temp[i].content > -1)
                    {
                        AddItemToSlot(noSpaceTier, noSpaceTemp, i, noSpaceOriginalSlots, noSpaceSpeedUpVideo);
                    }

                    Back();
                    OpenBottleSequence(_tier, _temp);

                    UpdateBuyNowSlotButtonsState(i);
                }
                else if (unlocked[i].content && temp[i].content > -1 && t >= timeStart[i].content + temp[i].content)
                {
                    MelvovexAudio.WEvent("button", 0, 1, 1);
                    long _temp = temp[i].content;
                    long _timeStart = timeStart[i].content;
                    int _tier = tier[i].content;
                    int _originalSlots = originalSlots[i].content;
                    bool _speedUpVideo = speedUpVideo[i].content;
                    if (temp[i].content > -1)
                    {
                        AddItemToSlot(noSpaceTier, noSpaceTemp, i, noSpaceOriginalSlots, noSpaceSpeedUpVideo);
                    }

                    Back();
                    OpenBottleSequence(_tier, _temp);

                    UpdateBuyNowSlotButtonsState(i);
                }
                else if (unlocked[i].content == false)
                {
                    if (GeneralStats.hardCoins.content >= PriceForSlot())
                    {
                        MelvovexAudio.WEvent("buy", 0, 1, 1);
                        GeneralStats.AddHard(-PriceForSlot());
                        UnlockSlot(i);

                        AddItemToSlot(noSpaceTier, noSpaceTemp, i, noSpaceOriginalSlots, noSpaceSpeedUpVideo);
                        Back();
                    }
                    else
                    {
                        MelvovexAudio.WEvent("button", 0, 1, 1);
                        UnityEngine.Events.UnityEvent call = new UnityEngine.Events.UnityEvent();
                        call.AddListener(UpdateTime);
                        call.AddListener(UpdateBuyNowPopupButton);
                        GameControl.instance.OpenStore(Market.MarketSource.MoreShells).callbackList.Add(call);
                    }
                }
            }
            else
            {
                // Outside the no-space popup, these buttons act as a normal slot tap.
                SlotButton(i);
            }
        }
    }

    /// <summary>
    /// Picks one prize for the _num-th reward of a tier-_type bottle, where _num runs from 0 to
    /// _type in OpenBottleSequence.
    /// </summary>
    private static BottleReward GetReward(int _type, int _num)
    {
        BottleReward reward;
        reward = new BottleReward();
        reward.skin = GeneralStats.GetRandomLockedSkin(true);

        // Draws wood, coins or skin using the server weights; wood and coin weights are scaled by
        // Fishing's multipliers. The skin weight is 0 when GetRandomLockedSkin returned null.
        int i = Fishing.GetProbArray(new float[] { r_bottleWoodProbabilities[_type].content * Fishing.WoodProbMultiplier(), r_bottleCoinProbabilities[_type].content * Fishing.CoinProbMultiplier(), reward.skin != null ? r_bottleSkinProbabilities[_type].content : 0 });

        // For the first prize of a bottle, a skin is forced while any of the first four
        // firstFishedSkins entries is still negative.
        if (_num == 0)
        {
            if (GeneralStats.firstFishedSkins.prefs[0].content < 0 || GeneralStats.firstFishedSkins.prefs[1].content < 0 || GeneralStats.firstFishedSkins.prefs[2].content < 0 || GeneralStats.firstFishedSkins.prefs[3].content < 0)
            {
                i = 2;
            }
        }

        reward.type = GeneralStats.RewardType.Coins;
        switch (i)
        {
            case 0: reward.type = GeneralStats.RewardType.Wood; break;
            case 1: reward.type = GeneralStats.RewardType.Coins; break;
            case 2: reward.type = GeneralStats.RewardType.Skin; break;
        }

        // The last prize becomes a skin when a locked skin exists, in two cases: it is the third
        // prize of a tier-2 bottle, or the first-skin bottle or the video bonus is still pending.
        // Whichever of those one-time flags applied is cleared here.
        if ((_type == 2 && _num == 2) || ((!DailySystem.firstBottleWithSkinDone.content || hasRewardForFistBottleWithVideo) && _type == _num))
        {
            reward.type = reward.skin == null ? reward.type : GeneralStats.RewardType.Skin;
            if (!DailySystem.firstBottleWithSkinDone.content)
            {
                DailySystem.firstBottleWithSkinDone.SetValue(true);
            }

            if (hasRewardForFistBottleWithVideo)
            {
                hasRewardForFistBottleWithVideo = false;
                DailySystem.firstBottleWithSkinDone.SetValue(true);
            }
        }

        int mainQty = 0;
        switch (reward.type)
        {
            case GeneralStats.RewardType.Wood: mainQty = r_bottleBaseWood[_type].content; break;
            case GeneralStats.RewardType.Coins: mainQty = r_bottleBaseCoins[_type].content; break;
            case GeneralStats.RewardType.Skin: mainQty = 1; break;
        }

        // int Random.Range excludes its max, so the quantity is uniform from floor(0.9m) to
        // ceil(1.1m). For m = 40 that gives 36 to 44; for a skin, m = 1 gives 0 to 2.
        reward.qty = UnityEngine.Random.Range(Mathf.FloorToInt(mainQty * 0.9f), Mathf.CeilToInt(mainQty * 1.1f) + 1);
        if (reward.type == GeneralStats.RewardType.Coins || reward.type == GeneralStats.RewardType.Wood) reward.qty *= GeneralStats.NPCsMultiplier();
        return reward;
    }

    /// <summary>
    /// Returns a copy of the reward. In tutorial phases 7 and 14 the type is forced to Skin, and
    /// phases 7, 12 and 14 notify the tutorial that a bottle was opened.
    /// </summary>
    private static BottleReward GetRewardTuto(BottleReward _reward)
    {
        BottleReward reward;
        reward = new BottleReward();

        reward.type = _reward.type;
        reward.qty = _reward.qty;
        reward.skin = _reward.skin;
        if (GeneralStats.tutorialPhase.content == 7)
        {
            Tutorial.instance.BottleOppened();
            reward.type = GeneralStats.RewardType.Skin;
        }
        else if (GeneralStats.tutorialPhase.content == 12)
        {
            Tutorial.instance.BottleOppened();
        }
        else if (GeneralStats.tutorialPhase.content == 14)
        {
            Tutorial.instance.BottleOppened();
            reward.type = GeneralStats.RewardType.Skin;
        }

        return reward;
    }

    /// <summary>
    /// Opens a bottle of tier _bottleType, which yields _bottleType + 1 prizes (tier 2 gives
    /// three). Stats are credited immediately, while each prize's popup is only queued into
    /// actionBottle, which this method builds but does not invoke; the bottle animation is started
    /// at the end.
    /// </summary>
    public void OpenBottleSequence(int _bottleType, long _temp)
    {
        StaticAnalytics.OpenBottle(_bottleType);
        DailySystem.QuestEvent(QuestType.OpenBottle, 1);

        BubbleNotificationManager.dontShowBubbles = true;
        GeneralStats.openedBottles.SetValue(GeneralStats.openedBottles.content + 1);
        GCenter.CalcPercents(0);
        // actionBottle is reset so only this bottle's popups are queued. prizesLeft counts down
        // once per popup shown.
        actionBottle = null;
        prizesLeft = _bottleType + 1;
        for (int i = 0; i <= _bottleType; i++)
        {

            // r is declared inside the loop, so each lambda captures that iteration's reward
            // rather than the last one.
            BottleReward r = GetReward(_bottleType, i);
            r = GetRewardTuto(r);
            switch (r.type)
            {
                case GeneralStats.RewardType.Coins:
                    GeneralStats.AddCoins(r.qty);
                    actionBottle += () =>
                    {
                        UIController.instance.queue.Add(() =>
                        {
                            prizesLeft--;
                            MelvovexAudio.WEvent("popup", 0, 1, 1);
                            PopupPool.Instance.ReusePopup<FishingPopup>().Money(r.qty, FishingPopup.RewardLocation.Bottle);
                        });
                        UIController.doInterstitial = true;
                        UIController.interstitialLocation = "lc12";
                    };
                    break;
                case GeneralStats.RewardType.Wood:
                    GeneralStats.AddWood(r.qty);
                    actionBottle += () =>
                    {
                        UIController.instance.queue.Add(() =>
                        {
                            prizesLeft--;
                            MelvovexAudio.WEvent("popup", 0, 1, 1);
                            PopupPool.Instance.ReusePopup<FishingPopup>().Wood(r.qty, FishingPopup.RewardLocation.Bottle);
                        });
                        UIController.doInterstitial = true;
                        UIController.interstitialLocation = "lc13";
                    };
                    break;
                case GeneralStats.RewardType.Shell:
                    GeneralStats.AddHard(r.qty);
                    actionBottle += () =>
                    {
                        UIController.instance.queue.Add(() =>
                        {
                            prizesLeft--;
                            MelvovexAudio.WEvent("popup", 0, 1, 1);
                            PopupPool.Instance.ReusePopup<FishingPopup>().HardMoney(r.qty);
                        });
                        UIController.doInterstitial = true;
                        UIController.interstitialLocation = "lc10";
                    };
                    break;
                case GeneralStats.RewardType.Skin:
                    r.skin.AddOne();
                    actionBottle += () =>
                    {
                        // Until the sixth firstFishedSkins entry is set, the skin's index fills
                        // the first negative entry. Those entries also drive the forced skin in
                        // GetReward.
                        if (GeneralStats.firstFishedSkins.prefs[5].content < 0)
                        {
                            for (int j = 0; j < GeneralStats.firstFishedSkins.prefs.Length; j++)
                            {
                                PrefInt pf = GeneralStats.firstFishedSkins.prefs[j];
                                if (pf.content < 0)
                                {
                                    pf.SetValue(r.skin.index);
                                    break;
                                }
                            }
                        }
                        // newSkin is read when actionBottle runs, after r.skin.AddOne above.
                        bool newSkin = r.skin.state.content == -1;
                        GeneralStats.newCatsAndSkins.SetValue(GeneralStats.newCatsAndSkins.content + 1);
                        UIController.instance.queue.Add(() =>
                        {
                            MelvovexAudio.WEvent("popup", 0, 1, 1);
                            prizesLeft--;
                            PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(r.skin, newSkin, true, false);
                        });

                        // 86400 is one day in seconds. The rate popup is queued only for a new
                        // skin, and the same test runs again when its queue item is reached, so
                        // changes made in between are respected. Otherwise an interstitial is
                        // flagged instead.
                        if (newSkin && GeneralStats.lastRateShowed.content + 86400 < Belnoren.Tools.NowSeconds() && !GeneralStats.dontShowAgainRate.content && GeneralStats.newCatsAndSkins.content >= 5 && GeneralStats.idSkins[172].state.content == (int)GeneralStats.State.FREE)
                        {
                            UIController.instance.queue.Add(() =>
                            {
                                if (GeneralStats.lastRateShowed.content + 86400 < Belnoren.Tools.NowSeconds() && !GeneralStats.dontShowAgainRate.content && GeneralStats.newCatsAndSkins.content >= 5 && GeneralStats.idSkins[172].state.content == (int)GeneralStats.State.FREE)
                                {
                                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                                    PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
                                }
                            });
                        }
                        else
                        {
                            UIController.doInterstitial = true;
                            UIController.interstitialLocation = "lc11";
                        }
                    };
                    break;
            }
        }

        GameControl.instance.StartBottleAnimation(2, _bottleType, GeneralStats.currentZone.content);
    }

    /// <summary>
    /// One prize: its type, its quantity, and the skin, which may be null when no locked skin was
    /// available.
    /// </summary>
    private struct BottleReward
    {
        public GeneralStats.RewardType type;
        public int qty;
        public SkinMeta skin;
    }

    /// <summary>
    /// Repairs an unlocked slot that has a start time but a negative tier: it becomes a tier-0
    /// bottle with a 1-second timer, so Load finds it already finished and ready to open.
    /// </summary>
    internal void CheckOldBottles()
    {
        for (int i = 0; i < unlocked.Length; i++)
        {
            if (unlocked[i].content && timeStart[i].content > 0 && tier[i].content < 0)
            {
                tier[i].SetValue(0);
                temp[i].SetValue(1);
            }
        }
    }

    /// <summary>
    /// Server-tunable values, one per tier index 0 to 2, shared by all instances and read by
    /// GetReward and GetCoinsPrice.
    /// </summary>
    static ServerInt[] r_bottleBaseCoins, r_bottleBaseWood;
    static ServerFloat[] r_bottleCoinProbabilities, r_bottleWoodProbabilities, r_bottleSkinProbabilities;

    /// <summary>
    /// Builds the arrays only while r_bottleBaseCoins is null; each entry pairs a server key with
    /// its default.
    /// </summary>
    static void LoadServerVars()
    {
        if (r_bottleBaseCoins == null)
        {
            r_bottleBaseCoins = new ServerInt[] {
                new ServerInt("bottleBaseCoins0", 40, ServerConfigs.ProviderType.Any),
                new ServerInt("bottleBaseCoins1", 40, ServerConfigs.ProviderType.Any),
                new ServerInt("bottleBaseCoins2", 40, ServerConfigs.ProviderType.Any),
            };
            r_bottleBaseWood = new ServerInt[] {
                new ServerInt("bottleBaseWood0", 40, ServerConfigs.ProviderType.Any),
                new ServerInt("bottleBaseWood1", 40, ServerConfigs.ProviderType.Any),
                new ServerInt("bottleBaseWood2", 40, ServerConfigs.ProviderType.Any),
            };
            r_bottleCoinProbabilities = new ServerFloat[] {
                new ServerFloat("bottleCoinProb0", 0.375f, ServerConfigs.ProviderType.Any),
                new ServerFloat("bottleCoinProb1", 0.375f, ServerConfigs.ProviderType.Any),
                new ServerFloat("bottleCoinProb2", 0.375f, ServerConfigs.ProviderType.Any),
            };
            r_bottleWoodProbabilities = new ServerFloat[] {
                new ServerFloat("bottleWoodProb0", 0.375f, ServerConfigs.ProviderType.Any),
                new ServerFloat("bottleWoodProb1", 0.375f, ServerConfigs.ProviderType.Any),
                new ServerFloat("bottleWoodProb2", 0.375f, ServerConfigs.ProviderType.Any),
            };
            r_bottleSkinProbabilities = new ServerFloat[] {
                new ServerFloat("bottleSkinProb0", 0.25f, ServerConfigs.ProviderType.Any),
                new ServerFloat("bottleSkinProb1", 0.25f, ServerConfigs.ProviderType.Any),
                new ServerFloat("bottleSkinProb2", 0.25f, ServerConfigs.ProviderType.Any),
            };
        }
    }

    /// <summary>
    /// Number of prize popups from the last OpenBottleSequence that have not yet been shown.
    /// </summary>
    public static int prizesLeft = 0;

    /// <summary>
    /// Filled by OpenBottleSequence with one delegate per prize, each of which queues that prize's
    /// popup on UIController.instance.queue.
    /// </summary>
    public static System.Action actionBottle;

    /// <summary>
    /// Shows exactly the right buttons for one slot based on lock status, timer and state. Each
    /// SetActive call is guarded by activeSelf, so only real changes touch the objects.
    /// </summary>
    private void UpdateBuyNowSlotButtonsState(int i)
    {
        // The idle bob is cleared first and re-enabled only in the finished branch.
        bottleAnims[i] = false;
        if (unlocked[i].content)
        {
            long t = Belnoren.Tools.NowSeconds();

            // Counting: the no-space popup shows a price (buy-now or video) for swapping; other
            // states show speed-up or video.
            if (temp[i].content > -1 && t < timeStart[i].content + temp[i].content)
            {
                if (state == State.NoSpacePopup)
                {
                    if (openButtons[i].activeSelf) openButtons[i].SetActive(false);
                    shines[i].enabled = false;
                    if (unlockNowButtons[i].activeSelf) unlockNowButtons[i].SetActive(false);
                    if (unlockButtons[i].activeSelf) unlockButtons[i].SetActive(false);
                    if (speedUpButtons[i].activeSelf) speedUpButtons[i].SetActive(false);

                    if (speedUpVideo[i].content && Belnoren.Publi.ready)
                    {
                        if (buyNowButtons[i].activeSelf) buyNowButtons[i].SetActive(false);
                        if (!speedUpVideoButtons[i].activeSelf) speedUpVideoButtons[i].SetActive(true);
                    }
                    else
                    {
                        if (!buyNowButtons[i].activeSelf) buyNowButtons[i].SetActive(true);
                        if (speedUpVideoButtons[i].activeSelf) speedUpVideoButtons[i].SetActive(false);
                    }

                    // The price is for this slot's remaining time; red means the player's coins
                    // cannot cover it.
                    buyNowButtonsText[i].color = CheckPriceForTime(temp[i].content - (t - timeStart[i].content), tier[i].content, originalSlots[i].content) ? Color.white : redNumberColor;

                    buyNowButtonsCoinsCurrency[i].SetActive(PriceCurrencyIsCoins(temp[i].content - (t - timeStart[i].content)));
                    buyNowButtonsShellsCurrency[i].SetActive(!PriceCurrencyIsCoins(temp[i].content - (t - timeStart[i].content)));

                    buyNowButtonsText[i].text = PriceForTime(temp[i].content - (t - timeStart[i].content), tier[i].content, originalSlots[i].content).ToString();
                }
                else
                {
                    if (buyNowButtons[i].activeSelf) buyNowButtons[i].SetActive(false);
                    if (openButtons[i].activeSelf) openButtons[i].SetActive(false);
                    shines[i].enabled = false;
                    if (unlockNowButtons[i].activeSelf) unlockNowButtons[i].SetActive(false);
                    if (unlockButtons[i].activeSelf) unlockButtons[i].SetActive(false);

                    if (speedUpVideo[i].content && Belnoren.Publi.ready)
                    {
                        if (speedUpButtons[i].activeSelf) speedUpButtons[i].SetActive(false);
                        if (!speedUpVideoButtons[i].activeSelf) speedUpVideoButtons[i].SetActive(true);
                    }
                    else
                    {
                        if (!speedUpButtons[i].activeSelf) speedUpButtons[i].SetActive(true);
                        if (speedUpVideoButtons[i].activeSelf) speedUpVideoButtons[i].SetActive(false);
                    }
                }
            }
            else if (temp[i].content > -1 && t >= timeStart[i].content + temp[i].content)
            {
                if (buyNowButtons[i].activeSelf) buyNowButtons[i].SetActive(false);
                if (!openButtons[i].activeSelf) openButtons[i].SetActive(true);
                shines[i].enabled = true;
                if (unlockNowButtons[i].activeSelf) unlockNowButtons[i].SetActive(false);
                if (unlockButtons[i].activeSelf) unlockButtons[i].SetActive(false);
                if (speedUpButtons[i].activeSelf) speedUpButtons[i].SetActive(false);
                if (speedUpVideoButtons[i].activeSelf) speedUpVideoButtons[i].SetActive(false);
                bottleAnims[i] = true;
            }
            else
            {
                if (buyNowButtons[i].activeSelf) buyNowButtons[i].SetActive(false);
                if (openButtons[i].activeSelf) openButtons[i].SetActive(false);
                shines[i].enabled = false;
                if (unlockNowButtons[i].activeSelf) unlockNowButtons[i].SetActive(false);
                if (unlockButtons[i].activeSelf) unlockButtons[i].SetActive(false);
                if (speedUpButtons[i].activeSelf) speedUpButtons[i].SetActive(false);
                if (speedUpVideoButtons[i].activeSelf) speedUpVideoButtons[i].SetActive(false);
            }
        }
        else if (i == 0 || (i == 1 && unlocked[i - 1].content) || (i == 2 && unlocked[i - 1].content))
        {
            if (state == State.NoSpacePopup)
            {
                if (buyNowButtons[i].activeSelf) buyNowButtons[i].SetActive(false);
                if (openButtons[i].activeSelf) openButtons[i].SetActive(false);
                shines[i].enabled = false;
                if (!unlockNowButtons[i].activeSelf) unlockNowButtons[i].SetActive(true);
                if (unlockButtons[i].activeSelf) unlockButtons[i].SetActive(false);
                if (speedUpButtons[i].activeSelf) speedUpButtons[i].SetActive(false);
                if (speedUpVideoButtons[i].activeSelf) speedUpVideoButtons[i].SetActive(false);

                unlockNowButtonsText[i].text = this.PriceForSlot().ToString();

                if (GeneralStats.hardCoins.content < this.PriceForSlot())
                {
                    unlockNowButtonsText[i].color = Color.red;
                }
                else
                {
                    unlockNowButtonsText[i].color = Color.white;
                }
            }
            else
            {
                if (buyNowButtons[i].activeSelf) buyNowButtons[i].SetActive(false);
                if (openButtons[i].activeSelf) openButtons[i].SetActive(false);
                shines[i].enabled = false;
                if (unlockNowButtons[i].activeSelf) unlockNowButtons[i].SetActive(false);
                if (!unlockButtons[i].activeSelf) unlockButtons[i].SetActive(true);
                if (speedUpButtons[i].activeSelf) speedUpButtons[i].SetActive(false);
                if (speedUpVideoButtons[i].activeSelf) speedUpVideoButtons[i].SetActive(false);
            }
        }
        else
        {
            if (buyNowButtons[i].activeSelf) buyNowButtons[i].SetActive(false);
            if (openButtons[i].activeSelf) openButtons[i].SetActive(false);
            shines[i].enabled = false;
            if (unlockNowButtons[i].activeSelf) unlockNowButtons[i].SetActive(false);
            if (unlockButtons[i].activeSelf) unlockButtons[i].SetActive(false);
            if (speedUpButtons[i].activeSelf) speedUpButtons[i].SetActive(false);
            if (speedUpVideoButtons[i].activeSelf) speedUpVideoButtons[i].SetActive(false);
        }
    }

    /// <summary>
    /// Shows the countdown visuals and marks the slot active, so UpdateTime starts moving its bar.
    /// </summary>
    private void StartTime(int slot)
    {
        if (!timeGO[slot].activeSelf) timeGO[slot].SetActive(true);
        outlineTimeBar[slot].enabled = true;
        timeBarClock[slot].enabled = true;
        outlineTimeBar[slot].enabled = true;
        activeTimers[slot] = true;
    }

    /// <summary>
    /// Marks a slot's bottle as ready: shows the ready text, hides the clock, and fills the bar. If
    /// the time-left popup shows this slot, it is closed first.
    /// </summary>
    private void Finishtime(int slot)
    {
        timeText[slot].text = Localization.GetText("interface", 12);
        // Back runs before the buttons are rebuilt, so they are computed for state Normal.
        if (state == State.TimeLeftPopup && slotInPopup == slot && popup.activeSelf) Back();
        timeBarClock[slot].enabled = false;
        outlineTimeBar[slot].enabled = false;
        if (timeGO[slot].activeSelf) timeGO[slot].SetActive(false);
        UpdateBuyNowSlotButtonsState(slot);

        CheckParpadeo();

        timeBarGO[slot].transform.localScale = new Vector3(1, 1, 1);
        activeTimers[slot] = false;
    }

    /// <summary>
    /// Once-a-second refresh of every counting slot's bar and time text, and of the popup if it
    /// mirrors one. Slots whose end time has passed are finished.
    /// </summary>
    public void UpdateTime()
    {
        long t = Belnoren.Tools.NowSeconds();
        for (int i = 0; i < 3; i++)
        {
            // If the clock reads earlier than a stored start, the start is pulled back to now, so
            // elapsed time is never negative.
            if (t < timeStart[i].content) timeStart[i].SetValue(t);
            if (activeTimers[i])
            {
                if (t < timeStart[i].content + temp[i].content)
                {
                    // Bar fill = elapsed / temp, clamped to 0..1. Example: temp 3600, started 900
                    // s ago, gives a fill of 0.25 and 2700 s left.
                    timeBarGO[i].transform.localScale = new Vector3(Mathf.Clamp01((float)(t - timeStart[i].content) / (float)temp[i].content), timeBarGO[i].transform.localScale.y, timeBarGO[i].transform.localScale.z);
                    long n = temp[i].content - (t - timeStart[i].content);
                    string timeLeft = GeneralStats.TimeLeftToString(n);
                    timeText[i].text = timeLeft;

                    if (state == State.TimeLeftPopup && slotInPopup == i)
                    {
                        popupTimeText.text = timeLeft;
                        popupTimeBarGO.transform.localScale = new Vector3(Mathf.Clamp01((float)(t - timeStart[i].content) / (float)temp[i].content), popupTimeBarGO.transform.localScale.y, popupTimeBarGO.transform.localScale.z);
                        popupBuyText.text = PriceForTime(temp[i].content - (t - timeStart[i].content), tier[i].content, originalSlots[i].content).ToString();
                        bool priceCurrencyIsCoins = PriceCurrencyIsCoins(temp[i].content - (t - timeStart[i].content));
                        if (priceCurrencyIsCoins != popupCoinsCurrency.activeSelf)
                        {
                            popupCoinsCurrency.SetActive(priceCurrencyIsCoins);
                        }
                        if (!priceCurrencyIsCoins != popupShellsCurrency.activeSelf)
                        {
                            popupShellsCurrency.SetActive(!priceCurrencyIsCoins);
                        }
                        popupBuyText.color = CheckPriceForTime(temp[i].content - (t - timeStart[i].content), tier[i].content, originalSlots[i].content) ? Color.white : redNumberColor;
                    }
                    else if (state == State.NoSpacePopup)
                    {
                        UpdateBuyNowSlotButtonsState(i);
                    }
                }
                else
                {
                    Finishtime(i);
                }
            }
        }

        CheckParpadeo();
    }

    /// <summary>
    /// True when the slot is unlocked and holds a bottle, counting or finished.
    /// </summary>
    public bool CheckSlotFull(int slot)
    {
        return unlocked[slot].content && temp[slot].content > -1;
    }

    /// <summary>
    /// True when the slot holds a bottle whose end time is now or earlier.
    /// </summary>
    public bool CheckSlotReady(int slot)
    {
        return unlocked[slot].content && temp[slot].content > -1 && !(Belnoren.Tools.NowSeconds() < timeStart[slot].content + temp[slot].content);
    }

    /// <summary>
    /// Seconds until the slot's bottle is ready, or -1 when the slot is locked or empty. It goes
    /// negative once the bottle has finished.
    /// </summary>
    public long TimeLeftSlot(int slot)
    {
        return (unlocked[slot].content && temp[slot].content > -1) ? (timeStart[slot].content + temp[slot].content) - Belnoren.Tools.NowSeconds() : -1;
    }

    /// <summary>
    /// Adds one to this zone's bottlesFished count and one to bottlesFishedTotal.
    /// </summary>
    void CountBottle()
    {
        GeneralStats.bottlesFished.prefs[GeneralStats.currentZone.content].SetValue(GeneralStats.bottlesFished.prefs[GeneralStats.currentZone.content].content + 1);
        GeneralStats.bottlesFishedTotal.SetValue(GeneralStats.bottlesFishedTotal.content + 1);
    }

    /// <summary>
    /// Counts the bottle, writes all five prefs with the start set to now, draws the slot and
    /// starts its timer. A bottle already in the slot is overwritten without being opened, which is
    /// why the swap paths copy its values first.
    /// </summary>
    public void AddItemToSlot(int _tier, long _temp, int _slot, int _originalSlots, bool _speedUpVideo)
    {
        CountBottle();
        temp[_slot].SetValue(_temp);
        timeStart[_slot].SetValue(Belnoren.Tools.NowSeconds());
        tier[_slot].SetValue(_tier);
        originalSlots[_slot].SetValue(_originalSlots);
        speedUpVideo[_slot].SetValue(_speedUpVideo);
        this.AddItem(_slot);

        // Storing a video offer marks firstTierOneBottleDone, so BottleFished will not offer
        // another.
        if (_speedUpVideo)
        {
            DailySystem.firstTierOneBottleDone.SetValue(true);
        }

        DailySystem.QuestEvent(QuestType.FishBottle, 1);
    }

    /// <summary>
    /// Replaces the empty background with the tier's bottle sprite, then calls UpdateTime so the
    /// bar and text are correct at once.
    /// </summary>
    private void AddItem(int slot)
    {
        int t = tier[slot].content;
        StartTime(slot);
        backgrounds[slot].enabled = false;
        backgroundLock[slot].enabled = false;
        items[slot].sprite = bottleSprites[t];
        items[slot].enabled = true;
        UpdateTime();
    }

    /// <summary>
    /// Draws the slot as unlocked and empty, saving the unlock if it is new. It is also the step
    /// that clears the visuals after a bottle is opened, and it reports UnlockedSlot to analytics
    /// each time it runs.
    /// </summary>
    private void UnlockSlot(int slot)
    {
        if (!unlocked[slot].content) unlocked[slot].SetValue(true);
        items[slot].enabled = false;
        backgrounds[slot].enabled = true;
        backgroundLock[slot].enabled = false;
        timeBarClock[slot].enabled = false;
        outlineTimeBar[slot].enabled = false;
        if (timeGO[slot].activeSelf) timeGO[slot].SetActive(false);
        StaticAnalytics.UnlockedSlot(slot);
    }

    /// <summary>
    /// Draws the locked look only; it does not change the saved unlocked flag.
    /// </summary>
    private void LockSlot(int slot)
    {
        backgrounds[slot].enabled = true;
        items[slot].enabled = false;
        backgroundLock[slot].enabled = true;
        outlineTimeBar[slot].enabled = false;
        timeBarClock[slot].enabled = false;
        if (timeGO[slot].activeSelf) timeGO[slot].SetActive(false);
    }

    /// <summary>
    /// True if any unlocked slot is empty or holds a positive timer whose end time is strictly
    /// before now, meaning it could take a bottle right away or after opening.
    /// </summary>
    public bool FreeSlot()
    {
        long t = Belnoren.Tools.NowSeconds();
        for (int i = 0; i < 3; i++)
        {
            if (unlocked[i].content)
            {
                if (temp[i].content < 0 || (temp[i].content > 0 && timeStart[i].content + temp[i].content < t))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
