/*
 * Collects gameplay analytics behind one static facade. It keeps persistent counters and session
 * timing in Pref objects, and passes each game event on to StaticAnalytics_GameAnalytics and
 * StaticAnalytics_Firebase, though some events go only to the first. Initialize must run first:
 * through InitializeVars it creates the prefs, registers the lifetime totals with SaveCentral and
 * opens the first session. LeftApplication and ReturnedApplication bracket each pause. The first
 * banks the elapsed time into lengthSession; the second starts a new session after a pause of more
 * than five minutes, adding the old length to timePlayed and zeroing the per-session counters.
 */
using Belnoren;
using UnityEngine.Purchasing;

public static class StaticAnalytics
{
    /// <summary>
    /// Set once by Initialize. Until it is true, LeftApplication and ReturnedApplication return
    /// without doing anything.
    /// </summary>
    static bool initialized = false;

    /// <summary>
    /// Seconds played in the current session up to the last pause or new session.
    /// </summary>
    static PrefLong lengthSession;
    /// <summary>
    /// The NowSeconds timestamp at which the current active stretch began, or at which the app was
    /// last left.
    /// </summary>
    static PrefLong timerSession;
    /// <summary>
    /// Per-session counters, set back to 0 whenever ReturnedApplication opens a new session.
    /// </summary>
    public static PrefInt session_coins;
    public static PrefInt session_hard;
    public static PrefInt session_wood;
	public static PrefInt session_ads;

	/// <summary>
	/// Lifetime totals: created as Incremental and registered with SaveCentral, unlike the Local
	/// session prefs.
	/// </summary>
	public static PrefInt totalSessions;
	public static PrefInt totalAds;

	public static PrefInt totalCoins;
	public static PrefInt totalWood;
	public static PrefInt totalHard;
	public static PrefInt totalBottles;

    /// <summary>
    /// Local counters that MakeSwipe and TapNotif stop increasing once they reach 10.
    /// </summary>
    public static PrefInt totalSwipes;
    public static PrefInt totalNotifTap;

	/// <summary>
	/// Sum of the lengths of finished sessions, in seconds. The running session is added only when
	/// the next session opens.
	/// </summary>
	public static PrefLong timePlayed;

	/// <summary>
	/// Becomes true once SendToken has run, so the token is sent on a later launch only while the
	/// stored value is still false.
	/// </summary>
	public static PrefBool token;
	
	public static void InitializeVars()
	{
		// Every pref field is created in this block, so one null test on lengthSession makes the
		// block run once. Any counter method called before this would dereference a null field.
		if (lengthSession == null)
		{
			lengthSession = new PrefLong("analytics_lengthSession", Pref.MergeType.Local, 0);
			timerSession = new PrefLong("analytics_timerSession", Pref.MergeType.Local, 0);
			session_coins = new PrefInt("analytics_session_coins", Pref.MergeType.Local, 0);
			session_wood = new PrefInt("analytics_session_wood", Pref.MergeType.Local, 0);
			session_hard = new PrefInt("analytics_session_hard", Pref.MergeType.Local, 0);
			session_ads = new PrefInt("analytics_session_ads", Pref.MergeType.Local, 0);

            totalSwipes = new PrefInt("analytics_totalSwipes", Pref.MergeType.Local, 0);
            totalNotifTap = new PrefInt("analytics_totalNotifTap", Pref.MergeType.Local, 0);

			// Only the Incremental prefs are handed to SaveCentral.AddPref; the Local ones above
			// are not registered.
			totalSessions = new PrefInt("analytics_totalSessions", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(totalSessions);

			timePlayed = new PrefLong("analytics_timePlayed", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(timePlayed);

			totalCoins = new PrefInt("analytics_totalCoins", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(totalCoins);

			totalWood = new PrefInt("analytics_totalWood", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(totalWood);

			totalHard = new PrefInt("analytics_totalHard", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(totalHard);

			totalAds = new PrefInt("analytics_totalAds", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(totalAds);

			totalBottles = new PrefInt("analytics_totalBottles", Pref.MergeType.Incremental, 0);
			SaveCentral.AddPref(totalBottles);

			token = new PrefBool("analytics_token", Pref.MergeType.Incremental, false);
			SaveCentral.AddPref(token);

			// Runs after token has been created and registered, because SendToken writes to it.
			if (!token.content)
			{
				SendToken();
			}
		}
	}

	public static void Initialize()
	{
		if (!initialized)
		{
			// The prefs must exist before ReturnedApplication and the timer line below read them.
			InitializeVars();

			StaticAnalytics_Firebase.Initialize();

			// Set before ReturnedApplication, which otherwise returns without acting.
			initialized = true;

			// On first launch timerSession is 0, so now − 0 exceeds 300 and a session opens.
			// totalSessions is 0, so no NewSession is reported, and totalSessions becomes 1.
			ReturnedApplication();
			timerSession.SetValue(Tools.NowSeconds(), false);
		}
	}

	public static void LeftApplication()
	{
		if (initialized)
		{
			long now = Tools.NowSeconds();

			// Example: timerSession 1000, lengthSession 50, now 1120 gives lengthSession 170 and
			// timerSession 1120. The return check then measures the pause from the moment of
			// leaving.
			lengthSession.SetValue(lengthSession.content + (now - timerSession.content), false);
			timerSession.SetValue(now, false);
		}
	}

	/// <summary>
	/// Total seconds played: finished sessions plus the banked part of this session plus the
	/// running stretch. Example: timePlayed 3600, lengthSession 170, timerSession 1120, now 1180
	/// gives 60 + 170 + 3600 = 3830.
	/// </summary>
	private static long GetTime()
	{
		long now = Tools.NowSeconds();

		return now - timerSession.content + lengthSession.content + timePlayed.content;
	}

	public static void ReturnedApplication()
	{
		if (initialized)
		{
			long now = Tools.NowSeconds();

			// Example: left at 1120 and back at 1300 is 180 ≤ 300, so the session continues and
			// lengthSession keeps growing. Back at 1500 is 380 > 300, so a new session opens.
			if (now - timerSession.content > 5 * 60)
			{
				// Skipped on the very first session, when there is no earlier session to add or
				// report.
				if (totalSessions.content > 0)
				{
					// Must happen before lengthSession is zeroed below, or the finished session's
					// seconds would be lost.
					timePlayed.SetValue(timePlayed.content + lengthSession.content);

					StaticAnalytics_GameAnalytics.NewSession(lengthSession.content);
				}

				// Runs whether or not the earlier report happened, so the first qualifying return
				// moves the count from 0 to 1.
				totalSessions.SetValue(totalSessions.content + 1);

				lengthSession.SetValue(0);
				session_coins.SetValue(0);
				session_hard.SetValue(0);
				session_wood.SetValue(0);
				session_ads.SetValue(0);
			}

			// Restarts the active stretch at the return time in both cases, so the next
			// LeftApplication counts only time spent in the app.
			timerSession.SetValue(Tools.NowSeconds());
		}
	}

	/// <summary>
	/// Adds the same delta to the session and lifetime counters; only the session one is cleared
	/// when a new session opens.
	/// </summary>
	public static void AddCoins(int _delta)
	{
		session_coins.SetValue(session_coins.content + _delta);
		totalCoins.SetValue(totalCoins.content + _delta);	
	}

    /// <summary>
    /// Same pattern as AddCoins, for the hard currency counters.
    /// </summary>
    public static void AddHard(int _delta)
    {
        session_hard.SetValue(session_hard.content + _delta);
        totalHard.SetValue(totalHard.content + _delta);
    }

    /// <summary>
    /// Same pattern as AddCoins, for the wood counters.
    /// </summary>
    public static void AddWood(int _delta)
    {
        session_wood.SetValue(session_wood.content + _delta);
        totalWood.SetValue(totalWood.content + _delta);
    }

	/// <summary>
	/// Does not check token itself, so each direct call sends again and sets token to true once
	/// more.
	/// </summary>
	public static void SendToken()
	{
		StaticAnalytics_GameAnalytics.SendToken();
		StaticAnalytics_Firebase.SendToken();

		token.SetValue(true);
	}

    /// <summary>
    /// Passed unchanged, with a quantity, to both wrappers' AdSeen.
    /// </summary>
    public enum VideoLocation
    {
        Unknown,
        ResetZone,
        DailySpin,
        SpeedUpBottle,

        Resourcesx2,
        Resourcesx3,
        Resourcesx4,
        Coinsx2,
        Coinsx3,
        Coinsx4,
        Woodx2,
        Woodx3,
        Woodx4,

        Daily1,
        Daily2,
        Daily3
    }

	/// <summary>
	/// Counts one ad in both the session and the lifetime counters, whatever _qty is. _qty defaults
	/// to 0 and is only passed on.
	/// </summary>
	public static void SeenVideo(VideoLocation _location, int _qty = 0)
	{
		session_ads.SetValue(session_ads.content + 1);
		totalAds.SetValue(totalAds.content + 1);

		StaticAnalytics_GameAnalytics.AdSeen(_location, _qty);
		StaticAnalytics_Firebase.AdSeen(_location, _qty);
	}

	public static void GotStoreProduct(string _product)
	{
		StaticAnalytics_GameAnalytics.GotStoreProduct(_product);
		StaticAnalytics_Firebase.GotStoreProduct(_product);
	}

	public static void UnlockedZone(RelicMeta.Zone _zone)
	{
		StaticAnalytics_GameAnalytics.UnlockedZone(_zone);
		StaticAnalytics_Firebase.UnlockedZone(_zone);
	}

	public static void UnlockedSlot(int _slot)
	{
		StaticAnalytics_GameAnalytics.UnlockedSlot(_slot);
		StaticAnalytics_Firebase.UnlockedSlot(_slot);
	}

	public static void PaidZone(RelicMeta.Zone _zone, int _hard)
	{
		StaticAnalytics_GameAnalytics.PaidZone(_zone, _hard);
		StaticAnalytics_Firebase.PaidZone(_zone, _hard);
	}

	public static void SeenInterstitial(string _location)
	{
		StaticAnalytics_GameAnalytics.InterstitialSeen(_location);
		StaticAnalytics_Firebase.InterstitialSeen(_location);
	}

	/// <summary>
	/// Reported to StaticAnalytics_GameAnalytics only.
	/// </summary>
	public static void GetNewSkin(int _id)
	{
		StaticAnalytics_GameAnalytics.GetNewSkin(_id);
	}

	public enum ItemType
	{
		Skin,
		Cat,
		Relic
	}

	public static void Share(ItemType _type, int _id, bool _rewarded)
	{
		StaticAnalytics_GameAnalytics.Share(_type, _id, _rewarded);
		StaticAnalytics_Firebase.Share(_type, _id, _rewarded);
	}

	/// <summary>
	/// The upgrade itself goes to StaticAnalytics_GameAnalytics only. Both wrappers also get the
	/// first-upgrade event, sent when the zone is Lake and the level is 1.
	/// </summary>
	public static void BoatUpgrade(RelicMeta.Zone _zone, int _level, int _price = 0)
    {
		StaticAnalytics_GameAnalytics.BoatUpgrade(_zone, _level, _price);

		if (_zone == RelicMeta.Zone.Lake && _level == 1)
        {
            StaticAnalytics_GameAnalytics.FirstBoatUpgrade();
		    StaticAnalytics_Firebase.FirstBoatUpgrade();
        }
    }

    public static void FirstShellFished()
    {
        StaticAnalytics_GameAnalytics.FirstShellFished();
        StaticAnalytics_Firebase.FirstShellFished();
    }

    public static void StartedBaitsTuto()
    {
        StaticAnalytics_GameAnalytics.StartBaitsTuto();
        StaticAnalytics_Firebase.StartBaitsTuto();
    }

	public static void MarketNotification()
	{
        StaticAnalytics_GameAnalytics.MarketNotification();
        StaticAnalytics_Firebase.MarketNotification();
	}

    public static void FinishBaitsTuto()
    {
        StaticAnalytics_GameAnalytics.FinishBaitsTuto();
        StaticAnalytics_Firebase.FinishBaitsTuto();
    }

    public static void FirstRelicFished()
    {
        StaticAnalytics_GameAnalytics.FishedFirstRelic();
        StaticAnalytics_Firebase.FishedFirstRelic();
    }

    public static void BoughtBottle(int _level, int _secondsLeft, int _price)
    {
        StaticAnalytics_GameAnalytics.BoughtBottle(_level, _secondsLeft, _price);
        StaticAnalytics_Firebase.BoughtBottle(_level, _secondsLeft, _price);
    }

	/// <summary>
	/// ChangeWood and ChangeHard forward to StaticAnalytics_GameAnalytics only.
	/// </summary>
	public static void ChangeWood(int _wood, int _coins)
	{
		StaticAnalytics_GameAnalytics.ChangeWood(_wood, _coins);
	}
	
	public static void ChangeHard(int _hard, int _coins)
	{
		StaticAnalytics_GameAnalytics.ChangeHard(_hard, _coins);
	}

    public static void DepletedZone(RelicMeta.Zone _zone, int _fishAmount)
    {
        StaticAnalytics_GameAnalytics.DepletedZone(_zone, _fishAmount);
        StaticAnalytics_Firebase.DepletedZone(_zone, _fishAmount);
    }

    public static void FixRodVideo(RelicMeta.Zone _zone, int _fishAmount)
    {
        StaticAnalytics_GameAnalytics.FixRodVideo(_zone, _fishAmount);
        StaticAnalytics_Firebase.FixRodVideo(_zone, _fishAmount);
    }

    public static void FixRodHard(RelicMeta.Zone _zone, int _fishAmount, int _hard)
    {
        StaticAnalytics_GameAnalytics.FixRodHard(_zone, _fishAmount, _hard);
        StaticAnalytics_Firebase.FixRodHard(_zone, _fishAmount, _hard);
    }

	public static void DailySpin()
	{
		StaticAnalytics_GameAnalytics.DailySpin();
		StaticAnalytics_Firebase.DailySpin();
	}

    /// <summary>
    /// The calendar events go to StaticAnalytics_GameAnalytics only.
    /// </summary>
    public static void CalendarCollect(int _day)
    {
        StaticAnalytics_GameAnalytics.CalendarCollect(_day);
    }

    public static void CalendarCollectAll(int _day)
    {
        StaticAnalytics_GameAnalytics.CalendarCollectAll(_day);
    }

	/// <summary>
	/// Counts swipes up to 10 and reports milestones at the 1st, 3rd and 10th swipe. Each call
	/// moves the count from n to n + 1. Once it reaches 10, the outer test fails, so later swipes
	/// change nothing and each milestone fires once.
	/// </summary>
	public static void MakeSwipe()
	{
        if (totalSwipes.content < 10)
        {
            totalSwipes.Add(1);

            if (totalSwipes.content == 1)
            {
                StaticAnalytics_GameAnalytics.TotalSwipes1();
            }

            if (totalSwipes.content == 3)
            {
                StaticAnalytics_GameAnalytics.TotalSwipes3();
            }

            if (totalSwipes.content == 10)
            {
                StaticAnalytics_GameAnalytics.TotalSwipes10();
            }
        }
    }

    /// <summary>
    /// Same capped pattern as MakeSwipe, for taps on notifications, with milestones at 1, 3 and 10.
    /// </summary>
    public static void TapNotif()
	{
        if (totalNotifTap.content < 10)
        {
            totalNotifTap.Add(1);

            if (totalNotifTap.content == 1)
            {
                StaticAnalytics_GameAnalytics.TotalNotifTaps1();
            }

            if (totalNotifTap.content == 3)
            {
                StaticAnalytics_GameAnalytics.TotalNotifTaps3();
            }

            if (totalNotifTap.content == 10)
            {
                StaticAnalytics_GameAnalytics.TotalNotifTaps10();
            }
        }
	}

	public static void DailySpinVideo()
	{
		StaticAnalytics_GameAnalytics.DailySpinVideo();
		StaticAnalytics_Firebase.DailySpinVideo();	
	}

	/// <summary>
	/// The price is sent as the product's ISO currency code plus the digit-only integer from
	/// GetCurrencyAmount.
	/// </summary>
	public static void PurchasedSkin(int _skinId, PurchaseEventArgs e) {
		StaticAnalytics_GameAnalytics.PurchasedSkin(_skinId, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
	}

	public static void DailySkin(int _skinId)
	{
		StaticAnalytics_GameAnalytics.DailySkin(_skinId);
		StaticAnalytics_Firebase.DailySkin(_skinId);
	}

	public static void DailyBaits(StoreProduct.Currency _bait)
	{
		StaticAnalytics_GameAnalytics.DailyBaits(_bait);
	}

	public static void DailyVideo(int _qty)
	{
		StaticAnalytics_GameAnalytics.DailyVideo(_qty);
	}

	/// <summary>
	/// The SKU-based purchase events go to StaticAnalytics_GameAnalytics only.
	/// </summary>
	public static void PurchasedPack(string _sku)
	{
		StaticAnalytics_GameAnalytics.PurchasedPack(_sku);
	}

	public static void PurchasedDaily(string _sku)
	{
		StaticAnalytics_GameAnalytics.PurchasedDaily(_sku);		
	}
	
	/// <summary>
	/// The pack purchases below all follow this shape: pack contents, currency code and
	/// GetCurrencyAmount, sent to StaticAnalytics_GameAnalytics only.
	/// </summary>
	public static void PurchasedStarterPack(int _coins, int _wood, int _shells, PurchaseEventArgs e)
	{
		StaticAnalytics_GameAnalytics.PurchasedStarterPack(_coins, _wood, _shells, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
	}

	public static void PurchasedMegaPack(int _coins, int _wood, int _shells, PurchaseEventArgs e)
	{
		StaticAnalytics_GameAnalytics.PurchasedMegaPack(_coins, _wood, _shells, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
	}

	public static void PurchasedMultiBaitPack(int _baitBigger, int _baitSlower, int _baitDouble, PurchaseEventArgs e)
	{
		StaticAnalytics_GameAnalytics.PurchasedMultiBaitPack(_baitBigger, _baitSlower, _baitDouble, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
	}

	public static void PurchasedMultiResourcesPack(int _coins, int _wood, PurchaseEventArgs e)
	{
		StaticAnalytics_GameAnalytics.PurchasedMultiResourcesPack(_coins, _wood, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
	}

	public static void PurchasedGemBaitPack(int _shells, int _baitDouble, PurchaseEventArgs e)
	{
		StaticAnalytics_GameAnalytics.PurchasedGemBaitPack(_shells, _baitDouble, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
	}

	public static void PurchasedWoodPack(int _wood, PurchaseEventArgs e)
	{
		StaticAnalytics_GameAnalytics.PurchasedWoodPack(_wood, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
	}

	public static void PurchasedCoinPack(int _coin, PurchaseEventArgs e)
	{
		StaticAnalytics_GameAnalytics.PurchasedCoinPack(_coin, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
	}
	
    /// <summary>
    /// The trade events carry both sides of the exchange to both wrappers.
    /// </summary>
    public static void TradeCoinToWood(int _coin, int _wood)
    {
        StaticAnalytics_GameAnalytics.TradeCoinToWood(_coin, _wood);   
        StaticAnalytics_Firebase.TradeCoinToWood(_coin, _wood);            
    }
	
    public static void TradeWoodToCoin(int _wood, int _coin)
    {
        StaticAnalytics_GameAnalytics.TradeWoodToCoin(_wood, _coin);             
        StaticAnalytics_Firebase.TradeWoodToCoin(_wood, _coin);  
    }
	
    public static void TradeShellToCoin(int _shell, int _coin)
    {
        StaticAnalytics_GameAnalytics.TradeShellToCoin(_shell, _coin);             
        StaticAnalytics_Firebase.TradeShellToCoin(_shell, _coin);                  
    }
	
    public static void TradeShellToWood(int _shell, int _wood)
    {
        StaticAnalytics_GameAnalytics.TradeShellToWood(_shell, _wood);             
        StaticAnalytics_Firebase.TradeShellToWood(_shell, _wood);                  
    }
	
	/// <summary>
	/// The bait purchases go to both wrappers. GetCurrencyAmount runs once per wrapper but gives
	/// the same number for the same event.
	/// </summary>
	public static void PurchasedBaitsSlower(int _baits, PurchaseEventArgs e)
	{
		StaticAnalytics_GameAnalytics.PurchasedBaitsSlower(_baits, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
		StaticAnalytics_Firebase.PurchasedBaitsSlower(_baits, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
	}	

	public static void PurchasedBaitsBigger(int _baits, PurchaseEventArgs e)
	{
		StaticAnalytics_GameAnalytics.PurchasedBaitsBigger(_baits, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
		StaticAnalytics_Firebase.PurchasedBaitsBigger(_baits, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
	}	
	public static void PurchasedBaitsDouble(int _baits, PurchaseEventArgs e)
	{
		StaticAnalytics_GameAnalytics.PurchasedBaitsDouble(_baits, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
		StaticAnalytics_Firebase.PurchasedBaitsDouble(_baits, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
	}	

	/// <summary>
	/// Counts bottles over the lifetime with no cap and reports the new running total with each
	/// open.
	/// </summary>
	public static void OpenBottle(int _level)
	{
		totalBottles.Add(1);

		StaticAnalytics_GameAnalytics.OpenBottle(totalBottles.content, _level);
		StaticAnalytics_Firebase.OpenBottle(totalBottles.content, _level);		
        
		// Milestones fire when the total first equals 1, 4 and 8. Since the count only rises by
		// one here, each fires at most once.
		if (totalBottles.content == 1)
		{
			StaticAnalytics_GameAnalytics.OpenBottle1();
			StaticAnalytics_Firebase.OpenBottle1();	
		}

		if (totalBottles.content == 4)
		{
			StaticAnalytics_GameAnalytics.OpenBottle4();
			StaticAnalytics_Firebase.OpenBottle4();	
		}

		if (totalBottles.content == 8)
		{
			StaticAnalytics_GameAnalytics.OpenBottle8();
			StaticAnalytics_Firebase.OpenBottle8();	
		}
	}

	/// <summary>
	/// Turns the localized price string into an integer by keeping only the ASCII digits 0–9.
	/// Example: "$4.99" becomes "499", which gives 499, and "1,234.50" gives 123450.
	/// </summary>
	private static int GetCurrencyAmount(PurchaseEventArgs e) {
    	string amountString = e.purchasedProduct.metadata.localizedPriceString;
    	string value = string.Empty;
    	for (int i = 0; i < amountString.Length; ++i) {
        	if (amountString[i] == '0' ||
            	amountString[i] == '1' ||
            	amountString[i] == '2' ||
            	amountString[i] == '3' ||
            	amountString[i] == '4' ||
            	amountString[i] == '5' ||
            	amountString[i] == '6' ||
            	amountString[i] == '7' ||
            	amountString[i] == '8' ||
            	amountString[i] == '9') {
            	value += amountString[i];
        	}
    	}
    	int result = 0;
    	// With no digits, or more digits than an int can hold, TryParse fails and result stays 0,
    	// so 0 is returned.
    	int.TryParse(value, out result);
    	return result;
	}

	public static void PurchaseHard(int _hard, PurchaseEventArgs e)
	{
		StaticAnalytics_GameAnalytics.PurchaseHard(_hard, e.purchasedProduct.metadata.isoCurrencyCode, GetCurrencyAmount(e));
	}

	public static void PurchasedShells(string _sku)
	{
		StaticAnalytics_GameAnalytics.PurchasedShells(_sku);
	}

	/// <summary>
	/// Passes the raw purchase details, receipt and optional signature unchanged to both wrappers.
	/// </summary>
	public static void Purchase(string _content, string _receipt, string _currency, string _type, int _cents, string _location, string _signature = null)
	{
		StaticAnalytics_GameAnalytics.Purchase(_content, _receipt, _currency, _type, _cents, _location, _signature);
		StaticAnalytics_Firebase.Purchase(_content, _receipt, _currency, _type, _cents, _location, _signature);		
	}

	/// <summary>
	/// Explicit numeric values; not every value has a case in TransactionToString.
	/// </summary>
	public enum TransactionType
	{
		BuyBoat = 2,
		ExchangeHard = 4,
		ExchangeWood = 5,
		PurchaseHard = 6,
		BuyBottle = 7,
		PurchaseMarket = 8,
        TradeCoinWood = 9,
        TradeWoodCoin = 10,
        TradeShellCoin = 11
	}

    /// <summary>
    /// ExchangeHard and ExchangeWood share one string, as do PurchaseHard and PurchaseMarket.
    /// </summary>
    public static string TransactionToString(TransactionType _type)
    {
        switch (_type)
        {
            case TransactionType.BuyBoat:
                return "buy_boat";
            case TransactionType.ExchangeHard:
                return "exchange_coins";
            case TransactionType.ExchangeWood:
                return "exchange_coins";
            case TransactionType.PurchaseHard:
                return "pruchase";
            case TransactionType.TradeCoinWood:
                return "trade_coin_wood";
            case TransactionType.TradeWoodCoin:
                return "trade_wood_coin";
            case TransactionType.TradeShellCoin:
                return "trade_shell_coin";
            case TransactionType.PurchaseMarket:
                return "pruchase";
            // Reached by any value without a case, such as BuyBottle or a cast integer outside the
            // enum.
            default:
                return "unknown";
        }
    }

	public static void Transaction()
	{

	}
}
