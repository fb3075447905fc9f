using System;
using Xunit;

namespace Tests
{
	// Bottles: taps through the start's scenes
	public class BottleTests
	{
		// no waits between bottles (remote config)
		const string quick = "\"timeBetweenBottlesFreeSlot\": -1, \"timeBetweenBottles0\": -1, \"timeBetweenBottles1\": -1";

		// A game that has fished once, on a save holding _ints (+ _strings) and the remote config _config, up to the main screen
		static GameRun Start(string _ints = "", string _config = quick, string _strings = "")
		{
			// _ints is appended right after "timesFished" with no comma, so callers pass it
			// starting with ", ".
			return GameRun.Main("\"timesFished\": 1" + _ints, _strings, _config);
		}

		static object Content(GameRun _run, string _path)
		{
			return GameRun.Member(_run.Get(_path), "content");
		}

		static string Pref(GameRun _run, string _key)
		{
			// Quits the run before reading the saved prefs, so call this only after the test's
			// last step.
			_run.Quit();
			// The key is looked for among the ints first, then among the strings.
			return (_run.Prefs["ints"][_key] ?? _run.Prefs["strings"][_key]).ToString();
		}

		// _open opens the bottle, the chest rises; a tap takes its prizes
		static string TapChest(GameRun _run, string _open)
		{
			// The 6 s wait lets the chest rise before the press and release that tap it.
			return _run.Do(_open, "wait 6", "Input.SetMouseButton 0 true", "Input.SetMouseButton 0 false", "wait 1", "screen");
		}

		// A floating bottle goes to the free slot with its tier; the tutorial's first timer (5 s) runs; the chest pays a skin
		[Fact]
		public void FloatingBottleFillsASlotAndOpensWhenItsTimerEnds()
		{
			using (GameRun run = Start())
			{
				Assert.True((bool)run.Get("BottleSystem.active"));
				Assert.Matches("timeText0: [45]s", run.Do("BottleSystem.TapBottle", "wait 1", "screen")); // the clock may tick meanwhile
				object start = ((Array)run.Get("BottleSlots.timeStart")).GetValue(0); // 10 s pass
				// Moves the saved start 10 s earlier, well past the tutorial's 5 s timer, so the
				// slot reads Open! after one more second.
				start.GetType().GetMethod("SetValue").Invoke(start, new object[] { (long)GameRun.Member(start, "content") - 10, false });
				Assert.Contains("openLabel0: Open!", run.Do("wait 1", "screen"));
				string screen = TapChest(run, "BottleSlots.SlotButton 0");
				Assert.Contains("New skin!", screen);
				Assert.DoesNotContain("openLabel0", screen);
				Assert.Equal("1", Pref(run, "openedBottles"));
				Assert.Equal("1", Pref(run, "bottlesFishedTotal"));
			}
		}

		// The slot's button opens its popup; speeding up costs coins by the time left and tier, or opens the market when short
		[Fact]
		public void SlotPopupSpeedsUpForCoinsOrOpensTheMarket()
		{
			// 4 coins is one short of the speed-up price of 5, so the first try opens the market;
			// AddCoins 1 below makes it exact.
			using (GameRun run = Start(", \"coins\": 4, \"bottlesFishedTotal\": 3"))
			{
				run.Do("BottleSystem.TapBottle", "wait 1");
				string popup = run.Do("BottleSlots.SlotButton 0", "wait 1", "screen");
				Assert.Contains("popupTitle: Bottle", popup);
				Assert.Contains("popupBuyText: 5", popup); // the tutorial's fourth bottle: tier 1, 120 s
				run.Do("BottleSlots.OpenNowNormalPopup", "wait 1");
				Assert.Equal("Market", run.Get("UIController.uiState").ToString());
				Assert.Equal(0, Content(run, "GeneralStats.openedBottles"));

				run.Do("Market.Back", "wait 1");
				run.CallStatic("GeneralStats.AddCoins", 1);
				run.Do("BottleSlots.OpenNowNormalPopup", "wait 1");
				Assert.Equal("Animation", run.Get("UIController.uiState").ToString());
				Assert.Equal(2, run.Get("BottleSlots.prizesLeft"));
				// The 5 coins paid for the speed-up leave 0.
				Assert.Equal("0", Pref(run, "coins"));
				Assert.Equal("1", Pref(run, "openedBottles"));
			}
		}

		// After the tutorial, the first tier-0 bottle speeds up with a rewarded video; the next one costs coins again
		[Fact]
		public void FirstTierZeroBottleSpeedsUpWithAVideoOnce()
		{
			using (GameRun run = Start(", \"bottlesFishedTotal\": 10, \"bottlesFished_0\": 10", quick + ", \"r_tierProbs0\": 1"))
			{
				string popup = run.Do("BottleSystem.TapBottle", "wait 1", "screen");
				Assert.Contains("popupTitle: Bottle", popup);
				// No buy text: this speed-up is offered for a video and not for coins.
				Assert.DoesNotContain("popupBuyText", popup);
				Assert.Contains("New skin!", TapChest(run, "BottleSlots.OpenNowNormalPopup"));
				Assert.Contains("rewarded video shown", run.Log);
				// 20 is the coin count a new game shows at boot, so the video speed-up took no
				// coins.
				Assert.Equal(20, Content(run, "GeneralStats.coins"));

				run.Do("SkinPopup.ClosePopupButton", "wait 2");
				Assert.Contains("popupBuyText", run.Do("BottleSystem.TapBottle", "wait 1", "screen"));
				Assert.Equal("1", Pref(run, "firstTierOneBottleDone"));
				Assert.Equal("1", Pref(run, "openedBottles"));
				Assert.Equal("0", Pref(run, "bottleSlots0speedUpVideo"));
			}
		}

		// A tier-2 bottle saved ready in its slot: its chest pays three prizes, the third a skin
		[Fact]
		public void TierTwoChestPaysThreePrizesTheLastASkin()
		{
			// Marks the tutorial's skins as already given, so the chest follows the config's
			// chances.
			string noTutorialSkins = ", \"bottlesFishedTotal\": 10, \"firstBottleWithSkinDone\": 1, \"firstFishedSkins_0\": 1, \"firstFishedSkins_1\": 2, \"firstFishedSkins_2\": 3, \"firstFishedSkins_3\": 4";
			// A start time of 1000 lies far in the past, so the saved bottle is ready at once; the
			// config makes the first two prizes coins.
			using (GameRun run = Start(noTutorialSkins + ", \"coins\": 0, \"bottleSlots0unlocked\": 1, \"bottleSlots0tier\": 2",
				"\"bottleCoinProb2\": 1, \"bottleWoodProb2\": 0, \"bottleSkinProb2\": 0", "\"bottleSlots0temp\": \"1\", \"bottleSlots0timeStart\": \"1000\""))
			{
				Assert.Contains("openLabel0: Open!", run.Do("screen"));
				Assert.Contains("numberText: ", TapChest(run, "BottleSlots.SlotButton 0"));
				Assert.Contains("numberText: ", run.Do("FishingPopup.Back", "wait 1", "screen"));
				Assert.Contains("New skin!", run.Do("FishingPopup.Back", "wait 1", "screen"));
				Assert.Equal(0, run.Get("BottleSlots.prizesLeft"));
				int coins = int.Parse(Pref(run, "coins"));
				Assert.InRange(coins, 2 * 36, 2 * 44); // 40 coins each, ±10 %
				// The one skin from the third prize.
				Assert.Equal("1", Pref(run, "newCatsAndSkins"));
			}
		}

		// With every slot full a bottle brings the no-space popup: thrown, it keeps nothing; or a locked slot unlocks for 5 shells
		// and takes it (the next costs 10); short of shells, the market opens
		[Fact]
		public void NoSpacePopupThrowsTheBottleOrUnlocksASlot()
		{
			using (GameRun run = Start())
			{
				// The first bottle fills the only unlocked slot; the second finds none free.
				string full = run.Do("BottleSystem.TapBottle", "wait 2", "BottleSystem.TapBottle", "wait 1", "screen");
				Assert.Contains("Your bottle slots are full!", full);
				Assert.Contains("unlockNowButtonsText1: 5", full);
				Assert.DoesNotContain("popupTitle", run.Do("BottleSlots.ThrowButton", "wait 1", "screen"));
				Assert.Equal("Main", run.Get("UIController.uiState").ToString());

				// No shells yet, so unlocking slot 1 opens the market; AddHard 5 then gives
				// exactly its price.
				run.Do("BottleSystem.TapBottle", "wait 1", "BottleSlots.BuyNowButton 1", "wait 1");
				Assert.Equal("Market", run.Get("UIController.uiState").ToString());
				run.Do("Market.Back", "wait 1");
				run.CallStatic("GeneralStats.AddHard", 5);
				Assert.Contains("timeText1: ", run.Do("BottleSlots.BuyNowButton 1", "wait 1", "screen"));
				// The next locked slot costs 10, twice the first.
				Assert.Contains("popupUnlockPrice: 10", run.Do("BottleSlots.SlotButton 2", "wait 1", "screen"));
				Assert.Equal("1", Pref(run, "bottleSlots1unlocked"));
				// The 5 shells went on the unlock.
				Assert.Equal("0", Pref(run, "hardCoins"));
				Assert.Equal("2", Pref(run, "bottlesFishedTotal"));
			}
		}
	}
}
