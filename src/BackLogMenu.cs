/*
 * Keeps a running list of speaker and message pairs and shows them as a scrollable log while the
 * game is paused. Callers add entries with saveLog and may overwrite or drop the newest one.
 * openMenu freezes time, pauses the Adventure tweens, activates the panel and builds rows only for
 * entries that have none yet. A short tap closes the log through Update, which restores time,
 * resumes the tweens, runs the stored close callback and hides the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackLogMenu : MonoBehaviour {
	[SerializeField]
	public RectTransform	LogPrefab;
	[SerializeField]
	public GameObject		ObjContent;
	public Scrollbar		_BackLogScrollbar;

	/// <summary>
	/// Counts the rows already created under ObjContent. Closing only deactivates the panel, so the
	/// rows survive and later openings add only the newer entries.
	/// </summary>
	private int             _setLogCnt = 0;
	private RectTransform 	_rectContent;
	private List<Dictionary<string, string>>	_logBuff = new List<Dictionary<string, string>>();
	private float			_defaultAnchorPos = 150f;
	private float			_nodeHeight = 150f;

	public  bool                    show_backlog;

	private float 	pos_param = 0.03f;		// 座標変換関数の調整値　大きいほどドラッグ移動量が大きい

	// Adventureメニュー
	private Adventure   _compAdventurePartMenu;

	// バックログボタン
	private GameObject _buttonOpenBackLog;

	// コールバック
	private System.Action   _close_finish       = null;     // バックログを閉じた時に呼ばれる関数


    public void Awake() {
		_compAdventurePartMenu = FindObjectOfType<Adventure>();
        _rectContent = ObjContent.GetComponent<RectTransform>();
	}
	
    private void Start() {
		gameObject.SetActive(false);
    }


	public void	openMenu(System.Action open_finish = null, System.Action close_finish = null) {
		show_backlog = true;

		// Time is frozen while the log is open. closeMenu always sets it back to 1, not to
		// whatever value it had before.
		Time.timeScale = 0f;

		// have to stop all tweens
        _compAdventurePartMenu.PauseAllTween();

        gameObject.SetActive(true);
		// Adds rows for entries logged since the last opening.
		setLog();

		// Each openMenu call replaces the stored callback, with null when none is passed.
		_close_finish = close_finish;
		if (open_finish != null) {
			open_finish();
		}
	}

	//ドラッグ中判定フラグ
	private bool OnPointer = false;
	public void OnPointerDown(){
		OnPointer = true;
	}

	public void OnPointerUp(){
		OnPointer = false;
	}


	private Vector2	BeginTouch;

    public void	closeMenu() {
		show_backlog = false;

		Time.timeScale = 1f;

		// have to resume stopped tweens
        _compAdventurePartMenu.ResumeAllTween();

        // The close callback runs before the panel is deactivated.
        if (_close_finish != null) {
			_close_finish();
		}
	
		gameObject.SetActive(false);
	}


	private bool IsTouch = false;
	private Vector3 BeginTouchAngle = new Vector3(0f,0f,0f);
    private Vector3 DollAngle = new Vector3(0f, 0f, 0f);

	private void Update ()
	{
		///スワイプ範囲判定
		//マウスダウンの検出
		if(Input.GetButton("Fire1") && !IsTouch)
		{
			//ドラッグ中
			BeginTouchAngle = Input.mousePosition;
			IsTouch = true;
		}

		//マウスアップの検出
		if(Input.GetButtonUp("Fire1"))
		{
			IsTouch = false;
			//ドラッグ終了時
			if(Math.Abs((Input.mousePosition.y - BeginTouchAngle.y)/Screen.height) <= 0.01f)
			{
				//ドラッグが終わった位置がタッチダウンした位置と同じまたは近い場合に閉じる。
				closeMenu();
			}   
		}
    }

	//--------------------------------------------------------
	//--------------------------------------------------------
	//--------------------------------------------------------

	public	void	saveLog(string name, string message) {
		Dictionary<string, string> data = new Dictionary<string, string>();
		data["name"]    = name;
		data["message"] = message;
		_logBuff.Add(data);
	}

	public	void	removeLastLog() {
		// The buffer needs at least one entry, since List.RemoveAt throws on an empty list.
		_logBuff.RemoveAt(_logBuff.Count - 1);
		// If the removed entry already had a row, the newest row is destroyed so rows and entries
		// stay matched. This relies on ObjContent's children being exactly the rows, in creation
		// order.
		if (_setLogCnt > _logBuff.Count) {
			_setLogCnt--;
			Destroy(ObjContent.transform.GetChild(_setLogCnt).gameObject);
		}
	}

    public	void	setLog(string name, string message) {
		Dictionary<string, string> data = new Dictionary<string, string>();
		data["name"]    = name;
		data["message"] = message;
		// Overwrites the newest entry in place, so the buffer must not be empty.
		_logBuff[_logBuff.Count -1] = data;
	}

	public	void	setLog() {
		for (int i = 0; i < _logBuff.Count; i++) {
			// Entries below index _setLogCnt already have rows and are skipped.
			if (_setLogCnt == 0 || (i + 1)> _setLogCnt) {
				RectTransform log = Instantiate<RectTransform>(LogPrefab);
				log.SetParent(ObjContent.transform , false);

				// The prefab must hold at least two Text components: the first gets the bracketed
				// name, the second the message.
				Text[] text	= log.GetComponentsInChildren<Text>();

				if (_logBuff[i]["name"].Length > 0) {
					text[0].text = "[" + _logBuff[i]["name"] + "]";
				}
				else {
					text[0].text = string.Empty;
				}
				text[1].text = _logBuff[i]["message"];

				_setLogCnt ++;
			}
		}

		if (_setLogCnt > 1) {
			Vector2 pos = _rectContent.anchoredPosition;
			// Scrolls the content so the newest rows are in view. With 5 rows the y position is 5
			// × 150 − 150 = 600.
			pos.y = ((float) _setLogCnt * _nodeHeight) - _defaultAnchorPos;
			_rectContent.anchoredPosition = pos;

			Invoke("setContentPosEnd", 0.2f);
		}
		else {
			// With one row or none, only the scrollbar is reset.
			_BackLogScrollbar.value = 0.0f;
		}
	}

	private	void	setContentPosStart() {
		Vector2 pos = _rectContent.anchoredPosition;
		pos.y = _defaultAnchorPos;
		_rectContent.anchoredPosition = pos;
	}

	private	void	setContentPosEnd() {
		_BackLogScrollbar.value = 0.0f;
	}
}
