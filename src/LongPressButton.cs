using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 長押しボタン。押し続けて _longPressTime 秒たつと onLongPress を一度呼ぶ。
/// isPressed は離すか EndPress が呼ばれるまで true のまま。
/// </summary>
public class LongPressButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// 長押しイベント
	/// </summary>
	public UnityEvent onLongPress = new UnityEvent();

	/// <summary>
	/// 長押しと判定するまでの秒数
	/// </summary>
	[SerializeField]
	private float _longPressTime = 0.5f;

	/// <summary>
	/// 親のスクロールリスト（LongPressScroll が Start で登録する）。ドラッグ中は長押しを数えない
	/// </summary>
	public LongPressScroll scroll { get; set; }

	/// <summary>
	/// 押されているかどうか
	/// </summary>
	public bool isPressed { get; private set; }

	private float _currentPressTime = 0f;
	private bool _isLongPressed = false;

	public void OnPointerDown(PointerEventData eventData)
	{
		// マルチタッチでは長押しを始めない
		if (Input.touchCount > 1) { return; }
		isPressed = true;
		_currentPressTime = 0f;
		_isLongPressed = false;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		EndPress();
	}

	/// <summary>
	/// 押された状態を終える
	/// </summary>
	public void EndPress()
	{
		isPressed = false;
		_currentPressTime = 0f;
		_isLongPressed = false;
	}

	void Update()
	{
		if (!isPressed || _isLongPressed)
		{
			return;
		}
		// スクロール中は数えない（押された状態はドラッグ終了時にスクロール側が終える）
		if (scroll != null && scroll.CheckPressedStill(this))
		{
			return;
		}
		// 押している間に二本目の指が触れたら、イベントを呼ばずに終える
		if (Input.touchCount > 1)
		{
			EndPress();
			return;
		}
		_currentPressTime += Time.deltaTime;
		if (_currentPressTime >= _longPressTime)
		{
			_isLongPressed = true;
			onLongPress.Invoke();
		}
	}
}
