using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
	// Fishing, baits, fish limit: taps through the start's scenes
	public class FishingTests
	{
		// the daily quests saved: to fish, to fish coins, a perfect fish
		const string quests = "\"firstQuestsReset\": 1, \"quest0\": 0, \"quest1\": 0, \"quest2\": 0";

		// tap the sea to cast, wait for the float to sink, then the taps _then
		static void Cast(GameRun _run, params string[] _then)
		{
			// StartGame casts; the 1.5 s let the float sink before the taps in _then.
			_run.Do("UIController.StartFishing", "Fishing.StartGame", "wait 1.5");
			_run.Do(_then);
		}

		// strike when the float is on _mark (finer frames, so that one lands on it)
		static void StrikeAt(GameRun _run, float _mark)
		{
			// The engine's frame length is a static of this run's own load context, so changing it
			// touches no other test.
			var step = _run.Type("UnityEngine.Engine").GetField("step");
			step.SetValue(null, 0.005f);
			// At most 1000 frames, 5 s of game time: a float that never comes within 0.004 of
			// _mark is struck anyway, and the caller's asserts decide.
			for (int i = 0; i < 1000 && Math.Abs((float)_run.Get("Fishing.boyaPosition") - _mark) > 0.004f; i++) _run.Do("wait 0.005");
			_run.Do("Fishing.HitFishing");
			// Back to 30 frames a second for the waits that follow.
			step.SetValue(null, 1f / 30);
		}

		// coins and wood, as the game holds them
		static int Resources(GameRun _run)
		{
			// A catch pays coins or wood, so the tests compare the sum.
			return (int)GameRun.Member(_run.Get("GeneralStats.coins"), "content") + (int)GameRun.Member(_run.Get("GeneralStats.wood"), "content");
		}

		static bool RodBroken(GameRun _run)
		{
			object fishing = _run.Get("Fishing.instance");
			// The rod is broken when its sprite is the brokenRod one, compared by reference.
			return GameRun.Member(GameRun.Member(fishing, "rodRender"), "sprite") == GameRun.Member(fishing, "brokenRod");
		}

		// Cast, strike: the catch is paid, counted, and the zone's tries drop
		[Fact]
		public void CastAndStrikeCatchesAndPays()
		{
			using (GameRun run = GameRun.Main(quests, GameRun.cycle))
			{
				int before = Resources(run);
				Cast(run);
				Assert.Equal("Moving", run.Get("Fishing.reducePhase").ToString());
				Assert.DoesNotContain("baitsNumber", run.Do("screen")); // a first cast: the bait panel hides, its counts with it
				float mark = (float)GameRun.Member(run.Get("Fishing.instance"), "precisionPos");
				StrikeAt(run, mark < 0.5f ? 0.95f : 0.05f); // away from the (random) mark: a plain catch
				run.Do("wait 3");
				Assert.InRange(Resources(run) - before, 1, 2);
				Assert.Equal("Main", run.Get("UIController.uiState").ToString());
				// The prefs reach playerprefs.json on the quit, and SavedInt reads that file.
				run.Quit();
				Assert.Equal(1, run.SavedInt("timesFished"));
				Assert.Equal(1, run.SavedInt("totalFishes"));
				Assert.Equal(79, run.SavedInt("fishLimit_0"));
				Assert.Equal(1, run.SavedInt("questAmount0"));
			}
		}

		// A strike on the bar's mark pays x5 (and counts a perfect fish); on a relic shoal it fishes the zone's relic
		[Fact]
		public void StrikeOnTheMarkOrTheShoalPaysMore()
		{
			using (GameRun run = GameRun.Main(quests, GameRun.cycle))
			{
				int before = Resources(run);
				Cast(run);
				StrikeAt(run, (float)GameRun.Member(run.Get("Fishing.instance"), "precisionPos"));
				int gain = Resources(run) - before;
				// The base prize varies, so only a positive multiple of 5 is checked.
				Assert.True(gain >= 5 && gain % 5 == 0, "x5 prize: " + gain);
				run.Quit();
				// Quest 2 is the perfect fish, as in quests.
				Assert.Equal(1, run.SavedInt("questAmount2"));
			}
			// shoalType0 3 is a relic shoal, as checked below; with one use, this strike spends
			// it.
			using (GameRun run = GameRun.Main("\"shoalType0\": 3, \"shoalUses0\": 1"))
			{
				Assert.Equal("Relic", run.CallStatic("ShoalSystem.TypeShoal", 0).ToString());
				Cast(run);
				StrikeAt(run, (float)run.CallStatic("ShoalSystem.PositionShoal", 0));
				run.Do("wait 3");
				Assert.Equal(1, run.CallStatic("RelicSystem.TotalRelics"));
				Assert.False((bool)run.CallStatic("ShoalSystem.HasShoal", 0));
				Assert.NotEqual("", GameRun.Member(run.Get("RelicPopup.titleText"), "text"));
			}
		}

		// A session that starts with a shoal up (the first shoal not yet fished) points at it with the tutorial's step
		[Fact]
		public void ShoalUpAtTheStartShowsTheShoalStep()
		{
			using (GameRun run = GameRun.Main("\"timesFished\": 1, \"shoalType0\": 1, \"shoalUses0\": 1"))
				Assert.Contains("bubbleText: A shoal!", run.Do("screen"));
		}

		// A bait is used on the catch; with none left the market opens on baits
		[Fact]
		public void BaitCountsDownAndMarketOpensWhenNoneLeft()
		{
			using (GameRun run = GameRun.Main("\"baitsQty_0\": 1"))
			{
				Cast(run, "Fishing.AddBait 0");
				run.Do("Fishing.HitFishing", "wait 3");
				// The one bait went on the first catch: this AddBait finds none, so the cast stops
				// at Prev.
				Cast(run, "Fishing.AddBait 0");
				Assert.Equal("MoreBaits", run.Get("Market.currentSource").ToString());
				Assert.Equal("Prev", run.Get("Fishing.reducePhase").ToString());
				run.Quit();
				Assert.Equal(0, run.SavedInt("baitsQty_0"));
				Assert.Equal(1, run.SavedInt("firstBaitsUsed_0"));
				Assert.Equal(1, run.SavedInt("timesFished"));
			}
		}

		// The zone's last try breaks the rod; the first shells fix is free, then a video fixes it once
		[Fact]
		public void EmptyZoneBreaksTheRodAndItIsFixed()
		{
			// fishLimit 1 gives the zone a single try, so the first catch empties it.
			using (GameRun run = GameRun.Main("", "", "\"fishLimit\": 1"))
			{
				Cast(run, "Fishing.HitFishing", "wait 3", "NewTutorial.TutorialTap", "wait 1");
				Assert.True(RodBroken(run));
				Assert.False((bool)run.Get("UIController.canFish"));
				Assert.Contains("hardCoinCost: 0", run.Do("screen"));
				Assert.DoesNotContain("Exception", run.Log); // the crying lead cat
				run.Do("FishLimitCatUI.Hard", "wait 1");
				Assert.False(RodBroken(run));
				Cast(run, "Fishing.HitFishing", "wait 3", "NewTutorial.TutorialTap", "wait 1");
				Assert.True(RodBroken(run));
				run.Do("FishLimitCatUI.Video", "wait 1");
				Assert.False(RodBroken(run));
				run.Quit();
				// The fix refills the zone to the config's fishLimit, here 1.
				Assert.Equal(1, run.SavedInt("fishLimit_0"));
				Assert.Equal(1, run.SavedInt("fishLimitRefills"));
				Assert.Equal(1, run.SavedInt("fishLimitVideo"));
			}
		}

		// Past the free fix and the video, a fix costs 2^refills shells: without them the market opens on shells
		[Fact]
		public void LaterFixesCostShells()
		{
			// A save past the free fix, the video and the first-time steps, so the empty zone asks
			// for shells.
			string fixedBefore = "\"firstHardCoinFix\": 1, \"fishLimitRefills\": 1, \"fishLimitVideo\": 1, \"firstFixDone\": 1, \"tutorialSeen\": 1, \"timesFished\": 5, \"firstCoinsFished\": 1, \"firstWoodFished\": 1";
			using (GameRun run = GameRun.Main(fixedBefore, "", "\"fishLimit\": 1"))
			{
				Cast(run, "Fishing.HitFishing", "wait 3");
				string screen = run.Do("screen");
				// 2^fishLimitRefills = 2^1 = 2 shells.
				Assert.Contains("hardCoinCost: 2", screen);
				Assert.False((bool)GameRun.Member(run.Get("FishLimitCatUI.videoButton"), "activeSelf"));
				run.Do("FishLimitCatUI.Hard", "wait 1");
				Assert.Equal("MoreShells", run.Get("Market.currentSource").ToString());
				Assert.True(RodBroken(run));
				// Exactly the cost, so the fix leaves 0 shells.
				run.CallStatic("GeneralStats.AddHard", 2);
				run.Do("FishLimitCatUI.Hard", "wait 1");
				Assert.False(RodBroken(run));
				run.Quit();
				Assert.Equal(0, run.SavedInt("hardCoins"));
				Assert.Equal(2, run.SavedInt("fishLimitRefills"));
			}
		}

		// A broken rod stays broken on the next start, and mends by itself once fishLimitTime has passed
		[Fact]
		public void RodMendsByItselfAfterFishLimitTime()
		{
			string dir;
			using (GameRun run = GameRun.Main("", "", "\"fishLimit\": 1"))
			{
				Cast(run, "Fishing.HitFishing", "wait 3");
				dir = run.dir;
			}
			// A plain GameRun, not Main: Main would rewrite playerprefs.json and
			// remoteconfig.json.
			using (GameRun run = new GameRun(dir))
			{
				run.Do("wait 10");
				Assert.True(RodBroken(run));
			}
			string file = Path.Combine(dir, "playerprefs.json");
			JObject prefs = JObject.Parse(File.ReadAllText(file));
			// 2 × 60 × 60 + 1 = 7201 s earlier, just over two hours since the break; the pref is
			// kept as a string.
			prefs["strings"]["fishLimitTime0"] = ((long)prefs["strings"]["fishLimitTime0"] - 2 * 60 * 60 - 1).ToString();
			File.WriteAllText(file, prefs.ToString());
			using (GameRun run = new GameRun(dir))
			{
				run.Do("wait 10");
				Assert.False(RodBroken(run));
				run.Quit();
				// This run still reads the folder's remoteconfig.json, so the zone mends to
				// fishLimit 1.
				Assert.Equal(1, run.SavedInt("fishLimit_0"));
			}
		}
	}
}
