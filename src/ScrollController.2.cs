using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Snaps a vertical scroll back to the top unless the user is dragging or it is still coasting
/// after release.
/// </summary>
public class ScrollController : MonoBehaviour, IEndDragHandler, IInitializePotentialDragHandler
{
	public enum ScrollState
	{
		Wait,
		BeginDrag,
		EndDrag
	};
	ScrollState state;

	private ScrollRect scrollRect;
	private float size;


	void OnDisable()
	{
		// Resets to Wait so a view disabled mid-drag starts locked to the top next time.
		state = ScrollState.Wait;
	}

    void Awake()
	{
		scrollRect = gameObject.GetComponent<ScrollRect>();
		state = ScrollState.Wait;
    }

	void Update()
	{
		// While dragging, returns to Wait once the pointer is released and the scrollbar value
		// stops changing between frames.
		if(state == ScrollState.BeginDrag){
			if(size != scrollRect.verticalScrollbar.value){
				size = scrollRect.verticalScrollbar.value;
			}else if(Input.touchCount == 0 && !Input.GetMouseButton(0)){
				state = ScrollState.Wait;
			}
		}

		if(state != ScrollState.EndDrag) return;

		// After release, waits until velocity is exactly zero before allowing the snap again.
		if(scrollRect.velocity.Equals(Vector2.zero))
		{
			state = ScrollState.Wait;
		}
	}

	/// <summary>
	/// スクロール位置が変更された
	/// </summary>
	public void OnChangedScrollPosition(Vector2 position)
	{
		if(state == ScrollState.Wait)
		{
			scrollRect.verticalNormalizedPosition = 1;
		}
	}

	/// <summary>
	/// スクロールの操作開始
	/// </summary>
	public void OnInitializePotentialDrag( PointerEventData eventData )
	{
		state = ScrollState.BeginDrag;
	}

	/// <summary>
	/// リリースしてもスクロールが動き続けている時
	/// </summary>
	public void OnEndDrag( PointerEventData data )
	{
		state = ScrollState.EndDrag;
	}

	/// <summary>
	/// スクロールバーを動かした時
	/// </summary>
	public void OnBarTouch()
	{
		state = ScrollState.BeginDrag;
	}
}
