using System;
using System.Collections;
using UnityEngine;

public class BGMChannel : MonoBehaviour
{
	private void Awake()
	{
		// Keeps the channel alive across scene loads, so music can carry on into the next scene.
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		this.source = base.gameObject.AddComponent<AudioSource>();
		this.source.loop = true;
	}

	private void Update()
	{
		if (this.source.clip == null)
		{
			return;
		}
		// The master volume is applied every frame, so a changed setting reaches a track that is
		// already playing.
		this.source.volume = this.volume * SoundManager.MasterBGMVolume;
		if (!this.source.isPlaying)
		{
			return;
		}
		// Loop points are in samples. Passing the end point, or wrapping past the clip's end, jumps
		// back to the start point; with no points set the clip simply loops whole.
		float position = this.source.time;
		float frequency = (float)Mathf.Max(1, this.source.clip.frequency);
		if (this.loopEndSample > 0 && position * frequency >= (float)this.loopEndSample)
		{
			this.source.time = (float)this.loopStartSample / frequency;
		}
		else if (this.loopStartSample > 0 && position < this.lastPosition)
		{
			this.source.time = (float)this.loopStartSample / frequency + position;
		}
		this.lastPosition = this.source.time;
	}

	private void OnDestroy()
	{
		this.StopBGM();
	}

	private IEnumerator VolumeFadeCoroutine(int _fadeId, float _fadeTime, float _startVolume, float _finalVolume)
	{
		float timecounter = 0f;
		while (timecounter < _fadeTime)
		{
			// A newer play, fade or stop takes over the volume, and this fade gives up.
			if (_fadeId != this.fadeId)
			{
				yield break;
			}
			timecounter += Time.deltaTime;
			this.SetVolume(Mathf.Lerp(_startVolume, _finalVolume, timecounter / _fadeTime));
			yield return null;
		}
		if (_fadeId == this.fadeId)
		{
			this.SetVolume(_finalVolume);
		}
		yield break;
	}

	private void SetVolume(float _volume)
	{
		this.volume = _volume;
		this.source.volume = _volume * SoundManager.MasterBGMVolume;
	}

	/// <summary>
	/// Plays the clip from _startPosition seconds and fades its volume from _fadeStartVolume to
	/// _fadeFinalVolume. With no fade time the final volume applies at once. _loopStartPoint is the
	/// sample the track returns to when it wraps.
	/// </summary>
	public void FadePlayBGM(AudioClip _clip, int _loopStartPoint, float _fadeTime, float _fadeStartVolume, float _fadeFinalVolume, float _pan, float _pitch, float _startPosition)
	{
		if (_clip == null)
		{
			return;
		}
		this.fadeId++;
		this.source.Stop();
		this.source.clip = _clip;
		this.source.loop = true;
		this.source.panStereo = _pan;
		this.source.pitch = _pitch;
		this.loopStartSample = _loopStartPoint;
		this.loopEndSample = 0;
		this.source.Play();
		this.source.time = _startPosition;
		this.lastPosition = _startPosition;
		if (_fadeTime <= 0f)
		{
			this.SetVolume(_fadeFinalVolume);
			return;
		}
		this.SetVolume(_fadeStartVolume);
		SoundManager.SetCoroutine(this.VolumeFadeCoroutine(this.fadeId, _fadeTime, _fadeStartVolume, _fadeFinalVolume));
	}

	public void StopBGM()
	{
		this.fadeId++;
		this.source.Stop();
		this.source.clip = null;
		this.loopStartSample = 0;
		this.loopEndSample = 0;
		this.lastPosition = 0f;
	}

	/// <summary>
	/// true pauses at the current position, false carries on from there.
	/// </summary>
	public void PauseBGM(bool sw)
	{
		if (sw)
		{
			this.source.Pause();
		}
		else
		{
			this.source.UnPause();
		}
	}

	public void FadeBGMVolume(float _fadeTime, float _volume)
	{
		this.fadeId++;
		if (_fadeTime <= 0f)
		{
			this.SetVolume(_volume);
			return;
		}
		SoundManager.SetCoroutine(this.VolumeFadeCoroutine(this.fadeId, _fadeTime, this.volume, _volume));
	}

	/// <summary>
	/// Fades to silence, then stops, unless something else was played or faded meanwhile.
	/// </summary>
	public IEnumerator FadeOutBGMVolumeAndStop(float _fadeTime)
	{
		this.fadeId++;
		int id = this.fadeId;
		yield return SoundManager.SetCoroutine(this.VolumeFadeCoroutine(id, _fadeTime, this.volume, 0f));
		if (id == this.fadeId)
		{
			this.StopBGM();
		}
		yield break;
	}

	/// <summary>
	/// Sets the loop region in samples; an end of 0 or less loops at the clip's end.
	/// </summary>
	public void BGMLoop(int _start, int _end)
	{
		this.loopStartSample = Mathf.Max(0, _start);
		this.loopEndSample = _end;
	}

	public void BGMPan(int _fadeTime, float _Pan)
	{
		if (!this.source.isPlaying)
		{
			return;
		}
		SoundManager.SetCoroutine(this.PanFade(this.source, (float)_fadeTime, this.source.panStereo, _Pan));
	}

	private IEnumerator PanFade(AudioSource _source, float _fadeTime, float _StartPanValue, float _EndPanValue)
	{
		float timecounter = 0f;
		while (timecounter < _fadeTime)
		{
			timecounter += Time.deltaTime;
			_source.panStereo = Mathf.Lerp(_StartPanValue, _EndPanValue, timecounter / _fadeTime);
			yield return null;
		}
		_source.panStereo = _EndPanValue;
		yield break;
	}

	/// <summary>
	/// Plays the current track again from its beginning.
	/// </summary>
	public void BGMRestart()
	{
		if (this.source.clip == null)
		{
			return;
		}
		this.source.Stop();
		this.source.Play();
		this.lastPosition = 0f;
	}

	/// <summary>
	/// Waits until the track reaches _waitTime seconds, or, when _relativeFlag is true, until it has
	/// played _waitTime seconds more. The wait also ends when the track stops or wraps round.
	/// </summary>
	public IEnumerator WaitBGM(float _waitTime, bool _relativeFlag)
	{
		float target = _relativeFlag ? this.source.time + _waitTime : _waitTime;
		float previous = this.source.time;
		while (this.source.isPlaying && this.source.time < target && this.source.time >= previous)
		{
			previous = this.source.time;
			yield return null;
		}
		yield break;
	}

	private AudioSource source;

	/// <summary>
	/// The track's own volume, before the master BGM volume is applied.
	/// </summary>
	private float volume = 1f;

	private int fadeId;

	private int loopStartSample;

	private int loopEndSample;

	private float lastPosition;
}
