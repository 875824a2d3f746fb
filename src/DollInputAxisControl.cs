/*
 * Turns pointer and touch input into rotation, height and zoom of the doll model held under
 * folder_DollCharacter, and does nothing while that folder has no child. OnPointerDown and
 * OnPointerUp from the UI gate the drag handling in Update, and a horizontal or vertical drag past
 * 15% of the screen rotates the folder in fixed steps or nudges sliderBar. A two-finger pinch
 * rescales the folder and then calls changeSliderBar, which places the model's height from the new
 * scale and the slider value. The isRotating and isSlide flags stay set until the button is
 * released, so OnPointerClick passes a click on to _DollDetail only when no drag happened.
 */
using UnityEngine;
using UnityEngine.UI;

public class DollInputAxisControl : MonoBehaviour {
	[SerializeField]
	[Tooltip("このフォルダの下にRenderTextureの元の3Dモデルがある")]
	public GameObject folder_DollCharacter;

	public Transform DetailCamera;						// アイテムレンダリング時のカメラを外してそれをアタッチ
	[SerializeField]
	[Tooltip("ドールの表示ポジションの上下を変更するスクロールバー")]
	public Scrollbar sliderBar;
	public Camera UICamera;								// UIカメラをアタッチ
	public Text label;

	//ドールクラスの参照
	public DollDetail _DollDetail;

	private bool OnPointer = false;
	private Transform DollCharacter = null;				// フォルダの下にある3Dオブジェクト
	private Vector2 BeginTouch;							// マトクリの回り込み果敢に必要
	private Vector3 BeginTouchAngle;					// 回り込み感覚計算用
	private Vector3 DollAngle;							// 回り込み演算用
	private bool IsTouch;								// 指を放してもなお回転してしまうのを避けるフラグ
	private bool isRotating = false;					// ドラッグ判定した処理でクリック判定をさせないようにするフラグ
	private bool isSlide = false;						// ドラッグ判定した処理でクリック判定をさせないようにするフラグ
	private float m_previous_pinch_distance = 0;		// マルチタッチ時の前回の距離を記憶
	/// <summary>
	/// Applied once per frame while the horizontal drag stays past the threshold, so a held drag
	/// keeps turning the model 10 degrees every frame.
	/// </summary>
	private float rotate_param = 10f;					// 回転度合い.大きければ回りすぎる
	/// <summary>
	/// Likewise added to or taken from sliderBar.value on every frame that the vertical drag stays
	/// past its threshold.
	/// </summary>
	private float pos_param = 0.03f;					// 移動度合い.大きければ回りすぎる
	private float faxis;								// 入力したスライドバーの度合い
	private float defYpos = 0.4f;						// Doll基底ポジション
	private Vector3 vp;									// 演算用
	private float diff;									// Doll基底ポジションから数値を引いた計算用

	/// <summary>
	/// クリックの認識開始
	/// </summary>
	public void OnPointerDown()
	{
		OnPointer = true;
	}

	/// <summary>
	/// クリックの認識終了
	/// </summary>
	public void OnPointerUp()
	{
		OnPointer = false;		
	}	

	/// <summary>
	/// ドラッグなしのクリックを認識した場合
	/// </summary>
	public void OnPointerClick()
	{
		// Both flags are cleared only when Fire1 is released, so a press that rotated or slid at
		// any point reaches ClickDollTapEvent on no frame of that press.
		if(!isRotating && !isSlide){
			_DollDetail.ClickDollTapEvent();
		}
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update(){

		// DollのGameObjectフォルダに子が存在して初めて処理する。
		if(folder_DollCharacter.transform.childCount <= 0)
			return;

		Touch[] touches = Input.touches;
		// IsTouch keeps the start point fixed for the whole press, so later frames measure the
		// drag against where the press began, not against the previous frame.
		if( Input.GetButton("Fire1") && !IsTouch ){
			BeginTouchAngle = Input.mousePosition;
			IsTouch = true;
		}
		if (OnPointer) {
			DollAngle = folder_DollCharacter.transform.localEulerAngles;
			// The offset is taken as a fraction of screen width: on a 1000-pixel-wide screen the
			// pointer must be more than 150 pixels from the start point before any rotation
			// happens.
			if( (Input.mousePosition.x - BeginTouchAngle.x) / Screen.width > 0.15f || (Input.mousePosition.x - BeginTouchAngle.x) / Screen.width < -0.15f){
				if( Input.mousePosition.x - BeginTouchAngle.x < 0f){
					// Dragging left gives a negative offset and adds rotate_param to the yaw, and
					// dragging right takes it away.
					DollAngle.y += rotate_param;
				}else{
					DollAngle.y -= rotate_param;
				}
				folder_DollCharacter.transform.localEulerAngles = DollAngle;
				isRotating = true;
			}
			// Dragging down gives a negative y offset (screen y grows upward) and raises
			// sliderBar.value, and dragging up lowers it.
			if( (Input.mousePosition.y - BeginTouchAngle.y) / Screen.height > 0.15f || (Input.mousePosition.y - BeginTouchAngle.y) / Screen.height < -0.15f){
				if( Input.mousePosition.y - BeginTouchAngle.y < 0f){
					sliderBar.value += pos_param;
					isSlide = true;
				}else{
					sliderBar.value -= pos_param;
					isSlide = true;

				}
			}
		}
		// Release clears both drag flags; OnPointerClick can still read them if the UI click event
		// arrives before this Update.
		if( Input.GetButtonUp("Fire1") ){
			if( (Input.mousePosition.y - BeginTouchAngle.y) / Screen.height <= 0.15f || (Input.mousePosition.y - BeginTouchAngle.y) / Screen.height >= -0.15f){
				if( (Input.mousePosition.x - BeginTouchAngle.x) / Screen.width <= 0.15f || (Input.mousePosition.x - BeginTouchAngle.x) / Screen.width >= -0.15f){
					IsTouch = false;
				}
			}
			isRotating = false;
			isSlide = false;
		}
		// 2タッチの操作がされていたら拡大縮小をする
		if(touches.Length == 2) { 
			// 1本目と2本目のタッチ情報を取得する（1本目と2本目は、indexが変わる可能性あり）
			Touch touch0 = touches[0]; 
			// On the frame either finger begins, the previous distance is set to the current one,
			// so that frame's scale factor is exactly 1 and the model does not jump.
			Touch touch1 = touches[1]; 
			// 現在の2本指の距離を計測
			float pinch_distance = Vector2.Distance(touch0.position, touch1.position); 
			// タッチの最初と最後は、前回距離へのセットのみ行う
			if ((touch0.phase == TouchPhase.Began) || (touch1.phase == TouchPhase.Began)) { 
				// 2箇所のタッチの開始位置間の距離を0分秒記憶
				m_previous_pinch_distance = pinch_distance; 
			}
			// スケールの割合を求める（前回の距離と今の距離の差から）
			float scale_factor = (m_previous_pinch_distance - pinch_distance) * -0.005f + 1f; 
			// モデルの現在のスケール値を取得
			Vector3 scale = folder_DollCharacter.transform.localScale; 
			// スケール値を、下限-上限内に収める
			float t_scale = Mathf.Clamp(scale.x * scale_factor,0.5f,2.8f);
			// The factor is 1 plus 0.005 per pixel of spread: fingers moving from 100 to 120
			// pixels apart give (100-120)*-0.005+1 = 1.1, and the new uniform scale is kept
			// between 0.5 and 2.8.
			scale.x = scale.y = scale.z = t_scale;
			// スケールを更新
			folder_DollCharacter.transform.localScale = scale;
			// The height depends on the scale, so it has to be recomputed after every scale
			// change.
			changeSliderBar ();
			// 前回距離を今回計った距離に更新
			m_previous_pinch_distance = pinch_distance; 

		}

	}
	/// <summary>
	/// スライドをWというオフセット周辺で判定するように指示。
	/// 元の位置を(0,0)とした場合(1.5-値)+Y_axisで表せる。
	/// value値が負では大きくして正では小さくする。
	/// </summary>
	public void changeSliderBar(){
		// With scale s and slider value v the height works out to 1.5 - 0.5s - v*s; for s=1, v=0
		// that is 1.0, and for s=2, v=0.5 it is 1.5-1-1 = -0.5.
		diff = 1.5f - folder_DollCharacter.transform.localScale.x * 1.5f;
		vp = folder_DollCharacter.transform.localPosition;
		vp.y = folder_DollCharacter.transform.localScale.x + diff + sliderBar.value * - folder_DollCharacter.transform.localScale.x;
		folder_DollCharacter.transform.localPosition = vp;

	}
}
