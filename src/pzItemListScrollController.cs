/*
 * Scrolls the parts list vertically from pointer input rather than through ScrollRect dragging.
 * OnTapDown records the pointer and the content y. Each Update then classifies the drag once it
 * passes a distance threshold. Both the undecided and the vertical state place the content at its
 * start y plus the pointer's y offset, with rubber-banding past either end, while a horizontal
 * drag leaves it alone. Each move stores that offset in a ten-slot ring buffer, from which OnTapUp
 * derives a velocity that eases to zero over InertiaSeconds. While PuzzleMenu.IsXScroll is set,
 * neither drag nor inertia moves anything.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// パーツ一覧画面の横スワイプと縦スワイプを判定し、それぞれの処理を実行
/// </summary>
public class pzItemListScrollController : MonoBehaviour
{
	// 慣性スクロール情報取得用
	private const float BufferThresholdTime = 0.1f; // 何秒前以内の情報を使って慣性を計算するか
	
	[SerializeField] private PuzzleMenu PuzzleMenuComponent;
	[SerializeField] private Transform ScrollContentTrans;
	[SerializeField] private ScrollRect ScrollRectComponent;
	
	
	// Y移動時の判定
	private Vector3 TouchBeginPosition; // タッチした時のタッチ位置
	/// <summary>
	/// ExecuteScroll sets the content y absolutely from this plus the pointer offset, so repeated
	/// calls don't add up: start y 200 and a 30 px upward drag give 230.
	/// </summary>
	private float ScrollPositionWhenTouchBegin; // タッチした時のコンテンツのスクロール位置
	private PointerScrollStates _PointerScrollState; // ポインタースクロールの状態
	
	// 慣性スクロール
	[SerializeField] private float _InertiaSeconds = 0.5f;
	/// <summary>
	/// Pixels per second, applied each frame as v × deltaTime to the content's local y.
	/// </summary>
	private float InertiaVelocity; // 慣性の初速
	private float InertiaElapsedSeconds; // 慣性の再生経過秒数
	public float InertiaSeconds { get { return _InertiaSeconds; } }
	
	[SerializeField] private float PointerMoveThresholdInches = 0.1f; // 縦移動または横移動と判定するための移動距離（インチ単位）
	
	private InertiaBuffer[] InertiaBuffers; // フリック情報保持用バッファー 常に直近10フレ分の情報を保持
	/// <summary>
	/// Index of the newest written sample; it is changed only through InertiaBufferPointer, which
	/// wraps it into the array range.
	/// </summary>
	private int _InertiaBufferPointer; // 書き込み先のバッファーのポインター
	
	// 初期化
	void Start()
	{
		InitBuffers();
	}
	
	// 更新
	void Update()
	{
		UpdatePointerScroll();
	}
	
	// タッチ開始
	public void OnTapDown()
	{
		TouchBeginPosition = Input.mousePosition; // タッチ位置を記憶
		ScrollPositionWhenTouchBegin = ScrollContentTrans.localPosition.y; // ScrollView中身の位置を記憶
		
		// ポインタースクロールを開始する
		PointerScrollState = PointerScrollStates.Began;
		
		// ScrollRectを無効化
		ScrollRectComponent.movementType = ScrollRect.MovementType.Clamped;
	}
	
	// タッチ終了
	public void OnTapUp()
	{
		// ポインタースクロールを終了する
		PointerScrollState = PointerScrollStates.None;
		
		// ScrollRectを有効化
		ScrollRectComponent.movementType = ScrollRect.MovementType.Elastic;
		
		// 移動を終わらせる
		ExecuteScroll(false);
		
		// 慣性スクロール開始
		InertiaElapsedSeconds = 0;
		// Must run before ResetBuffers, which zeroes the samples it reads; the
		// ExecuteScroll(false) above adds the final sample first.
		SetInertiaVelocity();
		ResetBuffers();
	}
	
	// ポインタースクロールの状態
	private PointerScrollStates PointerScrollState
	{
		get { return _PointerScrollState; }
		set { _PointerScrollState = value; }
	}
	
	// ポインター側の更新
	private void UpdatePointerScroll()
	{
		// ポインター操作無効（慣性スクロール）
		if (PointerScrollState == PointerScrollStates.None) {
			// 慣性スクロールを実行
			ExecuteInertiaScroll();
		}
		
		// ポインター操作有効（押した瞬間を検知）
		if (PointerScrollState == PointerScrollStates.Began) {
			// 移動距離を見て縦移動か横移動かを判定する
			UpdatePointerScrollStateMachine();
		}
		
		// ポインター操作有効（縦移動中）
		if (PointerScrollState == PointerScrollStates.Vertical) {
			// Ｙ移動を実行
			ExecuteScroll(true);
		}
		
		// ポインター操作有効（移動無し）
		if (PointerScrollState == PointerScrollStates.Began) {
			// 移動を終わらせる
			ExecuteScroll(false);
		}
	}
	
	// 画面の解像度の取得。0だった場合は100にする
	private float ScreenDpiSafe { get { return Mathf.Max(Screen.dpi, 100f); } }
	
	// 縦移動または横移動でチェックしてよいと判定するための移動距離の閾値
	private float PointerMoveThresholdPixels { get { return PointerMoveThresholdInches * ScreenDpiSafe; } }
	
	// 縦移動か横移動かを判定する
	private bool UpdatePointerScrollStateMachine()
	{
		Vector3 previousTouch = Input.mousePosition - TouchBeginPosition;
		
		// 単純に移動量で判定
		if (previousTouch.sqrMagnitude < PointerMoveThresholdPixels * PointerMoveThresholdPixels) {
			return false;
		}
		
		// スワイプを検出
		if (Mathf.Abs(previousTouch.x) > Mathf.Abs(previousTouch.y)) {
			// 横移動
			PointerScrollState = PointerScrollStates.Horizontal;
		} else {
			// 縦移動
			PointerScrollState = PointerScrollStates.Vertical;
		}
		
		return true;
	}
	
	// スクロールコンテンツの移動を実行する
	private void ExecuteScroll(bool _writeYScroll)
	{
		// While a part is being dragged sideways (IsXScroll) or the ScrollRect is disabled, the
		// content stays put and no sample is recorded.
		if (PuzzleMenuComponent.IsXScroll) { return; }
		if (!ScrollRectComponent.enabled) { return; }
		
		// スクロールコンテンツのスクロール位置を移動
		Vector3 DeltaPosition = Input.mousePosition - TouchBeginPosition; // 移動量
		Vector3 contentLocalPosition = ScrollContentTrans.localPosition;

		contentLocalPosition.y = ScrollPositionWhenTouchBegin + DeltaPosition.y;

		ScrollContentTrans.localPosition = contentLocalPosition;
		
		// はみ出たらはみ出る伸びる
		if (ScrollRectComponent.verticalNormalizedPosition < 0.0f) {
			// Overshoot below 0 is cut to 40%, e.g. −0.5 becomes −0.2; the position was just
			// rebuilt from the touch start, so the damping doesn't compound across frames.
			ScrollRectComponent.verticalNormalizedPosition *= 0.4f;
		}
		if (ScrollRectComponent.verticalNormalizedPosition > 1.0f) {
			// Same damping above 1: 1.3 becomes 1.12.
			ScrollRectComponent.verticalNormalizedPosition = 1.0f + (ScrollRectComponent.verticalNormalizedPosition - 1.0f) * 0.4f;
		}

		// Only the Vertical state passes true, so a press still in Began moves the content without
		// setting IsYScroll.
		if (_writeYScroll) {
			// Ｙ移動したことを保存しておく
			PuzzleMenuComponent.IsYScroll = true;
		}
		
		// 慣性スクロール用に移動量を記憶しておく
		RegistBuffer(DeltaPosition.y);
	}
	
	// 書き込み先のバッファーのポインター
	private int InertiaBufferPointer
	{
		get { return _InertiaBufferPointer; }
		// Wraps any value into 0 to Length−1: with 10 slots, 10 becomes 0 and −1 becomes 9.
		set
		{
			_InertiaBufferPointer = value;
			
			int len = InertiaBuffers.Length;
			while (_InertiaBufferPointer >= len) {
				_InertiaBufferPointer -= len;
			}
			while (_InertiaBufferPointer < 0) {
				_InertiaBufferPointer += len;
			}
		}
	}
	
	// バッファー情報
	public struct InertiaBuffer
	{
		public float UnscaledTime; // フレームの頭から経過した時刻
		
		/// <summary>
		/// Holds the pointer's total y offset from the touch start, so the difference between two
		/// samples is the distance moved between them.
		/// </summary>
		public float DeltaY; // フレームあたりのY移動量. ピクセル単位.
	}
	
	// バッファーの初期化
	private void InitBuffers()
	{
		InertiaBuffers = new InertiaBuffer[10];
		InertiaBufferPointer = 0;
	}
	
	// バッファー情報のリセット
	private void ResetBuffers()
	{
		for (int i=0; i<InertiaBuffers.Length; i++) {
			InertiaBuffers[i].UnscaledTime = 0;
			InertiaBuffers[i].DeltaY = 0;
		}
	}
	
	// バッファー情報に書き込み
	private void RegistBuffer(float _deltaY)
	{
		// Advances before writing, so the pointer indexes the newest sample and overwrites the
		// oldest after ten writes.
		InertiaBufferPointer++;
		InertiaBuffers[InertiaBufferPointer].DeltaY = _deltaY;
		InertiaBuffers[InertiaBufferPointer].UnscaledTime = Time.unscaledTime;
	}
	
	// 慣性の速度を設定
	private void SetInertiaVelocity()
	{
		// 現在時刻
		float threashold = Time.unscaledTime - BufferThresholdTime;
	
		// 基点となる時刻と位置は直近の情報
		InertiaBuffer last = InertiaBuffers[InertiaBufferPointer];
		
		// 比較用の時刻と位置
		InertiaBuffer critical = last;
		
		// さかのぼって閾値から超えてる直近の情報を抜き出す
		for (int i = 0; i < InertiaBuffers.Length; i++) {
			// Keeps the oldest sample inside the last 0.1 s; samples zeroed by ResetBuffers (time
			// 0) fall outside that window.
			InertiaBuffer buf = InertiaBuffers[i];
			if (buf.UnscaledTime < threashold) { continue; } // 古い情報なら無視
			if (buf.UnscaledTime < critical.UnscaledTime) { critical = buf; }
		}
		
		// 基点と比較が同じ
		if (critical.UnscaledTime == last.UnscaledTime) {
			// With no older sample in the window, e.g. a single move right before release, there
			// is no span to divide by, so there is no inertia.
			InertiaVelocity = 0;
			
		} else {
			// E.g. last DeltaY 120 at 5.00 s and critical DeltaY 60 at 4.92 s give 60 / 0.08 = 750
			// px/s upward.
			InertiaVelocity = (last.DeltaY - critical.DeltaY) / (last.UnscaledTime - critical.UnscaledTime);
		}
	}
	
	// 慣性スクロールの実行
	private void ExecuteInertiaScroll()
	{
		if (PuzzleMenuComponent.IsXScroll) { return; }
		// Once the full duration has run, inertia stays off until the next OnTapUp resets the
		// elapsed time.
		if (InertiaElapsedSeconds >= InertiaSeconds) { return; }
		
		// 慣性を指定秒数内で０にする
		InertiaElapsedSeconds += Time.deltaTime;
		if (InertiaElapsedSeconds > InertiaSeconds) { InertiaElapsedSeconds = InertiaSeconds; }
		
		// Passes NORVIRIX.Fade.Lerp the elapsed fraction, clamped to at most 1, to go from
		// InertiaVelocity to 0 with QuadOut easing.
		float v = NORVIRIX.Fade.Lerp(
			InertiaVelocity,
			0,
			InertiaElapsedSeconds / InertiaSeconds,
			NORVIRIX.Easing.QuadOut);

		Vector3 contentLocalPosition = ScrollContentTrans.localPosition;
		
		contentLocalPosition.y += v * Time.deltaTime;

		ScrollContentTrans.localPosition = contentLocalPosition;
	}
	
	// ポインタースクロールの状態
	public enum PointerScrollStates
	{
		None,       // 入力無し
		Began,      // タッチ開始
		Vertical,   // タッチ中（縦移動）
		/// <summary>
		/// Horizontal moves nothing here until release.
		/// </summary>
		Horizontal, // タッチ中（横移動）
	}
}
