using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class BootTests : GameTest
	{
		[Fact]
		public void AReturningPlayerLogsInLoadsMasterAndListsThenGoesHome()
		{
			Registered("テスト");
			int served = Server.Served.Count;

			StartUntilScene("RootMenu");

			var calls = Server.Served.Skip(served).ToList();
			Assert.Equal(new[] { "get-version-info", "login", "get-master", "get-doll-list", "get-parts-list", "get-team-list" },
				calls.Where(c => c != "get-payment-info").Take(6));
			Assert.NotEmpty(ModelManager.UserDataModel.doll_params);
		}

		[Fact]
		public void ALaterStartTakesTheMasterTablesFromTheCacheAndFetchesOnlyOneThatFailsItsHash()
		{
			Registered("テスト");
			StartUntilScene("RootMenu");

			// The server sends only the hashes to a client at its version: a cached table that no longer matches is asked for by name.
			System.IO.File.WriteAllText(MainSystem.SAVE_PATH + "mst_doll", "broken");
			EngineLoop.Reset();
			int served = Server.Served.Count;
			StartUntilScene("RootMenu");
			Assert.Equal(2, Server.Served.Skip(served).Count(c => c == "get-master"));
			Assert.NotEmpty(ModelManager.MasterDataModel.GetDolls());
		}
	}
}
