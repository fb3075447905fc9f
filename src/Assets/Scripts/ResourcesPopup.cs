/*
 * Shows a popup with the coins and wood earned from a reward source, and can offer a rewarded ad
 * that multiplies them. PrepareFor stores the amounts and picks a mode from RewardLocation: Fish
 * and Video count the texts upward in Update, Purchase changes no buttons, and the other sources
 * show fixed numbers next to the ad button. ActivePubliButtons rolls the multiplier shown on that
 * button. PubliButton plays the ad, grants the extra resources and queues a fresh copy of this
 * popup in Video mode so the bonus is counted up. Update also pulses the ad button and turns it on
 * once an ad becomes ready.
 */
using Belnoren;
using UnityEngine;
using UnityEngine.UI;

public class ResourcesPopup : Popup
{


	public enum RewardLocation
	{
		Fish,
		Video,
		Bottle,
		Spin,
		Quest,
        NPC,
        Code,
		Purchase
	}
	public static ResourcesPopup instance;

	public Canvas canvas;

	public Text coins, woods;

	public Transform coinsCenter, woodsCenter;

	public GameObject niceButton,
		getMoreButton;

	public Text getMoreButtonText;

	/// <summary>
	/// Array con las probabilidades de que aparezcan los factores de rewardFactors
	/// </summary>
	[SerializeField]
	[Tooltip("Array con las probabilidades de que aparezcan los factores de rewardFactors")]
	private float[] rewardProbs;
	/// <summary>
	/// Array con los diferentes factores de recompensa
	/// </summary>
	[SerializeField]
	[Tooltip("Array con los diferentes factores de recompensa")]
	private int[] rewardFactors;

	public AnimationCurve transition;

	private bool makeAnimationText;


	/// <summary>
	/// Static, so it is shared by every ResourcesPopup; set true once ActivePubliButtons finds an
	/// ad ready, which stops Update from calling it again.
	/// </summary>
	public static bool activePubli;

	/// <summary>
	/// Set by the fixed-display sources so Update can still show the ad button if no ad was ready
	/// when the popup opened.
	/// </summary>
	private bool popUpWithPubli;

	private int rewardFactor = 2;

	private int woodQty, coinQty;
	/// <summary>
	/// Per-frame increments for the count-up, computed by CalculateAnimationValues.
	/// </summary>
	private float coinToAdd = 1,
		woodToAdd = 1;

	[SerializeField]
	private float updateResourceTextTime = 0.75f;

	/// <summary>
	/// Values currently on screen during the count-up; they carry over between uses, so a later
	/// Video count starts from them.
	/// </summary>
	private float prevWoodQty, prevCoinQty;
	void Awake()
	{
		instance = this;
		coinsTextInitialScale = coins.transform.localScale;
		woodTextInitialScale = woods.transform.localScale;
		canvas.worldCamera = Camera.main;

	}

	private Vector3 coinsTextInitialScale, woodTextInitialScale;
	const float max = 1.5f;
	private float prog, value;

	private float time;

	public override void Update()
	{
		// Pulses the ad button between 0.9 and 1.1 scale; PingPong of twice the elapsed time gives
		// one full grow-and-shrink each second.
		if(getMoreButton.activeSelf)
		getMoreButton.transform.localScale = Vector3.one* Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1f));
		else
		getMoreButton.transform.localScale = Vector3.one;

		if(Publi.ready && !activePubli && popUpWithPubli) ActivePubliButtons(true);

		if(makeAnimationText)
		{
			 // Steps toward the targets and clamps so the last step cannot overshoot; counting 0
			 // to 150 with a step of 4 shows 148 and then 150.
			 prevCoinQty += coinToAdd;
			 prevWoodQty += woodToAdd;
			prevCoinQty = Mathf.Clamp(prevCoinQty,0,(float)coinQty);
			prevWoodQty = Mathf.Clamp(prevWoodQty,0,(float)woodQty);
			coins.text = ((int)prevCoinQty).ToString();
			woods.text = ((int)prevWoodQty).ToString();

			
			
			// prog falls from 1 toward 0 as time grows; Lerp clamps the curve value, so the text
			// scale is 0.33 times a factor between 1 and 1.5.
			time += Time.deltaTime;
			prog = 1 - time / updateResourceTextTime;
			value = Mathf.Lerp(1, max, transition.Evaluate(prog));
			coins.transform.localScale = new Vector3(0.33f * value,0.33f*value, 1);
			woods.transform.localScale = new Vector3(0.33f * value,0.33f*value, 1);

			// Exact equality is reached because the clamp pins each value to its target.
			if(prevCoinQty == coinQty && prevWoodQty == woodQty)
			{
				makeAnimationText = false;
			}
		}
		
		base.Update();
	}

	

	public override void Suscribe()
	{
		BackStackAndroid.Stack(this);
		base.Suscribe();
	}

	public override void Back()
	{
		MelvovexAudio.WEvent("button");
		UIController.UnRegisterCoinsController(canvas);
		UIController.instance.ClosedMenu();
		CoinPool.instance.RestartPool();
		gameObject.SetActive(false);
		active = false;
		base.Back();
	}

	public override void OnPopupReuse()
	{
		UIController.RegisterCoinsController(canvas, true);
		base.OnPopupReuse();
	}

	public void PrepareFor(int coinsQty, int woodsQty, RewardLocation poppedBy)
	{
		woodQty = woodsQty;
		coinQty = coinsQty;
		switch (poppedBy)
		{
			case RewardLocation.Fish:
			case RewardLocation.Video:
				makeAnimationText = true;
				// CalculateAnimationValues replaces the targets set above with running totals, so
				// a count already on screen continues upward instead of restarting.
				CalculateAnimationValues( (int)prevCoinQty + coinsQty,(int)prevWoodQty + woodsQty);
				if (getMoreButton.activeSelf)
					getMoreButton.SetActive(false);
				if (!niceButton.activeSelf)
					niceButton.SetActive(true);

				break;
			case RewardLocation.Bottle:
			case RewardLocation.Spin:
			case RewardLocation.Quest:
            case RewardLocation.NPC:
            case RewardLocation.Code:
				popUpWithPubli = true;
				coins.text = coinsQty.ToString();
				woods.text = woodsQty.ToString();
				ActivePubliButtons(true);
				break;

			case RewardLocation.Purchase:

				break;
		}

		// The coin and wood fly-out animations start for every reward location, including
		// Purchase.
		UIController.instance.coinsController.StartAnim(1, new Vector3(-1.1f, .3f, 0f), coinsQty, false, true);
		UIController.instance.coinsController.StartAnim(2, new Vector3(1.1f, .3f, 0f), woodsQty, false, true);
	}

	private void CalculateAnimationValues(int coinEnd, int woodEnd)
	{
		woodQty = woodEnd;
		coinQty = coinEnd;
		// The step uses the frame time at this call: from 0 to 150 with deltaTime 0.02 and 0.75
		// seconds, each frame adds 4, so the count lasts about 0.75 seconds only while the frame
		// rate stays the same.
		woodToAdd = (woodEnd - prevWoodQty)* Time.deltaTime/ updateResourceTextTime;
		coinToAdd = (coinEnd - prevCoinQty)* Time.deltaTime/ updateResourceTextTime;
	}

	private void ActivePubliButtons(bool state)
	{
		if (niceButton.activeSelf)
			niceButton.SetActive(!state);

		if (Publi.ready)
		{
			activePubli = true;
			if (!getMoreButton.activeSelf)
				getMoreButton.SetActive(state);
		}
		else
		{
			if (getMoreButton.activeSelf)
			getMoreButton.SetActive(!state);
			if (!niceButton.activeSelf)
			niceButton.SetActive(state);
		}
		// The multiplier is rolled again on every call, so it can change when Update reopens the
		// buttons after an ad becomes ready.
		rewardFactor = rewardFactors[Fishing.GetProbArray(rewardProbs)];

		// The label is the factor times 100 percent, so factor 3 reads +300%; the rich-text tags
		// only size the plus sign and the space.
		var s = "<size=26>+</size><size=15> </size>" + rewardFactor + "00%";

		getMoreButtonText.text = s;
	}

	public void PubliButton()
	{
		if (Publi.ready)
		{
			MelvovexAudio.WEvent("button");
			Publi.ShowRewardedAd(() =>
			{
				// Adds factor minus one times the base because the base was already granted; 100
				// coins at factor 3 adds 200, for 300 in total.
				GeneralStats.AddWood(woodQty * (rewardFactor-1));
				GeneralStats.AddCoins(coinQty * (rewardFactor-1));

                StaticAnalytics.VideoLocation videoLocation = StaticAnalytics.VideoLocation.Resourcesx2;

                // Factors other than 3 or 4 keep the Resourcesx2 label.
                switch (rewardFactor)
				{
					case 2:
						videoLocation = StaticAnalytics.VideoLocation.Resourcesx2;
						break;
					case 3:
						videoLocation = StaticAnalytics.VideoLocation.Resourcesx3;
						break;
					case 4:
						videoLocation = StaticAnalytics.VideoLocation.Resourcesx4;
						break;
				}
				StaticAnalytics.SeenVideo(videoLocation, coinQty + woodQty);

				// Inserted at the front of the UI queue so the bonus popup shows next; setting the
				// shown values to the base makes it count from 100 to 300 in the example above.
				UIController.instance.queue.Insert(0, () =>
					{
						MelvovexAudio.WEvent("popup");
						prevWoodQty = woodQty;
						prevCoinQty = coinQty;
						PopupPool.Instance.ReusePopup<ResourcesPopup>().PrepareFor(coinQty * (rewardFactor-1), woodQty * (rewardFactor-1), RewardLocation.Video);
					});
				Back();
			},
			() =>
			{
				// The second callback raises a veil with a timer of 5, and the third removes it.
				Veil.instance.ActiveVeilWithTimer(5);
			}
			, () =>
			{
				Veil.instance.DisableVeil();
			}
			);
		}
	}

}
