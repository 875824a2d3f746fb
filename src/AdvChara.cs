/*
 * Fades character portraits in and out on six UI image slots, arranged as two rows of left, center
 * and right. ShowChara joins a slot command with either a sprite key or "delete".
 * ShowCharaCoroutine reads that command to pick the image, the tween time and the names of the
 * slot's update and finish methods, then starts an iTween value tween on this GameObject. iTween
 * calls the named UpdateHandler method with each new value to set the image's alpha, and calls the
 * named Finish method at the end to snap the alpha and fire the stored callback. CharaDeleteStatus
 * records, per image, whether the last command hid it, and the Finish methods read it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public class AdvChara : MonoBehaviour
{
	/// <summary>
	/// Supplies _CharaImages, the sprites looked up by the second command part when a character is
	/// shown.
	/// </summary>
	public Adventure _Adventure;

	public Image CharaLeft;
	public Image CharaCenter;
	public Image CharaRight;
	public Image SecondCharaLeft;
	public Image SecondCharaCenter;
	public Image SecondCharaRight;
	public Image Target;
	/// <summary>
	/// A single callback shared by all six slots: each ShowChara call replaces it, and whichever
	/// tween completes next calls the current value.
	/// </summary>
	private System.Action finish_action;
	private string action_arg;

	/// <summary>
	/// Fade length in seconds for commands without the _direct suffix; _direct_time is used for the
	/// twelve _direct names.
	/// </summary>
	private float _time = 0.4f;
	/// <summary>
	/// Scratch colour reused by every update handler; Unity colours are structs, so the alpha is
	/// edited on a copy and written back.
	/// </summary>
	private Color _targetColor;


	private string[] chara_params;
	private string[] show_params;

	private float _direct_time;





	/// <summary>
	/// Per image, true when the last command on it was a delete; the Finish methods read it to tell
	/// whether the fade should end at alpha 0 or 1.
	/// </summary>
	protected Dictionary<Image, bool> CharaDeleteStatus = new Dictionary<Image, bool> ();

	/// <summary>
	/// Seeds a false entry for every slot so the Finish methods' indexer reads cannot throw
	/// KeyNotFoundException before the first command on that slot.
	/// </summary>
	private void Awake ()
	{
		CharaDeleteStatus [CharaLeft] = false;
		CharaDeleteStatus [CharaCenter] = false;
		CharaDeleteStatus [CharaRight] = false;
		CharaDeleteStatus [SecondCharaLeft] = false;
		CharaDeleteStatus [SecondCharaCenter] = false;
		CharaDeleteStatus [SecondCharaRight] = false;
	}


	//キャラ演出
	public void ShowChara (string param1, string param2, System.Action finish = null, string finish_arg = "")
	{
		// A null finish clears the callback from the previous command, so it cannot fire again
		// when this command ends.
		if (finish != null) {
			finish_action = finish;
			action_arg = finish_arg;
		} else {
			finish_action = null;
			action_arg = finish_arg;
		}
		// The two parts are joined with '^' and split again in ShowCharaCoroutine, so neither may
		// contain '^': with "a^b" and "c", the command would read "a" and the key "b".
		ShowCharaCoroutine (param1 + '^' + param2);
	}




	/// <summary>
	/// Returns _direct_time for the twelve command names ending in _direct, with or without the pre
	/// and second prefixes, and _time (0.4 s) for everything else.
	/// </summary>
	private float GetTweenTime (string param1)
	{
		float ret = _time;
		switch (param1) {
		case "preshowchara_left_direct":
		case "preshowchara_center_direct":
		case "preshowchara_right_direct":
		case "presecond_showchara_left_direct":
		case "presecond_showchara_center_direct":
		case "presecond_showchara_right_direct":
		case "showchara_left_direct":
		case "showchara_center_direct":
		case "showchara_right_direct":
		case "second_showchara_left_direct":
		case "second_showchara_center_direct":
		case "second_showchara_right_direct":
			ret = _direct_time;
			break;
		default:
			ret = _time;
			break;
		}
		return ret;	
	}

	/// <summary>
	/// Maps a command to the name of the update method iTween calls with each tweened value; the
	/// pre and _direct forms share their slot's handler, and any unknown name falls back to the
	/// first-row left slot.
	/// </summary>
	private string GetUpdateTarget (string param1)
	{
		string ret = "UpdateHandlerLeft";
		switch (param1) {
		case "preshowchara_left_direct":
		case "preshowchara_left":
		case "showchara_left_direct":
		case "showchara_left":
			ret = "UpdateHandlerLeft";
			break;
		case "preshowchara_center_direct":
		case "preshowchara_center":
		case "showchara_center_direct":
		case "showchara_center":
			ret = "UpdateHandlerCenter";
			break;
		case "preshowchara_right_direct":
		case "preshowchara_right":
		case "showchara_right_direct":
		case "showchara_right":
			ret = "UpdateHandlerRight";
			break;
		case "presecond_showchara_left_direct":
		case "presecond_showchara_left":
		case "second_showchara_left_direct":
		case "second_showchara_left":
			ret = "UpdateHandlerSecondLeft";
			break;
		case "presecond_showchara_center_direct":
		case "presecond_showchara_center":
		case "second_showchara_center_direct":
		case "second_showchara_center":
			ret = "UpdateHandlerSecondCenter";
			break;
		case "presecond_showchara_right_direct":
		case "presecond_showchara_right":
		case "second_showchara_right_direct":
		case "second_showchara_right":
			ret = "UpdateHandlerSecondRight";
			break;
		default:
			ret = "UpdateHandlerLeft";
			break;
		}
		return ret;
	}

	/// <summary>
	/// Same mapping as GetUpdateTarget, but to the completion method; each returned string has to
	/// stay equal to a public method name here, because iTween calls it by name.
	/// </summary>
	private string GetFinishTarget (string param1)
	{
		string ret = "FinishLeft";
		switch (param1) {
		case "preshowchara_left_direct":
		case "preshowchara_left":
		case "showchara_left_direct":
		case "showchara_left":
			ret = "FinishLeft";
			break;
		case "preshowchara_center_direct":
		case "preshowchara_center":
		case "showchara_center_direct":
		case "showchara_center":
			ret = "FinishCenter";
			break;
		case "preshowchara_right_direct":
		case "preshowchara_right":
		case "showchara_right_direct":
		case "showchara_right":
			ret = "FinishRight";
			break;
		case "presecond_showchara_left_direct":
		case "presecond_showchara_left":
		case "second_showchara_left_direct":
		case "second_showchara_left":
			ret = "FinishSecondLeft";
			break;
		case "presecond_showchara_center_direct":
		case "presecond_showchara_center":
		case "second_showchara_center_direct":
		case "second_showchara_center":
			ret = "FinishSecondCenter";
			break;
		case "presecond_showchara_right_direct":
		case "presecond_showchara_right":
		case "second_showchara_right_direct":
		case "second_showchara_right":
			ret = "FinishSecondRight";
			break;
		default:
			ret = "FinishLeft";
			break;
		}
		return ret;
	}

	/// <summary>
	/// Resolves the slot image for a command; unknown names, misspelt ones included, act on
	/// CharaLeft.
	/// </summary>
	private Image GetImageTarget (string param1)
	{
		Image ret = CharaLeft;
		switch (param1) {
		case "preshowchara_left_direct":
		case "preshowchara_left":
		case "showchara_left_direct":
		case "showchara_left":
			ret = CharaLeft;
			break;
		case "preshowchara_center_direct":
		case "preshowchara_center":
		case "showchara_center_direct":
		case "showchara_center":
			ret = CharaCenter;
			break;
		case "preshowchara_right_direct":
		case "preshowchara_right":
		case "showchara_right_direct":
		case "showchara_right":
			ret = CharaRight;
			break;
		case "presecond_showchara_left_direct":
		case "presecond_showchara_left":
		case "second_showchara_left_direct":
		case "second_showchara_left":
			ret = SecondCharaLeft;
			break;
		case "presecond_showchara_center_direct":
		case "presecond_showchara_center":
		case "second_showchara_center_direct":
		case "second_showchara_center":
			ret = SecondCharaCenter;
			break;
		case "presecond_showchara_right_direct":
		case "presecond_showchara_right":
		case "second_showchara_right_direct":
		case "second_showchara_right":
			ret = SecondCharaRight;
			break;
		default:
			ret = CharaLeft;
			break;
		}
		return ret;
	}

	/// <summary>
	/// Element 0 is the slot command, element 1 is "delete" or a sprite key. For
	/// "showchara_center^hero", CharaCenter gets _CharaImages["hero"], fades from alpha 0 to 1 over
	/// 0.4 s, and then FinishCenter runs.
	/// </summary>
	private void ShowCharaCoroutine (string param)
	{
		chara_params = param.Split ('^');
		show_params = chara_params [1].Split ('.');
		if (chara_params [1] == "delete") {
			// The slot is flagged before tweening so its Finish method treats the end as a
			// fade-out.
			CharaDeleteStatus [GetImageTarget (chara_params [0])] = true;
			// The fade-out tween runs only without "_direct"; the "_direct" branch sets alpha to 0
			// at once and starts no tween, so no Finish method runs and the finish callback is
			// called here instead.
			if (chara_params [0].IndexOf ("_direct") == -1) {
				// Alpha tweens from 1 to 0; iTween sends each value to the slot's UpdateHandler
				// and calls its Finish on completion.
				iTween.ValueTo (gameObject, iTween.Hash ("from", 1, "to", 0, "time", GetTweenTime (chara_params [0]), "onupdate", GetUpdateTarget (chara_params [0]), "oncomplete", GetFinishTarget (chara_params [0])));
			} else {
				_targetColor = GetImageTarget (chara_params [0]).color;
				_targetColor.a = 0;
				GetImageTarget (chara_params [0]).color = _targetColor;
				if (finish_action != null) {
					finish_action ();
				}
			}
		} else {
			// Clearing the flag makes the Finish method expect full opacity.
			CharaDeleteStatus [GetImageTarget (chara_params [0])] = false;
			GetImageTarget (chara_params [0]).sprite = _Adventure._CharaImages [chara_params [1]];
			// Sizes the RectTransform to the sprite bounds times 100: bounds of 5.12 by 10.24
			// units give a 512 by 1024 sizeDelta.
			GetImageTarget (chara_params [0]).GetComponent<RectTransform> ().sizeDelta = new Vector2 (GetImageTarget (chara_params [0]).sprite.bounds.size.x * 100, GetImageTarget (chara_params [0]).sprite.bounds.size.y * 100);
			// Fades in from alpha 0; the _direct forms still tween here, only over _direct_time
			// instead of _time.
			iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "time", GetTweenTime (chara_params [0]), "onupdate", GetUpdateTarget (chara_params [0]), "oncomplete", GetFinishTarget (chara_params [0])));
		}
	}

	/// <summary>
	/// Writes the tweened value into CharaLeft's alpha and keeps its RGB; the other five handlers
	/// do the same for their own slot.
	/// </summary>
	public void UpdateHandlerLeft (float newValue)
	{ 
		_targetColor = CharaLeft.color;
		_targetColor.a = newValue;
		CharaLeft.color = _targetColor;

	}

	public void UpdateHandlerCenter (float newValue)
	{ 
		_targetColor = CharaCenter.color;
		_targetColor.a = newValue;
		CharaCenter.color = _targetColor;
	}

	public void UpdateHandlerRight (float newValue)
	{ 
		_targetColor = CharaRight.color;
		_targetColor.a = newValue;
		CharaRight.color = _targetColor;
	}

	public void UpdateHandlerSecondLeft (float newValue)
	{ 
		_targetColor = SecondCharaLeft.color;
		_targetColor.a = newValue;
		SecondCharaLeft.color = _targetColor;

	}

	public void UpdateHandlerSecondCenter (float newValue)
	{ 
		_targetColor = SecondCharaCenter.color;
		_targetColor.a = newValue;
		SecondCharaCenter.color = _targetColor;
	}

	public void UpdateHandlerSecondRight  (float newValue)
	{ 
		_targetColor = SecondCharaRight.color;
		_targetColor.a = newValue;
		SecondCharaRight.color = _targetColor;
	}

	/// <summary>
	/// Snaps the alpha to its end value only while it is still exactly at the start value (1 after
	/// a delete, 0 after a show), then fires the shared callback. The other five Finish methods
	/// repeat this for their slot.
	/// </summary>
	public void FinishLeft ()
	{
		if (CharaDeleteStatus [CharaLeft]) {	
			if (CharaLeft.color.a == 1) {
				UpdateHandlerLeft (0f);
			}
		} else {
			if (CharaLeft.color.a == 0) {
				UpdateHandlerLeft (1f);
			}
		}
		if (finish_action != null) {
			finish_action ();
		}
	}

	public void FinishCenter ()
	{
		if (CharaDeleteStatus [CharaCenter]) {	
			if (CharaCenter.color.a == 1) {
				UpdateHandlerCenter (0f);
			}
		} else {
			if (CharaCenter.color.a == 0) {
				UpdateHandlerCenter (1f);
			}
		}
		if (finish_action != null) {
			finish_action ();
		}
	}

	public void FinishRight ()
	{
		if (CharaDeleteStatus [CharaRight]) {	
			if (CharaRight.color.a == 1) {
				UpdateHandlerRight (0f);
			}
		} else {
			if (CharaRight.color.a == 0) {
				UpdateHandlerRight (1f);
			}
		}
		if (finish_action != null) {
			finish_action ();
		}
	}

	public void FinishSecondLeft ()
	{
		if (CharaDeleteStatus [SecondCharaLeft]) {	
			if (SecondCharaLeft.color.a == 1) {
				UpdateHandlerSecondLeft (0f);
			}
		} else {
			if (SecondCharaLeft.color.a == 0) {
				UpdateHandlerSecondLeft (1f);
			}
		}
		if (finish_action != null) {
			finish_action ();
		}
	}

	public void FinishSecondCenter ()
	{
		if (CharaDeleteStatus [SecondCharaCenter]) {	
			if (SecondCharaCenter.color.a == 1) {
				UpdateHandlerSecondCenter (0f);
			}
		} else {
			if (SecondCharaCenter.color.a == 0) {
				UpdateHandlerSecondCenter (1f);
			}
		}
		if (finish_action != null) {
			finish_action ();
		}
	}

	public void FinishSecondRight ()
	{
		if (CharaDeleteStatus [SecondCharaRight]) {	
			if (SecondCharaRight.color.a == 1) {
				UpdateHandlerSecondRight (0f);
			}
		} else {
			if (SecondCharaRight.color.a == 0) {
				UpdateHandlerSecondRight (1f);
			}
		}
		if (finish_action != null) {
			finish_action ();
		}
	}
}
