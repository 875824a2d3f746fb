/*
 * Drives one entry on the town map's quest list. SetIcon, for an event locale, and SetTownIcon,
 * for a town locale, pick the difficulty marker, character icon and frame. They also take the town
 * icon sprite from the Town's icon arrays by event_type and sub_type, then activate the entry.
 * SetLock and SetQuestText change lock state and caption only when the value differs, and
 * OpenEffectAction plays a timed iTween unlock sequence whose callbacks are this class's private
 * methods, called by name.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TownItem : MonoBehaviour 
{
	[HideInInspector]
	public UserDataModel.EventLocaleData _EventLocaleData;
	[HideInInspector]
	public EventQuestItem _EventQuestItem;
	[HideInInspector]
	public Town _town;
	private bool ItemLock;
	// ボタン
	[Header("タウンのボタン")]
	public Button town_button;
	// クエストのテキスト
	[Header("クエスト用のテキスト")]
	public Text quest_text;
	[Header("背景")]
	public Image item_bg;
	// レアリティの背景
	[Header("レアの背景")]
	public Image rare_bg;
	// キャラのアイコン
	[Header("キャラアイコン")]
	public Image chara_icon;
	// タウンのアイコン（○○ストーリーか）
	[Header("タウンアイコン")]
	public Image town_icon;
	// Newアイコン
	[Header("NEWアイコン")]
	public GameObject new_icon;
	//現在のレベル
	[Header("現在のレベル")]
	public int current_level;
	//クリアアイコン
	[Header("クリアアイコン")]
	public Image clear_icon;
	//ロックアイコン
	[Header("タウンアイコンのロック")]
	public GameObject lock_icon;
	//ロックされていた時に表示するアイコン
	[Header("ロックされていたときに表示するアイコン")]
	public Image locked_town_icon;
	//難易度のスプライト
	[Header("難易度のスプライト")]
	public GameObject[] levels;
	// 解放時エフェクト
	[SerializeField]
	[Header("解放時エフェクト")]
	private GameObject OpenEffect;
	[SerializeField]
	[Header("解放時エフェクト2")]
	private GameObject OpenEffect2;
	private UserDataModel.RewardData _RewardData;
	private int max_level = 5;
	/// <summary>
	/// Images and base colours of the two opening effects, cached by OpenEffectAction before the
	/// fade callbacks use them.
	/// </summary>
	private Image[] OpenEffectImage = new Image[2];
	private Color[] OpenEffectColor = new Color[2];
	private List<Image> townIconListImage = new List<Image>();
	// タウンアイテム終了時
	public void TownItemFinish(){
		this.gameObject.GetComponent<uTools.uTweenAnchoredPosition> ().enabled = true;
	}
	/// <summary>
	/// Returns the first reward whose first_flag is false, or null when the list is empty or every
	/// reward has it set.
	/// </summary>
	public UserDataModel.RewardData GetEventRewardData(UserDataModel.RewardData[] reward_list) {
		foreach(UserDataModel.RewardData tmp_reward in reward_list) {
			if(!tmp_reward.first_flag) {
				return tmp_reward;
			}
		}
		return null;
	}

	/// <summary>
	/// アイコンをセットする
	/// </summary>
	public void SetIcon(UserDataModel.EventLocaleData event_locale = null, int townIndex = 0) {
		// 難易度があれば
		if(event_locale.event_type == (int)Defs.GameType.FREE_QUEST && event_locale.difficulty > 0) {
			// difficulty is 1-based, so difficulty 2 activates levels[1].
			levels[event_locale.difficulty - 1].SetActive(true);
		}
		// イベントクエストとカジノだったらレア差分なし
		if(event_locale.event_type == (int)Defs.GameType.CONSTANT_EVENT ||
			event_locale.event_type == (int)Defs.GameType.TIME_EVENT) {
			// Event locales always pass rarity 4 and raise the town icon to y 17. Tutorials use
			// the tutorial frame with rarity 1 and no frame image; others pass the locale's own
			// rarity.
			_town.SetSprite(chara_icon, event_locale.doll_prefab, rare_bg, 4);
			this.town_icon.transform.localPosition = new Vector3(0.0f, 17.0f, 0.0f);
		} else if(event_locale.event_type == (int)Defs.GameType.TUTORIAL) {
			rare_bg.sprite = _town._TutorialIconFrame;
			_town.SetSprite(chara_icon, event_locale.doll_prefab, null, 1);
			this.town_icon.transform.localPosition = new Vector3(0.0f, 17.0f, 0.0f);
		} else {
			_town.SetSprite(chara_icon, event_locale.doll_prefab, rare_bg, event_locale.rarity);
		}
		// メインストーリー
		if(event_locale.event_type == (int)Defs.GameType.MAIN_STORY) {
			// A new main-story entry also starts the unlock sequence, which ends by re-enabling
			// the button and showing the new icon.
			if(event_locale.new_flag) {
				// オープンエフェクトアクション
				OpenEffectAction();
				this.town_icon.sprite = _town.MainStoryIcons[1];
			} else {
				this.town_icon.sprite = _town.MainStoryIcons[0];
			}
		// サイドストーリー
		} else if(event_locale.event_type == (int)Defs.GameType.SIDE_STORY) {
			if(event_locale.sub_type == 2) {
				// ミニゲーム
				this.town_icon.sprite = _town.SideStoryIcons[1];
			} else {
				this.town_icon.sprite = _town.SideStoryIcons[0];
			}
		// フリークエスト
		} else if(event_locale.event_type == (int)Defs.GameType.FREE_QUEST) {
			this.town_icon.sprite = _town.FreeQuestIcons[0];
			if(event_locale.new_flag) {
				this.new_icon.SetActive(true);
			}
		} else if(event_locale.event_type == (int)Defs.GameType.CONSTANT_EVENT || event_locale.event_type == (int)Defs.GameType.TIME_EVENT) {
			// sub_type 3 and 4 pick EventQuestIcons[0] and [1], any other value [2]; the locked
			// overlay copies the chosen sprite.
			if(event_locale.sub_type == 3) {
				this.town_icon.sprite = _town.EventQuestIcons[0];
				if(event_locale.new_flag) {
					this.new_icon.SetActive(true);
				}
			} else if(event_locale.sub_type == 4) {
				this.town_icon.sprite = _town.EventQuestIcons[1];
				if(event_locale.new_flag) {
					this.new_icon.SetActive(true);
				}
			} else {
				this.town_icon.sprite = _town.EventQuestIcons[2];
				if(event_locale.new_flag) {
					this.new_icon.SetActive(true);
				}
			}
			this.locked_town_icon.sprite = this.town_icon.sprite;
		} else if(event_locale.event_type == (int)Defs.GameType.TUTORIAL) {
			this.town_icon.sprite = _town.MainStoryIcons[2];
		}
		this.gameObject.SetActive(true);
		return;
	}

	/// <summary>
	/// アイコンをセットする
	/// </summary>
	public void SetTownIcon(UserDataModel.TownLocaleData event_locale = null) {
		// difficulty is fixed at 1, so every free quest shows levels[0].
		int difficulty = 1;
		if(event_locale.event_type == (int)Defs.GameType.FREE_QUEST && difficulty > 0) {
			levels[difficulty - 1].SetActive(true);
		}
		// イベントとクエストのイベントはロックしない
		if(event_locale.event_type == (int)Defs.GameType.MAIN_STORY) {
			// A main story that is not current is shown locked: with isLock false, the button
			// becomes non-interactive, lock_icon shows and locked_town_icon hides.
			if(!event_locale.current_flag) {
				bool isLock = false;
				town_button.interactable = isLock;
				lock_icon.SetActive(!isLock);	
				locked_town_icon.gameObject.SetActive(isLock);
			}
			// クリアしたか
			if(event_locale.clear_flag) {
				clear_icon.gameObject.SetActive(true);
			}
		}

		// Constant and time events leave the character icon and frame as they are.
		if(event_locale.event_type == (int)Defs.GameType.CONSTANT_EVENT || event_locale.event_type == (int)Defs.GameType.TIME_EVENT) {
		} else if(event_locale.event_type == (int)Defs.GameType.TUTORIAL) {
			rare_bg.sprite = _town._TutorialIconFrame;
			_town.SetSprite(chara_icon, event_locale.icon_id, null, 1);
		} else {
			// Rarity comes from icon_id via GetRarity, or 1 when icon_id is null, and side stories
			// always use 4. With a null icon_id no sprite is set at all.
			int event_locale_rarity = event_locale.icon_id != null ? this.GetRarity(event_locale.icon_id) : 1;
			if(event_locale.event_type == (int)Defs.GameType.SIDE_STORY) {
				event_locale_rarity = 4;
			}
			if(event_locale.icon_id != null)
			{
				_town.SetSprite(chara_icon, event_locale.icon_id, rare_bg, event_locale_rarity);
			}
		}
		// メインストーリー
		if(event_locale.event_type == (int)Defs.GameType.MAIN_STORY) {
			if(event_locale.new_flag) {
				this.OpenEffectAction();
			}
			if(event_locale.current_flag) {
				this.town_icon.sprite = _town.MainStoryIcons[1];
			} else {
				this.town_icon.sprite = _town.MainStoryIcons[0];
			}
		// サイドストーリー
		} else if(event_locale.event_type == (int)Defs.GameType.SIDE_STORY) {
			// Reads sub_type from quest_data[0], so side stories and events need at least one
			// quest entry.
			if(event_locale.quest_data[0].sub_type == 2) {
				// ミニゲーム
				this.town_icon.sprite = _town.SideStoryIcons[1];
			} else {
				this.town_icon.sprite = _town.SideStoryIcons[0];
			}
			this.town_icon.transform.localPosition = new Vector3(0.0f, 17.0f, 0.0f);
		// フリークエスト
		} else if(event_locale.event_type == (int)Defs.GameType.FREE_QUEST) {
			this.town_icon.sprite = _town.FreeQuestIcons[0];
		} else if(event_locale.event_type == (int)Defs.GameType.CONSTANT_EVENT || event_locale.event_type == (int)Defs.GameType.TIME_EVENT) {
			if(event_locale.quest_data[0].sub_type == 3) {
				this.town_icon.sprite = _town.EventQuestIcons[0];
				if(event_locale.new_flag) {
					this.new_icon.SetActive(true);
				}
			} else if(event_locale.quest_data[0].sub_type == 4) {
				this.town_icon.sprite = _town.EventQuestIcons[1];
				if(event_locale.new_flag) {
					this.new_icon.SetActive(true);
				}
			} else {
				this.town_icon.sprite = _town.EventQuestIcons[2];
				if(event_locale.new_flag) {
					this.new_icon.SetActive(true);
				}
			}
			this.locked_town_icon.sprite = this.town_icon.sprite;
		} else if(event_locale.event_type == (int)Defs.GameType.TUTORIAL) {
			this.town_icon.sprite = _town.MainStoryIcons[2];
		}
		this.gameObject.SetActive(true);
		return;
	}

	/// <summary>
	/// Acts only when the state changes; ItemLock starts false, so SetLock(false) on a fresh item
	/// leaves the button and icons as the scene set them.
	/// </summary>
	public void SetLock(bool isLock = false) {
		if(ItemLock != isLock) {
			ItemLock = isLock;
			town_button.interactable = !isLock;
			lock_icon.SetActive(isLock);
			locked_town_icon.gameObject.SetActive(isLock);
		}
	}
	/// <summary>
	/// レアリティを取得
	/// </summary>
	public int GetRarity(string doll_prefab) {
		// Parses the second underscore-separated token and adds 1, so "doll_2_a" gives 3. A
		// missing underscore or a non-numeric token throws.
		return int.Parse(doll_prefab.Split('_')[1]) + 1;
	}
	/// <summary>
	/// クエストテキストを設定
	/// </summary>
	/// <param name="text">表示したいテキスト</param>
	public void SetQuestText(string text = "") {
		// Empty text, or text already shown, changes nothing; otherwise the caption is set and
		// made visible.
		if(text.Length > 0 && quest_text.text != text) {
			this.quest_text.text = text;
			this.quest_text.gameObject.SetActive(true);
		}
	}


	/// <summary>
	/// オープンエフェクト
	/// </summary>
	public void OpenEffectAction(){
		// Shows the lock overlays, caches effect colours, registers both icons for flashing and
		// disables the button. At 1.5 s the icons brighten from 0.5 to 1 over 0.5 s, then Flashout
		// hides the locks and dims them back. At 2 s and 2.5 s each effect scales from 1 to 3
		// while fading out over 1 s, and the last fade ends at 3.5 s and calls AnimationFinish.
		lock_icon.gameObject.SetActive(true);
		locked_town_icon.gameObject.SetActive(true);
		OpenEffectImage[0] = OpenEffect.GetComponent<Image>();
		OpenEffectColor[0] = OpenEffectImage[0].color;
		OpenEffectImage[1] = OpenEffect2.GetComponent<Image>();
		OpenEffectColor[1] = OpenEffectImage[1].color;
		townIconListImage.Add (chara_icon);
		townIconListImage.Add (town_icon);
		this.GetComponent<Button>().interactable = false;
		//開放を通知
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 3, "time", 1, "delay", 2, "onupdate", "EffectUpDate"));
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", 1, "delay", 2, "onupdate", "EffectFadeOut"));
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 3, "time", 1, "delay", 2.5, "onupdate", "EffectUpDate2"));
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", 1, "delay", 2.5, "onupdate", "EffectFadeOut2", "oncomplete", "AnimationFinish"));
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.5f, "to", 1, "time", 0.5f, "delay", 1.5f, "onupdate", "FlashItem", "oncomplete", "Flashout"));

	}

	/// <summary>
	/// Called on every tween update with a scale from 1 to 3; it reactivates the effect each time
	/// so it appears once the delay has passed.
	/// </summary>
	private void EffectUpDate(float scale){
		OpenEffect.SetActive(true);
		OpenEffect.transform.localScale = new Vector3(scale,scale,scale);
	}

	private void EffectUpDate2(float scale){
		OpenEffect2.SetActive(true);
		OpenEffect2.transform.localScale = new Vector3(scale,scale,scale);
	}

	private void EffectFadeOut(float alpha){
		// Color is a struct, so the alpha is set on the cached copy and then assigned back to the
		// image.
		OpenEffectColor[0].a = alpha;		
		OpenEffectImage[0].color = OpenEffectColor[0];
	}

	private void EffectFadeOut2(float alpha){
		OpenEffectColor[1].a = alpha;		
		OpenEffectImage[1].color = OpenEffectColor[1];
	}

	private void FlashItem(float color){
		for (int i = 0; i < townIconListImage.Count; i++) {
			// Equal red, green and blue with alpha 1 give a grey tint; 0.5 halves brightness and 1
			// shows full colour.
			townIconListImage [i].color = new Color (color, color, color);
		}
	}

	private void Flashout(){
		lock_icon.gameObject.SetActive(false);
		locked_town_icon.gameObject.SetActive(false);
		// Dims the icons from 1 back to 0.5 over 0.5 s, leaving them at half brightness.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0.5, "time", 0.5f, "onupdate", "FlashOutItem"));
	}

	private void FlashOutItem(float color){
		for (int i = 0; i < townIconListImage.Count; i++) {
			townIconListImage [i].color = new Color (color, color, color);
		}
	}


	/// <summary>
	/// アニメーション済み
	/// </summary>
	private void AnimationFinish(){
		// Runs when the second effect has finished fading.
		this.GetComponent<Button>().interactable = true;
		new_icon.gameObject.SetActive (true);
	}

}
