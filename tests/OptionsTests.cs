using System;
using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
	// Options, language, notifications, social, rate, share, gift codes, tutorial, back and quit, sign-in, cross-promotion, special event
	public class OptionsTests
	{
		/// <summary>
		/// Quits the run before reading, so every caller uses it only when the run has nothing left
		/// to do. A key missing from both "ints" and "strings" gives null, and the caller's cast
		/// then throws.
		/// </summary>
		static JToken Saved(GameRun _run, string _key)
		{
			_run.Quit();
			// Int prefs are looked up before string prefs. A key saved in both comes from "ints".
			return _run.Prefs["ints"][_key] ?? _run.Prefs["strings"][_key];
		}

		/// <summary>
		/// Opens the main menu and then the options board, waiting a second after each. Only the
		/// output of _taps is returned.
		/// </summary>
		static string Options(GameRun _run, params string[] _taps)
		{
			_run.Do("UIController.ShowMenu", "wait 1", "MenuController.ShowOptionsMenu", "wait 1");
			return _run.Do(_taps);
		}

		static void Tap(object _button)
		{
			// The pointer event data passed is null, so this works only for buttons whose
			// OnPointerClick never reads it.
			_button.GetType().GetMethod("OnPointerClick").Invoke(_button, new object[] { null });
		}

		static string Back(GameRun _run)
		{
			// Presses and releases Escape, then waits a second so the screen shows the result.
			return _run.Do("UnityEngine.Input.SetKey Escape true", "UnityEngine.Input.SetKey Escape false", "wait 1", "screen");
		}

		// The toggles flip and save their prefs, the next language relabels and translates,
		// Google Play signs out, consent is asked again, the credits open and close
		[Fact]
		public void OptionsFlipAndSaveTheirPrefs()
		{
			using (GameRun run = GameRun.Main())
			{
				// The run starts signed in to Play Games. ToggleGPALog below signs it out, which
				// is why options_connected is saved as 0.
				Assert.True((bool)run.Get("GCenter.logged"));
				Assert.Contains("Play Games: achievement", run.Log);
				Assert.Contains("Language: English", Options(run, "screen"));
				// A single LerpToNextLanguage from English lands on Español, which is language
				// index 1 (checked below).
				string screen = run.Do("OptionsBoard.ToggleSFXVolume", "OptionsBoard.ToggleMusicVolume", "OptionsBoard.LerpToNextLanguage", "OptionsBoard.ToggleGPALog", "screen");
				Assert.Contains("Language: Español", screen);
				Assert.Contains("gamecenterText: Tus ID:", screen); // the texts too
				// The version line reads the same after the switch to Spanish.
				Assert.Contains("versionText: Version 1.0 - Android", screen);
				Assert.Equal(1, run.Get("Localization.currentLang"));
				Assert.Equal(0f, run.Get("MelvovexAudio.sfxVolume"));
				Assert.False((bool)run.Get("GCenter.logged"));
				Assert.Contains("ConsentText: Consent", run.Do("OptionsBoard.Consent", "wait 1", "screen"));
				// Declining consent here is what leaves legal_consent saved as 0.
				run.Do("Belnoren.Legal.HitNoConsent", "wait 1");
				Assert.Contains("tags0: @", run.Do("OptionsBoard.OpenCredits", "wait 1", "screen"));
				// Closing the credits returns to the options board, still in Spanish.
				Assert.Contains("Language: Español", run.Do("CreditsBoard.CloseButton", "wait 1", "screen"));
				Assert.DoesNotContain("Language:", run.Do("OptionsBoard.CloseButton", "wait 1", "screen"));
				// Each Saved call quits the run again. The run is therefore not used for anything
				// else after this point.
				foreach (string key in new[] { "options_sfx", "options_music", "options_connected", "legal_consent" }) Assert.Equal(0, (int)Saved(run, key));
				Assert.Equal(1, (int)Saved(run, "options_language"));
			}
		}

		// The reminders are on the device from the boot; notifications off cancels them and keeps them off, on schedules them again
		[Fact]
		public void NotificationsAreCancelledWhileOff()
		{
			using (GameRun run = GameRun.Main())
			{
				// This is the live dictionary. The checks below read it after each toggle, so they
				// rely on it being changed in place rather than replaced.
				IDictionary scheduled = (IDictionary)run.Get("Area730.Notifications.AndroidNotifications.scheduled");
				Assert.True(scheduled.Contains(100) && scheduled.Contains(104) && scheduled.Contains(5));
				Options(run, "OptionsBoard.ToggleNotifications", "wait 2");
				Assert.Empty(scheduled);
				// The pref wrapper keeps its value in "content".
				Assert.False((bool)GameRun.Member(run.Get("Options.notificationsEnabled"), "content"));
				run.Do("OptionsBoard.ToggleNotifications");
				Assert.True(scheduled.Contains(100) && scheduled.Contains(5));
				Assert.Equal(1, (int)Saved(run, "options_notifications"));
			}
		}

		// Ten taps on the debug text open the debug menu, a row each scheduled notification; its Close (top of the screen) closes it
		[Fact]
		public void DebugMenuListsTheNotificationsAndCloses()
		{
			using (GameRun run = GameRun.Main())
			{
				string screen = Options(run, Enumerable.Repeat("OptionsBoard.DebugText", 10).Concat(new[] { "wait 1", "screen" }).ToArray());
				Assert.Contains("GUI: Close", screen);
				Assert.Contains("GUI: 100", screen);
				Assert.Contains("GUI: We miss you!", screen);
				// Unity's mouse y counts up from the bottom. On a 1920-high screen, y 1900 is 20
				// px below the top, where the GUI Close button is.
				screen = run.Do("UnityEngine.Input.set_mousePosition 540,1900", "UnityEngine.Input.SetMouseButton 0 true", "wait 0.1", "UnityEngine.Input.SetMouseButton 0 false", "wait 1", "screen");
				Assert.DoesNotContain("GUI:", screen);
			}
		}

		// Like opens the page and sets the flag; back in the game the skin is granted, its share gives the day's shell once
		[Fact]
		public void LikeGrantsItsSkinWhoseShareGivesTheDaysShell()
		{
			using (GameRun run = GameRun.Main())
			{
				Assert.Contains("bottomText: Like us on Facebook", Options(run, "OptionsBoard.LikeFacebook", "wait 1", "screen"));
				// The button is clicked through reflection, with no input position.
				Tap(GameRun.Member(run.Get("CatPopup.instance"), "socialButton"));
				run.Do("wait 3");
				Assert.Contains("OpenURL https://www.facebook.com/", run.Log);
				// A focus loss followed by a focus gain is how the game sees the player coming
				// back from the page. The skin popup appears only after this.
				run.CallStatic("UnityEngine.Engine.Broadcast", "OnApplicationFocus", new object[] { false });
				run.CallStatic("UnityEngine.Engine.Broadcast", "OnApplicationFocus", new object[] { true });
				Assert.Contains("popupTitle: Facebook Cap", run.Do("wait 1", "screen"));
				// Share is called twice, but only one shell is paid.
				Assert.Contains("hardCoinsText: 1", run.Do("SkinPopup.Share", "wait 1", "SkinPopup.Share", "wait 1", "screen"));
				Assert.Contains("GameAnalytics: design share:Skin", run.Log);
				Assert.Equal(1, (int)Saved(run, "wasFacebookLiked"));
				Assert.Equal(1, (int)Saved(run, "shareDone"));
				Assert.Equal(1, (int)Saved(run, "hardCoins"));
			}
		}

		// The rate popup opens the store page and sets the rate flag; "don't show again" is kept
		[Fact]
		public void RatePopupRatesOrIsNotShownAgain()
		{
			using (GameRun run = GameRun.Main())
			{
				Options(run, "OptionsBoard.RateApp", "wait 1", "RatePopup.Rate", "wait 1");
				Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.examplestudio.sailorcats", run.Log);
				run.Do("OptionsBoard.RateApp", "wait 1", "RatePopup.DontShowAgain", "wait 1");
				// DontShowAgain leaves the popup inactive.
				Assert.False((bool)GameRun.Member(GameRun.Member(run.Get("RatePopup.instance"), "gameObject"), "activeSelf"));
				Assert.Equal(1, (int)Saved(run, "wasRateMade"));
				Assert.Equal(1, (int)Saved(run, "dontShowAgainRate"));
			}
		}

		static string Redeem(GameRun _run, string _code)
		{
			// Sets the input field's text through reflection, then presses Continue.
			object field = GameRun.Member(_run.Get("Code.instance"), "field");
			field.GetType().GetProperty("text").SetValue(field, _code);
			return _run.Do("Code.Continue", "wait 1", "screen");
		}

		// Offline, empty and wrong codes answer their error; a good one (any case, spaces) pays once and closes the menus
		[Fact]
		public void GiftCodeIsRedeemedOnce()
		{
			using (GameRun run = GameRun.Main())
			{
				run.Do("UIController.ShowMenu", "wait 1", "MenuController.ShowGiftsMenu", "wait 1");
				// With no web/functions.example folder yet, the lookup fails and reports no
				// connection.
				Assert.Contains("message: No connection", Redeem(run, "gatos"));
				Directory.CreateDirectory(Path.Combine(run.dir, "web", "functions.example"));
				// The code table is keyed in upper case. Redeeming " gatos " below therefore
				// passes only if the input is trimmed and upper-cased.
				File.WriteAllText(Path.Combine(run.dir, "web", "functions.example", "codes"), "{\"GATOS\": {\"coins\": 500, \"wood\": 200}}");
				// An empty code is rejected as invalid, not as a missing connection.
				Assert.Contains("message: Invalid code.", Redeem(run, ""));
				Assert.Contains("message: Invalid code.", Redeem(run, "nope"));
				string screen = Redeem(run, " gatos ");
				Assert.Contains("coins: 500", screen);
				Assert.DoesNotContain("message:", screen);
				run.Do("ResourcesPopup.Back", "wait 1", "UIController.ShowMenu", "wait 1", "MenuController.ShowGiftsMenu", "wait 1");
				Assert.Contains("message: Code already used.", Redeem(run, "GATOS"));
				// A new game's 20 coins plus the code's 500 give 520.
				Assert.Equal(520, (int)Saved(run, "coins"));
				// The used code is stored in upper case, which is why "GATOS" typed again is
				// refused.
				Assert.Equal("GATOS", (string)Saved(run, "usedCodes"));
			}
		}

		// A new game's tutorial: back is held while the cat speaks; the first cast and catch, the first bottle into its slot,
		// the first upgrade (time stands still on its hint), then the box cat hint
		[Fact]
		public void TutorialLeadsThroughFirstFishBottleAndUpgrade()
		{
			using (GameRun run = GameRun.Main("", "", "\"timeBetweenBottlesFreeSlot\": -1"))
			{
				// Back during the greeting leaves the speech bubble on screen.
				Assert.Contains("bubbleText: Ahoy", Back(run));
				Assert.Contains("panelText: Tap the sea", run.Do("NewTutorial.TutorialTap", "wait 1", "screen"));
				Assert.Contains("panelText: Now tap to reel", run.Do("NewTutorial.TutorialTap", "wait 3", "screen"));
				Assert.Contains("bubbleText: A bottle!", run.Do("NewTutorial.TutorialTap", "wait 6", "screen"));
				// The mouse is placed on boat slot 0 at 540,960, where the tutorial expects the
				// bottle to go.
				string screen = run.Do("UnityEngine.Input.set_mousePosition 540,960", "NewTutorial.TutorialTap", "wait 1", "screen");
				// A regex is used so either 4s or 5s passes.
				Assert.Matches("timeText0: [45]s", screen); // the clock may tick meanwhile
				Assert.Contains("bubbleText: Your bottle waits", screen);
				run.Do("NewTutorial.TutorialTap", "wait 1");
				// The 200 coins and 200 wood make the first upgrade affordable, which brings up
				// the upgrade hint.
				run.CallStatic("GeneralStats.AddCoins", 200);
				run.CallStatic("GeneralStats.AddWood", 200);
				Assert.Contains("veilText: You can upgrade your boat", run.Do("wait 1", "screen"));
				// Time is frozen while the upgrade hint is shown.
				Assert.Equal(0f, run.Get("UnityEngine.Time.timeScale"));
				run.Do("NewTutorial.TutorialTap", "wait 1", "NewTutorial.TutorialTap", "wait 1", "UIController.ShowUpgradeMenu", "wait 1", "UpgradePanel[1].BoatButton", "wait 4");
				Assert.Contains("bubbleText: Your new boat has room", run.Do("screen"));
				Assert.Equal(1, (int)Saved(run, "timesFished"));
				Assert.Equal(1, (int)Saved(run, "bottlesFishedTotal"));
				Assert.Equal(1, (int)Saved(run, "worldlakelake_boatstate"));
			}
		}

		// Back closes the top screen; at the root (the menu closed) it asks to quit; quitting ends the game with its prefs saved
		[Fact]
		public void BackClosesTheTopScreenThenQuits()
		{
			using (GameRun run = GameRun.Main("\"timesFished\": 1"))
			{
				Options(run);
				// Back from the options board closes it without asking to quit.
				Assert.DoesNotContain("Language:", Back(run));
				run.Do("MenuController.CloseMenu", "wait 1");
				Back(run);
				// With the menu closed, Back opens the quit popup.
				Assert.Equal("PopUp", run.Get("UIController.uiState").ToString());
				run.Do("QuitPopUp.QuitGame");
				Assert.True((bool)run.Get("UnityEngine.Engine.quitRequested"));
				// QuitGame has already ended the run, so Prefs is read directly instead of through
				// Saved, which would quit again. This first session is saved as sessionCount 1.
				Assert.Equal(1, (int)run.Prefs["ints"]["sessionCount"]);
			}
		}

		// From the second session the Happy Hop popup queues; Download opens its store page, "don't show again" keeps it away
		[Fact]
		public void CrossPromotionFromTheSecondSession()
		{
			string dir;
			using (GameRun run = GameRun.Main())
			{
				// The folder is kept so the next runs start from this run's prefs as later
				// sessions.
				dir = run.dir;
				Assert.DoesNotContain("Happy Hop", run.Do("screen"));
			}
			using (GameRun run = new GameRun(dir))
			{
				// The popup waits for the second session. It only shows after the 14 s wait.
				Assert.Contains("bottomText: Get Happy Hop", run.Do("wait 14", "screen"));
				run.Do("SocialCatPopup.Download", "SocialCatPopup.DontShowAgain", "wait 1");
				Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.fendalor.hop", run.Log);
			}
			using (GameRun run = new GameRun(dir))
			{
				// DontShowAgain from the previous session keeps the popup away.
				Assert.DoesNotContain("Happy Hop", run.Do("wait 14", "screen"));
			}
		}

		// After enough opened bottles the month's event shows once a day; collecting pays the day's prize
		[Fact]
		public void SpecialEventShowsOnceADayAfterEnoughBottles()
		{
			string dir;
			using (GameRun run = GameRun.Main("\"openedBottles\": 10"))
			{
				dir = run.dir;
				Assert.Contains("dayText: 1/6", run.Do("screen"));
				run.Do("SpecialEventPopup.Collect", "wait 2");
				// The starting 20 coins plus day 1's prize give 320.
				Assert.Equal(320, (int)Saved(run, "coins"));
				Assert.Equal(1, (int)Saved(run, "specialEventProgression"));
			}
			using (GameRun run = new GameRun(dir))
			{
				// The same day's next session does not show the event again.
				Assert.DoesNotContain("dayText", run.Do("wait 14", "screen"));
			}
			// last month's track done: this month's starts over
			using (GameRun run = GameRun.Main("\"openedBottles\": 10, \"specialEventProgression\": 6, \"lastMonthSpecialEvent\": " + (DateTime.Now.Year * 12 + DateTime.Now.Month - 1)))
			{
				// lastMonthSpecialEvent is Y*12+M-1 for the current year Y and month M. That is
				// one less than this month's Y*12+M, and in January it equals (Y-1)*12+12. Because
				// that month's track reached 6, this month starts again at day 1.
				Assert.Contains("dayText: 1/6", run.Do("screen"));
			}
		}
	}
}
