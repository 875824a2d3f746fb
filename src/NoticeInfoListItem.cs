/*
 * Fills one row of an infinite scroll list with a notice: for row count it fetches that entry from
 * NoticeMenu and shows its type icon, date, title and an unread marker, hiding every part when no
 * entry exists. A click clears the marker and hands the entry back to NoticeMenu to open.
 */
using System;

public class NoticeInfoListItem : InfiniteItemBase
{
	[UnityEngine.SerializeField]
	private NoticeMenu _notice = null;

	[UnityEngine.SerializeField]
	private UnityEngine.UI.Image _messageIcon = null;

	[UnityEngine.SerializeField]
	private UnityEngine.UI.Text _dateText = null;

	[UnityEngine.SerializeField]
	private UnityEngine.UI.Text _titleText = null;

	[UnityEngine.SerializeField]
	private UnityEngine.UI.Image _unreadIcon = null;

	[UnityEngine.SerializeField]
	private UnityEngine.Sprite[] _iconSprites = null;

	private UserDataModel.NewsData _newsData = null;

	public override void UpdateItem (int count)
	{
		base.UpdateItem (count);
		// The entry is kept in _newsData so OnClick opens the one last shown; GetNoticeData
		// returns null for an out-of-range count, which takes the hide-everything branch.
		_newsData = _notice.GetNoticeData (count);
		setNoticeInfo (_newsData);
	}

	// お知らせデータのセットアップ
	private void setNoticeInfo(UserDataModel.NewsData data)
	{
		if (data == null) {
			// データが無い場合
			if (_messageIcon != null) { _messageIcon.gameObject.SetActive(false); }
			if (_dateText != null) { _dateText.gameObject.SetActive(false); }
			if (_titleText != null) { _titleText.gameObject.SetActive(false); }
			if (_unreadIcon != null) { _unreadIcon.gameObject.SetActive(false); }
		} else {
			if (_messageIcon != null) {
				// news_type is used directly as an index into _iconSprites; with three sprites, a
				// type of 3 or -1 gets null and the icon is hidden.
				UnityEngine.Sprite sprite = getIconSprite(data.news_type);
				if (sprite) {
					_messageIcon.sprite = sprite;
					_messageIcon.gameObject.SetActive(true);
				} else {
					_messageIcon.gameObject.SetActive(false);
				}
			}
			if (_dateText != null) {
				_dateText.gameObject.SetActive(true);
				DateTime created = DateTime.MinValue;
				if (DateTime.TryParse(data.created_at, out created)) {
					// Parts are printed without zero padding, so month 3 shows as 3; text that
					// fails to parse leaves the date empty.
					_dateText.text = string.Format("{0}/{1}/{2}", created.Year, created.Month, created.Day);
				} else {
					_dateText.text = string.Empty;
				}
			}
			if (_titleText != null) {
				_titleText.gameObject.SetActive(true);
				_titleText.text = data.title;
			}
			if (_unreadIcon != null) {
				// 未読アイコン
				_unreadIcon.gameObject.SetActive(!ModelManager.UserDataModel.IsNewsBrowsed(data.news_id));
			}
		}
	}

	// お知らせ種別アイコンのスプライトを取得
	private UnityEngine.Sprite getIconSprite(int type)
	{
		if (_iconSprites == null) { return null; }
		if (type < 0 || type >= _iconSprites.Length) { return null; }
		return _iconSprites[type];
	}

	public void OnClick ()
	{
		_unreadIcon.gameObject.SetActive (false);
		_notice.OpenDialog (_newsData);
	}
}
