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
	}
}
