using UnityEngine;

/// <summary>
/// Debug panel of the "CommunicationTest" scene, where the home talk is tried out. AdvOption shows
/// the common header and footer and the animation check buttons only while its menu is closed.
/// </summary>
public class CommunicationDebug : MonoBehaviour {
	[Header("アニメーション確認ボタンの親")]
	public GameObject AnimationCheckParent;

	// 共通のヘッダーとフッターを表示・非表示にする
	public void ShowCommon(bool show) {
		// Without the Common UI there is nothing to show.
		if (UIManager.Instance == null) {
			return;
		}

		if (show) {
			UIManager.Instance.commonHeader.Show (UIManager.Instance.headerShowTime);
			UIManager.Instance.commonFooter.Show (UIManager.Instance.headerShowTime);
		} else {
			UIManager.Instance.commonHeader.Hide (UIManager.Instance.headerShowTime);
			UIManager.Instance.commonFooter.Hide (UIManager.Instance.headerShowTime);
		}
	}
}
