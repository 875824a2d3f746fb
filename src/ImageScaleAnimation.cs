/*
 * Scales a RectTransform in X and Y from curves read at the inherited timer's 0 to 1 position,
 * advancing each frame while animating and leaving Z scale unchanged.
 */
using UnityEngine;

public class ImageScaleAnimation : ImageAnimation
{
	[SerializeField]
	RectTransform TargetRectTransform;

	[SerializeField]
	AnimationCurve CurveX;
	[SerializeField]
	bool TraceCurveX;
	[SerializeField]
	AnimationCurve CurveY;

	public override void Reset()
	{
		base.Reset();

		//パラメータ算出
		float alpha = IsPingpong ? Mathf.PingPong(Timer / (FadeTime / 2), 1) : Timer / FadeTime;
		float valueX = CurveX.Evaluate(alpha);
		// When TraceCurveX is set, Y copies X for uniform scaling and CurveY is not read.
		float valueY = TraceCurveX ? valueX : CurveY.Evaluate(alpha);

		TargetRectTransform.localScale = new Vector3(valueX, valueY, TargetRectTransform.localScale.z);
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
				// Keeping the overshoot holds the loop in step: Timer 1.1 with FadeTime 1 restarts
				// at 0.1, not at 0.
				Timer -= FadeTime;
			}
			else
			{
				// Clamping makes the last frame read position 1, or 0 in ping-pong mode since
				// PingPong(2, 1) is 0, so that mode ends back at its start.
				Timer = FadeTime;

				IsAnimating = false;
			}
		}

		//パラメータ算出
		float alpha = IsPingpong ? Mathf.PingPong(Timer / (FadeTime / 2), 1) : Timer / FadeTime;
		float valueX = CurveX.Evaluate(alpha);
		float valueY = TraceCurveX ? valueX : CurveY.Evaluate(alpha);

		TargetRectTransform.localScale = new Vector3(valueX, valueY, TargetRectTransform.localScale.z);
	}
}
