/*
 * Drives the game's service layer end to end through the engine loop and the local test server:
 * requests and their failure dialogs, the first-run registration, scene changes with their loading
 * view, sound fades and volumes, general dialogs, the login reset and asset-load errors. Each test
 * starts the game at a scene and acts through a manager call or a simulated tap. It then pumps
 * frames with RunUntil, Settle or RunSeconds until the expected state appears. Server.Served lists
 * request names in order, so tests take its count before an action and look only at the entries
 * after it. Static settings such as MainSystem.SERVER_API_URL and the master volumes outlive
 * restarts, so the tests that change them set them back before ending.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ServicesTests : GameTest
	{
		/// <summary>
		/// Hierarchy path prefixes for GameObject.Find; callers append a child path such as
		/// "TextScrollView/Viewport/Text" or a button group plus button such as "Warning/ButtonOk".
		/// </summary>
		const string SystemDialogBox = "Common/SystemDialog/RootDialog/Dialog/TextBox/";
		const string SystemDialogButtons = "Common/SystemDialog/RootDialog/Dialog/ButtonBox/";
		const string GeneralDialogBox = "Common/UI/GeneralDialog/RootDialog/Dialog/";

		/// <summary>
		/// xUnit builds a new instance for each test, so this runs before every test, after
		/// GameTest's constructor has run.
		/// </summary>
		public ServicesTests()
		{
			// Banners come from the same stand-in server (MainSystem derives this from the setting at start-up).
			MainSystem.RESOURCE_URL = Server.BaseUrl + "resource/";
		}

		/// <summary>Runs frames (with time for the network) until the condition holds or the frames run out.</summary>
		static void Settle(Func<bool> condition, int maxFrames)
		{
			// The condition is checked before each frame, so a condition that already holds runs
			// no frame; when the frames run out it just returns and leaves any assertion to the
			// caller.
			for (int i = 0; i < maxFrames && !condition(); i++)
			{
				EngineLoop.Frame();
				// The short sleep gives background network work real time to progress between
				// frames.
				Thread.Sleep(1);
			}
		}

		static void RunSeconds(float seconds)
		{
			// Rounds up so that at least the given time passes; for example, a 0.25 s delta turns
			// 0.6 s into ceil(2.4) = 3 frames.
			EngineLoop.RunFrames((int)Math.Ceiling(seconds / EngineLoop.DefaultDeltaTime));
		}

		static string TextAt(string path)
		{
			// Throws if nothing is found at the path or it has no Text component, which fails the
			// test at that point.
			return GameObject.Find(path).GetComponent<Text>().text;
		}

		static void Click(string path)
		{
			// Sends the click straight to the object's click handlers through ExecuteEvents, with
			// no raycast, so whatever covers the object does not matter.
			ExecuteEvents.Execute(GameObject.Find(path), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		}

		/// <summary>
		/// Both flags are required, so a dialog still running its transition does not yet count as
		/// shown.
		/// </summary>
		static bool Shown(DialogBase dialog) { return dialog.IsOpen && !dialog.IsExecuting; }

		static string ClosedPortUrl()
		{
			// Port 0 makes the system pick a free loopback port; stopping the listener frees it
			// again, so the URL points at a port where connections are refused and requests fail
			// at once.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return "http://" + IPAddress.Loopback + ":" + port + "/";
		}

		/// <summary>
		/// Target for setChangeWaitMethod, which is given the method by name; calls counts how many
		/// times the scene change invoked it.
		/// </summary>
		class ChangeListener : MonoBehaviour
		{
			public int calls;
			void OnLeave() { calls++; }
		}

		[Fact]
		public void FirstRunRegistersTheEnteredNameThenLoadsAndGoesHome()
		{
			StartUntilScene("Boot");
			var boot = UnityEngine.Object.FindObjectOfType<Boot>();
			var terms = GameObject.Find("Boot/RootUI/TermForUseDialog").GetComponent<GeneralDialog>();
			var nameDialog = UnityEngine.Object.FindObjectOfType<NameRegisterDialog>();
			RunUntil(() => Shown(terms));
			// Requests counted from here on are only those caused by accepting the terms and
			// registering the name.
			int served = Server.Served.Count;

			boot.OnTermForUseButton();
			RunUntil(() => Shown(nameDialog) && !terms.IsOpen);

			// An empty name is refused on the spot.
			nameDialog.OnClick_ButtonOk();
			RunUntil(() => Shown(SystemDialog.Instance));
			Assert.Equal(Defs.SystemDialogType.Warning, SystemDialog.Instance.CurrentType);
			Assert.Equal("名前を入力してください。", TextAt(SystemDialogBox + "TextScrollView/Viewport/Text"));
			Assert.True(Host.Player.Tap(SystemDialogButtons + "Warning/ButtonOk"));
			RunUntil(() => !SystemDialog.Instance.IsOpen);
			// An unchanged count shows that the empty name was refused without any request being
			// sent.
			Assert.Equal(served, Server.Served.Count);

			// The text is set directly on the InputField, and OK is called on the dialog
			// component, so no typing or tap is involved.
			nameDialog.GetComponentInChildren<InputField>().text = "はじめて";
			nameDialog.OnClick_ButtonOk();
			RunUntil(() => SceneManager.GetActiveScene().name == "RootMenu");

			// get-payment-info entries are filtered out, so the order check covers only the
			// remaining calls; the login must come first and occur once.
			var calls = Server.Served.Skip(served).Where(c => c != "get-payment-info").ToList();
			Assert.Equal(new[] { "login", "get-master", "get-doll-list", "get-parts-list", "get-team-list" }, calls.Take(5));
			Assert.Single(calls, "login");
			Assert.Equal("はじめて", ModelManager.UserDataModel.user_param.name);
			Assert.False(string.IsNullOrEmpty(APIManager.Instance.Guid));
			Assert.NotNull(CommonManager.getConnectParamList());
			// No "adv" in the history means the first run reached home without playing a story
			// scene.
			Assert.DoesNotContain("adv", SceneManager.History);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void NonZeroStatusesReachTheFailureCallbackOrTheirDialog()
		{
			StartUntilScene("Boot");
			bool paid = false, listed = false, migrated = false;
			System.Collections.Generic.Dictionary<string, object> failure = null;

			// A caller that handles failure itself gets the status; no dialog opens.
			ModelManager.SetCoroutine(APIManager.Instance.Payment("receipt", "signature", 1, r => paid = true, d => failure = d));
			RunUntil(() => failure != null);
			// Convert.ToInt64 accepts the status whatever numeric type the parsed reply gave it.
			Assert.Equal(1003L, Convert.ToInt64(failure["status"]));
			Assert.False(paid);
			// Checking IsExecuting as well rules out a dialog that is only partway through
			// opening.
			Assert.False(SystemDialog.Instance.IsOpen || SystemDialog.Instance.IsExecuting);

			// A failed transfer shows the server's message as a warning, closed by its button.
			ModelManager.SetCoroutine(APIManager.Instance.DataMigration(1, "WRONG", r => migrated = true));
			RunUntil(() => Shown(SystemDialog.Instance));
			Assert.Equal(Defs.SystemDialogType.Warning, SystemDialog.Instance.CurrentType);
			Assert.Equal("データ移行失敗", TextAt(SystemDialogBox + "ImageTitle/TextTitle"));
			Assert.Equal("IDまたはパスワードが正しくありません。", TextAt(SystemDialogBox + "TextScrollView/Viewport/Text"));
			Assert.True(Host.Player.Tap(SystemDialogButtons + "Warning/ButtonOk"));
			RunUntil(() => !SystemDialog.Instance.IsOpen && !SystemDialog.Instance.IsExecuting);
			Assert.False(migrated);

			// A request without a valid token (1003) shows the error, and its button goes back to the title.
			ModelManager.SetCoroutine(APIManager.Instance.GetDollList(r => listed = true));
			RunUntil(() => Shown(SystemDialog.Instance));
			Assert.Equal(Defs.SystemDialogType.UnknownError, SystemDialog.Instance.CurrentType);
			Assert.Equal("通信エラー：1003", TextAt(SystemDialogBox + "ImageTitle/TextTitle"));
			Assert.Equal("トークンが無効になっています", TextAt(SystemDialogBox + "TextScrollView/Viewport/Text"));
			Assert.False(listed);

			// History is cleared so that its first entry after the tap shows the first scene the
			// error button loads.
			int served = Server.Served.Count;
			SceneManager.History.Clear();
			Assert.True(Host.Player.Tap(SystemDialogButtons + "UnknownError/ButtonOk"));
			RunUntil(() => SceneManager.History.Contains("init"));
			RunUntil(() => SceneManager.GetActiveScene().name == "Boot");
			Assert.Equal("init", SceneManager.History.First());
			Assert.False(APIBase.IsCommunicationErrorWaiting);
			// Going back through init restarts the start-up, which asks for the version info
			// again.
			Assert.Contains("get-version-info", Server.Served.Skip(served));
		}

		[Fact]
		public void AConnectionErrorOpensTheRetryDialogAndRetryResendsTheRequest()
		{
			// The server out of reach at the start: the version check asks to retry and nothing goes on; the retry once it is back goes on to Boot.
			string serverUrl = MainSystem.SERVER_API_URL;
			MainSystem.SERVER_API_URL = ClosedPortUrl();
			LoadScene("init");
			RunUntil(() => SystemDialog.Instance != null && Shown(SystemDialog.Instance));
			Assert.Equal(Defs.SystemDialogType.Retry, SystemDialog.Instance.CurrentType);
			// Ten seconds with the dialog up must not move the start on by itself; only the button
			// does.
			RunSeconds(10);
			Assert.Equal("init", SceneManager.GetActiveScene().name);
			// Restored before the retry tap, so the resent request reaches the server.
			MainSystem.SERVER_API_URL = serverUrl;
			int served = Server.Served.Count;
			Assert.True(Host.Player.Tap(SystemDialogButtons + "Retry/ButtonRetry"));
			RunUntil(() => SceneManager.GetActiveScene().name == "Boot");
			Assert.Equal("get-version-info", Server.Served.Skip(served).First());
			Assert.False(SystemDialog.Instance.IsOpen);

			served = Server.Served.Count;
			UserDataModel.LoginResponse reply = null;
			MainSystem.SERVER_API_URL = ClosedPortUrl();
			ModelManager.SetCoroutine(APIManager.Instance.Login("リトライ", r => reply = r));
			RunUntil(() => Shown(SystemDialog.Instance));
			Assert.Equal(Defs.SystemDialogType.Retry, SystemDialog.Instance.CurrentType);
			Assert.Equal("通信エラー", TextAt(SystemDialogBox + "ImageTitle/TextTitle"));
			Assert.Null(reply);
			// Nothing was served because the closed port refused the connection.
			Assert.Equal(served, Server.Served.Count);

			MainSystem.SERVER_API_URL = serverUrl;
			Assert.True(Host.Player.Tap(SystemDialogButtons + "Retry/ButtonRetry"));
			RunUntil(() => reply != null && !SystemDialog.Instance.IsOpen);

			// Exactly one login reached the server, so the retry sent the request once.
			Assert.Equal(new[] { "login" }, Server.Served.Skip(served));
			Assert.Equal("リトライ", reply.user_param.name);
			Assert.Equal(reply.guid, APIManager.Instance.Guid);
			Assert.False(APIBase.IsCommunicationErrorWaiting);
		}

		[Fact]
		public void AfterAFailedRequestWithOthersQueuedLaterRequestsStillGoThrough()
		{
			StartUntilScene("Boot");
			string serverUrl = MainSystem.SERVER_API_URL;

			MainSystem.SERVER_API_URL = ClosedPortUrl();
			// All four requests fail against the closed port; Settle waits up to 600 frames for
			// the manager to report no connection in progress.
			for (int i = 0; i < 4; i++)
				ModelManager.SetCoroutine(APIManager.Instance.GetVersionInfo(r => { }));
			Settle(() => !APIManager.Instance.IsConnect(), 600);

			MainSystem.SERVER_API_URL = serverUrl;
			int served = Server.Served.Count;
			bool answered = false;
			ModelManager.SetCoroutine(APIManager.Instance.GetVersionInfo(r => answered = true));
			RunUntil(() => answered, 600);
			// The only request served is the new one, so none of the four failed requests is
			// resent after the server comes back.
			Assert.Equal(new[] { "get-version-info" }, Server.Served.Skip(served));
		}

		[Fact]
		public void ASceneChangeWaitsForItsListenersShowsTheLoadingViewAndKeepsOneCommonScene()
		{
			StartUntilScene("Boot");
			string guid = null;
			ModelManager.SetCoroutine(APIManager.Instance.Login("テスト", r => guid = r.guid));
			// Waits until the login and any scene change it started have finished before the
			// change under test begins.
			RunUntil(() => guid != null && !SceneChangeManager.SceneChanging);
			var manager = SceneChangeManager.Instance;
			// The common scene's event system.
			var eventSystem = GameObject.Find("Common/EventSystem").GetComponent<EventSystem>();
			// The event system may still be off from an earlier change; waiting for it makes the
			// disabled check below meaningful.
			RunUntil(() => eventSystem.enabled);
			var listener = MakeComponent<ChangeListener>("Listener");
			SceneManager.History.Clear();

			// Registered before the change starts, so the change invokes OnLeave and then holds.
			manager.setChangeWaitMethod(listener.gameObject, "OnLeave");
			manager.startChangeScene(SceneChangeManager.TITLE_SCENE, SceneChangeManager.LoadingType.Image);
			// Input is switched off inside the startChangeScene call itself, before any frame
			// runs.
			Assert.False(eventSystem.enabled);
			Assert.True(SceneChangeManager.SceneChanging);
			// A second request while one is under way is ignored, and the pending target stays the
			// title scene.
			manager.startChangeScene("DollList");
			Assert.Equal(SceneChangeManager.TITLE_SCENE, manager.m_next_scene_name);

			// The switch holds until the registered object reports back; taps come back after half a second.
			RunSeconds(1f);
			Assert.Equal(1, listener.calls);
			Assert.Equal("Boot", SceneManager.GetActiveScene().name);
			Assert.True(eventSystem.enabled);
			Assert.False(manager.imageLoadingBg.gameObject.activeSelf);

			// waitBreak releases the hold that the registered listener set, so the change goes
			// ahead.
			manager.waitBreak();
			RunUntil(() => SceneManager.GetActiveScene().name == SceneChangeManager.TITLE_SCENE);
			Assert.True(manager.imageLoadingBg.gameObject.activeSelf);
			Assert.StartsWith("loading_", manager.imageLoadingBg.sprite.name);
			RunUntil(() => !manager.imageLoadingBg.gameObject.activeSelf, 120);
			Assert.Null(manager.imageLoadingBg.sprite);
			Assert.False(SceneChangeManager.SceneChanging);
			// The change passes through the "empty" scene before the target, and nothing else was
			// loaded.
			Assert.Equal(new[] { "empty", SceneChangeManager.TITLE_SCENE }, SceneManager.History);
			// Only one SceneChangeManager exists afterwards, so the common scene was not loaded a
			// second time.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<SceneChangeManager>());
			Assert.Same(eventSystem, EventSystem.current); // kept, as the common scene's other objects
			Assert.Null(GameObject.Find("CommonLoader"));

			// A switch with a loading wait keeps the view up until the new scene ends it.
			manager.startChangeScene("TitleMenu", SceneChangeManager.LoadingType.Default, true);
			RunUntil(() => !SceneChangeManager.SceneChanging);
			// Two seconds after SceneChanging ends, the view is still up, so only EndNowLoading
			// hides it.
			RunSeconds(2f);
			Assert.True(manager.imageLoadingBg.gameObject.activeSelf);
			manager.EndNowLoading();
			RunSeconds(1f);
			Assert.False(manager.imageLoadingBg.gameObject.activeSelf);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void BgmFadesToItsVolumeAndSePlaysByNumberOncePerFrame()
		{
			// The finally block puts the static sound settings back, because they survive
			// EngineLoop.Reset into later tests.
			try
			{
				StartUntilScene("Boot");
				RunUntil(() => LoadAssetBundleManager.Instance.isInitialize);
				bool loaded = false;
				SoundManager.SetCoroutine(LoadBoth());
				// Loads in sequence, because each yield waits on the coroutine that SetCoroutine
				// returns before the next load starts.
				System.Collections.IEnumerator LoadBoth()
				{
					yield return SoundManager.SetCoroutine(SoundManager.Instance.LoadBGM(BgmNo.bgm002));
					yield return SoundManager.SetCoroutine(SoundManager.Instance.LoadSE(SeNo.se003));
					loaded = true;
				}
				RunUntil(() => loaded);
				var bgm = GameObject.Find("Common/SoundManager/BGMChannelPrimary").GetComponent<AudioSource>();
				var se = GameObject.Find("Common/SoundManager/SEChannel").GetComponents<AudioSource>();

				// With these arguments the track starts near silence, is between 0.3 and 0.5 at
				// half a second, and reaches 0.8 after about a second.
				SoundManager.PlayBGM(BgmNo.bgm002, 0, 1f, 0f, 0.8f);
				Assert.True(bgm.isPlaying);
				Assert.Equal("bgm002", bgm.clip.name);
				Assert.InRange(bgm.volume, 0f, 0.05f);
				RunSeconds(0.5f);
				Assert.InRange(bgm.volume, 0.3f, 0.5f);
				RunSeconds(0.6f);
				Assert.Equal(0.8f, bgm.volume, 3);

				// A newer fade takes over from one under way; the master volume scales the track.
				SoundManager.FadeBGM(1f, 0f);
				RunSeconds(0.3f);
				SoundManager.FadeBGM(0.5f, 0.5f);
				RunSeconds(1.2f);
				// The first fade is cut off after 0.3 s, and the second ends at 0.5 within the 1.2
				// s that follow.
				Assert.Equal(0.5f, bgm.volume, 3);
				SoundManager.MasterBGMVolume = 0.5f;
				EngineLoop.Frame();
				// The master volume multiplies the track volume: 0.5 × 0.5 = 0.25, applied on the
				// next frame.
				Assert.Equal(0.25f, bgm.volume, 3);

				SoundManager.PlaySE(SeNo.se003);
				SoundManager.PlaySE(SeNo.se003, 0, 1, false, true);
				var playing = se.Where(s => s.clip != null && s.clip.name == "se003").ToList();
				// The second call for the same number in the same frame does not start another
				// source.
				Assert.Single(playing);
				Assert.Equal(0.7f, playing[0].volume, 3);

				// A new frame, so the next play is not merged with this frame's play.
				EngineLoop.Frame();
				SoundManager.SEOnOff();
				SoundManager.PlaySE(SeNo.se003);
				// While SE is switched off, PlaySE leaves every source without a clip; the second
				// SEOnOff switches it back on.
				Assert.DoesNotContain(se, s => s.clip != null);
				SoundManager.SEOnOff();
				SoundManager.PlaySE(SeNo.se003);
				Assert.Single(se, s => s.clip != null && s.clip.name == "se003");

				// Volumes are saved and read back at the next start.
				SoundManager.MasterSEVolume = 0.3f;
				SoundManager.saveVolumeData();
				// Set to 1 after saving, so reading 0.3 after the restart shows the value came
				// from the save and not from memory.
				SoundManager.MasterSEVolume = 1f;
				EngineLoop.Reset();
				StartUntilScene("Boot");
				Assert.Equal(0.3f, SoundManager.MasterSEVolume, 3);
				Assert.Equal(0.5f, SoundManager.MasterBGMVolume, 3);
			}
			finally
			{
				SoundManager.isSEOn = true;
				SoundManager.MasterBGMVolume = SoundManager.MasterSEVolume = 1f;
			}
		}

		[Fact]
		public void GeneralDialogButtonsCallTheActionsOfTheDialogShown()
		{
			StartUntilScene("Boot");
			var dialog = UIManager.Instance.dialogGeneral;
			var pressed = new System.Collections.Generic.List<int>();

			// The first argument picks the button layout: 1 gives the yes/no pair, 0 the single
			// OK, as the clicked paths show.
			UIManager.OpenDialog(1, "削除しますか？", b => pressed.Add(b), true);
			Assert.Equal("削除しますか？", TextAt(GeneralDialogBox + "TextBox/TextScrollView/Viewport/Text"));
			Click(GeneralDialogBox + "ButtonBox/YesNo/ButtonYes");
			RunUntil(() => !dialog.IsOpen && !dialog.IsExecuting);

			UIManager.OpenDialog(1, "削除しますか？", b => pressed.Add(b + 10), true);
			Click(GeneralDialogBox + "ButtonBox/YesNo/ButtonNo");
			RunUntil(() => !dialog.IsOpen && !dialog.IsExecuting);

			// An OK dialog after a yes/no one: OK answers 1, and its close button only closes.
			UIManager.OpenDialog(0, "完了しました", b => pressed.Add(b + 20), false);
			Assert.Null(GameObject.Find(GeneralDialogBox + "ButtonBox/YesNo"));
			Click(GeneralDialogBox + "ButtonClose");
			RunUntil(() => !dialog.IsOpen && !dialog.IsExecuting);
			UIManager.OpenDialog(0, "完了しました", b => pressed.Add(b + 30), false);
			Click(GeneralDialogBox + "ButtonBox/Ok/ButtonOk");
			RunUntil(() => !dialog.IsOpen && !dialog.IsExecuting);

			// Yes answered 2 and No 3 (seen as 13); the close button added nothing, and OK
			// answered 1 (seen as 31).
			Assert.Equal(new[] { 2, 13, 31 }, pressed);
		}

		[Fact]
		public void TheLoginErrorButtonForgetsTheGuidSoTheNextStartRegistersAgain()
		{
			StartUntilScene("Boot");
			string guid = null;
			ModelManager.SetCoroutine(APIManager.Instance.Login("テスト", r => guid = r.guid));
			RunUntil(() => guid != null);

			SystemDialog.Instance.OpenLoginInvalidId();
			RunUntil(() => Shown(SystemDialog.Instance));
			Assert.Equal("ログインエラー", TextAt(SystemDialogBox + "ImageTitle/TextTitle"));
			Assert.True(Host.Player.Tap(SystemDialogButtons + "LoginInvalidId/ButtonOk"));
			// The guid is already cleared when the tap returns, with no frame run.
			Assert.Null(APIManager.Instance.Guid);

			EngineLoop.Reset();
			StartUntilScene("Boot");
			// After the restart the guid is still empty, so Boot shows the terms dialog again as
			// it does for a new player.
			Assert.Null(APIManager.Instance.Guid);
			RunUntil(() => GameObject.Find("Boot/RootUI/TermForUseDialog/RootDialog/Dialog") != null);
		}

		[Fact]
		public void AMissingPrefabAsksToRetry()
		{
			StartUntilScene("Boot");
			var assets = LoadAssetBundleManager.Instance;
			RunUntil(() => assets.isInitialize);
			// Enabled before the load, so the load of the missing prefab opens the retry dialog,
			// and the callback never receives a prefab.
			assets.SetErrorEnable();
			GameObject prefab = null;

			assets.StartCoroutine(assets.LoadPrefab("dialog", "NoSuchPrefab", p => prefab = p));
			RunUntil(() => Shown(SystemDialog.Instance));
			Assert.Equal(Defs.SystemDialogType.Retry, SystemDialog.Instance.CurrentType);
			Assert.Null(prefab);
		}
	}
}
