using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void StartChecksTheVersionThenOpensBootAtTheTermsForANewPlayer()
		{
			int served = Server.Served.Count;
			StartUntilScene("Boot");

			Assert.True(MainSystem.Loaded);
			Assert.Equal("get-version-info", Server.Served.Skip(served).First());
			Assert.Null(APIManager.Instance.Guid);
			RunUntil(() => GameObject.Find("Boot/RootUI/TermForUseDialog/RootDialog/Dialog") != null);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void AGuidSavedByOneRunIsReadBackByTheNext()
		{
			StartUntilScene("Boot");
			string name = null;
			ModelManager.SetCoroutine(APIManager.Instance.Login("テスト", r => name = r.guid));
			RunUntil(() => name != null);
			string guid = APIManager.Instance.Guid;
			Assert.False(string.IsNullOrEmpty(guid));

			EngineLoop.Reset();
			StartUntilScene("Boot");

			Assert.Equal(guid, APIManager.Instance.Guid);
		}
	}
}
