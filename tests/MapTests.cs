// The map and travel, zone unlocks (by relics, for shells) and relics (crew relics, album, a zone's full set).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
	public class MapTests
	{
		// A save from an earlier session (consent given) with the ints given; the relic cycle began 6 hours ago, its relic comes at hour _relicAt
		static GameRun Saved(int _relicAt, params (string key, int value)[] _ints)
		{
			string dir = Path.Combine(Path.GetTempPath(), "catgame-map-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// The consent is on record, so none is asked; randomSecond is the relic hour in
			// seconds, so _relicAt 5 gives 18000.
			JObject ints = new JObject { ["legal_consent"] = 1, ["legal_asked"] = 1, ["randomSecond"] = _relicAt * 3600 };
			foreach (var (key, value) in _ints) ints[key] = value;
			// UTC seconds six hours back: a relic at hour 5 has come, one at hour 7 not yet.
			long start = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 6 * 3600;
			JObject prefs = new JObject { ["ints"] = ints, ["floats"] = new JObject(), ["strings"] = new JObject { ["initialPoint"] = start.ToString() } };
			File.WriteAllText(Path.Combine(dir, "playerprefs.json"), prefs.ToString());
			GameRun run = new GameRun(dir);
			run.Do("wait 16");
			return run;
		}

		// cat 9 crewing the upgraded boat's slot 1 in _zone, with the relics and other ints given
		static GameRun Crew(int _relicAt, string _zone, IEnumerable<int> _relics, params (string, int)[] _ints)
		{
			// The boat's key names the zone twice: "lake" gives "worldlakelake_boat".
			string boat = "world" + _zone + _zone + "_boat";
			return Saved(_relicAt, _relics.Select(i => ("relics" + i, 1)).Concat(_ints).Concat(new[] { ("cats9", 1),
				(boat + "state", 1), (boat + "equipedState", 1), (boat + "slot_1catID", 9), (boat + "slot_1state", 1) }).ToArray());
		}

		static int Int(GameRun _run, string _key)
		{
			// The value is the one saved at the quit; later play is not saved again, as Quit runs
			// once.
			_run.Quit();
			return (int)_run.Prefs["ints"][_key];
		}

		// relics found, in the saved prefs
		static int Found(GameRun _run)
		{
			_run.Quit();
			// Counts the relicsN keys with a value above 0; other keys that start with "relics"
			// don't match.
			return ((JObject)_run.Prefs["ints"]).Properties().Count(p => Regex.IsMatch(p.Name, @"^relics\d+$") && (int)p.Value > 0);
		}

		static string State(GameRun _run) { return _run.Get("UIController.uiState").ToString(); }

		// A tap (press and release) at (540, _y) on the screen, then 6 s
		static void Tap(GameRun _run, int _y)
		{
			_run.Do("UnityEngine.Input.set_mousePosition 540," + _y, "UnityEngine.Input.SetMouseButton 0 true", "UnityEngine.Input.SetMouseButton 0 false", "wait 6");
		}

		// The map travels to an open zone; the first visit of a newly opened zone seats its cat; a locked zone shows the veil,
		// whose button opens the market when short of shells, else the zone's unlock popup
		[Fact]
		public void MapTravelsSeatsTheNewZonesCatAndVeilsALockedZone()
		{
			using (GameRun run = Saved(0, ("worldseastate", 1)))
			{
				string map = run.Do("UIController.MapButton", "wait 1", "screen");
				Assert.Contains("unlockedName: Open Sea", map);
				Assert.Contains("lockedName: Cherry Bay", map);
				Assert.DoesNotContain("\nlockedName: Open Sea", map);

				// a tap on the map: zone i is the band at y 1800 - 240 i; only an open zone travels
				Tap(run, 1320);
				// 1320 = 1800 - 2 × 240 is zone 2, locked, so the map stays.
				Assert.Equal("MenuFullScreen", State(run));
				// 1560 = 1800 - 240 is zone 1, the sea, open, so the map travels there.
				Tap(run, 1560);
				Assert.Equal("Main", State(run));
				Assert.Equal("sea", GameRun.Member(run.Get("GameControl.loadedZone"), "name"));
				run.Do("UIController.MapButton", "wait 1");
				// 1800 is zone 0, the lake.
				Tap(run, 1800);
				Assert.Equal("lake", GameRun.Member(run.Get("GameControl.loadedZone"), "name"));

				Assert.Contains("zoneText: Cherry Bay", run.Do("UIController.MapButton", "wait 1", "MapController.ChangeZoneButton 2", "wait 1", "screen"));
				Assert.Equal("LockedZone", State(run));
				run.Do("LockedVeil.UnlockNow", "wait 1");
				Assert.NotNull(run.Get("Market.instance"));
				// 10 shells buy Cherry Bay: after the market's Back, the same button opens the
				// unlock popup.
				Assert.Contains("popupTitle: Cherry Bay", run.Do("Market.Back", "wait 1", "GeneralStats.AddHard 10", "LockedVeil.UnlockNow", "wait 1", "screen"));
				Assert.Equal(2, Int(run, "currentZone"));
				Assert.Equal(0, Int(run, "worldseastate"));
				// The sea's first visit above seated its cat, 2, in the sea boat's slot 0.
				Assert.Equal(2, Int(run, "worldseasea_boatslot_0catID"));
			}
		}

		// Enough relics open the next zone with the level-up popup; the map sells the zone after it for shells, or opens the market when short
		[Fact]
		public void RelicsOpenTheNextZoneAndShellsBuyTheOneAfter()
		{
			using (GameRun run = Saved(0, ("relics1", 1), ("relics2", 1), ("relics3", 1)))
			{
				Assert.Contains("New zone unlocked!", run.Do("screen"));
				run.Do("LevelPopup.Button", "wait 1", "UIController.MapButton", "wait 1");

				// only the next locked zone is for sale
				Assert.DoesNotContain("popupTitle", run.Do("MapController.BuyZone 3", "wait 1", "screen"));
				Assert.Contains("popupTitle: Cherry Bay", run.Do("MapController.BuyZone 2", "wait 1", "screen"));

				run.Do("MapPopup.UnlockNowPopup", "wait 1");
				Assert.NotNull(run.Get("Market.instance"));
				// 12 shells with 2 left afterwards, as checked below: the zone costs 10.
				run.Do("Market.Back", "wait 1", "GeneralStats.AddHard 12", "MapPopup.UnlockNowPopup", "wait 6");
				Assert.Equal("japan", GameRun.Member(run.Get("GameControl.loadedZone"), "name"));
				Assert.Equal(1, Int(run, "worldseastate"));
				Assert.Equal(0, Int(run, "worldjapanstate"));
				Assert.Equal(3, Int(run, "worldjapanjapan_boatslot_0catID"));
				Assert.Equal(2, Int(run, "hardCoins"));
			}
		}

		// After the relic delay a crew cat holds a relic; tapping it adds the relic to the album, the popup shows it, the album pages by zone
		[Fact]
		public void CrewCatsRelicGoesIntoTheAlbum()
		{
			using (GameRun run = Crew(5, "lake", new[] { 1 }))
			{
				Assert.Equal(1, GameRun.Member(((Array)run.Get("RelicSystem.givenRelics")).GetValue(0), "content"));
				// Relic hour 5 falls within the six hours, so the crew cat holds its relic and the
				// tap opens the popup.
				Assert.Contains("titleText", run.Do("BoatSlot[2].CatPressed", "wait 1", "screen"));

				string album = run.Do("RelicPopup.Close", "wait 1", "UIController.ShowMenu", "wait 1", "MenuController.ShowRelicMenu", "wait 1", "screen");
				// 2/24 is relic 1 from the save plus the crew cat's.
				Assert.Contains("relicQuantityText: 2/24", album);
				Assert.Contains("titleText: Quiet Lake", album);
				// a tap on a cell (rows of 4 from the top left) opens its relic: relic 1 is found, relic 24 (the last cell) is not,
				// unless it was the crew cat's (a random one): then relic 23 is not
				Assert.Contains("titleText: Old Coin", run.Do("RelicsPager1.OnPointerClick 136.8,1632", "wait 1", "screen"));
				bool lastFound = (int)GameRun.Member(GameRun.Member(((IDictionary)run.Get("GeneralStats.idRelics"))[24], "state"), "content") > 0;
				Assert.Contains("titleText: ????", run.Do("RelicPopup.Close", "wait 1", "RelicsPager1.OnPointerClick " + (lastFound ? "674.4,480" : "943.2,480"), "wait 1", "screen"));
				run.Do("RelicPopup.Close", "wait 1");
				Assert.Contains("titleText: Open Sea", run.Do("RelicsPager1.LerpToNextPage", "wait 1", "screen"));
				run.Do("RelicsPager1.CloseButton", "wait 1");
				Assert.Equal(2, Found(run));
				Assert.Equal(-1, (int)run.Prefs["ints"]["givenRelics0"]);
			}
		}

		// The server may hold fewer relics at a time than three (relicQtyGiven): two crew cats each get one, a day apart
		[Fact]
		public void ServerHoldsTwoRelicsAtATime()
		{
			string crew = "\"cats9\": 1, \"cats10\": 1, \"worldlakelake_boatstate\": 2, \"worldlakelake_boatequipedState\": 2, \"worldlakelake_boatslot_1catID\": 9, "
				+ "\"worldlakelake_boatslot_1state\": 1, \"worldlakelake_boatslot_2catID\": 10, \"worldlakelake_boatslot_2state\": 1, \"randomSecond\": 0";
			// The cycle began 30 hours back with the relic at hour 0, time enough for two relics a
			// day apart.
			using (GameRun run = GameRun.Main(crew, "\"initialPoint\": \"" + (GameRun.now - 30 * 3600) + "\"", "\"relicQtyGiven\": 2"))
			{
				Array given = (Array)run.Get("RelicSystem.givenRelics");
				Assert.Equal(new[] { 1, 2 }, given.Cast<object>().Select(p => (int)GameRun.Member(p, "content")).OrderBy(r => r));
				Assert.DoesNotContain("Exception", run.Log);
			}
		}

		// Before the delay the crew cat has no relic: a tap only focuses it. The last relic of a zone grants the zone's skin.
		[Fact]
		public void NoRelicBeforeTheDelayAndAFullZoneGrantsItsSkin()
		{
			// Relic hour 7 is later than the six hours since the cycle began, so there is no relic
			// yet.
			using (GameRun run = Crew(7, "lake", new[] { 1 }))
			{
				run.Do("BoatSlot[2].CatPressed", "wait 1");
				Assert.Equal("Focused", State(run));
				Assert.Equal(1, Found(run));
			}
			// the sea's relics (25 to 27, 46 to 66) but the last, the sea opened, its captain aboard
			using (GameRun run = Crew(5, "sea", Enumerable.Range(25, 3).Concat(Enumerable.Range(46, 20)), ("worldseastate", 0), ("worldseasea_boatslot_0catID", 2), ("currentZone", 1)))
			{
				run.Do("BoatSlot[2].CatPressed", "wait 1");
				Assert.Equal(2, Int(run, "relics66"));
				// Relic 66 completes the sea's set, so skin 61 is granted.
				Assert.NotEqual(0, Int(run, "skins61"));
			}
		}
	}
}
