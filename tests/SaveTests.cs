using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
	// Save and cloud sync: the prefs on the device, the cloud save in the database stand-in (database.json)
	public class SaveTests
	{
		static int Coins(GameRun _run)
		{
			// The pref wrapper keeps its value in "content".
			return (int)GameRun.Member(_run.Get("GeneralStats.coins"), "content");
		}

		// the player's id, as the Play Games reference gives it
		static string UserId(JObject _database)
		{
			// Takes the first entry under "references". With more than one player, only the first
			// is used.
			return (string)((JProperty)_database["references"].First).Value;
		}

		// the player's cloud save: users/<id>/sailorcats
		static JObject Save(JObject _database)
		{
			return (JObject)_database["users"][UserId(_database)]["sailorcats"];
		}

		static JObject Cloud(GameRun _run)
		{
			// Reads the file fresh on every call, so it sees each upload as it happens.
			return Save(JObject.Parse(File.ReadAllText(Path.Combine(_run.dir, "database.json"))));
		}

		// What a run earned is there in the next run on the same device
		[Fact]
		public void ProgressStaysForNextRun()
		{
			string dir;
			using (GameRun run = GameRun.Main())
			{
				run.CallStatic("GeneralStats.AddCoins", 500);
				dir = run.dir;
			}
			using (GameRun run = new GameRun(dir))
			{
				// The new game's 20 coins plus 500 give 520.
				Assert.Contains("coinsText: 520", run.Do("wait 12", "screen"));
			}
		}

		// The database stand-in's JSON tree, changed by _change (as another device or the server would) when given
		static JObject Database(string _dir, Action<JObject> _change = null)
		{
			string file = Path.Combine(_dir, "database.json");
			JObject database = JObject.Parse(File.ReadAllText(file));
			// The file is written back only when a change is given, so the next GameRun loads the
			// changed tree.
			if (_change != null) { _change(database); File.WriteAllText(file, database.ToString()); }
			return database;
		}

		static int Count(string _log, string _line)
		{
			// Lines are trimmed and must match exactly. A longer line that contains _line does not
			// count.
			return _log.Split('\n').Count(l => l.Trim() == _line);
		}

		// The next start on this device finds the save by the device's id, and a newer save on the server is merged once
		[Fact]
		public void NextStartFindsTheSaveByDeviceAndMergesOnce()
		{
			string dir;
			using (GameRun run = GameRun.Main())
			{
				dir = run.dir;
			}
			JObject database = Database(dir, _db => {
				Save(_db)["coins"] = 900;
				// A server count of 9 is above the local count, so the cloud save counts as newer
				// and is merged.
				Save(_db)["saveCountServer"] = 9;
			});
			// The device id file is used as written, without trimming, as the key into
			// references_devices.
			Assert.Equal(UserId(database), (string)database["references_devices"][File.ReadAllText(Path.Combine(dir, "android_id.txt"))]);
			using (GameRun run = new GameRun(dir))
			{
				Assert.Contains("coinsText: 900", run.Do("wait 14", "screen"));
				Assert.Equal(1, Count(run.Log, "SAVECENTRAL MERGE"));
			}
		}

		// A save that the server flags "?" is wiped once: the game back to a new one, the flag gone
		[Fact]
		public void ServerWipeFlagWipesTheSaveOnce()
		{
			string dir;
			using (GameRun run = GameRun.Main("\"coins\": 800"))
			{
				dir = run.dir;
			}
			Database(dir, _db => {
				Save(_db)["?"] = true;
				// The raised count makes the flagged save newer than the local one, so the flag is
				// acted on.
				Save(_db)["saveCountServer"] = 9;
			});
			using (GameRun run = new GameRun(dir))
			{
				run.Do("wait 14");
				Assert.Equal(1, Count(run.Log, "SAVECENTRAL CLEAR"));
				// Twenty coins is the amount a new game starts with.
				Assert.Equal(20, Coins(run));
				Assert.Null(Cloud(run)["?"]);
			}
			using (GameRun run = new GameRun(dir))
			{
				run.Do("wait 14");
				Assert.DoesNotContain("SAVECENTRAL CLEAR", run.Log);
				Assert.Equal(20, Coins(run));
			}
		}

		// Dirty prefs wait for the upload interval (900 s, Octahedron.ResetTiming), then a check uploads them
		[Fact]
		public void DirtyPrefsUploadAfterInterval()
		{
			using (GameRun run = GameRun.Main())
			{
				// The count is taken before the change. One upload should raise it by exactly 1.
				long count = (long)Cloud(run)["saveCountServer"];
				run.CallStatic("GeneralStats.AddCoins", 500);
				run.Do("UIController.ShowMenu", "wait 1");
				// Showing the menu before the interval has passed uploads nothing, so the cloud
				// still holds 20.
				Assert.Equal(20, (int)Cloud(run)["coins"]);
				run.Do("MenuController.CloseMenu", "wait 1", "Octahedron.ResetTiming", "UIController.ShowMenu", "wait 1");
				Assert.Equal(520, (int)Cloud(run)["coins"]);
				Assert.Equal(count + 1, (long)Cloud(run)["saveCountServer"]);
			}
		}

		// A new device (database kept, local prefs gone) merges the newer cloud save back and refreshes the boat
		[Fact]
		public void NewDeviceMergesCloudSave()
		{
			string dir;
			// The coins and wood pay for the boat upgrade, and cats2 supplies the cat for the new
			// slot 1.
			using (GameRun run = GameRun.Main("\"coins\": 1000, \"wood\": 1000, \"cats2\": 1"))
			{
				dir = run.dir;
				run.Do("UIController.ShowUpgradeMenu", "wait 1", "UpgradePanel[1].BoatButton", "wait 3");
				// Forces an upload before the run ends, so the cloud holds the upgraded boat.
				run.Do("Octahedron.ResetTiming", "UIController.ShowMenu", "wait 1");
			}
			// With the prefs, the signed-in user and the device id all removed, the next start
			// looks like a new device.
			File.Delete(Path.Combine(dir, "playerprefs.json"));
			File.Delete(Path.Combine(dir, "auth_user.txt"));
			File.Delete(Path.Combine(dir, "android_id.txt"));
			using (GameRun run = new GameRun(dir))
			{
				run.Do("Belnoren.Legal.HitConsent", "wait 20");
				Assert.Contains("SAVECENTRAL MERGE", run.Log);
				// 1000 - 850 = 150, the coins spent on the upgrade, as restored from the cloud.
				Assert.Equal(850, Coins(run));
				Assert.Equal(2, ((Array)GameRun.Member(run.Get("GameControl.boat"), "slots")).Length);
				run.Quit();
				Assert.Equal(1, (int)run.Prefs["ints"]["worldlakelake_boatstate"]);
				Assert.Equal(2, (int)run.Prefs["ints"]["worldlakelake_boatslot_1catID"]);
				// saveCount is kept locally as a string and in the cloud as a number.
				Assert.Equal((long)Cloud(run)["saveCount"], long.Parse((string)run.Prefs["strings"]["saveCount"]));
			}
		}

		// A pref saved with _local (unset when null) in an earlier session, merged in this one with the cloud's _server
		static object Merged(string _class, string _merge, object _local, object _server, string _state = "Server")
		{
			// A bare run, not played to the main screen, used only to reach the pref types.
			using (GameRun run = new GameRun())
			{
				Type type = run.Type(_class);
				object merge = Enum.Parse(run.Type("Pref.MergeType"), _merge);
				// PrefBool takes four constructor arguments and the other prefs take five. Both
				// instances share the key "rule".
				object[] args = _class == "PrefBool" ? new object[] { "rule", merge, false, false } : new object[] { "rule", merge, _class == "PrefString" ? "" : (object)0, false, "" };
				// A separate instance writes the local value, so the instance under test loads it
				// as an earlier session would.
				if (_local != null) type.GetMethod("SetValue").Invoke(Activator.CreateInstance(type, args), new[] { _local, false });
				object pref = Activator.CreateInstance(type, args);
				type.GetMethod("Merge").Invoke(pref, new[] { _server, Enum.Parse(run.Type("SaveCentral.SyncState"), _state), false, false });
				// Returns the merged value and the dirty flag in the order the tests compare them.
				return new object[] { GameRun.Member(pref, "content"), type.GetMethod("GetDirty").Invoke(pref, null) };
			}
		}

		// Each MergeType's rule; dirty = the local value differs from the cloud's and goes up on the next upload
		[Theory]
		[InlineData("Greater", 600, 520L, 600, true)]
		[InlineData("Lower", 3, 1L, 1, false)]
		[InlineData("Local", 7, 9L, 7, true)]
		[InlineData("Local", null, 9L, 9, false)]            // a new device takes the cloud's
		[InlineData("Server", 7, 9L, 9, false)]
		[InlineData("UploadChanges", 7, 9L, 7, true)]        // a change not yet uploaded stays
		[InlineData("Incremental", 5, 100L, 105, true)]      // what was earned here adds to the cloud's
		[InlineData("Tutorial", 12, -1L, -1, false)]         // a tutorial finished elsewhere is finished
		[InlineData("AbosuleGreater", -1, 1L, 1, false)]     // a skin seen elsewhere is no longer new
		[InlineData("Greater", 7, "x", 7, true)]             // a value of the wrong type is not merged
		public void IntPrefMerges(string _merge, object _local, object _server, int _content, bool _dirty)
		{
			Assert.Equal(new object[] { _content, _dirty }, Merged("PrefInt", _merge, _local, _server));
		}

		/// <summary>
		/// For bools, Greater prefers true and Lower prefers false. UploadChanges keeps the local
		/// value and marks it dirty.
		/// </summary>
		[Theory]
		[InlineData("Greater", false, true, true, false)]
		[InlineData("Lower", true, false, false, false)]
		[InlineData("UploadChanges", true, false, true, true)]
		public void BoolPrefMerges(string _merge, bool _local, bool _server, bool _content, bool _dirty)
		{
			Assert.Equal(new object[] { _content, _dirty }, Merged("PrefBool", _merge, _local, _server));
		}

		// a cat's name (a Local string): a new device takes the cloud's
		[Fact]
		public void StringPrefMerges()
		{
			Assert.Equal(new object[] { "Tom", false }, Merged("PrefString", "Local", null, "Tom"));
		}
	}
}
