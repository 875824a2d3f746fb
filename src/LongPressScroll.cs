/*
 * Scroll view that tracks whether a drag is in progress, so child LongPressButton instances can
 * ask it before firing a long press, and that ends the recorded press when the drag stops.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// スクロール時に長押しイベント実行を抑止するスクロールリスト
/// </summary>
public class LongPressScroll : ScrollRect
{
	//押された状態があるか判断するボタン
	[SerializeField]
	LongPressButton pressedButton;
	//スクロール中のドラッグの状態
	public bool isDrag { get; private set; }

	/// <summary>
	/// 子オブジェクト全てにスクロールリストを登録
	/// </summary>
	protected override void Start()
	{
		base.Start();
		var childButtonArray = GetComponentsInChildren<LongPressButton>();
		foreach (var child in childButtonArray)
		{
			// Only buttons present at Start are linked; children added later get no reference to
			// this scroll.
			child.scroll = this;
		}
	}

	/// <summary>
	/// 押された状態を確認
	/// </summary>
	/// <param name="button"></param>
	/// <returns>ドラッグ中のときはtrue</returns>
	public bool CheckPressedStill( LongPressButton button )
	{
		// Remembers the latest caller so that OnEndDrag can end its press.
		pressedButton = button;
		if( isDrag ) return true;
		return false;
	}

	/// <param name="eventData">イベントデータ</param>
	public override void OnBeginDrag( PointerEventData eventData )
	{
		base.OnBeginDrag( eventData );
		isDrag = true;
	}

	/// <param name="eventData">イベントデータ</param>
	public override void OnEndDrag( PointerEventData eventData )
	{
		base.OnEndDrag( eventData );
		isDrag = false;
		// Unity's object check treats a destroyed button like null and skips it.
		if ( pressedButton ) pressedButton.EndPress();
		pressedButton = null;
	}
}
