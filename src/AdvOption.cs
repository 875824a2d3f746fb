/*
 * Slides the adventure menu panel sideways with iTween and handles the menu buttons. Each accepted
 * toggle flips isShow and moves the "AdvMenu" rect's local x by ToX one way or the other. Showing
 * blocks further toggles until AdvMenuFinish clears it and runs the one-shot callback stored by
 * SetFinishEvent. The buttons first check that the adventure allows the option menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdvOption : MonoBehaviour {
	public GameObject ObjArrow, ObjMenuBG, ObjMenus;
	private RectTransform rect;
	private Vector3 org_transform;
	float newX;

	private int ToX = -136;
	private int ArrowWidth = 20;
	private bool show_adv_menu = true;
	/// <summary>
	/// isShow starts true, so the first toggle flips it to false and moves x by +136 (x − ToX). The
	/// next toggle moves it back by −136.
	/// </summary>
	private bool isShow = true;
	private bool Showing;
	public BackLogMenu _BackLogMenu;
	public Camera _UICamera;
	private RectTransform Arrow;
	private Adventure _compAdventurePartMenu;
	public AdvSkipDialog _AdvSkipDialog;
	public bool IsHide;
	public AdvResume _AdvResume;
	System.Action option_finish;
	public CommunicationDebug _CommunicationDebug;

	/// <summary>
	/// Click throttle: returns false within 0.5 s of the last accepted click. Only accepted clicks
	/// reset the timestamp, so rapid taps do not extend the lockout.
	/// </summary>
	DateTime OptionLastClickTime = DateTime.Now;
	float ClickDeley = 0.5f; // 秒数
	bool EnebleClickEvent() {
		var diff = DateTime.Now - OptionLastClickTime;
		if (diff.TotalSeconds < ClickDeley) {
			return false;
		} else {
			OptionLastClickTime = DateTime.Now;
			return true;
		}
	}

	private void Awake () {
		_compAdventurePartMenu = GameObject.FindObjectOfType<Adventure>();
		// GameObject.Find returns null when no object has that name, and calling GetComponent on
		// it then throws in Awake.
		rect = GameObject.Find("AdvMenu").GetComponent<RectTransform>();
		Arrow = GameObject.Find("Arrow").GetComponent<RectTransform>();

		org_transform = rect.localPosition;
	}

	// menuが開閉した時に呼ばれる関数
	public void SetFinishEvent(System.Action finish = null) {
		// If the toggle below is refused (menu disabled, busy or throttled), the callback stays
		// stored and runs after a later slide.
		option_finish = finish;
		ClickAdvMenu ();
	}

	public void ClickAdvMenu() {
		if (!_compAdventurePartMenu.OptionMenuEnable () || _BackLogMenu.show_backlog || _AdvSkipDialog.show_skip_dialog) {
			return;
		}

		// The start position is read again on each toggle, so the slide is relative to where the
		// panel sits now.
		org_transform = rect.localPosition;
		if (!Showing) {
			if (EnebleClickEvent ()) {

				isShow = !isShow;
				Showing = true;
				if (isShow) {
					iTween.ValueTo (gameObject, iTween.Hash ("from", org_transform.x, "to", org_transform.x + ToX, "time", 0.15f, "onupdate", "UpdateHandler", "oncomplete", "AdvMenuFinish"));
				} else {
					iTween.ValueTo (gameObject, iTween.Hash ("from", org_transform.x, "to", org_transform.x - ToX, "time", 0.15f, "onupdate", "UpdateHandler", "oncomplete", "AdvMenuFinish"));
				}
			}
		}
	}

	/// <summary>
	/// Timed version: hides the arrow, background and menus during the slide and skips the click
	/// throttle. It tweens the local x by ToX in the same direction as the untimed version.
	/// </summary>
	public void ClickAdvMenu(float time) {
		if(!_compAdventurePartMenu.OptionMenuEnable()) {
			return;
		}

		org_transform = rect.localPosition;
		if (!Showing) {
			isShow = !isShow;
			Showing = true;
			ObjArrow.SetActive (false);
			ObjMenuBG.SetActive (false);
			ObjMenus.SetActive (false);

			iTween.ValueTo(gameObject, iTween.Hash("from", org_transform.x, "to", isShow ? org_transform.x + ToX : org_transform.x - ToX, "time", time, "onupdate", "UpdateHandler", "oncomplete", "AdvMenuFinish2"));
		}
	}

	public void ClickOpenMenu() {
		if (_compAdventurePartMenu.OptionMenuEnable() == false) {
			return;
		}

		if (GetTitleShowing ()) {
			return;
		}

		// The backlog opens only after the slide ends. Of the two callbacks passed to openMenu,
		// one sets the adventure's waiting state and the other clears it.
		SetFinishEvent (() => {
			_BackLogMenu.openMenu (() => {
				_compAdventurePartMenu.SetWaiting (true);
			}, () => {
				_compAdventurePartMenu.SetWaiting (false);
			});
		});
		// Ignored while the slide started by SetFinishEvent is still running, because Showing is
		// already true.
		ClickAdvMenu ();
	}

	public void ClickAutoButton() {
		if (!_compAdventurePartMenu.OptionMenuEnable()) {
			return;
		}

		_compAdventurePartMenu.ClickAutoButton ();
		ClickAdvMenu ();
	}

	public void ClickSkipButton() {
		if (!_compAdventurePartMenu.OptionMenuEnable ()) {
			return;
		}

		SetFinishEvent (() => {
			_AdvSkipDialog.ShowDialog ();
		});
	}

	public bool GetTitleShowing() {
		// Outside the "adv" scene, the title check is skipped and reports that no title is
		// showing.
		if (SceneChangeManager.LoadedSceneName != "adv") {
			return false;
		}
		return _compAdventurePartMenu._AdvTitle.GetTitleShowing ();
	}

	public void ClickHideButton() {
		if (!_compAdventurePartMenu.OptionMenuEnable() || GetTitleShowing()) {
			return;
		}

		IsHide = !IsHide;
		if (IsHide) {
			// The argument is the reverse of IsHide: hiding passes false, and unhiding passes
			// true.
			_compAdventurePartMenu.HideMessageWindow (false);
		} else {
			_compAdventurePartMenu.HideMessageWindow (true);
		}
	}

	public void UpdateHandler(float newValue) {
		if(Showing) {
			// Only x is tweened; y and z stay at the start position.
			rect.localPosition = new Vector3 (newValue, org_transform.y, org_transform.z);
		}
	}

	public void AdvMenuFinish() {
		org_transform = rect.position;
		// In the "CommunicationTest" scene, the debug views are shown while the menu is hidden,
		// because both take !isShow.
		if (Application.loadedLevelName == "CommunicationTest") {
			_CommunicationDebug.ShowCommon (!isShow);
			_CommunicationDebug.AnimationCheckParent.SetActive(!isShow);
		}
		Showing = false;

		if(option_finish != null) {
			option_finish ();
			// Cleared after the call, so each stored callback runs once.
			option_finish = null;
		}
	}

	public void AdvMenuFinish2() {
		ObjArrow.SetActive (true);
		ObjMenuBG.SetActive (true);
		ObjMenus.SetActive (true);
		AdvMenuFinish ();
	}

	public bool GetShowAdvMenu() {
		return isShow;
	}
}
