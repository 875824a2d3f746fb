/*
 * Checks the start-up from the init scene: the version request comes first, a new player lands at
 * Boot's terms dialog, the version data can stop the start at an update dialog or a maintenance
 * page, and a guid saved by one run is read back by the next. OwnServer gives a test its own
 * server with chosen version data, and EngineLoop.Reset ends a run, so the next start only has
 * what was saved.
 */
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
			// The count is taken before the start, so the first request the start makes can be
			// picked out.
			int served = Server.Served.Count;
			StartUntilScene("Boot");

			Assert.True(MainSystem.Loaded);
			Assert.Equal("get-version-info", Server.Served.Skip(served).First());
			Assert.Null(APIManager.Instance.Guid);
			RunUntil(() => GameObject.Find("Boot/RootUI/TermForUseDialog/RootDialog/Dialog") != null);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void TheVersionCheckStopsTheStartAtTheAppUpdateDialogOrTheMaintenancePageAsTheServersDataSays()
		{
			// A required version above the client's 1.6.3: the app-update dialog, and the start goes no further.
			var server = OwnServer(null, "version.json", "{\"required_version\":\"1.7.0\",\"maintenance\":0}");
			LoadScene("init");
			var dialog = SystemDialog.Instance;
			RunUntil(() => dialog.IsOpen && dialog.transform.Find("RootDialog/Dialog/TextBox/ImageTitle/TextTitle").GetComponent<UnityEngine.UI.Text>().text == "アプリ更新");
			// Sixty more frames show that the start has stopped, not that it is merely slow.
			EngineLoop.RunFrames(60);
			Assert.False(MainSystem.Loaded);
			Assert.Equal(new[] { "get-version-info" }, server.Served);

			// The maintenance flag set: the maintenance page.
			EngineLoop.Reset();
			server = OwnServer(null, "version.json", "{\"required_version\":\"1.6.3\",\"maintenance\":1}");
			LoadScene("init");
			RunUntil(() => UnityEngine.Object.FindObjectsOfType<UniWebView>().Any(v => v.url != null && v.url.Contains("maintenance.html")));
			Assert.False(MainSystem.Loaded);
			Assert.Equal(new[] { "get-version-info" }, server.Served);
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

			// The same guid after the reset, so it was read back from saved data.
			Assert.Equal(guid, APIManager.Instance.Guid);
		}
	}
}
