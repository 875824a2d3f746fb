/*
 * Holds the timer and playing state that derived image animations advance in their own Update.
 * Play restarts from zero and Resume carries on. Stop halts, then calls the overridable Reset so
 * that subclasses reapply their start values.
 */
using UnityEngine;

/// <summary>
/// Image拡大・縮小アニメーション
/// </summary>
public class ImageAnimation : MonoBehaviour
{
	[SerializeField]
	protected bool PlayOnAwake;
	[SerializeField]
	protected bool IsLoop;
	[SerializeField]
	protected bool IsPingpong;
	[SerializeField]
	protected float FadeTime;

	public bool IsAnimating { get; protected set; }
	protected float Timer;
	
	public virtual void Play()
	{
		Timer = 0;

		IsAnimating = true;
	}

	public virtual void Pause()
	{
		IsAnimating = false;
	}

	public virtual void Resume()
	{
		IsAnimating = true;
	}

	public virtual void Stop()
	{
		IsAnimating = false;

		Reset();
	}

	public virtual void Reset()
	{
		Timer = 0;
	}
}
