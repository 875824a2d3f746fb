using UnityEngine;

/// <summary>
/// "Option"シーン。OptionMenu がセットした OptionManager.optionType のページを開く（Web のページは WebView で開く）
/// </summary>
public class OptionPages : MonoBehaviour
{
	/// <summary>
	/// OptionManager.OptionType の順のページ
	/// </summary>
	[SerializeField]
	private GameObject[] _pages;

	void Start()
	{
		UIManager.Instance.commonHeader.SetSceneTitle("オプション");
		UIManager.Instance.commonHeader.SetBackScene("RootMenu");

		OptionManager.OptionType type = UIManager.Instance.optionManager.optionType;
		_pages[(int)type].SetActive(true);
		// ヘルプ・利用規約は Defs.WebViewURL のページ
		Defs.WebViewType webViewType;
		if (System.Enum.TryParse(type.ToString(), out webViewType))
		{
			UIManager.Instance.commonWebView.WebViewOpen(webViewType);
		}
	}
}
