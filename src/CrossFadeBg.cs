/*
 * Crossfades two stacked UI Images through the FadeSprites list, running forward to the last
 * sprite and then back to the first. Update passes whichever image is on top (isAfterMode picks
 * it) to SetFadeAlpha and then writes both alpha fields into the image colours. While the top
 * image fades out, the one beneath starts fading in once the top alpha falls below NextImageAlpha.
 * When the top image reaches zero it is sent behind, given the next sprite, and the two images
 * swap roles.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ドラマのスクリプトで背景画像のクロスフェードをさせています。
/// </summary>
public class CrossFadeBg : MonoBehaviour
{
	#region SerializeField
	[SerializeField]
	private Sprite[] FadeSprites;
	[SerializeField]
	private Image AfterBG;

	[SerializeField]
	private Image NextBG;
	[SerializeField]
	[Header("画像透過スピード")]
	private float FadeSpeed;

	[SerializeField]
	[Header("フェードインしてくる画像の初期透過度")]
	private float NextImageAlpha;
	#endregion

	#region privateField


	private bool isAfterMode = true;
	
	private bool isReverse;
	
	private float fadeAfterAlpha = 1;

	private int afterFadeIndex;
	
	private int nextFadeIndex;
	
	private float fadeNextAlpha;

	#endregion

	#region VoidMethod
	private void Awake()
	{
		isAfterMode = true;
		
		isReverse = false;
		
		afterFadeIndex = 0;
		
		// With a single sprite both images show index 0, so every swap shows the same picture.
		nextFadeIndex = FadeSprites.Length > 1 ? 1 : 0;
		
		fadeAfterAlpha = 1;
		
		fadeNextAlpha = NextImageAlpha;

		AfterBG.sprite = FadeSprites[afterFadeIndex];
		AfterBG.color = Color.white;

		NextBG.sprite = FadeSprites[nextFadeIndex];
		NextBG.color = Color.white;
	}

	private void Update()
	{
		if (isAfterMode)
		{
			SetFadeAlpha(ref AfterBG, ref fadeAfterAlpha, ref fadeNextAlpha, ref afterFadeIndex, nextFadeIndex);
		}
		else
		{
			SetFadeAlpha(ref NextBG, ref fadeNextAlpha, ref fadeAfterAlpha, ref nextFadeIndex, afterFadeIndex);
		}
		
		AfterBG.color = new Color(AfterBG.color.r, AfterBG.color.g, AfterBG.color.b, fadeAfterAlpha);
		NextBG.color = new Color(NextBG.color.r, NextBG.color.g, NextBG.color.b, fadeNextAlpha);
	}


	private void SetFadeAlpha( ref Image _image, ref float _afterAlpha, ref float _nextAlpha, ref int _afterIndex, int _nextIndex )
	{
		// FadeSpeed is taken off once per Update call, with no time scaling.
		_afterAlpha -= FadeSpeed;

		if (_afterAlpha < NextImageAlpha)
		{
			_nextAlpha += FadeSpeed;
			if (_nextAlpha > 1)
			{
				_nextAlpha = 1;
			}
		}

		if (_afterAlpha > 0)
		{
			return;
		}
		
		if (!isReverse)
		{
			// Tracing three sprites: 0→1 gives index 2; at 1→2, 3 is not below 3, so the index
			// stays 1 and isReverse flips; going back, 1→0 gives 0, and at 0 the direction flips
			// again, giving 0,1,2,1,0,1...
			_afterIndex = (_nextIndex + 1) < FadeSprites.Length ? _nextIndex + 1 : _afterIndex;
			isReverse = (_nextIndex + 1) < FadeSprites.Length ? isReverse : !isReverse;
		}
		else
		{
			_afterIndex = (_nextIndex - 1) >= 0 ? _nextIndex - 1 : _afterIndex;
			isReverse = (_nextIndex - 1) >= 0 ? isReverse : !isReverse;
		}
		
		// The image moves to the first sibling so it draws behind the image that is now on top.
		_image.transform.SetAsFirstSibling();
		_image.sprite = FadeSprites[_afterIndex];
		_image.color = Color.white;
		
		_afterAlpha = NextImageAlpha;
		// The revealed image becomes fully opaque at once, so it can start its own fade-out on the
		// next frame.
		_nextAlpha = 1;
		
		isAfterMode = !isAfterMode;
	}
	#endregion
}
