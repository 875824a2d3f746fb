using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 起動処理（"init" シーンに置かれ、起動時と "init" へ戻るたびに初期化する）
/// 接続先は設定 GAME_SERVER_URL（末尾 "/"）で指定する
/// </summary>
public class MainSystem : SingletonMonoBehaviour<MainSystem>
{
	/// <summary>	接続先サーバー（設定 GAME_SERVER_URL）. </summary>
	public static string SERVER_API_URL = ServerUrl();
	/// <summary>	バナー等のリソース. </summary>
	public static string RESOURCE_URL = SERVER_API_URL + "resource/";
	/// <summary>	WebView で開くページ（Defs.WebViewURL より先に決まっていること）. </summary>
	public static string WEBVIEW_URL = SERVER_API_URL + "webview/";
	/// <summary>	アプリストア. </summary>
	public static string APPLICATION_STORE_URL = SERVER_API_URL + "store/";

	/// <summary>	セーブデータの保存先. </summary>
	public static string SAVE_PATH { get { return Application.persistentDataPath + "/"; } }

	/// <summary>	起動処理が終わったか. </summary>
	public static bool Loaded { get; private set; }

	static string ServerUrl()
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(url)) url = "http://127.0.0.1:8080/";
		return url.EndsWith("/") ? url : url + "/";
	}

	protected override void initOnAwake()
	{
		Loaded = false;
	}

	/// <summary>
	/// 起動：モデルの用意、保存済みユーザーの読み込み、バージョン確認
	/// </summary>
	IEnumerator Start()
	{
		if (ModelManager.Instance == null)
		{
			new GameObject("ModelManager").AddComponent<ModelManager>();
		}

		// 保存済みの guid を読む（無ければ Boot で新規登録）
		APIManager.Instance.LoadUserId();

		bool checkedVersion = false;
		yield return ModelManager.SetCoroutine(APIManager.Instance.GetVersionInfo((MasterDataModel.VersionInfoParam info) => {
			checkedVersion = true;
		}));

		// アップデート・メンテナンス時はダイアログのまま先へ進まない
		if (checkedVersion)
		{
			Loaded = true;
		}
	}

	/// <summary>
	/// get-version-info がアップデート(1005)・メンテナンス(1008)を返した時の処理
	/// </summary>
	public void ServerInfoSet()
	{
		int status = 0;
		if (APIBase.statusDic != null && APIBase.statusDic.ContainsKey("status"))
		{
			status = Convert.ToInt32(APIBase.statusDic["status"]);
		}

		if (status == 1005)
		{
			SystemDialog.Instance.OpenAppUpdate();
		}
		else if (status == 1008)
		{
			SystemDialog.Instance.OpenMainteNance();
		}
	}

	/// <summary>
	/// 解像度の変更（横幅、-1 で元に戻す）
	/// </summary>
	public static void SetResolution(int width)
	{
		if (defaultWidth == 0)
		{
			defaultWidth = Screen.width;
			defaultHeight = Screen.height;
		}
		if (width < 0)
		{
			Screen.SetResolution(defaultWidth, defaultHeight, true);
			return;
		}
		Screen.SetResolution(width, defaultHeight * width / defaultWidth, true);
	}
	static int defaultWidth;
	static int defaultHeight;
}
