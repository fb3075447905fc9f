/*
 * Runs the market screen: three daily products that rotate every 12 hours, an optional
 * time-limited pack, the daily quest reward buttons and a ten-sector prize wheel with a second
 * spin unlocked by a rewarded video. Static prefs hold the picks between sessions. LoadPrefs must
 * run before Awake, which reads timePack. Reset and SetNewMarketProducts choose the product IDs
 * and clear any built copies, and Refresh then instantiates copies into the slots and queues them
 * in enterAnim. Update plays the entry animation, the wheel spin and the timers, and Back tears
 * the screen down.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using Belnoren;

public class Market : Interface {
	/// <summary>
	/// Set in Awake. Reset and SetNewMarketProducts test it for null, so they can run while the
	/// screen is not open.
	/// </summary>
	public static Market instance = null;

	public Canvas canvas;
	public StoreProduct_Pack[] packProducts;
	/// <summary>
	/// Indexed by the numeric values of ChangingProducts through dailyProductsID, and Reset reads
	/// index 1 as the video product. SetNewMarketProducts only picks values 0 to 4.
	/// </summary>
	public StoreProduct [] changingProducts;
	public StoreProduct [] prePlacedProducts;
	/// <summary>
	/// Refresh fills one copy per slot from dailyProductsID.prefs[i], and LoadPrefs creates that
	/// pref array with three entries.
	/// </summary>
	public Transform [] dailySlots;
	public Transform packSlot;
	public GameObject packExtra;
	public Text[] questDescriptions;
	public Text[] questProgressionText;
	public GameObject[] questProgressionBar;
	public Image[] questCheck;
	public Image[] questButtonBackground;
	public Image[] questChestIcon;
	public Image[] questOpenChestIcon;
	public Text[] questButtonText;
	public GameObject[] questButton;
	public GameObject[] questBar;
	public Image spinWheelButtonBackground;
	public Text spinWheelButtonText;
	public Text videoSpinWheelButtonText;
	public GameObject videoIcon;
	public GameObject adsBubble;
	public Image[] questIcons;
	public Sprite[] questIconsSprites;
	public Color questButtonBackgroundNormal;
	public Color questButtonBackgroundBlocked;
	public Color questButtonTextNormal;
	public Color questButtonTextBlocked;
	public Color spinButtonBackgroundNormal;
	public Transform spinButton;
	public Cat topCat;
	public Transform content;
	public ScrollRect scrollRect;
	public RectTransform scrollRoot;
	
	public GameObject [] wheelTitles;

	public GameObject popup;
	public Image popupFromCurrency;
	public Image popupToCurrency;
	public Text popupDescription;
	public Text popupFromQty;
	public Text popupToQty;
	public Text popupFromCurrencyText;
	public Text popupToCurrencyText;

	public Sprite [] currenciesSprites;

	/// <summary>
	/// Wheel prize amounts, created once per run by InitVars with the given defaults.
	/// GiveWheelPrize and InitQty read them, so InitVars has to run first.
	/// </summary>
	static ServerInt r_coins1, r_coins2, r_coins3,
	r_wood1, r_wood2, r_wood3,
	r_bait1, r_bait2, r_bait3,
	r_shells;

	/// <summary>
	/// The numbers, not the declaration order, matter: they are the indices into changingProducts
	/// and the values stored in dailyProductsID.
	/// </summary>
	public enum ChangingProducts {
		Free_Resources = 5,
		Video = 1,
		Skin = 2,
		DailyBaits = 3,
		DailyResources = 4,
		DailyShellBaits = 0
	};

	[HideInInspector]
	public List <UnityEngine.Events.UnityEvent> callbackList = new List <UnityEngine.Events.UnityEvent> ();

	public static PrefInt 				lastZone;
	public static PrefInt 				lastBoat;
	public static PrefBool				seenMarketPack;
	public static PrefIntArray			dailyProductsID;
	public static PrefInt				packID;
	public static PrefInt				shellsExchangeProduct;
	public static PrefInt				startingShells;
	public static PrefLong				timePack;
	/// <summary>
	/// Products waiting for their entry animation. Refresh raises their sorting order, Update
	/// scales and fades them in, and ClearDailies drops them.
	/// </summary>
	public List <StoreProduct> 			enterAnim;
	public static bool					reset24HBehaviour = false;
	/// <summary>
	/// Set by SetNewMarketProducts so the next Refresh queues the newly built dailies for
	/// animation. Refresh clears it after building.
	/// </summary>
	public static bool					doneReset;

	/// <summary>
	/// Stays true only until the pack has been queued once, or until a Refresh finds no new pack.
	/// </summary>
	bool resetPackAnim = true;
	/// <summary>
	/// Number of frames Update keeps queued products fully transparent before the animation clock
	/// starts.
	/// </summary>
	int miniCount = 3;

	/// <summary>
	/// Runs before Start. It registers this canvas with the coin display.
	/// </summary>
	void Awake () {
		instance = this;
		UIController.RegisterCoinsController (canvas, true);

		enterAnim = new List <StoreProduct> (8);

		// A stored pack start later than now, for example after the device clock was moved back,
		// is pulled back to now. Otherwise elapsed time would be negative and the pack would never
		// expire.
		if (Tools.NowSeconds () < timePack.content)
			timePack.SetValue (Tools.NowSeconds ());
	}

	void InitVars () {
		// The static values survive the screen being destroyed, so only the first opening in a run
		// creates them.
		if (r_coins1 == null) {
			r_coins1 = new ServerInt ("coins1", 150);
			r_coins2 = new ServerInt ("coins2", 250);
			r_coins3 = new ServerInt ("coins3", 400);
			r_wood1 = new ServerInt ("wood1", 150);
			r_wood2 = new ServerInt ("wood2", 250);
			r_wood3 = new ServerInt ("wood3", 400);
			r_bait1 = new ServerInt ("bait1", 3);
			r_bait2 = new ServerInt ("bait2", 3);
			r_bait3 = new ServerInt ("bait3", 3);
			r_shells = new ServerInt ("shells", 5);
		}
	}

	/// <summary>
	/// Creates the pref handles, all of them local. startingShells defaults to the current hard
	/// coins, and seenMarketPack defaults to true so that nothing is flagged before a pack is
	/// granted.
	/// </summary>
	public static void LoadPrefs () {
		lastZone = new PrefInt ("lastZone", Pref.MergeType.Local, 0);
		lastBoat = new PrefInt ("lastBoat", Pref.MergeType.Local, 0);
		packID = new PrefInt ("packID", Pref.MergeType.Local, -1);
		timePack = new PrefLong ("timePack", Pref.MergeType.Local, -1);
		dailyProductsID = new PrefIntArray ("dailyProductsID", Pref.MergeType.Local, -1, 3);
		shellsExchangeProduct = new PrefInt ("shellsExchangeProduct", Pref.MergeType.Local, 0);
		startingShells = new PrefInt ("startingShells", Pref.MergeType.Local, GeneralStats.hardCoins.content);
		seenMarketPack = new PrefBool ("seenMarketPack", Pref.MergeType.Local, true);

		foreach (var p in Director.instance.market.packProducts)
			p.LoadPrefs ();


		// The default -1 in the first daily slot means nothing has been picked yet, so a full
		// reset picks the products now.
		if (dailyProductsID.prefs [0].content < 0)
			Director.instance.market.Reset ();
	}

	/// <summary>
	/// Starts a new pack window. With up to two zones unlocked the pack is 0, and with more it is
	/// zones minus 2, so four zones give pack 2. It is marked unseen so the next Refresh animates
	/// it.
	/// </summary>
	public static void UnlockedZone () {
		timePack.SetValue (Tools.NowSeconds ());

		if (GeneralStats.GetZonesUnlocked () <= 2)
			packID.SetValue(0);
		else if (GeneralStats.GetZonesUnlocked () >= 3)
			packID.SetValue(GeneralStats.GetZonesUnlocked () -2);

		seenMarketPack.SetValue (false);
	}

	public void Reset () {
		SelectMarketBoat ();

		// Reads whether the video product was bought this reset before StoreReset runs on it.
		// SetNewMarketProducts receives this as _seenShells.
		bool hasPurchased = false;
		if (changingProducts != null && changingProducts [1] != null)
			hasPurchased = (changingProducts [1].purchasesThisReset.content >= 1);

		if (changingProducts != null)
			foreach (var p in changingProducts) {
				if (p != null)
					p.StoreReset ();
			}			

		foreach (var p in prePlacedProducts) {
			if (p != null)
				p.StoreReset ();
		}			

		// Picks new IDs and, if the screen is open, destroys the old copies. The Refresh loops
		// below therefore only reach what the list still holds.
		SetNewMarketProducts (hasPurchased);

		if (instance != null) {
			foreach (var p in instanciatedStoreProducts) {
				if (p != null)
					p.Refresh ();
			}

			foreach (var p in prePlacedProducts) {
				if (p != null)
					p.Refresh ();
			}
		}
	}

	/// <summary>
	/// Where the screen was opened from. GoTo scrolls according to it, and Refresh leaves the pack
	/// unseen for SpinNotif and MoreBaits.
	/// </summary>
	public enum MarketSource {Menu, MarketNotif, QuestNotif, SpinNotif, MoreResources, CoinController, MoreShells, MoreBaits, Void};
	public static MarketSource currentSource = MarketSource.Menu;
	[System.NonSerialized]
	public bool newPack = false;

	static int MarketTimeCooldown () {
		// The market cycle length in seconds: 43200 is 12 hours.
		return 43200;
	}

	public static int MarketTimeLeft () {
		// Seconds until the cycle ends, rounded up. With startTime 1000 and now 40000 it gives
		// 4200, and it goes negative once the cycle is over.
		return (int)Mathf.Ceil(DailySystem.startTime.content + MarketTimeCooldown () - Tools.NowSeconds ());
	}

	public static float MarketTimeLeftProg () {
		// Fraction of the cycle elapsed, clamped to 0..1. With 21600 seconds elapsed it gives 0.5.
		return Mathf.Clamp01 ((Tools.NowSeconds () - DailySystem.startTime.content)/(float)MarketTimeCooldown ());
	}

	/// <summary>
	/// Decides whether the current pack offer still stands and writes -1 to packID when it does
	/// not.
	/// </summary>
	static void CheckPack (bool _reset = false) {
		if (packID.content >= 0) {
			int currentID = -1;

			if (Tools.NowSeconds () < timePack.content)
				timePack.SetValue (Tools.NowSeconds ());
			
			int timeToCheck = packID.content <= 0 ? 72 : 12; // ------------------ TIEMO EN HORAS PARA QUE SE QUITEN LOS PACKS LLEGANDO A LA ZONA
			// The window is counted in seconds, so pack 0 lasts 72 × 3600 = 259200 seconds and
			// later packs last 43200.
			bool timeOk = Tools.NowSeconds () - timePack.content < 3600*timeToCheck;

			// On a market reset the pack survives only if it is still inside its window and not
			// bought.
			if (_reset) {
				currentID = timeOk && !Director.instance.market.packProducts [packID.content].purchased.content ? packID.content : -1;
			}
			else {
				// Outside a reset the pack stays while inside its window. After expiry it stays
				// only if it was bought, so a bought pack remains shown until the next reset.
				if (timeOk)
					currentID = packID.content;
				else
					currentID = Director.instance.market.packProducts [packID.content].purchased.content ? packID.content : -1;
			}
				

			packID.SetValue (currentID);
		}

		// With no pack there is nothing new to flag.
		if (packID.content < 0)
			seenMarketPack.SetValue (true);
	}

	/// <summary>
	/// Reused between calls to avoid allocating a new list.
	/// </summary>
	static List <int> chooser;
	/// <summary>
	/// Builds a candidate list and draws three IDs without replacement. In every branch the list
	/// has at least three entries, so the draws never run out. For example, with no pack,
	/// _seenShells true and no daily skin, the candidates are DailyBaits, DailyResources and
	/// DailyShellBaits.
	/// </summary>
	public static void SetNewMarketProducts (bool _seenShells) {
		CheckPack(true);

		if (chooser == null)
			chooser = new List <int> (16);
		else
			chooser.Clear ();

		// An active pack takes the place of the shell-bait product. Skin wins over Video when a
		// daily skin exists.
		if (packID.content >= 0) {
			if (StoreProduct_Skin.dailySkinID.content >= 0)
				chooser.Add((int)ChangingProducts.Skin);
			else
				chooser.Add((int)ChangingProducts.Video);
		}
		else if (_seenShells) {
			if (StoreProduct_Skin.dailySkinID.content >= 0)
				chooser.Add((int)ChangingProducts.Skin);
		}		
		else {
			if (reset24HBehaviour)
				chooser.Add((int)ChangingProducts.Video);

			if (StoreProduct_Skin.dailySkinID.content >= 0)
				chooser.Add((int)ChangingProducts.Skin);
		}			

		chooser.Add((int)ChangingProducts.DailyBaits);
		chooser.Add((int)ChangingProducts.DailyResources);

		if (packID.content < 0)
			chooser.Add((int)ChangingProducts.DailyShellBaits);
			
		int pos = 0;

		// Slot 0 is forced to Video. Video is never added to the chooser in this branch, so it
		// cannot appear twice.
		if (_seenShells && packID.content < 0 && reset24HBehaviour)
			dailyProductsID.prefs [0].SetValue ((int)ChangingProducts.Video);
		else {
			pos = UnityEngine.Random.Range (0, chooser.Count);
			dailyProductsID.prefs [0].SetValue (chooser [pos]);
			chooser.RemoveAt (pos);
		}

		pos = UnityEngine.Random.Range (0, chooser.Count);
		dailyProductsID.prefs [1].SetValue (chooser [pos]);
		chooser.RemoveAt (pos);

		// The last draw does not need to remove its pick.
		pos = UnityEngine.Random.Range (0, chooser.Count);
		dailyProductsID.prefs [2].SetValue (chooser [pos]);

		// Snapshots the hard coins at reset time. Random.Range with int bounds excludes the
		// maximum, so the exchange product is 0 or 1.
		startingShells.SetValue (GeneralStats.hardCoins.content);
		shellsExchangeProduct.SetValue (UnityEngine.Random.Range (0, 2));

		if (instance != null)
			instance.ClearDailies();

		doneReset = true;

	}

	/// <summary>
	/// Restores normal sorting on queued products, resets the animation clock, and closes and
	/// destroys each copy from last to first. The originals in changingProducts are not touched.
	/// </summary>
	public void ClearDailies () {
		if (instanciatedStoreProducts != null) {
			for (int i = 0; i < enterAnim.Count; i++) {
				enterAnim [i].canvas.overrideSorting = false;
			}

			enteranimTime = 0.0f;
			enterAnim.Clear ();
			
			for (int i = instanciatedStoreProducts.Count - 1; i >= 0; i--) {
				var g = instanciatedStoreProducts [i];
				g.Close ();
				Destroy (g.gameObject);
			}
				

			instanciatedStoreProducts.Clear (); 
		}
	}

	/// <summary>
	/// Selects the first of the eight zones whose boat state is below 3 and stores that zone and
	/// state. If every boat is at 3 or above, it falls back to zone 7 and boat 2.
	/// </summary>
	static void SelectMarketBoat () {
		int actual = Mathf.Max (GeneralStats.GetZonesUnlocked(), 1);

		for (int i = 0; i < 8; i++) {
			if (GeneralStats.zoneMetas [i].boat.state.content < 3) {
				lastZone.SetValue (i);
				lastBoat.SetValue (GeneralStats.zoneMetas [i].boat.state.content);
				return;
			}
		}

		lastZone.SetValue (7);
		lastBoat.SetValue (2);
	}

	/// <summary>
	/// Opens the confirmation popup and keeps the product so Exchange can confirm it. Sprite slots
	/// 0, 1 and 2 pair with store_canvas texts 0, 6 and 1 for coins, wood and shells. Any other
	/// currency keeps the previous sprite and uses text 0.
	/// </summary>
	internal void ExchangePopup (Resources_StoreProduct storeProduct, StoreProduct.Currency currency, StoreProduct.Currency product, int price, int qty) {
		popup.SetActive (true);
		int fromText = 0, toText = 0;

		popupProduct = storeProduct;
		popupFromQty.text = "" + price;
		popupToQty.text = "" + qty;

		switch (currency) {
		case StoreProduct.Currency.Coins:
			popupFromCurrency.sprite = currenciesSprites [0];
			popupFromCurrencyText.text = Localization.GetText ("store_canvas", 0);
			fromText = 0;
			break;
		case StoreProduct.Currency.Wood:
			popupFromCurrency.sprite = currenciesSprites [1];
			popupFromCurrencyText.text = Localization.GetText ("store_canvas", 6);
			fromText = 6;
			break;
		case StoreProduct.Currency.Shells:
			popupFromCurrency.sprite = currenciesSprites [2];
			popupFromCurrencyText.text = Localization.GetText ("store_canvas", 1);
			fromText = 1;
			break;
		}

		switch (product) {
		case StoreProduct.Currency.Coins:
			popupToCurrency.sprite = currenciesSprites [0];
			popupToCurrencyText.text = Localization.GetText ("store_canvas", 0);
			toText = 0;
			break;
		case StoreProduct.Currency.Wood:
			popupToCurrency.sprite = currenciesSprites [1];
			popupToCurrencyText.text = Localization.GetText ("store_canvas", 6);
			toText = 6;
			break;
		case StoreProduct.Currency.Shells:
			popupToCurrency.sprite = currenciesSprites [2];
			popupToCurrencyText.text = Localization.GetText ("store_canvas", 1);
			toText = 1;
			break;
		}

		// Fills {0} and {1} of market text 12. A price of 5 shells for 150 coins puts "5 " and the
		// shells name into {0}, and "150 " and the coins name into {1}.
		popupDescription.text = Localization.GetText ("market", 12).Replace("{0}", price + " " + Localization.GetText ("store_canvas", fromText)).Replace("{1}", qty + " " + Localization.GetText ("store_canvas", toText));
	}

	/// <summary>
	/// Depends on ExchangePopup having set popupProduct.
	/// </summary>
	public void Exchange () {
		popupProduct.ConfirmBuy ();
		popup.SetActive (false);
	}

	public override void Suscribe () {
		BackStackAndroid.Stack (this);
		base.Suscribe ();
		// CloseOutside ignores taps until this has counted down in Update.
		closeCooldown = 0.5f;
	}

	/// <summary>
	/// Runtime copies: the dailies first in slot order, then the pack, appended last.
	/// </summary>
	List <StoreProduct> instanciatedStoreProducts;

	bool publiReady = false;
	Resources_StoreProduct popupProduct;

	public Image timerFillBackgroundImage;
	public Text timerTimeLeftText;

	void Start () {
		Suscribe ();
		canvas.worldCamera = Camera.main;

		// Refresh does not read the wheel values, so it can run before InitVars. InitQty does read
		// them, so it must come after InitVars.
		Refresh ();
		InitVars ();
		InitQty ();

		publiReady = Publi.ready;

		// One title object is shown for language 1 and the other for every other language.
		wheelTitles [0].SetActive (Localization.currentLang != 1);
		wheelTitles [1].SetActive (Localization.currentLang == 1);
	}

	public void QuestButton (int _index) {
		// Only a finished quest whose reward is not yet collected pays out.
		if (DailySystem.QuestFinished (_index) && !DailySystem.QuestCollected (_index)) {
			MelvovexAudio.WEvent ("button");
			DailySystem.instance.ApplyRewardQuest (_index);
			Refresh ();
		}
	}

	public void Refresh () {
		if (adsBubble.activeSelf != !Publi.noads)
			adsBubble.SetActive (!Publi.noads);
		
		// Latches once the pack has been seen as new. resetPackAnim is then kept only if the pack
		// was new at the first Refresh.
		newPack = newPack || !seenMarketPack.content;
		resetPackAnim = resetPackAnim && newPack;

		if (currentSource != MarketSource.SpinNotif && currentSource != MarketSource.MoreBaits)
			seenMarketPack.SetValue (true);


		// Built only when the list is empty, meaning the first time or after ClearDailies.
		if (instanciatedStoreProducts == null)
			instanciatedStoreProducts = new List <StoreProduct> ();

		if (instanciatedStoreProducts.Count <= 0) {
			for (int i = 0; i < dailySlots.Length; i++) {
				var daily = Instantiate (changingProducts [dailyProductsID.prefs [i].content].gameObject).GetComponent <StoreProduct> ();
				// Points the copy back at the product it was cloned from.
				daily.original = changingProducts [dailyProductsID.prefs [i].content];
				instanciatedStoreProducts.Add (daily);
				daily.transform.SetParent (dailySlots [i]);
				daily.transform.localPosition = Vector3.zero;
				daily.transform.localScale = Vector3.one;

				if (doneReset) {
					enterAnim.Add (daily);
				}
			}

			// When the pack appears or disappears, the layout is rebuilt so the scroll content
			// size matches.
			if (packExtra.activeSelf != packID.content >= 0) {
				packExtra.SetActive (packID.content >= 0);
				LayoutRebuilder.ForceRebuildLayoutImmediate (scrollRoot);
			}

			doneReset = false;
		}

		// Adds the pack only while the list holds no more than the dailies. With three slots the
		// count goes from 3 to 4, so later calls skip this.
		if (packID.content >= 0 && instanciatedStoreProducts.Count <= dailySlots.Length) {
				var pack = Instantiate (packProducts [packID.content].gameObject).GetComponent <StoreProduct> ();
				pack.original = packProducts [packID.content];
				instanciatedStoreProducts.Add (pack);
				pack.transform.SetParent (packSlot);
				pack.transform.localPosition = Vector3.zero;
				pack.transform.localScale = Vector3.one;

				if (resetPackAnim) {
					resetPackAnim = false;
					enterAnim.Insert (0, pack);
				}
		}


		// Queued products draw above this canvas, 15 orders higher plus their queue position.
		for (int i = 0; i < enterAnim.Count; i++) {
			enterAnim [i].canvas.overrideSorting = true;
			enterAnim [i].canvas.sortingLayerID = canvas.sortingLayerID;
			enterAnim [i].canvas.sortingOrder = canvas.sortingOrder + 15 + i;
		}

		foreach (var p in instanciatedStoreProducts) {
			if (p != null)
				p.Refresh ();
		}
			

		foreach (var p in prePlacedProducts) {
			if (p != null)
				p.Refresh ();
		}

		for (int i = 0; i < questDescriptions.Length; i++) {
			// Replaces only the first space with a line break, which splits the description over
			// two lines.
			Regex regex = new Regex (Regex.Escape (" "));

			questDescriptions [i].text = regex.Replace (DailySystem.CurrentQuest (i).GetDescription (), "\n", 1);
			questProgressionText [i].text = DailySystem.questAmount [i].content + "/" + DailySystem.CurrentQuest (i).targetQuantityFinal;
			questProgressionBar [i].transform.localScale = new Vector3 (DailySystem.QuestProgress (i), 1f, 1f);
			questIcons [i].sprite = questIconsSprites [(int)DailySystem.CurrentQuest (i).quest];

			bool isFinished = DailySystem.QuestFinished (i);
			bool isCollected = DailySystem.QuestCollected (i);

			if (questButton [i].activeSelf != (isFinished && !isCollected))	
				questButton [i].SetActive (isFinished && !isCollected);

			if (questBar [i].activeSelf != !isFinished)
				questBar [i].SetActive (!isFinished);

			// The finished and collected state shows the check mark and open chest with a blocked
			// button. Finished but uncollected shows an active button. Unfinished shows the bar
			// and a blocked button.
			if (isFinished) {	
				questProgressionText [i].text = Localization.GetText ("market", 10);
				if (isCollected) {
					questCheck [i].enabled = true;
					questButtonBackground [i].color = questButtonBackgroundBlocked;
					questButtonText [i].color = questButtonTextBlocked;
					questButtonText [i].text = Localization.GetText ("market", 1);
					questChestIcon [i].enabled = false;
					questOpenChestIcon [i].enabled = true;
				}
				else {
					questButtonBackground [i].color = questButtonBackgroundNormal;
					questButtonText [i].color = questButtonTextNormal;
					questButtonText [i].text = Localization.GetText ("market", 0);
					questChestIcon [i].enabled = true;
					questOpenChestIcon [i].enabled = false;
					questCheck [i].enabled = false;
				}
			}
			else {
				questButtonBackground [i].color = questButtonBackgroundBlocked;
				questButtonText [i].color = questButtonTextBlocked;
				questButtonText [i].text = Localization.GetText ("market", 0);
				questChestIcon [i].enabled = true;
				questOpenChestIcon [i].enabled = false;
				questCheck [i].enabled = false;
			}
		}

		// Spin button states: free spin available, then the video spin if an ad is ready,
		// otherwise blocked.
		if (!DailySystem.spinDone.content) {
			spinWheelButtonBackground.color = spinButtonBackgroundNormal;
			spinWheelButtonText.color = Color.white;
			videoSpinWheelButtonText.gameObject.SetActive (false);
			videoIcon.SetActive (false);
			spinWheelButtonText.gameObject.SetActive (true);
		}
		else {
			if (DailySystem.spinDone.content && !DailySystem.videoSpinDone.content && Publi.ready) {
				spinWheelButtonBackground.color = spinButtonBackgroundNormal;
				videoSpinWheelButtonText.color = Color.white;
				videoSpinWheelButtonText.gameObject.SetActive (true);
				videoIcon.SetActive (true);
				spinWheelButtonText.gameObject.SetActive (false);
			}
			else {
				spinWheelButtonBackground.color = questButtonBackgroundBlocked;
				spinWheelButtonText.color = questButtonTextBlocked;
				videoSpinWheelButtonText.gameObject.SetActive (false);
				videoIcon.SetActive (false);
				spinWheelButtonText.gameObject.SetActive (true);
			}
		}

		// Uses the same 43200-second cycle as MarketTimeLeftProg and MarketTimeLeft.
		timerFillBackgroundImage.fillAmount = Mathf.Clamp01 ((Tools.NowSeconds () - DailySystem.startTime.content) / 43200.0f);
		timerTimeLeftText.text = GeneralStats.TimeLeftToString ((long)Mathf.Ceil (DailySystem.startTime.content + 43200 - Tools.NowSeconds ()));
	}

	bool lastSound = false;
	float enteranimTime = 0.0f;
	const float enterAnimTimeMax = 0.3f;
	public  AnimationCurve buildMarket;

	void Update () {
		// Repeats the scroll of the last GoTo call one frame later, after the layout has settled,
		// and resets nowSource to Void.
		GoTo (nowSource, false);

		if (miniCount > 0) {
			miniCount--;
			for (int i = 0; i < enterAnim.Count; i++) {
				enterAnim [i].canvasGroup.alpha = 0.0f;
			}
		}
		else if (enterAnim.Count > 0) {
			enteranimTime += Time.deltaTime;
			for (int i = 0; i < enterAnim.Count; i++) {
				// Each item starts 0.15 s after the previous one, and each takes 0.3 s, or 0.9 s
				// when it is alone. With three items, the last reaches 1 when enteranimTime is
				// 0.6.
				float time = (enteranimTime - (0.15f*i))/(enterAnimTimeMax* (enterAnim.Count == 1 ? 3.0f : 1.0f));
				enterAnim [i].transform.localScale = Vector3.one * Mathf.Lerp (2f, 1f, buildMarket.Evaluate(time));
				// Alpha is full halfway through, while the scale goes from 2 to 1 along the curve.
				enterAnim [i].canvasGroup.alpha = Mathf.InverseLerp (0.0f, 0.5f, time);

				// When the last item finishes, all items snap to their final state. Clearing the
				// list also ends the loop.
				if (i == enterAnim.Count - 1 && time >= 1.0f) {
					for (int k = 0; k < enterAnim.Count; k++) {
						enterAnim [k].transform.localScale = Vector3.one;
						enterAnim [k].canvasGroup.alpha = 1.0f;
					}

					enterAnim.Clear ();
				}
			}
		}

		updateUITimer += Time.deltaTime;

		for (int i = 0; i < questButtonBackground.Length; i++) {
			// Claimable quest buttons pulse between 0.9 and 1.1 in scale. Other buttons stay at 1.
			questButtonBackground [i].transform.localScale = Vector3.one * ((DailySystem.QuestFinished (i) && !DailySystem.QuestCollected (i)) ? Mathf.Lerp (0.9f, 1.1f, Mathf.PingPong (Time.timeSinceLevelLoad * 2f, 1f)) : 1.0f);
		}

		if (closeCooldown > 0.0f)
			closeCooldown -= Time.deltaTime;

		// The timer text is rebuilt about once a second rather than every frame.
		if (updateUITimer > 1.0f) {
			updateUITimer = 0.0f;

			timerFillBackgroundImage.fillAmount = Mathf.Clamp01 ((Tools.NowSeconds () - DailySystem.startTime.content) / 43200.0f);
			timerTimeLeftText.text = GeneralStats.TimeLeftToString ((long)Mathf.Ceil (DailySystem.startTime.content + 43200 - Tools.NowSeconds ()));
		}

		// wheelInterpolation starts at float.MaxValue, so this branch is idle until SpinWheel sets
		// it to 0. Input is disabled while the wheel turns.
		if (wheelInterpolation <= wheelRotationDuration) {
			if (spinning)
				UIController.ChangeStateEvenSystem (false);
			wheelInterpolation += Time.deltaTime;
			t = wheelSpeed.Evaluate (wheelInterpolation / wheelRotationDuration);
			wheel.localRotation = Quaternion.Euler (
				new Vector3 (
					wheel.localRotation.eulerAngles.x,
					wheel.localRotation.eulerAngles.y,
					Mathf.Lerp (wheelInitialRotation, targetAngle, t)));

			// Each 36-degree sector the wheel enters plays a click, since the wheel has ten
			// prizes.
			if ((int)(wheel.localRotation.eulerAngles.z / 36.0f) != lastClick) {
				lastClick = (int)(wheel.localRotation.eulerAngles.z / 36.0f);
				MelvovexAudio.WEvent ("collect_material");
			}

			if (t > 0.9995f && !lastSound) {
				lastClick = -1;
				lastSound = true;
			}
		}
		else {
			// After the spin, the stored prize popup runs once and the video spin is offered if
			// still available. Input then comes back.
			if (wheelStop != null) {
				wheelStop.Invoke ();
				wheelStop = null;

				if (!DailySystem.videoSpinDone.content && Publi.ready) {
					spinWheelButtonBackground.color = spinButtonBackgroundNormal;
					spinWheelButtonText.color = Color.white;
					videoSpinWheelButtonText.gameObject.SetActive (true);
					videoIcon.SetActive (true);
					spinWheelButtonText.gameObject.SetActive (false);
				}

				UIController.ChangeStateEvenSystem (true);
				spinning = false;
			}

			// A refresh requested through ResetMarket waits until the wheel is idle.
			if (refresh) {
				refresh = false;
				Refresh ();
			}
		}

		// The spin button pulses only when a spin is available and the wheel is not turning.
		if (DailySystem.spinDone.content && (DailySystem.videoSpinDone.content || !Publi.ready)) {
			spinButton.localScale = Vector3.one;
		}
		else {
			if (!spinning)
				spinButton.localScale = Vector3.one * Mathf.Lerp (0.9f, 1.1f, Mathf.PingPong (Time.timeSinceLevelLoad * 2f, 1f));
			else
				spinButton.localScale = Vector3.one;
		}			

		topCat.freezeAnims = true;
		topCat.Idle (topCat.transform.localScale.z);

		// Scrolling is disabled during a spin.
		if (scrollRect.enabled != !spinning)
			scrollRect.enabled = !spinning;
	}

	internal void ResetMarket () {
		refresh = true;
	}

	/// <summary>
	/// Starts at 1 s and is reset to 0.5 s by Suscribe.
	/// </summary>
	float closeCooldown = 1f;
	public void CloseOutside () {
		if (closeCooldown <= 0) Back ();
	}

	#region implemented abstract members of Interface

	public override void Back () {
		// Ignored during a spin. An open exchange popup is closed first. Otherwise the callbacks
		// run and the screen is torn down. Destroy takes effect at the end of the frame, so the
		// lines after it still run.
		if (!spinning) {
			if (popup.activeSelf)
				popup.SetActive (false);
			else {
				MelvovexAudio.WEvent ("button");
				for (int i = 0; i < callbackList.Count; i++) {
					callbackList [i].Invoke ();
				}
				callbackList.Clear ();

				UIController.instance.ClosedMenu ();
				Destroy (gameObject);
				UIController.UnRegisterCoinsController (canvas);
				GameControl.instance.currentZone.gameObject.SetActive (true);

				foreach (var p in instanciatedStoreProducts) {
					p.Close ();
				}

				base.Back ();
			}		
		}
	}

	#endregion

	internal void CheckColor () {
	}

	/// <summary>
	/// Full turns added on top of the prize offset.
	/// </summary>
	public int extraSpins = 10;
	public float wheelRotationDuration = 5f;
	public AnimationCurve wheelSpeed;
	/// <summary>
	/// float.MaxValue keeps Update's spin branch idle until the first spin.
	/// </summary>
	float wheelInterpolation = float.MaxValue;
	bool refresh = false;
	float updateUITimer = 0.0f;

	public Transform wheel;
	float targetAngle = 0.0f;
	int targetPrize;
	float t;
	float wheelInitialRotation;
	[HideInInspector]
	public bool spinning = false;
	Action wheelStop = null;
	public TextMesh[] prizeQtys;


	int lastClick = -1;
	Market.MarketSource nowSource = Market.MarketSource.Void;

	/// <summary>
	/// The free spin runs at once, and the video spin runs from the rewarded-ad callback. In both,
	/// the prize is an offset from the previous one: a random 0 to 9, forced to sector 0 on the
	/// first spin ever and to sector 2 on the second.
	/// </summary>
	public void SpinWheel () {
		if (!spinning) {
			if (!DailySystem.spinDone.content) {
				int plus = UnityEngine.Random.Range(0,10);

				switch (GeneralStats.wheelSpinCount.content) {
				case 0:
					plus = - targetPrize;
					break;
				case 1:
					plus = 2 - targetPrize;
					break;
				}

				// From prize 3 with a plus of 4 the result is prize 7, and the target angle is
				// -144 - 3600 + current z. The reward is granted now, and its popup waits in
				// wheelStop.
				targetPrize = (targetPrize + plus) % 10;

				targetAngle = plus * - 360 / 10;
				targetAngle += extraSpins * - 360 + wheel.localRotation.eulerAngles.z;
				wheelInterpolation = 0;
				wheelInitialRotation = wheel.localRotation.eulerAngles.z;
				t = 0.0f;
				lastClick = -1;
				lastSound = false;
				spinWheelButtonBackground.color = questButtonBackgroundBlocked;
				spinWheelButtonText.color = questButtonTextBlocked;

				DailySystem.spinDone.SetValue (true);
				GiveWheelPrize (targetPrize);

				spinning = true;
				publiReady = Publi.ready;
				GeneralStats.wheelSpinCount.SetValue (GeneralStats.wheelSpinCount.content + 1);

				StaticAnalytics.DailySpin ();
			}
			else if (!DailySystem.videoSpinDone.content && Publi.ready) {
				// The first callback runs the video spin. The other two turn a veil on with a
				// five-second timer and turn it off.
				Publi.ShowRewardedAd(delegate {
					
					int plus = UnityEngine.Random.Range(0,10);

					switch (GeneralStats.wheelSpinCount.content) {
					case 0:
						plus = - targetPrize;
						break;
					case 1:
						plus = 2 - targetPrize;
						break;
					}

					targetPrize = (targetPrize + plus) % 10;

					targetAngle = plus * - 360 / 10;
					targetAngle += extraSpins * - 360 + wheel.localRotation.eulerAngles.z;
					wheelInterpolation = 0;
					wheelInitialRotation = wheel.localRotation.eulerAngles.z;
					t = 0.0f;
					lastClick = -1;
					lastSound = false;
					spinWheelButtonBackground.color = questButtonBackgroundBlocked;
					spinWheelButtonText.color = questButtonTextBlocked;

					DailySystem.videoSpinDone.SetValue (true);
					GiveWheelPrize (targetPrize);

					spinning = true;
					GeneralStats.wheelSpinCount.SetValue (GeneralStats.wheelSpinCount.content + 1);

					StaticAnalytics.DailySpinVideo ();
					StaticAnalytics.SeenVideo (StaticAnalytics.VideoLocation.DailySpin, 0);

					videoIcon.SetActive (false);
					videoSpinWheelButtonText.gameObject.SetActive (false);
					spinWheelButtonText.gameObject.SetActive (true);
					spinWheelButtonBackground.color = questButtonBackgroundBlocked;
					spinWheelButtonText.color = questButtonTextBlocked;
				}, delegate {
					Veil.instance.ActiveVeilWithTimer(5.0f);
				}, delegate {
					Veil.instance.DisableVeil();			
				});
			}
		}
	}


	/// <summary>
	/// Index is the wheel sector, matching InitQty's labels. Coins, shells and wood are added at
	/// once, but the coin display is held until the popup in wheelStop resumes it, so the counter
	/// does not jump before the wheel stops. Baits go straight into Fishing.baitsQty.
	/// </summary>
	void GiveWheelPrize (int index) {
		switch (index) {
		case 0:
			GeneralStats.AddWood (r_wood1.content * GeneralStats.NPCsMultiplier());
			UIController.instance.coinsController.BlockCoinRefresh (2);
			wheelStop = delegate { 
				MelvovexAudio.WEvent ("popup");
				var popup = PopupPool.Instance.ReusePopup<FishingPopup> ();
				popup.Wood (r_wood1.content * GeneralStats.NPCsMultiplier(), FishingPopup.RewardLocation.Spin);
				popup.ForceOrder (canvas.sortingOrder + 100, canvas.sortingLayerName);
				UIController.instance.coinsController.ResumeCoinRefresh (2);
			};
			break;
		case 1:
			GeneralStats.AddHard (r_shells.content);
			UIController.instance.coinsController.BlockCoinRefresh (0);
			wheelStop = delegate { 
				MelvovexAudio.WEvent ("popup");
				var popup = PopupPool.Instance.ReusePopup<FishingPopup> ();
				popup.HardMoney (r_shells.content);
				popup.ForceOrder (canvas.sortingOrder + 100, canvas.sortingLayerName);
				UIController.instance.coinsController.ResumeCoinRefresh (0);
			};
			break;
		case 2:
			GeneralStats.AddCoins (r_coins1.content * GeneralStats.NPCsMultiplier());
			UIController.instance.coinsController.BlockCoinRefresh (1);
			wheelStop = delegate { 
				MelvovexAudio.WEvent ("popup");
				var popup = PopupPool.Instance.ReusePopup<FishingPopup> ();
				popup.ForceOrder (canvas.sortingOrder + 100, canvas.sortingLayerName);
				popup.Money (r_coins1.content * GeneralStats.NPCsMultiplier (), FishingPopup.RewardLocation.Spin);
				UIController.instance.coinsController.ResumeCoinRefresh (1);
			};
			break;
		case 3:
			Fishing.baitsQty.prefs [1].SetValue (Fishing.baitsQty.prefs [1].content + r_bait1.content);
			wheelStop = delegate {
				MelvovexAudio.WEvent ("popup");
				var popup = PopupPool.Instance.ReusePopup<FishingPopup> ();
				popup.ForceOrder (canvas.sortingOrder + 100, canvas.sortingLayerName);
				popup.Bait (r_bait1.content, 1);
			};
			break;
		case 4:
			GeneralStats.AddWood (r_wood2.content * GeneralStats.NPCsMultiplier());
			UIController.instance.coinsController.BlockCoinRefresh (2);
			wheelStop = delegate { 
				MelvovexAudio.WEvent ("popup");
				var popup = PopupPool.Instance.ReusePopup<FishingPopup> ();
				popup.ForceOrder (canvas.sortingOrder + 100, canvas.sortingLayerName);
				popup.Wood (r_wood2.content * GeneralStats.NPCsMultiplier (), FishingPopup.RewardLocation.Spin);
				UIController.instance.coinsController.ResumeCoinRefresh (2);
			};
			break;
		case 5:
			GeneralStats.AddCoins (r_coins2.content * GeneralStats.NPCsMultiplier());
			UIController.instance.coinsController.BlockCoinRefresh (1);
			wheelStop = delegate { 
				MelvovexAudio.WEvent ("popup");
				var popup = PopupPool.Instance.ReusePopup<FishingPopup> ();
				popup.ForceOrder (canvas.sortingOrder + 100, canvas.sortingLayerName);
				popup.Money (r_coins2.content * GeneralStats.NPCsMultiplier (), FishingPopup.RewardLocation.Spin);
				UIController.instance.coinsController.ResumeCoinRefresh (1);
			};
			break;
		case 6:
			Fishing.baitsQty.prefs [0].SetValue (Fishing.baitsQty.prefs [0].content + r_bait2.content);
			wheelStop = delegate {
				MelvovexAudio.WEvent ("popup");
				var popup = PopupPool.Instance.ReusePopup<FishingPopup> ();
				popup.ForceOrder (canvas.sortingOrder + 100, canvas.sortingLayerName);
				popup.Bait (r_bait2.content, 0);
			};
			break;
		case 7:
			GeneralStats.AddWood (r_wood3.content * GeneralStats.NPCsMultiplier());
			UIController.instance.coinsController.BlockCoinRefresh (2);
			wheelStop = delegate { 
				MelvovexAudio.WEvent ("popup");
				var popup = PopupPool.Instance.ReusePopup<FishingPopup> ();
				popup.ForceOrder (canvas.sortingOrder + 100, canvas.sortingLayerName);
				popup.Wood (r_wood3.content * GeneralStats.NPCsMultiplier (), FishingPopup.RewardLocation.Spin);
				UIController.instance.coinsController.ResumeCoinRefresh (2);
			};
			break;
		case 8:
			GeneralStats.AddCoins (r_coins3.content * GeneralStats.NPCsMultiplier());
			UIController.instance.coinsController.BlockCoinRefresh (1);
			wheelStop = delegate { 
				MelvovexAudio.WEvent ("popup");
				var popup = PopupPool.Instance.ReusePopup<FishingPopup> ();
				popup.ForceOrder (canvas.sortingOrder + 100, canvas.sortingLayerName);
				popup.Money (r_coins3.content * GeneralStats.NPCsMultiplier (), FishingPopup.RewardLocation.Spin);
				UIController.instance.coinsController.ResumeCoinRefresh (1);
			};
			break;
		case 9:
			Fishing.baitsQty.prefs [2].SetValue (Fishing.baitsQty.prefs [2].content + r_bait3.content);
			wheelStop = delegate {
				MelvovexAudio.WEvent ("popup");
				var popup = PopupPool.Instance.ReusePopup<FishingPopup> ();
				popup.ForceOrder (canvas.sortingOrder + 100, canvas.sortingLayerName);
				popup.Bait (r_bait3.content, 2);
			};
			break;
		}
		Refresh ();
	}

	/// <summary>
	/// Sector labels in the same order as GiveWheelPrize. Wood and coins are multiplied by
	/// NPCsMultiplier, while shells and baits are not.
	/// </summary>
	void InitQty () {
		prizeQtys [0].text = "" + r_wood1.content * GeneralStats.NPCsMultiplier();
		prizeQtys [1].text = "" + r_shells.content;
		prizeQtys [2].text = "" + r_coins1.content * GeneralStats.NPCsMultiplier();
		prizeQtys [3].text = "" + r_bait1.content;

		prizeQtys [4].text = "" + r_wood2.content * GeneralStats.NPCsMultiplier();
		prizeQtys [5].text = "" + r_coins2.content * GeneralStats.NPCsMultiplier();
		prizeQtys [6].text = "" + r_bait2.content;

		prizeQtys [7].text = "" + r_wood3.content * GeneralStats.NPCsMultiplier();
		prizeQtys [8].text = "" + r_coins3.content * GeneralStats.NPCsMultiplier();
		prizeQtys [9].text = "" + r_bait3.content;
	}


	/// <summary>
	/// Sets the flag that lets SetNewMarketProducts offer or force the video product.
	/// </summary>
	public void Reset24HBehaviour (bool _doit) {
		if (reset24HBehaviour != _doit)
			reset24HBehaviour = _doit;
	}

	/// <summary>
	/// Void does nothing. Otherwise it rechecks the pack, scrolls to the top, rebuilds the layout
	/// and offsets the content by source. An active pack adds 300, so QuestNotif with a pack
	/// scrolls to 1128.
	/// </summary>
	internal void GoTo (MarketSource _source, bool _repeat = true) {
		if (_source != MarketSource.Void) {
			CheckPack (false);
			Vector3 scrollPos = Vector3.zero;

			scrollRect.verticalNormalizedPosition =  1.0f;
			LayoutRebuilder.ForceRebuildLayoutImmediate (scrollRoot);

			switch (_source) {
			case MarketSource.MarketNotif:
				break;
			case MarketSource.QuestNotif:
				scrollPos = new Vector3 (0.0f, 828.0f, 0.0f);

				if (packID.content >= 0)
					scrollPos.y += 300.0f;

				content.localPosition = scrollPos;
				break;
			case MarketSource.SpinNotif:
				scrollRect.verticalNormalizedPosition = 0.0f;
				break;
			case MarketSource.MoreResources:
				break;
			case MarketSource.CoinController:
				break;
			case MarketSource.MoreShells:
				break;
			case MarketSource.MoreBaits:
				scrollPos = new Vector3 (0.0f, 2844.0f, 0.0f);

				if (packID.content >= 0)
					scrollPos.y += 300.0f;

				content.localPosition = scrollPos;
				break;
			default:
				break;
			}


			// With _repeat, Update repeats this scroll once on the next frame.
			if (_repeat)
				nowSource = _source;
			else
				nowSource = MarketSource.Void;
		}
	}
}
