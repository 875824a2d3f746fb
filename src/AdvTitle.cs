/*
 * Shows an adventure-scene title overlay in one of two modes and hides it again when it is
 * clicked. ShowTitle fills the three texts and picks the mode. With an empty place text, the main
 * and sub banners slide in from opposite sides; otherwise only the place banner fades in. iTween
 * drives both modes through UpdateHandler and then calls AdvTitleStartFinish. ClickTitle plays the
 * same tween backwards, and AdvTitleEndFinish hides everything, restores the positions saved in
 * Awake and runs the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AdvTitle : MonoBehaviour
{
	public Text main_title;
	public Text sub_title;
	public Text place_title;
	public Image main_title_bg;
	public Image sub_title_bg;
	public Image place_title_bg;
	public Button title_button;
	public System.Collections.Generic.List<Sprite> _TitleSprite = new System.Collections.Generic.List<Sprite>();

	private RectTransform main_title_rect;
	private RectTransform sub_title_rect;
	private RectTransform place_title_rect;
	private Vector3 org_main_title_pos;
	private Vector3 org_sub_title_pos;
	private Vector3 org_place_title_pos;
	private Vector3 main_title_transform;
	private Vector3 sub_title_transform;
	private Vector3 place_title_transform;
	private Action finish_action;
	private float ToX = 740.0f;
	private bool show_title = false;
	private bool Showing = false;
	private bool TitleShowing = false;
	private Defs.GameType game_type = Defs.GameType.MAIN_STORY;

	/// <summary>
	/// Uses the enum value as an index into _TitleSprite, so the list needs an entry for every type
	/// passed in; all three banners get the same sprite.
	/// </summary>
	public void SetTitleType(Defs.GameType type)
	{
		main_title_bg.sprite = _TitleSprite[(int)type];
		sub_title_bg.sprite = _TitleSprite[(int)type];
		place_title_bg.sprite = _TitleSprite[(int)type];
	}

	/// <summary>
	/// Saves the banners' starting local positions so AdvTitleEndFinish can put them back after a
	/// slide has moved them.
	/// </summary>
	private void Awake()
	{
		this.main_title_rect = this.main_title_bg.gameObject.GetComponent<RectTransform>();
		this.sub_title_rect = this.sub_title_bg.gameObject.GetComponent<RectTransform>();
		this.place_title_rect = this.place_title_bg.gameObject.GetComponent<RectTransform>();
		this.org_main_title_pos = this.main_title_rect.localPosition;
		this.org_sub_title_pos = this.sub_title_rect.localPosition;
		this.org_place_title_pos = this.place_title_rect.localPosition;
	}

	public void ShowTitle(string main_title_value, string sub_title_value, string place_title_value, Action finish = null)
	{
		TitleShowing = true;
		Showing = true;
		main_title_transform = main_title_rect.position;
		sub_title_transform = sub_title_rect.position;
		place_title_transform = place_title_rect.position;

		main_title.text = main_title_value;
		sub_title.text = sub_title_value;
		place_title.text = place_title_value;

		// An empty place text picks the slide-in of the main and sub titles; any place text picks
		// the place fade alone.
		if (place_title.text.Length > 0) {
			show_title = false;
		} else {
			show_title = true;
		}

		if (show_title)
		{
			this.main_title_bg.gameObject.SetActive(true);
			this.sub_title_bg.gameObject.SetActive(true);
			// Tweens from 1000 to 0: UpdateHandler sets main x to -value and sub x to +value, so
			// the two banners enter from opposite sides and meet at x 0.
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 1000, "to", 0, "time", 1.0f, "onupdate", "UpdateHandler", "oncomplete", "AdvTitleStartFinish"));
		}
		else
		{
			this.place_title_bg.gameObject.SetActive(true);
			// Tweens alpha from 0 to 0.6; UpdateHandler doubles it for the text, so the text is
			// fully opaque halfway through while the black backing stops at 0.6.
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 0.6f, "time", 0.5f, "onupdate", "UpdateHandler", "oncomplete", "AdvTitleStartFinish"));
		}
		this.title_button.gameObject.SetActive(true);

		this.finish_action = finish;
	}

	/// <summary>
	/// Receives each frame's tween value; what the value means depends on show_title, which
	/// ShowTitle sets before starting the tween.
	/// </summary>
	public void UpdateHandler(float newValue)
	{
		if (show_title)
		{
			this.main_title_rect.localPosition = new Vector3(-newValue, this.main_title_rect.localPosition.y, this.main_title_rect.localPosition.z);
			this.sub_title_rect.localPosition = new Vector3(newValue, this.sub_title_rect.localPosition.y, this.sub_title_rect.localPosition.z);
		}
		else
		{
			this.place_title_bg.color = new Color(0.0f, 0.0f, 0.0f, newValue);
			this.place_title.color = new Color(1.0f, 1.0f, 1.0f, newValue * 2.0f);
		}
	}

	public bool GetTitleShowing()
	{
		return TitleShowing;
	}

	/// <summary>
	/// Ignored while Showing is true, so a click during the entrance tween or during the exit tween
	/// does nothing; Showing then stays true until AdvTitleEndFinish.
	/// </summary>
	public void ClickTitle()
	{
		if (!Showing) {
			Showing = true;
			if (show_title)
			{
				iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1000, "time", 1.0f, "onupdate", "UpdateHandler", "oncomplete", "AdvTitleEndFinish"));
			}
			else
			{
				iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.6f, "to", 0.0f, "time", 0.5f, "onupdate", "UpdateHandler", "oncomplete", "AdvTitleEndFinish"));
			}
		}
	}

	public void AdvTitleStartFinish()
	{
		main_title_transform = main_title_rect.position;
		sub_title_transform = sub_title_rect.position;
		place_title_transform = place_title_rect.position;

		Showing = false;
	}

	public void AdvTitleEndFinish()
	{
		this.main_title_bg.gameObject.SetActive(false);
		this.sub_title_bg.gameObject.SetActive(false);
		this.place_title_bg.gameObject.SetActive(false);
		this.title_button.gameObject.SetActive(false);
		this.main_title_rect.localPosition = this.org_main_title_pos;
		this.sub_title_rect.localPosition = this.org_sub_title_pos;
		this.place_title_rect.localPosition = this.org_place_title_pos;
		// The callback runs before the flags clear, so GetTitleShowing still returns true inside
		// it.
		if (finish_action != null) {
			finish_action();
		}
		Showing = false;
		TitleShowing = false;
	}
}
