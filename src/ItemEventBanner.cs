/*
 * Banner cell for a scrolling list: it shows the image of one entry from an EventBannerList found
 * three parents up, and wires its button to open that entry's news_url.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemEventBanner : InfiniteItemBase
{
	// バナー一覧情報
	private EventBannerList _eventBanner;
	// ボタン
	private Button _button;
	// バナー画像
	private Image _banner;
	UnityAction _buttonAction;

	private void Awake()
	{
		// Assumes the cell sits exactly three levels below the object that holds EventBannerList.
		this._eventBanner = this.transform.parent.parent.parent.GetComponent<EventBannerList>();
		this._banner = this.GetComponent<Image>();
		this._button = this.GetComponent<Button>();
	}

	public override void UpdateItem(int count)
	{
		if(this._banner==null) return;

		this._banner.sprite = this._eventBanner.bannerInfo[count].image;

		// Removes the listener added by the previous UpdateItem call, so a click runs only the
		// action for the current entry.
		if (_buttonAction != null)
		{
			this._button.onClick.RemoveListener(this._buttonAction);
		}
		_buttonAction = () =>
			{
                // The URL is read at click time. An empty one does nothing, one starting with
                // "http" opens outside the app, and any other value is appended to
                // MainSystem.WEBVIEW_URL and shown in the in-app web view.
                if(this._eventBanner.bannerInfo[count].news_url.Length > 0)
                {
                    if(this._eventBanner.bannerInfo[count].news_url.StartsWith("http"))
                    {
                        Application.OpenURL(this._eventBanner.bannerInfo[count].news_url);
                    }
                    else
                    {
                        UIManager.Instance.commonWebView.WebViewOpen(
                            Defs.WebViewType.None, string.Empty, string.Empty,
                            MainSystem.WEBVIEW_URL + this._eventBanner.bannerInfo[count].news_url,
                            Defs.BgType.Black
                            );
                    }
                }
			};
		this._button.onClick.AddListener(_buttonAction);
	}
}
