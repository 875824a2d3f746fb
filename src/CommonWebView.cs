/*
 * Shows a web page inside a dialog. WebViewOpen hides every frame, picks one of the webViewParents
 * frames, sets up the dialog through the base class Set and SetWH, and closes any panel still
 * open. It then instantiates a fresh WebViewPanel prefab into the chosen frame and loads a URL
 * with a time stamp before calling Open. The panel currently shown is kept in _myWebview, which
 * WebViewClose and the pause handler use to close both the panel and the dialog. When a next scene
 * is given, the OK button closes the view and starts the scene change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// WebView管理クラス
/// </summary>
public class CommonWebView : GeneralDialog {
	public enum WebViewSize{
		type0 = 0,
		type1,
		type2,
	}

    /// <summary>
    /// 生成するWebViewパネルのプレハブ
    /// </summary>
    [SerializeField]
    WebViewPanel webViewPanel;

    /// <summary>
    /// 親キャンバス
    /// </summary>
    [SerializeField]
    Canvas parentCanvas;

    /// <summary>
		/// WebViewの親フレーム
    /// </summary>
    [SerializeField]
	Transform[] webViewParents;

    /// <summary>
    /// 現在開いているウインドウ
    /// </summary>
    WebViewPanel _myWebview;


    /// <summary>
    /// 開始時処理
    /// </summary>
	void Start()
	{
		SetHeaderMove(false);
		foreach (Transform PartsWebView in webViewParents) {
			// Every frame's background is set to white and hidden at start, so each frame needs an
			// Image component or this line throws.
			PartsWebView.gameObject.GetComponent<Image> ().color = Color.white;
			PartsWebView.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// WebView表示
	/// </summary>
	/// <param name="type">WebViewの種類</param>
	/// <param name="nextScene">Nextシーン名</param>
	/// <param name="nextStr">ボタンの文字列</param>
	/// <param name="url">URL</param>
	/// <param name="backType">背景の種類</param>
	public void WebViewOpen(Defs.WebViewType type, string nextScene = "", string nextStr = "", string url = "", Defs.BgType backType = Defs.BgType.Black)
	{
		// Frames are hidden again on each open so that only the frame picked below ends up active.
		foreach (Transform PartsWebView in webViewParents)
		{
			PartsWebView.gameObject.SetActive(false);
		}

		// NextSceneが指定されたときに実行するアクション
		UnityAction nextSceneAction = null;
		// ok ボタンを非表示
		HideAllButton();
		// 親フレーム
		Transform frameParent = webViewParents[0];
		// 親フレームのUIサイズを初期化
		RectTransform rectTransform = frameParent.GetComponent (typeof(RectTransform)) as RectTransform;
		// Frame 0 is the default and is reset to 902 by 540 on every call, even when frame 1 ends
		// up being used.
		rectTransform.sizeDelta = new Vector2 (902f, 540f);
		// A non-empty nextScene shows the OK button, wires it to close the view and change scene,
		// and switches to frame 1, which is 112 units shorter at 428; webViewParents needs at
		// least two entries in that case.
		if (nextScene.Length > 0)
		{
			ShowOkButton();
			nextSceneAction = () => {
				WebViewClose();
				SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(nextScene,SceneChangeManager.LoadingType.Image,false,true);
			};
			frameParent = webViewParents[1];
			rectTransform = frameParent.GetComponent (typeof(RectTransform)) as RectTransform;
			rectTransform.sizeDelta = new Vector2 (902f, 428f);
		}

		float W = 960.0f;
		float H = 600f;

		// ウィンドウタイプごとに設定するパラメータを変更
		switch (type)
		{
		case Defs.WebViewType.Help:
			// Every case, including default, makes the same Set call and the same 960 by 600 size,
			// so all types look alike apart from their URL.
			Set(string.Empty, string.Empty, TextAnchor.MiddleCenter, nextStr, string.Empty, nextSceneAction, null);
			SetWH(W, H);
			break;
		case Defs.WebViewType.HomeNews:
			Set(string.Empty, string.Empty, TextAnchor.MiddleCenter, nextStr, string.Empty, nextSceneAction, null);
			SetWH(W, H);
			break;
		case Defs.WebViewType.Maintenance:
			Set(string.Empty, string.Empty, TextAnchor.MiddleCenter, nextStr, string.Empty, nextSceneAction, null);
			SetWH(W, H);
			break;
		case Defs.WebViewType.Notation:
			Set(string.Empty, string.Empty, TextAnchor.MiddleCenter, nextStr, string.Empty, nextSceneAction, null);
			SetWH(W, H);
			break;
		case Defs.WebViewType.Settlement:
			Set(string.Empty, string.Empty, TextAnchor.MiddleCenter, nextStr, string.Empty, nextSceneAction, null);
			SetWH(W, H);
			break;
		case Defs.WebViewType.TermForUse:
			Set(string.Empty, string.Empty, TextAnchor.MiddleCenter, nextStr, string.Empty, nextSceneAction, null);
			SetWH(W, H);
			break;
		case Defs.WebViewType.ShopCampaign:
			Set(string.Empty, string.Empty, TextAnchor.MiddleCenter, nextStr, string.Empty, nextSceneAction, null);
			SetWH(W, H);
			break;
		case Defs.WebViewType.Town:
			Set(string.Empty, string.Empty, TextAnchor.MiddleCenter, nextStr, string.Empty, nextSceneAction, null);
			SetWH(W, H);
			break;
		case Defs.WebViewType.News:
			Set(string.Empty, string.Empty, TextAnchor.MiddleCenter, nextStr, string.Empty, nextSceneAction, null);
			SetWH(W, H);
			break;
		default:
			Set(string.Empty, string.Empty, TextAnchor.MiddleCenter, nextStr, string.Empty, nextSceneAction, null);
			SetWH(W, H);
			break;
		}

        frameParent.gameObject.SetActive(true);

        // WEB管理機存在してたら、WEBページを閉じます。
        if ( _myWebview != null )
        {
            // Only the previous panel is closed here; the dialog itself stays and is shown again
            // by Open below.
            _myWebview.WebViewClose();
        }

        // URLを設定
        string path = string.Empty;
        if ( url.Length > 0 )
        {
            path = url;
        }
        else
        {
            // An explicit url wins; otherwise the address registered for this type in
            // Defs.WebViewURL is used.
            path = Defs.WebViewURL[type];
        }
        // キャッシュ回避のためタイムスタンプを付与
        path = path + "?ts=" + System.DateTime.Now.ToString( "yyyyMMddhhmmss" );

        // WebPanelの生成
        _myWebview = Instantiate(webViewPanel.gameObject).GetComponent<WebViewPanel>();
        // Webの情報を登録
        _myWebview.Load( parentCanvas, frameParent, path );

        // 表示
        Open( backType, true );
    }

    /// <summary>
    /// WebView表示を閉じる<br />
    /// </summary>
    public void WebViewClose()
    {
        // 開いているウインドウがあったら閉じる
        if ( _myWebview != null )
        {
            _myWebview.WebViewClose();
            // The dialog is closed only when a panel exists, so calling this before any open does
            // nothing.
            Close();
        }
    }

    /// <summary>
    /// Scene等に遷移する時も、NATIVEのWEBViewが残るため、WEB表示中にシーンが遷移した場合頑張ってみます
    /// </summary>
    /// <param name="pause">Pause時はtrueの模様</param>
    void OnApplicationPause( bool pause )
    { 
        // Only the pause event (true) closes the view; resuming does nothing here.
        if ( pause )
        {
            if ( this.gameObject != null )
            {
                WebViewClose();
            }
        }
    }
}
