/*
 * Runs the game's top-level interface: a static UI state, backed by a stack of pushed menu states,
 * decides each frame which HUD pieces are parked off-screen or shown. Update also steers the
 * camera toward a focused cat, pulses notification buttons, pumps queued popups and drags zone
 * avatars during a swipe, and LateUpdate turns a finished swipe into a zone change. Menus open
 * through the Show* and button methods, which push a state with ChangeState, and ClosedMenu pops
 * back. Hidden pieces are moved to world position (20,20,0) and shown again by zeroing their local
 * position, so a y above 10 is read as hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Belnoren;

/// <summary>
/// Single scene-wide controller reached through the static instance; many of its static flags are
/// read and written by other game systems.
/// </summary>
public class UIController : Interface
{
	// Named by Director.cs's `using UIE` alias; no value of it is used.
	public enum UIEvent { }
	/// <summary>
	/// Set in Awake; the static coins-registration methods dereference it, so they need Awake to
	/// have run first.
	/// </summary>
	public static UIController instance;
	public static UnityEngine.EventSystems.EventSystem actualEventSystem;
    /// <summary>
    /// Every assignment also gates Octahedron: it is allowed only in Main, and Check runs on each
    /// assignment of Main, even when the state was already Main. The backing field starts as
    /// PreGame.
    /// </summary>
    public static UIState uiState {
		get{ return m_uiState;}
		set
		{
			m_uiState = value;
			Octahedron.allowed = (value == UIState.Main);
			if(Octahedron.allowed){ Octahedron.Check();}
		}
	} private static UIState m_uiState = UIState.PreGame;

	/// <summary>
	/// Menu prefabs instantiated by the Show* methods and MapButton; each call creates a new copy.
	/// </summary>
	public GameObject mainMenu;
	public GameObject editCatsMenu;
    public GameObject editSkinsMenu;
    public GameObject upgradeMenu;
    public GameObject mapMenu;
    public GameObject questMenu;

	/// <summary>
	/// Holds the instantiated main menu so CloseMenu can destroy it; ClosedMenu recreates it when
	/// popping back to the Menu state.
	/// </summary>
	private GameObject auxMainMenu;

	public Canvas canvas;
	public Transform canvasTransform;
	public Transform moneyCanvas;
	/// <summary>
	/// HUD pieces that Update and SetHomeButtonsVisible park at ifcHidden or restore to local zero.
	/// </summary>
	public RectTransform lowerHUD;
    public RectTransform upperHUD_r;
    public RectTransform bottlesTransform;
	public CanvasGroup questButtonHUD;

	public FlashFX flash;
	public Image veil;

	[Header("PALETTE")] // PALETTE
	public Color green;
	public Color violet;
	public Color red;

	[Header("SHOALS")] // SHOALS
	public MarkerComponents marker_p1;
	public MarkerComponents marker_p2;
	public MarkerComponents marker_p3;

	public MarkerComponents marker_shoal_p1;
	public MarkerComponents marker_shoal_p2;
	public MarkerComponents marker_shoal_p3;

	public Sprite[] zoneSprites;
	public Sprite[] barSprites;
	public Color[] shoalColors;

	public Transform shoalLimitLeft;
	public Transform shoalLimitRight;

	[HideInInspector] public bool upgradeNowButtonShouldBreathe;

	public Text chestCountText;
	public Transform chestCount;

	public GameObject rightLateralLayout;
    public GameObject editCatsButton;
    public GameObject editSkinButton;
    public GameObject editSkinButtonArrow;

    public UnityEngine.UI.Image tutorialArrow;

    // Coins controller ------------------------------------------------------------
    public static bool chestPrize = false;
    /// <summary>
    /// Parallel to coinsSolicitorsMarket: index i of both lists describes one registration, so
    /// entries must be added and removed together.
    /// </summary>
    List<Canvas> coinsSolicitors;
    List<bool> coinsSolicitorsMarket;
    [Header("OTHERS")]
    public bool delayedNotifications = false;
    public static bool avoidQuestsNotifs = false;
    [HideInInspector]
    public List<UIState> stateStack;
    /// <summary>
    /// Consumed one per pass by PopupRoutine, the relic flag first.
    /// </summary>
    public static bool doInterstitial = false;
    public static bool doRelicInterstitial = false;

    /// <summary>
    /// Recomputed each Update: true only when the fishing recharge cooldown is over and the camera
    /// is within 0.5 units of its target.
    /// </summary>
    public static bool enabledActions = true;
    public const float outsideCooldownTime = 0.5f;
    public static string interstitialLocation = "lc1";
    /// <summary>
    /// When set, the next idle PopupRoutine pass runs CheckCatNotif, which clears it again.
    /// </summary>
    public static bool checkCatNotif = false;
    /// <summary>
    /// Parking spot for hidden HUD pieces; its y of 20 is above the 10-unit threshold used
    /// throughout to tell hidden from shown.
    /// </summary>
    public static Vector3 ifcHidden = new Vector3(20, 20, 0);

    public ParticleSystem boatConfetti;

    /// <summary>
    /// Accumulates frame time; once past one second it resets and DailySystem is asked to check its
    /// quests.
    /// </summary>
    float refreshQuestsTimer;

    bool hideAll;

    /// <summary>
    /// DoEnterMain sets this to 0.1 s and Update counts it down; canFish needs it at or below zero,
    /// so the tap that closes a menu does not also start fishing.
    /// </summary>
    float fishCooldown;

    // Swipe zones -------------------------------------------------------	
    public static bool swipeLocked = false;
    /// <summary>
    /// True from StartSwipe until the mouse button is released and LateUpdate resolves the swipe.
    /// </summary>
    public static bool posibleSwipe = false;

    /// <summary>
    /// Keeps the construction start and end sound events paired so each is sent once per
    /// construction.
    /// </summary>
    public static bool constructionSoundActive = false;

    /// <summary>
    /// The camera's starting position becomes resetPosCam, its target whenever no cat is focused.
    /// The main canvas is registered first, with the market enabled, as the default coins host.
    /// </summary>
    void Awake()
    {
        instance = this;
        resetPosCam = mainCamera.transform.position;
        coinsSolicitors = new List<Canvas>(16);
        coinsSolicitorsMarket = new List<bool>(16);
        coinsSolicitors.Add(canvas);
        coinsSolicitorsMarket.Add(true);
    }

    // cooldown para que no puedas pescar cuando cierras un menú.
    public bool canFish
    {
        get
        {
            // Fishing needs Main state, the cooldown run out, progress in the current zone, a
            // tutorial phase other than 21 or 12, a lead cat whose previous expression is not
            // Minihappy, and the rod not hidden.
            return (uiState == UIState.Main) && (fishCooldown <= 0) && (Fishing.GetCurrentZoneProg() > 0)
                && (GeneralStats.tutorialPhase.content != 21 && GeneralStats.tutorialPhase.content != 12)
                && (GameControl.instance.leadCat != null && GameControl.instance.leadCat.prevExpression != Cat.CatExpressions.Minihappy) && !Fishing.rodHiden;
        }
    }

    /// <summary>
    /// Accumulates frame time; RefreshMenuNotifications runs when it passes one second in Main.
    /// Outside Main it keeps growing, so the refresh fires on the first Main frame.
    /// </summary>
    float refreshNotifications = 0f;
    
    /// <summary>
    /// Order matters: Suscribe joins the back stack, Initialize creates stateStack that Update
    /// reads, and DoEnterMain refreshes the HUD. DoEnterMain, unlike EnterMain, leaves uiState as
    /// it is.
    /// </summary>
    public void Start()
    {
        Suscribe();
        Initialize();
        DoEnterMain();
    }

    // Coins controller -----------------------------------------------------------
    public static void RegisterCoinsController(Canvas _canvas, bool _enableMarket = true)
    {
        if (!instance.coinsSolicitors.Contains(_canvas))
        { instance.coinsSolicitors.Add(_canvas); instance.coinsSolicitorsMarket.Add(_enableMarket); }
    }
    /// <summary>
    /// Both parallel entries are removed at the same index; an unregistered canvas is a no-op.
    /// </summary>
    public static void UnRegisterCoinsController(Canvas _canvas)
    { if (instance.coinsSolicitors.Contains(_canvas)) { int i = instance.coinsSolicitors.IndexOf(_canvas); instance.coinsSolicitors.RemoveAt(i); instance.coinsSolicitorsMarket.RemoveAt(i); } }
    public CoinsController coinsController;
    public Canvas coinsControllerCanvas;
    /// <summary>
    /// Runs every Update. It picks the host canvas for the coins display: the highest sorting layer
    /// value wins, and a tie goes to the higher sortingOrder. With equal layer and order the entry
    /// met first wins, and the scan runs backwards, so that is the one registered latest. Example:
    /// A(layer 0, order 5), B(layer 0, order 10), C(layer 1, order 0) gives C.
    /// </summary>
    void SetupCoinsController()
    {
        Canvas mainCoinsCanvas = null;
        bool enableMarket = true;
        // Iterating backwards lets destroyed canvases, which compare equal to null, be removed
        // without skipping entries.
        for (int i = coinsSolicitors.Count - 1; i >= 0; i--)
        {
            Canvas c = coinsSolicitors[i];
            bool e = coinsSolicitorsMarket[i];

            if (c == null) { coinsSolicitors.RemoveAt(i); coinsSolicitorsMarket.RemoveAt(i); }
            else if (mainCoinsCanvas == null)
            {
                mainCoinsCanvas = c;
                enableMarket = e;
            }

            else if (c.cachedSortingLayerValue > mainCoinsCanvas.cachedSortingLayerValue)
            {
                mainCoinsCanvas = c;
                enableMarket = e;
            }
            else if (c.cachedSortingLayerValue == mainCoinsCanvas.cachedSortingLayerValue)
            {
                bool higher = c.sortingOrder > mainCoinsCanvas.sortingOrder;
                mainCoinsCanvas = higher ? c : mainCoinsCanvas;
                enableMarket = higher ? e : enableMarket;
            }
        }

        if (mainCoinsCanvas != null)
        {
            // The coins canvas takes the host's layer and an order 25 higher so it draws above it,
            // e.g. host order 10 gives 35. The chosen host's market flag goes to
            // CoinsController.lastMarket.
            if (coinsControllerCanvas.sortingOrder != mainCoinsCanvas.sortingOrder || coinsControllerCanvas.sortingLayerID != mainCoinsCanvas.sortingLayerID)
            { coinsControllerCanvas.sortingOrder = mainCoinsCanvas.sortingOrder + 25; coinsControllerCanvas.sortingLayerID = mainCoinsCanvas.sortingLayerID; }
            CoinsController.lastMarket = enableMarket;
        }
    }

    public GameObject spinNotification;
    public GameObject mapNotification;
    public GameObject marketNotification;
    public GameObject questNotification;
    public GameObject upgradeNotification;
    public GameObject catEditorNotification;
    public GameObject menuNotification;
    public Text marketTimer;
    public Image marketTimerBar;
    public Transform marketButtonTransform;
    public Transform mapButtonTransform;
    public Transform questsButtonTransform;
    public Transform catEditorTransform;
    public Transform menuTransform;
    /// <summary>
    /// Sampled with animTime, which stays in [0,1), to give the rotation angle that wiggles
    /// notified buttons.
    /// </summary>
    public AnimationCurve shakeAnim;
    float animTime;
    public Transform upgradeTransform;
    public UnityEngine.Camera mainCamera;
    /// <summary>
    /// Set by RefreshMenuNotifications when the boat's next stage is affordable; makes Update pulse
    /// the upgrade button's scale.
    /// </summary>
    bool upgradeBlink;
    /// <summary>
    /// Saved just before canvasTransform is parked, so it can be restored later.
    /// </summary>
    Vector3 initialCanvasPosition = new Vector3(0, 0, 0);

    internal Vector3 targetCamPos;
    /// <summary>
    /// Runs once per frame in this order: coins host, camera, HUD visibility by state and progress,
    /// popups, timed refreshes, button animations, tutorial arrow and swipe dragging. Several steps
    /// check activeSelf or position before writing, so the writes happen only on a change.
    /// </summary>
    void Update()
    {
        SetupCoinsController();

        // With no focus the camera heads home; when focused it centres 0.4 units above the cat and
        // keeps its own z.
        targetCamPos = (!focused || focus == null) ? resetPosCam : new Vector3(focus.transform.position.x, focus.transform.position.y + 0.4f, mainCamera.transform.position.z);

        enabledActions = (Fishing.rechargeLimitCooldown <= 0 && Vector3.Distance(mainCamera.transform.position, targetCamPos) < 0.5f);

        // The move covers a deltaTime-scaled fraction of the remaining distance each frame: twice
        // deltaTime when focused, three times otherwise, so the camera eases in.
        mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, targetCamPos, Time.deltaTime * (focused ? 2 : 3));

        // Zoom eases to 2.5–3 when focused and 5–6 otherwise, picked by afterLimitProportion; at
        // 0.5 those are 2.75 and 5.5.
        mainCamera.orthographicSize = Mathf.Lerp(mainCamera.orthographicSize, focused ? Mathf.Lerp(2.5f, 3f, CameraController.afterLimitProportion) : Mathf.Lerp(5f, 6f, CameraController.afterLimitProportion), Time.deltaTime * (focused ? 2 : 3));

        if (fishCooldown > 0) { fishCooldown -= Time.deltaTime; }

        // Before the first catch both HUD rows are hidden. The activeSelf check makes tutorial
        // step 0 prepare only on the frame they go away.
        if (GeneralStats.timesFished.content <= 0)
        {
            if (lowerHUD.gameObject.activeSelf)
            {
                lowerHUD.gameObject.SetActive(false);
                upperHUD_r.gameObject.SetActive(false);
                NewTutorial.instance.PrepareFor(0);
            }
        }
        else if (GeneralStats.timesFished.content > 0)
        {
            if (!lowerHUD.gameObject.activeSelf) { lowerHUD.gameObject.SetActive(true); }
            if (!upperHUD_r.gameObject.activeSelf) { upperHUD_r.gameObject.SetActive(true); }
        }

        // The money display is hidden during animations, full-screen menus, editing and sharing,
        // and before anything has been fished.
        if (uiState == UIState.Animation || uiState == UIState.AnimationStatic || uiState == UIState.MenuFullScreen || GeneralStats.timesFished.content < 1 || uiState == UIState.Editing || HShare.onshare)
        {
            // no money if animation or not fished yet
            if (moneyCanvas.gameObject.activeSelf) { moneyCanvas.gameObject.SetActive(false); }
        }
        else if (!moneyCanvas.gameObject.activeSelf) { moneyCanvas.gameObject.SetActive(true); }

        // Three layouts. First, the whole canvas is parked and the menu button hidden: chest
        // prize, animations, a full-screen menu anywhere in the stack, post-animation, or a
        // current zone with negative state. Second, Playing and Focused only park the bottles and
        // hide the menu button. Otherwise the canvas comes back and the buttons follow the state.
        if (chestPrize || uiState == UIState.Animation || uiState == UIState.AnimationStatic || uiState == UIState.MenuFullScreen || stateStack.Contains(UIState.MenuFullScreen) || uiState == UIState.PostAnimation || GeneralStats.zoneMetas[GeneralStats.currentZone.content].state.content < 0)
        {
            // The position is saved only while the canvas is on-screen, so the parked position
            // never overwrites the saved one.
            if (canvasTransform.position.y < 10f) { initialCanvasPosition = canvasTransform.position; canvasTransform.position = new Vector3(20, 20, 0); }
            if (menuButton.activeSelf) { menuButton.SetActive(false); }
        }
        else if (uiState == UIState.Playing || uiState == UIState.Focused)
        {
            if (bottlesTransform.position.y < 10) { bottlesTransform.position = ifcHidden; }
            if (menuButton.activeSelf) { menuButton.SetActive(false); }
        }
        else
        {
            if (canvasTransform.position.y > 10f) { canvasTransform.position = initialCanvasPosition; }

            if (uiState == UIState.EditingBoat || uiState == UIState.Editing) { if (menuButton.activeSelf) { menuButton.SetActive(false); } }
            else if (!menuButton.activeSelf) { menuButton.SetActive(true); }

            if (uiState == UIState.Focused) { if (bottlesTransform.position.y < 10) { bottlesTransform.position = new Vector3(20, 20, 0); } }
            else if (SocialCatPopup.instance.gameObject.activeSelf || RatePopup.instance.gameObject.activeSelf)
            { if (bottlesTransform.position.y < 10) { bottlesTransform.position = new Vector3(20, 20, 0); } }
            else if (bottlesTransform.position.y > 10) { bottlesTransform.localPosition = Vector3.zero; }
        }

        // At most one queued action per frame, and only in these three states; queued popups wait
        // while any other state is active.
        if (uiState == UIState.Main || uiState == UIState.PostAnimation || uiState == UIState.Market) { PopupRoutine(); }

        // The quest button and lower HUD are parked while editing, focused, playing or in a zone
        // with negative state.
        if (uiState == UIState.Editing || uiState == UIState.EditingBoat || uiState == UIState.Focused || uiState == UIState.Playing || GeneralStats.zoneMetas[GeneralStats.currentZone.content].state.content < 0)
        {
            if (questButtonHUD.transform.position.y < 10f) { questButtonHUD.transform.position = new Vector3(20, 20, 0); }

            if (lowerHUD.position.y < 10) { lowerHUD.position = new Vector3(20, 20, 0); }
        }
        else
        {
            if (questButtonHUD.transform.position.y > 10f) { questButtonHUD.transform.localPosition = new Vector3(0, 0, 0); }
            if (lowerHUD.position.y > 10) { lowerHUD.localPosition = new Vector3(0, 0, 0); }
        }

        // The right-hand layout and the skin button appear only after the first bottle has been
        // opened.
        if (GeneralStats.openedBottles.content < 1)
        {
            if (rightLateralLayout.activeSelf) { rightLateralLayout.SetActive(false); }

            if (editSkinButton.activeSelf) { editSkinButton.SetActive(false); }
        }
        else
        {
            if (!rightLateralLayout.activeSelf) { rightLateralLayout.SetActive(true); }

            if (!editSkinButton.activeSelf) { editSkinButton.SetActive(true); }
        }

        // The arrow points at the skin button until the skin editor has been opened once, and is
        // hidden while fading or animating.
        if (!editSkinButton.activeSelf || GeneralStats.firstTimeEditSkins.content || uiState == UIState.Fade || uiState == UIState.Animation) { if (editSkinButtonArrow.activeSelf) { editSkinButtonArrow.SetActive(false); } }
        else if (!editSkinButtonArrow.activeSelf) { editSkinButtonArrow.SetActive(true); }
        // PingPong(t·2, 1)·75 bobs the arrow between 0 and 75 units below its anchor, one full
        // cycle per second.
        editSkinButtonArrow.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1) * 75f, 0);

        // The edit-cats button stays hidden while the first boat's state is 0.
        if (GeneralStats.allBoats[0].state.content == 0) { if (editCatsButton.activeSelf) { editCatsButton.SetActive(false); } }
        else if (!editCatsButton.activeSelf) { editCatsButton.SetActive(true); }

        refreshQuestsTimer += Time.deltaTime;

        // The timer is reset to zero, so any time past one second is dropped rather than carried
        // over.
        if (refreshQuestsTimer > 1f)
        {
            refreshQuestsTimer = 0f;
            DailySystem.SetNewStartTimeAndCheckIfMustUpdateQuests();
        }

        refreshNotifications += Time.deltaTime;
        if (refreshNotifications > 1f && uiState == UIState.Main)
        {
            refreshNotifications = 0f;
            RefreshMenuNotifications();
        }

        // Pulsing scale between 0.9 and 1.1 on the same one-second cycle; scale 1 when there is
        // nothing to signal.
        upgradeTransform.localScale = Vector3.one * (upgradeBlink ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1)) : 1);
        menuTransform.localScale = Vector3.one * (menuNotification.activeSelf ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1)) : 1);

        // Wraps at 1 so shakeAnim is always sampled inside [0,1).
        animTime += Time.deltaTime; animTime = animTime % 1f;

        // Rotation about z only; the map and quest buttons shake only while their notifications
        // are shown.
        if (mapNotification.activeSelf) mapButtonTransform.localEulerAngles = new Vector3(0, 0, 1) * shakeAnim.Evaluate(animTime);
        spinObject.transform.localEulerAngles = !DailySystem.spinDone.content ? new Vector3(0, 0, 1) * shakeAnim.Evaluate(animTime) : Vector3.zero;
        if (questNotification.activeSelf) { questsButtonTransform.localEulerAngles = new Vector3(0, 0, 1) * shakeAnim.Evaluate(animTime); }
        marketButtonTransform.transform.localEulerAngles = !Market.seenMarketPack.content ? new Vector3(0, 0, 1) * shakeAnim.Evaluate(animTime) : Vector3.zero;

        catEditorTransform.transform.localScale = catEditorNotification.activeSelf ? Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1)) : Vector3.one;

        // Lets purchase code request the shells popup by flag; it is shown here on the next frame
        // and the flag cleared.
        if (buyedPopup) { PurchasedPopUp(true, buyedPopupQty); buyedPopup = false; }

        // Turns the care arrow on when the first cat has not been cared for, the boat is at state
        // 1 and the cat in slot 1 is hungry, bored or dirty.
        if (!GeneralStats.firstCatCared.content && GameControl.instance.boat != null && GameControl.instance.boat.meta.state.content == 1 && GameControl.instance.boat.slots.Length > 1 && GameControl.instance.boat.slots[1].cat != null)
        { if (GameControl.instance.boat.slots[1].meta.getState == (int)SlotMeta.SlotState.Hungry || GameControl.instance.boat.slots[1].meta.getState == (int)SlotMeta.SlotState.Bored || GameControl.instance.boat.slots[1].meta.getState == (int)SlotMeta.SlotState.Dirty) tutorialArrow.enabled = true; }

        // While on, in Main with the boat equipped at state 1, the arrow sits one unit above the
        // slot-1 cat and bobs. It switches off once that cat no longer needs care or the
        // conditions fail.
        if (tutorialArrow.enabled && GameControl.instance.boat != null && GameControl.instance.boat.meta.equipedState.content == 1 && GameControl.instance.boat.slots[1].cat != null && uiState == UIState.Main)
        { if (GameControl.instance.boat.slots[1].meta.getState == (int)SlotMeta.SlotState.Hungry || GameControl.instance.boat.slots[1].meta.getState == (int)SlotMeta.SlotState.Bored || GameControl.instance.boat.slots[1].meta.getState == (int)SlotMeta.SlotState.Dirty) { tutorialArrow.transform.parent.transform.position = GameControl.instance.boat.slots[1].cat.transform.position + Vector3.up * 1; tutorialArrow.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1) * 75f, 0); } else if (tutorialArrow.enabled) tutorialArrow.enabled = false; }
        else if (tutorialArrow.enabled) tutorialArrow.enabled = false;

        // Every cat on the boat has freezeAnims cleared each frame.
        for (int i = 0; GameControl.instance.boat != null && i < GameControl.instance.boat.slots.Length; i++)
        {
            BoatSlot slot = GameControl.instance.boat.slots[i];
            if (slot.cat != null && slot.cat.freezeAnims) { slot.cat.freezeAnims = false; }
        }

        // swipe zonas
        if (posibleSwipe && Input.GetMouseButton(0))
        {
            float dif = startingPosMouse.x - UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
            int avatarToCome = 1;
            int avatarToGo = 0;
            if (dif > 0)
            {
                avatarToCome = 0; avatarToGo = 1;
            }
            if (Mathf.Abs(dif) > 0.2f)
            {
                swipeLocked = true;
            }
            // A right drag aims at the previous zone and a left drag at the next, wrapped by the
            // unlocked count; e.g. zone 2 of 4 unlocked, dragged left, gives 3.
            int sign = avatarToCome == 1 ? -1 : 1;
            int target = (GeneralStats.currentZone.content + sign) % (GeneralStats.GetZonesUnlocked());

            if (target < 0) { target = (GeneralStats.GetZonesUnlocked() % (GeneralStats.GetZonesUnlocked() - 1)); }

            if (target >= 0 && target < GeneralStats.zoneMetas.Length)
            {
                // The incoming avatar moves only if the target zone is unlocked (state ≥ 0), or if
                // it is locked and its index equals the unlocked count.
                if ((GeneralStats.zoneMetas[target].state.content >= 0) || (GeneralStats.zoneMetas[target].state.content < 0) && target == GeneralStats.GetZonesUnlocked())
                {
                    // Sign of the drag, defaulting to 1 when dif is zero to avoid dividing by
                    // zero.
                    float positive = 1;
                    if (dif != 0)
                        positive = dif / Mathf.Abs(dif);
                    // The incoming avatar's x follows swipeCurve of the drag distance, offset by
                    // where it stood when the swipe began. The outgoing avatar keeps its start x
                    // but takes the incoming avatar's start y and z.
                    avatar[avatarToCome].transform.position = new Vector3(startingPosAvatar[avatarToCome].position.x - swipeCurve.Evaluate(Mathf.Abs(dif)) * positive + xAvatarOffset[avatarToCome], startingPosAvatar[avatarToCome].position.y, startingPosAvatar[avatarToCome].position.z);
                    avatar[avatarToGo].transform.position = new Vector3(startingPosAvatar[avatarToGo].position.x, startingPosAvatar[avatarToCome].position.y, startingPosAvatar[avatarToCome].position.z);
                }
            }
        }

        // Between swipes both avatars ease back to their start positions at avatarSpeed.
        if (!posibleSwipe)
        {
            avatar[0].transform.position = Vector3.Lerp(avatar[0].transform.position, startingPosAvatar[0].position, Time.deltaTime * avatarSpeed);
            avatar[1].transform.position = Vector3.Lerp(avatar[1].transform.position, startingPosAvatar[1].position, Time.deltaTime * avatarSpeed);
        }
    }

    /// <summary>
    /// Resolves swipes after Update has moved the avatars. Here a swipe starts only in LockedZone
    /// with no boat loaded and zone 1 not negative.
    /// </summary>
    void LateUpdate()
    {
        if (GameControl.instance.boat == null && uiState == UIState.LockedZone && Input.GetMouseButtonDown(0) && GeneralStats.zoneMetas[1].state.content >= 0)
            StartSwipe();

        if (posibleSwipe && Input.GetMouseButtonUp(0))
        {
            int zoneChange = 0;
            // An avatar dragged more than 0.7 units from its start commits the swipe: avatar 0
            // means the next zone, avatar 1 the previous one.
            if (Vector3.Distance(avatar[0].transform.position, startingPosAvatar[0].position) > 0.7f)
            {
                zoneChange = 1;
            }
            else if (Vector3.Distance(avatar[1].transform.position, startingPosAvatar[1].position) > 0.7f)
            {
                zoneChange = -1;
            }
            if (zoneChange != 0)
            {
                MelvovexAudio.WEvent("button");
                bool timeForAnim = false;
                // The modulus counts one zone past the unlocked ones, so the first locked zone is
                // reachable; e.g. zone 2 of 3 unlocked, +1, gives 3, and zone 3, +1, wraps to 0.
                int target = (GeneralStats.currentZone.content + zoneChange) % (GeneralStats.GetZonesUnlocked() + 1);
                // Wrapping past either end, or reaching index 8, flips the side of notification
                // bubbles.
                if (GeneralStats.currentZone.content + zoneChange == GeneralStats.GetZonesUnlocked() + 1 || GeneralStats.currentZone.content + zoneChange >= 8 || target < 0)
                    BubbleNotificationManager.changeSideBubble = true;

                // Going below zero lands on the last unlocked zone when all 8 are unlocked,
                // otherwise on the first locked zone; 8 or more wraps to 0.
                if (target < 0) { target = GeneralStats.GetZonesUnlocked() == 8 ? GeneralStats.GetZonesUnlocked() - 1 : GeneralStats.GetZonesUnlocked(); } else if (target >= 8) target = 0;
                
                GeneralStats.currentZone.SetValue(target,false);
                // A zone with state 1 is opened on first arrival. It is set to 0, its cat is added
                // and placed in slot 0, the boat's dirt clock starts now, a shoal spawns, and the
                // mini animation is queued. ChangeZone repeats these steps, so the two must change
                // together.
                if (GeneralStats.zoneMetas[target].state.content == 1)
                {
                    MelvovexAudio.WEvent("open_boat");
                    GeneralStats.zoneMetas[target].state.SetValue(0,false);
                    GeneralStats.zoneMetas[target].zoneCat.AddUnique();
                    GeneralStats.zoneMetas[target].zoneCat.CleanNew();
                    GeneralStats.zoneMetas[target].boat.lastDirt.SetValue(Belnoren.Tools.NowSeconds(),false);
                    GeneralStats.zoneMetas[target].boat.slots[0].catIdPref.SetValue(GeneralStats.zoneMetas[target].zoneCat.id,false);
                    GeneralStats.zoneMetas[target].boat.slots[0].Refresh();
                    GeneralStats.zoneMetas[target].zoneCat.Equipped();
                    ShoalSystem.NewShoalAtZone(target, Belnoren.Tools.NowSeconds());
                    timeForAnim = true;
                }

                // Main is entered only for an unlocked target; a locked target leaves the state
                // unchanged.
                if (target < GeneralStats.GetZonesUnlocked())
                    instance.EnterMain();

                GameControl.instance.RefreshZone(target);
                StaticAnalytics.MakeSwipe();
                Fishing.ingame = false;
                if (timeForAnim)
                    GameControl.instance.currentZone.StartMiniAnim();
                avatar[0].transform.position = startingPosAvatar[0].position;
                avatar[1].transform.position = startingPosAvatar[1].position;
            }
            // Cleared on every release, whether or not the zone changed.
            posibleSwipe = false;
            swipeLocked = false;
        }
    }

    /// <summary>
    /// Counts any raycast hit under the mouse as being over UI. With no current EventSystem it
    /// returns true, so callers then treat the pointer as over UI.
    /// </summary>
    public static bool IsPointerOverUIObject()
	{
		if (UnityEngine.EventSystems.EventSystem.current != null)
		{
			// Set up the new pointer event.
			UnityEngine.EventSystems.PointerEventData pointerEventData = new UnityEngine.EventSystems.PointerEventData (UnityEngine.EventSystems.EventSystem.current);
			// Raycast using the Graphics Raycaster and mouse click position.
			pointerEventData.position = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
			List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult> ();

			UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerEventData, results);

			return results.Count > 0;
		}
		return true;
	}

	/// <summary>
	/// Writes enabled only when it differs from the requested value.
	/// </summary>
	public static void ChangeStateEvenSystem(bool _active)
	{
		if (UnityEngine.EventSystems.EventSystem.current && UnityEngine.EventSystems.EventSystem.current.enabled != _active)
			UnityEngine.EventSystems.EventSystem.current.enabled = _active;
    }

    /// <summary>
    /// Run once, on the first PopupRoutine pass that finds the popup queue empty, and then cleared.
    /// </summary>
    public static System.Action endedPopupsCallback;

    /// <summary>
    /// Notifications wait here until popups, interstitials and tutorial preparation have all
    /// cleared; queue holds popups, which are served first.
    /// </summary>
    public List<System.Action> notificationQueue = new List<System.Action>();
    public List<System.Action> queue = new List<System.Action>();
    /// <summary>
    /// Does at most one thing per call, in priority order. That is a queued popup (unless the
    /// tutorial veil is up), the end-of-popups callback, the cat badge check, an interstitial,
    /// tutorial step 12 preparation, or one notification. From Update, of the allowed notification
    /// states only Main also reaches this call.
    /// </summary>
    public void PopupRoutine()
	{
        if (queue.Count > 0 && !Tutorial.veilActive)
        {
            Director.instance.eventSystem.SetActive(true);
            queue[0].Invoke();
            // Removed after Invoke, so a popup that enqueues another puts it behind the remaining
            // ones.
            queue.RemoveAt(0);
        }
        else
        {
            if(endedPopupsCallback != null)
            {
                if(endedPopupsCallback != null)
                {
                    endedPopupsCallback();
                    endedPopupsCallback = null;
                }
            }
            else
            {
                if (checkCatNotif)
                    CheckCatNotif();
                else if (doInterstitial || doRelicInterstitial)
                {
                    // Analytics are sent only if the interstitial was shown, but the flag is
                    // cleared either way. With both flags set, two passes are needed.
                    if (Belnoren.Publi.ShowInterstitial(doRelicInterstitial))
                    {
                        StaticAnalytics.SeenInterstitial(interstitialLocation);
                    }
                    if (doRelicInterstitial) doRelicInterstitial = false;
                    else doInterstitial = false;
                }
                else if (Fishing.prepareTutorial == true)
                {
                    NewTutorial.instance.PrepareFor(12);
                    Fishing.prepareTutorial = false;
                }
                else if (!avoidQuestsNotifs)
                {
                    if (uiState == UIState.Main || uiState == UIState.Focused || uiState == UIState.Playing || uiState == UIState.EditingBoat || uiState == UIState.Editing)
                    {
                        if (notificationQueue.Count > 0 && !delayedNotifications)
                        {
                            notificationQueue[0].Invoke();
                            notificationQueue.RemoveAt(0);
                            MelvovexAudio.WEvent("mission_notif");
                        }
                    }
                }
            }
        }
	}

	/// <summary>
	/// Recomputes the badges on the map, spin, market, quest and upgrade buttons from current
	/// resources and daily state.
	/// </summary>
	public void RefreshMenuNotifications()
	{
		bool newBoat = false;
		for(int i = 0; i < GeneralStats.zoneMetas.Length && !newBoat; i++)
		{
			ZoneMeta m = GeneralStats.zoneMetas[i];
			// The map badge lights when some unlocked zone other than the loaded one can afford
			// its boat's next stage, i.e. state below 3 and both coin and wood costs at that state
			// index covered. A zone with state 1, waiting to be opened, also counts. The loop
			// stops at the first match.
			if(m.state.content > -1 && GameControl.instance.loadedZone != m)
			{
				if(m.boat.state.content < 3 && m.boat.r_coinCosts[m.boat.state.content].content <= GeneralStats.coins.content && m.boat.r_woodCosts[m.boat.state.content].content <= GeneralStats.wood.content){ newBoat = true; }
				else if(m.state.content == 1){ newBoat = true; }
			}
		}
		if(mapNotification.activeSelf != newBoat){ mapNotification.SetActive(newBoat); mapButtonTransform.localEulerAngles = Vector3.one;}

        if (spinNotification.activeSelf != !DailySystem.spinDone.content) { spinNotification.SetActive(!DailySystem.spinDone.content); }

        marketTimer.text = GeneralStats.TimeLeftToString(Market.MarketTimeLeft());
        marketTimerBar.fillAmount = Market.MarketTimeLeftProg();

        if (marketNotification.activeSelf != (!Market.seenMarketPack.content)) { marketNotification.SetActive(!Market.seenMarketPack.content); }

        bool existsNewQuest = false;

        // Only the first three quests are checked; one that is finished but not collected lights
        // the quest badge.
        for (int i = 0; i < 3 && !existsNewQuest; i++) { if (DailySystem.QuestFinished(i) && !DailySystem.QuestCollected(i)) { existsNewQuest = true; } }

        if (questNotification.activeSelf != existsNewQuest) { questNotification.SetActive(existsNewQuest); questsButtonTransform.localEulerAngles = Vector3.one; }

        bool existsNewUpgrade = false;
		// The upgrade badge and blink follow whether the current boat's next stage is affordable
		// in coins and wood.
		if(GameControl.instance.boat != null && GameControl.instance.boat.meta.state.content < 3)
		{
			BoatMeta b = GameControl.instance.boat.meta;
			if(b.r_coinCosts[b.state.content].content <= GeneralStats.coins.content && b.r_woodCosts[b.state.content].content <= GeneralStats.wood.content)
			{ existsNewUpgrade = true; }
		}
		if(upgradeNotification.activeSelf != existsNewUpgrade){ upgradeNotification.SetActive(existsNewUpgrade); }
		upgradeBlink = existsNewUpgrade;
	}

	/// <summary>
	/// Clears the request flag first, then lights the cat-editor badge if any skin has negative
	/// state, stopping at the first.
	/// </summary>
	public void CheckCatNotif()
	{
		checkCatNotif = false;
		bool newCatSkin = false;
		for(int i = 0; i < GeneralStats.skinMetaList.allMetas.Length && !newCatSkin; i++)
		{
            SkinMeta me = GeneralStats.skinMetaList.allMetas[i] as SkinMeta;
			if(me.state.content < 0){ newCatSkin = true; }
		}
		if(catEditorNotification.activeSelf != newCatSkin){ catEditorNotification.SetActive(newCatSkin); catEditorTransform.localEulerAngles = Vector3.one;}
	}

	/// <summary>
	/// Lights the menu badge if any relic has state 2.
	/// </summary>
	public void CheckMenuNotif()
	{
		bool menu = false;
		for(int i = 0; i < GeneralStats.relicMetaList.allMetas.Length && !menu; i++)
		{
            RelicMeta me = GeneralStats.relicMetaList.allMetas[i] as RelicMeta;
			if(me.state.content == 2){ menu = true; }
		}
		if(menuNotification.activeSelf != menu){ menuNotification.SetActive(menu); }
	}

	/// <summary>
	/// Assigning Main through the uiState setter also runs the Octahedron check; stateStack is left
	/// as it is.
	/// </summary>
	public void EnterMain()
	{
        Boat.cooldown = 0.1f;
		uiState = UIState.Main;
		DoEnterMain();
	}

	/// <summary>
	/// Refreshes badges, bottle buttons, bubbles and the top HUD, and starts the short fishing
	/// cooldown.
	/// </summary>
	public void DoEnterMain()
	{
        BackStackAndroid.shouldGoBack = true;
        fishCooldown = 0.1f;
		RefreshMenuNotifications();
        BottleSlots.instance.UpdateBuyNowSlotButtons();
		BubblePool.instance.Show(false);
        RefreshTopHUD();
	}

	public void StartFishing()
	{
        BubblePool.instance.Hide();
        uiState = UIState.Playing;
		BackStackAndroid.shouldGoBack = true;
	}

	/// <summary>
	/// Back handling is turned off for the length of the animation.
	/// </summary>
	public void EnterAnim()
	{
        BubblePool.instance.Hide();
        BackStackAndroid.shouldGoBack = false;
		uiState = UIState.Animation;
		MelvovexAudio.WEvent("map_animation");
	}

	public void EnterAnimStatic()
	{
        //niveles diferentes sólo lore (no permite pescar etc)
        BubblePool.instance.Hide();
        uiState = UIState.AnimationStatic;
	}

	/// <summary>
	/// EnterMain sets the state; the back flag set here is set again by DoEnterMain.
	/// </summary>
	public void StopFishing()
	{
		BackStackAndroid.shouldGoBack = true;
        EnterMain();
    }

    public GameObject menuButton;

    /// <summary>
    /// Opens only from Main outside tutorial phases 8 and 16. The menu is parented to this object
    /// and the Menu state pushed.
    /// </summary>
    public void ShowMenu()
	{
		if(uiState == UIState.Main && GeneralStats.tutorialPhase.content != 8 && GeneralStats.tutorialPhase.content != 16)
		{
            MelvovexAudio.WEvent("button");
			MelvovexAudio.WEvent("popup");
			auxMainMenu = Instantiate(mainMenu, gameObject.transform) as GameObject;
			UIController.instance.ChangeState(UIState.Menu);
		}
    }

	/// <summary>
	/// Pushes EditingBoat, so HideEditMenu or ClosedMenu must pop it.
	/// </summary>
	public void ShowUpgradeMenu()
	{
		if(uiState == UIState.Main && GeneralStats.tutorialPhase.content != 8)
		{
            MelvovexAudio.WEvent("button");
			MelvovexAudio.WEvent("swipe");
			Tutorial.instance.EnterUpgradeMenu();
			BubblePool.instance.Hide();
			Fishing.instance.HideAll();
			Instantiate(upgradeMenu, gameObject.transform);
			UIController.instance.ChangeState(UIState.EditingBoat);
			SetHomeButtonsVisible(false);
			if (bottlesTransform.position.y < 10f) { bottlesTransform.position = ifcHidden; }
		}
	}

	/// <summary>
	/// Only destroys the menu object; the state stack is popped separately by ClosedMenu.
	/// </summary>
	public void CloseMenu()
	{
		Destroy(auxMainMenu);
    }

	/// <summary>
	/// Pushes Editing and parks the home buttons, upper HUD and bottles; HideEditMenu brings them
	/// back.
	/// </summary>
	public void ShowEditCatsMenu()
	{
		if(uiState == UIState.Main && GeneralStats.tutorialPhase.content != 16)
		{
            MelvovexAudio.WEvent("button");

            MelvovexAudio.WEvent("swipe");
			Tutorial.instance.OpenEditMenu();
			BubblePool.instance.Hide();
			Fishing.instance.HideAll();
			Instantiate(editCatsMenu,gameObject.transform);
			ChangeState(UIState.Editing);
			SetHomeButtonsVisible(false);
            if (upperHUD_r.position.y < 10f) { upperHUD_r.transform.position = ifcHidden; }
            if (bottlesTransform.position.y < 10f) { bottlesTransform.position = ifcHidden; }
        }
    }

    /// <summary>
    /// Same as ShowEditCatsMenu with the skins prefab; it also records the first skins visit, which
    /// hides the skin arrow in Update.
    /// </summary>
    public void ShowEditSkinsMenu()
    {
        if (uiState == UIState.Main && GeneralStats.tutorialPhase.content != 16)
        {
            MelvovexAudio.WEvent("button");

            MelvovexAudio.WEvent("swipe");
            Tutorial.instance.OpenEditMenu();
            BubblePool.instance.Hide();
            Fishing.instance.HideAll();
            Instantiate(editSkinsMenu, gameObject.transform);
            ChangeState(UIState.Editing);
            SetHomeButtonsVisible(false);
            if (upperHUD_r.position.y < 10f) { upperHUD_r.transform.position = ifcHidden; }
            if (bottlesTransform.position.y < 10f) { bottlesTransform.position = ifcHidden; }

            GeneralStats.firstTimeEditSkins.SetValue(true,false);
        }
    }

	/// <summary>
	/// Showing zeroes local positions and hiding parks the pieces at the world point ifcHidden.
	/// Notification bubbles stay suppressed while the buttons are hidden.
	/// </summary>
	public void SetHomeButtonsVisible(bool _mode)
	{
		bool mode = _mode;
		if(_mode)
		{
			lowerHUD.localPosition = Vector3.zero;
            bottlesTransform.localPosition = Vector3.zero;
            questButtonHUD.transform.localPosition = Vector3.zero;
		}
		else
		{	
			lowerHUD.position = ifcHidden;
            bottlesTransform.position = ifcHidden;
            questButtonHUD.transform.position = ifcHidden;
		}
        BubbleNotificationManager.dontShowBubbles = !_mode;
	}

	/// <summary>
	/// With no market open, the popup is queued and shown later by PopupRoutine. With the market
	/// open it appears at once, sorted 100 above the market canvas on the same layer.
	/// </summary>
	public void PurchasedPopUp(bool shells, int qty)
	{
		if(!shells)
		{
			if (Market.instance == null)
			{
				instance.queue.Add(delegate
				{
					MelvovexAudio.WEvent("popup");
					PopupPool.Instance.ReusePopup<FishingPopup>().Money(qty, FishingPopup.RewardLocation.Purchase);
				});
			}
			else
			{
				MelvovexAudio.WEvent("popup");
				FishingPopup pop = PopupPool.Instance.ReusePopup<FishingPopup>();
				pop.ForceOrder(Market.instance.canvas.sortingOrder + 100,Market.instance.canvas.sortingLayerName);
				pop.Money(qty, FishingPopup.RewardLocation.Purchase);
			}
		}
		else
		{
			if (Market.instance == null)
			{
				instance.queue.Add(delegate
				{
					MelvovexAudio.WEvent("popup");
					PopupPool.Instance.ReusePopup<FishingPopup>().HardMoney(qty, false);
				});
			}
			else
			{
				MelvovexAudio.WEvent("popup");
				FishingPopup pop = PopupPool.Instance.ReusePopup<FishingPopup>();
				pop.ForceOrder(Market.instance.canvas.sortingOrder + 100,Market.instance.canvas.sortingLayerName);
				pop.HardMoney(qty, false);
			}
		}
    }
    /// <summary>
    /// Set with buyedPopupQty to request the shells purchase popup; Update shows it and clears the
    /// flag.
    /// </summary>
    internal bool buyedPopup;
    internal int buyedPopupQty;

    public LockedVeil lockedVeil;

    /// <summary>
    /// stateStack is created only if none was assigned in the inspector. The coins controller is
    /// initialized and the locked veil starts hidden.
    /// </summary>
    public void Initialize()
	{
		if (stateStack == null)
		{ stateStack = new List<UIState>(); }
		CheckCatNotif();
		CheckMenuNotif();
        RefreshTopHUD();

        instance.coinsController.Initialize();

        if (lockedVeil.gameObject.activeSelf) { lockedVeil.gameObject.SetActive(false); }
    }

	/// <summary>
	/// Acts only while Editing or EditingBoat. ClosedMenu pops that state, then the home buttons
	/// and upper HUD return.
	/// </summary>
	public void HideEditMenu()
	{
		if(uiState == UIState.Editing || uiState == UIState.EditingBoat)
		{
			Fishing.instance.ShowMain(true);
			instance.ClosedMenu();
			SetHomeButtonsVisible(true);
            if (upperHUD_r.position.y > 10f) { upperHUD_r.localPosition = Vector3.zero; }
		}
    }

	/// <summary>
	/// Removes the first Menu entry from the stack without changing uiState.
	/// </summary>
	public void ForceNoMenu()
	{
		stateStack.Remove(UIState.Menu);
	}

	/// <summary>
	/// Pops the top state. An emptied stack means Main if the current zone is unlocked, otherwise
	/// LockedZone; else the new top becomes uiState without being pushed again. Example: [Menu,
	/// Editing] pops to [Menu] and recreates the main menu if none exists. On an empty stack only
	/// the cooldown and the bottle check run.
	/// </summary>
	public void ClosedMenu()
	{
        Boat.cooldown = 0.1f;
		if(stateStack.Count > 0)
		{
			stateStack.RemoveAt(stateStack.Count - 1);
			if(stateStack.Count == 0) { if (GeneralStats.currentZone.content < GeneralStats.GetZonesUnlocked()) EnterMain(); else uiState = UIState.LockedZone; }
			else
			{
				uiState = stateStack[stateStack.Count - 1];
				if(uiState == UIState.Menu)
				{
					if(MenuController.instance == null)
					{
						auxMainMenu = Instantiate(mainMenu, gameObject.transform) as GameObject;
					}
				}
			}
		}
        BottleSlots.instance.CheckParpadeo();
	}

	/// <summary>
	/// Every push needs a matching ClosedMenu, or the stack keeps stale states.
	/// </summary>
	public void ChangeState(UIState state)
	{
		stateStack.Add(state);
		uiState = state;
	}

	bool upgradeActive;
	/// <summary>
	/// true starts the smoke, hides the home buttons and sends the start sound once. false restores
	/// the buttons. With _nicely it switches to AnimationStatic, ends the smoke and fades the
	/// sound; otherwise it removes the smoke and sends the end sound.
	/// </summary>
	public void UpgradeActive(bool _mode, bool _nicely)
	{
		upgradeActive = _mode;
		if(upgradeActive)
		{
			GameControl.instance.craftSmoke.Appear();
            SetHomeButtonsVisible(false);
            if (!constructionSoundActive)
            {
                MelvovexAudio.WEvent("under_construction_start");
                constructionSoundActive = true;
            }
        }
		else
		{
			instance.SetHomeButtonsVisible(true);
			if(_nicely)
			{
				uiState = UIState.AnimationStatic;
				GameControl.instance.craftSmoke.MakeEnd();
                if (constructionSoundActive)
                {
                    MelvovexAudio.WEvent("under_construction_end_fade");
                    constructionSoundActive = false;
                }
            }
			else
			{
				GameControl.instance.craftSmoke.Disappear();
                if (constructionSoundActive)
                {
                    constructionSoundActive = false;
                    MelvovexAudio.WEvent("under_construction_end");
                }
            }
		}
	}

	/// <summary>
	/// Completes a boat upgrade. The stage rises to at most 3 and the equipped stage follows it. At
	/// stage 3 the final skin is added, and its popup and a rate check are queued before the
	/// celebration. UpgradeActive(false, true) leaves AnimationStatic, where PopupRoutine does not
	/// run, so these queued actions wait until the state changes.
	/// </summary>
	public void Open()
	{
        StaticAnalytics.BoatUpgrade((RelicMeta.Zone)GameControl.instance.loadedZone.index, (GameControl.instance.boat.meta.state.content)+1, 0);
        Tutorial.instance.OpenBoat();
        MelvovexAudio.WEvent("open_boat");
		if(GameControl.instance.boat.meta.state.content < 3)
		{
			GameControl.instance.boat.meta.state.SetValue(GameControl.instance.boat.meta.state.content + 1, false);
			GameControl.instance.boat.meta.equipedState.SetValue(GameControl.instance.boat.meta.state.content, false);
		}
		if(GameControl.instance.boat.meta.state.content == 3)
		{
			GameControl.instance.boat.meta.finalSkin.AddUnique();
			instance.queue.Add(delegate{
                MelvovexAudio.WEvent("popup");
                PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(GameControl.instance.boat.meta.finalSkin, true, true, false, false, false, false, true, 1,
                    GeneralStats.zoneMetas[GeneralStats.currentZone.content].boat.nameLocalizationId);
            });
			instance.queue.Add(delegate
			{
				// The rate popup needs a day (86400 s) since it was last shown, no opt-out, at
				// least 5 new cats and skins, and skin 172 at state 0.
				if(GeneralStats.lastRateShowed.content + 24 * 60 * 60 < Belnoren.Tools.NowSeconds() && !GeneralStats.dontShowAgainRate.content && GeneralStats.newCatsAndSkins.content >= 5 && GeneralStats.idSkins[172].state.content == 0)
				{
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
				}
			});
		}
		instance.queue.Add(delegate
		{
			GameControl.instance.fishing.HideRod();
            MelvovexAudio.WEvent("open_gacha_wee");
            MelvovexAudio.WEvent("open_gacha_new");
            boatConfetti.Play();
			for(int i = 0; i < GameControl.instance.boat.slots.Length; i++)
			{
				BoatSlot slot = GameControl.instance.boat.slots[i];
				if(slot.cat != null){
					slot.cat.MiniHappy(false, delegate{
						Fishing.instance.GrabRod();
					});
					if(GeneralStats.NormalCatsObtained() == 0){ NewTutorial.instance.PrepareFor(8); } // click on bottles tutorial
				}
			}
		});

		DailySystem.QuestEvent(QuestType.UpgradeShip, 1);

		UpgradeActive(false, true);
		for(int i = 0; i < GameControl.instance.boat.slots.Length; i++)
		{
			BoatSlot slot = GameControl.instance.boat.slots[i];
			// A free unlocked cat is looked up for each slot but placed only in an empty one.
			CatMeta catM = GeneralStats.GetFreeUnlockedCat();
			if(slot.cat == null && catM != null)
			{
				Cat cat = SailorPool.GetCat(catM);
				GameControl.instance.SetCat(cat, i);
				slot.cat.freezeAnims = false;
			}
			// The last slot gets a need drawn from three states; Random.Range with ints excludes
			// the upper bound, giving index 0, 1 or 2.
			if (i == GameControl.instance.boat.slots.Length-1)
			{
				SlotMeta.SlotState[] states = new SlotMeta.SlotState[3];
				states[0] = SlotMeta.SlotState.Bored;
				states[1] = SlotMeta.SlotState.Dirty;
				states[2] = SlotMeta.SlotState.Hungry;
				int rand = UnityEngine.Random.Range(0, states.Length);
				GameControl.instance.boat.meta.slots[i].state.SetValue((int)states[rand], false);
			}
		}
		BubbleNotificationManager.instance.ClearedNotif();
	}

	#region -- BACK STACK
	/// <summary>
	/// Registers with the back stack before the base subscription.
	/// </summary>
	public override void Suscribe()
	{
		BackStackAndroid.Stack(this);
		base.Suscribe();
	}

	/// <summary>
	/// Back on this base screen always opens the quit popup.
	/// </summary>
	public override void Back()
	{
        MelvovexAudio.WEvent("button");
        BackStackAndroid.Instance.OpenQuitPopUp();
	}
	#endregion

	/// <summary>
	/// The map is created at the scene root; the pushed MenuFullScreen state makes Update park the
	/// main canvas.
	/// </summary>
	public void MapButton()
	{
		if(uiState == UIState.Main)
		{
			instance.ChangeState(UIState.MenuFullScreen);
            MelvovexAudio.WEvent("button");
			Instantiate(mapMenu);
		}
	}

	/// <summary>
	/// Zone change from the map. State 1 zones get the same first-opening steps as in LateUpdate.
	/// The state is forced to Main without touching stateStack, and the avatars snap home.
	/// </summary>
	public void ChangeZone(int zone)
	{
        MelvovexAudio.WEvent("button");
        GeneralStats.currentZone.SetValue(zone,false);
		bool timeForAnim = false;
		if(GeneralStats.zoneMetas[zone].state.content == 1)
		{
            MelvovexAudio.WEvent("open_boat");

            GeneralStats.zoneMetas[zone].state.SetValue(0,false);
			GeneralStats.zoneMetas[zone].zoneCat.AddUnique();
            GeneralStats.zoneMetas[zone].zoneCat.CleanNew();
			GeneralStats.zoneMetas[zone].boat.lastDirt.SetValue(Belnoren.Tools.NowSeconds(),false);
			GeneralStats.zoneMetas[zone].boat.slots[0].catIdPref.SetValue(GeneralStats.zoneMetas[zone].zoneCat.id,false);
			GeneralStats.zoneMetas[zone].boat.slots[0].Refresh();
			GeneralStats.zoneMetas[zone].zoneCat.Equipped();
			ShoalSystem.NewShoalAtZone(zone, Belnoren.Tools.NowSeconds());
			timeForAnim = true;
		}
		GameControl.instance.RefreshZone(zone);
		Fishing.ingame = false;
		if(uiState != UIState.Main) { uiState = UIState.Main; }
		if(timeForAnim) { GameControl.instance.currentZone.StartMiniAnim(); }
		avatar[0].transform.position = startingPosAvatar[0].position;
		avatar[1].transform.position = startingPosAvatar[1].position;
	}

	public void QuestButton()
	{
		GoMarket(Market.MarketSource.QuestNotif);
	}

    public void SpinButton()
    {
        GoMarket(Market.MarketSource.SpinNotif);
    }

    public void MarketButton()
	{
        if (marketNotification.activeSelf) { StaticAnalytics_GameAnalytics.MarketNotification(); }

		GoMarket(Market.MarketSource.MarketNotif);
	}

	/// <summary>
	/// Opens only from Main and hides the current zone's object while the store is open.
	/// </summary>
	public void GoMarket(Market.MarketSource _source)
	{
		if(uiState == UIState.Main)
		{
			MelvovexAudio.WEvent("popup");
			Market market = GameControl.instance.OpenStore(_source);
			GameControl.instance.currentZone.gameObject.SetActive(false);
		}
	}

	[HideInInspector]
	public bool focused;
	Cat focus;
	Vector3 resetPosCam;
	public GameObject questsObject;
    public GameObject spinObject;

	/// <summary>
	/// Update then follows the cat with the camera. uiState is assigned directly, not pushed, so
	/// ResetCamera returns to Main rather than popping.
	/// </summary>
	public void FocusToCat(Cat cat, BoatSlot slot)
	{
		BubbleNotificationManager.dontShowBubbles = true;
		focus = cat;
		focused = true;
		CatUIController.instance.PrepareForCat(cat, slot);
		uiState = UIState.Focused;
        SetHomeButtonsVisible(false);
        if (menuButton.activeSelf) { menuButton.SetActive(false); }
    }

    public void ResetCamera()
	{
		focused = false;
		BubbleNotificationManager.dontShowBubbles = false;
		EnterMain();
		SetHomeButtonsVisible(true);
		if (!menuButton.activeSelf) { menuButton.SetActive(true); }
    }

	public void RefreshTopHUD()
	{
		
		// questsObject is shown while any daily quest is still uncollected.
		bool questComplete = false;
		for(int i = 0; i < DailySystem.quests.Length; i++)
		{
			if(!DailySystem.QuestCollected(i))
			{
				questComplete = true;
			}
		}
		if(questsObject.activeSelf != questComplete){ questsObject.SetActive(questComplete); }

        bool released = Belnoren.Publi.ready;

        // Spin is shown when the free spin is unused, or the video spin is unused and ads are
        // ready. It is always hidden before the second bottle is opened.
        if (spinObject.activeSelf != (!DailySystem.spinDone.content || (!DailySystem.videoSpinDone.content && Belnoren.Publi.ready))) { spinObject.SetActive(!DailySystem.spinDone.content || (!DailySystem.videoSpinDone.content && Belnoren.Publi.ready)); }

        if (GeneralStats.openedBottles.content < 2) { spinObject.SetActive(false); }
    }

    /// <summary>
    /// Indices 0 and 1 are the next-zone and previous-zone avatars; startingPosAvatar holds their
    /// rest positions.
    /// </summary>
    public GameObject[] avatar;
	public Transform[] startingPosAvatar;
	/// <summary>
	/// Filled by StartSwipe with how far each avatar stands from rest, so a drag that begins
	/// mid-ease does not jump.
	/// </summary>
	float [] xAvatarOffset = new float [2];
	public AnimationCurve swipeCurve;

	static System.Action sa;
	static System.Action sb;
	static System.Action se;

	Vector3 startingPosMouse;
	/// <summary>
	/// Records the world-space start of the drag and each avatar's current offset; Update then
	/// drags the avatars until release.
	/// </summary>
	public void StartSwipe()
	{
		posibleSwipe = true;
		startingPosMouse = UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition);
		xAvatarOffset[0] = avatar[0].transform.position.x - startingPosAvatar[0].position.x;
		xAvatarOffset[1] = avatar[1].transform.position.x - startingPosAvatar[1].position.x;
	}

	/// <summary>
	/// Rate at which the avatars ease back to rest between swipes.
	/// </summary>
	public float avatarSpeed = 1f;
}
