/*
 * Shows a UniWebView fitted over a UI panel. Load parents this object, creates or reuses the web
 * view, and derives screen insets from the parent RectTransform's corners before showing the page.
 * WebViewClose hides the view and destroys the object. If the view asks to close, the reference is
 * dropped, and a failed load keeps its error message.
 */
using UnityEngine;

public class WebViewPanel : MonoBehaviour {

	private UniWebView _webView;
	private string _errorMessage;
	private Canvas _parentCanvas = null;

	public void Load( Canvas parentCanvas, Transform parent  , string url ) {
		// Must be set before the inset calculation, which reads this canvas's worldCamera and the
		// parent assigned next.
		_parentCanvas = parentCanvas;
		this.transform.parent = parent;
		this.transform.localScale = Vector3.one; 
		this.transform.position = Vector3.zero;

		_webView = GetComponent<UniWebView>();
		// Handlers are attached only when the component is newly added; a component already
		// present gets none here.
		if (_webView == null) {
			_webView = gameObject.AddComponent<UniWebView>();
			_webView.OnReceivedMessage += OnReceivedMessage;
			_webView.OnLoadComplete += OnLoadComplete;
			_webView.OnWebViewShouldClose += OnWebViewShouldClose;
		}
		_webView.backButtonEnable = false;

		// キャッシュを削除
		_webView.CleanCache();
		_webView.SetShowSpinnerWhenLoading(false);

		// WebView の inset 値のセット
		_webView.insets =  InsetsForScreenOreitation ();

		_webView.url = url;
		_webView.Load();
		_webView.Show( false , UniWebViewTransitionEdge.None , 0.4f , null );
	}

	public void WebViewClose() {
		if (_webView == null) return;

		_webView.Hide( false , UniWebViewTransitionEdge.None , 0.4f , null );
		_webView.OnReceivedMessage -= OnReceivedMessage;
		_webView.OnLoadComplete -= OnLoadComplete;
		_webView.OnWebViewShouldClose -= OnWebViewShouldClose;
		// The reference is nulled so that a second call returns early.
		Destroy (gameObject);
		_webView = null;
	}

	void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
	}
		
	void OnLoadComplete(UniWebView webView, bool success, string errorMessage) {
		if (success) {
		} else {
			_errorMessage = errorMessage;
		}
	}

	bool OnWebViewShouldClose(UniWebView webView) {
		// Only the view this panel owns may close; the reference is dropped but the GameObject
		// stays.
		if (webView == _webView) {
			_webView = null;
			return true;
		}
		return false;
	}

	UniWebViewEdgeInsets InsetsForScreenOreitation() {

		Vector3 [] worldCorners = new Vector3[4];
		transform.parent.gameObject.GetComponent<RectTransform> ().GetWorldCorners (worldCorners);

		// Corners 0 and 2 are bottom-left and top-right. Because screen Y grows upward, top is
		// measured down from the screen height. For example, a height of 1080 with max.y of 900
		// gives a top inset of 180.
		Vector3 min = _parentCanvas.worldCamera.WorldToScreenPoint(worldCorners[0]);
		Vector3 max = _parentCanvas.worldCamera.WorldToScreenPoint(worldCorners[2]);
		// Top
		var top = (int)(UniWebViewHelper.screenHeight - max.y);
		var bottom = (int)min.y;
		var left = (int)min.x;
		var right = (int)(UniWebViewHelper.screenWidth - max.x);
		Debug.Log( "==SKD InsetsForScreenOreitation UniWebViewHelper.screenHeight=" + UniWebViewHelper.screenHeight );
		Debug.Log( "==SKD InsetsForScreenOreitation UniWebViewHelper.screenWidth=" + UniWebViewHelper.screenWidth );
		Debug.Log( "==SKD InsetsForScreenOreitation min.x=" + min.x );
		Debug.Log( "==SKD InsetsForScreenOreitation min.y=" + min.y );
		Debug.Log( "==SKD InsetsForScreenOreitation max.x=" + max.x );
		Debug.Log( "==SKD InsetsForScreenOreitation max.y=" + max.y );
		Debug.Log( "==SKD InsetsForScreenOreitation top=" + top );
		Debug.Log( "==SKD InsetsForScreenOreitation bottom=" + bottom );
		Debug.Log( "==SKD InsetsForScreenOreitation left=" + left );
		Debug.Log( "==SKD InsetsForScreenOreitation right=" + right );
		return new UniWebViewEdgeInsets(top, left, bottom, right);

	}
}
