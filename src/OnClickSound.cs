using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ボタンのクリック音。同じオブジェクトの Button の onClick に音を鳴らす処理を登録する。
/// このコンポーネントが無効の間は鳴らさない。
/// </summary>
public class OnClickSound : MonoBehaviour
{
	/// <summary>
	/// 鳴らすSE
	/// </summary>
	[SerializeField]
	private SeNo _seNo = SeNo.se001;

	private Button _button;

	void Awake()
	{
		SetSound();
	}

	/// <summary>
	/// 音を鳴らす処理を登録し直す（onClick.RemoveAllListeners のあとに呼ぶ）
	/// </summary>
	public void SetSound()
	{
		if (_button == null)
		{
			_button = GetComponent<Button>();
		}
		if (_button == null)
		{
			return;
		}
		// 二重に鳴らないよう、外してから登録する
		_button.onClick.RemoveListener(PlaySound);
		_button.onClick.AddListener(PlaySound);
	}

	private void PlaySound()
	{
		if (!enabled)
		{
			return;
		}
		SoundManager.PlaySE(_seNo);
	}
}
