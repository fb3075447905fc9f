using System;
using System.Linq;
using Xunit;

namespace Tests
{
	// On the lake's boat: the crew editor, cat care, idle income, boat dirt, box cats.
	// Screen points (192 px a world unit, the camera on the origin): slots 0, 1, 2 at (540, 960), (309.6, 960), (770.4, 960);
	// the editor's first row of cells at y 288 (cell 1 at x 405.6), the trash at (540, 1632); dirt spots at y 768, x 252 + 192 i.
	public class CrewTests
	{
		const string boat = "worldlakelake_boat";
		/// <summary>
		/// Saved times are set relative to the run's own clock, not to the machine's.
		/// </summary>
		static long now { get { return GameRun.now; } }

		// A game whose saved prefs hold the _ints and _strings (", key": value ...), up to the main screen; the daily quests are this cycle's
		static GameRun Start(string _ints, string _strings = "")
		{
			// _ints comes after a comma, so it begins with a key; _strings is appended to
			// GameRun.cycle, so it begins with ", ".
			return GameRun.Main("\"firstQuestsReset\": 1, " + _ints, GameRun.cycle + _strings);
		}

		static int Coins(GameRun _run)
		{
			return (int)GameRun.Member(_run.Get("GeneralStats.coins"), "content");
		}

		// The state of the boat's slot _i (1 idle, 4 hungry, 5 bored, 6 dirty)
		static int SlotState(GameRun _run, int _i)
		{
			object slot = ((Array)GameRun.Member(_run.Get("GameControl.boat"), "slots")).GetValue(_i);
			return (int)GameRun.Member(GameRun.Member(slot, "meta"), "getState");
		}

		// The focused cat is rubbed (or fed) with the finger held on it for 1.5 s; then the finger is lifted
		static void Rub(GameRun _run)
		{
			_run.Do("UnityEngine.Input.SetMouseButton 0 true");
			// 45 moves, 40 px apart, side to side across the cat at y 800, keep the held finger
			// moving.
			for (int i = 0; i < 45; i++) _run.Do("UnityEngine.Input.set_mousePosition " + (i % 2 == 0 ? "520,800" : "560,800"));
			_run.Do("UnityEngine.Input.SetMouseButton 0 false", "wait 1");
		}

		// A new cat dragged from the editor's page onto slot 1, swapped with the lead cat, the lead cat dropped in the trash
		[Fact]
		public void CrewEditorSeatsSwapsAndRemovesCats()
		{
			using (GameRun run = Start("\"" + boat + "state\": 2, \"" + boat + "equipedState\": 2, \"cats9\": -1"))
			{
				run.Do("UIController.ShowEditCatsMenu", "wait 1");
				// From cell 1 of the editor's first row (405.6, 288) onto slot 1 (309.6, 960).
				run.Do("NestedCatScroller.OnBeginDrag 405.6,288,2,20", "NestedCatScroller.OnDrag 309.6,960", "NestedCatScroller.OnEndDrag 309.6,960", "wait 1");
				// Slot 1's cat is dragged onto slot 0, swapping it with the lead cat.
				run.Do("CatScroller.OnInitializePotentialDrag 309.6,960", "CatScroller.OnBeginDrag 309.6,960", "CatScroller.OnDrag 540,960", "CatScroller.OnEndDrag 540,960", "wait 1");
				// The former lead cat, now on slot 1, is dropped on the trash at (540, 1632).
				run.Do("CatScroller.OnInitializePotentialDrag 309.6,960", "CatScroller.OnBeginDrag 309.6,960", "CatScroller.OnDrag 540,1632", "CatScroller.OnEndDrag 540,1632", "wait 1");
				run.Do("CatEditorController.Close", "wait 2");
				Assert.Equal("Main", run.Get("UIController.uiState").ToString());
				run.Quit();
				Assert.Equal(9, run.SavedInt(boat + "slot_0catID"));
				Assert.Equal(-1, run.SavedInt(boat + "slot_1catID"));
				// Seating the new cat turns cats9 from -1 to 1.
				Assert.Equal(1, run.SavedInt("cats9"));
			}
		}

		// A cat already on the boat has no copy left to drag from the page; a cat dropped away from the seats is seated nowhere
		[Fact]
		public void EditorSeatsNeitherSeatedCatsNorDropsAwayFromSeats()
		{
			using (GameRun run = Start("\"" + boat + "state\": 2, \"" + boat + "equipedState\": 2, \"cats9\": -1"))
			{
				run.Do("UIController.ShowEditCatsMenu", "wait 1");
				// This cell's cat is already seated, so the drag onto slot 1 places nothing.
				run.Do("NestedCatScroller.OnBeginDrag 674.4,288,2,20", "NestedCatScroller.OnDrag 309.6,960", "NestedCatScroller.OnEndDrag 309.6,960", "wait 1");
				// y 1300 lies between the seats (960) and the trash (1632), so cat 9 is neither
				// seated nor removed.
				run.Do("NestedCatScroller.OnBeginDrag 405.6,288,2,20", "NestedCatScroller.OnDrag 540,1300", "NestedCatScroller.OnEndDrag 540,1300", "wait 1");
				run.Do("CatEditorController.Close", "wait 2");
				run.Quit();
				Assert.Equal(1, run.SavedInt(boat + "slot_0catID"));
				// A default of -1 lets the check pass whether the key was saved empty or never
				// saved.
				Assert.Equal(-1, run.SavedInt(boat + "slot_1catID", -1));
				Assert.Equal(-1, run.SavedInt(boat + "slot_2catID", -1));
			}
		}

		// A cat that fell bored (its sad time came) is tapped; feeding it does not help, petting it does, for a coin or two
		// and the CareCat quest; then it is renamed
		[Fact]
		public void SadCatIsCaredForAndRenamed()
		{
			// Slot 1's sad time fell 60 s before the start, so the cat starts bored (state 5).
			using (GameRun run = Start("\"" + boat + "state\": 1, \"" + boat + "equipedState\": 1, \"cats11\": 1, \"" + boat + "slot_1catID\": 11, \""
				+ boat + "slot_1state\": 1, \"" + boat + "slot_1_nextSickState\": 5, \"quest0\": 0, \"quest1\": 3", ", \"" + boat + "slot_1nextSickPref\": \"" + (now - 60) + "\""))
			{
				Assert.Equal(5, SlotState(run, 1));
				run.Do("BoatSlot[2].CatPressed", "wait 3");
				Assert.Equal("Focused", run.Get("UIController.uiState").ToString());
				run.Do("CatUIController.Type3MiniGame");
				Rub(run);
				// Feeding leaves the bored state as it was.
				Assert.Equal(5, SlotState(run, 1));
				int coins = Coins(run);
				run.Do("CatUIController.ScratchMiniGame");
				Rub(run);
				// Petting brings the cat back to idle (1).
				Assert.Equal(1, SlotState(run, 1));
				Assert.InRange(Coins(run) - coins, 1, 2);
				object nameField = GameRun.Member(run.Get("CatUIController.instance"), "nameField");
				run.Do("UnityEngine.UI.InputField.set_text Tom", "CatUIController.OnEditEnd Tom");
				Assert.Equal("Tom", GameRun.Member(nameField, "text"));
				run.Do("UnityEngine.UI.InputField.set_text \"\"", "CatUIController.OnEditEnd \"\""); // an empty name gives the cat its own name back
				Assert.Equal("Ginger", GameRun.Member(nameField, "text"));
				run.Quit();
				// The field shows the cat's own name, but an empty string is what gets saved.
				Assert.Equal("", (string)run.Prefs["strings"]["cats11_name"]);
				Assert.Equal(1, run.SavedInt("firstCatCared"));
				Assert.Equal(2, run.SavedInt("questAmount1"));
				// Caring moved the next sad time into the future.
				Assert.True(long.Parse((string)run.Prefs["strings"][boat + "slot_1nextSickPref"]) > now);
			}
		}

		// The lake's boat at level 1 with cat 11 seated on slot 1, happy
		static readonly string crew = "\"" + boat + "state\": 1, \"" + boat + "equipedState\": 1, \"cats11\": 1, \"" + boat + "slot_1catID\": 11, \"" + boat + "slot_1state\": 1";

		static int Shown(string _screen, string _text)
		{
			// Multiline lets ^ match at the start of any screen line; a missing label leaves the
			// group empty and int.Parse throws.
			return int.Parse(System.Text.RegularExpressions.Regex.Match(_screen, "^" + _text + ": (\\d+)", System.Text.RegularExpressions.RegexOptions.Multiline).Groups[1].Value);
		}

		static int Wood(GameRun _run)
		{
			return (int)GameRun.Member(_run.Get("GeneralStats.wood"), "content");
		}

		// The happy crew cat fished for the 10 hours away (2000 coins and wood a day); the next start shows the total,
		// a video multiplies it by 2 to 4
		[Fact]
		public void CrewEarnsWhileAwayAndVideoMultiplies()
		{
			// Away 36000 s = 10 h, with the sad time an hour after now so the cat stays happy
			// throughout.
			using (GameRun run = Start(crew, ", \"lastUpdateNPC\": \"" + (now - 36000) + "\", \"" + boat + "slot_1nextSickPref\": \"" + (now + 3600) + "\""))
			{
				string screen = run.Do("screen");
				int coins = Shown(screen, "coins"), wood = Shown(screen, "woods");
				// 2000 * 10 / 24 = 833.3, so the shown coins and wood add up to 833 or 834 by
				// rounding.
				Assert.InRange(coins + wood, 833, 834);
				int coinsBefore = Coins(run), woodBefore = Wood(run);
				run.Do("ResourcesPopup.PubliButton", "wait 1");
				// The shown amount was paid before the video; the video adds (factor - 1) times
				// it, so the factor is the gain / coins + 1.
				int factor = (Coins(run) - coinsBefore) / coins + 1;
				Assert.InRange(factor, 2, 4);
				Assert.Equal(coins * (factor - 1), Coins(run) - coinsBefore);
				Assert.Equal(wood * (factor - 1), Wood(run) - woodBefore);
			}
		}

		// A crew cat that fell sad an hour after the player left earns for that hour only
		[Fact]
		public void SadCrewEarnsOnlyWhileHappy()
		{
			// Left at now - 36000, sad from now - 32400: one happy hour out of ten.
			using (GameRun run = Start(crew + ", \"" + boat + "slot_1_nextSickState\": 5", ", \"lastUpdateNPC\": \"" + (now - 36000) + "\", \"" + boat + "slot_1nextSickPref\": \"" + (now - 32400) + "\""))
			{
				string screen = run.Do("screen");
				// 2000 / 24 = 83.3 for the one hour, rounded down to 83.
				Assert.Equal(83, Shown(screen, "coins") + Shown(screen, "woods"));
			}
		}

		static int Quest(GameRun _run, int _i)
		{
			return (int)GameRun.Member(((Array)_run.Get("DailySystem.questAmount")).GetValue(_i), "content");
		}

		// Dirt gathered for 2 hours on the boat's 4 spots; each spot tapped off gives a coin, the last one counts the CleanBoat quest
		[Fact]
		public void DirtTappedOffForCoinsAndQuest()
		{
			using (GameRun run = Start("\"quest0\": 0, \"quest2\": 2", ", \"lake_boat_lastDirt\": \"" + (now - 7200) + "\""))
			{
				int coins = Coins(run);
				for (int i = 0; i < 4; i++)
				{
					// Dirt spots at y 768, one world unit (192 px) apart from x 252.
					run.Do("UnityEngine.Input.set_mousePosition " + (252 + 192 * i) + ",768", "UnityEngine.Input.SetMouseButton 0 true", "UnityEngine.Input.SetMouseButton 0 false", "wait 0.5");
					// Only the fourth and last spot counts the quest.
					Assert.Equal(i < 3 ? 0 : 1, Quest(run, 2));
				}
				Assert.Equal(coins + 4, Coins(run));
				run.Quit();
				// A cleaned spot is saved as -1.
				Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(-1, run.SavedInt("lake_boat_dirtSlotIndex_level0_category0_sprite" + i)));
			}
		}

		// A box on an empty seat (its button on the HUD) sells a random new cat for a shell (one normal cat owned), shows it and seats it;
		// the next box (the box itself tapped) costs 3 shells, more than are left, so the market opens on shells
		[Fact]
		public void BoxCatBoughtForShellsThenMarketWhenShort()
		{
			// One shell pays for the first box but not the second, which costs 3.
			using (GameRun run = Start("\"" + boat + "state\": 3, \"" + boat + "equipedState\": 3, \"cats9\": 1, \"" + boat + "slot_1catID\": 9, \"hardCoins\": 1"))
			{
				run.Do("BoxCatsHUD.OpenPopup 2", "wait 1", "BoxPopup.BuyCat", "wait 3");
				Assert.Contains("bottomText: ", run.Do("screen"));
				run.Do("CatPopup.Close", "wait 1", "BoatSlot[4].CatPressed", "wait 1", "BoxPopup.BuyCat", "wait 1");
				Assert.Equal("MoreShells", run.Get("Market.currentSource").ToString());
				run.Quit();
				Assert.Equal(0, run.SavedInt("hardCoins"));
				int cat = run.SavedInt(boat + "slot_2catID");
				// The box cat is one of 10, 11 and 12, at random.
				Assert.Contains(cat, new[] { 10, 11, 12 });
				// The box cat is saved as -1, the same as cats9 in the editor tests before that
				// cat was seated.
				Assert.Equal(-1, run.SavedInt("cats" + cat));
				// Exactly one of the three candidates is owned afterwards.
				Assert.Equal(1, new[] { 10, 11, 12 }.Count(c => run.SavedInt("cats" + c) != 0));
			}
		}
	}
}
