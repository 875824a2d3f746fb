/*
 * Shows one action slot's icon with either a cooldown bar or its name label, polling the player's
 * cooldown each frame. SetData picks sprites and colours for the Wrestle or Shooting kind, sizes
 * the bar and the label, and enters CoolTime or Enable from the current cooldown; for any other
 * kind it returns early. Update stays idle while the state is None; otherwise it cycles through
 * CoolTime, where the bar shrinks with the remaining time, Enable, which waits for the matching
 * attack to begin, and Attacking, which keeps the highlight effects until a new cooldown starts.
 */
using UnityEngine;
using UnityEngine.UI;
using uTools;

public class IngameCoolTimeGauge : MonoBehaviour {
	//インスペクタからの設定値
	[SerializeField]
	private float _minLength;
	[SerializeField]
	private float _maxLength;
	[SerializeField]
	private float _lengthPerSec;

	[SerializeField]
	private GameObject _textRoot;
	[SerializeField]
	private GameObject _gaugeRoot;

	[SerializeField]
	private RectTransform _gaugeBGTrans;
	[SerializeField]
	private RectTransform _textBGTrans;

	[SerializeField]
	private Image _iconImage;
	[SerializeField]
	private Image[] _iconEffectImage;
	[SerializeField]
	private Image _textBgImage;
	[SerializeField]
	private Image _gaugeLeftImage;
	[SerializeField]
	private Image _gaugeCenterImage;
	[SerializeField]
	private Image _gaugeRightImage;

	[SerializeField]
	private Text _textName;

	[SerializeField]
	private uTweenScale _iconScaleAnim;
	[SerializeField]
	private uTweenColor _colChangeAnim;
	[SerializeField]
	private uTweenScale[] _iconEffectScaleAnim;
	[SerializeField]
	private uTweenAlpha[] _iconEffectAlphaAnim;

	[SerializeField]
	private Image _iconBGImage;
	[SerializeField]
	private uTweenScale _iconBgScaleAnim;

	[SerializeField]
	private Sprite[] _wrestleGaugeSprite;
	[SerializeField]
	private Sprite[] _shootingGaugeSprite;

	[SerializeField]
	private IconSpriteSetting[] _wrestleSprite;
	[SerializeField]
	private IconSpriteSetting[] _shootingSprite;

	//フィールド
	private ActorPlayer targetPlayer;
	private IngameDefs.ActionKind actionKind = IngameDefs.ActionKind.None;
	private int iconNumber;
	private int coolTimeIndex;
	/// <summary>
	/// The maximum passed to SetData; the bar shows the current cooldown as a fraction of it.
	/// </summary>
	private float maxCoolTime;
	/// <summary>
	/// Bar length at full cooldown, clamped between _minLength and _maxLength.
	/// </summary>
	private float gaugeLength;

	//ゲージの色
	readonly Color WrestleColor = new Color( 1.0f, 0.3529412f, 0.24313726f, 1.0f);	//255.90.62
	readonly Color ShootingColor = new Color( 0.0f, 0.25490198f, 1.0f, 1.0f);	//0.65.255

	[System.Serializable]
	class IconSpriteSetting{
		[SerializeField]
		public Sprite offSprite;
		[SerializeField]
		public Sprite onSprite;
	}

	/// <summary>
	/// None keeps Update idle; the other values are the display phases.
	/// </summary>
	private enum GaugeState{
		None = -1,
		CoolTime,
		Enable,
		Attacking,
	}
	private GaugeState currentState = GaugeState.None;

	public void SetData(ActorPlayer pl, IngameDefs.ActionKind kind, int icon, string modName, float maxTime, int index){
		switch (kind) {
		case IngameDefs.ActionKind.Wrestle:
			_gaugeLeftImage.sprite = _wrestleGaugeSprite [0];
			_gaugeCenterImage.sprite = _wrestleGaugeSprite [1];
			_gaugeRightImage.sprite = _wrestleGaugeSprite [2];
			_colChangeAnim.to = Color.red;
			break;
		case IngameDefs.ActionKind.Shooting:
			_gaugeLeftImage.sprite = _shootingGaugeSprite [0];
			_gaugeCenterImage.sprite = _shootingGaugeSprite [1];
			_gaugeRightImage.sprite = _shootingGaugeSprite [2];
			_colChangeAnim.to = ShootingColor;
			break;
		default:
			// Returns before the player, slot, sizes or state are set.
			actionKind = IngameDefs.ActionKind.None;
			return;
		}

		_textName.text = modName;

		targetPlayer = pl;
		actionKind = kind;
		// Icon numbers arrive one-based; an index past the configured sprite list falls back to 0.
		iconNumber = icon - 1;

		//設定したアイコンナンバーが設定されたスプライトの数より多いときは0番を表示させる
		if (actionKind == IngameDefs.ActionKind.Wrestle) {
			if (iconNumber >= _wrestleSprite.Length) {
				Debug.LogWarning ("指定された格闘アイコンナンバー:" + iconNumber + "がアイコンリストにありません。代わりに0番を表示します。");
				iconNumber = 0;
			}
		} else if (actionKind != IngameDefs.ActionKind.Wrestle) {
			if (iconNumber >= _shootingSprite.Length) {
				Debug.LogWarning ("指定された射撃アイコンナンバー:" + iconNumber + "がアイコンリストにありません。代わりに0番を表示します。");
				iconNumber = 0;
			}
		}

		//ゲージの長さ計算
		maxCoolTime = maxTime;

		// E.g. a 10-second cooldown at 20 units per second gives 200 before clamping; the
		// background adds 95 units to the bar length.
		gaugeLength = Mathf.Clamp (maxTime * _lengthPerSec, _minLength, _maxLength);
		var size = _gaugeBGTrans.sizeDelta;
		size.x = gaugeLength + 95;
		_gaugeBGTrans.sizeDelta = size;

		size = _textBGTrans.sizeDelta;
		// Label width grows 20 units per character beyond four, with 166 as the floor: a
		// 7-character name gives 226, and four or fewer give 166.
		size.x = (modName.Length - 4) * 20 + 166;
		if (size.x <= 166) {
			size.x = 166;
		}
		_textBGTrans.sizeDelta = size;

		coolTimeIndex = index;
		// The starting phase follows the cooldown at call time: positive means CoolTime with the
		// off icon and bar, otherwise Enable with the on icon and name.
		float currentCoolTime = actionKind == IngameDefs.ActionKind.Wrestle ? targetPlayer.Status.GetWrestleCoolTime (coolTimeIndex) : targetPlayer.Status.GetShootingCoolTime (coolTimeIndex);
		if (currentCoolTime > 0f) {	//クールタイム中の場合はクールタイム用のアイコンを表示させる
			_iconImage.sprite = actionKind == IngameDefs.ActionKind.Wrestle ? _wrestleSprite[iconNumber].offSprite : _shootingSprite[iconNumber].offSprite;
			for (int i = 0; i < _iconEffectImage.Length; i++) {
				_iconEffectImage[i].sprite = actionKind == IngameDefs.ActionKind.Wrestle ? _wrestleSprite[iconNumber].onSprite : _shootingSprite[iconNumber].onSprite;
			}
			_gaugeRoot.SetActive (true);
			_textRoot.gameObject.SetActive (false);
			currentState = GaugeState.CoolTime;
		} else {	//そうでない場合は使用可能パターンのアイコンを表示させる
			_iconImage.sprite = actionKind == IngameDefs.ActionKind.Wrestle ? _wrestleSprite[iconNumber].onSprite : _shootingSprite[iconNumber].onSprite;
			for (int i = 0; i < _iconEffectImage.Length; i++) {
				_iconEffectImage[i].sprite = actionKind == IngameDefs.ActionKind.Wrestle ? _wrestleSprite[iconNumber].onSprite : _shootingSprite[iconNumber].onSprite;
			}
			_gaugeRoot.SetActive (false);
			_textBgImage.color = Color.black;
			_colChangeAnim.enabled = false;
			_textRoot.gameObject.SetActive (true);
			currentState = GaugeState.Enable;
		}

		//アイコンの後方エフェクト用イメージの色変更
		_iconBGImage.color = actionKind == IngameDefs.ActionKind.Wrestle ? WrestleColor : ShootingColor;
		_iconBGImage.gameObject.SetActive (false);

		// Sizes the bar immediately so it matches the cooldown before the first Update.
		UpdateGauge (currentCoolTime);
	}

	/// <summary>
	/// Sets the centre piece to the remaining fraction of the full length and places the right cap
	/// at the centre's x plus that width; e.g. length 200 with 3 of 10 seconds left gives 60 units.
	/// </summary>
	private void UpdateGauge( float time ){
		var size = _gaugeCenterImage.rectTransform.sizeDelta;
		size.x = gaugeLength * (time / maxCoolTime);
		_gaugeCenterImage.rectTransform.sizeDelta = size;
		var pos = _gaugeCenterImage.rectTransform.anchoredPosition;
		pos.x += size.x;
		_gaugeRightImage.rectTransform.anchoredPosition = pos;
	}

	//Update
	private void Update(){
		if (currentState == GaugeState.None) {
			return;
		}
		// Read every frame from the player's status, using the slot index stored by SetData.
		float currentCoolTime = actionKind == IngameDefs.ActionKind.Wrestle ? targetPlayer.Status.GetWrestleCoolTime( coolTimeIndex ) : targetPlayer.Status.GetShootingCoolTime( coolTimeIndex );

		//現在のステートに合わせた更新作業
		switch (currentState) {
		case GaugeState.CoolTime:
			//クールタイム中の画面表示
			if (currentCoolTime > 0f) {	//クールタイム中はゲージの長さを更新
				UpdateGauge (currentCoolTime);
			} else {	//クールタイムが終了したらそのように表示
				// Leaving cooldown replays the icon pop, resets the label background to black and
				// disables the colour tween before showing the name.
				_iconImage.sprite = actionKind == IngameDefs.ActionKind.Wrestle ? _wrestleSprite [iconNumber].onSprite : _shootingSprite [iconNumber].onSprite;
				_iconScaleAnim.RePlay ();
				_textBgImage.color = Color.black;
				_colChangeAnim.enabled = false;
				_gaugeRoot.SetActive (false);
				_textRoot.gameObject.SetActive (true);
				currentState = GaugeState.Enable;
			}
			break;
		case GaugeState.Enable:
			if (currentCoolTime > 0f) {
				_iconImage.sprite = actionKind == IngameDefs.ActionKind.Wrestle ? _wrestleSprite [iconNumber].offSprite : _shootingSprite [iconNumber].offSprite;
				_gaugeRoot.SetActive (true);
				_textRoot.gameObject.SetActive (false);
				currentState = GaugeState.CoolTime;
			} else {
				// Wrestle slots check one attack query; other kinds check both IsAttackingShooting
				// and IsAttackingFannelCheck, and either one switches to Attacking.
				if (actionKind == IngameDefs.ActionKind.Wrestle) {
					if (targetPlayer.Attacker.IsAttackingWrestle(coolTimeIndex)) {
						currentState = GaugeState.Attacking;
					}
				} else {
					if (targetPlayer.Attacker.IsAttackingShooting(coolTimeIndex)) {
						currentState = GaugeState.Attacking;
					}
					if (targetPlayer.Attacker.IsAttackingFannelCheck(coolTimeIndex)) {
						currentState = GaugeState.Attacking;
					}
				}
				// Effects start only on the frame of the switch, since later frames run the
				// Attacking branch instead.
				if (currentState == GaugeState.Attacking) {
					_colChangeAnim.RePlay ();
					for (int i = 0; i < _iconEffectAlphaAnim.Length; i++) {
						_iconEffectAlphaAnim [i].RePlay ();
						_iconEffectScaleAnim [i].RePlay ();
					}
					_iconBGImage.gameObject.SetActive (true);
					_iconBgScaleAnim.RePlay ();
					_iconEffectImage [0].gameObject.SetActive (true);
				}
			}
			break;
		case GaugeState.Attacking:
			// Attacking ends only when a new cooldown begins; the colour tween stays as it is
			// until the next switch to Enable disables it.
			if (currentCoolTime > 0f) {
				_iconImage.sprite = actionKind == IngameDefs.ActionKind.Wrestle ? _wrestleSprite [iconNumber].offSprite : _shootingSprite [iconNumber].offSprite;
				_gaugeRoot.SetActive (true);
				_textRoot.gameObject.SetActive (false);
				_iconBGImage.gameObject.SetActive (false);
				currentState = GaugeState.CoolTime;
			}
			break;
		}
	}
}
