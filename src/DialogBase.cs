/*
 * Base behavior for popup dialogs. It finds its parts by child path, opens with a scale-up, closes
 * with a scale-down and tracks whether it is open. Close and the parameterless Open set
 * _isExecuting to turn away overlapping calls. A delayed call from InvokeAction clears the flag
 * through _setOpenStatus or _setCloseStatus once the animation or the panel slide has had time to
 * finish. While the dialog is shown, the shared header, footer and option panels are hidden where
 * UIManager says the scene uses them, and they are shown again on close. Subclasses can override
 * OpenDialogRoutine and CloseDialogRoutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogBase : MonoBehaviour {

	protected GameObject _rootDialog;
	protected GameObject _backGround;
	protected GameObject _blackBack;
	protected GameObject _clearBack;

	protected ScrollRect _scrollRect;
	protected GameObject _scrollBar;

	protected GameObject _dialog;
	protected Text _title;
	protected Image _titleBg;
	protected Text _text;
	protected GameObject _closeButton;

	protected bool _isOpen;
	protected bool _isExecuting;
	protected bool _unuseAnim;

	private Coroutine _closeCallbackCR;
	private Coroutine _closeStatusCR;

	protected float _showSpeed = 0.4f;
	protected bool _headerMove = true;

	/// <summary>
	/// Runs the action after the delay as a coroutine on this component; the returned handle lets
	/// callers stop it early. Unscaled time keeps the countdown going while Time.timeScale is 0.
	/// </summary>
	public Coroutine InvokeAction(Action _action, float _delay = 0.0f, bool _isUnscaledTime = false)
	{
		return StartCoroutine (this.InvokeActionCR (_action, _delay, _isUnscaledTime));
	}
	private IEnumerator InvokeActionCR(Action _action, float _delay, bool _isUnscaledTime)
	{
		float waitTime = 0.0f;
		// With a zero delay the loop is skipped and the action runs at once, inside
		// StartCoroutine. Otherwise it runs on the first frame where the summed frame times reach
		// the delay.
		while (waitTime < _delay) {
			yield return null;
			waitTime += (_isUnscaledTime) ? Time.unscaledDeltaTime : Time.deltaTime;
		}
		if (_action != null) {
			_action ();
		}
	}

	public bool IsOpen
	{
		get{ return _isOpen; }
	}

	public bool IsExecuting
	{
		get{ return _isExecuting; }
	}

	public void SetExecuting(bool s)
	{
		_isExecuting = s;
	}

	public void SetHeaderMove(bool s)
	{
		_headerMove = s;
	}

	private void Awake()
	{
		CommonAwakeRoutine ();
	}

	/// <summary>
	/// Only RootDialog and RootDialog/Dialog are required. Other parts are left null when missing,
	/// and the setters and Open/Close check for that. If TextBox exists, though, its title, scroll
	/// view, scroll bar and text must all be present.
	/// </summary>
	protected void CommonAwakeRoutine()
	{
		_rootDialog = this.transform.FindChild ("RootDialog").gameObject;

		Transform _transform = _rootDialog.transform.FindChild ("BackGround");
		if (_transform != null) {
			_backGround = _transform.gameObject;
		}

		_transform = _rootDialog.transform.FindChild ("BackGround/ImageBlackBack");
		if (_transform != null) {
			_blackBack = _transform.gameObject;
		}

		_transform = _rootDialog.transform.FindChild ("BackGround/ImageClearBack");
		if (_transform != null) {
			_clearBack = _transform.gameObject;
		}

		_dialog = _rootDialog.transform.FindChild ("Dialog").gameObject;

		_transform = _dialog.transform.FindChild ("TextBox");
		if (_transform != null) {
			_title = _transform.transform.FindChild ("ImageTitle/TextTitle").GetComponent<Text> ();
			_titleBg = _transform.transform.FindChild ("ImageTitle").GetComponent<Image> ();

			_transform = _transform.transform.FindChild ("TextScrollView");
			_scrollRect = _transform.GetComponent<ScrollRect> ();
			_scrollBar = _transform.FindChild ("ScrollbarVertical").gameObject;
			_text = _transform.FindChild ("Viewport/Text").GetComponent<Text> ();
			// Polls once a second, starting after half a second, so vertical scrolling follows the
			// scroll bar's visibility.
			InvokeRepeating ("CheckScrollEnable", 0.5f, 1.0f);
		}

		_transform = _dialog.transform.FindChild ("ButtonClose");
		if (_transform != null) {
			_closeButton = _transform.gameObject;

			RectTransform _rect = _transform.GetComponent(typeof(RectTransform)) as RectTransform;
			
			// Pins the close button 15 units left of its anchor.
			_rect.anchoredPosition3D = new Vector3(-15, 0, 0);
		}
	}

	public void SetText(string text, TextAnchor alignment)
	{
		if (_text == null) {
			return;
		}

		SetText (text);
		_text.alignment = alignment;
	}
	public void SetText(string text)
	{
		if (_text == null) {
			return;
		}

		_text.text = text;
	}

	public void SetTitle(string text, TextAnchor alignment)
	{
		if (_title == null) {
			return;
		}

		SetTitle (text);
		_title.alignment = alignment;
	}
	public void SetTitle(string text)
	{
		if (_title == null) {
			return;
		}
		_title.text = text;
	}

	/// <summary>
	/// Sets the size of the Dialog rect only, not the root or background.
	/// </summary>
	public void SetWH(float w, float h)
	{
		Vector2 _vec = _dialog.GetComponent<RectTransform> ().sizeDelta;

		_vec.x = w;
		_vec.y = h;

		_dialog.GetComponent<RectTransform> ().sizeDelta = _vec;
	}

	public float DialogHeight
	{
		get
		{
			return _dialog.GetComponent<RectTransform> ().sizeDelta.y;
		}

		set
		{
			Vector2 _vec = _dialog.GetComponent<RectTransform> ().sizeDelta;
			_vec.y = value;
			_dialog.GetComponent<RectTransform> ().sizeDelta = _vec;
		}
	}

	public float DialogWidth
	{
		get
		{
			return _dialog.GetComponent<RectTransform> ().sizeDelta.x;
		}

		set
		{
			Vector2 _vec = _dialog.GetComponent<RectTransform> ().sizeDelta;
			_vec.x = value;
			_dialog.GetComponent<RectTransform> ().sizeDelta = _vec;
		}
	}

	/// <summary>
	/// Sets _isOpen at once and neither checks nor sets _isExecuting. Background types other than
	/// Black and Clear leave both backs as they were.
	/// </summary>
	public void Open(Defs.BgType bg_type, bool unuseAnim = false)
	{
		_unuseAnim = unuseAnim;

		_isOpen = true;
		if (_backGround != null) {
			_backGround.SetActive (true);
			if (bg_type == Defs.BgType.Black) {
				if (_blackBack != null) {
					_blackBack.SetActive (true);
				}
				if (_clearBack != null) {
					_clearBack.SetActive (false);
				}
			} else if (bg_type == Defs.BgType.Clear) {
				if (_blackBack != null) {
					_blackBack.SetActive (false);
				}
				if (_clearBack != null) {
					_clearBack.SetActive (true);
				}
			}
		}
        OpenDialogRoutine();
	}

    // isCloseBackGroundEvent: 背景タップで閉じる処理はここには無いので、受け取るだけ
    public void Open(bool unuseAnim = false, bool isCloseBackGroundEvent = true)
    {
        if(_isExecuting)
        {
            // Avoid duplicate animation
            return;
        }

        _isExecuting = true; 
        _unuseAnim = unuseAnim;
        
        if (_backGround != null)
        {
            _backGround.SetActive(true);
        }

        OpenDialogRoutine();
    }

    /// <summary>
    /// The background hides at once, while the dialog shrinks for _showSpeed before CloseCallback
    /// deactivates it.
    /// </summary>
    public void Close()
	{
		if (_isExecuting) {
			// 連続再生を防ぐため
			return;
		}

		_isExecuting = true;

		CloseDialogRoutine ();

		if (_backGround != null) {
			_backGround.SetActive (false);
		}
	}

	protected virtual void OpenDialogRoutine()
	{
		_rootDialog.SetActive (true);
		// Cancelling invokes stops the repeating scroll check too, so that check is started again
		// here.
		CancelInvoke ();
		if (_scrollRect != null) {
			InvokeRepeating ("CheckScrollEnable", 0.5f, 1.0f);
		}
		// Stopping pending close coroutines keeps an earlier Close from hiding the dialog or
		// marking it closed after it has reopened.
		if (_closeCallbackCR != null) {
			StopCoroutine (_closeCallbackCR);
			_closeCallbackCR = null;
		}
		if (_closeStatusCR != null) {
			StopCoroutine (_closeStatusCR);
			_closeStatusCR = null;
		}
		// Stops any scale tween still running, so the new scale starts from a known value.
		iTween.Stop (_dialog);
		float _time = 0.0f;
		if (!_unuseAnim) {
			_dialog.transform.localScale = new Vector3 (0.0f, 0.0f, 1.0f);
			iTween.ScaleTo (_dialog, iTween.Hash ("x", 1, "y", 1, "time", _showSpeed));
			_time = _showSpeed;
		} else {
			_dialog.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		}

		if (_headerMove && UIManager.Instance != null) {
			if (UIManager.Instance.isNeedHeaderScene) {
				UIManager.Instance.commonHeader.Hide(UIManager.Instance.headerShowTime);
			}
			if (UIManager.Instance.isNeedFooterScene) {
				UIManager.Instance.commonFooter.Hide(UIManager.Instance.headerShowTime);
			}
			if (UIManager.Instance.isNeedOptionScene) {
				UIManager.Instance.optionManager.Hide(UIManager.Instance.headerShowTime);
			}
			// When panels are handled, the status waits for headerShowTime instead of _showSpeed,
			// even when that is shorter.
			_time = UIManager.Instance.headerShowTime;
		}
		// Example: with the default speed of 0.4 and no UIManager, _isOpen and _isExecuting are
		// set 0.4 s of unscaled time later.
		InvokeAction (_setOpenStatus, _time, true);
	}

	protected virtual void CloseDialogRoutine()
	{
		float _time = 0.0f;
		// Without animation, the dialog is deactivated at once and only the status update waits.
		if (_unuseAnim) {
			CloseCallback ();
		} else {
			iTween.ScaleTo (_dialog, iTween.Hash ("x", 0, "y", 0, "time", _showSpeed));
			_closeCallbackCR = InvokeAction (CloseCallback, _showSpeed, true);
			_time = _showSpeed;
		}

		if (_headerMove && UIManager.Instance != null) {
			if (UIManager.Instance.isNeedHeaderScene) {
				UIManager.Instance.commonHeader.Show(UIManager.Instance.headerShowTime);
			}
			if (UIManager.Instance.isNeedFooterScene) {
				UIManager.Instance.commonFooter.Show(UIManager.Instance.headerShowTime);
			}
			if (UIManager.Instance.isNeedOptionScene) {
				UIManager.Instance.optionManager.Show(UIManager.Instance.headerShowTime);
			}
			_time = UIManager.Instance.headerShowTime;
		}
		_closeStatusCR = InvokeAction (_setCloseStatus, _time, true);
	}

	/// <summary>
	/// Clears the title and text so the next opening starts empty. Resetting _unuseAnim makes the
	/// next close animate unless Open asks otherwise.
	/// </summary>
	protected void CloseCallback()
	{
		_rootDialog.SetActive (false);
		if (_text != null) {
			_text.text = string.Empty;
		}
		if (_title != null) {
			_title.text = string.Empty;
		}
		_unuseAnim = false;
	}

	protected void _changeOpenStatus()
	{
		// Flips the open state instead of setting it, so its result depends on the state before
		// the call.
		_isOpen = !_isOpen;
		_isExecuting = false;
	}

	protected void _setOpenStatus()
	{
		_isOpen = true;
		_isExecuting = false;
	}

	protected void _setCloseStatus()
	{
		_isOpen = false;
		_isExecuting = false;
	}

	protected void CheckScrollEnable()
	{
		// Vertical scrolling is off whenever the scroll bar object is inactive.
		if (!_scrollBar.activeSelf) {
			_scrollRect.vertical = false;
		} else {
			_scrollRect.vertical = true;
		}
	}
}
