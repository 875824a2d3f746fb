/*
 * Keeps a list of received log messages and, while toggled on, draws them as a full-screen
 * scrolling IMGUI text overlay. Update polls the first mouse button each frame. Holding it for one
 * second in the 20-pixel bottom-left corner flips the display flag. While the overlay is shown, a
 * drag that starts in the left 20-pixel strip scrolls vertically, and one that starts in the
 * bottom strip scrolls horizontally. OnGUI draws from the scroll offsets, font size and log list
 * that Update and callback maintain.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// コンソールの画面を表示したい時に使う
/// </summary>
public class ConsoleTrap: SingletonMonoBehaviour<ConsoleTrap> {
	/// <summary>
	/// スクロールのY軸
	/// </summary>
	private float scroll_y;
	/// <summary>
	/// 表示オンオフ
	/// </summary>
	private bool disp = false;
	/// <summary>
	/// タッチしている時間。
	/// 表示オンオフに使う。
	/// </summary>
	private float onTime = 0;
	/// <summary>
	/// Y触っているか
	/// </summary>
	private bool onTestY = false; 
	/// <summary>
	/// X触っているか
	/// </summary>
	private bool onTestX = false; 
	/// <summary>
	/// 前フレームのY軸画面位置
	/// </summary>
	private float keepY = 0;
	/// <summary>
	/// 前フレームのX軸画面位置
	/// </summary>
	private float keepX = 0;

	/// <summary>
	/// スクロールのX軸
	/// </summary>
	private float scroll_x;
	/// <summary>
	/// フォントのサイズ
	/// </summary>
	private int fontsize;
	
	/// <summary>
	/// ログ構造体を記憶しておくnew
	/// </summary>
	private List<LogElement> logs = new List<LogElement>();

	/// <summary>
	/// 倍率を出すために解像度の基本数
	/// </summary>
	private float widthBase = 1920f;
	/// <summary>
	/// 基本のフォントサイズ
	/// </summary>
	private float fontsizeBase = 40f;

	/// <summary>
	/// Init on awake.
	/// </summary>
	protected override void initOnAwake()
	{
		Destroy(this);
	}

	/// <summary>
	/// 変数の初期化
	/// </summary>
	protected void Start () {
		scroll_y = 0;
		scroll_x = 0;
		onTestY = false;
		onTime = 0;
		fontsize = 10;
	}

	/// <summary>
	/// Called once per frame.
	/// </summary>
	protected void Update ()
	{
		// Font size scales with screen width against a 1920 base; for example, a width of 1080
		// gives 40*1080/1920 = 22.5, truncated to 22.
		fontsize = (int)(fontsizeBase * Screen.width / widthBase);
		if (Input.GetMouseButtonDown (0)) {
			Vector3 vec = Input.mousePosition;
			onTime = 0;
			// Mouse coordinates are measured from the bottom-left, so this arms the hold timer
			// only for presses inside that corner.
			if( vec.x < 20.0f && vec.y < 20.0f)
				onTestY = true;
			else
				onTestY = false;
		}
		//スクロールできないバグ防止
		if (Input.GetMouseButton (0) == false) {
			onTestY = false;		
		}
		if (onTestY == true && Input.GetMouseButton (0)) {
			Vector3 vec = Input.mousePosition;
			if( vec.x <20.0f && vec.y < 20.0f){
				// Unscaled time keeps the hold working while timeScale is zero. Clearing onTestY
				// after the flip stops a second flip until the button is pressed again.
				onTime += Time.unscaledDeltaTime;
				if( onTime >= 1.0f){
					disp = !disp;
					onTestY = false;
				}
			}
		}
		if (disp == true) {
			Vector3 vec = Input.mousePosition;
			//何届きに触ったか
			if (Input.GetMouseButtonDown (0)) {
				onTime = 0;
				// A press in the left strip re-arms onTestY even inside the corner, so holding
				// there both scrolls and counts toward hiding the overlay.
				if (vec.x < 20.0f)
				{
					onTestY = true;
					keepY = vec.y;
				}
				else
					onTestY = false;
				if (vec.y < 20.0f)
				{
					onTestX = true;
					keepX = vec.x;
				}
				else
					onTestX = false;
			}
			//スクロールできないバグ防止
			if (Input.GetMouseButton (0) == false) {
				onTestY = false;		
			}

			if (onTestY && Input.GetMouseButton (0)) {
				float new_Y = vec.y - keepY;
				keepY = vec.y;
				// Scroll is the per-frame drag delta, clamped to 0..logs.Count*fontsize; with 50
				// logs at size 20 the limit is 1000.
				scroll_y += new_Y;
				scroll_y = scroll_y < 0 ? 0 : scroll_y;
				scroll_y = scroll_y >= logs.Count * fontsize ? logs.Count * fontsize : scroll_y;
				
			}
			if (onTestX && Input.GetMouseButton (0)) {
				float new_X = vec.x - keepX;
				keepX = vec.x;
				scroll_x += new_X;
				scroll_x = scroll_x < 0 ? 0 : scroll_x;
				scroll_x = scroll_x >= logs.Count * fontsize ? logs.Count * fontsize : scroll_x;
			}
		}
	}
	private new void OnDestoy()
	{
		base.OnDestoy();
		Application.logMessageReceived -= callback;
	}
	/// <summary>
	/// ログをクリアする。
	/// </summary>
	public void LogClear()
	{
		logs.Clear();
	}
	
	/// <summary>
	/// ログを取ってくる
	/// </summary>
	private void callback(string _text, string _stack, LogType _type) 
	{
		//1000を超えたときに古いほうから消す
		if(logs.Count >= 1000)
			logs.RemoveAt(0);
		
		// Dropping the oldest entry first keeps the list at most 1000 long. The log type is
		// ignored, and the stack is stored but never drawn.
		logs.Add(new LogElement(_text,_stack));
		
	}
	/// <summary>
	/// ログの描画
	/// </summary>
	void OnGUI() 
	{
		if(disp == false)
			return;
		int font = fontsize;
		GUIStyle bombStyle = new GUIStyle();
		bombStyle.fontSize = font;
		GUIStyleState bombStyleState = new GUIStyleState();
		bombStyleState.textColor = Color.white;
		bombStyle.normal = bombStyleState;
	
		GUI.Box(new Rect(0,0,Screen.width,Screen.height),GUIContent.none);
		float start = -scroll_y;
		GUI.Label(new Rect(0, start ,Screen.width, start + font),"O",bombStyle);
		start += font;
		for(int nI = 0 ; nI < logs.Count ; ++nI)
		{
			// Rows start at -scroll_y and advance by one font height; only rows lying fully above
			// the top edge are skipped.
			if(start > - font)
				GUI.Label(new Rect(-scroll_x, start ,Screen.width * scroll_x, start + font), logs[nI].text,bombStyle);
			start += font;

		}
	}
	struct LogElement
	{
		public string text;
		public string stack;
		public LogElement(string _text, string _stack)
		{
			text = _text;
			stack = _stack;
			
		}
	}
}
