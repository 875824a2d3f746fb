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
		public void ASecondStartOnTheSameSaveFolderLogsTheSamePlayerBackInToAServerStartedAgain()
		{
			// The host's server keeps its players in a file in the save folder: a first run registers and takes the first day's bonus at home.
			var bonusChecked = typeof(Communication).GetField("_checkLoginBonus", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			string players = System.IO.Path.Combine(DataDir, "server-players.json");
			OwnServer(players);
			Registered("ミナ");
			bonusChecked.SetValue(null, false); // as each new process starts
			StartUntilScene("RootMenu");
			RunUntil(() => ModelManager.UserDataModel.user_param != null && ModelManager.UserDataModel.user_param.material01 == 600, 5000); // 500 and the bonus

			// A new run with a new server on that file: the same player, under the registered name, with no second first-day bonus.
			EngineLoop.Reset();
			bonusChecked.SetValue(null, false);
			var second = OwnServer(players);
			StartUntilScene("RootMenu");
			RunUntil(() => second.Served.Contains("get-login-bonus") && second.Served.Contains("get-user-data"), 5000);
			EngineLoop.RunFrames(30);
			Assert.Equal("ミナ", GameObject.Find("Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/UserName").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal(600, ModelManager.UserDataModel.user_param.material01);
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
