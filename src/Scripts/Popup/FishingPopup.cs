/*
 * Shows the reward result popup after fishing and other reward events, filling one shared layout
 * for coins, hard coins, wood, bait, cats or relics. Each of Money, HardMoney, Wood, Bait, Cat and
 * Relic sets the static type, fades the icons and shadows in or out, fills the texts and picks
 * which buttons show. Money, HardMoney and Wood also roll a reward multiplier and store the amount
 * in the static prevQty. PubliButton later reads type, prevQty and rewardFactor when a rewarded ad
 * finishes, grants the extra amount and queues a reused popup showing it. Update pulses the
 * get-more button and runs the counting number animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FishingPopup : Popup {
    public enum Type {
        Normal,
        Cat,
        Relic,
        Wood,
        Coins,
        Zone,
        HardCoins
    }

	#region Instance

	/// <summary>
	/// Set in Awake, so it points at whichever FishingPopup woke last.
	/// </summary>
	public static FishingPopup instance;

	#endregion

	#region States

	#endregion

	#region Properties

	/// <summary>
	/// Seconds the number animation in Update takes to count from the old amount to the new one,
	/// and also the span over which the scale curve is sampled.
	/// </summary>
	[SerializeField]
	private float updateResourceTextTime = 0.75f;

	public SpriteRenderer relicSR;
	public Text bottomText;
	public Text topText;
	public Text titleText;
	public Text numberText;
	public Transform catContainer;
	public Image littleShadow;
	public Image bigShadow;

	public GameObject shareButton;
	public GameObject niceButton;
    public GameObject getMoreButton;
    public Text getMoreButtonText;
    public Image money;
    public Image hardMoney;
    public Image wood;
    public Image[] baits;

    /// <summary>
    /// Fishing.GetProbArray(rewardProbs) returns an index that is then used in rewardFactors, so
    /// rewardFactors needs at least as many entries as rewardProbs.
    /// </summary>
    [Tooltip("Array con las probabilidades de que aparezcan los factores de rewardFactors")]
    public float[] rewardProbs;
    [Tooltip("Array con los diferentes factores de recompensa")]
    public int[] rewardFactors;
    /// <summary>
    /// Factor que se mira para dar la recompensa de ver un vídeo
    /// 2x = 2
    /// 3x = 3
    /// 4x = 4
    /// </summary>
    private int rewardFactor = 2;

    /// <summary>
    /// State for the counting animation: CalculateAnimationValues sets the start, the end and the
    /// step per frame, and Update advances it while makeAnimationText is true.
    /// </summary>
    private bool makeAnimationText = false;

    private int coinEnd;
    private float prevCoinQty = 0;
    private float coinToAdd = 1;
    /// <summary>
    /// Peak scale multiplier for numberText during the animation; the curve output blends between 1
    /// and this value.
    /// </summary>
    private const float max = 1.5f;
    private float prog;
    private float value;
    private float time;

    public AnimationCurve textAnimation;
	
	#endregion

	#region Getters/Setters

	#endregion

	public Canvas canvas;
    public GameObject mapMenu;
    /// <summary>
    /// Static, so every FishingPopup shares it; PubliButton reads it to decide which resource the
    /// ad reward adds.
    /// </summary>
    public static Type type;
    /// <summary>
    /// Static amount last shown by Money, HardMoney or Wood; PubliButton multiplies it and then
    /// sets it to -1 so a second callback grants nothing.
    /// </summary>
    public static int prevQty = -1;

    #region Monobehavior

    private bool questMenu = false;
    /// <summary>
    /// Sorting order read from the canvas in Awake, restored by OnPopupReuse before any ForceOrder
    /// from the caller.
    /// </summary>
    private int intialSorting;
	private CatMeta catMeta;
    private RelicMeta relicMeta;
    /// <summary>
    /// Analytics location sent with SeenVideo when the reward ad completes; chosen from the
    /// resource type and rewardFactor.
    /// </summary>
    private StaticAnalytics.VideoLocation videoLocation;

    /// <summary>
    /// Restores the initial sorting order and registers the coins controller for this canvas, the
    /// counterpart of the unregister in Back.
    /// </summary>
    public override void OnPopupReuse() {
        ForceOrder(intialSorting, null);
        UIController.RegisterCoinsController(canvas, true);
        base.OnPopupReuse();
    }

	/// <summary>
	/// Binds the canvas to the main camera and records its starting sorting order for later reuse.
	/// </summary>
	void Awake(){
		instance 			= this;
		canvas.worldCamera  = Camera.main;
		intialSorting       = canvas.sortingOrder;
	}

	/// <summary>
	/// Pushes the popup onto the Android back stack before the base subscription.
	/// </summary>
	public override void Suscribe(){
		BackStackAndroid.Stack(this);
		base.Suscribe();
	}

    /// <summary>
    /// Unregisters the coins controller, closes the menu, resets the coin pool and refreshes the
    /// market colour if a Market exists, then hides the object and clears active before the base
    /// Back runs.
    /// </summary>
    public override void Back() {
        MelvovexAudio.WEvent("button", 0f, 1f, 1f);
        UIController.UnRegisterCoinsController(canvas);
        UIController.instance.ClosedMenu();
        CoinPool.instance.RestartPool();
        if(Market.instance!=null)
            Market.instance.CheckColor();

        gameObject.SetActive(false);
        this.active=false;
        base.Back();
    }

    public void Close() {
        Back();
    }

    /// <summary>
    /// Ignores taps outside the popup until the inherited closeCooldown has run down to zero or
    /// below.
    /// </summary>
    public void CloseOutside() {
        if(closeCooldown<=0)
            Back();
    }

	public override void Update(){
        // PingPong(t * 2, 1) rises from 0 to 1 in half a second and falls back in the next half,
        // so an active get-more button pulses between 0.9 and 1.1 scale once per second; an
        // inactive one stays at 1.
        getMoreButton.transform.localScale = Vector3.one * (getMoreButton.activeSelf ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 1f);

        if (makeAnimationText) {

            time += Time.deltaTime;
            // prog runs from 1 down to 0 over updateResourceTextTime, so the curve is read
            // backwards; with 0.75 seconds, after 0.375 seconds prog is 0.5.
            prog = 1 - time / updateResourceTextTime;
            value = Mathf.Lerp(1f, max, textAnimation.Evaluate(prog));

            // Example: CalculateAnimationValues(300, 100) at 60 frames per second gives a step of
            // 200 * 0.0167 / 0.75, about 4.4, so the display reaches 300 in about 45 frames; the
            // clamp stops the last step from passing coinEnd.
            prevCoinQty += coinToAdd;
            prevCoinQty = Mathf.Clamp(prevCoinQty, 0, coinEnd);

            numberText.text = ((int)prevCoinQty).ToString();
            numberText.transform.localScale = new Vector3(0.33f * value, 0.33f * value, 1);
            // The animation ends only once the clamped value equals coinEnd exactly.
            if (prevCoinQty == coinEnd) {
                makeAnimationText = false;
            }
        }

        base.Update();
	}
    #endregion

    /// <summary>
    /// A null layer keeps the canvas's current sorting layer and changes only the order.
    /// </summary>
    public void ForceOrder(int order, string layer = null) {
        canvas.sortingOrder = order;
        if (layer != null)
            canvas.sortingLayerName = layer;
    }

	#region New Type

    /// <summary>
    /// Relic layout hides every resource icon and bait, uses the big shadow instead of the little
    /// one, and shows only the share button.
    /// </summary>
    public void Relic(RelicMeta meta) {
        type = Type.Relic;
        relicMeta = meta;

        money.color = new Color(1, 1, 1, 0);
        hardMoney.color = new Color(1, 1, 1, 0);
        wood.color = new Color(1, 1, 1, 0);
        for (int i = 0; i < 3; i++) {
            baits[i].enabled = false;
        }

        bottomText.text = "replace me plz";
        topText.text = String.Empty;
        titleText.text = meta.name + "";
        numberText.text = String.Empty;

        littleShadow.color = new Color(littleShadow.color.r, littleShadow.color.g, littleShadow.color.b,0);
        bigShadow.color = new Color(bigShadow.color.r, bigShadow.color.g, bigShadow.color.b, 1f);

        if (!shareButton.activeSelf)
            shareButton.SetActive(true);

        if (niceButton.activeSelf)
            niceButton.SetActive(false);

        if (getMoreButton.activeSelf)
            getMoreButton.SetActive(false);

        relicSR.sprite = meta.sprite;
    }

    public enum RewardLocation {
        Fish,
        Video,
        Bottle,
        Spin,
        Quest,
        NPC,
        Code,
        Purchase,
        SpecialEvent,
        SpecialEventCollectAll
    }

    /// <summary>
    /// Coin reward: _qty becomes prevQty for a later ad multiplier, and videoLocation defaults to
    /// Coinsx2 unless the Bottle, Quest or SpecialEvent branch picks another.
    /// </summary>
    public void Money(int _qty, RewardLocation popedBy) {
        type = Type.Coins;

        prevQty = _qty;
        videoLocation = StaticAnalytics.VideoLocation.Coinsx2;

        money.color = new Color(1, 1, 1, 1);
        hardMoney.color = new Color(1, 1, 1, 0);
        wood.color = new Color(1, 1, 1, 0);
        for (int i = 0; i < 3; i++) {
            baits[i].enabled = false;
        }

        relicSR.sprite = null;
        bottomText.text = Localization.GetText("fished_popup", 0);
        topText.text = popedBy==RewardLocation.Fish?Localization.GetText("fished_popup", 1):Localization.GetText("fished_popup", 2);
        titleText.text = Localization.GetText("fished_popup", 3);
        numberText.text = _qty.ToString();

        littleShadow.color = new Color(littleShadow.color.r, littleShadow.color.g, littleShadow.color.b, 1);
        bigShadow.color = new Color(bigShadow.color.r, bigShadow.color.g, bigShadow.color.b, 0);

        // Rolls the multiplier once per popup; PubliButton later uses it both for the bonus and
        // for the get-more label.
        rewardFactor = rewardFactors[Fishing.GetProbArray(rewardProbs)];
        
        switch (popedBy) {
            case RewardLocation.Fish:
            case RewardLocation.Video:
                // Only a Video source starts the counting animation; a Fish source shows the
                // number as set above.
                makeAnimationText = popedBy == RewardLocation.Video;
                if (shareButton.activeSelf)
                    shareButton.SetActive(false);

                if (!niceButton.activeSelf)
                    niceButton.SetActive(true);

                if (getMoreButton.activeSelf)
                    getMoreButton.SetActive(false);
                break;
            case RewardLocation.Spin:
            case RewardLocation.NPC:
            case RewardLocation.Code:
            case RewardLocation.SpecialEventCollectAll:
                topText.text = Localization.GetText("fished_popup", 2);
                if (shareButton.activeSelf)
                    shareButton.SetActive(false);

                if (!niceButton.activeSelf)
                    niceButton.SetActive(true);

                if (getMoreButton.activeSelf)
                    getMoreButton.SetActive(false);
                break;

            case RewardLocation.Purchase:

                topText.text =Localization.GetText("fished_popup", 2);
                if (shareButton.activeSelf)
                    shareButton.SetActive(false);

                if (!niceButton.activeSelf)
                    niceButton.SetActive(true);

                if (getMoreButton.activeSelf)
                    getMoreButton.SetActive(false);
                break;
            // These sources offer the ad: when one is ready and the get-more button is still
            // hidden, it is shown with a location matching the factor, and a factor other than 2,
            // 3 or 4 keeps Coinsx2. If no ad is ready, the nice button is shown instead. In both
            // cases the nice button is hidden first.
            case RewardLocation.Bottle:
            case RewardLocation.Quest:
            case RewardLocation.SpecialEvent:
                if (shareButton.activeSelf)
                    shareButton.SetActive(false);

                if (niceButton.activeSelf)
                    niceButton.SetActive(false);

                if (Belnoren.Publi.ready && !getMoreButton.activeSelf) {
                    switch (rewardFactor) {
                        case 2:
                            videoLocation = StaticAnalytics.VideoLocation.Coinsx2;
                            break;
                        case 3:
                            videoLocation = StaticAnalytics.VideoLocation.Coinsx3;
                            break;
                        case 4:
                            videoLocation = StaticAnalytics.VideoLocation.Coinsx4;
                            break;
                    }

                    getMoreButton.SetActive(true);
                    
                } else if (!Belnoren.Publi.ready) {
                    if (getMoreButton.activeSelf)
                        getMoreButton.SetActive(false);

                    if (!niceButton.activeSelf)
                        niceButton.SetActive(true);
                }
                break;
        }

        // Rich text label built from the factor; a factor of 3 reads "+300%", with the plus, the
        // gap and the percentage at different sizes.
        string text =
                    $"<size=22>+</size><size=15> </size><size=27>{rewardFactor.ToString()}00%</size>";
        getMoreButtonText.text = text;

        UIController.instance.coinsController.StartAnim(1, money.gameObject.transform.position, _qty, false, false);
    }

    /// <summary>
    /// Hard coin reward: fished picks the top text and video decides whether the ad button is
    /// offered. PubliButton calls it with both false, so the follow-up popup shows only the nice
    /// button.
    /// </summary>
    public void HardMoney(int qty, bool fished = false, bool video = false) {
        type = Type.HardCoins;

        money.color = new Color(1, 1, 1, 0);
        hardMoney.color = new Color(1, 1, 1, 1);
        wood.color = new Color(1, 1, 1, 0);
        prevQty = qty;

        for (int i = 0; i < 3; i++) {
            baits[i].enabled = false;
        }

        relicSR.sprite = null;
        bottomText.text = Localization.GetText("fished_popup", 9);
        titleText.text = Localization.GetText("fished_popup", 4);
        numberText.text = qty.ToString();

        littleShadow.color = new Color(littleShadow.color.r, littleShadow.color.g, littleShadow.color.b, 1);
        bigShadow.color = new Color(bigShadow.color.r, bigShadow.color.g, bigShadow.color.b, 0);

        topText.text = fished? Localization.GetText("fished_popup", 1): Localization.GetText("fished_popup", 2);
        rewardFactor = rewardFactors[Fishing.GetProbArray(rewardProbs)];

        if (shareButton.activeSelf)
            shareButton.SetActive(false);

        // With an ad ready and video requested, the get-more button replaces the nice button;
        // otherwise only the nice button shows.
        if (Belnoren.Publi.ready && video) {
            switch (rewardFactor) {
                case 2:
                    videoLocation = StaticAnalytics.VideoLocation.Coinsx2;
                    break;
                case 3:
                    videoLocation = StaticAnalytics.VideoLocation.Coinsx3;
                    break;
                case 4:
                    videoLocation = StaticAnalytics.VideoLocation.Coinsx4;
                    break;
            }

            getMoreButton.SetActive(true);
            if (niceButton.activeSelf)
                niceButton.SetActive(false);

        } else {
            if (getMoreButton.activeSelf)
                getMoreButton.SetActive(false);

            if (!niceButton.activeSelf)
                niceButton.SetActive(true);
        }

        string text =
                    $"<size=22>+</size><size=15> </size><size=27>{rewardFactor.ToString()}00%</size>";
        getMoreButtonText.text = text;

        UIController.instance.coinsController.StartAnim(0, hardMoney.gameObject.transform.position, qty, false, false);
    }

    /// <summary>
    /// Bait reward shows only the bait image whose index equals baitType, so a value of 0 to 2
    /// shows exactly one. The texts come from keys offset by baitType; baitType 1 reads keys 11 and
    /// 14.
    /// </summary>
    public void Bait(int qty, int baitType) {
        type = Type.Normal;

        money.color = new Color(1, 1, 1, 0);
        hardMoney.color = new Color(1, 1, 1, 0);
        wood.color = new Color(1, 1, 1, 0);
        for (int i = 0; i < 3; i++) {
            baits[i].enabled = i== baitType;
        }

        relicSR.sprite = null;
        bottomText.text = Localization.GetText("fished_popup", 10 + baitType);
        titleText.text = Localization.GetText("fished_popup", 13 + baitType);
        numberText.text = qty.ToString();

        littleShadow.color = new Color(littleShadow.color.r, littleShadow.color.g, littleShadow.color.b, 1);
        bigShadow.color = new Color(bigShadow.color.r, bigShadow.color.g, bigShadow.color.b, 0);

        topText.text = Localization.GetText("fished_popup", 2);

        if (shareButton.activeSelf)
            shareButton.SetActive(false);

        if (!niceButton.activeSelf)
            niceButton.SetActive(true);

        if (getMoreButton.activeSelf)
            getMoreButton.SetActive(false);
    }

    /// <summary>
    /// Wood reward mirrors Money with wood locations; unlike Money, SpecialEvent here falls into
    /// the branch with no ad offer.
    /// </summary>
    public void Wood(int _qty, RewardLocation popedBy) {
        type = Type.Wood;

        videoLocation = StaticAnalytics.VideoLocation.Woodx2;

        money.color = new Color(1, 1, 1, 0);
        hardMoney.color = new Color(1, 1, 1, 0);
        wood.color = new Color(1, 1, 1, 1);
        for (int i = 0; i < 3; i++) {
            baits[i].enabled = false;
        }

        relicSR.sprite = null;
        bottomText.text = Localization.GetText("fished_popup", 5);
        titleText.text = Localization.GetText("fished_popup", 6);
        topText.text = Localization.GetText("fished_popup", 2);
        numberText.text = _qty.ToString();
        prevQty = _qty;

        littleShadow.color = new Color(littleShadow.color.r, littleShadow.color.g, littleShadow.color.b, 1);
        bigShadow.color = new Color(bigShadow.color.r, bigShadow.color.g, bigShadow.color.b, 0);

        rewardFactor = rewardFactors[Fishing.GetProbArray(rewardProbs)];

        switch (popedBy) {
            case RewardLocation.Fish:
            case RewardLocation.Video:
                makeAnimationText = popedBy == RewardLocation.Video;
                if (shareButton.activeSelf)
                    shareButton.SetActive(false);

                if (!niceButton.activeSelf)
                    niceButton.SetActive(true);

                if (getMoreButton.activeSelf)
                    getMoreButton.SetActive(false);
                break;

            // Shows the ad offer whenever an ad is ready, without checking whether the get-more
            // button is already active.
            case RewardLocation.Bottle:
            case RewardLocation.Quest:
                topText.text = Localization.GetText("fished_popup", 2);
                if (shareButton.activeSelf)
                    shareButton.SetActive(false);


                if (Belnoren.Publi.ready) {
                    getMoreButton.SetActive(true);
                    niceButton.SetActive(false);

                    switch (rewardFactor) {
                        case 2:
                            videoLocation = StaticAnalytics.VideoLocation.Woodx2;
                            break;
                        case 3:
                            videoLocation = StaticAnalytics.VideoLocation.Woodx3;
                            break;
                        case 4:
                            videoLocation = StaticAnalytics.VideoLocation.Woodx4;
                            break;
                    }
                } else {
                    if (getMoreButton.activeSelf)
                        getMoreButton.SetActive(false);

                    if (!niceButton.activeSelf)
                        niceButton.SetActive(true);
                }
                break;
            case RewardLocation.Spin:
            case RewardLocation.NPC:
            case RewardLocation.Code:
            case RewardLocation.SpecialEvent:
                topText.text = Localization.GetText("fished_popup", 2);
                if (shareButton.activeSelf)
                    shareButton.SetActive(false);

                if (!niceButton.activeSelf)
                    niceButton.SetActive(true);

                if (getMoreButton.activeSelf)
                    getMoreButton.SetActive(false);
                break;

            case RewardLocation.Purchase:

                topText.text = Localization.GetText("fished_popup", 2);
                if (shareButton.activeSelf)
                    shareButton.SetActive(false);

                if (!niceButton.activeSelf)
                    niceButton.SetActive(true);

                if (getMoreButton.activeSelf)
                    getMoreButton.SetActive(false);
                break;
        }

        // Same label as the coin popups but with a space before the percent sign, so a factor of 2
        // reads "+200 %".
        string text =
                    $"<size=22>+</size><size=15> </size><size=27>{rewardFactor.ToString()}00 %</size>";
        getMoreButtonText.text = text;

        UIController.instance.coinsController.StartAnim(2, wood.gameObject.transform.position, _qty, false, false);
    }

    /// <summary>
    /// Cat layout matches Relic, and also takes a cat object from SailorPool and places it inside
    /// catContainer at its origin with unit scale, drawn on the Popup layer at order 20.
    /// </summary>
    public void Cat(CatMeta _cat) {
        type = Type.Cat;
        catMeta = _cat;

        money.color = new Color(1, 1, 1, 0);
        hardMoney.color = new Color(1, 1, 1, 0);
        wood.color = new Color(1, 1, 1, 0);

        relicSR.sprite = null;
        bottomText.text = "he likes to nap :3";
        topText.text = String.Empty;
        titleText.text = _cat.name + "";
        numberText.text = String.Empty;

        littleShadow.color = new Color(littleShadow.color.r, littleShadow.color.g, littleShadow.color.b,0);
        bigShadow.color = new Color(bigShadow.color.r, bigShadow.color.g, bigShadow.color.b, 1f);

        if (!shareButton.activeSelf)
            shareButton.SetActive(true);

        if (niceButton.activeSelf)
            niceButton.SetActive(false);

        if (getMoreButton.activeSelf)
            getMoreButton.SetActive(false);

        Cat cat = SailorPool.GetCat(_cat);
        cat.transform.SetParent(catContainer);
        cat.SetupOrder(20);
        cat.SetupLayer("Popup");
        cat.transform.localScale = Vector3.one;
        cat.transform.localPosition = Vector3.zero;
    }

    public void NiceButton() {
        Close();
    }

    public void ShareButton() {
        switch (type) {
            case Type.Cat:
                break;
            case Type.Relic:
                break;
        }
    }

    /// <summary>
    /// Sets the counting animation's start and end and the step per frame, computed from the
    /// current frame's deltaTime so the count takes about updateResourceTextTime.
    /// </summary>
    private void CalculateAnimationValues(int _coinEnd, int coinPrev) {
        prevCoinQty = coinPrev;
        coinEnd = _coinEnd;
        coinToAdd = ((_coinEnd - coinPrev) * Time.deltaTime / updateResourceTextTime);
    }

    /// <summary>
    /// Static so the popup queued after an ad is drawn with the sorting order and layer the clicked
    /// popup had when the ad started.
    /// </summary>
    private static int bufferedSortingOrder = -1;
    private static string bufferedSortingLayer = string.Empty;

    /// <summary>
    /// Does nothing unless an ad is ready; otherwise plays the button sound, saves the canvas
    /// sorting and shows a rewarded ad with three callbacks.
    /// </summary>
    public void PubliButton() {
        if (Belnoren.Publi.ready) {
            MelvovexAudio.WEvent("button", 0f, 1f, 1f);
            // Copied into a local so the analytics call reports the location chosen when the
            // button was pressed.
            StaticAnalytics.VideoLocation vl = videoLocation;
            bufferedSortingOrder = canvas.sortingOrder;
            bufferedSortingLayer = canvas.sortingLayerName;
            // The first callback grants the reward and closes the popup, the second turns on the
            // veil with a 5 second timer, and the third turns it off.
            Belnoren.Publi.ShowRewardedAd(() => {
                StaticAnalytics.SeenVideo(vl, prevQty);
                if (prevQty >0) {
                    // Adds only the extra part, since the base amount was already given: prevQty
                    // 100 with factor 3 adds 200, making 300 in all.
                    int qty = prevQty * (rewardFactor - 1);
                    if (type == Type.Wood)
                        GeneralStats.AddWood(qty);
                    else if (type == Type.HardCoins)
                        GeneralStats.AddHard(qty);
                    else
                        GeneralStats.AddCoins(qty);
                    // Sets up a count from the base to the multiplied total on this instance, for
                    // example from 100 to 300.
                    CalculateAnimationValues(prevQty * rewardFactor, prevQty);
                    prevQty = -1;
                    // Inserted at index 0 so it sits ahead of entries already in the queue; type
                    // is read when the entry runs, and the reused popup shows the extra amount qty
                    // at the saved sorting.
                    UIController.instance.queue.Insert(0, () => {
                        MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                        if (type == Type.Wood) {
                            FishingPopup f = PopupPool.Instance.ReusePopup<FishingPopup>();
                            f.ForceOrder(bufferedSortingOrder, bufferedSortingLayer);
                            f.Wood(qty, RewardLocation.Video);
                        } else if (type == Type.HardCoins) {
                            FishingPopup f = PopupPool.Instance.ReusePopup<FishingPopup>();
                            f.ForceOrder(bufferedSortingOrder, bufferedSortingLayer);

                            f.HardMoney(qty, false);
                        } else {
                            FishingPopup f = PopupPool.Instance.ReusePopup<FishingPopup>();
                            f.ForceOrder(bufferedSortingOrder, bufferedSortingLayer);

                            f.Money(qty, RewardLocation.Video);
                        }
                    });
                }
                // Runs whether or not a bonus was granted, so any finished ad closes this popup.
                Close();
            }, () => {
                Veil.instance.ActiveVeilWithTimer(5f);
            }, () => {
                Veil.instance.DisableVeil();
            });
        }
    }

    #endregion
    /// <summary>
    /// Only sets questMenu to true.
    /// </summary>
    public void ForceQuestMenu() {
        questMenu = true;
    }
}
