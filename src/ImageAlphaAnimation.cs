/*
 * Fades an Image by turning the inherited timer into a 0 to 1 curve position each frame it is
 * animating, and writing AlphaCurve's value into alpha while keeping the colour channels.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageAlphaAnimation : ImageAnimation
{
	[SerializeField]
	Image TargetImage;

	[SerializeField]
	AnimationCurve AlphaCurve;

	public override void Reset()
	{
		// base.Reset zeroes Timer first, so the curve is read at position 0 and the image shows
		// its starting alpha.
		base.Reset();

		//パラメータ算出
		float alpha = IsPingpong ? Mathf.PingPong(Timer / (FadeTime / 2),1 ) : Timer / FadeTime;
		float value = AlphaCurve.Evaluate(alpha);

		TargetImage.color = new Color(TargetImage.color.r, TargetImage.color.g, TargetImage.color.b, value);
	}
	// Use this for initialization
	void Start()
	{
		IsAnimating = PlayOnAwake;

		Reset();
	}
	
	// Update is called once per frame
	void Update()
	{
		if (!IsAnimating)
		{
			return;
		}

		Timer += Time.deltaTime;

		//もし終了していたら
		if (Timer > FadeTime)
		{
			if (IsLoop)
			{
				Timer -= FadeTime;
			}
			else
			{
				Timer = FadeTime;

				IsAnimating = false;
			}
		}

		//パラメータ算出
		float alpha = IsPingpong ? Mathf.PingPong(Timer / (FadeTime / 2),1 ) : Timer / FadeTime;
		// In ping-pong mode the position rises from 0 to 1 over half of FadeTime, then falls back
		// to 0. For example, FadeTime 2 and Timer 1.5 give 0.5, where linear mode gives 0.75.
		float value = AlphaCurve.Evaluate(alpha);

		TargetImage.color = new Color(TargetImage.color.r, TargetImage.color.g, TargetImage.color.b, value);
	}
}
