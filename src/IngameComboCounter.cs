/*
 * Shows a combo count of up to three digits as sprites with tweened transitions. SetNumber clamps
 * the value, packs its digits to the left with -1 marking unused places, and flags a change.
 * Update then replays the tweens of each place whose digit differs and lays the incoming images
 * out left to right with shrinking scale. Animation events call AnimationEnd0, 1 or 2 to promote
 * the incoming image to the shown digit and, past the threshold, enable the completion effect.
 * EndCombo flashes the shown digits, fades the particles and requests a Reset before the next
 * SetNumber.
 */
using UnityEngine;
using UnityEngine.UI;
using uTools;
using System.Collections;

public class IngameComboCounter : MonoBehaviour {

	//表示桁数
	public int MaxFigureLength = 3;

	[System.Serializable]
	class NumberSetting
	{
		[SerializeField]
		public Sprite numberSprite;
		[SerializeField]
		public float width;
	}
	[System.Serializable]
	class TweenSet{
		[SerializeField]
		public uTweenAlpha numberAlpha;
		[SerializeField]
		public uTweenScale numberScale;
		[SerializeField]
		public uTweenAlpha effectAlpha;
		[SerializeField]
		public uTweenScale effectScale;
	}

	[SerializeField]
	private float baseInterval;

	[SerializeField]
	private float reductionScale;

	[SerializeField]
	private NumberSetting[] _numberSettings;

	[SerializeField]
	private Image[] _numberImage;
	[SerializeField]
	private RectTransform[] _numberTrans;
	[SerializeField]
	private Image[] _numberEffectImage;
	[SerializeField]
	private uTweenAlpha[] _numberAlpha;
	[SerializeField]
	private uTweenAlpha[] _numberEffectAlpha;

	[SerializeField]
	private Image[] _nextNumberImage;
	[SerializeField]
	private RectTransform[] _nextNumberTrans;
	[SerializeField]
	private TweenSet[] _nextNumberTweens;

	[SerializeField]
	private RectTransform _hitsTrans;
	[SerializeField]
	private Image _hitsImage;

	[SerializeField]
	private GameObject _missionCompEffect;
	[SerializeField]
	private ParticleSystem _missionCompParticle;

	/// <summary>
	/// Digit shown per place, -1 when empty; compared with nextNumber to find places that must
	/// animate.
	/// </summary>
	private int[] currentNumber;
	private int[] nextNumber;
	/// <summary>
	/// True while a place's transition runs, so further changes before AnimationEnd only swap the
	/// sprite without restarting the tweens.
	/// </summary>
	private bool[] numberChanging;
	private int comboCnt;

	private bool numberChange = false;

	private int _effectGenerateNum = 100;
	public int EffectGenerateNum {
		get{ return _effectGenerateNum; }
		set{ _effectGenerateNum = value; }
	}

	/// <summary>
	/// Set by EndCombo so the next combo value first clears the previous display.
	/// </summary>
	private bool resetReq = false;

	public RectTransform rectTrans{ get; private set; }

	public void SetNumber(int number){
		// Values are capped at 999 to fit three places; 0 and 1 leave the display untouched.
		if (number > 999) {
			number = 999;
		}
		if (number < 2) {
			return;
		}

		if (resetReq == true) {
			Reset ();
			resetReq = false;
		}

		comboCnt = number;
		// Digits split into three places; e.g. 45 gives [0, 4, 5].
		nextNumber [0] = number / 100;
		nextNumber [1] = (number % 100) / 10;
		nextNumber [2] = number % 10;

		// Leading zeros are shifted out with -1 filling from the right: 45 becomes [4, 5, -1] and
		// 7 becomes [7, -1, -1]. Since number is at least 2, some digit is non-zero and the loop
		// ends.
		while (nextNumber [0] == 0) {
			for (int i = 0; i < MaxFigureLength - 1; i++) {
				nextNumber [i] = nextNumber [i+1];
			}
			nextNumber [MaxFigureLength - 1] = -1;
		}

		numberChange = true;
	}

	public void EndCombo(){
		for (int indx = 0; indx < _numberTrans.Length; indx++) {
			if (_numberTrans [indx].gameObject.activeSelf == true) {
				_numberEffectImage [indx].sprite = _numberImage [indx].sprite;
				_numberEffectAlpha [indx].RePlay ();
				_numberEffectAlpha [indx].gameObject.SetActive (true);
				_numberAlpha [indx].RePlay ();
			}
		}

		// The particle fade begins after 1 second and lasts about 2 seconds.
		StartCoroutine (ParticleAlpha (1, 2));
		resetReq = true;
	}

	private IEnumerator ParticleAlpha(float delay, float time){
		if (delay > 0) {
			yield return new WaitForSeconds (delay);
		}

		float alp = 1f;
		var col = _missionCompParticle.startColor;

		// Alpha drops by deltaTime / time each frame, e.g. about 0.0083 per frame at 60 fps with
		// time 2; the last value written can dip slightly below zero.
		while (alp >= 0f) {
			alp -= Time.deltaTime * (1f / time);
			col.a = alp;
			_missionCompParticle.startColor = col;
			yield return null;
		}

		yield break;
	}

	/// <summary>
	/// Waits for the delay, then moves the HITS image alpha linearly from 'from' toward 'to' over
	/// 'time' seconds and writes the final value once more.
	/// </summary>
	private IEnumerator HitsAlpha(float delay, float time, float from, float to){
		if (delay > 0) {
			yield return new WaitForSeconds (delay);
		}

		float alp = from;
		var col = _hitsImage.color;

		float t = 0;

		while (t <= time) {
			alp += Time.deltaTime * ((to - from) / time);
			col.a = alp;
			_hitsImage.color = col;
			t += Time.deltaTime;
			yield return null;
		}

		col.a = alp;
		_hitsImage.color = col;

		yield break;
	}

	private void Awake(){
		rectTrans = transform as RectTransform;
	}

	// Use this for initialization
	void Start () 
	{
		for (int i = 0; i < _numberTrans.Length; i++) {
			_numberTrans [i].gameObject.SetActive (false);
		}
		for (int i = 0; i < _nextNumberTrans.Length; i++) {
			_nextNumberTrans [i].gameObject.SetActive (false);
		}
		_hitsTrans.gameObject.SetActive (false);

		// Every place starts empty, so the first SetNumber animates each digit it uses.
		currentNumber = new int[MaxFigureLength];
		for (int i = 0; i < currentNumber.Length; i++) {
			currentNumber [i] = -1;
		}

		nextNumber = new int[MaxFigureLength];
		for (int i = 0; i < nextNumber.Length; i++) {
			nextNumber [i] = -1;
		}

		numberChanging = new bool[MaxFigureLength];
	}
	
	// Update is called once per frame
	void Update () {
		if (numberChange == false) {
			return;
		}

		// Places are visited left to right and stop at the first empty one, since digits are
		// packed left.
		for (int i = 0; i < MaxFigureLength; i++) {
			if (nextNumber [i] < 0) {
				break;
			}

			if (currentNumber [i] != nextNumber [i]) {
				if (numberChanging [i] == false) {
					_nextNumberTweens [i].numberAlpha.RePlay ();
					_nextNumberTweens [i].numberScale.RePlay ();
					_nextNumberTweens [i].numberScale.cachedRectTransform.localScale = Vector3.one;
					_nextNumberTweens [i].effectAlpha.RePlay ();
					_nextNumberTweens [i].effectScale.RePlay ();
					_nextNumberTweens [i].effectScale.cachedRectTransform.localScale = Vector3.one;
					_numberTrans [i].gameObject.SetActive (false);
					numberChanging [i] = true;
				}
				// The digit value indexes _numberSettings directly, so the settings are laid out
				// in digit order.
				_nextNumberImage [i].sprite = _numberSettings [nextNumber [i]].numberSprite;
				_nextNumberTrans [i].gameObject.SetActive (true);
			}

			// Each later place sits right of the previous one by half of each digit's scaled
			// width; e.g. widths 40 and 30 at scales 1 and 0.8 put it 20 + 12 = 32 units right.
			// Its scale is the previous place's scale times reductionScale, so digits shrink from
			// left to right.
			if (i > 0) {
				var pos = _nextNumberTrans [i - 1].anchoredPosition;
				float width = _numberSettings[nextNumber[i-1]].width * 0.5f * _numberTrans[i-1].localScale.x;
				width += _numberSettings[nextNumber[i]].width * 0.5f * _nextNumberTrans[i].localScale.x;
				pos.x += width;
				_nextNumberTrans [i].anchoredPosition = pos;

				float scale = _nextNumberTrans [i - 1].localScale.x * reductionScale;
				_nextNumberTrans [i].localScale = Vector3.one * scale;
			}
		}

		// The change is applied in this one frame; completion comes from the animation events.
		numberChange = false;
	}

	//フェードアウト開始のアニメーションから呼ばれる
	public void DisappearAnimEnd(){
		// Hides only places currently showing, together with their flash overlays, and then the
		// HITS label.
		for (int indx = 0; indx < _numberTrans.Length; indx++) {
			if (_numberTrans [indx].gameObject.activeSelf == true) {
				_numberEffectAlpha [indx].gameObject.SetActive (false);
				_numberTrans [indx].gameObject.SetActive (false);
			}
		}
		_hitsTrans.gameObject.SetActive (false);
	}

	/// <summary>
	/// Restores digit colours, disables the flash tweens, empties both digit arrays and the count,
	/// stops running coroutines such as the particle fade, and hides the completion effect.
	/// </summary>
	public void Reset(){
		for (int indx = 0; indx < _numberTrans.Length; indx++) {
			_numberImage [indx].color = Color.white;
			_numberAlpha [indx].enabled = false;
			_numberEffectAlpha [indx].enabled = false;
			_numberEffectAlpha [indx].gameObject.SetActive (false);
			_numberTrans [indx].gameObject.SetActive (false);
			currentNumber [indx] = -1;
			nextNumber [indx] = -1;
		}

		comboCnt = 0;

		StopAllCoroutines ();

		_missionCompEffect.SetActive (false);
	}

	//連撃フラッシュ終了時のアニメーションから呼ばれる
	private void AnimationEnd(int indx){
		// Ignores the event for a place left empty by the latest SetNumber.
		if (nextNumber [indx] < 0) {
			return;
		}
		_numberImage [indx].sprite = _nextNumberImage [indx].sprite;
		_numberTrans [indx].localScale = _nextNumberTrans [indx].localScale;
		_numberTrans [indx].gameObject.SetActive (true);
		currentNumber [indx] = nextNumber [indx];
		_nextNumberTrans [indx].gameObject.SetActive (false);
		numberChanging [indx] = false;

		if (_hitsTrans.gameObject.activeSelf == false) {
			_hitsTrans.gameObject.SetActive (true);
		}

		// The completion effect appears once the count reaches EffectGenerateNum (100 by default),
		// with particle colour restored to opaque white after any earlier fade.
		if (comboCnt >= EffectGenerateNum) {
			_missionCompParticle.startColor = Color.white;
			_missionCompEffect.SetActive (true);
		}
	}
	public void AnimationEnd0(){ 
		AnimationEnd( 0 );
		// After a digit is promoted, every shown place copies its incoming counterpart's position,
		// so the layout computed in Update carries over.
		for (int i = 0; i < MaxFigureLength; i++) {
			_numberTrans [i].localPosition = _nextNumberTrans [i].localPosition;
		}
	}
	public void AnimationEnd1(){
		AnimationEnd( 1 );
		for (int i = 0; i < MaxFigureLength; i++) {
			_numberTrans [i].localPosition = _nextNumberTrans [i].localPosition;
		}
	}
	public void AnimationEnd2(){
		AnimationEnd( 2 );
		for (int i = 0; i < MaxFigureLength; i++) {
			_numberTrans [i].localPosition = _nextNumberTrans [i].localPosition;
		}
	}
}
