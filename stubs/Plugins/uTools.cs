// Stand-in for the uTools tweening plug-in (uTween* components): each tween is a component that eases its value from `from` to `to` over frames while enabled, then disables itself and raises onFinished.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace uTools
{
	public enum EaseType
	{
		linear,
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		easeInBack, easeOutBack, easeInOutBack,
		easeInBounce, easeOutBounce, easeInOutBounce,
		punch,
	}

	public enum LoopStyle { Once, Loop, PingPong }

	public enum PlayDirection { Reverse = -1, Toggle = 0, Forward = 1 }

	/// <summary>The common clock of every tween: delay, duration, easing, loop style and direction.</summary>
	public abstract class uTweener : MonoBehaviour
	{
		public EaseType easeType = EaseType.linear;
		public LoopStyle loopStyle = LoopStyle.Once;
		public float delay;
		public float duration = 1f;
		public UnityEvent onFinished = new UnityEvent();

		float factor;            // 0..1 along from→to
		float delayLeft = -1f;   // < 0: the delay has not been armed yet
		int direction = 1;       // 1 forward, -1 reverse

		RectTransform mRect;
		public RectTransform cachedRectTransform
		{
			get { if (mRect == null) mRect = transform as RectTransform; return mRect; }
		}

		void Update()
		{
			float dt = Time.deltaTime;
			if (delayLeft < 0f) delayLeft = delay;
			if (delayLeft > 0f)
			{
				delayLeft -= dt;
				if (delayLeft > 0f) return;
				dt = -delayLeft;
				delayLeft = 0f;
			}

			float step = duration > 0f ? dt / duration : 1f;
			factor += step * direction;
			bool finished = false;
			switch (loopStyle)
			{
				case LoopStyle.Once:
					if (factor >= 1f || factor <= 0f) { factor = Mathf.Clamp01(factor); finished = true; }
					break;
				case LoopStyle.Loop:
					if (factor > 1f) factor -= Mathf.Floor(factor);
					else if (factor < 0f) factor += Mathf.Ceil(-factor);
					break;
				case LoopStyle.PingPong:
					if (factor > 1f) { factor = 2f - factor; direction = -1; }
					else if (factor < 0f) { factor = -factor; direction = 1; }
					factor = Mathf.Clamp01(factor);
					break;
			}

			Sample(factor);

			if (finished)
			{
				enabled = false;
				onFinished.Invoke();
			}
		}

		/// <summary>Applies the eased value at `t`.</summary>
		public void Sample(float t)
		{
			OnUpdate(Ease(easeType, Mathf.Clamp01(t)));
		}

		protected abstract void OnUpdate(float value);

		/// <summary>Plays forward from where the tween is.</summary>
		public void Play() { Play(PlayDirection.Forward); }

		public void Play(PlayDirection dir)
		{
			if (dir == PlayDirection.Toggle) direction = -direction;
			else direction = (int)dir;
			enabled = true;
		}

		/// <summary>Back to the start of the current direction, with the delay armed again; the value is applied on the next frame.</summary>
		public void Reset()
		{
			factor = direction > 0 ? 0f : 1f;
			delayLeft = -1f;
		}

		/// <summary>Starts over from the beginning, forward.</summary>
		public void RePlay() { RePlay(PlayDirection.Forward); }

		public void RePlay(PlayDirection dir)
		{
			if (dir == PlayDirection.Toggle) direction = -direction;
			else direction = (int)dir;
			Reset();
			Sample(factor);
			enabled = true;
		}

		/// <summary>Restarts the running tween's clock from its beginning (used to bring tweens into step).</summary>
		public void ResetTimeBeforePlay()
		{
			Reset();
		}

		// Penner's easing equations on 0..1.
		static float Ease(EaseType type, float t)
		{
			const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
			switch (type)
			{
				case EaseType.easeInQuad: return t * t;
				case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
				case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
				case EaseType.easeInCubic: return t * t * t;
				case EaseType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
				case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
				case EaseType.easeInQuart: return t * t * t * t;
				case EaseType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
				case EaseType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 4f) / 2f;
				case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
				case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
				case EaseType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
				case EaseType.easeInExpo: return t == 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
				case EaseType.easeOutExpo: return t == 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
				case EaseType.easeInOutExpo:
					if (t == 0f || t == 1f) return t;
					return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
				case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
				case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
				case EaseType.easeInOutCirc:
					return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - Mathf.Pow(-2f * t + 2f, 2f)) + 1f) / 2f;
				case EaseType.easeInBack: return c3 * t * t * t - c1 * t * t;
				case EaseType.easeOutBack: return 1f + c3 * Mathf.Pow(t - 1f, 3f) + c1 * Mathf.Pow(t - 1f, 2f);
				case EaseType.easeInOutBack:
					return t < 0.5f
						? (Mathf.Pow(2f * t, 2f) * ((c2 + 1f) * 2f * t - c2)) / 2f
						: (Mathf.Pow(2f * t - 2f, 2f) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f) / 2f;
				case EaseType.easeInBounce: return 1f - Bounce(1f - t);
				case EaseType.easeOutBounce: return Bounce(t);
				case EaseType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
				case EaseType.punch: return t == 0f || t == 1f ? 0f : Mathf.Sin(t * Mathf.PI * 4f) * (1f - t);
				default: return t;
			}
		}

		static float Bounce(float t)
		{
			const float n1 = 7.5625f, d1 = 2.75f;
			if (t < 1f / d1) return n1 * t * t;
			if (t < 2f / d1) { t -= 1.5f / d1; return n1 * t * t + 0.75f; }
			if (t < 2.5f / d1) { t -= 2.25f / d1; return n1 * t * t + 0.9375f; }
			t -= 2.625f / d1;
			return n1 * t * t + 0.984375f;
		}
	}

	/// <summary>A tween between two values of one type.</summary>
	public abstract class uTweenValue<T> : uTweener
	{
		public T from;
		public T to;
		public T value { get; protected set; }
	}

	/// <summary>Moves the object's local position.</summary>
	public class uTweenPosition : uTweenValue<Vector3>
	{
		protected override void OnUpdate(float t)
		{
			value = from + (to - from) * t;
			transform.localPosition = value;
		}
	}

	/// <summary>Moves a UI object's anchored position.</summary>
	public class uTweenAnchoredPosition : uTweenValue<Vector2>
	{
		protected override void OnUpdate(float t)
		{
			value = from + (to - from) * t;
			if (cachedRectTransform != null) cachedRectTransform.anchoredPosition = value;
		}
	}

	/// <summary>Scales a UI object.</summary>
	public class uTweenScale : uTweenValue<Vector3>
	{
		protected override void OnUpdate(float t)
		{
			value = from + (to - from) * t;
			transform.localScale = value;
		}
	}

	/// <summary>Scales a plain transform.</summary>
	public class uTweenScaleTransform : uTweenValue<Vector3>
	{
		protected override void OnUpdate(float t)
		{
			value = from + (to - from) * t;
			transform.localScale = value;
		}
	}

	/// <summary>Tints the object's UI graphic, or else its renderer's material.</summary>
	public class uTweenColor : uTweenValue<Color>
	{
		protected override void OnUpdate(float t)
		{
			value = from + (to - from) * t;
			var graphic = GetComponent<Graphic>();
			if (graphic != null) { graphic.color = value; return; }
			var renderer = GetComponent<Renderer>();
			if (renderer != null && renderer.material != null) renderer.material.color = value;
		}
	}

	/// <summary>Fades the object's canvas group, or else the alpha of its UI graphic or renderer's material.</summary>
	public class uTweenAlpha : uTweenValue<float>
	{
		protected override void OnUpdate(float t)
		{
			value = from + (to - from) * t;
			var group = GetComponent<CanvasGroup>();
			if (group != null) { group.alpha = value; return; }
			var graphic = GetComponent<Graphic>();
			if (graphic != null) { var c = graphic.color; c.a = value; graphic.color = c; return; }
			var renderer = GetComponent<Renderer>();
			if (renderer != null && renderer.material != null) { var c = renderer.material.color; c.a = value; renderer.material.color = c; }
		}
	}
}
