using Xunit;

namespace Tests
{
	public class BootTests
	{
		// J1: the scene "init" asks for consent, then the curtain loads "main"
		[Fact]
		public void InitAsksConsentThenCurtainLoadsMain()
		{
			using (GameRun run = new GameRun())
			{
				run.Do("wait 2");
				Assert.Contains("Consent", run.Do("screen"));
				Assert.False((bool)run.Get("Curtain.finished"));

				run.Do("Belnoren.Legal.HitConsent", "wait 6");
				Assert.DoesNotContain("Consent", run.Do("screen"));
				Assert.True((bool)run.Get("Belnoren.Legal.consented"));
				Assert.True((bool)run.Get("Curtain.finished"));
			}
		}

		// The main scene boots to the main screen with the zone's boat and its crew; the next run starts from the save
		[Fact]
		public void MainBootsToTheMainScreenAndResumesTheSave()
		{
			string dir;
			using (GameRun run = new GameRun())
			{
				dir = run.dir;
				run.Do("Belnoren.Legal.HitConsent", "wait 16");
				Assert.Equal("Main", run.Get("UIController.uiState").ToString());
				object boat = run.Get("GameControl.boat");
				Assert.StartsWith("lake_boat_0", GameRun.Member(boat, "name").ToString());
				object slot = ((object[])GameRun.Member(boat, "slots"))[0];
				Assert.NotNull(GameRun.Member(slot, "cat"));
				Assert.Contains("coinsText: 20", run.Do("screen"));
				Assert.DoesNotContain("Exception", run.Log);
			}
			using (GameRun run = new GameRun(dir))
			{
				run.Do("wait 12");
				Assert.Equal(2, GameRun.Member(run.Get("GeneralStats.sessionCount"), "content"));
				Assert.Contains("coinsText: 20", run.Do("screen"));
			}
		}
	}
}
