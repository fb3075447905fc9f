using System.Collections;
using Xunit;

namespace Tests
{
	public class DataTests
	{
		private static object Meta(GameRun _run, string _dict, int _id)
		{
			return ((IDictionary)_run.Get("GeneralStats." + _dict))[_id];
		}

		// The shipped data loads as the boot loads it: metas by id, the world's zones with their boats
		[Fact]
		public void BootLoadsTheShippedData()
		{
			using (GameRun run = new GameRun())
			{
				// The consent lets the boot go on; the 6 s of game time let it load the data
				// before the reads below.
				run.Do("Belnoren.Legal.HitConsent", "wait 6");
				object zone = ((object[])run.Get("GeneralStats.zoneMetas"))[0];
				Assert.NotNull(GameRun.Member(zone, "boat"));
				Assert.Equal(1, GameRun.Member(Meta(run, "idCats", 1), "id"));
				Assert.Equal(73, GameRun.Member(Meta(run, "idSkins", 73), "id"));
			}
		}

		// Remote config: a value that the server holds for its key, else the default
		[Fact]
		public void ServerIntTakesTheServerValueElseItsDefault()
		{
			using (GameRun run = GameRun.Main("", "", "\"fishLimit\": 5"))
			{
				Assert.Equal(5, GameRun.Member(((IDictionary)run.Get("ServerConfigs.serverVars"))["fishLimit"], "content"));
				// A key the config lacks gives a var that holds the default passed, here 7.
				Assert.Equal(7, GameRun.Member(run.CallStatic("ServerConfigs.GetVar", "noSuchKey", 7), "content"));
			}
		}
	}
}
