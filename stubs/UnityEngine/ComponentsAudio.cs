// Stand-in for Unity's AudioSource and AudioListener: they hold their state and keep the play position by the clock; nothing is heard.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Playing starts at Play and ends at Stop, Pause or disabling, or, for a clip that does not loop, once its length has passed
	/// (real time, scaled by pitch, as audio runs regardless of Time.timeScale). PlayOneShot plays alongside.
	/// </summary>
	public class AudioSource : Behaviour
	{
		AudioClip audioClip;
		bool playing, paused;
		float startClock, startPos, pausedPos;
		float oneShotsEnd = -1f;

		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float panStereo { get; set; }
		public bool loop { get; set; }
		public AudioClip clip
		{
			get { return audioClip; }
			set { if (audioClip == value) return; audioClip = value; playing = paused = false; }
		}

		static float Clock { get { return Time.unscaledTime; } }
		float Length { get { return audioClip == null ? 0f : audioClip.length; } }

		// Position in the clip if it were still running from the last Play.
		float RawPosition { get { return startPos + (Clock - startClock) * Math.Abs(pitch); } }

		bool ClipRunning
		{
			get
			{
				if (!playing || audioClip == null) return false;
				if (loop || Length <= 0f) return loop;
				if (RawPosition >= Length) { playing = false; return false; }
				return true;
			}
		}

		public bool isPlaying { get { return ClipRunning || Clock < oneShotsEnd; } }

		public float time
		{
			get
			{
				if (audioClip == null) return 0f;
				if (paused) return pausedPos;
				if (!ClipRunning) return 0f;
				float p = RawPosition;
				return loop && Length > 0f ? p % Length : p;
			}
			set
			{
				float v = Math.Max(0f, value);
				if (paused) pausedPos = v;
				else { startPos = v; startClock = Clock; }
			}
		}

		public void Play()
		{
			if (audioClip == null) return;
			startPos = paused ? pausedPos : 0f;
			startClock = Clock;
			playing = true; paused = false;
		}
		public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }
		public void PlayOneShot(AudioClip oneShot, float volumeScale)
		{
			if (oneShot == null) return;
			float p = Math.Abs(pitch);
			float end = Clock + (p == 0f ? float.PositiveInfinity : oneShot.length / p);
			if (end > oneShotsEnd) oneShotsEnd = end;
		}
		public void Stop() { playing = paused = false; oneShotsEnd = -1f; }
		public void Pause()
		{
			if (!ClipRunning) return;
			pausedPos = time;
			paused = true; playing = false;
		}
		public void UnPause()
		{
			if (!paused) return;
			startPos = pausedPos; startClock = Clock;
			paused = false; playing = true;
		}
		// A disabled or deactivated source falls silent, as in Unity.
		internal override void OnDisabled() { Stop(); }
	}

	public class AudioListener : Behaviour { }
}
