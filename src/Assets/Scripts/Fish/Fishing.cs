/*
 * Runs the fishing minigame. A buoy sweeps back and forth across a bar normalized to 0..1, and a
 * tap is scored against the zone's shoal or against a random precision spot to pay out coins,
 * wood, shells or a relic. StartGame prepares the bar and bait panel, EndedThrowing switches to
 * the Moving phase, and HitFishing while Moving runs ClickCatch and Caught2. The Pull phase then
 * counts down one second before EndPostFishing hides the interface. FishingUpdate advances its
 * timers by Time.deltaTime, so it expects one call per frame; it refreshes per-zone try limits,
 * shoal scenery, the sweep and the prize labels, all resting on static prefs and server-tunable
 * values that Initialize must create first.
 */
using Belnoren;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Fishing : Interface
{	
	/// <summary>
	/// Singleton assigned in Awake. RechargeFishLimit, DoUseBaitFX and CheckFishLimit's refill
	/// effect dereference it without a null check, while RefillZone checks it.
	/// </summary>
	public static Fishing instance;
	public BoyaFX boyaFX;
	public RectTransform marker;
	public Transform anchor;
	public Transform anchorPositionReference;
	public Transform rod;
	public SpriteRenderer rodRender;
	public Transform canvas;
	public Transform rodTr;
	/// <summary>
	/// Used by BoyaDefaultPos as the horizontal distance in world units between the lead cat and
	/// the resting buoy.
	/// </summary>
	public const float bittenTime = 1.5f;
	public GameObject[] shoalParticles;// normal, preciosa, legendaria
	/// <summary>
	/// Tier widths as fractions of the catch window. A proximity of at least 1-0.2=0.8 gives prize
	/// size 2, at least 1-0.6=0.4 gives size 1, and anything above 0 gives size 0. SetShoals scales
	/// the bar markers by the same fractions.
	/// </summary>
	public readonly float[] shoalSizes = new float[] {1f, 0.6f, 0.2f};
	/// <summary>
	/// Seconds left before the released prize sprite and its count are hidden. ReleasePrize sets it
	/// to 2; it is negative when idle.
	/// </summary>
	private float textGone = -1f;
	/// <summary>
	/// Seconds left of the 0.8 s rise of the multiplier label. Caught2 sets it and FishingUpdate
	/// counts it down.
	/// </summary>
	private float textFloat = -1f;

	[Header("INFO LABELS")]
	public SpriteRenderer fishPrize;
	public SpriteRenderer fishPrize2;
	public Image[] prizeText;
	public RectTransform prizeTextTr;
	public Image prizeText2;
	public Image prizeText3;
	public Color specialBonusColor;
	private Vector3 originalTextPos;
	public Sprite[] fishPrizes;
	public AnimationCurve labelCurve;
	public Sprite[] multiplierSprites;
	public Sprite[] numberSprites;
	public ParticleSystem perfectFX;

	[Header("BAR INTERFACE")]
	public Text fillText;
	public Image fillImage;
	public Sprite normalRod;
	public Sprite brokenRod;

	/// <summary>
	/// Normalized buoy position: 0 at the left shoal limit, 1 at the right. ReduceUpdate keeps it
	/// inside [0,1] by reflecting at the ends.
	/// </summary>
	public static float boyaPosition = 0.0f;
	/// <summary>
	/// Sweep direction: true moves toward 1, false toward 0. It flips at each bounce.
	/// </summary>
	private bool boyaSide = false;
	private static float worldLimit1 {
		get {
			return UIController.instance.shoalLimitRight.position.x;
		}
	}
	private static float worldLimit2 {
		get {
			return UIController.instance.shoalLimitLeft.position.x;
		}
	}
	/// <summary>
	/// Snapshots of the two limits taken in Initialize. SetShoalsScenario places the shoal
	/// particles with these instead of the live values.
	/// </summary>
	private static float worldLimit1b;
	private static float worldLimit2b;
	/// <summary>
	/// World x of the buoy marker. For example, limits -5 and 5 with boyaPosition 0.25 give -2.5.
	/// </summary>
	public static float markerX {
		get {
			return Mathf.Lerp(worldLimit2, worldLimit1, boyaPosition);
		}
	}

	[Header("BROKEN ROD")]
	public SpriteRenderer brokenRodRightArmSpriteRenderer;
	public Transform brokenRodTr;
	public Transform brokenRodRightArm;
	public EventSystem events;

	public CanvasGroup canvasGroup;
	public ParticleSystem rechargeLimitFX;
	public ParticleSystem useBaitFX;
	
	[SerializeField] private AnimationCurve shakeNotificationAnimation = null;
	[SerializeField] private Transform shoalNotificationTransform = null;
	[SerializeField] private Image shoalNotificationImage = null;

	float shakeAnimTime = 0.0f;

	bool zoneNotificationEnabled = false;

	Vector3 shoalNotificationPosition = new Vector3();

	public static bool hasFishedInThisZone = false;
	bool showNotificationInThisZone = false;
	bool zoneWithShoals = false;
	GameObject currentShoalInZone;

	public static ServerFloat r_coinOverProb;
	public static ServerFloat r_sizeBaitMultiplier;
	public static ServerFloat r_qtyBaitMultiplier;
	public static ServerFloat r_speedBaitDivider;
	public static ServerFloat[] r_specialMultiplicators;
	public static ServerFloat[] r_normalMultiplicators;
	public static ServerInt[] r_hardNormalFishingQty;
	public static ServerInt r_hardSpecialFishingQty;
	public static ServerFloat r_coinsFishingBaseMin;
	public static ServerFloat r_coinsFishingBaseMax;
	public static ServerFloat r_woodFishingBaseMin;
	public static ServerFloat r_woodFishingBaseMax;
	public static ServerInt r_coinsFishingClearMin;
	public static ServerInt r_coinsFishingClearMax;
	public static ServerInt r_woodFishingClearMin;
	public static ServerInt r_woodFishingClearMax;
	public static ServerInt r_fishLimit;
	public static ServerInt r_fishLimitTime;
	/// <summary>
	/// Remaining tries per zone. CheckFishLimit walks the first 8 entries.
	/// </summary>
	public static PrefIntArray fishLimit;
	/// <summary>
	/// Per zone, the Tools.NowSeconds time at which the recharge countdown began. Caught2 sets it
	/// when a zone at full tries takes a catch.
	/// </summary>
	public static PrefLong[] fishLimitTime;
	public static PrefInt fishLimitRefills;
	public static PrefBool fishLimitVideo;
	public static PrefBool tutorialSeen;

	//Stats prefs
	public static PrefInt totalFishes;
	public static PrefInt totalShellShoalsFished;
	public static PrefInt totalMoneyShoalsFished;

	/// <summary>
	/// Must run before any limit or progress helper. It creates the server defaults, the per-zone
	/// limit prefs and their timestamps, the refill and tutorial flags, and three cumulative stats
	/// registered with SaveCentral. It also snapshots the shoal limits, so UIController.instance
	/// must already exist.
	/// </summary>
	public static void Initialize()
	{
		InitializaVars();

		fishLimit = new PrefIntArray("fishLimit", Pref.MergeType.Local, r_fishLimit.content, 8);
		fishLimitTime = new PrefLong[fishLimit.prefs.Length];
		// One timestamp per limit entry, each under its own indexed key and starting at 0. A zone
		// that has lost tries before its timestamp is ever set therefore counts as overdue and
		// refills on the next check.
		for(int i = 0; i < fishLimitTime.Length; i++) fishLimitTime[i] = new PrefLong("fishLimitTime"+i, Pref.MergeType.Local, 0);
		fishLimitRefills = new PrefInt("fishLimitRefills", Pref.MergeType.Local, 0);
		fishLimitVideo = new PrefBool("fishLimitVideo", Pref.MergeType.Local, false);
		tutorialSeen = new PrefBool("tutorialSeen", Pref.MergeType.Local, false);
		worldLimit1b = worldLimit1;
		worldLimit2b = worldLimit2;

		totalFishes = new PrefInt("totalFishes", Pref.MergeType.Incremental, 0);
		SaveCentral.AddPref(totalFishes);

		totalShellShoalsFished = new PrefInt("totalShellShoalsFished", Pref.MergeType.Incremental, 0);
		SaveCentral.AddPref(totalShellShoalsFished);
		
		totalMoneyShoalsFished = new PrefInt("totalMoneyShoalsFished", Pref.MergeType.Incremental, 0);
		SaveCentral.AddPref(totalMoneyShoalsFished);
	}
	/// <summary>
	/// Builds the tunable values, each keyed by name with a local default. The null check makes
	/// repeat calls do nothing; PrepareBaitPanel calls this on every cast.
	/// </summary>
	public static void InitializaVars()
	{
		if(r_sizeBaitMultiplier == null)
		{
			r_coinOverProb = new ServerFloat("coinOverProb", 0.5f);
			r_sizeBaitMultiplier = new ServerFloat("sizeBaitMultiplier", 2f);
			r_qtyBaitMultiplier = new ServerFloat("qtyBaitMultiplier", 2f);
			r_speedBaitDivider = new ServerFloat("speedBaitDivider", 2f);
			// Indexed by prize size 0..2. By default special shoals pay 6/9/15x and normal
			// precision catches pay 2/3/5x.
			r_specialMultiplicators = new ServerFloat[3];
			r_specialMultiplicators[0] = new ServerFloat("specialMultiplicators0", 6f);
			r_specialMultiplicators[1] = new ServerFloat("specialMultiplicators1", 9f);
			r_specialMultiplicators[2] = new ServerFloat("specialMultiplicators2", 15f);
			r_normalMultiplicators = new ServerFloat[3];
			r_normalMultiplicators[0] = new ServerFloat("normalMultiplicators0", 2f);
			r_normalMultiplicators[1] = new ServerFloat("normalMultiplicators1", 3f);
			r_normalMultiplicators[2] = new ServerFloat("normalMultiplicators2", 5f);
			r_hardSpecialFishingQty = new ServerInt("hardSpecialFishingQty", 1);
			r_coinsFishingBaseMin = new ServerFloat("coinsFishingBaseMin", 1f);
			r_coinsFishingBaseMax = new ServerFloat("coinsFishingBaseMax", 2f);
			r_woodFishingBaseMin = new ServerFloat("woodFishingBaseMin", 1f);
			r_woodFishingBaseMax = new ServerFloat("woodFishingBaseMax", 2f);
			r_coinsFishingClearMin = new ServerInt("coinsFishingClearMin", 1);
			r_coinsFishingClearMax = new ServerInt("coinsFishingClearMax", 3);
			r_woodFishingClearMin = new ServerInt("woodFishingClearMin", 1);
			r_woodFishingClearMax = new ServerInt("woodFishingClearMax", 3);
			// Total tries shared across unlocked zones; see CurrentTriesPerZone.
			r_fishLimit = new ServerInt("fishLimit", 80);
			// Recharge delay in seconds: 2 hours is 7200.
			r_fishLimitTime = new ServerInt("fishLimitTime", 2 * 60 * 60);
		}
	}

	/// <summary>
	/// Registers the singleton and activates the bait panel object. Elsewhere the panel is hidden
	/// by moving it to y 20 (ClickCatch, ShutDown).
	/// </summary>
	private void Awake()
	{
		instance = this;

		if(!baitPanel.activeSelf)
		{
			baitPanel.SetActive(true);
		}
	}

	/// <summary>
	/// Per-frame visuals that run in every phase. It tracks the broken-rod arm, animates the bait
	/// panel and buttons, bobs the tutorial pointers, hides shoal particles for inactive zones and
	/// shakes the shoal notification.
	/// </summary>
	private void Update()
	{
		// While the broken rod is shown, its arm copies the transform of the left arm of the cat
		// in boat slot 0.
		if(!rodHiden && brokenRodRightArmSpriteRenderer.enabled)
		{
			Cat currentLeader = GameControl.instance.boat.slots[0].cat;

			if(currentLeader != null)
			{
				brokenRodRightArm.transform.position = currentLeader.armLRend.transform.position;
				brokenRodRightArm.transform.rotation = currentLeader.armLRend.transform.rotation;
			}
		}

		// The panel y follows baitPanelAnimUp only while baitPanelActive; otherwise it keeps its
		// y, so the parked 20 stays. The curve time is timer*speed/1000, and PrepareBaitPanel
		// resets the timer.
		baiPanelAnimTimer += Time.deltaTime;
		baitPanel.transform.position = new Vector3(0, baitPanelActive ? baitPanelAnimUp.Evaluate(baiPanelAnimTimer*baitPanelSpeed/1000)*baitPanelAnimScale : baitPanel.transform.position.y, 0);
		// Buttons whose bait is in stock and has never been used pulse between 0.9 and 1.1 scale
		// on a one-second cycle. All other buttons stay at scale 1.
		for(int i = 0; i < 3; i++)
		{
			baitButtons[i].transform.localScale = Vector3.one*(((baitsQty.prefs[i].content > 0) && !GeneralStats.firstBaitsUsed.prefs[i].content) ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad*2, 1)) : 1);
		}

		// Tutorial pointers bob between 0 and -75 local units on the same one-second cycle.
		if(shoalPatusa.enabled)
		{
			shoalPatusa.transform.localPosition = new Vector3(shoalPatusa.transform.localPosition.x, -Mathf.PingPong(Time.timeSinceLevelLoad*2, 1)*75, shoalPatusa.transform.localPosition.z);
		}

		if(shoalNormalPatusa.enabled)
		{
			shoalNormalPatusa.transform.localPosition = new Vector3(shoalNormalPatusa.transform.localPosition.x, -Mathf.PingPong(Time.timeSinceLevelLoad*2, 1)*75, shoalNormalPatusa.transform.localPosition.z);
		}

		// When the zone object is inactive, the particle object for this zone's shoal type is
		// switched off. The >= 0 test skips negative shoal types.
		if(!GameControl.instance.currentZone.gameObject.activeSelf && (int)ShoalSystem.TypeShoal(GeneralStats.currentZone.content) >= 0)
		{
			currentShoalInZone = shoalParticles [(int)ShoalSystem.TypeShoal(GeneralStats.currentZone.content)];

			if(currentShoalInZone != null)
			{
				if(currentShoalInZone.activeSelf)
				{
					currentShoalInZone.SetActive(false);
				}
			}
		}

		// Coloco o icono que avisa si hai bancos de peixes no chan se hai banco que non fora pescado/pescable aínda.

		if(ShoalSystem.HasShoal(GeneralStats.currentZone.content) && GeneralStats.currentZone.content < GeneralStats.GetZonesUnlocked() && !hasFishedInThisZone == true && GameControl.instance.currentZone.gameObject.activeSelf)
		{
			// Bubble suppression is set in StartGame and cleared in HideFishingInterface, so the
			// notification stays hidden while fishing.
			shoalNotificationImage.gameObject.SetActive(BubbleNotificationManager.dontShowBubbles? false : true);
		}
		else
		{
			if(shoalNotificationImage.gameObject.activeSelf)
			{
				shoalNotificationImage.gameObject.SetActive(false);
			}

			// Parked off-screen at 20 whenever the notification is not shown.
			shoalNotificationTransform.transform.position = new Vector3(20, 20, 20);
		}

		if(shoalNotificationImage.gameObject.activeSelf)
		{
			shakeAnimTime += Time.deltaTime;
			// Wrapped to [0,1) so the shake curve loops every second. The icon is also snapped to
			// the position computed by SetShoalsScenario.
			shakeAnimTime = shakeAnimTime % 1;

			shoalNotificationTransform.transform.position = shoalNotificationPosition;
			shoalNotificationImage.transform.localEulerAngles = new Vector3(0, 0, 1) * shakeNotificationAnimation.Evaluate(shakeAnimTime);
		}
	}

	/// <summary>
	/// Moves the canvas off-screen. If a lead cat exists and no UI animation is running, the rod
	/// can be attached to it; otherwise the rod is parked. Passing false leaves the rod where it is
	/// in the first case.
	/// </summary>
	public void ShowMain(bool _grabRod = true)
	{
		canvas.position = Vector3.one*20;
		if(GameControl.instance.leadCat != null && UIController.uiState != UIState.Animation)
		{
			if(_grabRod)
				GrabRod();
		}
		else
		{
			HideRod();
		}
	}

	/// <summary>
	/// Reparents both rods to this object and parks them at 20. rodHiden stops Update from tracking
	/// the broken arm.
	/// </summary>
	public void HideRod()
	{
		rod.SetParent(transform);
		rod.position = Vector3.one*20;
		brokenRodTr.SetParent(transform);
		brokenRodTr.position = Vector3.one*20;
		rodHiden = true;
	}

	/// <summary>
	/// Does nothing without a lead cat. Both rods are attached at the cat's origin with identity
	/// local transform.
	/// </summary>
	public void GrabRod()
	{
		if(GameControl.instance.leadCat != null)
		{
			rod.SetParent(GameControl.instance.leadCat.transform);
			rod.localPosition = Vector3.zero;
			rod.localScale = Vector3.one;
			rod.localRotation = Quaternion.identity;
			// The sorting order is the cat's currentPos + 18, so the rod draws relative to that
			// cat's slot.
			rodRender.sortingOrder = GameControl.instance.leadCat.currentPos+14+5-1;
			FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.Rest);
			brokenRodTr.SetParent(GameControl.instance.leadCat.transform);
			brokenRodTr.localPosition = Vector3.zero;
			brokenRodTr.localScale = Vector3.one;
			brokenRodTr.localRotation = Quaternion.identity;
			brokenRodRightArmSpriteRenderer.sortingOrder = GameControl.instance.leadCat.currentPos+14+5-1;
			// The rod looks broken whenever the current zone has no tries left.
			RodMode(GetCurrentZoneProg() <= 0);
			rodHiden = false;
			shoalNotificationTransform.transform.position = new Vector3(20, 20, 20);
			// Shows the notification for any shoal, without Update's fished-here check; Update
			// re-evaluates it on the next frame.
			shoalNotificationImage.gameObject.SetActive(ShoalSystem.HasShoal(GeneralStats.currentZone.content)? true : false);
		}
	}
	/// <summary>
	/// Swaps the rod sprite, the broken arm and the buoy's anchor transform together, so all three
	/// always match the same state.
	/// </summary>
	public void RodMode(bool broken)
	{
		rodRender.sprite = broken ? brokenRod : normalRod;
		brokenRodRightArmSpriteRenderer.enabled = broken;
		boyaFX.anchorTr = broken ? boyaFX.brokenAnchorTr : boyaFX.normalAnchorTr;
	}

	/// <summary>
	/// Brings the canvas back and places the anchor 2 units above the reference (y - (-2)).
	/// </summary>
	void ShowAll()
	{
		canvas.localPosition = Vector3.zero;
		anchor.position = new Vector3(0, anchorPositionReference.position.y-(-2), 0);
	}
	/// <summary>
	/// Unlike HideRod, this leaves brokenRodTr and rodHiden untouched.
	/// </summary>
	public void HideAll()
	{
		canvas.position = Vector3.one*20;
		rod.SetParent(transform);
		rod.position = Vector3.one*20;
	}

	/// <summary>
	/// Clears leftover prize sprite and labels when a zone loads.
	/// </summary>
	public void LoadZone()
	{
		fishPrize2.enabled = false;
		prizeTextTr.transform.position = new Vector3(20, 20, 0);
		prizeText2.enabled = false;
		prizeText3.enabled = false;
	}

	/// <summary>
	/// Seconds left on the refill effect cooldown. DoRefillFX sets it to 1 and CheckFishLimit
	/// counts it down; it is negative when idle.
	/// </summary>
	public static float rechargeLimitCooldown = -1;
	/// <summary>
	/// For each of 8 zones, it clamps a future timestamp to now and refills a zone that has lost
	/// tries once its timestamp is older than r_fishLimitTime. Example: delay 7200 s, 10 of 27
	/// tries, timestamp 7300 s ago → refilled to 27. The effect plays only for the current zone
	/// with no Curtain instance.
	/// </summary>
	public static void CheckFishLimit()
	{
		if(rechargeLimitCooldown >= 0)
		{
			rechargeLimitCooldown -= Time.deltaTime;
		}

		int triesPerZone = CurrentTriesPerZone();
		for(int i = 0; i < 8; i++)
		{
			if(fishLimitTime[i].content > Tools.NowSeconds()) fishLimitTime[i].SetValue(Tools.NowSeconds()); //In case something goes terrible wrong, e.g. time travel
			if(fishLimit.prefs[i].content < CurrentTriesPerZone() && Tools.NowSeconds() - fishLimitTime[i].content > r_fishLimitTime.content)
			{
				RechargeFishLimit(i);
				if(Curtain.instance == null && i == GeneralStats.currentZone.content)
					instance.DoRefillFX();
			}

			// Caps counts above the per-zone maximum, which falls as zones unlock: 80 tries over 2
			// zones is 40 each, over 3 zones is 27.
			if(fishLimit.prefs[i].content > triesPerZone) {
				fishLimit.prefs[i].SetValue(triesPerZone);
			}
		}
	}
	/// <summary>
	/// Refills the zone, then refreshes the shoal scenery, which needs instance.
	/// </summary>
	public static void RechargeFishLimit(int _zone)
	{
		RefillZone(_zone);
		instance.SetShoalsScenario();
	}
	/// <summary>
	/// Sets the zone back to the full per-zone count. With a scene instance, it also refreshes the
	/// rod look for the current zone, which need not be _index.
	/// </summary>
	public static void RefillZone(int _index)
	{
		fishLimit.prefs[_index].SetValue(CurrentTriesPerZone());
		if (instance != null) instance.RodMode(GetCurrentZoneProg() <= 0);
	}
	/// <summary>
	/// Plays the refill effect and sound and starts the one-second cooldown.
	/// </summary>
	public void DoRefillFX()
	{
		rechargeLimitCooldown = 1;
		instance.rechargeLimitFX.Play();
		MelvovexAudio.WEvent("recharge_fish_limit");
	}
	/// <summary>
	/// Uses the same sound event as the refill effect.
	/// </summary>
	public static void DoUseBaitFX()
	{
		instance.useBaitFX.Play();
		MelvovexAudio.WEvent("recharge_fish_limit");
	}

	/// <summary>
	/// Runs the limit check and shoal scenery on every call and the sweep only while ingame. It
	/// then animates the multiplier label and hides the released prize when textGone runs out.
	/// </summary>
	public void FishingUpdate()
	{
		CheckFishLimit();
		SetShoalsScenario();
		
		if(ingame)
		{
			ReduceUpdate();
		}

		// Over 0.8 s the label rises 0.4 units; the curve input goes from 0 to 1 as textFloat
		// falls from 0.8 to 0.
		if(textFloat > 0)
		{
			textFloat -= Time.deltaTime;
			prizeText2.transform.position = Vector3.Lerp(originalTextPos, originalTextPos + Vector3.up*0.4f, labelCurve.Evaluate((0.8f - textFloat)/0.8f));
		}
		// The fade begins in the last 0.25 s and continues after textFloat goes negative, losing 2
		// alpha per second until alpha is 0 or below.
		if(textFloat < 0.25f)
		{
			if(prizeText2.color.a > 0f)
			{
				Color c = prizeText2.color;
				c.a -= Time.deltaTime*2f;
				prizeText2.color = c;
			}
		}

		// The released prize stays for the 2 s set in ReleasePrize; then the sprite is hidden and
		// its count parked.
		if(textGone > 0)
		{
			textGone -= Time.deltaTime;
			if(textGone <= 0) {
				if (fishPrize2.enabled) {
					fishPrize2.enabled = false;
					prizeTextTr.position = new Vector3(20, 20, 0);
					prizeText3.enabled = false;
				}
			}
		}
	}
	/// <summary>
	/// Shows a number with one digit sprite per Image. Digit i of the decimal string goes to
	/// prizeText[i], and extra images are disabled. For 125 with four images: 1, 2 and 5 are shown
	/// and the fourth is off. Digits beyond the number of images are not shown.
	/// </summary>
	void SetUpPrizeText(int number)
	{
		string s = number.ToString();

		for(int i = 0; i < prizeText.Length; i++)
		{
			if(i < s.Length)
			{
				// Subtracting '0' turns the character into its digit value, so numberSprites is
				// read in digit order 0-9.
				int n = s[i] - '0';
				prizeText[i].sprite = numberSprites[n];
				prizeText[i].enabled = true;
			}else{
				prizeText[i].enabled = false;
			}
		}
		// Rebuilds the layout at once so the enabled digits are arranged in the same frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(prizeTextTr);
	}

	/// <summary>
	/// Clears the buoy bite state, hides the bar and returns the phase to Prev. The sweep starts
	/// only when EndedThrowing runs.
	/// </summary>
	private void SetupMiniGame()
	{
		boyaFX.HaltBitten();
		canvasGroup.alpha = 0;
		BoyaFX.instance.targetBuoyHeight = 0.2f;
		ReduceInitialize();

		RefreshFishLimit();
	}

	/// <summary>
	/// Updates the tries bar: percentage text, fill and colour.
	/// </summary>
	private void RefreshFishLimit()
	{
		float prog = GetCurrentZoneProg();
		// Exactly one try left reads 1% rather than the rounded value; 1 of 27 would otherwise
		// show 4%.
		fillText.text = fishLimit.prefs[GeneralStats.currentZone.content].content == 1 ? "1%" : (Mathf.RoundToInt(prog*100)).ToString() + "%";
		// At zero tries the bar is drawn full and red.
		fillImage.fillAmount = prog <= 0 ? 1 : prog;
		fillImage.color = prog <= 0 ? UIController.instance.red : UIController.instance.violet;
	}

	public static float GetCurrentZoneProg()
	{
		return GetZoneProg(GeneralStats.currentZone.content);
	}
	/// <summary>
	/// Fraction of tries left, e.g. 10 of 27 is about 0.37. It can exceed 1 until CheckFishLimit
	/// clamps a count above the maximum.
	/// </summary>
	public static float GetZoneProg(int _zone)
	{
		return ((float)fishLimit.prefs[_zone].content)/((float)CurrentTriesPerZone());
	}

	/// <summary>
	/// Seconds until the zone recharges: the delay minus the time since its timestamp. It goes
	/// negative once overdue, e.g. 7200 - 7300 = -100.
	/// </summary>
	public static int GetZoneTimeLeft(int _zone)
	{
		return r_fishLimitTime.content - (int)(Tools.NowSeconds() - fishLimitTime[_zone].content);
	}

	/// <summary>
	/// Remaining-time fraction of the full delay, e.g. 3600 of 7200 is 0.5.
	/// </summary>
	public static float GetZoneTimeLeftProg(int _zone)
	{
		return ((float)GetZoneTimeLeft(_zone)) / ((float)r_fishLimitTime.content);
	}

	/// <summary>
	/// Total tries split evenly over unlocked zones and rounded up: 80 over 3 zones gives 27.
	/// </summary>
	public static int CurrentTriesPerZone()
	{
		return Mathf.CeilToInt(((float)r_fishLimit.content)/((float)GeneralStats.GetZonesUnlocked()));
	}

	/// <summary>
	/// The coin and wood weights always sum to 2 and are 1 each at the default 0.5. At 0.7, coins
	/// get 1.4 and wood 0.6.
	/// </summary>
	public static float CoinProbMultiplier()
	{
		return r_coinOverProb.content*2;
	}
	public static float WoodProbMultiplier()
	{
		return (1-r_coinOverProb.content)*2;
	}

	/// <summary>
	/// Weighted pick: it draws f in [0, total] and returns the first index whose running sum
	/// reaches f. With {0.3, 0.7} and f 0.5: 0.3 &lt; 0.5, then 1.0 ≥ 0.5, so it returns 1. An
	/// empty array returns -1, and all-zero weights return 0.
	/// </summary>
	public static int GetProbArray(float[] _probs)
	{
		float totalSize = 0;
		for(int i = 0; i < _probs.Length; i++) totalSize += _probs[i];

		int r = -1;
		float f = Random.Range(0, totalSize);
		float o = 0;
		for(int i = 0; i < _probs.Length && r < 0; i++)
		{
			o += _probs[i];
			if(f <= o) r = i;
		}
		return r;
	}

	/// <summary>
	/// Scores the tap and pays out. The buoy's distance to the shoal (zone with a shoal) or to
	/// precisionPos (zone without one) becomes a proximity that selects a special catch, a normal
	/// catch or a miss. It then credits rewards, spends active baits, updates tries and their
	/// timer, and prepares the prize visuals. It returns the reward type as an int.
	/// </summary>
	int Caught2()
	{
		// The very first catch closes the running tutorial phase.
		if(GeneralStats.timesFished.content <= 0)
		{
			NewTutorial.instance.Hide();
			NewTutorial.instance.EndTutorialPhase();
		}
		GeneralStats.timesFished.SetValue(GeneralStats.timesFished.content + 1);

		GCenter.CalcPercents(6);

		ShoalSystem.ShoalType type = ShoalSystem.ShoalType.Coins;
		int qty = -1;
		int multiplierX = 0;
		float proxSpecial = 0;
		float proxNormal = 0;

		int zone = GeneralStats.currentZone.content;
		lastCaughtAnim = 1;

		// The bar-enhancer bait (index 0) widens the catch window by r_sizeBaitMultiplier.
		float specialMultiplier = activeBaits[0] ? r_sizeBaitMultiplier.content : 1.0f;

		if(ShoalSystem.HasShoal(zone) && fishLimit.prefs[GeneralStats.currentZone.content].content > 0) // very dirty fix
		{
			// Proximity is 1 at the centre and falls to 0 at the window edge. Window 0.08 and buoy
			// 0.02 away give 1 - 0.02/0.08 = 0.75. A zone with no tries left keeps proximity 0 and
			// falls through to the miss branch.
			float totalDistSpecial = 0.08f * specialMultiplier;
			float distSpecial = Mathf.Abs(ShoalSystem.PositionShoal(zone) - boyaPosition);
			if(distSpecial < totalDistSpecial) proxSpecial = 1.0f-distSpecial/totalDistSpecial;
			GeneralStats.firstSpecialShoal.SetValue(false);
		}
		if(! ShoalSystem.HasShoal(zone) && fishLimit.prefs[GeneralStats.currentZone.content].content > 0) // very dirty fix
		{
			float totalDistNormal = 0.08f * specialMultiplier;
			float distNormal = Mathf.Abs(precisionPos - boyaPosition);
			if(distNormal < totalDistNormal) proxNormal = 1.0f-distNormal/totalDistNormal;
		}

		int prizeSize = 0;
		int typeShoal = 0;
		ShoalSystem.ShoalType typeSpecial = ShoalSystem.TypeShoal(zone);
		if(proxSpecial > 0)
		{
			// Shells and relic shoals pay only at the top tier (proximity ≥ 0.8); a lower tier
			// cancels the special catch. A shoal zone never computes proxNormal, so such a tap
			// ends as a miss.
			if(typeSpecial == ShoalSystem.ShoalType.Shells || typeSpecial == ShoalSystem.ShoalType.Relic)
			{
				prizeSize = 0;
				if(proxSpecial >= 1 - shoalSizes[2]) prizeSize = 2;
				else if(proxSpecial >= 1 - shoalSizes[1]) prizeSize = 1;

				if(prizeSize < 2) proxSpecial = 0;
			}
		}
		if(proxSpecial > 0)
		{
			type = ShoalSystem.TypeShoal(zone);
			typeShoal = 1;

			prizeSize = 0;
			// Tier by proximity: 0.75 is at least 0.4 but below 0.8, so it gives size 1.
			if(proxSpecial >= 1 - shoalSizes[2]) prizeSize = 2;
			else if(proxSpecial >= 1 - shoalSizes[1]) prizeSize = 1;

			// The displayed multiplier is the tier factor rounded, e.g. 9 for size 1. Shells and
			// relics override it to 1.
			multiplierX = Mathf.RoundToInt(r_specialMultiplicators[prizeSize].content);
			switch(type)
			{
				case ShoalSystem.ShoalType.Wood:
					// Base amount: a random value in [min, max] times the NPC multiplier, rounded
					// up, then times the tier factor and rounded. Example: a draw of 1.4 with NPC
					// multiplier 1 ceils to 2, and at size 1 gives 2 × 9 = 18.
					qty = Mathf.CeilToInt(Random.Range(r_woodFishingBaseMin.content, r_woodFishingBaseMax.content)*GeneralStats.NPCsMultiplier());
					switch(prizeSize)
					{
						case 0: qty = Mathf.RoundToInt(qty*r_specialMultiplicators[prizeSize].content); break;
						case 1: qty = Mathf.RoundToInt(qty*r_specialMultiplicators[prizeSize].content); break;
						case 2: qty = Mathf.RoundToInt(qty*r_specialMultiplicators[prizeSize].content); break;
					}
					break;
				case ShoalSystem.ShoalType.Coins:
					qty = Mathf.CeilToInt(Random.Range(r_coinsFishingBaseMin.content, r_coinsFishingBaseMax.content)*GeneralStats.NPCsMultiplier());
					totalMoneyShoalsFished.Add(1);
					switch(prizeSize)
					{
						case 0: qty = Mathf.RoundToInt(qty*r_specialMultiplicators[prizeSize].content); break;
						case 1: qty = Mathf.RoundToInt(qty*r_specialMultiplicators[prizeSize].content); break;
						case 2: qty = Mathf.RoundToInt(qty*r_specialMultiplicators[prizeSize].content); break;
					}
					break;
				case ShoalSystem.ShoalType.Shells:
					// Shells pay a fixed count, and the first shell shoal fires an analytics
					// event.
					qty = r_hardSpecialFishingQty.content;
					totalShellShoalsFished.Add(1);
					if(totalShellShoalsFished.content == 1)
					{
						StaticAnalytics.FirstShellFished();
					}
					multiplierX = 1;
					break;
				case ShoalSystem.ShoalType.Relic:
					qty = 1;
					multiplierX = 1;
					// Checked before the relic is added, so the event marks the first relic.
					if(RelicSystem.TotalRelics() == 0)
					{
						StaticAnalytics.FirstRelicFished();
					}
					break;
			}

			// The top tier also counts as a perfect catch: a quest event, a sound and the effect
			// moved to the buoy's x.
			if(prizeSize == 2)
			{
				DailySystem.QuestEvent(QuestType.FishPefect, 1);

				Vector3 p = perfectFX.transform.position;
				p.x = boyaFX.transform.position.x;
				perfectFX.transform.position = p;
				MelvovexAudio.WEvent ("perfect_fish");
				perfectFX.Play();
			}

			// Any special catch uses up the zone's shoal.
			ShoalSystem.ConsumeShoal(zone);
		}
		else if(proxNormal > 0)
		{
			typeShoal = 2;

			// Normal catches choose by the coin-over weights: index 0 carries the wood weight and
			// index 1 the coin weight. The index is cast straight to ShoalType.
			type = (ShoalSystem.ShoalType)GetProbArray(new float[] { 0.5f * WoodProbMultiplier(), 0.5f * CoinProbMultiplier()});

			prizeSize = 0;
			if(proxNormal >= 1 - shoalSizes[2]) prizeSize = 2;
			else if(proxNormal >= 1 - shoalSizes[1]) prizeSize = 1;

			multiplierX = Mathf.RoundToInt(r_normalMultiplicators[prizeSize].content);
			switch(type)
			{
				case ShoalSystem.ShoalType.Wood:
					qty = Mathf.CeilToInt(Random.Range(r_woodFishingBaseMin.content, r_woodFishingBaseMax.content)*GeneralStats.NPCsMultiplier());
					switch(prizeSize)
					{
						case 0: qty = Mathf.RoundToInt(qty*r_normalMultiplicators[prizeSize].content); break;
						case 1: qty = Mathf.RoundToInt(qty*r_normalMultiplicators[prizeSize].content); break;
						case 2: qty = Mathf.RoundToInt(qty*r_normalMultiplicators[prizeSize].content); break;
					}
					break;
				case ShoalSystem.ShoalType.Coins:
					qty = Mathf.CeilToInt(Random.Range(r_coinsFishingBaseMin.content, r_coinsFishingBaseMax.content)*GeneralStats.NPCsMultiplier());
					switch(prizeSize)
					{
						case 0: qty = Mathf.RoundToInt(qty*r_normalMultiplicators[prizeSize].content); break;
						case 1: qty = Mathf.RoundToInt(qty*r_normalMultiplicators[prizeSize].content); break;
						case 2: qty = Mathf.RoundToInt(qty*r_normalMultiplicators[prizeSize].content); break;
					}
					break;
			}

			if(prizeSize == 2)
			{
				DailySystem.QuestEvent(QuestType.FishPefect, 1);

				Vector3 p = perfectFX.transform.position;
				p.x = boyaFX.transform.position.x;
				perfectFX.transform.position = p;
				MelvovexAudio.WEvent ("perfect_fish");
				perfectFX.Play();
			}
		}
		else
		{
			// On a miss there is no multiplier, the odds are even, and the amount comes from the
			// clear range. The int overload of Random.Range excludes max, so the defaults 1 and 3
			// give 1 or 2.
			lastCaughtAnim = 0;
			multiplierX = 1;
			type = (ShoalSystem.ShoalType)GetProbArray(new float[] { 0.5f, 0.5f});
			switch(type)
			{
				case ShoalSystem.ShoalType.Wood:
					qty = Random.Range(r_woodFishingClearMin.content, r_woodFishingClearMax.content);
					break;
				case ShoalSystem.ShoalType.Coins:
					qty = Random.Range(r_coinsFishingClearMin.content, r_coinsFishingClearMax.content);
					break;
			}
		}

		RelicMeta relic = RelicSystem.GetRelicFromZone(GeneralStats.currentZone.content);

		// The multiplier bait (index 2) scales the amount by r_qtyBaitMultiplier, truncating to
		// int. Each branch credits its resource and sets animCoinType for the counter animation: 0
		// shells, 1 coins, 2 wood, -1 relics.
		if(type == ShoalSystem.ShoalType.Shells)
		{
			qty = activeBaits[2] ? (int)(qty*r_qtyBaitMultiplier.content) : qty;
			GeneralStats.AddHard(qty);
			OnFished(QuestType.FishShells, qty);
			animCoinType = 0;
		}
		else if(type == ShoalSystem.ShoalType.Relic)
		{
			animCoinType = -1;
			qty = activeBaits[2] ? (int)(qty*r_qtyBaitMultiplier.content) : qty;
			// The relic popup is inserted at the front of the UI queue so it shows before anything
			// appended later. With the multiplier bait, a second relic from the zone is added and
			// queued right after it.
			if(relic)
			{
				relic.AddOne();
			UIController.instance.queue.Insert(0, delegate
				{
					MelvovexAudio.WEvent("popup");
					PopupPool.Instance.ReusePopup<RelicPopup>().PrepareForRelic(relic, true, true);
				});
			}
			RelicMeta relic2 = RelicSystem.GetRelicFromZone(GeneralStats.currentZone.content);
			if(relic2 && activeBaits[2])
			{
				relic2.AddOne();
			UIController.instance.queue.Insert(1, delegate
				{
					MelvovexAudio.WEvent("popup");
					PopupPool.Instance.ReusePopup<RelicPopup>().PrepareForRelic(relic2, true, true);
				});
			}
			// Once the zone has no relics left, its relic skin is granted, and a skin popup and a
			// conditional rate popup are appended.
			if(!RelicSystem.RelicsLeftZone(GeneralStats.currentZone.content))
			{
				GeneralStats.zoneMetas[GeneralStats.currentZone.content].relicSkin.AddUnique();
				UIController.instance.queue.Add(delegate
				{
					MelvovexAudio.WEvent("popup");
					PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(GeneralStats.zoneMetas[GeneralStats.currentZone.content].relicSkin, true, true, false, false, false, false, true, 2, GeneralStats.currentZone.content);
				});
				UIController.instance.queue.Add(delegate
				{
					// The rate prompt needs at least a day (86400 s) since it was last shown and 5
					// or more new cats and skins.
					if(GeneralStats.lastRateShowed.content + 86400 < Tools.NowSeconds() && !GeneralStats.dontShowAgainRate.content && GeneralStats.newCatsAndSkins.content >= 5 && GeneralStats.idSkins[172].state.content == 0)
					{
						MelvovexAudio.WEvent("popup");
						PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
					}
				});
			}
			RelicSystem.RefreshNextRelicCat();

		}
		else if(type == ShoalSystem.ShoalType.Coins)
		{
			qty = activeBaits[2] ? (int)(qty*r_qtyBaitMultiplier.content) : qty;
			GeneralStats.AddCoins(qty);
			OnFished(QuestType.FishCoins, qty);
			animCoinType = 1;
		}
		else
		{
			qty = activeBaits[2] ? (int)(qty*r_qtyBaitMultiplier.content) : qty;
			GeneralStats.AddWood(qty);
			OnFished(QuestType.FishWood, qty);
			animCoinType = 2;
		}

		// Holds the counter refresh for the paid resource until ReleasePrize resumes it and plays
		// the fly-in.
		if(animCoinType >= 0) UIController.instance.coinsController.BlockCoinRefresh(animCoinType);
		// One of each active bait is spent per catch, misses included.
		for(int i = 0; i < activeBaits.Length; i++)
		{
			if(activeBaits[i]) baitsQty.prefs[i].SetValue(baitsQty.prefs[i].content-1);
		}

		animCoinQty = qty;

		// Relics show the relic sprite. Other types index fishPrizes by type and use scale 0.16
		// for type 0 and 0.14 otherwise.
		if(type == ShoalSystem.ShoalType.Relic)
		{
			fishPrize.sprite = relic.sprite;
			fishPrize2.sprite = relic.sprite;
			fishPrize.transform.localScale = Vector3.one;
			fishPrize2.transform.localScale = Vector3.one;
		}
		else
		{
			fishPrize.sprite = fishPrizes[(int)type];
			fishPrize2.sprite = fishPrizes[(int)type];
			fishPrize.transform.localScale = ((int)type == 0? 0.16f : 0.14f)*Vector3.one;
			fishPrize2.transform.localScale = fishPrize.transform.localScale;
		}

		fishPrize.enabled = true;
		// With the multiplier bait the digits show qty/2, and ReleasePrize enables prizeText3
		// beside them.
		SetUpPrizeText(activeBaits[2] ? qty/2 : qty );
		prizeTextTr.transform.position = new Vector3(20, 20, 0);
		// Starts the 0.8 s rise of the multiplier label from just below the buoy.
		textFloat = 0.8f;
		originalTextPos = boyaFX.transform.position+Vector3.up*-0.1f;
		if(multiplierX > 1)
		{
			// The multiplier sprites hold the normal tiers in the first half and the special tiers
			// in the second. The top tier shifts one sprite further when Localization.currentLang
			// is 1.
			int pTexti = prizeSize + (typeShoal == 1? multiplierSprites.Length/2 : 0);
			if(prizeSize == 2) pTexti += Localization.currentLang == 1 ? 1 : 0;
			prizeText2.sprite = multiplierSprites[pTexti];
		}
		prizeText2.transform.position = originalTextPos;
		prizeText2.color = Color.white;
		prizeText2.enabled = multiplierX > 1;
		prizeText3.enabled = false;

		DailySystem.QuestEvent(QuestType.Fish, 1);

		// A zone at full tries starts its recharge timer on this catch. Later catches leave the
		// timestamp alone, so the refill comes r_fishLimitTime after the first catch from full.
		if(fishLimit.prefs[GeneralStats.currentZone.content].content >= CurrentTriesPerZone())
		{
			fishLimitTime[GeneralStats.currentZone.content].SetValue(Tools.NowSeconds());
		}
		// Uses one try, clamped so the count never goes below 0.
		fishLimit.prefs[GeneralStats.currentZone.content].Add(-1, 0, int.MaxValue);

		// Reaching zero sets prepareTutorial unless the first fix is done, and reports the
		// depleted zone.
		if(fishLimit.prefs[GeneralStats.currentZone.content].content <= 0) {
			if(!GeneralStats.firstFixDone.content && !prepareTutorial)
			{
				prepareTutorial = true;
			}
			StaticAnalytics.DepletedZone((RelicMeta.Zone) GeneralStats.currentZone.content, CurrentTriesPerZone());
		}

		return (int)type;
	}

	void OnFished(QuestType _questType, int _quantity)
	{
		DailySystem.QuestEvent(_questType, _quantity);
	}

	/// <summary>
	/// Returns the sweep to its waiting phase.
	/// </summary>
	void ReduceInitialize()
	{
		reducePhase = ReducePhase.Prev;
	}

	#region External Events
	/// <summary>
	/// Tap handler. It is ignored unless the phase is Moving, so taps during the throw or the pull
	/// do nothing.
	/// </summary>
	public void HitFishing()
	{
		if(reducePhase == ReducePhase.Moving)
		{
			Tutorial.instance.Baited();
			ClickCatch();
		}
	}
	#endregion

	static System.Action kb;
	static System.Action kc;

	#region Interface Pescar

	/// <summary>
	/// Keeps the in-world shoal particles in step with the zone's shoal. Outside chest prizes and
	/// UI animations, a shoal zone shows the particle object of its type at the shoal's x (toggled
	/// only while the zone object is active). It also anchors the notification under the shoal and
	/// may raise a tutorial pointer. Otherwise every particle and the pointer are switched off.
	/// </summary>
	public void SetShoalsScenario()
	{
		var currentZone = GeneralStats.currentZone.content;
		if(!UIController.chestPrize && UIController.uiState != UIState.Animation && ShoalSystem.HasShoal(currentZone))
		{
			Vector3 p1 = UIController.instance.marker_shoal_p1.transform.position;
			float totalPos = ShoalSystem.PositionShoal(currentZone);
			// Only the fractional part of the position is used, against the limits snapshot from
			// Initialize: 1.3 places the shoal 30% of the way from the left limit.
			p1.x = Mathf.Lerp(worldLimit2b, worldLimit1b, (totalPos - Mathf.FloorToInt(totalPos)));

			var activeS = shoalParticles[(int)ShoalSystem.TypeShoal(currentZone)];
			Vector3 posS = activeS.transform.position;
			posS.x = p1.x;
			activeS.transform.position = posS;

			if(!activeS.activeSelf && GameControl.instance.currentZone.gameObject.activeSelf)
			{
				activeS.SetActive(true);
			}
			if(!hasFishedInThisZone)
			{
				shoalNotificationPosition = new Vector3(activeS.transform.position.x, shoalParticles[0].transform.position.y, activeS.transform.position.z);
				// When the canvas sits more than 15 units off centre, the icon is parked at 20.
				if(Mathf.Abs(UIController.instance.canvasTransform.position.x) > 15)
				{
					shoalNotificationPosition = Vector3.one*20;
				}
			}

			for(int i = 0; i < shoalParticles.Length; i++)
			{
				var type = ShoalSystem.TypeShoal(currentZone);
				bool s = i == (int)type;

				if(shoalParticles[i].activeSelf != s && GameControl.instance.currentZone.gameObject.activeSelf)
				{
					shoalParticles[i].SetActive(s);
				}

				if(s && ((int)UIController.uiState == 0))
				{
					// Pointer 3 marks a special shoal until a special catch clears
					// firstSpecialShoal. Pointer 10 fires once for zone 0's relic shoal while that
					// relic's state is 0, and only after the camera has settled within 0.03 of its
					// target.
					if(GeneralStats.firstSpecialShoal.content && (int)type != (int)ShoalSystem.ShoalType.Relic)
					{
						if(!shoalPatusa.enabled)
						{
							shoalPatusa.enabled = true;
							shoalPatusa.gameObject.transform.position = new Vector3(shoalParticles[i].transform.position.x, shoalPatusa.transform.position.y, shoalPatusa.transform.position.z);
							NewTutorial.instance.PrepareFor(3);
						}
					}
					else if(((int)type == (int)ShoalSystem.ShoalType.Relic) && GeneralStats.currentZone.content == 0 && Mathf.Abs(GeneralStats.zoneMetas[0].zonerelic.state.content) <= 0)
					{
						if(!shoalPatusa.enabled && !relicShoalNotified && ((int)UIController.uiState == 0) && Vector3.Distance(UIController.instance.mainCamera.transform.position, UIController.instance.targetCamPos) < 0.03f)
						{
							shoalPatusa.enabled = true;
							shoalPatusa.gameObject.transform.position = new Vector3(shoalParticles[i].transform.position.x, shoalPatusa.transform.position.y, shoalPatusa.transform.position.z);
							NewTutorial.instance.PrepareFor(10);
							relicShoalNotified = true;
						}
					}else{
						shoalPatusa.enabled = false;
					}
				}
			}
		}
		else
		{
			// A zone without a shoal clears the fished-here flag, so a later shoal can show the
			// notification again.
			if(!ShoalSystem.HasShoal(GeneralStats.currentZone.content)) hasFishedInThisZone = false;

			shoalPatusa.enabled = false;
			foreach(var g in shoalParticles) if(g.activeSelf) g.SetActive(false);
		}
	}

	private bool relicShoalNotified = false;

	/// <summary>
	/// Lays out the bar markers for a cast. Shoal markers go at the shoal position when the zone
	/// has a shoal and tries left; precision markers go at precisionPos when it has no shoal and
	/// tries left. In any other case they are hidden. Widths use 0.16 of the bar's world span,
	/// twice the 0.08 window in Caught2, scaled by the shoalSizes tiers and the bar-enhancer bait.
	/// </summary>
	public void SetShoals()
	{
		float maxToLoop = 1;
		float totalSize1 = (worldLimit1 - worldLimit2)*0.16f/maxToLoop;
		float totalSize2 = (worldLimit1 - worldLimit2)*0.16f/maxToLoop;
		int currentZone = GeneralStats.currentZone.content;
		float specialMultiplier = activeBaits[0] ? r_sizeBaitMultiplier.content : 1.0f;
		if(ShoalSystem.HasShoal(currentZone) && fishLimit.prefs[GeneralStats.currentZone.content].content > 0) // very dirty fix
		{
			Vector3 p1 = UIController.instance.marker_shoal_p1.transform.position;
			float totalPos = ShoalSystem.PositionShoal(currentZone);
			// Unlike SetShoalsScenario, this uses the full position with the live limits.
			p1.x = Mathf.Lerp(worldLimit2, worldLimit1, totalPos);

			UIController.instance.marker_shoal_p2.components[0].transform.localScale = new Vector3(shoalSizes[0]*totalSize1*specialMultiplier, 1, 1);
			UIController.instance.marker_shoal_p2.components[1].transform.localScale = new Vector3(shoalSizes[1]*totalSize2*specialMultiplier, 1, 1);
			UIController.instance.marker_shoal_p3.components[0].transform.localScale = new Vector3(1*specialMultiplier, 1, 1);
			UIController.instance.marker_shoal_p1.components[0].transform.localScale = new Vector3(1*((specialMultiplier > 1) ? 1.7f : 1), 1, 1);
			UIController.instance.marker_shoal_p2.components[1].sprite = UIController.instance.zoneSprites[(int)ShoalSystem.TypeShoal(currentZone)];
			UIController.instance.marker_shoal_p3.components[0].sprite = UIController.instance.barSprites[(int)ShoalSystem.TypeShoal(currentZone)];
			for(int i = 0; i < UIController.instance.marker_shoal_p2.components.Length; i ++)
			{
				// shoalColors holds four colours per shoal type. The p2 parts take the leading
				// slots and the p3 bar takes slot 3.
				UIController.instance.marker_shoal_p2.components[i].color = UIController.instance.shoalColors[i + 4*((int)ShoalSystem.TypeShoal(currentZone))];
			}
			UIController.instance.marker_shoal_p3.components[0].color = UIController.instance.shoalColors[3 + 4*((int)ShoalSystem.TypeShoal(currentZone))];
			UIController.instance.marker_shoal_p1.SetVisible(true);
			UIController.instance.marker_shoal_p2.SetVisible(true);
			UIController.instance.marker_shoal_p3.SetVisible(true);

			ShoalSystem.ShoalType type = ShoalSystem.TypeShoal(GeneralStats.currentZone.content);
			// The icon parts for each marker are switched on according to the shoal type.
			UIController.instance.marker_shoal_p1.components[1].enabled = type == ShoalSystem.ShoalType.Shells;
			UIController.instance.marker_shoal_p1.components[2].enabled = type == ShoalSystem.ShoalType.Shells;
			UIController.instance.marker_shoal_p1.components[3].enabled = type == ShoalSystem.ShoalType.Coins;
			UIController.instance.marker_shoal_p1.components[4].enabled = type == ShoalSystem.ShoalType.Coins;
			UIController.instance.marker_shoal_p1.components[5].enabled = type == ShoalSystem.ShoalType.Wood;
			UIController.instance.marker_shoal_p1.components[6].enabled = type == ShoalSystem.ShoalType.Wood;

			UIController.instance.marker_shoal_p3.components[1].enabled = type == ShoalSystem.ShoalType.Shells;
			UIController.instance.marker_shoal_p3.components[2].enabled = type == ShoalSystem.ShoalType.Shells;
			UIController.instance.marker_shoal_p3.components[3].enabled = type == ShoalSystem.ShoalType.Shells;
			UIController.instance.marker_shoal_p3.components[4].enabled = type == ShoalSystem.ShoalType.Shells;
			UIController.instance.marker_shoal_p3.components[5].enabled = type == ShoalSystem.ShoalType.Relic;
			UIController.instance.marker_shoal_p3.components[6].enabled = type == ShoalSystem.ShoalType.Coins;
			UIController.instance.marker_shoal_p3.components[7].enabled = type == ShoalSystem.ShoalType.Coins;
			UIController.instance.marker_shoal_p3.components[8].enabled = type == ShoalSystem.ShoalType.Coins;
			UIController.instance.marker_shoal_p3.components[9].enabled = type == ShoalSystem.ShoalType.Coins;
			UIController.instance.marker_shoal_p3.components[10].enabled = type == ShoalSystem.ShoalType.Wood;
			UIController.instance.marker_shoal_p3.components[11].enabled = type == ShoalSystem.ShoalType.Wood;
			UIController.instance.marker_shoal_p3.components[12].enabled = type == ShoalSystem.ShoalType.Wood;
			UIController.instance.marker_shoal_p3.components[13].enabled = type == ShoalSystem.ShoalType.Wood;

			UIController.instance.marker_shoal_p1.transform.position = p1;
			UIController.instance.marker_shoal_p2.transform.position = p1;
			UIController.instance.marker_shoal_p3.transform.position = p1;
		}else{
			UIController.instance.marker_shoal_p1.SetVisible(false);
			UIController.instance.marker_shoal_p2.SetVisible(false);
			UIController.instance.marker_shoal_p3.SetVisible(false);
		}

		// The precision markers appear only in zones without a shoal that still have tries.
		if(fishLimit.prefs[currentZone].content > 0 && !ShoalSystem.HasShoal(currentZone))
		{
			UIController.instance.marker_p1.SetVisible(true);
			UIController.instance.marker_p2.SetVisible(true);
			UIController.instance.marker_p3.SetVisible(true);
			Vector3 p = UIController.instance.marker_p1.transform.position;
			p.x = Mathf.Lerp(worldLimit2, worldLimit1, precisionPos);
			UIController.instance.marker_p1.transform.position = p;
			UIController.instance.marker_p2.transform.position = p;
			UIController.instance.marker_p3.transform.position = p;

			UIController.instance.marker_p2.components[0].transform.localScale = new Vector3(shoalSizes[0]*totalSize1*specialMultiplier, 1, 1);
			UIController.instance.marker_p2.components[1].transform.localScale = new Vector3(shoalSizes[1]*totalSize2*specialMultiplier, 1, 1);
			UIController.instance.marker_p3.components[0].transform.localScale = new Vector3(1*specialMultiplier, 1, 1);
			UIController.instance.marker_p1.components[0].transform.localScale = new Vector3(1*((specialMultiplier > 1) ? 1.7f : 1), 1, 1);
		}else{
			UIController.instance.marker_p1.SetVisible(false);
			UIController.instance.marker_p2.SetVisible(false);
			UIController.instance.marker_p3.SetVisible(false);
		}

		// The normal-catch pointer follows the precision marker's x, even while that marker is
		// hidden.
		shoalNormalPatusa.transform.position = new Vector3(UIController.instance.marker_p2.transform.position.x, shoalNormalPatusa.transform.position.y, shoalNormalPatusa.transform.position.z);
	}

	/// <summary>
	/// Makes this the only entry on the Android back stack before the base subscription.
	/// </summary>
	public override void Suscribe()
	{
		BackStackAndroid.Instance.ClearStack();
		BackStackAndroid.Stack(this);

		base.Suscribe();
	}
	/// <summary>
	/// Back closes fishing only during the sweep, and never in tutorial phase 3.
	/// </summary>
	public override void Back()
	{
		if(reducePhase == ReducePhase.Moving && GeneralStats.tutorialPhase.content != 3)
		{
			ShutDown();
			base.Back();
		}
	}

	/// <summary>
	/// Entry point for a cast. Bubble suppression and the fished-here flag are set before the phase
	/// check, so they apply even when the call is ignored. Inside, boyaPosition is set before the
	/// marker moves, precisionPos before SetShoals places the markers, and SetupMiniGame comes
	/// last, leaving the phase at Prev until EndedThrowing.
	/// </summary>
	public void StartGame()
	{
		BubbleNotificationManager.dontShowBubbles = true;
		hasFishedInThisZone = true;
		if(reducePhase == ReducePhase.Prev)
		{
			BubbleNotificationManager.instance.Fished();
			Suscribe();
			Tutorial.instance.Fishing();
			reduceTime = 10f;
			fishPrize2.enabled = false;
			prizeTextTr.transform.position = new Vector3(20, 20, 0);
			prizeText2.enabled = false;
			prizeText3.enabled = false;
			FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.PrePrepare2);
			// Converts the buoy's resting x to bar units: x over the half span maps -half..+half
			// to -1..1, then (v+1)/2 maps that to 0..1. Span 10 and x 2.5 give 0.5, then 0.75.
			boyaPosition = (BoyaDefaultPos()/((worldLimit1-worldLimit2)*0.5f) +1)*0.5f;;
			marker.transform.position = new Vector3(markerX, marker.transform.position.y, 0);
			PrepareBaitPanel();
			ShowAll();
			// The precision spot stays at least 0.1 from each end of the bar.
			precisionPos = Random.Range(0.1f, 0.9f);
			SetShoals();
			RefreshFishLimit();
			ingame = true;
			SetupMiniGame();
		}
	}
	/// <summary>
	/// Restores the plain buoy, clears active baits, refreshes the counts and greys out empty
	/// buttons. The panel shows if the player has fished and caught a money shoal, or if zone 1's
	/// state is 0 or more (&amp;&amp; binds before ||).
	/// </summary>
	void PrepareBaitPanel()
	{
		InitializaVars();
		DisableAllBoyas();
		normalBoya.enabled = true;

		baitPanelActive = true;
		baitPanel.SetActive(GeneralStats.timesFished.content > 0 && totalMoneyShoalsFished.content > 0 || GeneralStats.zoneMetas[1].state.content >= 0);
		baiPanelAnimTimer = 0;

		foreach(var b in baitButtons)
		{
			b.baitsNumber.text = string.Empty + baitsQty.prefs[(int)b.baitType].content;
			activeBaits[(int)b.baitType] = false;
			foreach(var p in b.buttonParts)
			{
				p.material = (baitsQty.prefs[(int)b.baitType].content <= 0) ? greyMaterial : null;
			}
		}
	}
	/// <summary>
	/// Applies bait type 0 (bar enhancer), 1 (speed down) or 2 (multiplier) during the sweep, at
	/// most once per type per cast, when one is in stock. The stock is decremented only in Caught2,
	/// so the label shows count-1 in the meantime.
	/// </summary>
	public void AddBait(int type)
	{
		if(!baitPanelActive) return;
		if(reducePhase == ReducePhase.Moving && !activeBaits[type] && baitsQty.prefs[(int)type].content > 0)
		{
			DoUseBaitFX ();
			activeBaits[type] = true;

			DisableAllBoyas();
			// specialBoyas holds one sprite per combination: 0 bar, 1 speed, 2 multiplier, 3
			// bar+speed, 4 bar+multiplier, 5 speed+multiplier, 6 all three.
			if(activeBaits[0] && activeBaits[2] && activeBaits[1])
			{
				specialBoyas[6].enabled = true;
			}
			else if(activeBaits[0] && activeBaits[2])
			{
				specialBoyas[4].enabled = true;
			}
			else if(activeBaits[0] && activeBaits[1])
			{
				specialBoyas[3].enabled = true;
			}
			else if(activeBaits[2] && activeBaits[1])
			{
				specialBoyas[5].enabled = true;
			}
			else if(activeBaits[0])
			{
				specialBoyas[0].enabled = true;
			}
			else if(activeBaits[2])
			{
				specialBoyas[2].enabled = true;
			}
			else if(activeBaits[1])
			{
				specialBoyas[1].enabled = true;
			}

			baitButtons[type].baitsNumber.text = string.Empty+(baitsQty.prefs[(int)baitButtons[type].baitType].content - 1);
			foreach(var p in baitButtons[type].buttonParts)
			{
				p.material = greyMaterial;
			}

			DailySystem.QuestEvent(QuestType.UseBait, 1);
			// Redraws the markers so a bar enhancer widens them at once.
			SetShoals();

			GeneralStats.firstBaitsUsed.prefs[(int)type].SetValue(true);

			DoUseBaitFX ();
		}else if(reducePhase == ReducePhase.Moving && !activeBaits[type] && baitsQty.prefs[(int)type].content <= 0 && GeneralStats.tutorialPhase.content != 3)
		{
			// With no bait of that type in stock, fishing closes and the store opens, except in
			// tutorial phase 3.
			ShutDown();
			base.Back();
			GameControl.instance.OpenStore(Market.MarketSource.MoreBaits);
		}
	}

	/// <summary>
	/// Inspector data for one bait button. baitType indexes activeBaits and baitsQty.
	/// </summary>
	[System.Serializable]
	public struct BaitButton
	{
		[SerializeField] public BaitType baitType;
		[SerializeField] public Image[] buttonParts;
		[SerializeField] public Text baitsNumber;
		[SerializeField] public Transform transform;

		public enum BaitType
		{
			BarEnhancer,
			SpeedDown,
			Multiplier
		}
	}
	[HideInInspector]
	public float reduceTime;
	/// <summary>
	/// Minigame phase shared statically: Prev before the sweep, Moving while the buoy sweeps, Pull
	/// for the one-second pull after a catch.
	/// </summary>
	public static ReducePhase reducePhase;
	public Image shoalPatusa;
	public Image shoalNormalPatusa;
	/// <summary>
	/// Normalized bar position of the no-shoal target, chosen each cast in StartGame.
	/// </summary>
	private float precisionPos = 0;
	public GameObject baitPanel;
	public static PrefIntArray baitsQty;
	public BaitButton[] baitButtons;
	public Material greyMaterial;
	/// <summary>
	/// Baits applied this cast, indexed like BaitType. Only PrepareBaitPanel clears them, so
	/// Caught2 and ReleasePrize can still read them after the tap.
	/// </summary>
	private bool[] activeBaits = new bool[3];
	private bool baitPanelActive = false;
	public Image normalBoya;
	public Image[] specialBoyas;

	public static Vector3 lastGrab;

	/// <summary>
	/// True from StartGame until ShutDown or EndPostFishing; it gates ReduceUpdate.
	/// </summary>
	public static bool ingame = false;
	public static bool rodHiden = false;

	int animCoinType = 0;
	int animCoinQty = 0;
	/// <summary>
	/// Set in Caught2: 1 for a shoal or precision catch, 0 for a miss.
	/// </summary>
	public static int lastCaughtAnim = 0;

	float baiPanelAnimTimer = 10;

	[Header("BAITS")]
	public AnimationCurve baitPanelAnimDown;
	public AnimationCurve baitPanelAnimUp;
	public float baitPanelAnimScale;
	public float baitPanelSpeed;

	public static bool prepareTutorial = false;

	/// <summary>
	/// The money-shoal total that last triggered a tutorial in EndedThrowing, so each of the totals
	/// 1, 2 and 3 prompts only once per object.
	/// </summary>
	int lastTotalMoneyShoalsFished = -1;
	
	/// <summary>
	/// Buoy resting x: bittenTime world units from the lead cat. A negative rod x scale puts it on
	/// the left side.
	/// </summary>
	float BoyaDefaultPos()
	{
		return rod.lossyScale.x < 0 ? 
			GameControl.instance.leadCat.transform.position.x - bittenTime :
			GameControl.instance.leadCat.transform.position.x + bittenTime;
	}
	/// <summary>
	/// Closes fishing from any phase. It calls the base Back, stops the UI, resets phase, timers
	/// and buoy height, and hides the buoy variants and bait panel. It then regrabs the rod. Unlike
	/// EndPostFishing, it also takes the buoy out of the water and re-shows it.
	/// </summary>
	public void ShutDown()
	{
		base.Back();

		UIController.instance.StopFishing();
		FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.Rest);

		MelvovexAudio.WEvent("fishing_end");
		canvasGroup.alpha = 0;
		reducePhase = ReducePhase.Prev;
		reduceTime = -1;
		BoyaFX.instance.targetBuoyHeight = 0.2f;
		BoyaFX.instance.SetInWater(false);

		DisableAllBoyas();

		BoyaFX.showBuoy = true;

		baitPanel.transform.position = new Vector3(0, 20, 0);
		baitPanelActive = false;
		ShowMain(true);

		CatExpressionsCentral.instance.exclam.Clear();

		ingame = false;

		boyaFX.HaltBitten();
	}

	/// <summary>
	/// The sweep logic, run each FishingUpdate while ingame.
	/// </summary>
	void ReduceUpdate()
	{
		BoyaFX.instance.SetInWater(reducePhase != ReducePhase.Prev && reducePhase != ReducePhase.Pull);
		if(reducePhase == ReducePhase.Moving)
		{
			// The buoy moves 1 bar width per second, or 1/r_speedBaitDivider (0.5 by default) with
			// the speed-down bait.
			float velocity = activeBaits[1] ? 1f/r_speedBaitDivider.content : 1;
			float dir = boyaSide ? velocity : -velocity;
			boyaPosition += dir*Time.deltaTime;
			// Overshoot is reflected back: 0.98 moving right by 0.05 reaches 1.03, which becomes
			// 0.97 heading left.
			if(boyaPosition > 1)
			{
				boyaSide = !boyaSide;
				boyaPosition = 1 - (boyaPosition - 1);
			}
			if(boyaPosition < 0)
			{
				boyaSide = !boyaSide;
				boyaPosition = -boyaPosition;
			}
			marker.transform.position = new Vector3(markerX, marker.transform.position.y, 0);
			reduceTime -= Time.deltaTime;
		}
		// In Pull, the one second set by FinishFishingSequence runs out and EndPostFishing closes
		// the interface.
		if(reducePhase == ReducePhase.Pull && reduceTime > 0)
		{
			reduceTime -= Time.deltaTime;
			if(reduceTime <= 0)
			{
				EndPostFishing();
			}
		}

		// The buoy follows the marker while sweeping and rests at BoyaDefaultPos otherwise.
		boyaFX.transform.localPosition = new Vector3(
			reducePhase == ReducePhase.Moving ? 
				marker.transform.position.x
				: BoyaDefaultPos(),
			boyaFX.transform.localPosition.y, boyaFX.transform.localPosition.z
		);
	}

	/// <summary>
	/// Called when the throw finishes. It shows the bar, runs the first-cast tutorial steps and
	/// sets the phase to Moving, which enables taps, baits and Back.
	/// </summary>
	public void EndedThrowing()
	{
		BoyaFX.instance.targetBuoyHeight = 0.1f;
		reduceTime = -1;
		canvasGroup.alpha = 1;
		if(GeneralStats.timesFished.content <= 0)
		{
			NewTutorial.instance.EndTutorialPhase();
			NewTutorial.instance.PrepareFor(2);
		}

		// Tutorials 14, 16 and 17 follow the first three money shoals; 14 also needs a shoal in
		// the current zone.
		if(totalMoneyShoalsFished.content == 1 && ShoalSystem.HasShoal(GeneralStats.currentZone.content) && lastTotalMoneyShoalsFished != totalMoneyShoalsFished.content)
			{ NewTutorial.instance.PrepareFor(14); lastTotalMoneyShoalsFished = totalMoneyShoalsFished.content; }
		else if(totalMoneyShoalsFished.content == 2 && lastTotalMoneyShoalsFished != totalMoneyShoalsFished.content)
			{ NewTutorial.instance.PrepareFor(16); lastTotalMoneyShoalsFished = totalMoneyShoalsFished.content; }
		else if(totalMoneyShoalsFished.content == 3 && lastTotalMoneyShoalsFished != totalMoneyShoalsFished.content)
			{ NewTutorial.instance.PrepareFor(17); lastTotalMoneyShoalsFished = totalMoneyShoalsFished.content; }

		if(GeneralStats.timesFished.content <= 0)
		{
			shoalNormalPatusa.enabled = true;
		}
		else
		{
			shoalNormalPatusa.enabled = false;
		}

		reducePhase = ReducePhase.Moving;
		FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.Reel);
		BoyaFX.instance.targetBuoyHeight = 0.2f;
		BoyaFX.instance.SetInWater(true);
		boyaFX.Bitten();
		MelvovexAudio.WEvent("fishing_start");
	}

	/// <summary>
	/// Handles a valid tap. It records the buoy position, parks the bait panel and restores the
	/// plain buoy without clearing activeBaits. It then scores the catch with Caught2 and enters
	/// Pull.
	/// </summary>
	void ClickCatch()
	{
		MelvovexAudio.WEvent("button");
		lastGrab = BoyaFX.instance.transform.position;
		baitPanel.transform.position = new Vector3(0, 20, 0);
		baitPanelActive = false;
		DisableAllBoyas();
		normalBoya.enabled = true;
		Tutorial.instance.Fished();
		int rewarded = Caught2();
		totalFishes.Add(1);
		boyaFX.HaltBitten();
		shoalNormalPatusa.enabled = false;
		MelvovexAudio.WEvent("fishing_end");
		FinishFishingSequence();
	}

	/// <summary>
	/// Shows the prize at the release point and starts the 2 s hide timer. It places the count
	/// beside the prize, resumes the counter that Caught2 blocked and plays the fly-in. Finally it
	/// updates the rod look for the new tries count. Relics (animCoinType -1) keep the count
	/// off-screen.
	/// </summary>
	public void ReleasePrize()
	{
		textGone = 2;
		BoyaFX.showBuoy = true;
		fishPrize.enabled = false;
		Vector3 animPos = fishPrize.transform.position;
		// Keeps the sprite at least 1.4 units left of the camera's right edge, so the count drawn
		// to its right stays visible.
		animPos.x = Mathf.Clamp(animPos.x, -20, Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0)).x - 1.4f);
		fishPrize2.transform.position = animPos;
		fishPrize2.enabled = true;
		prizeTextTr.transform.position = animCoinType >= 0 ? animPos + Vector3.right*0.4f : new Vector3(20, 20, 0);
		prizeText3.transform.position = prizeTextTr.transform.position + new Vector3(0.4f, -0.18f, 0);
		prizeText3.enabled = activeBaits[2];
		if (animCoinType >= 0) {
			// From the second catch on (timesFished was already incremented in Caught2), the first
			// coin and wood rewards each show their tutorial once.
			if (animCoinType == 1 && GeneralStats.timesFished.content >= 2 && !GeneralStats.firstCoinsFished.content) {
				GeneralStats.firstCoinsFished.SetValue(true);
				NewTutorial.instance.PrepareFor(18);
			} else if (animCoinType == 2 && GeneralStats.timesFished.content >= 2 && !GeneralStats.firstWoodFished.content) {
				GeneralStats.firstWoodFished.SetValue(true);
				NewTutorial.instance.PrepareFor(19);
			}
			UIController.instance.coinsController.ResumeCoinRefresh(animCoinType);
			UIController.instance.coinsController.StartAnim(animCoinType, fishPrize2.transform.position, animCoinQty, true);
		}

		RodMode(GetCurrentZoneProg() <= 0);
	}

	/// <summary>
	/// Normal end after the pull: resets the phase, hides the bar and the rod, and lifts the bubble
	/// suppression.
	/// </summary>
	public void EndPostFishing()
	{
		reducePhase = ReducePhase.Prev;
		UIController.instance.StopFishing();

		HideFishingInterface();

		ingame = false;
	}

	void HideFishingInterface()
	{
		canvasGroup.alpha = 0;
		ShowMain(false);
		BubbleNotificationManager.dontShowBubbles = false;
	}
	/// <summary>
	/// Enters Pull for one second; ReduceUpdate then calls EndPostFishing.
	/// </summary>
	void FinishFishingSequence(bool delayed = false)
	{
		reducePhase = ReducePhase.Pull;
		reduceTime = 1f;
		BoyaFX.instance.SetInWater(false);
		BoyaFX.instance.targetBuoyHeight = 0.2f;
		FishAnimsFX.instance.StartAnim(FishAnimsFX.FishAnimations.Pickout);
	}

	/// <summary>
	/// Hides every buoy variant; callers enable the one they want afterwards.
	/// </summary>
	void DisableAllBoyas()
	{
		foreach(var b in specialBoyas)
		{
			b.enabled = false;
		}
		normalBoya.enabled = false;
	}

	#endregion
}
