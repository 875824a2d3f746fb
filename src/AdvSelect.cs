/*
 * Shows up to three choice buttons for a branch in the adventure. Each DoSelect call sets up one
 * button from a "text^number" parameter. Clicking it marks the choice, logs it with the player's
 * name in the highlight colour, and passes the number to GotoSceneCount. When that call's callback
 * fires, all buttons and the background are hidden 0.1 s later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdvSelect : MonoBehaviour {
	[HideInInspector]
	public Adventure _Adventure;
	[Header("選択肢のテキスト")]
	public Text TextSelectA;
	public Text TextSelectB;
	public Text TextSelectC;
	[Header("選択肢のボタン")]
	public Button ButtonSelectA;
	public Button ButtonSelectB;
	public Button ButtonSelectC;
	[Header("選択肢の背景")]
	public GameObject SelectBG;
	[Header("選択肢を選択時の画像(左)")]
	public List<GameObject> _LeftSelected = new List<GameObject> ();
	[Header("選択肢を選択時の画像(右)")]
	public List<GameObject> _RightSelected = new List<GameObject> ();

	// 選択肢用カラーコード
	private string SelectColorTagOpen = "<color=\"#37fffb\">";
	private string SelectColorTagClose = "</color>";

	private void Awake () {
		_Adventure = GameObject.FindObjectOfType<Adventure>();
	}

	// 選択肢を初期化
	private void HideSelect() {
		ButtonSelectA.gameObject.SetActive (false);
		ButtonSelectB.gameObject.SetActive (false);
		ButtonSelectC.gameObject.SetActive (false);

		SelectBG.SetActive (false);
	}

    // 選択肢を表示する
    public virtual void DoSelect(string select, string select_param) {
        // Each choice is set up by a separate call, such as "select_a" and then "select_b". Every
        // call keeps the adventure waiting and hides the message window while buttons are shown.
        _Adventure.SetWaiting(true);
		_Adventure.SetWindow(false);

		// Example: "Go left^12" shows "Go left" and passes 12 on click. A missing or non-numeric
		// second part only fails when the button is clicked.
		string[] param = select_param.Split('^');

		// 選択肢A
		if(select == "select_a") {
			SelectBG.SetActive (true);
			// The selected-marker lists are indexed 0 to 2 by choice, so each needs at least three
			// entries. The markers are hidden when a choice is shown and turned on when it is
			// clicked.
			_LeftSelected [0].SetActive (false);
			_RightSelected [0].SetActive (false);
			TextSelectA.text = param[0];
			ButtonSelectA.gameObject.SetActive(true);
			// Clears listeners from earlier uses of this button, so a click runs only this
			// choice's handler.
			ButtonSelectA.onClick.RemoveAllListeners();
			ButtonSelectA.onClick.AddListener(() => {
				_LeftSelected [0].SetActive (true);
				_RightSelected [0].SetActive (true);
				_Adventure._compBackLogMenu.saveLog (SelectColorTagOpen + _Adventure.GetPlayerName () + SelectColorTagClose, SelectColorTagOpen + param [0] + SelectColorTagClose);
				// Hiding waits for the GotoSceneCount callback and then 0.1 s more, so the
				// selected marker stays visible for a moment.
				_Adventure.GotoSceneCount(int.Parse(param[1]), () => {
					StartCoroutine(DoWaitAndHideSelect(0.1f));
				});
			});
		}
		// 選択肢B
		else if(select == "select_b") {
			SelectBG.SetActive (true);
			_LeftSelected [1].SetActive (false);
			_RightSelected [1].SetActive (false);
			TextSelectB.text = param[0];
			ButtonSelectB.gameObject.SetActive(true);
			ButtonSelectB.onClick.RemoveAllListeners();
			ButtonSelectB.onClick.AddListener(() => {
				_LeftSelected [1].SetActive (true);
				_RightSelected [1].SetActive (true);
				_Adventure._compBackLogMenu.saveLog (SelectColorTagOpen + _Adventure.GetPlayerName () + SelectColorTagClose, SelectColorTagOpen + param [0] + SelectColorTagClose);
				_Adventure.GotoSceneCount(int.Parse(param[1]), () => {
					StartCoroutine(DoWaitAndHideSelect(0.1f));
				});
			});
		} 
		// 選択肢C
		else if(select == "select_c") {
			SelectBG.SetActive (true);
			_LeftSelected [2].SetActive (false);
			_RightSelected [2].SetActive (false);
			TextSelectC.text = param[0];
			ButtonSelectC.gameObject.SetActive(true);
			ButtonSelectC.onClick.RemoveAllListeners();
			ButtonSelectC.onClick.AddListener(() => {
				_LeftSelected [2].SetActive (true);
				_RightSelected [2].SetActive (true);
				_Adventure._compBackLogMenu.saveLog (SelectColorTagOpen + _Adventure.GetPlayerName () + SelectColorTagClose, SelectColorTagOpen + param [0] + SelectColorTagClose);
				_Adventure.GotoSceneCount(int.Parse(param[1]), () => {
					StartCoroutine(DoWaitAndHideSelect(0.1f));
				});
			});
		} else {
			// An unknown select name releases the wait and shows the window again.
			_Adventure.SetWaiting(false);
			_Adventure.SetWindow(true);
		}
	}

	/// <summary>
	/// Hides all three buttons and the background, not just the one that was clicked.
	/// </summary>
	private IEnumerator DoWaitAndHideSelect(float wait) {
		yield return new WaitForSeconds (wait);
		HideSelect();
	}
}
