/*
 * Shows the combo count as one or two digit sprites on a panel. Each time the count rises, it
 * plays a "mirage" copy of the digits that fades out while it grows. dispNumImage picks one-digit
 * or two-digit images and remembers the shown count. The effect coroutine runs only when the new
 * value is larger, so an equal or lower value updates the sprites without the effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NORVIRIX;

// コンボパネルの数字を表示するスクリプト
public class pzButtonComboList : MonoBehaviour
{
	public float MirageDispTime { get { return this._MirageDispTime; } }
	[SerializeField]
	private float _MirageDispTime = 0.5f;

	public Vector2 MirageInitSizeDelta { get { return this._MirageInitSizeDelta; } }
	[SerializeField]
	private Vector2 _MirageInitSizeDelta;

	public float MirageScaleUpMultiply { get { return this._MirageScaleUpMultiply; } }
	[SerializeField]
	private float _MirageScaleUpMultiply = 3f;

	public Sprite[] NumDigitSprites { get { return this._NumDigitSprites; } }
	/// <summary>
	/// Indexed directly by digit value, so it must hold sprites for 0 through 9 in order.
	/// </summary>
	[SerializeField]
	private Sprite[] _NumDigitSprites;

	public Image NumDigit0 { get { return this._NumDigit0; } }
	[SerializeField]
	private Image _NumDigit0;

	public Image NumDigit0Mirage { get { return this._NumDigit0Mirage; } }
	[SerializeField]
	private Image _NumDigit0Mirage;

	public Image NumDigit01 { get { return this._NumDigit01; } }
	[SerializeField]
	private Image _NumDigit01;

	public Image NumDigit01Mirage { get { return this._NumDigit01Mirage; } }
	[SerializeField]
	private Image _NumDigit01Mirage;

	public Image NumDigit10 { get { return this._NumDigit10; } }
	[SerializeField]
	private Image _NumDigit10;

	public Image NumDigit10Mirage { get { return this._NumDigit10Mirage; } }
	[SerializeField]
	private Image _NumDigit10Mirage;


	// 現在表示しているコンボ数
	private int NowDisplayingComboNum { get; set; }


	// 表示する数字を更新する（0~99）
	public void dispNumImage(int n)
	{
		// 念の為クランプしておく
		if( n > 99 ) { n = 99; }


		// 条件数によって表示桁数を切り替え
		if( n < 10 ) {
			// 1桁で収まる場合
			NumDigit0.sprite = NumDigitSprites[n];
			NumDigit0Mirage.sprite = NumDigitSprites[n];
			NumDigit0.enabled = true;
			// コンボ数が増えたときのみエフェクトを発生させる
			if( n > this.NowDisplayingComboNum )
			{
				this.StartCoroutine( this.DispMirageCR(_TwoDigit: false) );
			}
			NumDigit01.enabled = false;
			NumDigit10.enabled = false;
			NumDigit0Mirage.enabled = true;
		} else {
			// 2桁になった場合
			int first_digit, second_digit;
			// For example, n = 37 gives tens digit 3 and ones digit 7.
			second_digit = n / 10;
			first_digit = n % 10;
			NumDigit10.sprite = NumDigitSprites[second_digit];
			NumDigit10Mirage.sprite = NumDigitSprites[second_digit];
			NumDigit01.sprite = NumDigitSprites[first_digit];
			NumDigit01Mirage.sprite = NumDigitSprites[first_digit];
			NumDigit01.enabled = true;
			NumDigit10.enabled = true;
			// コンボ数が増えたときのみエフェクトを発生させる
			if( n > this.NowDisplayingComboNum )
			{
				this.StartCoroutine( this.DispMirageCR(_TwoDigit: true) );
			}
			NumDigit0Mirage.enabled = false;
			NumDigit0.enabled = false;
		}
		// 現在表示しているコンボ数を記憶しておく
		this.NowDisplayingComboNum = n;
	}


	/// <summary>
	/// The mirage fades linearly from opaque white to transparent while its size grows from
	/// MirageInitSizeDelta to that size times MirageScaleUpMultiply. The one-digit mirage is
	/// disabled when the fade ends. The two-digit mirages also drift apart and stay enabled at
	/// alpha 0.
	/// </summary>
	private IEnumerator DispMirageCR(bool _TwoDigit)
	{
		var clearWhite = Color.white;
		clearWhite.a = 0f;
		if( !_TwoDigit )
		{
			this.NumDigit0Mirage.color = Color.white;
			this.NumDigit0Mirage.enabled = true;
			yield return this.StartCoroutine(
				Fade.FloatFade(
					_f => {
						this.NumDigit0Mirage.color = Fade.Lerp(Color.white, clearWhite, _f, Easing.Linear);
						this.NumDigit0Mirage.rectTransform.sizeDelta = Fade.Lerp(this.MirageInitSizeDelta, this.MirageInitSizeDelta*this.MirageScaleUpMultiply, _f, Easing.Linear);
					},
					this.MirageDispTime, _isUnscaledTime: true
				)
			);
			this.NumDigit0Mirage.enabled = false;
		}
		else
		{
			this.NumDigit10Mirage.color = Color.white;
			this.NumDigit10Mirage.enabled = true;
			this.NumDigit01Mirage.color = Color.white;
			this.NumDigit01Mirage.enabled = true;
			// 移動するので移動前と後の座標を取得しておく
			var initPos10 = this.NumDigit10.transform.localPosition;
			var targetPos10 = initPos10;
			// The tens mirage moves left and the ones mirage moves right by a quarter of the
			// scaled width. With a width of 40 and a multiplier of 3, that is 120 / 4 = 30 units
			// each way.
			targetPos10.x -= ((this.MirageInitSizeDelta.x * this.MirageScaleUpMultiply) / 4);
			var initPos01 = this.NumDigit01.transform.localPosition;
			var targetPos01 = initPos01;
			targetPos01.x += ((this.MirageInitSizeDelta.x * this.MirageScaleUpMultiply) / 4);
			yield return this.StartCoroutine(
				Fade.FloatFade(
					_f => {
						// 二桁目
						this.NumDigit10Mirage.color = Fade.Lerp(Color.white, clearWhite, _f, Easing.Linear);
						this.NumDigit10Mirage.rectTransform.sizeDelta = Fade.Lerp(this.MirageInitSizeDelta, this.MirageInitSizeDelta*this.MirageScaleUpMultiply, _f, Easing.Linear);
						this.NumDigit10Mirage.rectTransform.localPosition = Fade.Lerp(initPos10, targetPos10, _f, Easing.Linear);
						// 一桁目
						this.NumDigit01Mirage.color = Fade.Lerp(Color.white, clearWhite, _f, Easing.Linear);
						this.NumDigit01Mirage.rectTransform.sizeDelta = Fade.Lerp(this.MirageInitSizeDelta, this.MirageInitSizeDelta*this.MirageScaleUpMultiply, _f, Easing.Linear);
						this.NumDigit01Mirage.rectTransform.localPosition = Fade.Lerp(initPos01, targetPos01, _f, Easing.Linear);
					},
					this.MirageDispTime, _isUnscaledTime: true
				)
			);
		}
	}




}
