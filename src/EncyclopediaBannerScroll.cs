/*
 * Turns a horizontal drag over the banner area into one step of the main screen's banner carousel,
 * comparing pointer x at drag start and drag end.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EncyclopediaBannerScroll : MonoBehaviour , IDragHandler , IBeginDragHandler, IEndDragHandler {
	
	[Header("メイン画面")]
	[SerializeField] EncyclopediaMain EncyclopediaMain;
	
	float startPosition;
	float endPosition;
	readonly float movePosition = 40f;
	
	// 人差し指がドラッグを開始した際に一度だけ呼ばれる
	public void OnBeginDrag(PointerEventData eventData)
	{
		startPosition = eventData.position.x;
	}
	// 人差し指がドラッグを終了した際に一度だけ呼ばれる
	public void OnEndDrag(PointerEventData eventData)
	{
		endPosition = eventData.position.x;

		// A leftward drag of at least 40 pixels gives +1, a rightward one gives -1, and shorter
		// drags are ignored.
		if( startPosition >= endPosition + movePosition )
		{
			EncyclopediaMain.SetEventBannerIndex(1);
		}else if( startPosition <= endPosition - movePosition )
		{
			EncyclopediaMain.SetEventBannerIndex(-1);
		}
	}

	// 人差し指がドラッグ中に呼ばれる
	public void OnDrag( PointerEventData eventData )
	{

	}

}
