/*
 * Changes how the adventure message window looks and shakes it. SetWindow picks the window sprite
 * and width from a style name, and the name plate sprite from the speaker side. WindowAnimation
 * starts an iTween shake on this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdvMessage : MonoBehaviour {
	[Header("デフォルトのウインドウ")]
	public Sprite default_window;
	public Sprite default_name;
	[Header("ナレーションのウインドウ")]
	public Sprite narration_window;
	public Sprite narration_name;
	[Header("強調表示のウインドウ")]
	public Sprite strong_window;
	public Sprite strong_name;

	[Header("ウインドウの画像")]
	public Image window_image, name_image;

	public List<Sprite> _nameSprites = new List<Sprite>();
	[HideInInspector]
	public Adventure _Adventure;

	/// <summary>
	/// Index into _nameSprites: left is 0, center is 1, right is 2. Any other talk value gives 0,
	/// so "right" needs at least three sprites in the list.
	/// </summary>
	private int talk_index;
	private RectTransform window_image_rect;

	private void Awake() {
		_Adventure = GameObject.FindObjectOfType<Adventure>();
		window_image_rect = window_image.GetComponent<RectTransform> ();
	}

	public void ShowAutoButton() {
	}

	public void UnShowAutoButton() {
	}

	// ウインドウのデザインを変更する
	public void SetWindow(string window = "", string talk = "") {
		talk_index = 0;
		if(talk == "left") {
			talk_index = 0;
		} else if(talk == "center") {
			talk_index = 1;
		} else if(talk == "right") {
			talk_index = 2;
		}

		// Example: SetWindow("strong", "right") uses strong_window, _nameSprites[2] and width 1180
		// instead of 1080. An unknown style changes nothing at all.
		if(window == string.Empty) {
			window_image.sprite = default_window;
			name_image.sprite = _nameSprites[talk_index];
			window_image_rect.sizeDelta = new Vector2 (1080, 300);
		} else if(window == "narration") {
			window_image.sprite = narration_window;
			name_image.sprite = _nameSprites[talk_index];
			window_image_rect.sizeDelta = new Vector2 (1080, 300);
		} else if(window == "strong") {
			window_image.sprite = strong_window;
			name_image.sprite = _nameSprites[talk_index];
			window_image_rect.sizeDelta = new Vector2 (1180, 300);
		}
	}

	// ウインドウのアニメーションを再生する
	public void WindowAnimation(string animation = "", float time = 0) {
		float _power = 0.4f;

		if (animation == "shake") {
			// Shakes by 0.4 on x and y for the given time. Only "shake" has an effect.
			iTween.ShakePosition(gameObject, iTween.Hash("x", _power, "y", _power, "time", time));
		}
	}
}
