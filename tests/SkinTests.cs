using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	// Skin editor, closets, special skins. Screen points (1080x1920, 192 px a world unit, camera at the origin):
	// the boat's slot 0 at 540,960; the editor's first cell at 137,288 and its trash at 540,1632;
	// a closet's cells at 137|406|674|943 , 864 (top row) and 634 (bottom row).
	public class SkinTests
	{
		const string slotSkin = "worldlakelake_boatslot_0skinID";

		// A run on a save holding these prefs (ints), played to the main screen; _hop: Happy Hop's server finds it installed
		static GameRun Start(string _ints, bool _hop = false)
		{
			// Each run gets a fresh folder, so no save carries over between tests.
			string dir = Path.Combine(Path.GetTempPath(), "catgame-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "web", "hop-check.example"));
			// The folder exists either way. Only with _hop does gethop answer "1".
			if (_hop) File.WriteAllText(Path.Combine(dir, "web", "hop-check.example", "gethop"), "1");
			return GameRun.Main(_ints, "", "", dir);
		}

		static object Skin(GameRun _run, int _id)
		{
			// Through the non-generic IDictionary, a missing id gives null.
			return ((System.Collections.IDictionary)_run.Get("GeneralStats.idSkins"))[_id];
		}

		// A skin dragged from the editor onto the crew cat dresses it; closing the editor leaves it saved on the slot
		[Fact]
		public void SkinDraggedOntoTheCatIsSavedOnItsSlot()
		{
			using (GameRun run = Start("\"skins1\": 1"))
			{
				// The drag delta 403,672 is 540-137 and 960-288, from the first cell to slot 0.
				run.Do("UIController.ShowEditSkinsMenu", "wait 1", "NestedSkinScroller.OnBeginDrag 137,288,2,20",
					"NestedSkinScroller.OnDrag 540,960,403,672", "NestedSkinScroller.OnEndDrag 540,960", "SkinEditorController.Close", "wait 2");
				Assert.Equal("Main", run.Get("UIController.uiState").ToString());
				// With one copy owned (skins1: 1) and that copy worn, none is left.
				Assert.Equal(0, GameRun.Member(Skin(run, 1), "left"));
				run.Quit();
				Assert.Equal(1, (int)run.Prefs["ints"][slotSkin]);
				Assert.Equal(1, (int)run.Prefs["ints"]["firstTimeSkinPlaced"]);
			}
		}

		// A skin whose only copy is worn can't go on a second cat; once the trash takes it off, it can
		[Fact]
		public void SkinWithNoCopyLeftWaitsForTheTrash()
		{
			// Slot 1's x, 309.6, is 230.4 px (1.2 world units at 192 px) left of slot 0.
			const string dragToSlot1 = "NestedSkinScroller.OnBeginDrag 137,288,2,20|NestedSkinScroller.OnDrag 309.6,960,172.8,672|NestedSkinScroller.OnEndDrag 309.6,960";
			using (GameRun run = Start("\"skins1\": 1, \"" + slotSkin + "\": 1, \"cats2\": 1, \"worldlakelake_boatstate\": 1, \"worldlakelake_boatequipedState\": 1, \"worldlakelake_boatslot_1catID\": 2"))
			{
				run.Do("UIController.ShowEditSkinsMenu", "wait 1");
				run.Do(dragToSlot1.Split('|'));
				// -1 as the default tells an unset slot apart from skin 0.
				Assert.Equal(-1, run.CallStatic("UnityEngine.PlayerPrefs.GetInt", "worldlakelake_boatslot_1skinID", -1));

				// The delta 0,672 is 1632-960, from slot 0 down to the trash.
				run.Do("SkinScroller.OnInitializePotentialDrag 540,960", "SkinScroller.OnBeginDrag 540,960,0,20",
					"SkinScroller.OnDrag 540,1632,0,672", "SkinScroller.OnEndDrag 540,1632", "wait 1");
				run.Do(dragToSlot1.Split('|'));
				run.Do("SkinEditorController.Close", "wait 2");
				run.Quit();
				// After the trash, slot 0 is unset and the skin moves to slot 1.
				Assert.Equal(-1, (int)run.Prefs["ints"][slotSkin]);
				Assert.Equal(1, (int)run.Prefs["ints"]["worldlakelake_boatslot_1skinID"]);
			}
		}

		// A worn skin dragged over a slot with no cat: there is no cat to trade skins with
		[Fact]
		public void WornSkinDraggedOverAnEmptySlot()
		{
			using (GameRun run = Start("\"skins1\": 1, \"" + slotSkin + "\": 1, \"worldlakelake_boatstate\": 1, \"worldlakelake_boatequipedState\": 1"))
			{
				// Only checks that the drag output contains no exception.
				Assert.DoesNotContain("Exception", run.Do("UIController.ShowEditSkinsMenu", "wait 1", "SkinScroller.OnInitializePotentialDrag 540,960",
					"SkinScroller.OnBeginDrag 540,960,0,20", "SkinScroller.OnDrag 309.6,960,-230,0", "wait 1"));
			}
		}

		// The editor's info button and a closet tap on an owned skin show it on a cat (arrows pick the cat,
		// remembered); a locked skin shows how to get it; the cats' closet likewise
		[Fact]
		public void ClosetAndInfoShowSkinsAndWhatUnlocksThem()
		{
			using (GameRun run = Start("\"skins1\": 1, \"cats2\": 1"))
			{
				Assert.Contains("popupTitle: Straw Hat", run.Do("UIController.ShowEditSkinsMenu", "wait 1", "EditPagerSkins.SkinButton 0", "wait 1", "screen"));
				run.Do("SkinPopup.ClosePopupButton", "SkinEditorController.Close", "wait 2");

				string closet = run.Do("UIController.ShowMenu", "wait 1", "MenuController.ShowClosetMenu", "wait 1", "screen");
				Assert.Contains("costumeQuantityText: 1/3", closet);
				Assert.Contains("titleText: Hats", closet);
				// The right arrow picks the next cat, which is remembered as lastPreviewCat 2
				// (checked below).
				run.Do("ClosetPager.OnPointerClick 137,864", "wait 1", "SkinPopup.RightPreviewArrow", "SkinPopup.ClosePopupButton", "wait 1");
				// The third cell of the top row holds a hat not yet owned.
				Assert.Contains("bottomText: Find this skin in Hats bottles", run.Do("ClosetPager.OnPointerClick 674,864", "wait 1", "screen"));
				run.Do("CatPopup.Close", "ClosetPager.CloseButton", "wait 1");

				Assert.Contains("bottomText: Unlock the zone Cherry Bay to get this cat", run.Do("UIController.ShowMenu", "wait 1",
					"MenuController.ShowCatsClosetMenu", "wait 1", "ClosetPager.OnPointerClick 674,864", "wait 1", "screen"));
				run.Quit();
				Assert.Equal(2, (int)run.Prefs["ints"]["lastPreviewCat"]);
			}
		}

		// The special page of the closet: a zone's crown says which relics it takes, the rate badge asks for a rating,
		// the Kawaii Kitchen apron stays hidden while its promotion is off
		[Fact]
		public void SpecialSkinsInTheClosetTellTheirOwnWay()
		{
			using (GameRun run = Start(""))
			{
				// Page 5 holds the zone crowns.
				run.Do("UIController.ShowMenu", "wait 1", "MenuController.ShowClosetMenu", "wait 1", "ClosetPager.PageButtonIconPressed 5", "wait 1");
				Assert.Contains("bottomText: Find all the relics of Quiet Lake to get this skin", run.Do("ClosetPager.OnPointerClick 137,864", "wait 1", "screen"));
				// Page 7's second bottom cell is the rate badge.
				run.Do("CatPopup.Close", "ClosetPager.PageButtonIconPressed 7", "wait 1", "ClosetPager.OnPointerClick 406,634", "wait 1");
				Assert.True((bool)run.Get("RatePopup.active"));
				run.Do("RatePopup.Close", "wait 1", "ClosetPager.OnPointerClick 943,634", "wait 1");
				// The apron cell opens no popup.
				Assert.False((bool)run.Get("ClosetPager.isShowingPopup"));
			}
		}

		// A zone's last relic grants its crown at the next check, with a popup naming the zone
		[Fact]
		public void AllRelicsOfAZoneGrantItsCrown()
		{
			// (the other zones already opened by these relics, so no level-up comes first)
			string relics = string.Join(", ", Enumerable.Range(1, 24).Select(i => "\"relics" + i + "\": 1")
				.Concat(new[] { "sea", "japan", "desert", "steampunk", "arctic", "jungle", "abyss" }.Select(z => "\"world" + z + "state\": 1")));
			using (GameRun run = Start(relics))
			{
				Assert.Contains("popupDescription: Reward for finding every relic of Quiet Lake.", run.Do("screen"));
				// Only the first of these two skins is granted. The second stays at 0.
				Assert.NotEqual(0, GameRun.Member(GameRun.Member(Skin(run, 60), "state"), "content"));
				Assert.Equal(0, GameRun.Member(GameRun.Member(Skin(run, 61), "state"), "content"));
			}
		}

		// Happy Hop found installed: in the first session the bunny comes quietly, from the second on with its popup
		[Fact]
		public void HappyHopInstallGrantsTheBunnyWithAPopupFromTheSecondSession()
		{
			using (GameRun run = Start("", true))
			{
				// The skin is granted in the first session, but without its popup.
				Assert.DoesNotContain("Happy Hop Bunny", run.Do("screen"));
				run.Quit();
				Assert.Equal(1, (int)run.Prefs["ints"]["skins73"]);
			}
			using (GameRun run = Start("\"sessionCount\": 1", true))
			{
				// The cross-promotion popup comes first from the second session on, so it is
				// closed before the bunny's popup shows.
				Assert.Contains("popupTitle: Happy Hop Bunny", run.Do("SocialCatPopup.Close", "wait 1", "screen")); // after the cross-promotion
				run.Quit();
				// After the popup, the skin is saved as -1, where the first session saved 1.
				Assert.Equal(-1, (int)run.Prefs["ints"]["skins73"]);
			}
		}

		// Instagram is not installed, so its button opens the web page; back in the game the Instagram skin comes with its popup
		[Fact]
		public void InstagramFollowedOnTheWebGrantsItsSkinOnReturn()
		{
			using (GameRun run = Start(""))
			{
				run.Do("UIController.ShowMenu", "wait 1", "MenuController.ShowOptionsMenu", "wait 1", "OptionsBoard.LikeInstagram", "wait 1",
					"UnityEngine.UI.Button[socialButton].OnPointerClick 0,0", "wait 3");
				Assert.Contains("OpenURL https://www.instagram.com/", run.Log);
				// Pausing and resuming stands for leaving to the page and coming back, which
				// triggers the grant.
				Assert.Contains("popupTitle: Instagram Camera", run.Do("pause", "wait 1", "resume", "wait 2", "screen"));
				run.Quit();
				Assert.Equal(1, (int)run.Prefs["ints"]["wasInstagramLiked"]);
				Assert.Equal(-1, (int)run.Prefs["ints"]["skins168"]);
			}
		}
	}
}
