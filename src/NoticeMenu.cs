/*
 * Lists the user's notices: the newsData property reads UserDataModel on every access and turns a
 * null array into an empty one, Start sizes the infinite scroll to that count, and rows pull
 * entries back through GetNoticeData. OpenDialog records a notice as read before opening its page.
 */
using System.Collections;
using System;

//*******************************
//おしらせの閲覧履歴データ
//*******************************
[Serializable]
public class NewsBrowsingHistoryData
{
	public int[] ids = null;
}

public class NoticeMenu : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField]
	private InfiniteScroll _infiniteScroll = null;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject _scrollBar = null;

	private UserDataModel.NewsData[] newsData
	{
		get
		{
			return ModelManager.UserDataModel.news_data ?? new UserDataModel.NewsData[0];
		}
	}

	private void Awake()
	{
		if (UIManager.Instance != null) {
			UIManager.Instance.commonHeader.SetSceneTitle ("お知らせ");
			UIManager.Instance.commonHeader.SetBackScene ("RootMenu");
		}
		if (_scrollBar != null) {
			_scrollBar.SetActive(false);
		}
	}
	
	private IEnumerator Start()
	{
		if (newsData.Length > 0) {
			if (_scrollBar != null) {
				_scrollBar.SetActive(true);
			}
			// The scroll bar is shown and the scroll initialized only when notices exist, so an
			// empty list leaves both as Awake set them.
			_infiniteScroll.InitItems (newsData.Length, null);
		}

		yield break;
	}


	// データを取得
	public UserDataModel.NewsData GetNoticeData(int count)
	{
		if (count < 0 || count >= newsData.Length) {
			return null;
		}
		return newsData[count];
	}

	// データに応じてWebViewを開く
	public void OpenDialog(UserDataModel.NewsData data)
	{
		// The read mark is recorded first, even when file is empty and no page opens.
		ModelManager.UserDataModel.BrowseNews (data.news_id);

		string transition = data.transition ?? string.Empty;
		string buttonText = data.button_text ?? string.Empty;
		string file = data.file;
		
		if (!string.IsNullOrEmpty (file)) {
			// The page address is WEBVIEW_URL with file appended; transition and button text
			// arrive as empty strings when missing.
			UIManager.Instance.commonWebView.WebViewOpen(Defs.WebViewType.News, transition, buttonText, MainSystem.WEBVIEW_URL + file, Defs.BgType.Black);
		}
	}
}
