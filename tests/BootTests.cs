using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	public class BootTests
	{
		// The scene "init" asks for consent, then the curtain loads "main", which boots to the main screen
		// with the zone's boat, its crew and the HUD's counts; the menu and the quest board close
		[Fact]
		public void ConsentThenCurtainBootsToTheMainScreen()
		{
			using (GameRun run = new GameRun())
			{
				Assert.Contains("Consent", run.Do("wait 2", "screen"));
				Assert.False((bool)run.Get("Curtain.finished"));

				run.Do("Belnoren.Legal.HitConsent", "wait 16");
				Assert.True((bool)run.Get("Curtain.finished"));
				Assert.Equal("Main", run.Get("UIController.uiState").ToString());
				object boat = run.Get("GameControl.boat");
				Assert.StartsWith("lake_boat_0", GameRun.Member(boat, "name").ToString());
				Assert.NotNull(GameRun.Member(((object[])GameRun.Member(boat, "slots"))[0], "cat"));
				Assert.Contains("coinsText: 20", run.Do("screen"));

				// the menu closes as a whole (its market timer beside the HUD's), a tap opens one; the quest board closes as a whole
				Assert.Single(Regex.Matches(run.Do("UIController.ShowMenu", "wait 1", "MenuController.CloseMenu", "wait 1", "screen"), "marketTimer: "));
				Assert.Equal(2, Regex.Matches(run.Do("UIController.ShowMenu", "wait 1", "screen"), "marketTimer: ").Count);
				Assert.DoesNotContain("timerTimeLeftText", run.Do("MenuController.ShowQuestMenu", "wait 1", "QuestsBoard.Back", "wait 1", "screen"));
				Assert.DoesNotContain("Exception", run.Log);
			}
		}

		// A launch more than five minutes after the last counts a new session and sends the length of the one before
		[Fact]
		public void LaunchAfterFiveMinutesCountsASession()
		{
			using (GameRun run = GameRun.Main("\"analytics_totalSessions\": 1", "\"analytics_timerSession\": \"" + (GameRun.now - 600) + "\", \"analytics_lengthSession\": \"120\""))
			{
				Assert.Contains("GameAnalytics: design session = 120", run.Log);
				Assert.Equal(2, (int)GameRun.Member(run.Get("StaticAnalytics.totalSessions"), "content"));
			}
		}
	}
}
