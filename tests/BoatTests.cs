using System;
using Xunit;

namespace Tests
{
	// Boat upgrades: taps through the start's scenes on the lake's boat
	public class BoatTests
	{
		/// <summary>
		/// Prefix of the lake boat's saved keys; "state", "equipedState" and "slot_NcatID" are
		/// appended to it with no separator.
		/// </summary>
		const string boat = "worldlakelake_boat";

		// A game whose saved prefs ("ints") hold _ints, up to the main screen; the daily quests are this cycle's
		static GameRun Start(string _ints)
		{
			// _ints comes after a comma here, so it must begin with a key and not with ", "
			// (unlike BottleTests.Start).
			return GameRun.Main("\"firstQuestsReset\": 1, " + _ints, GameRun.cycle);
		}

		static int Slots(GameRun _run)
		{
			return ((Array)GameRun.Member(_run.Get("GameControl.boat"), "slots")).Length;
		}

		// The next level is paid in wood and coins, the smoke unveils the bigger boat, a free cat takes the new seat, the quest counts
		[Fact]
		public void UpgradeRaisesBoatAndSeatsFreeCat()
		{
			using (GameRun run = Start("\"coins\": 1000, \"wood\": 1000, \"cats2\": 1, \"quest0\": 0, \"quest1\": 1, \"quest2\": 0"))
			{
				run.Do("UIController.ShowUpgradeMenu", "wait 1");
				// 1000 coins held against the level's price of 150; the saves below expect 1000 -
				// 150 = 850 coins and 1000 - 100 = 900 wood.
				Assert.Contains("barTexts1: 1000/150", run.Do("screen"));
				run.Do("UpgradePanel[1].BoatButton", "wait 3");
				Assert.Equal("Main", run.Get("UIController.uiState").ToString());
				// Level 1 has two seats, one more than level 0.
				Assert.Equal(2, Slots(run));
				run.Quit();
				Assert.Equal(1, run.SavedInt(boat + "state"));
				Assert.Equal(1, run.SavedInt(boat + "equipedState"));
				Assert.Equal(850, run.SavedInt("coins"));
				Assert.Equal(900, run.SavedInt("wood"));
				// Cat 2, owned through "cats2": 1, is placed on the new seat slot_1.
				Assert.Equal(2, run.SavedInt(boat + "slot_1catID"));
				Assert.Equal(1, run.SavedInt("questAmount1"));
			}
		}

		// The last level grants the boat's final skin (74, lake captain) with its popup, then the rate popup
		[Fact]
		public void LastLevelGrantsFinalSkinAndRatePopup()
		{
			// At level 2, panel 3 is the boat's last level.
			using (GameRun run = Start("\"coins\": 5000, \"wood\": 5000, \"" + boat + "state\": 2, \"" + boat + "equipedState\": 2, \"newCatsAndSkins\": 5"))
			{
				run.Do("UIController.ShowUpgradeMenu", "wait 1", "UpgradePanel[3].BoatButton", "wait 3");
				Assert.Contains("popupTitle: Lake Captain", run.Do("screen"));
				run.Do("SkinPopup.ClosePopupButton", "wait 2");
				run.Quit();
				Assert.NotNull(run.Prefs["strings"]["lastRateShowed"]); // the rate popup was shown
				Assert.Equal(3, run.SavedInt(boat + "state"));
				Assert.Equal(-1, run.SavedInt("skins74"));
				// The last level costs 1500 coins.
				Assert.Equal(5000 - 1500, run.SavedInt("coins"));
			}
		}

		// An older level is equipped (its seats beyond go empty); a level short of resources opens the market and costs nothing
		[Fact]
		public void EquipOlderLevelAndShortResourcesOpenMarket()
		{
			using (GameRun run = Start("\"coins\": 300, \"wood\": 300, \"cats2\": 1, \"" + boat + "state\": 1, \"" + boat + "equipedState\": 1, \"" + boat + "slot_1catID\": 2"))
			{
				Assert.Equal(2, Slots(run));
				run.Do("UIController.ShowUpgradeMenu", "wait 1", "UpgradePanel[0].EquipButton", "wait 1");
				// Level 0 has a single seat, so cat 2 on slot_1 leaves the boat.
				Assert.Equal(1, Slots(run));
				run.Do("UpgradePanel[2].BoatButton", "wait 1");
				Assert.NotNull(run.Get("Market.instance"));
				run.Quit();
				// Equipping an older level lowers only equipedState; the bought state stays at 1.
				Assert.Equal(0, run.SavedInt(boat + "equipedState"));
				Assert.Equal(1, run.SavedInt(boat + "state"));
				Assert.True(run.SavedInt("coins") >= 300 && run.SavedInt("wood") >= 300); // the crew's income only
			}
		}
	}
}
