/*
 * Runs adventure-scene transitions with iTween. These are alpha fades on a given image, wipes that
 * slide a background wipe image and then hide it, and background-camera pans followed by fades on
 * character raw images. The effect starters parse a time in seconds, store one finish callback and
 * start a tween whose onupdate and oncomplete name methods of this class; the chain ends in a
 * method that calls the stored callback. finish_action, _time, _TargetImage and the wipe fields
 * are single shared fields, so an effect started before the last one ends replaces them. Awake
 * records three camera x positions: center, and 22 units to each side.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using System.Globalization;

public class AdvEffect : MonoBehaviour
{

	/// <summary>
	/// Image acted on by the alpha fades; each fade call replaces it, and UpdateHandler reads it.
	/// </summary>
	private Image _TargetImage;

	private Color _targetColor;

	private float _time;

	/// <summary>
	/// Local x offset of the left and right camera positions from the center one.
	/// </summary>
	private float camera_movement = 22.0f;



	private System.Action finish_action;
	private string action_arg;

	private Vector3 wipe_vector;
	private Quaternion wipe_quaternion;
	private Image Wipe;
	/// <summary>
	/// Wipe position set by ChangeWipe; the position handlers offset from it, and FinishPosition
	/// puts the wipe back there.
	/// </summary>
	private Vector3 org_transform;
	private Vector3 effect_transform;

	private Vector3 bg_postion_left;
	private Vector3 bg_postion_center;
	private Vector3 bg_postion_right;
	private Vector3 camera_transform;
	/// <summary>
	/// The left, center, right and all handlers index entries 0, 1 and 2, so camera-out effects
	/// need at least three entries; CameraIn fades every entry.
	/// </summary>
	public List<RawImage> _charaRawImages = new List<RawImage>();

	public Image _BackGroundWipe;
	public Image _BackGroundWipeJaggy;
	public Image _BackGroundWipeVertical;
	public Image _BackGroundWipeVerticalJaggy;
	public Camera _BgCamera;

	private void Awake ()
	{
		// The camera positions are filled only in the adv scene; elsewhere they keep Vector3.zero,
		// so a camera-out would pan to x 0.
		if (SceneChangeManager.LoadedSceneName == "adv") {
			bg_postion_center = _BgCamera.transform.localPosition;
			bg_postion_left = bg_postion_center;
			bg_postion_left.x -= camera_movement;
			bg_postion_right = bg_postion_center;
			bg_postion_right.x += camera_movement;
		}
	}

	/// <summary>
	/// A two-step fade on one image: alpha goes from 0 to 1 over time, then FadeOutFinish takes it
	/// from 1 to 0 over half of that. With time "2", the image fades in over 2 s and out over 1 s,
	/// and the callback runs after about 3 s.
	/// </summary>
	public void FadeOutFadeInBackGroundColor (Image image, string time, System.Action finish = null, string finish_arg = "")
	{
		// The image is activated first so the fade is visible; no method here deactivates it
		// again.
		image.gameObject.SetActive (true);
		_TargetImage = image;
		// float.Parse uses the invariant culture and throws on text it cannot read.
		_time = float.Parse (time, CultureInfo.InvariantCulture);

		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "time", _time, "onupdate", "UpdateHandler", "oncomplete", "FadeOutFinish"));

		finish_action = finish;
		action_arg = finish_arg;
	}

	/// <summary>
	/// The image goes from alpha 1 to 0 and is still active, fully transparent, when Finish runs.
	/// </summary>
	public void FadeInBackGroundColor (Image image, string time, System.Action finish = null, string finish_arg = "")
	{
		image.gameObject.SetActive (true);
		_TargetImage = image;
		_time = float.Parse (time, CultureInfo.InvariantCulture);
		iTween.ValueTo (gameObject, iTween.Hash ("from", 1, "to", 0, "time", _time, "onupdate", "UpdateHandler", "oncomplete", "Finish"));

		finish_action = finish;
		action_arg = finish_arg;
	}

	/// <summary>
	/// Alpha goes from 0 to 1, leaving the image opaque when Finish runs.
	/// </summary>
	public void FadeOutBackGroundColor (Image image, string time, System.Action finish = null, string finish_arg = "")
	{
		image.gameObject.SetActive (true);
		_TargetImage = image;
		_time = float.Parse (time, CultureInfo.InvariantCulture);
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "time", _time, "onupdate", "UpdateHandler", "oncomplete", "Finish"));

		finish_action = finish;
		action_arg = finish_arg;
	}


	/// <summary>
	/// ChangeWipe has to run first: it picks the wipe image, places it and stores org_transform.
	/// Traced: rl_wipein moves x from 0 to 1980, lr_wipein from 0 to -1980, tb_wipein moves y from
	/// 0 to 1980, and bt_wipein or any unmatched name takes the last branch, y 0 to -1980.
	/// </summary>
	public void WipeIn (string param, string time, System.Action finish = null, string finish_arg = "")
	{
		_time = float.Parse (time, CultureInfo.InvariantCulture);
		ChangeWipe (param);
		finish_action = finish;
		action_arg = finish_arg;
		if (param == "rl_wipein" || param == "tb_wipein" || param == "jaggy_rl_wipein" || param == "jaggy_tb_wipein") {
			if (param == "rl_wipein" || param == "jaggy_rl_wipein") {
				iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1980, "time", _time, "onupdate", "UpdateHandlerPositionHorizontal", "oncomplete", "FinishPosition"));
			} else {
				iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1980, "time", _time, "onupdate", "UpdateHandlerPositionVertical", "oncomplete", "FinishPosition"));
			}
		} else if (param == "lr_wipein" || param == "jaggy_lr_wipein") {
			iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", -1980, "time", _time, "onupdate", "UpdateHandlerPositionHorizontal", "oncomplete", "FinishPosition"));
		} else {
			iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", -1980, "time", _time, "onupdate", "UpdateHandlerPositionVertical", "oncomplete", "FinishPosition"));
		}
	}

	/// <summary>
	/// Wipe-outs start away from 0 and end at 0. Horizontal x is newValue minus org x, so
	/// lr_wipeout, stored at 1980, runs from -1980 to 0, and rl_wipeout, stored at -1980, runs from
	/// 1980 to 0; tb_wipeout goes from y 1980 to 0, and bt_wipeout from -1980 to 0.
	/// </summary>
	public void WipeOut (string param, string time, System.Action finish = null, string finish_arg = "")
	{
		_time = float.Parse (time, CultureInfo.InvariantCulture);
		ChangeWipe (param);
		finish_action = finish;
		action_arg = finish_arg;
		if (param == "rl_wipeout" || param == "tb_wipeout" || param == "jaggy_rl_wipeout" || param == "jaggy_tb_wipeout") {
			if (param == "rl_wipeout" || param == "jaggy_rl_wipeout") {
				iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", -1980, "time", _time, "onupdate", "UpdateHandlerPositionHorizontal", "oncomplete", "FinishPosition"));
			} else {
				iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", -1980, "time", _time, "onupdate", "UpdateHandlerPositionVertical", "oncomplete", "FinishPosition"));
			}
		} else if (param == "lr_wipeout" || param == "jaggy_lr_wipeout") {
			iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1980, "time", _time, "onupdate", "UpdateHandlerPositionHorizontal", "oncomplete", "FinishPosition"));
		} else {
			iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1980, "time", _time, "onupdate", "UpdateHandlerPositionVertical", "oncomplete", "FinishPosition"));
		}
	}

	/// <summary>
	/// Fades every raw image in _charaRawImages from alpha 1 to 0, then fires the callback through
	/// CameraInFinish.
	/// </summary>
	public void CameraIn (string param, string time, System.Action finish = null, string finish_arg = "")
	{
		_time = float.Parse (time, CultureInfo.InvariantCulture);
		finish_action = finish;
		action_arg = finish_arg;
		iTween.ValueTo (gameObject, iTween.Hash ("from", 1, "to", 0, "time", _time, "onupdate", "UpdateHandlerCameraIn", "oncomplete", "CameraInFinish"));
	}

	public void CameraOut (string param, string time, System.Action finish = null, string finish_arg = "")
	{
		_time = float.Parse (time, CultureInfo.InvariantCulture);
		finish_action = finish;
		action_arg = finish_arg;
		// The move runs on the camera's GameObject, so oncompletetarget sends the completion to
		// this component and oncompleteparams passes the duration on to the follow-up fade. A
		// param matching none of the four names starts no tween, and the callback never runs.
		if (param == "leftcameraout") {
			iTween.MoveTo (_BgCamera.gameObject, iTween.Hash ("x", bg_postion_left.x, "time", _time, "easeType", iTween.EaseType.linear, "oncomplete", "LeftCameraOutFinish", "oncompletetarget", gameObject, "oncompleteparams", _time));
		} else if (param == "centercameraout") {
			iTween.MoveTo (_BgCamera.gameObject, iTween.Hash ("x", bg_postion_center.x, "time", _time, "easeType", iTween.EaseType.linear, "oncomplete", "CenterCameraOutFinish", "oncompletetarget", gameObject, "oncompleteparams", _time));
		} else if (param == "allcameraout") {
			iTween.MoveTo (_BgCamera.gameObject, iTween.Hash ("x", bg_postion_center.x, "time", _time, "easeType", iTween.EaseType.linear, "oncomplete", "AllCameraOutFinish", "oncompletetarget", gameObject, "oncompleteparams", _time));
		} else if (param == "rightcameraout") {
			iTween.MoveTo (_BgCamera.gameObject, iTween.Hash ("x", bg_postion_right.x, "time", _time, "easeType", iTween.EaseType.linear, "oncomplete", "RightCameraOutFinish", "oncompletetarget", gameObject, "oncompleteparams", _time));
		}
	}

	/// <summary>
	/// Second stage of a left camera-out: fades raw image 0 from alpha 0 to 1 over the passed
	/// duration; the center, all and right stages read _time instead.
	/// </summary>
	public void LeftCameraOutFinish (float param)
	{
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "time", param, "onupdate", "UpdateHandlerLeft", "oncomplete", "CameraInFinish"));
	}

	public void CenterCameraOutFinish (float param)
	{
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "time", _time, "onupdate", "UpdateHandlerCenter", "oncomplete", "CameraInFinish"));
	}

	public void AllCameraOutFinish (float param)
	{
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "time", _time, "onupdate", "UpdateHandlerAll", "oncomplete", "CameraInFinish"));
	}

	public void RightCameraOutFinish (float param)
	{
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "time", _time, "onupdate", "UpdateHandlerRight", "oncomplete", "CameraInFinish"));
	}

	/// <summary>
	/// Picks the straight or jaggy, horizontal or vertical wipe image from the command and sets its
	/// start position: wipe-ins at the origin, wipe-outs 1980 units along their axis.
	/// </summary>
	private void ChangeWipe (string param)
	{
		if (param == "lr_wipein" || param == "lr_wipeout" || param == "jaggy_lr_wipein" || param == "jaggy_lr_wipeout") {
			if (param == "lr_wipein" || param == "lr_wipeout") {
				Wipe = _BackGroundWipe;
			} else {
				Wipe = _BackGroundWipeJaggy;
			}
			wipe_vector = Wipe.transform.localScale;
			wipe_quaternion = Wipe.transform.rotation;
			effect_transform = Wipe.transform.localPosition;
			if (param == "lr_wipein" || param == "jaggy_lr_wipein") {
				// Only the lr wipe-ins mirror the image horizontally, by setting scale x to -1.
				wipe_vector.x = -1.0f;
				effect_transform.x = 0;
				effect_transform.y = 0;
			} else {
				effect_transform.x = 1980;
				effect_transform.y = 0;
			}
			Wipe.transform.localScale = wipe_vector;
			transform.rotation = wipe_quaternion;
			Wipe.transform.localPosition = effect_transform;
		} else if (param == "rl_wipein" || param == "rl_wipeout" || param == "jaggy_rl_wipein" || param == "jaggy_rl_wipeout") {
			if (param == "rl_wipein" || param == "rl_wipeout") {
				Wipe = _BackGroundWipe;
			} else {
				Wipe = _BackGroundWipeJaggy;
			}
			wipe_vector = Wipe.transform.localScale;
			wipe_quaternion = Wipe.transform.rotation;
			effect_transform = Wipe.transform.localPosition;
			if (param == "rl_wipein" || param == "jaggy_rl_wipein") {
				effect_transform.x = 0;
				effect_transform.y = 0;
			} else {
				effect_transform.x = 1980;
				effect_transform.y = 0;
			}
			// Negates x, so rl_wipeout stores -1980 while rl_wipein stays at 0.
			effect_transform.x = effect_transform.x * -1.0f;
			Wipe.transform.localPosition = effect_transform;
			Wipe.transform.localScale = wipe_vector;
			transform.rotation = wipe_quaternion;
			Wipe.transform.localPosition = effect_transform;
		} else if (param == "tb_wipein" || param == "tb_wipeout" || param == "jaggy_tb_wipein" || param == "jaggy_tb_wipeout") {
			if (param == "tb_wipein" || param == "tb_wipeout") {
				Wipe = _BackGroundWipeVertical;
			} else {
				Wipe = _BackGroundWipeVerticalJaggy;
			}
			wipe_vector = Wipe.transform.localScale;
			wipe_quaternion = Wipe.transform.rotation;
			effect_transform = Wipe.transform.localPosition;
			if (param == "tb_wipein" || param == "jaggy_tb_wipein") {
				effect_transform.x = 0;
				effect_transform.y = 0;
			} else {
				effect_transform.x = 0;
				effect_transform.y = 1980;
			}
			Wipe.transform.localPosition = effect_transform;
		} else if (param == "bt_wipein" || param == "bt_wipeout" || param == "jaggy_bt_wipein" || param == "jaggy_bt_wipeout") {
			if (param == "bt_wipein" || param == "bt_wipeout") {
				Wipe = _BackGroundWipeVertical;
			} else {
				Wipe = _BackGroundWipeVerticalJaggy;
			}
			wipe_vector = Wipe.transform.localScale;
			wipe_quaternion = Wipe.transform.rotation;
			effect_transform = Wipe.transform.localPosition;
			if (param == "bt_wipein" || param == "jaggy_bt_wipein") {
				effect_transform.x = 0;
				effect_transform.y = 0;
			} else {
				effect_transform.x = 0;
				effect_transform.y = -1980;
			}
			Wipe.transform.localPosition = effect_transform;
		} else {
			// Unmatched names reuse _BackGroundWipe at its current position.
			Wipe = _BackGroundWipe;
			wipe_vector = Wipe.transform.localScale;
			wipe_quaternion = Wipe.transform.rotation;
			effect_transform = Wipe.transform.localPosition;
			Wipe.transform.localPosition = effect_transform;
		}
		// Saved after positioning, so the handlers and FinishPosition use the start position just
		// set; enabling the Image makes the wipe draw.
		org_transform = Wipe.transform.localPosition;
		Wipe.enabled = true;
	}


	public void UpdateHandler (float newValue)
	{ 
		_targetColor = _TargetImage.color;
		_targetColor.a = newValue;
		_TargetImage.color = _targetColor;
	}

	public void UpdateHandlerPositionHorizontal (float newValue)
	{
		// Subtracts the stored x: with org x 1980 and newValue 500, x becomes -1480.
		Wipe.transform.localPosition = new Vector3 (newValue - org_transform.x, org_transform.y, org_transform.z);
	}

	public void UpdateHandlerPositionVertical (float newValue)
	{
		// Adds the stored y, whereas the horizontal handler subtracts x.
		Wipe.transform.localPosition = new Vector3 (org_transform.x, newValue + org_transform.y, org_transform.z);
	}

	public void UpdateHandlerCameraIn (float newValue)
	{ 
		for (int i = 0; i < _charaRawImages.Count; i++) {
			_targetColor = _charaRawImages [i].color;
			_targetColor.a = newValue;
			_charaRawImages [i].color = _targetColor;
		}
	}

	public void UpdateHandlerLeft (float newValue)
	{
		_targetColor = _charaRawImages [0].color;
		_targetColor.a = newValue;
		_charaRawImages [0].color = _targetColor;
		camera_transform = _BgCamera.transform.localPosition;
	}

	public void UpdateHandlerCenter (float newValue)
	{
		_targetColor = _charaRawImages [1].color;
		_targetColor.a = newValue;
		_charaRawImages [1].color = _targetColor;
	}

	public void UpdateHandlerAll (float newValue)
	{
		// Takes entry 1's colour, so entries 0 and 2 also get its RGB along with the new alpha.
		_targetColor = _charaRawImages [1].color;
		_targetColor.a = newValue;
		_charaRawImages [0].color = _targetColor;
		_charaRawImages [1].color = _targetColor;
		_charaRawImages [2].color = _targetColor;
	}

	public void UpdateHandlerRight (float newValue)
	{ 
		_targetColor = _charaRawImages [2].color;
		_targetColor.a = newValue;
		_charaRawImages [2].color = _targetColor;
	}

	public void CameraInFinish ()
	{
		if (finish_action != null) {
			finish_action ();
		}
	}

	public void FinishPosition ()
	{
		// Restores the start position and disables the Image so the wipe stops drawing before the
		// callback runs.
		Wipe.transform.localPosition = org_transform;
		Wipe.enabled = false;
		if (finish_action != null) {
			finish_action ();
		}
	}

	public void FadeOutFinish ()
	{
		// Second half of FadeOutFadeInBackGroundColor: fades the same image back to 0 over half
		// the original time.
		iTween.ValueTo (gameObject, iTween.Hash ("from", 1, "to", 0, "time", _time / 2, "onupdate", "UpdateHandler", "oncomplete", "FadeInFinish"));
	}

	public void FadeInFinish ()
	{
		if (finish_action != null) {
			finish_action ();
		}
	}

	public void Finish ()
	{
		if (finish_action != null) {
			finish_action ();
		}
	}
}
