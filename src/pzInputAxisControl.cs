/*
 * Only in drag-challenge mode, moves the parts-list scrollbar by 0.03 each frame while a press on
 * this object (OnPointerDown to OnPointerUp) sits more than 15% of screen height above or below
 * the point where the mouse button went down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class pzInputAxisControl : MonoBehaviour {

	[Tooltip("パーツ一覧表示部分のスクロールバー")]
	[SerializeField]
	public Scrollbar sliderBar;

	private bool OnPointer; //タッチダウンが行われているかどうか
	private Vector2 BeginTouch;
	private Vector3 BeginTouchAngle;
	private bool IsTouch; //タッチが行われているかどうか
	private bool isRotating;

	private float m_previous_pinch_distance;

	private float rotate_param = 10.0f;
	private float pos_param = 0.03f;
	
	public void OnPointerDown()
	{
		OnPointer = true;
	}
	
	public void OnPointerUp()
	{
		OnPointer = false;
	}
	
	void Update()
	{
		// ドラッグチャレンジモード以外の場合にはこの処理を行わない
		if (!GlobalUtility.isDragChallenge()) {
			return;
		}

		Touch[] touchs = Input.touches;
		// The start point is taken once per press, on the first frame the button is held, and is
		// freed for the next press only when the button is released.
		if (Input.GetButton("Fire1") && !IsTouch)
		{
			BeginTouchAngle = Input.mousePosition;
			IsTouch = true;
		}
		
		if (OnPointer){

			if ((Input.mousePosition.y - BeginTouchAngle.y) / Screen.height > 0.15f ||
				(Input.mousePosition.y - BeginTouchAngle.y) / Screen.height < -0.15f){
				if ((Input.mousePosition.y - BeginTouchAngle.y) < 0){
					sliderBar.value-=pos_param;
				}
				else{
					sliderBar.value+=pos_param;
				}
			}
		}
		

		if (Input.GetButtonUp("Fire1"))
		{
			IsTouch = false;
			isRotating = false;
		}
	}
}
