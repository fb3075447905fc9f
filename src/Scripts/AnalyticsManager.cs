/*
 * Two static classes turn game events into analytics calls. StaticAnalytics_GameAnalytics sends
 * GameAnalytics design events with colon-separated ids, and StaticAnalytics_Firebase sends
 * Firebase Analytics events with underscore-joined names or named parameters. Each public method
 * builds an event name from its arguments, sometimes adding a live count such as zones unlocked,
 * cat slots unlocked or total relics. It then passes the name to the class's own send helper.
 * Neither class has fields, so a call's result depends only on its arguments and on those counts
 * at the moment it runs.
 */
using UnityEngine;
using System;

using Firebase;
using Firebase.Database;
using Firebase.Unity.Editor;
using Firebase.Auth;

using GameAnalyticsSDK;
using Firebase.Analytics;




/// <summary>
/// Most methods here end in SendGameAnalytics, which calls GameAnalytics.NewDesignEvent. In a
/// design-event id, each colon starts a deeper level of the hierarchy, so "Trade:tradeCoinToWood"
/// is grouped under "Trade".
/// </summary>
public static class StaticAnalytics_GameAnalytics
{
	/// <summary>
	/// Sends the id "token" with no value attached.
	/// </summary>
	public static void SendToken()
	{
		SendGameAnalytics("token");
	}

	#region Session
	/// <summary>
	/// Reports a real-money Google Play purchase as a business event rather than a design event.
	/// _cents is an integer amount in minor units, for example 199 for 1.99. _signature defaults to
	/// null when the caller has none.
	/// </summary>
	public static void Purchase(string _content, string _receipt, string _currency, string _type, int _cents, string _location, string _signature = null)
	{
		Debug.Log("####################################################################################");
		// Logs the fields in a different order from the parameter list: currency, cents, type,
		// content, location, receipt, signature.
		Debug.Log (_currency + " " + _cents  + " " + _type + " " + _content + " " + _location + " " + _receipt + " " + _signature);

        // By position, _type is passed as the item type, _content as the item id and _location as
        // the cart type.
        GameAnalytics.NewBusinessEventGooglePlay(_currency, _cents, _type, _content, _location, _receipt, _signature);
	}

	/// <summary>
	/// This overload records only that the event happened, with no numeric value.
	/// </summary>
	public static void SendGameAnalytics(string _content)
	{
		GameAnalytics.NewDesignEvent(_content);
	}

	/// <summary>
	/// This overload attaches a number to the event. Callers that pass an int or long rely on
	/// implicit conversion to float.
	/// </summary>
	public static void SendGameAnalytics(string _content, float _content2)
	{
		GameAnalytics.NewDesignEvent(_content, _content2);
	}
	#endregion


	#region Store Interactions
	/// <summary>
	/// Sends two forms of the same fact. For product "starter" with 3 zones unlocked, it sends
	/// "storeProductZone:starter:3" and "storeProduct:starter" carrying the value 3.0.
	/// </summary>
	public static void GotStoreProduct(string _product)
	{
		// The explicit cast makes this call resolve to the overload that takes a value.
		SendGameAnalytics("storeProduct:" + _product, (float) GeneralStats.GetZonesUnlocked());
		SendGameAnalytics("storeProductZone:" + _product + ":" + GeneralStats.GetZonesUnlocked ());
	}
	#endregion

	#region Notifications

	/// <summary>
	/// The swipe milestones use three separate flat ids, unlike the notification taps below, where
	/// the count is a sub-level.
	/// </summary>
	public static void TotalSwipes1()
	{
		SendGameAnalytics("totalSwipes1");
	}

	public static void TotalSwipes3()
	{
		SendGameAnalytics("totalSwipes3");
	}

	public static void TotalSwipes10()
	{
		SendGameAnalytics("totalSwipes10");
	}

	/// <summary>
	/// The colon puts 1, 3 and 10 under one "notifTaps" parent, so they compare side by side.
	/// </summary>
	public static void TotalNotifTaps1()
	{
		SendGameAnalytics("notifTaps:1");
	}

	public static void TotalNotifTaps3()
	{
		SendGameAnalytics("notifTaps:3");
	}

	public static void TotalNotifTaps10()
	{
		SendGameAnalytics("notifTaps:10");
	}

	#endregion

	#region Game Progress
	public static void StartBaitsTuto()
	{
		SendGameAnalytics("startBaitsTuto");
	}

	/// <summary>
	/// The zone count goes into the id itself, for example "MarketNotification:2" when two zones
	/// are unlocked.
	/// </summary>
	public static void MarketNotification()
	{
		SendGameAnalytics("MarketNotification:" + GeneralStats.GetZonesUnlocked().ToString());
	}

	public static void FinishBaitsTuto()
	{
		SendGameAnalytics("finishBaitsTuto");
	}

	public static void FirstShellFished()
	{
		SendGameAnalytics("firstShellFished");
	}

	public static void FishedFirstRelic()
	{
		SendGameAnalytics("fishedFirstRelic");
	}

	public static void FirstBoatUpgrade()
	{
		SendGameAnalytics("firstBoatUpgrade");
	}
	#endregion

	#region Game Events

	/// <summary>
	/// The event value is the number of baits bought.
	/// </summary>
	public static void PurchasedBaitsSlower (int _baits, string _currency, int _currencyAmount)
	{
		SendGameAnalytics("purchasedBaitsSlower", _baits);
	}

	public static void PurchasedBaitsBigger (int _baits, string _currency, int _currencyAmount)
	{
		SendGameAnalytics("purchasedBaitsBigger", _baits);
	}

	public static void PurchasedBaitsDouble (int _baits, string _currency, int _currencyAmount)
	{
		SendGameAnalytics("purchasedBaitsDouble", _baits);
	}

	// Summary:
	//     Bought a time bottle
	//
	public static void BoughtBottle (int _level, int _secondsLeft, int _coins)
	{
		// The level becomes part of the id and the seconds left become the value. Level 2 with 90
		// seconds left gives "boughtBottle:2" with value 90.
		SendGameAnalytics("boughtBottle:" + _level, _secondsLeft);
	}

	// Summary:
	//     Paid to unlock sea level
	//
	public static void PaidZone (RelicMeta.Zone _zone, int _hard)
	{
		// Concatenating the enum writes its member name. The value is the relic total from
		// RelicSystem when the call runs.
		SendGameAnalytics("paidZone:" + _zone, (float) RelicSystem.TotalRelics());
	}

	// Summary:
	//     Opened a time bottle
	//
	public static void OpenBottle(int _totalBottles, int _level)
	{
		// The level goes into the id and the bottle total becomes the value.
		SendGameAnalytics("openBottle:" + _level, _totalBottles);
	}

	// Summary:
	//     Unlocked a sea zone
	//
	public static void UnlockedZone (RelicMeta.Zone _zone)
	{
		SendGameAnalytics("unlockedZone:" + _zone);
	}

	// Summary:
	//     Depeleted a sea zone
	//
	public static void DepletedZone(RelicMeta.Zone _zone, int _fishAmount)
	{
		// The value is the fish amount passed in.
		SendGameAnalytics("depletedZone:" + _zone, _fishAmount);
	}

	// Summary:
	//     Refilled a sea zone
	//
	public static void FixRodVideo(RelicMeta.Zone _zone, int _fishAmount)
	{
		// Uses the same layout as DepletedZone: the zone name is in the id and the fish amount is
		// the value.
		SendGameAnalytics("fixRodVideo:" + _zone, _fishAmount);
	}

	// Summary:
	//     Daily Prize
	//
	public static void DailySpin()
	{
		SendGameAnalytics("dailySpin");
	}

	/// <summary>
	/// Slot 4 with 2 zones unlocked sends "unlockedSlot:4" and "unlockedSlotZone:4:2".
	/// </summary>
	public static void UnlockedSlot (int _slot)
	{
		SendGameAnalytics("unlockedSlot:" + _slot.ToString());
		SendGameAnalytics("unlockedSlotZone:" + _slot.ToString() + ":" + GeneralStats.GetZonesUnlocked());
	}

	public static void DailySpinVideo()
	{
		SendGameAnalytics("dailySpinVideo");
	}

	// Summary:
	//     Refilled a sea zone with hard
	//
	public static void FixRodHard(RelicMeta.Zone _zone, int _fishAmount, int _hard)
	{
		// The value here is the hard amount, not the fish amount.
		SendGameAnalytics("fixRodHard:" + _zone, _hard);
	}

	public static void OpenBottle1()
	{
		SendGameAnalytics("openBottle1");
	}

	public static void OpenBottle4()
	{
		SendGameAnalytics("openBottle4");
	}

	public static void OpenBottle8()
	{
		SendGameAnalytics("openBottle8");
	}

	// Summary:
	//     Trade coins to hard
	//
	public static void ChangeHard(int _hard, int _coins)
	{
		// The value is the coin amount.
		SendGameAnalytics("ChangeHard", _coins);
	}

	// Summary:
	//     Trade coin to wood
	//
	public static void ChangeWood(int _wood, int _coins)
	{
		SendGameAnalytics("ChangeWood", _coins);
	}

	// Summary:
	//     Purchased something with real money
	//
	public static void PurchaseHard(int _hard, string _currency, int _value)
	{
		// The hard amount becomes an id level, so each distinct amount shows as its own entry. No
		// value is attached.
		SendGameAnalytics("PurchaseHard:" + _hard);
	}

	public static void GetNewSkin(int _skin)
	{
		// The skin id goes into the id, and the value is the cat-slot count when the call runs.
		SendGameAnalytics("GetNewSkin:" + _skin.ToString(), GeneralStats.CatSlotsUnlocked());
	}

	// Summary:
	//     Bought a skin
	//
	public static void PurchasedSkin(int _skinId, string _currency, int _currencyAmount)
	{
		SendGameAnalytics("purchasedSkin:" + _skinId);
	}

	// Summary:
	//     Bought Packs
	//
	public static void PurchasedStarterPack(int _coins, int _wood, int _shells, string _currency, int _currencyAmount)
	{
		// Each pack event carries the number of cat slots unlocked as its value, not the pack's
		// contents.
		SendGameAnalytics("purchasedStarterPack", GeneralStats.CatSlotsUnlocked());
	}

	public static void PurchasedMegaPack(int _coins, int _wood, int _shells, string _currency, int _currencyAmount)
	{
		SendGameAnalytics("purchasedMegaPack", GeneralStats.CatSlotsUnlocked());
	}
	public static void PurchasedMultiBaitPack(int _baitBigger, int _baitSlower, int _baitDouble, string _currency, int _currencyAmount)
	{
		SendGameAnalytics("purchasedMultiBaitPack", GeneralStats.CatSlotsUnlocked());
	}
	public static void PurchasedMultiResourcesPack(int _coins, int _wood, string _currency, int _currencyAmount)
	{
		SendGameAnalytics("purchasedMultiResourcesPack", GeneralStats.CatSlotsUnlocked());
	}
	public static void PurchasedGemBaitPack(int _shells, int _baitDouble, string _currency, int _currencyAmount)
	{
		SendGameAnalytics("purchasedGemBaitPack", GeneralStats.CatSlotsUnlocked());
	}
	public static void PurchasedWoodPack(int _wood, string _currency, int _currencyAmount)
	{
		SendGameAnalytics("purchasedWoodPack", GeneralStats.CatSlotsUnlocked());
	}
	public static void PurchasedCoinPack(int _coins, string _currency, int _currencyAmount)
	{
		SendGameAnalytics("purchasedCoinPack", GeneralStats.CatSlotsUnlocked());
	}

	public static void TradeCoinToWood(int _coins, int _wood)
	{
		// Each trade sends a plain event and a zone-split event with the same value. With 40 wood
		// and 3 zones unlocked, this sends "Trade:tradeCoinToWood" and
		// "Trade:tradeCoinToWoodZone:3", each with value 40.
		SendGameAnalytics("Trade:tradeCoinToWood", _wood);
		SendGameAnalytics("Trade:tradeCoinToWoodZone:" + GeneralStats.GetZonesUnlocked(), _wood);

	}

	public static void TradeWoodToCoin(int _wood, int _coins)
	{
		SendGameAnalytics("Trade:tradeWoodToCoin", _coins);
		SendGameAnalytics("Trade:tradeWoodToCoinZone:" + GeneralStats.GetZonesUnlocked(), _coins);
	}

	public static void TradeShellToCoin(int _shells, int _coins)
	{
		SendGameAnalytics("Trade:tradeShellToCoin", _coins);
		SendGameAnalytics("Trade:tradeShellToCoinZone:" + GeneralStats.GetZonesUnlocked(), _coins);
	}

	public static void TradeShellToWood(int _shells, int _wood)
	{
		SendGameAnalytics("Trade:tradeShellToWood", _wood);
		SendGameAnalytics("Trade:tradeShellToWoodZone:" + GeneralStats.GetZonesUnlocked(), _wood);
	}

	/// <summary>
	/// _length converts implicitly from long to float. Above 16,777,216 not every whole number can
	/// be stored exactly.
	/// </summary>
	public static void NewSession(long _length)
	{
		SendGameAnalytics("session", _length);
	}

	public static void DailySkin(int _skinID)
	{
		SendGameAnalytics("Daily:Skin:" + _skinID.ToString());
	}

	// Summary:
	//     Daily Resource
	//
	public static void DailyBaits(StoreProduct.Currency _bait)
	{
		// Stays empty for any currency other than the three bait types, which leaves the last id
		// segment blank, as in "Daily:Baits:".
		string _content = string.Empty;

		switch (_bait)
		{
		case StoreProduct.Currency.BaitBigger:
			_content = "Bigger";
			break;

		case StoreProduct.Currency.BaitDouble:
			_content = "Double";
			break;

		case StoreProduct.Currency.BaitSlower:
			_content = "Slower";
			break;
		}

		// With BaitDouble and 3 zones unlocked, the two ids are "Daily:Baits:Double" and
		// "DailyZones:Baits:Double:3".
		SendGameAnalytics("Daily:Baits:" + _content);
		SendGameAnalytics("DailyZones:Baits:" + _content + ":" + GeneralStats.GetZonesUnlocked().ToString());
	}

	/// <summary>
	/// A quantity of 5 with 2 zones unlocked gives "Daily:Video:5" and "DailyZones:Video:5:2".
	/// </summary>
	public static void DailyVideo(int _qty)
	{
		SendGameAnalytics("Daily:Video:" + _qty.ToString());
		SendGameAnalytics("DailyZones:Video:" + _qty.ToString() + ":" + GeneralStats.GetZonesUnlocked().ToString());
	}

	/// <summary>
	/// Passes the SKU through unchanged as an id level, once alone and once followed by the zone
	/// count.
	/// </summary>
	public static void PurchasedPack(string _sku)
	{
		SendGameAnalytics("Purchased:Pack:" + _sku);
		SendGameAnalytics("PurchasedZones:Pack:" + _sku + ":" + GeneralStats.GetZonesUnlocked().ToString());
	}

	public static void PurchasedShells(string _sku)
	{
		SendGameAnalytics("Purchased:Shells:" + _sku);
		SendGameAnalytics("PurchasedZones:Shells:" + _sku + ":" + GeneralStats.GetZonesUnlocked().ToString());
	}

	public static void PurchasedDaily(string _sku)
	{
		SendGameAnalytics("Purchased:Daily:" + _sku);
		SendGameAnalytics("PurchasedZones:Daily:" + _sku + ":" + GeneralStats.GetZonesUnlocked().ToString());
	}

	/// <summary>
	/// Maps a video location to a general category and, for the multiplier and daily-shell cases, a
	/// specific sub-id. Both events carry _qty, which defaults to 0. For example, Woodx3 with _qty
	/// 50 sends "AdReward:Wood" and "AdRewardSpecific:Wood:3", each with value 50.
	/// </summary>
	public static void AdSeen(StaticAnalytics.VideoLocation _location, int _qty = 0)
	{
		// Locations not listed in the switch keep their enum name here and get no specific event.
		string _content = _location.ToString ();
		string _content2 = null;

		switch(_location)
		{
		case StaticAnalytics.VideoLocation.Unknown:
			_content = "Unknown";
			break;
		case StaticAnalytics.VideoLocation.Coinsx2:
			_content = "Coins";
			_content2 = "Coins:2";
			break;
		case StaticAnalytics.VideoLocation.Coinsx3:
			_content = "Coins";
			_content2 = "Coins:3";
			break;
		case StaticAnalytics.VideoLocation.Coinsx4:
			_content = "Coins";
			_content2 = "Coins:4";
			break;
		case StaticAnalytics.VideoLocation.Woodx2:
			_content = "Wood";
			_content2 = "Wood:2";
			break;
		case StaticAnalytics.VideoLocation.Woodx3:
			_content = "Wood";
			_content2 = "Wood:3";
			break;
		case StaticAnalytics.VideoLocation.Woodx4:
			_content = "Wood";
			_content2 = "Wood:4";
			break;
		case StaticAnalytics.VideoLocation.Resourcesx2:
			_content = "NPCResources";
			_content2 = "NPCResources:2";
			break;
		case StaticAnalytics.VideoLocation.Resourcesx3:
			_content = "NPCResources";
			_content2 = "NPCResources:3";
			break;
		case StaticAnalytics.VideoLocation.Resourcesx4:
			_content = "NPCResources";
			_content2 = "NPCResources:4";
			break;
		case StaticAnalytics.VideoLocation.SpeedUpBottle:
			_content = "SpeedUp";
			break;
		case StaticAnalytics.VideoLocation.DailySpin:
			_content = "DailySpin";
			break;
		case StaticAnalytics.VideoLocation.Daily1:
			_content = "DailyShell";
			_content2 = "DailyShell:1";
			break;
		case StaticAnalytics.VideoLocation.Daily2:
			_content = "DailyShell";
			_content2 = "DailyShell:2";
			break;
		case StaticAnalytics.VideoLocation.Daily3:
			_content = "DailyShell";
			_content2 = "DailyShell:3";
			break;
		}
			
		SendGameAnalytics ("AdReward:" + _content, _qty);

		// Unknown, SpeedUpBottle, DailySpin and unlisted locations leave _content2 null, so only
		// the general event is sent for them.
		if (!string.IsNullOrEmpty(_content2))
		{
			SendGameAnalytics ("AdRewardSpecific:" + _content2, _qty);
		}
	}

	/// <summary>
	/// The caller's location string is used as written, as the second id level.
	/// </summary>
	public static void InterstitialSeen(string _location)
	{
		SendGameAnalytics ("InterstitialSeen:" + _location);
	}

	/// <summary>
	/// Item types not listed in the switch fall back to "Cat". The value is 1 when the share was
	/// rewarded and 0 otherwise.
	/// </summary>
	public static void Share(StaticAnalytics.ItemType _type, int _id, bool _rewarded)
	{
		string _stringType = "Cat";

		switch(_type)
		{
		case StaticAnalytics.ItemType.Cat:
			_stringType = "Cat";
			break;
		case StaticAnalytics.ItemType.Skin:
			_stringType = "Skin";
			break;
		case StaticAnalytics.ItemType.Relic:
			_stringType = "Relic";
			break;
		}
		
		SendGameAnalytics ("share:" + _stringType, _rewarded ? 1 : 0);
	}

	/// <summary>
	/// The zone name and level both become id levels, for example "boatUpgrade:&lt;zone&gt;:3". No
	/// value is attached.
	/// </summary>
	public static void BoatUpgrade(RelicMeta.Zone _zone, int _level, int _price = 0)
	{
		SendGameAnalytics("boatUpgrade:" + _zone + ":" + _level);
	}

	/// <summary>
	/// The day number becomes the final id level, as in "Calendar:Collect:7".
	/// </summary>
	public static void CalendarCollect(int _day)
	{
		SendGameAnalytics ("Calendar:Collect:" + _day.ToString());
	}

	public static void CalendarCollectAll(int _day)
	{
		SendGameAnalytics ("Calendar:CollectAll:" + _day.ToString());
	}
	#endregion
}



/// <summary>
/// Mirrors many of the GameAnalytics events under Firebase names, using underscores where the other
/// class uses colons. Most events carry no value; a few attach one named parameter.
/// </summary>
public static class StaticAnalytics_Firebase
{
	public static void SendToken()
	{
		SendFirebaseAnalytics("token");
	}

	/// <summary>
	/// Turns on Firebase Analytics collection for the app.
	/// </summary>
	public static void Initialize()
	{
		FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
	}

	public static void Purchase(string _content, string _receipt, string _currency, string _type, int _cents, string _location, string _signature = null)
	{
	}

	public static void SendFirebaseAnalytics(string _content)
	{
		FirebaseAnalytics.LogEvent(_content);
	}

	/// <summary>
	/// The float is widened to double, the numeric type this LogEvent overload takes.
	/// </summary>
	public static void SendFirebaseAnalytics(string _content, string _parameter, float _content2)
	{
		FirebaseAnalytics.LogEvent(_content, _parameter, (double) _content2);
	}

	/// <summary>
	/// Sends one named string parameter with the event.
	/// </summary>
	public static void SendFirebaseAnalytics(string _content, string _parameter, string _content2)
	{
		FirebaseAnalytics.LogEvent(_content, _parameter, _content2);
	}

	#region Store Interactions
	/// <summary>
	/// Sends a per-product event name and a fixed "storeProduct" event with parameters. For product
	/// "starter" with 3 zones unlocked, it logs "storeProduct_starter" and "storeProduct" with item
	/// name "starter" and level 3.
	/// </summary>
	public static void GotStoreProduct(string _product)
	{
		SendFirebaseAnalytics("storeProduct_" + _product);
		Parameter[] AddScoreParameters = {
			new Parameter(FirebaseAnalytics.ParameterItemName, _product),
			new Parameter(FirebaseAnalytics.ParameterLevel, (long) GeneralStats.GetZonesUnlocked())
		};
		FirebaseAnalytics.LogEvent("storeProduct", AddScoreParameters);
	}
	#endregion

	#region Game Progress
	public static void StartBaitsTuto()
	{
		SendFirebaseAnalytics("startBaitsTuto");
	}

	public static void MarketNotification()
	{
		// Two unlocked zones give the event name "MarketNotification_2".
		SendFirebaseAnalytics("MarketNotification_" + GeneralStats.GetZonesUnlocked().ToString());
	}

	public static void FinishBaitsTuto()
	{
		SendFirebaseAnalytics("finishBaitsTuto");
	}

	public static void FirstShellFished()
	{
		SendFirebaseAnalytics("firstShellFished");
	}

	public static void FishedFirstRelic()
	{
		SendFirebaseAnalytics("fishedFirstRelic");
	}

	public static void FirstBoatUpgrade()
	{
		SendFirebaseAnalytics("firstBoatUpgrade");
	}

	#endregion

	#region Game Events

	public static void PurchasedBaitsSlower (int _baits, string _currency, int _currencyAmount)
	{
		SendFirebaseAnalytics("purchasedBaitsSlower");
	}

	public static void PurchasedBaitsBigger (int _baits, string _currency, int _currencyAmount)
	{
		SendFirebaseAnalytics("purchasedBaitsBigger");
	}

	public static void PurchasedBaitsDouble (int _baits, string _currency, int _currencyAmount)
	{
		SendFirebaseAnalytics("purchasedBaitsDouble");
	}

	// Summary:
	//     Bought a time bottle
	//
	public static void BoughtBottle (int _level, int _secondsLeft, int _coins)
	{
		// Only the level reaches Firebase, as "boughtBottle_<level>"; seconds left and coins are
		// not sent.
		SendFirebaseAnalytics("boughtBottle_" + _level);
	}

	// Summary:
	//     Paid to unlock sea level
	//
	public static void PaidZone (RelicMeta.Zone _zone, int _hard)
	{
		// The zone enum's member name is appended to the event name.
		SendFirebaseAnalytics("paidZone_" + _zone);
	}

	// Summary:
	//     Opened a time bottle
	//
	public static void OpenBottle(int _totalBottles, int _level)
	{
		SendFirebaseAnalytics("openBottle_" + _level);
	}

	// Summary:
	//     Unlocked a sea zone
	//
	public static void UnlockedZone (RelicMeta.Zone _zone)
	{
		SendFirebaseAnalytics("unlockedZone_" + _zone);
	}

	// Summary:
	//     Depeleted a sea zone
	//
	public static void DepletedZone(RelicMeta.Zone _zone, int _fishAmount)
	{
		SendFirebaseAnalytics("depletedZone_" + _zone);
	}

	// Summary:
	//     Refilled a sea zone
	//
	public static void FixRodVideo(RelicMeta.Zone _zone, int _fishAmount)
	{
		SendFirebaseAnalytics("fixRodVideo_" + _zone);
	}

	// Summary:
	//     Daily Prize
	//
	public static void DailySpin()
	{
		SendFirebaseAnalytics("dailySpin");
	}

	public static void DailySpinVideo()
	{
		SendFirebaseAnalytics("dailySpinVideo");
	}

	// Summary:
	//     Refilled a sea zone with hard
	//
	public static void FixRodHard(RelicMeta.Zone _zone, int _fishAmount, int _hard)
	{
		SendFirebaseAnalytics("fixRodHard_" + _zone);
	}

	public static void OpenBottle1()
	{
		SendFirebaseAnalytics("openBottle1");
	}

	public static void OpenBottle4()
	{
		SendFirebaseAnalytics("openBottle4");
	}

	public static void OpenBottle8()
	{
		SendFirebaseAnalytics("openBottle8");
	}

	// Summary:
	//     Trade coin to wood
	//
	public static void TradeCoinToWood(int _coins, int _wood)
	{
		// The trade events use fixed names with no amounts attached.
		SendFirebaseAnalytics("Trade_Coin_Wood");
	}

	public static void TradeWoodToCoin(int _wood, int _coins)
	{
		SendFirebaseAnalytics("Trade_Wood_Coin");
	}

	public static void TradeShellToCoin(int _shells, int _coins)
	{
		SendFirebaseAnalytics("Trade_Shell_Coin");
	}


	public static void TradeShellToWood(int _shells, int _wood)
	{
		SendFirebaseAnalytics("Trade_Shell_Wood");
	}

	public static void DailySkin(int _skinID)
	{
		// The skin id is sent as a string in the character parameter, not as part of the event
		// name.
		SendFirebaseAnalytics("Daily_Skin", FirebaseAnalytics.ParameterCharacter, _skinID.ToString());
	}

	/// <summary>
	/// Collapses every ad reward into one "AdReward" event and puts the category and multiplier
	/// into the location parameter. For example, Woodx3 sends "Wood_3". _qty is not sent. Locations
	/// not listed in the switch send their enum name.
	/// </summary>
	public static void AdSeen(StaticAnalytics.VideoLocation _location, int _qty = 0)
	{
		string _content = _location.ToString ();

		switch(_location)
		{

		case StaticAnalytics.VideoLocation.Unknown:
			_content = "Unknown";
			break;
		case StaticAnalytics.VideoLocation.Coinsx2:
			_content = "Coins_2";
			break;
		case StaticAnalytics.VideoLocation.Coinsx3:
			_content = "Coins_3";
			break;
		case StaticAnalytics.VideoLocation.Coinsx4:
			_content = "Coins_4";
			break;
		case StaticAnalytics.VideoLocation.Woodx2:
			_content = "Wood_2";
			break;
		case StaticAnalytics.VideoLocation.Woodx3:
			_content = "Wood_3";
			break;
		case StaticAnalytics.VideoLocation.Woodx4:
			_content = "Wood_4";
			break;
		case StaticAnalytics.VideoLocation.Resourcesx2:
			_content = "NPCResources_2";
			break;
		case StaticAnalytics.VideoLocation.Resourcesx3:
			_content = "NPCResources_3";
			break;
		case StaticAnalytics.VideoLocation.Resourcesx4:
			_content = "NPCResources_4";
			break;
		case StaticAnalytics.VideoLocation.SpeedUpBottle:
			_content = "SpeedUp";
			break;
		case StaticAnalytics.VideoLocation.DailySpin:
			_content = "DailySpin";
			break;
		case StaticAnalytics.VideoLocation.Daily1:
			_content = "DailyShell_1";
			break;
		case StaticAnalytics.VideoLocation.Daily2:
			_content = "DailyShell_2";
			break;
		case StaticAnalytics.VideoLocation.Daily3:
			_content = "DailyShell_3";
			break;
		}


		SendFirebaseAnalytics ("AdReward", FirebaseAnalytics.ParameterLocation, _content);
	}

	public static void InterstitialSeen(string _location)
	{
		// The caller's location string becomes the location parameter without change.
		SendFirebaseAnalytics ("InterstitialSeen", FirebaseAnalytics.ParameterLocation, _location);
	}

	public static void UnlockedSlot(int _slot)
	{
		// Slot 4 becomes the event name "unlockedSlot_4".
		SendFirebaseAnalytics("unlockedSlot_" + _slot.ToString());
	}

	public static void Share(StaticAnalytics.ItemType _type, int _id, bool _rewarded)
	{
		string _stringType = "Cat";

		switch(_type)
		{
		case StaticAnalytics.ItemType.Cat:
			_stringType = "Cat";
			break;
		case StaticAnalytics.ItemType.Skin:
			_stringType = "Skin";
			break;
		case StaticAnalytics.ItemType.Relic:
			_stringType = "Relic";
			break;
		}
		
		// Only the item type reaches Firebase; the id and the rewarded flag are not sent.
		SendFirebaseAnalytics ("share_" + _stringType);
	}
	#endregion
}
