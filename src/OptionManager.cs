/*
 * Runs the common option bar. It slides up and down from where it started, and it shows the news
 * badge if any loaded news item is unread. It shows the present badge when the present count is
 * above zero, and it opens or closes the option menu. optionType carries the chosen page into the
 * Option scene. If a badge or dialog reference is unset, that object is skipped.
 */
using UnityEngine;

/// <summary>
/// 共通オプション（"CommonOption"）。オプションボタン、お知らせ・プレゼントのバッジ、オプションメニューを持つ。
/// </summary>
public class OptionManager : MonoBehaviour
{
	/// <summary>
	/// "Option"シーンで開くページ
	/// </summary>
	public enum OptionType
	{
		/// <summary>
		/// The order matters: OptionPages indexes its page array by this value, and names that
		/// match a Defs.WebViewType also open the WebView.
		/// </summary>
		Setting,
		Profile,
		TermChange,
		PaymentLog,
		Help,
		Invite,
		TermForUse,
		Contact,
		Credit,
	}

	/// <summary>
	/// "Option"シーンで開くページ（OptionMenu がシーン切り替えの前にセットする）
	/// </summary>
	public OptionType optionType { get; set; }

	/// <summary>
	/// 未読のお知らせがあるときのバッジ
	/// </summary>
	[SerializeField]
	private GameObject _messageBadge;

	/// <summary>
	/// 受け取っていないプレゼントがあるときのバッジ
	/// </summary>
	[SerializeField]
	private GameObject _presentBadge;

	/// <summary>
	/// オプションメニュー（OptionMenu のボタン群）
	/// </summary>
	[SerializeField]
	private GameObject _optionDialog;

	/// <summary>
	/// Show and Hide use this base, set in Start; before Start it is Vector3.zero.
	/// </summary>
	private Vector3 _orgPos = Vector3.zero;

	void Start()
	{
		// Show と Hide はこの位置を基準に動かす
		_orgPos = transform.localPosition;
	}

	public void Show(float time)
	{
		// Any running tween is stopped first so that Show and Hide do not move the bar at the same
		// time.
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, iTween.Hash("y", _orgPos.y, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutSine));
	}

	public void Hide(float time)
	{
		iTween.Stop(gameObject);
		// The hidden position is 400 units above the base in local y.
		iTween.MoveTo(gameObject, iTween.Hash("y", _orgPos.y + 400f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInSine));
	}

	/// <summary>
	/// お知らせバッジの更新（読み込んだお知らせに未読があれば表示）
	/// </summary>
	public void LoadMessageBadge()
	{
		bool unread = false;
		UserDataModel.NewsData[] news = ModelManager.UserDataModel.news_data;
		if (news != null)
		{
			foreach (UserDataModel.NewsData data in news)
			{
				if (!ModelManager.UserDataModel.IsNewsBrowsed(data.news_id))
				{
					unread = true;
					break;
				}
			}
		}
		if (_messageBadge != null)
		{
			_messageBadge.SetActive(unread);
		}
	}

	/// <summary>
	/// プレゼントバッジの更新（プレゼント件数があれば表示）
	/// </summary>
	public void LoadPresentBudge()
	{
		if (_presentBadge != null)
		{
			_presentBadge.SetActive(ModelManager.UserDataModel.present_count > 0);
		}
	}

	/// <summary>
	/// オプションボタン押下：オプションメニューを開く
	/// </summary>
	public void OpenDialog()
	{
		if (_optionDialog != null)
		{
			_optionDialog.SetActive(true);
		}
	}

	/// <summary>
	/// オプションメニューを閉じる
	/// </summary>
	public void CloseDialog()
	{
		if (_optionDialog != null)
		{
			_optionDialog.SetActive(false);
		}
	}
}
