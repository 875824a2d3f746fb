/*
 * Shows one player's dodge cool time as a shrinking bar, with an icon that switches between off
 * and on sprites. SetData must be called first: it sizes the background from the maximum time and
 * picks the starting state from the current cool time. Update then fades the canvas group in while
 * cooling down or while the ready animation plays, and fades it out otherwise. It also switches
 * between CoolTime and Enable as the remaining time crosses zero. OnFinishChargeAnim clears the
 * flag that is set when the ready icon animation replays.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IngameFlickCoolTimeGauge : MonoBehaviour
{
	[SerializeField]
	private float _minLength;

	[SerializeField]
	private float _maxLength;

	[SerializeField]
	private float _lengthPerSec;

	[SerializeField]
	private CanvasGroup _gaugeCanvasGroup;

	[SerializeField]
	private GameObject _gaugeRoot;

	[SerializeField]
	private RectTransform _gaugeBGTrans;

	[SerializeField]
	private Image _iconImage;

	[SerializeField]
	private Image[] _iconEffectImage;

	[SerializeField]
	private Image _gaugeBgImage;

	[SerializeField]
	private Image _gaugeLeftImage;

	[SerializeField]
	private Image _gaugeCenterImage;

	[SerializeField]
	private Image _gaugeRightImage;

	[SerializeField]
	private uTools.uTweenColor _gaugeColorAnim;

	[SerializeField]
	private uTools.uTweenScale _iconScaleAnim;

	[SerializeField]
	private uTools.uTweenScale[] _iconEffectScaleAnim;

	[SerializeField]
	private uTools.uTweenAlpha[] _iconEffectAlphaAnim;

	[SerializeField]
	private Image _iconBGImage;

	[SerializeField]
	private uTools.uTweenScale _iconBgScaleAnim;

	[SerializeField]
	private IconSpriteSetting _rollingSprite;

	private ActorPlayer targetPlayer;

	private float maxCoolTime;

	private float gaugeLength;

	private float canvasAlpha;

	private bool isChargeAnim;

	private GaugeState currentState = GaugeState.None;

	public void SetData(ActorPlayer pl, float maxTime)
	{
		targetPlayer = pl;
		maxCoolTime = maxTime;
		// Bar length grows with the maximum time but is clamped. For example, with 20 per second,
		// a minimum of 100 and a maximum of 300, a 10 second cool time gives 200. The background
		// then adds a fixed 95 units to that length.
		gaugeLength = Mathf.Clamp(maxTime * _lengthPerSec, _minLength, _maxLength);
		Vector2 size = _gaugeBGTrans.sizeDelta;
		size.x = gaugeLength + 95.0f;
		_gaugeBGTrans.sizeDelta = size;

		float dt = targetPlayer.Status.GetDodgeCoolTime();
		if (dt > 0.0f)
		{
			_iconImage.sprite = _rollingSprite.offSprite;
			for (int cnt = 0; cnt < _iconEffectImage.Length; ++cnt)
			{
				_iconEffectImage[cnt].sprite = _rollingSprite.onSprite;
			}
			_gaugeRoot.SetActive(true);

			currentState = GaugeState.CoolTime;
		}
		else
		{
			canvasAlpha = 0.0f;
			_iconImage.sprite = _rollingSprite.onSprite;
			for (int cnt = 0; cnt < _iconEffectImage.Length; ++cnt)
			{
				_iconEffectImage[cnt].sprite = _rollingSprite.onSprite;
			}
			_gaugeRoot.SetActive(true);

			currentState = GaugeState.Enable;
		}

		_iconBGImage.gameObject.SetActive(false);
		UpdateGauge(dt);
	}

	private void UpdateGauge(float time)
	{
		if (time <= 0.0f)
		{
			_gaugeRightImage.gameObject.SetActive(false);
			_gaugeCenterImage.gameObject.SetActive(false);
			_gaugeLeftImage.gameObject.SetActive(false);
		}
		else
		{
			Vector2 size = _gaugeCenterImage.rectTransform.sizeDelta;
			// The center width is proportional to the remaining fraction: 3 of 6 seconds on a 200
			// unit bar gives 100. The right cap is placed at the center's anchored x plus that
			// width.
			size.x = gaugeLength * (time / maxCoolTime);
			_gaugeCenterImage.rectTransform.sizeDelta = size;

			Vector2 anchor = _gaugeCenterImage.rectTransform.anchoredPosition;
			anchor.x += size.x;
			_gaugeRightImage.rectTransform.anchoredPosition = anchor;

			_gaugeRightImage.gameObject.SetActive(true);
			_gaugeCenterImage.gameObject.SetActive(true);
			_gaugeLeftImage.gameObject.SetActive(true);
		}
	}

	private void Update()
	{
		if (currentState == GaugeState.None)
		{
			return;
		}

		float dt = targetPlayer.Status.GetDodgeCoolTime();
		if (dt > 0.0f || isChargeAnim)
		{
			// Fades in at 4 per second, reaching full in 0.25 s, and fades out at 2 per second,
			// emptying in 0.5 s.
			canvasAlpha += Time.deltaTime * 4.0f;
		}
		else
		{
			canvasAlpha -= Time.deltaTime * 2.0f;
		}
		canvasAlpha = Mathf.Clamp(canvasAlpha, 0.0f, 1.0f);
		// Once the gauge is fully faded out, the background is reset to black.
		if (canvasAlpha <= 0.0f)
		{
			_gaugeBgImage.color = Color.black;
		}

		_gaugeCanvasGroup.alpha = canvasAlpha;

		switch (currentState)
		{
		case GaugeState.CoolTime:
			UpdateGauge(dt);
			if (dt <= 0.0f)
			{
				_iconImage.sprite = _rollingSprite.onSprite;
				_iconScaleAnim.RePlay(uTools.PlayDirection.Forward);
				isChargeAnim = true;
				_gaugeRoot.SetActive(true);

				currentState = GaugeState.Enable;
			}
			break;

		case GaugeState.Enable:
			if (dt > 0.0f)
			{
				_iconImage.sprite = _rollingSprite.offSprite;
				_gaugeRoot.SetActive(true);

				currentState = GaugeState.CoolTime;
			}
			break;

		// Leaving Attacking also hides the icon background.
		case GaugeState.Attacking:
			if (dt > 0.0f)
			{
				_iconImage.sprite = _rollingSprite.offSprite;
				_gaugeRoot.SetActive(true);
				_iconBGImage.gameObject.SetActive(false);

				currentState = GaugeState.CoolTime;
			}
			break;
		}
	}

	public void OnFinishChargeAnim()
	{
		isChargeAnim = false;
	}

	private enum GaugeState
	{
		/// <summary>
		/// None keeps Update idle until SetData picks a state.
		/// </summary>
		None = -1,

		CoolTime,
		Enable,
		Attacking
	}

	[Serializable]
	private class IconSpriteSetting
	{
		[SerializeField]
		public Sprite offSprite;

		[SerializeField]
		public Sprite onSprite;
	}
	
}
