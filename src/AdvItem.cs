/*
 * Fades item pictures in and out across six UI slots, a first and a second row of left, center and
 * right, using iTween value tweens. ShowItem joins its two arguments with '^' and
 * ShowItemCoroutine splits them again. The first part is a slot key that four parallel switches
 * turn into a tween time, a per-frame alpha handler name, a completion handler name and the target
 * Image. The second part is either "delete" or a key into the adventure's item image table. A
 * per-slot delete flag is set before each tween so the Finish handlers know whether alpha should
 * end at 0 or 1; they then run the single stored finish callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdvItem : MonoBehaviour {
	public Adventure _Adventure;
	public Image ItemLeft, ItemCenter, ItemRight;
	public Image SecondItemLeft, SecondItemCenter, SecondItemRight;
	/// <summary>
	/// Delete flag per slot Image: true after a delete request and false after a show request.
	/// Awake seeds all six keys so the indexer reads in the Finish handlers always find their slot.
	/// </summary>
	protected Dictionary<Image, bool> ItemDeleteStatus = new Dictionary<Image, bool>();
	public Image Target;
	/// <summary>
	/// Callback for the completion of the most recent request; while it is null, nothing extra runs
	/// when a fade ends.
	/// </summary>
	private Action finish_action;
	private string action_arg;

	/// <summary>
	/// Default fade length in seconds, used by every slot key without the "_direct" suffix.
	/// </summary>
	private float _time = 0.4f;
	/// <summary>
	/// Scratch colour: Color is a struct, so alpha is changed on a copy, and the copy is written
	/// back to the image.
	/// </summary>
	private Color _targetColor;

	/// <summary>
	/// Holds the slot key at [0] and the sprite key or "delete" at [1] after each split.
	/// </summary>
	private string[] item_params;
	private string[] show_params;

	private float _direct_time;	// ショートカットムービーで使用する
	/// <summary>
	/// Every slot field must be assigned in the inspector before Awake runs, because Dictionary
	/// rejects null keys.
	/// </summary>
	private void Awake() {
		ItemDeleteStatus[ItemLeft] = false;
		ItemDeleteStatus[ItemCenter] = false;
		ItemDeleteStatus[ItemRight] = false;
		ItemDeleteStatus[SecondItemLeft] = false;
		ItemDeleteStatus[SecondItemCenter] = false;
		ItemDeleteStatus[SecondItemRight] = false;
	}

	// アイテムを出します
	//（state_param : [showitem_left, おて]）
	public void ShowItem(string param1, string param2, Action finish = null, string finish_arg = "") {
		if (finish != null) {
			this.finish_action = finish;
			this.action_arg = finish_arg;
		} else {
			this.finish_action = null;
		}

		ShowItemCoroutine(param1 + "^" + param2);
	}

	// Item用のTween時間を取得
	private float GetTweenTime(string param1) {
		// The twelve "_direct" keys (pre and plain, first and second row) take _direct_time. Every
		// other key, including an unknown one, takes the 0.4 s default.
		float _time = this._time;
		switch(param1) {
			case "preshowitem_left_direct" : case "preshowitem_center_direct" : case "preshowitem_right_direct" :
			case "presecond_showitem_left_direct" : case "presecond_showitem_center_direct" : case "presecond_showitem_right_direct" :
			case "showitem_left_direct" : case "showitem_center_direct" : case "showitem_right_direct" :
			case "second_showitem_left_direct" : case "second_showitem_center_direct" : case "second_showitem_right_direct" :	// ShortCutMovieで使用する
				_time = this._direct_time;
			break;

			default :
				_time = this._time;
			break;
		}

		return _time;
	}

	// Item用のTweenターゲットを取得
	private string GetUpdateTarget(string param1) {
		// Returns the name of the public method that iTween calls by name on this object each
		// frame with the tweened float, so it must match an UpdateHandler method exactly. An
		// unknown key falls back to the left slot.
		string _target = "UpdateHandlerLeft";
		switch(param1) {
			case "preshowitem_left_direct" : case "preshowitem_left" : case "showitem_left_direct" : case "showitem_left" :
				_target = "UpdateHandlerLeft";
				break;
			case "preshowitem_center_direct" : case "preshowitem_center" : case "showitem_center_direct" : case "showitem_center" :
				_target = "UpdateHandlerCenter";
				break;
			case "preshowitem_right_direct" : case "preshowitem_right" : case "showitem_right_direct" : case "showitem_right" :
				_target = "UpdateHandlerRight";
				break;

			case "presecond_showitem_left_direct" : case "presecond_showitem_left" : case "second_showitem_left_direct" : case "second_showitem_left" :
				_target = "UpdateHandlerSecondLeft";
				break;
			case "presecond_showitem_center_direct" : case "presecond_showitem_center" : case "second_showitem_center_direct" : case "second_showitem_center" :
				_target = "UpdateHandlerSecondCenter";
				break;
			case "presecond_showitem_right_direct" : case "presecond_showitem_right" : case "second_showitem_right_direct" : case "second_showitem_right" :
				_target = "UpdateHandlerSecondRight";
				break;

			default :
				_target = "UpdateHandlerLeft";
				break;
		}
		return _target;
	}

	// Item用のTween終了時のターゲットを取得
	private string GetFinishTarget(string param1) {
		// Maps the same keys to completion handler names. This lookup must agree with
		// GetImageTarget and GetUpdateTarget on the slot, or one image would be faded and a
		// different one settled.
		string _target = "FinishLeft";
		switch(param1) {
			case "preshowitem_left_direct" : case "preshowitem_left" : case "showitem_left_direct" : case "showitem_left" :
				_target = "FinishLeft";
				break;
			case "preshowitem_center_direct" : case "preshowitem_center" : case "showitem_center_direct" : case "showitem_center" :
				_target = "FinishCenter";
				break;
			case "preshowitem_right_direct" : case "preshowitem_right" : case "showitem_right_direct" : case "showitem_right" :
				_target = "FinishRight";
				break;

			case "presecond_showitem_left_direct" : case "presecond_showitem_left" : case "second_showitem_left_direct" : case "second_showitem_left" :
				_target = "FinishSecondLeft";
				break;
			case "presecond_showitem_center_direct" : case "presecond_showitem_center" : case "second_showitem_center_direct" : case "second_showitem_center" :
				_target = "FinishSecondCenter";
				break;
			case "presecond_showitem_right_direct" : case "presecond_showitem_right" : case "second_showitem_right_direct" : case "second_showitem_right" :
				_target = "FinishSecondRight";
				break;

			default :
				_target = "FinishLeft";
				break;
		}
		return _target;
	}

	// Item用の画像を取得
	private Image GetImageTarget(string param1) {
		// An unknown key falls back to ItemLeft, as in the other lookups, so a mistyped key fades
		// the first row's left image.
		Image _target = ItemLeft;
		switch(param1) {
			case "preshowitem_left_direct" : case "preshowitem_left" : case "showitem_left_direct" : case "showitem_left" :
				_target = ItemLeft;
				break;
			case "preshowitem_center_direct" : case "preshowitem_center" : case "showitem_center_direct" : case "showitem_center" :
				_target = ItemCenter;
				break;
			case "preshowitem_right_direct" : case "preshowitem_right" : case "showitem_right_direct" : case "showitem_right" :
				_target = ItemRight;
				break;

			case "presecond_showitem_left_direct" : case "presecond_showitem_left" : case "second_showitem_left_direct" : case "second_showitem_left" :
				_target = SecondItemLeft;
				break;
			case "presecond_showitem_center_direct" : case "presecond_showitem_center" : case "second_showitem_center_direct" : case "second_showitem_center" :
				_target = SecondItemCenter;
				break;
			case "presecond_showitem_right_direct" : case "presecond_showitem_right" : case "second_showitem_right_direct" : case "second_showitem_right" :
				_target = SecondItemRight;
				break;

			default :
				_target = ItemLeft;
				break;
		}
		return _target;
	}

	// アイテム描画処理
	private void ShowItemCoroutine(string param) {

		// Example: "showitem_left^おて" splits into ["showitem_left", "おて"]. Input without a '^'
		// yields a single element, and reading item_params[1] then throws.
		item_params = param.Split ('^');
		show_params = item_params[1].Split ('.');

		// Delete on a "_direct" slot sets alpha to 0 at once without a tween, so no Finish handler
		// runs and finish_action is called here instead.
		if(item_params[1] == "delete") {
			ItemDeleteStatus[GetImageTarget(item_params[0])] = true;
			// The match is on the substring "_direct" anywhere in the key. A plain delete fades
			// alpha from 1 to 0 whatever the current alpha is.
			if(item_params[0].IndexOf("_direct") == -1) {
				iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", GetTweenTime(item_params[0]), "onupdate", GetUpdateTarget(item_params[0]), "oncomplete", GetFinishTarget(item_params[0])));
			} else {
				_targetColor = GetImageTarget(item_params[0]).color;
				_targetColor.a = 0;
				GetImageTarget(item_params[0]).color = _targetColor;
				if (finish_action != null) {
					finish_action ();
				}
			}
		} else { 
			ItemDeleteStatus[GetImageTarget(item_params[0])] = false;
			// The second part is used as the lookup key into the adventure's item image table.
			GetImageTarget(item_params[0]).sprite = _Adventure._ItemImages[item_params[1]];
			// Sprite bounds are in world units, so multiplying by 100 gives pixels only for a
			// sprite with 100 pixels per unit. Example: 2.56 × 1.28 units gives a size of 256 ×
			// 128.
			GetImageTarget(item_params[0]).GetComponent<RectTransform> ().sizeDelta = 
				new Vector2 (GetImageTarget(item_params[0]).sprite.bounds.size.x*100, GetImageTarget(item_params[0]).sprite.bounds.size.y*100);
			// A show always fades from 0, even on a slot that is already visible, and "_direct"
			// show keys still tween, only over _direct_time.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", GetTweenTime(item_params[0]), "onupdate", GetUpdateTarget(item_params[0]), "oncomplete", GetFinishTarget(item_params[0])));
		}
	}

	/// <summary>
	/// Writes the tweened value as alpha and leaves RGB as it is. The five handlers below do the
	/// same for their own slot.
	/// </summary>
	public void UpdateHandlerLeft(float newValue) {
		_targetColor = ItemLeft.color;
		_targetColor.a = newValue;
		ItemLeft.color = _targetColor;
	}

	public void UpdateHandlerCenter(float newValue) {
		_targetColor = ItemCenter.color;
		_targetColor.a = newValue;
		ItemCenter.color = _targetColor;
	}

	public void UpdateHandlerRight(float newValue) {
		_targetColor = ItemRight.color;
		_targetColor.a = newValue;
		ItemRight.color = _targetColor;
	}

	public void UpdateHandlerSecondLeft(float newValue) {
		_targetColor = SecondItemLeft.color;
		_targetColor.a = newValue;
		SecondItemLeft.color = _targetColor;
	}

	public void UpdateHandlerSecondCenter(float newValue) {
		_targetColor = SecondItemCenter.color;
		_targetColor.a = newValue;
		SecondItemCenter.color = _targetColor;
	}

	public void UpdateHandlerSecondRight(float newValue) {
		_targetColor = SecondItemRight.color;
		_targetColor.a = newValue;
		SecondItemRight.color = _targetColor;
	}

	/// <summary>
	/// Forces alpha to exactly 0 or 1, as the delete flag says, in case the tween ended short of
	/// its target. The finish callback is shared by all six slots and is replaced, or cleared,
	/// by each call to ShowItem.
	/// </summary>
	public void FinishLeft() {
		if(ItemDeleteStatus[ItemLeft]) {
			// The comparison is exact, so only a fully opaque image is reset. An alpha such as
			// 0.98 stays as it is.
			if(ItemLeft.color.a == 1) {
				UpdateHandlerLeft(0);
			}
		} else {
			if(ItemLeft.color.a == 0) {
				UpdateHandlerLeft(1);
			}
		}

		// The callback runs for whichever slot finishes. Two slots tweening at the same time both
		// invoke the same stored callback.
		if (finish_action != null) {
			finish_action ();
		}
	}

	/// <summary>
	/// Same settle-then-callback steps as FinishLeft, applied to the center slot.
	/// </summary>
	public void FinishCenter() {
		if(ItemDeleteStatus[ItemCenter]) {
			if(ItemCenter.color.a == 1) {
				UpdateHandlerCenter(0);
			}
		} else {
			if(ItemCenter.color.a == 0) {
				UpdateHandlerCenter(1);
			}
		}

		if (finish_action != null) {
			finish_action ();
		}
	}

	public void FinishRight() {
		if(ItemDeleteStatus[ItemRight]) {
			if(ItemRight.color.a == 1) {
				UpdateHandlerRight(0);
			}
		} else {
			if(ItemRight.color.a == 0) {
				UpdateHandlerRight(1);
			}
		}

		if (finish_action != null) {
			finish_action ();
		}
	}

	public void FinishSecondLeft() {
		if(ItemDeleteStatus[SecondItemLeft]) {
			if(SecondItemLeft.color.a == 1) {
				UpdateHandlerSecondLeft(0);
			}
		} else {
			if(SecondItemLeft.color.a == 0) {
				UpdateHandlerSecondLeft(1);
			}
		}

		if (finish_action != null) {
			finish_action ();
		}
	}

	public void FinishSecondCenter() {
		if(ItemDeleteStatus[SecondItemCenter]) {
			if(SecondItemCenter.color.a == 1) {
				UpdateHandlerSecondCenter(0);
			}
		} else {
			if(SecondItemCenter.color.a == 0) {
				UpdateHandlerSecondCenter(1);
			}
		}

		if (finish_action != null) {
			finish_action ();
		}
	}

	/// <summary>
	/// Same steps for the second row's right slot.
	/// </summary>
	public void FinishSecondRight() {
		if(ItemDeleteStatus[SecondItemRight]) {
			if(SecondItemRight.color.a == 1) {
				UpdateHandlerSecondRight(0);
			}
		} else {
			if(SecondItemRight.color.a == 0) {
				UpdateHandlerSecondRight(1);
			}
		}

		if (finish_action != null) {
			finish_action ();
		}
	}
}
