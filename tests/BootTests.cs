using Xunit;

namespace Tests
{
	public class BootTests
	{
		// J1: the scene "init" asks for consent, then the curtain loads "main", which boots to the main screen
		// with the zone's boat, its crew and the HUD's counts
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
				Assert.DoesNotContain("Exception", run.Log);
			}
		}
	}
}
