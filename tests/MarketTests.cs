// Market, real-money purchases, daily spin, daily quests, "get more" videos and interstitials, from the main screen.
using System;
using System.Collections;
using Xunit;

namespace Tests
{
	public class MarketTests
	{
		// The value of a game pref: "GeneralStats.coins"
		static int Pref(GameRun _run, string _pref)
		{
			// Convert, not a cast: unboxing a value of another integer type straight to int would
			// throw.
			return Convert.ToInt32(GameRun.Member(_run.Get(_pref), "content"));
		}

		static int Shells(GameRun _run) { return Pref(_run, "GeneralStats.hardCoins"); }

		static int Baits(GameRun _run)
		{
			// The count of bait 0.
			return Convert.ToInt32(GameRun.Member(((Array)GameRun.Member(_run.Get("Fishing.baitsQty"), "prefs")).GetValue(0), "content"));
		}

		static object Skin(GameRun _run, int _id)
		{
			return ((IDictionary)_run.Get("GeneralStats.idSkins"))[_id];
		}

		static bool Owned(GameRun _run, int _id)
		{
			return Convert.ToInt32(GameRun.Member(GameRun.Member(Skin(_run, _id), "state"), "content")) != 0;
		}

		// The market opens with three daily products; exchanges ask first and need the currency; the free gift comes once a cycle
		[Fact]
		public void MarketExchangesCurrenciesAndGivesTheFreeGiftOnce()
		{
			using (GameRun run = GameRun.Main())
			{
				run.Do("UIController.MarketButton", "wait 2");
				Assert.Equal(3, ((IList)GameRun.Member(run.Get("Market.instance"), "instanciatedStoreProducts")).Count);

				// The start holds 20 coins and 20 wood, so the trade leaves 25 and 10.
				Assert.Contains("Trade 10 wood for 5 coins?", run.Do("Resources_StoreProduct[0].Buy", "screen"));
				run.Do("Market.Exchange", "wait 1");
				Assert.Equal(25, Pref(run, "GeneralStats.coins"));
				Assert.Equal(10, Pref(run, "GeneralStats.wood"));

				// shells for coins or wood costs 10 shells: with none, nothing is offered
				Assert.DoesNotContain("Trade", run.Do("Resources_StoreProduct[2].Buy", "screen"));

				run.Do("StoreProduct_Free.Buy", "wait 1");
				// 35 = 25 + 10, the coins and wood before the gift.
				int gift = Pref(run, "GeneralStats.coins") + Pref(run, "GeneralStats.wood") - 35;
				// A second take in the same cycle gives nothing, so the sum stays at 35 + gift.
				run.Do("StoreProduct_Free.Buy", "wait 1");
				Assert.True(gift > 0);
				Assert.Equal(35 + gift, Pref(run, "GeneralStats.coins") + Pref(run, "GeneralStats.wood"));

				run.Quit();
				// The counts are per reset: the gift and exchange 0 once each.
				Assert.Equal(1, (int)run.Prefs["ints"]["free_purchasesThisReset"]);
				Assert.Equal(1, (int)run.Prefs["ints"]["exchange0_purchasesThisReset"]);
			}
		}

		// Every 12 hours DailySystem resets the market (here while it is open): the free gift and the spin come back
		[Fact]
		public void NewCycleResetsTheOpenMarket()
		{
			using (GameRun run = GameRun.Main())
			{
				run.Do("UIController.MarketButton", "wait 2", "StoreProduct_Free.Buy", "Market.SpinWheel", "wait 6");
				int coinsAndWood = Pref(run, "GeneralStats.coins") + Pref(run, "GeneralStats.wood");
				object start = run.Get("DailySystem.startTime");
				// 43200 s back means the cycle began 12 hours ago, so the next frames start a new
				// one.
				start.GetType().GetMethod("SetValue").Invoke(start, new object[] { Convert.ToInt64(GameRun.Member(start, "content")) - 43200, false });
				// The gift is taken again to show it came back.
				string log = run.Do("wait 2", "StoreProduct_Free.Buy", "wait 1");
				Assert.DoesNotContain("Exception", log);
				Assert.False((bool)GameRun.Member(run.Get("DailySystem.spinDone"), "content"));
				Assert.True(Pref(run, "GeneralStats.coins") + Pref(run, "GeneralStats.wood") > coinsAndWood);
			}
		}

		// A rewarded video gives a shell (once a cycle); the daily skin sells for 15 shells, not without them, and once
		[Fact]
		public void VideoGivesAShellAndTheDailySkinSellsForShells()
		{
			using (GameRun run = GameRun.Main())
			{
				// today's products: the video and the skin
				Array daily = (Array)GameRun.Member(run.Get("Market.dailyProductsID"), "prefs");
				// Slots 0 and 1 get products 1 and 2 before the market opens, so it shows the
				// video and the skin.
				for (int i = 0; i < 2; i++) { object pref = daily.GetValue(i); pref.GetType().GetMethod("SetValue").Invoke(pref, new object[] { i + 1, false }); }
				int skin = Pref(run, "StoreProduct_Skin.dailySkinID");
				// With no shells, the skin isn't sold.
				run.Do("UIController.MarketButton", "wait 2", "StoreProduct_Skin.Buy", "wait 1");
				Assert.False(Owned(run, skin));

				// The second video of the cycle gives nothing, so 1 shell remains.
				run.Do("StoreProduct_Video.Buy", "wait 1", "StoreProduct_Video.Buy", "wait 1");
				Assert.Equal(1, Shells(run));

				// 1 + 19 = 20 shells; the skin costs 15, so 5 are left, and the second Buy takes
				// nothing.
				run.CallStatic("GeneralStats.AddHard", 19);
				run.Do("StoreProduct_Skin.Buy", "wait 1", "StoreProduct_Skin.Buy", "wait 1");
				Assert.Equal(5, Shells(run));
				Assert.True(Owned(run, skin));
			}
		}

		// The billing answers unpaid, so nothing is granted; a purchase the store completes grants it and removes the ads
		[Fact]
		public void PurchaseUnpaidGrantsNothingUntilTheStoreCompletesIt()
		{
			using (GameRun run = GameRun.Main())
			{
				run.CallStatic("Market.UnlockedZone");
				run.Do("UIController.MarketButton", "wait 2");
				// the pack beside the three daily products, once, also after a refresh (a spin, a quest's reward)
				run.Do("Market.Refresh");
				Assert.Equal(4, ((IList)GameRun.Member(run.Get("Market.instance"), "instanciatedStoreProducts")).Count);
				// The billing answers unpaid: each purchase is started, none is granted.
				string log = run.Do("StoreProduct_Daily.Buy", "StoreProduct_Pack.Buy", "Purchases.Buy sailorcats.daily1", "wait 1");
				Assert.Contains("sailorcats.shells0 started", log);
				Assert.Contains("sailorcats.pack1 started", log);
				Assert.Contains("sailorcats.daily1 started", log);
				int baits = Baits(run);
				Assert.Equal(0, Shells(run));
				Assert.False(Owned(run, 91));
				Assert.False((bool)run.Get("Belnoren.Publi.noads"));

				foreach (string sku in new[] { "sailorcats.shells0", "sailorcats.pack1", "sailorcats.daily1" })
					run.CallStatic("UnityEngine.Purchasing.UnityPurchasing.CompletePurchaseForTest", sku);
				run.Do("wait 1");
				Assert.Equal(10 + 30, Shells(run));
				Assert.Equal(baits + 3, Baits(run));
				Assert.True(Owned(run, 91));
				Assert.True((bool)run.Get("Belnoren.Publi.noads"));

				run.Quit();
				Assert.Equal(1, (int)run.Prefs["ints"]["noads"]);
				Assert.Equal(1, (int)run.Prefs["ints"]["pack1_purchased"]);
			}
		}

		// The wheel pays once a day, a second spin with a video, then no more
		[Fact]
		public void SpinPaysOnceADayAndOnceMoreWithAVideo()
		{
			using (GameRun run = GameRun.Main())
			{
				run.Do("UIController.SpinButton", "wait 2", "Market.SpinWheel", "wait 6");
				// 170 = 20 + 150: the first spin pays wood.
				Assert.Equal(170, Pref(run, "GeneralStats.wood"));
				// The second spin, with the video, pays 150 coins; the third pays nothing.
				run.Do("Market.SpinWheel", "wait 6", "Market.SpinWheel", "wait 6");
				Assert.Equal(170, Pref(run, "GeneralStats.coins"));
				Assert.Equal(170, Pref(run, "GeneralStats.wood"));

				run.Quit();
				Assert.Equal(2, (int)run.Prefs["ints"]["wheelSpinCount"]);
				Assert.Equal(1, (int)run.Prefs["ints"]["videoSpinDone"]);
			}
		}

		// A quest's reward is collected only when finished, and once
		[Fact]
		public void FinishedQuestRewardIsCollectedOnce()
		{
			using (GameRun run = GameRun.Main())
			{
				// Quest 0 is not finished, so the coins stay at 20.
				run.Do("UIController.QuestButton", "wait 2", "Market.QuestButton 0", "wait 1");
				Assert.Equal(20, Pref(run, "GeneralStats.coins"));

				// the first level's quest is fishing 5 times or opening a bottle
				run.Do("DailySystem.QuestEvent Fish 5", "DailySystem.QuestEvent OpenBottle 1", "Market.QuestButton 0", "wait 1", "Market.QuestButton 0", "wait 1");
				Assert.Equal(70, Pref(run, "GeneralStats.coins"));

				run.Quit();
				Assert.Equal(1, (int)run.Prefs["ints"]["questCollected0"]);
			}
		}

		// Each quest step shows its notice with the new count; the board shows the cycle's quests, their progress, a collected one as collected
		[Fact]
		public void QuestStepsShowTheirNoticeAndTheBoardTheirProgress()
		{
			using (GameRun run = GameRun.Main("\"tutorialSeen\": 1, \"timesFished\": 5, \"firstQuestsReset\": 1, \"quest0\": 1, \"quest1\": 0, \"quest2\": 0, "
				+ "\"questAmount0\": 1, \"questCollected0\": 1", GameRun.cycle))
			{
				Assert.Contains("quantityText: 1/3", run.Do("DailySystem.QuestEvent FishPefect 1", "wait 1", "screen"));
				run.Do("DailySystem.QuestEvent FishPefect many"); // a bad argument: reported, and the run goes on
				Assert.Contains("quantityText: 2/3", run.Do("wait 4", "DailySystem.QuestEvent FishPefect 1", "wait 1", "screen"));
				string board = run.Do("wait 4", "UIController.ShowMenu", "wait 1", "MenuController.ShowQuestMenu", "wait 1", "screen");
				Assert.Contains("titleText: Golden catch", board);
				Assert.Contains("progressBarText: 0/100", board);
				Assert.Contains("progressBarText: 2/3", board);
				// Quest 0 was collected in the save: its check box shows and its reward button is
				// hidden.
				object collected = ((Array)GameRun.Member(run.Get("QuestsBoard.instance"), "currentQuests")).GetValue(0);
				Assert.True((bool)GameRun.Member(GameRun.Member(collected, "checkBox"), "activeSelf"));
				Assert.False((bool)GameRun.Member(GameRun.Member(GameRun.Member(collected, "rewardButton"), "gameObject"), "activeSelf"));
			}
		}

		// The quest board's reward popup offers a video that multiplies the reward
		[Fact]
		public void GetMoreVideoMultipliesTheReward()
		{
			using (GameRun run = GameRun.Main())
			{
				run.Do("DailySystem.QuestEvent Fish 5", "DailySystem.QuestEvent OpenBottle 1", "wait 1", "UIController.ShowMenu", "wait 1",
					"MenuController.ShowQuestMenu", "wait 1", "QuestsBoard.GetRewardOnClick 0", "wait 1");
				object popup = run.Get("FishingPopup.instance");
				Assert.True((bool)GameRun.Member(GameRun.Member(popup, "getMoreButton"), "activeSelf"));
				// The video pays the reward times the factor with no base on top, so factor 3
				// gives 20 + 150 = 170 coins.
				int factor = (int)GameRun.Member(popup, "rewardFactor");
				Assert.InRange(factor, 2, 4);

				run.Do("FishingPopup.PubliButton", "wait 1");
				Assert.Equal(20 + 50 * factor, Pref(run, "GeneralStats.coins"));
			}
		}

		// An interstitial follows a bottle's reward, but not after a purchase (no ads)
		[Fact]
		public void InterstitialAfterBottleRewardUnlessNoAds()
		{
			// Tap the bottle, open slot 0 now, tap through the opening, then leave the skin popup.
			string[] bottle = { "BottleSystem.TapBottle", "wait 3", "BottleSlots.SlotButton 0", "wait 1", "BottleSlots.OpenNowNormalPopup", "wait 6",
				"UnityEngine.Input.SetMouseButton 0 true", "wait 0.1", "UnityEngine.Input.SetMouseButton 0 false", "wait 3", "SkinPopup.Back", "wait 3" };
			using (GameRun run = GameRun.Main())
			{
				Assert.Contains("interstitial shown", run.Do(bottle));
				Assert.Equal(1, Pref(run, "GeneralStats.openedBottles"));
			}
			using (GameRun run = GameRun.Main())
			{
				// A completed purchase turns the ads off; NiceButton then closes its popup.
				run.CallStatic("UnityEngine.Purchasing.UnityPurchasing.CompletePurchaseForTest", "sailorcats.shells0");
				run.Do("wait 1", "FishingPopup.NiceButton", "wait 1");
				Assert.DoesNotContain("interstitial shown", run.Do(bottle));
				// The bottle still opens; only the interstitial is gone.
				Assert.Equal(1, Pref(run, "GeneralStats.openedBottles"));
			}
		}
	}
}
