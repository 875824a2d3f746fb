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
			StartUntilScene("Boot");
			string guid = null;
			ModelManager.SetCoroutine(APIManager.Instance.Login("テスト", r => guid = r.guid));
			RunUntil(() => guid != null);
			EngineLoop.Reset();
			int served = Server.Served.Count;

			StartUntilScene("RootMenu");

			var calls = Server.Served.Skip(served).ToList();
			Assert.Equal(new[] { "get-version-info", "login", "get-master", "get-doll-list", "get-parts-list", "get-team-list" },
				calls.Where(c => c != "get-payment-info").Take(6));
			Assert.NotEmpty(ModelManager.UserDataModel.doll_params);
		}
	}
}
